using UnityEngine;

public class UIView : MonoBehaviour {
	private static UIView openView;

	/// <summary>
	/// Shows or hides the view and tells the game's object through ViewOn and ViewOff.
	/// </summary>
	public bool activated{
		set{
			gameObject.SetActive(value);
			if(value){
				openView = this;
			}else if(openView == this){
				openView = null;
			}
			GameLogic.Ins.SendMessage(value ? "ViewOn" : "ViewOff");
		}
	}

	public static void Hide(){
		if(openView != null){
			openView.activated = false;
		}
	}
}
