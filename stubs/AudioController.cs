// Replacement of Audio Toolkit's AudioController: the music playing, the categories' volumes and the sounds heard.
using System;
using System.Collections.Generic;

public static class AudioController {
	public static string music;
	public static bool musicPaused;
	// The scene's setting: the category of each sound, and each category's volume
	public static Dictionary<string, string> categories = new();
	public static Dictionary<string, float> volumes = new();

	public static void PlayMusic(string name) {
		music = name;
		Console.WriteLine("Music: " + name);
	}

	public static void PauseMusic(float fadeOut) => musicPaused = true;

	public static void UnpauseMusic(float fadeIn) => musicPaused = false;

	public static void SetCategoryVolume(string category, float volume) => volumes[category] = volume;

	public static void Play(string name) {
		if (volumes[categories[name]] > 0) Console.WriteLine("Sound: " + name);
	}
}
