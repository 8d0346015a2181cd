// Replacement of UniRate: opens the rating page when a network is up, and prompts at launch when every listener agrees.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using UnityEngine;

public class UniRate : MonoBehaviour {
	public delegate bool ShouldUniRatePromptForRatingDelegate();
	public event ShouldUniRatePromptForRatingDelegate ShouldUniRatePromptForRating;

	static UniRate instance;

	public static UniRate Instance => instance == null ? instance = new GameObject("UniRate").AddComponent<UniRate>() : instance;

	void Start() => Prompt();

	public void Prompt() {
		if (ShouldUniRatePromptForRating == null || ShouldUniRatePromptForRating.GetInvocationList().All(d => ((ShouldUniRatePromptForRatingDelegate) d)())) {
			Console.WriteLine("Rating prompt shown");
		}
	}

	public void RateIfNetworkAvailable() {
		Console.WriteLine(NetworkInterface.GetIsNetworkAvailable() ? "Rating page opened" : "No network: rating page not opened");
	}
}
