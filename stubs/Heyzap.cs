// Stand-in for the Heyzap ad service: an interstitial shows and hides at once, telling its display listener.
using System;

public static class HeyzapAds {
	public const int FLAG_NO_OPTIONS = 0;
	internal static bool started;

	public static void start(string publisherId, int options) => started = true;
}

public static class HZInterstitialAd {
	public delegate void AdDisplayListener(string state, string tag);

	static AdDisplayListener listener;

	public static void setDisplayListener(AdDisplayListener displayListener) => listener = displayListener;

	public static void show(string tag) {
		if (!HeyzapAds.started) return;
		Console.WriteLine("Ad: interstitial " + tag);
		listener?.Invoke("show", tag);
		listener?.Invoke("hide", tag);
	}
}
