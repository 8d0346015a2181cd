using UnityEngine;

public class Spawner : MonoBehaviour {
	// Three blocks, as long as an equation: in a row, or bent as a corner
	private static Vector3[][] shapes = {
		new Vector3[] {new Vector3(-1, 0, 0), new Vector3(0, 0, 0), new Vector3(1, 0, 0)},
		new Vector3[] {new Vector3(0, -1, 0), new Vector3(0, 0, 0), new Vector3(1, 0, 0)}
	};
	private static Spawner ins;

	public GameObject currentShape;
	private GameObject nextShape;
	private GameObject heldShape;
	private Sprite[] sprites = new Sprite[6];

	public static Spawner Ins{
		get{
			return ins;
		}
	}

	void Awake(){
		ins = this;
		// Blank placeholders, one per face
		for(int i = 0; i < sprites.Length; i++){
			sprites[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
		}
	}

	void OnNewGame(){
		Destroy(currentShape);
		Destroy(nextShape);
		Destroy(heldShape);
		nextShape = MakeShape();
		SpawnNext();
	}

	public void SpawnNext(){
		Enter(nextShape);
		nextShape = MakeShape();
	}

	/// <summary>
	/// The falling shape is held and the held one falls; the first time, the next one falls.
	/// </summary>
	public void Swap(){
		if(!currentShape.GetComponent<Shape>().enabled) return;

		GameObject held = heldShape;
		heldShape = currentShape;
		heldShape.transform.position = new Vector3(GameLogic.Ins.w + 2, 3, 0);
		heldShape.GetComponent<Shape>().shadow.gameObject.SetActive(false);
		if(held == null){
			SpawnNext();
		}else{
			Enter(held);
		}
	}

	// The shape enters at the top centre and falls; when it does not fit, the game is over
	private void Enter(GameObject shape){
		currentShape = shape;
		shape.transform.position = new Vector3(GameLogic.Ins.w / 2, GameLogic.Ins.h - 1, 0);
		GameLogic.Ins.lastFall = Time.time;
		if(shape.GetComponent<Shape>().Fits()){
			shape.GetComponent<Shape>().ShowShadow();
		}else{
			GameLogic.Ins.Stop();
		}
	}

	// The next shape waits beside the board
	private GameObject MakeShape(){
		GameObject shape = new GameObject("Shape");
		shape.transform.position = new Vector3(GameLogic.Ins.w + 2, GameLogic.Ins.h - 3, 0);
		Transform shadow = new GameObject("Shadow").transform;
		shadow.gameObject.SetActive(false);
		foreach(Vector3 offset in shapes[Random.Range(0, shapes.Length)]){
			Block block = MakeBlock(shape.transform, offset).AddComponent<Block>();
			block.sprites = sprites;
			block.shadow = MakeBlock(shadow, offset);
		}
		shape.AddComponent<Shape>().shadow = shadow;
		return shape;
	}

	private GameObject MakeBlock(Transform parent, Vector3 offset){
		GameObject block = new GameObject("Block");
		block.AddComponent<SpriteRenderer>();
		block.transform.parent = parent;
		block.transform.localPosition = offset;
		return block;
	}
}
