// Stand-in for the Unity engine: objects, components, messages, coroutines, frames, input and a blank renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;

		static bool Gone(Object o) => o is null || o.destroyed;

		// A destroyed object compares equal to null, as in Unity
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || a is null && Gone(b) || b is null && Gone(a);
		public static bool operator !=(Object a, Object b) => !(a == b);

		/// <summary>
		/// Destroy acts at once in this stub, running OnDestroy and unlinking the object inside the
		/// call; Unity delays the destruction until after the current Update loop.
		/// </summary>
		public static void Destroy(Object o) {
			if (o == null) return;
			if (o is GameObject g) {
				foreach (Transform child in g.transform) Destroy(child.gameObject);
				foreach (Component c in g.comps) {
					c.Call("OnDestroy");
					c.destroyed = true;
				}
				GameObject.all.Remove(g);
				g.transform.parent = null;
			}
			o.destroyed = true;
		}

		public static void DestroyObject(Object o) => Destroy(o);

		internal static IEnumerable<T> All<T>() => GameObject.all.SelectMany(g => g.comps).OfType<T>();

		public static T FindObjectOfType<T>() => All<T>().FirstOrDefault();
	}

	public class GameObject : Object {
		internal static List<GameObject> all = new();
		internal List<Component> comps = new();
		public string name;
		public Transform transform;
		public bool activeSelf = true;

		public GameObject(string name = "") {
			this.name = name;
			transform = AddComponent<Transform>();
			all.Add(this);
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T { gameObject = this };
			comps.Add(c);
			// Awake and OnEnable run here even when the object is inactive; Unity calls neither
			// until the object becomes active.
			c.Call("Awake");
			c.Call("OnEnable");
			return c;
		}

		public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();

		/// <summary>
		/// Only the flag changes in this stub: no OnEnable or OnDisable runs, and children of an
		/// inactive object still get Update; Unity calls both and deactivates the whole hierarchy.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		// Calls the method on every component of this object
		public void SendMessage(string name) {
			bool found = false;
			foreach (Component c in gameObject.comps.ToArray()) found |= c.Call(name);
			if (!found) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal bool Call(string name) {
			MethodInfo m = GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
			return m != null;
		}
	}

	public class MonoBehaviour : Component {
		/// <summary>
		/// A plain field here: setting it runs no OnEnable or OnDisable, which Unity's enabled
		/// property does.
		/// </summary>
		public bool enabled = true;
		internal bool started;

		public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(routine);
	}

	public class Transform : Component, IEnumerable {
		Transform p;
		List<Transform> children = new();
		public Vector3 localPosition, localScale = new(1, 1, 1);

		// Keeps the world position, as in Unity
		public Transform parent {
			get => p;
			set {
				Vector3 world = position;
				p?.children.Remove(this);
				p = value;
				p?.children.Add(this);
				position = world;
			}
		}

		// No rotation: world = parent's position + local position
		public Vector3 position {
			// A parent's localScale never scales its children's positions here, while in Unity it
			// does.
			get => p == null ? localPosition : p.position + localPosition;
			set => localPosition = p == null ? value : value - p.position;
		}

		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}

	public record struct Vector2(float x, float y) {
		public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
		public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
	}

	public record struct Vector3(float x, float y, float z) {
		public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
		public static Vector3 operator *(Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
	}

	public record struct Rect(float x, float y, float width, float height);

	public static class Mathf {
		public static float Round(float f) => MathF.Round(f);
	}

	public static class Random {
		static System.Random random = new();

		public static int Range(int min, int max) => random.Next(min, max);
	}

	public static class Time {
		/// <summary>
		/// Every frame lasts exactly 1/60 s in this stub, so time is frame / 60; in Unity both
		/// follow real elapsed time.
		/// </summary>
		public const float deltaTime = 1 / 60f;
		public static float time => Engine.frame * deltaTime;
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message ?? "Null");
		public static void LogError(object message) => Console.Error.WriteLine(message);
	}

	public class SerializeField : Attribute { }

	public class WaitForEndOfFrame { }

	public class WaitUntil {
		internal Func<bool> predicate;

		public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
	}

	public enum KeyCode { Escape }

	public static class Input {
		public static Vector3 mousePosition;
		// What the host holds down for the next frame: key names, and "mouse" for the pointer
		public static HashSet<string> pressed = new();
		static HashSet<string> now = new(), before = new();

		internal static void Next() {
			before = now;
			now = new(pressed);
		}

		public static bool GetKeyDown(string key) => now.Contains(key) && !before.Contains(key);
		public static bool GetKeyUp(KeyCode key) => before.Contains(key.ToString().ToLower()) && !now.Contains(key.ToString().ToLower());
		/// <summary>
		/// The button number is ignored here; Unity tells the left, right and middle buttons apart.
		/// </summary>
		public static bool GetMouseButton(int button) => now.Contains("mouse");
	}

	public static class Screen {
		public static int width = 320, height = 640;
	}

	public static class Application {
		public static int targetFrameRate;
		public static string dataPath => Path.GetFullPath("Assets");

		public static void Quit() => Engine.quit = true;

		// Written at the end of the frame, as the engine does
		public static void CaptureScreenshot(string filename) => Engine.StartCoroutine(Capture(filename));

		static IEnumerator Capture(string filename) {
			yield return new WaitForEndOfFrame();
			File.WriteAllBytes(filename, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
		}
	}

	// Kept in a file of the current directory, so a later run sees them
	public static class PlayerPrefs {
		const string file = "PlayerPrefs.txt";

		static Dictionary<string, string> Read() => File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => p[1]) : new();

		public static int GetInt(string key, int defaultValue) => Read().TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;

		public static void SetInt(string key, int value) {
			Dictionary<string, string> prefs = Read();
			prefs[key] = value.ToString();
			File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
		}
	}

	public static class LayerMask {
		static List<string> layers = new();

		/// <summary>
		/// Layer numbers are handed out in the order names are first asked for, so any name gets a
		/// bit here; Unity uses the project's layers and gives no bit for an undefined name.
		/// </summary>
		public static int GetMask(params string[] names) => names.Aggregate(0, (mask, name) => {
			if (!layers.Contains(name)) layers.Add(name);
			return mask | 1 << layers.IndexOf(name);
		});
	}

	public class Camera : Component {
		public float orthographicSize = 5;
		public int cullingMask = -1;
		public RenderTexture targetTexture;

		/// <summary>
		/// The first Camera found, tagged or not, in this stub; Unity returns the first enabled
		/// camera tagged MainCamera.
		/// </summary>
		public static Camera main => FindObjectOfType<Camera>();
		public static Camera[] allCameras => All<Camera>().ToArray();

		// The renderer is blank
		public void Render() { }

		public Vector3 ScreenToWorldPoint(Vector3 p) {
			float unit = 2 * orthographicSize / Screen.height;
			return transform.position + new Vector3((p.x - Screen.width / 2f) * unit, (p.y - Screen.height / 2f) * unit, 0);
		}
	}

	public class Sprite : Object {
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new();
	}

	public class SpriteRenderer : Component {
		public Sprite sprite;
	}

	public enum TextureFormat { RGB24 }

	public class Texture2D : Object {
		internal int width, height;
		internal byte[] data;

		public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGB24, bool mipChain = true) {
			this.width = width;
			this.height = height;
			data = new byte[width * height * 3];
		}

		// Nothing is drawn, so what is read is black
		public void ReadPixels(Rect source, int destX, int destY) => Array.Clear(data);

		public byte[] EncodeToPNG() {
			MemoryStream png = new();
			new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, png);
			return png.ToArray();
		}
	}

	public static class ScreenCapture {
		public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width, Screen.height);
	}

	public class RenderTexture : Object {
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth) { }
	}

	public static class Social {
		public static ISocialPlatform Active;
		public static ILocalUser localUser => Active.localUser;
	}

	namespace SocialPlatforms {
		public interface ISocialPlatform {
			ILocalUser localUser { get; }
			void ReportScore(long score, string board, Action<bool> callback);
		}

		public interface ILocalUser {
			bool authenticated { get; }
			void Authenticate(Action<bool> callback);
		}
	}

	namespace UI {
		public class Text : Component {
			public string text;
		}
	}

	namespace Analytics {
		public static class Analytics {
			public static void CustomEvent(string name, IDictionary<string, object> data) => Console.WriteLine("Analytics: " + name);
		}
	}

	// The host's side: it runs the frames
	public static class Engine {
		internal static int frame;
		public static bool quit;

		class Coroutine {
			public Stack<IEnumerator> stack = new();
			public object wait;
			public int frame;
		}
		static List<Coroutine> coroutines = new();

		// Runs to the first yield at once
		internal static void StartCoroutine(IEnumerator routine) {
			Coroutine c = new();
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
		}

		static void Step(Coroutine c) {
			c.frame = frame;
			try {
				while (c.stack.Count > 0) {
					IEnumerator e = c.stack.Peek();
					if (!e.MoveNext()) c.stack.Pop();
					else if (e.Current is IEnumerator nested) c.stack.Push(nested);
					else {
						c.wait = e.Current;
						return;
					}
				}
			} catch (Exception e) {
				Debug.LogError(e);
			}
			coroutines.Remove(c);
		}

		// One frame: Start and Update on active objects, then coroutines, then those waiting for the frame's end
		public static void Frame() {
			frame++;
			Input.Next();
			foreach (MonoBehaviour b in GameObject.all.ToArray().Where(g => g.activeSelf).SelectMany(g => g.comps.OfType<MonoBehaviour>().ToArray())) {
				if (b.destroyed || !b.enabled) continue;
				try {
					if (!b.started) {
						b.started = true;
						b.Call("Start");
					}
					b.Call("Update");
				} catch (Exception e) {
					Debug.LogError(e);
				}
			}
			foreach (Coroutine c in coroutines.ToArray())
				if (c.frame < frame && c.wait is not WaitForEndOfFrame && (c.wait is not WaitUntil u || u.predicate())) Step(c);
			foreach (Coroutine c in coroutines.ToArray())
				if (c.wait is WaitForEndOfFrame) Step(c);
		}

		// Ends the scene: every object is destroyed
		public static void Reset() {
			foreach (GameObject g in GameObject.all.ToArray()) Object.Destroy(g);
			coroutines.Clear();
			Input.pressed.Clear();
			quit = false;
		}
	}
}
