using UnityEngine;
using System.Collections;

public class Shape : MonoBehaviour {
	public Transform shadow;

	// Only the falling shape drops, one row each speed seconds
	void Update(){
		if(GameLogic.Ins.IsRunning() && Spawner.Ins.currentShape == gameObject
			&& Time.time - GameLogic.Ins.lastFall >= GameLogic.Ins.speed){
			Fall();
		}
	}

	public bool Fits(){
		foreach(Transform block in transform){
			Vector2 v = GameLogic.Ins.roundVec2(block.position);
			if(!GameLogic.Ins.insideBorder(v) || GameLogic.Ins.grid[(int) v.x, (int) v.y] != null){
				return false;
			}
		}
		return true;
	}

	// Moves and turns by a quarter turn (1 or -1) when the shape fits there; a landed shape stays
	private bool Try(Vector3 step, int turn){
		if(!enabled) return false;

		Change(step, turn);
		if(!Fits()){
			Change(step * -1, -turn);
			return false;
		}
		ShowShadow();
		return true;
	}

	// The blocks turn about the pivot and their faces stay upright
	private void Change(Vector3 step, int turn){
		transform.position += step;
		if(turn != 0){
			foreach(Transform block in transform){
				block.localPosition = new Vector3(-block.localPosition.y * turn, block.localPosition.x * turn, 0);
			}
		}
	}

	// The shadow stands where the shape would land straight below it
	public void ShowShadow(){
		shadow.gameObject.SetActive(GameLogic.Ins.enableShadow);
		Vector3 pos = transform.position;
		while(Fits()){
			transform.position += new Vector3(0, -1, 0);
		}
		shadow.position = transform.position + new Vector3(0, 1, 0);
		transform.position = pos;
		foreach(Transform block in transform){
			block.GetComponent<Block>().shadow.transform.localPosition = block.localPosition;
		}
	}

	// Drops one row, or lands when it cannot
	private bool Fall(){
		GameLogic.Ins.lastFall = Time.time;
		if(Try(new Vector3(0, -1, 0), 0)) return true;
		if(enabled) Land();
		return false;
	}

	private void Land(){
		enabled = false;
		foreach(Transform block in transform){
			Vector2 v = GameLogic.Ins.roundVec2(block.position);
			GameLogic.Ins.grid[(int) v.x, (int) v.y] = block;
		}
		Destroy(shadow.gameObject);
		GameLogic.Ins.SendMessage("OnLanding");
	}

	public void Rotate(){
		Try(new Vector3(0, 0, 0), 1);
	}

	public void MoveLeft(){
		if(Try(new Vector3(-1, 0, 0), 0)) GameLogic.Ins.SendMessage("OnMove");
	}

	public void MoveRight(){
		if(Try(new Vector3(1, 0, 0), 0)) GameLogic.Ins.SendMessage("OnMove");
	}

	public IEnumerator FreeFall(){
		if(!enabled) yield break;

		while(Fall()){
			yield return null;
		}
		GameLogic.Ins.SendMessage("OnFreeFall");
	}

	void OnDestroy(){
		Destroy(shadow.gameObject);
	}
}
