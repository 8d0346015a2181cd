/*
 * Pressing K saves a numbered PNG to a ScreenShot folder beside the data path. SaveScreenshot
 * dispatches on CaptureMethod: the synchronous paths get a texture from GetScreenshot, then
 * encode, write and destroy it. The asynchronous paths run coroutines that wait until the frame
 * has rendered.
 */
using UnityEngine;

public class ScreenShot : MonoBehaviour {
	/// <summary>
	/// Starts at 0 each run, so the first file is screen-1 and earlier files with the same numbers
	/// are overwritten.
	/// </summary>
	private int count = 0;

	void Update () {
		if(Input.GetKeyDown ("k")) {
			Debug.Log("Screen Capture");
			count++;
			// Does nothing when the folder already exists.
			System.IO.Directory.CreateDirectory(Application.dataPath + "/../ScreenShot");
			SaveScreenshot (CaptureMethod.ReadPixels_Asynch, Application.dataPath + "/../ScreenShot/screen-" + count + ".png");
		}		
	}

	/// <summary>
	/// Takes a screenshot using the specified method and saves it to disk
	/// </summary>
	/// <param name="method">The capture method to use</param>
	/// <param name="filePath">Path/filename to save to. For example: c:/screenshot.png or /home/myuser/screenshot.png</param>
	public void SaveScreenshot(CaptureMethod method, string filePath) {
		if(method == CaptureMethod.AppCapture_Asynch) {
			Application.CaptureScreenshot(filePath);
		} else if(method == CaptureMethod.AppCapture_Synch) {
			Texture2D screenshot = GetScreenshot(CaptureMethod.AppCapture_Synch);
			byte[] pngBytes = screenshot.EncodeToPNG();
			System.IO.File.WriteAllBytes(filePath, pngBytes);					
			// Frees the texture after writing so repeated captures do not keep textures in memory.
			DestroyObject(screenshot);
		} else if(method == CaptureMethod.ReadPixels_Asynch) {
			StartCoroutine(SaveScreenshot_ReadPixelsAsynch(filePath));
		} else if(method == CaptureMethod.ReadPixels_Synch) {
			Texture2D screenshot = GetScreenshot(CaptureMethod.ReadPixels_Synch);
			byte[] pngBytes = screenshot.EncodeToPNG();
			System.IO.File.WriteAllBytes(filePath, pngBytes);	
			DestroyObject(screenshot);
		} else if(method == CaptureMethod.RenderToTex_Asynch) {
			StartCoroutine(SaveScreenshot_RenderToTexAsynch(filePath));
		} else {
			Texture2D screenshot = GetScreenshot(CaptureMethod.RenderToTex_Synch);
			byte[] pngBytes = screenshot.EncodeToPNG();
			System.IO.File.WriteAllBytes(filePath, pngBytes);	
			DestroyObject(screenshot);
		}
	}

	private System.Collections.IEnumerator SaveScreenshot_ReadPixelsAsynch(string filePath) {
		// Waits until rendering of the frame is done so ReadPixels copies a complete image rather
		// than a partly drawn buffer.
		yield return new WaitForEndOfFrame();

		// RGB24 keeps no alpha and false disables mipmaps; the size matches the full screen read
		// below.
		Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		// Encoding and file writing are deferred to the next frame.
		yield return 0;
		byte[] pngBytes = texture.EncodeToPNG();
		System.IO.File.WriteAllBytes(filePath, pngBytes);
		DestroyObject(texture);
	}

	private System.Collections.IEnumerator SaveScreenshot_RenderToTexAsynch(string filePath) {
		yield return new WaitForEndOfFrame();

		RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
		Texture2D screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);

		// Each camera draws into the shared render texture in allCameras order, then is pointed
		// back at the screen.
		foreach(Camera cam in Camera.allCameras) {
			cam.targetTexture = rt;
			cam.Render();
			cam.targetTexture = null;
		}

		// ReadPixels copies from the active render texture, so rt must be active first and reset
		// to null afterwards.
		RenderTexture.active = rt;
		screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);

		Camera.main.targetTexture = null;
		RenderTexture.active = null;
		Destroy(rt);

		yield return 0;
		byte[] pngBytes = screenShot.EncodeToPNG();
		System.IO.File.WriteAllBytes(filePath, pngBytes);
		DestroyObject(screenShot);
	}

	/// <summary>
	/// Generates a Texture2D containing a screenshot
	/// </summary>
	/// <param name="method">The capture method to use</param>
	public Texture2D GetScreenshot(CaptureMethod method) {
		if(method == CaptureMethod.AppCapture_Synch) {
			// The file capture is written only at the end of the frame, so the texture is taken directly
			return ScreenCapture.CaptureScreenshotAsTexture();
		} else if(method == CaptureMethod.ReadPixels_Synch) {
			// Reads whatever is in the buffer at the moment of the call, so the image depends on
			// when in the frame this runs.
			Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			return screenshot;
		} else if(method == CaptureMethod.RenderToTex_Synch) {
			RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
			Texture2D screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);

			foreach(Camera cam in Camera.allCameras) {
				cam.targetTexture = rt;
				cam.Render();
				cam.targetTexture = null;
			}

			RenderTexture.active = rt;
			screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);

			Camera.main.targetTexture = null;
			RenderTexture.active = null;
			Destroy(rt);

			return screenShot;
		}

		// Returns null for any method not matched above, such as the two _Asynch values, which
		// SaveScreenshot does not pass here.
		return null;
	}
		
}
