/// <summary>
/// Ways to capture the screen: three sources, each asynchronous or synchronous.
/// </summary>
public enum CaptureMethod {
	AppCapture_Asynch, AppCapture_Synch, ReadPixels_Asynch, ReadPixels_Synch, RenderToTex_Asynch, RenderToTex_Synch
}
