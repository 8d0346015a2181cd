// Replacement of EasyTouch: turns the pointer's presses into tap, double tap, long tap and swipe events.
using System;
using UnityEngine;

public class Gesture {
	// No UI hit test is made, so this stays null
	public GameObject pickedUIElement;
	public Vector2 position;
	public EasyTouch.SwipeDirection swipe;
}

public class EasyTouch : MonoBehaviour {
	public enum SwipeDirection { Up, Down, Left, Right }

	public delegate void GestureHandler(Gesture gesture);
	public static event GestureHandler On_SimpleTap, On_DoubleTap, On_LongTap, On_SwipeEnd;

	// Seconds before a still press is a long tap, seconds between the two taps of a double tap, pixels of a swipe
	const float longTapTime = 0.5f, doubleTapTime = 0.3f, swipeLength = 20;
	bool down;
	Vector2 start;
	float pressTime, lastTap = -1;

	void Update() {
		Gesture gesture = new Gesture { position = Input.mousePosition };
		float dx = gesture.position.x - start.x, dy = gesture.position.y - start.y;
		bool moved = Math.Abs(dx) + Math.Abs(dy) >= swipeLength;
		if (Input.GetMouseButton(0)) {
			if (!down) {
				down = true;
				start = gesture.position;
				pressTime = Time.time;
			} else if (!moved && Time.time - pressTime > longTapTime) {
				On_LongTap?.Invoke(gesture);
			}
		} else if (down) {
			down = false;
			if (moved) {
				gesture.swipe = Math.Abs(dx) > Math.Abs(dy) ? (dx > 0 ? SwipeDirection.Right : SwipeDirection.Left) : (dy > 0 ? SwipeDirection.Up : SwipeDirection.Down);
				On_SwipeEnd?.Invoke(gesture);
			} else if (Time.time - pressTime <= longTapTime) {
				bool second = Time.time - lastTap < doubleTapTime;
				lastTap = second ? -1 : Time.time;
				(second ? On_DoubleTap : On_SimpleTap)?.Invoke(gesture);
			}
		}
	}
}
