/*
 * Hooks a callback into UniRate on Awake that lets the rating prompt appear only while the game is
 * not running, and unhooks it when destroyed.
 */
using UnityEngine;

public class RateManager : MonoBehaviour {

    void Awake () {
        UniRate.Instance.ShouldUniRatePromptForRating += new UniRate.ShouldUniRatePromptForRatingDelegate (ShouldUniRatePromptForRating);
    }

    // Callback for UniRate deciding whether the rating prompt may be shown.
    bool ShouldUniRatePromptForRating () {
        if (GameLogic.Ins.IsRunning ()) {
            return false;
        }
        return true;
    }

    void OnDestroy () {
        UniRate.Instance.ShouldUniRatePromptForRating -= new UniRate.ShouldUniRatePromptForRatingDelegate (ShouldUniRatePromptForRating);

    }
}
