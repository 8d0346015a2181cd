/*
 * Starts the Heyzap ad SDK and pauses the game while an interstitial is showing, resuming it when
 * the ad hides; OnStop and OnCancelGame each show the default interstitial.
 */
using UnityEngine;

public class HeyZap : MonoBehaviour {
    void Start () {
        HeyzapAds.start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
        HZInterstitialAd.setDisplayListener (delegate(string adState, string adTag) {
            if (adState.Equals ("show")) {
                GameLogic.Ins.Pause ();
            }
            if (adState.Equals("hide")) {
                GameLogic.Ins.Resume();
            }
        });
    }
    void OnStop () {
        HZInterstitialAd.show ("default");
    }
    void OnCancelGame () {
        HZInterstitialAd.show ("default");

    }
    private static HZInterstitialAd.AdDisplayListener it;

}
