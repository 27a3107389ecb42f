// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI), not Unity itself: it runs the scripts frame by frame
// as Unity would, with no rendering, no animation clips and no real physics (colliders are boxes that report a touch).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	// The host's side: it builds the scene, registers levels, presses keys and runs the frames.
	public static class Engine {
		public static List<GameObject> objects = new List<GameObject> ();
		public static Dictionary<string, Action> Levels = new Dictionary<string, Action> ();
		public static bool quit;
		internal static int frame;
		internal static string loading;
		internal static AsyncOperation loadOp;
		internal static List<Routine> routines = new List<Routine> ();
		internal static List<Object> doomed = new List<Object> ();
		internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)> (), ignored = new HashSet<(Collider, Collider)> ();

		public static void Press (string key) { Input.pressed.Add (key); }

		public static void Clear () {
			foreach (GameObject g in objects.ToList ()) Kill (g);
			routines.Clear ();
			touching.Clear ();
			ignored.Clear ();
		}

		static List<GameObject> Active () => objects.Where (g => g.activeInHierarchy).ToList ();
		static List<MonoBehaviour> Scripts () => Active ().SelectMany (g => g.GetComponents<MonoBehaviour> ()).ToList ();
		internal static void Send (GameObject g, string name, params object[] args) {
			foreach (MonoBehaviour b in g.GetComponents<MonoBehaviour> ()) b.Call (name, args);
		}

		public static void Frame (float deltaTime) {
			frame++;
			Time.deltaTime = Time.smoothDeltaTime = deltaTime;
			Time.time += deltaTime;
			Input.down = Input.pressed;
			Input.pressed = new HashSet<string> ();
			if (loading != null) {
				Clear ();
				Levels [loading] ();
				loadOp.isDone = true;
				loading = null;
			}
			// Awake and OnEnable run here, on the first frame an object is active, so an object
			// made by Instantiate is not awoken until the next Frame; Unity calls Awake inside
			// Instantiate.
			foreach (MonoBehaviour b in Scripts ()) if (!b.awoken) { b.awoken = true; b.Call ("Awake"); b.Call ("OnEnable"); }
			foreach (MonoBehaviour b in Scripts ()) if (!b.started) { b.started = true; b.Call ("Start"); }
			// Only activeInHierarchy is checked, so a script whose enabled is false still gets
			// FixedUpdate and Update here, which Unity skips; FixedUpdate also runs once per frame
			// here, not on Unity's fixed time step.
			foreach (string message in new[] { "FixedUpdate", "Update" })
				foreach (MonoBehaviour b in Scripts ()) if (b.gameObject.activeInHierarchy) b.Call (message);
			foreach (Routine r in routines.ToList ())
				if (!r.owner || !r.owner.gameObject.activeInHierarchy) routines.Remove (r);
				else if (r.frame < frame && Time.time + 1e-4f >= r.until && (r.op == null || r.op.isDone)) r.Step ();
			Touch ();
			foreach (AudioSource s in Active ().SelectMany (g => g.GetComponents<AudioSource> ()).Where (s => s.isPlaying)) {
				float[] data = new float[(int)(44100 * deltaTime)];
				for (int i = 0; i < data.Length; i++) {
					if (s.pos == s.clip.Length && s.loop) s.pos = 0;
					if (s.pos < s.clip.Length) data [i] = s.clip [s.pos++];
				}
				s.isPlaying = s.pos < s.clip.Length || s.loop;
				Send (s.gameObject, "OnAudioFilterRead", data, 1);
			}
			foreach (Object o in doomed.ToList ()) Kill (o);
			doomed.Clear ();
			Input.down.Clear ();
		}

		/// <summary>
		/// Pairs touch whenever their boxes overlap, with no Rigidbody needed, unlike Unity; only
		/// enter messages are sent, never Stay or Exit.
		/// </summary>
		static void Touch () {
			List<Collider> all = Active ().SelectMany (g => g.GetComponents<Collider> ()).Where (c => c.enabled).ToList ();
			var now = new HashSet<(Collider, Collider)> ();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++) {
					Collider a = all [i], b = all [j];
					if (a.gameObject == b.gameObject || ignored.Contains ((a, b)) || ignored.Contains ((b, a)) || !a.Touches (b)) continue;
					now.Add ((a, b));
					if (touching.Contains ((a, b))) continue;
					if (a.isTrigger || b.isTrigger) {
						Send (a.gameObject, "OnTriggerEnter", b);
						Send (b.gameObject, "OnTriggerEnter", a);
					} else {
						Send (a.gameObject, "OnCollisionEnter", new Collision { collider = b });
						Send (b.gameObject, "OnCollisionEnter", new Collision { collider = a });
					}
				}
			touching = now;
		}

		static void Kill (Object o) {
			o.destroyed = true;
			if (o is Component c) { c.gameObject.components.Remove (c); return; }
			GameObject g = (GameObject)o;
			if (!objects.Remove (g)) return;
			g.SetActive (false);
			foreach (Transform t in g.transform) Kill (t.gameObject);
			g.transform.SetParent (null);
			g.components.ForEach (k => k.destroyed = true);
		}
	}

	internal class Routine {
		public MonoBehaviour owner;
		public IEnumerator it;
		public int frame;
		public float until;
		public AsyncOperation op;

		public void Step () {
			frame = Engine.frame;
			if (!it.MoveNext ()) { Engine.routines.Remove (this); return; }
			until = it.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
			op = it.Current as AsyncOperation;
		}
	}

	public class Object {
		public string name;
		internal bool destroyed;
		public static implicit operator bool (Object o) => o != null && !o.destroyed;
		public static GameObject Instantiate (GameObject original) => original.Copy (null);
		/// <summary>
		/// The rotation argument is ignored here, while Unity applies it to the copy.
		/// </summary>
		public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation) {
			GameObject g = original.Copy (null);
			g.transform.position = position;
			return g;
		}
		public static void Destroy (Object o) { Engine.doomed.Add (o); }
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public Transform transform;
		internal List<Component> components = new List<Component> ();

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform> ();
			Engine.objects.Add (this);
		}

		public GameObject gameObject => this;
		public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public static GameObject Find (string name) => Engine.objects.FirstOrDefault (g => g.name == name && g.activeInHierarchy);
		public static GameObject[] FindGameObjectsWithTag (string tag) => Engine.objects.Where (g => g.tag == tag && g.activeInHierarchy).ToArray ();

		public T AddComponent<T> () where T : Component, new () {
			T c = new T { gameObject = this };
			foreach (FieldInfo f in typeof (T).GetFields ())
				if (f.GetValue (c) == null && (f.FieldType.IsArray || f.FieldType.IsGenericType || f.FieldType == typeof (Gradient)))
					f.SetValue (c, f.FieldType.IsArray ? Array.CreateInstance (f.FieldType.GetElementType (), 0) : Activator.CreateInstance (f.FieldType));
			components.Add (c);
			return c;
		}
		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();
		public T[] GetComponents<T> () => components.OfType<T> ().ToArray ();
		public T[] GetComponentsInChildren<T> () => GetComponents<T> ().Concat (transform.children.Where (t => t.gameObject.activeSelf).SelectMany (t => t.gameObject.GetComponentsInChildren<T> ())).ToArray ();

		public void SetActive (bool value) {
			if (activeSelf == value) return;
			activeSelf = value;
			if (transform.parent == null || transform.parent.gameObject.activeInHierarchy) Notify (value ? "OnEnable" : "OnDisable");
		}
		void Notify (string message) {
			foreach (MonoBehaviour b in GetComponents<MonoBehaviour> ()) if (b.awoken) b.Call (message);
			foreach (Transform t in transform) if (t.gameObject.activeSelf) t.gameObject.Notify (message);
		}

		public void SendMessage (string name, object arg = null) { Receive (GetComponents<MonoBehaviour> (), name, arg); }
		public void BroadcastMessage (string name, object arg = null) { Receive (GetComponentsInChildren<MonoBehaviour> (), name, arg); }
		static void Receive (MonoBehaviour[] scripts, string name, object arg) {
			// A message with no receiver only prints a line here; Unity's default SendMessage logs
			// an error.
			if (scripts.Count (b => b.Call (name, arg)) == 0) Debug.Log ("SendMessage " + name + " has no receiver!");
		}

		internal GameObject Copy (Transform parent) {
			GameObject g = new GameObject (name) { tag = tag, activeSelf = activeSelf };
			g.transform.SetParent (parent);
			g.transform.localPosition = parent != null ? transform.localPosition : transform.position;
			foreach (Component c in components.Where (c => !(c is Transform))) {
				// MemberwiseClone shares arrays and object references with the original, whereas
				// Unity copies serialized fields and remaps references that point inside the
				// copied hierarchy.
				Component n = (Component)c.Clone ();
				n.gameObject = g;
				if (n is MonoBehaviour b) b.awoken = b.started = false;
				g.components.Add (n);
			}
			foreach (Transform t in transform) t.gameObject.Copy (g.transform);
			return g;
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public bool CompareTag (string t) => tag == t;
		public T GetComponent<T> () => gameObject.GetComponent<T> ();
		public T[] GetComponentsInChildren<T> () => gameObject.GetComponentsInChildren<T> ();
		internal object Clone () => MemberwiseClone ();
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
		const BindingFlags Own = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal bool Call (string name, params object[] args) {
			// DeclaredOnly finds only methods declared on the script's own class, so a message
			// method inherited from a base class is not called here, though Unity would call it.
			MethodInfo m = GetType ().GetMethod (name, Own);
			if (m == null) return false;
			m.Invoke (this, BindingFlags.DoNotWrapExceptions, null, args.Take (m.GetParameters ().Length).ToArray (), null);
			return true;
		}
		public void StartCoroutine (IEnumerator routine) {
			Routine r = new Routine { owner = this, it = routine };
			Engine.routines.Add (r);
			r.Step ();
		}
		public void StartCoroutine (string name) {
			StartCoroutine ((IEnumerator)GetType ().GetMethod (name, Own).Invoke (this, null));
		}
	}

	public class Transform : Component, IEnumerable {
		public Transform parent { get; private set; }
		internal List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Quaternion localRotation;
		public Vector3 position {
			// World position is the parent's position plus the local position, ignoring the parent
			// rotation and scale that Unity applies.
			get => parent != null ? parent.position + localPosition : localPosition;
			set => localPosition = parent != null ? value - parent.position : value;
		}
		public void SetParent (Transform p, bool worldPositionStays = true) {
			Vector3 world = position;
			parent?.children.Remove (this);
			parent = p;
			p?.children.Add (this);
			if (worldPositionStays) position = world;
		}
		public IEnumerator GetEnumerator () => children.ToList ().GetEnumerator ();
	}

	public class RectTransform : Component {
		public Vector2 sizeDelta;
	}

	public class Collider : Behaviour {
		public bool isTrigger;
		public Vector3 size = new Vector3 (1, 1, 1);
		internal bool Touches (Collider o) {
			Vector3 d = transform.position - o.transform.position;
			return Math.Abs (d.x) * 2 < size.x + o.size.x && Math.Abs (d.y) * 2 < size.y + o.size.y && Math.Abs (d.z) * 2 < size.z + o.size.z;
		}
	}

	public class Collision {
		public Collider collider;
	}

	public class Rigidbody : Component {
		public bool useGravity = true;
		public Vector3 velocity;
		/// <summary>
		/// The force is added straight to velocity, with no mass or time step, and nothing here
		/// moves the object by velocity or gravity, unlike Unity's Rigidbody.
		/// </summary>
		public void AddForce (Vector3 force) { velocity = velocity + force; }
	}

	public static class Physics {
		public static void IgnoreCollision (Collider a, Collider b) { Engine.ignored.Add ((a, b)); }
	}

	// Animation clips are art: Play only keeps the state played, for the host to read.
	public class Animator : Behaviour {
		public string state;
		public void Play (string stateName) { state = stateName; }
	}

	public class ParticleSystem : Component {
		public bool isPlaying;
		public Color startColor;
		public void Play () { isPlaying = true; }
		public void Stop () { isPlaying = false; }
		/// <summary>
		/// IsAlive turns false as soon as Stop is called, while in Unity it stays true until the
		/// emitted particles have died.
		/// </summary>
		public bool IsAlive (bool withChildren) => isPlaying;
	}

	// Plays its clip's samples (mono, 44100 a second) to OnAudioFilterRead of its object's scripts; no clip is silence.
	public class AudioSource : Behaviour {
		public bool isPlaying, loop;
		public float[] clip = new float[0];
		internal int pos;
		public void Play () { isPlaying = true; pos = 0; }
	}

	public class AsyncOperation {
		public bool isDone;
	}

	public class WaitForSeconds {
		public float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class RequireComponent : Attribute {
		public RequireComponent (Type type) { }
	}

	public enum KeyCode { Escape }

	public static class Input {
		internal static HashSet<string> pressed = new HashSet<string> (), down = new HashSet<string> ();
		public static bool GetKeyDown (string key) => down.Contains (key);
		public static bool GetKeyDown (KeyCode key) => down.Contains (key.ToString ().ToLower ());
	}

	public static class Time {
		public static float deltaTime, smoothDeltaTime, time;
	}

	public static class Application {
		public static int targetFrameRate;
		public static void OpenURL (string url) { Console.WriteLine ("OpenURL " + url); }
		public static void Quit () { Engine.quit = true; }
		public static AsyncOperation LoadLevelAsync (string name) {
			if (!Engine.Levels.ContainsKey (name)) { Debug.LogError ("Level '" + name + "' is not registered"); return null; }
			Engine.loading = name;
			return Engine.loadOp = new AsyncOperation ();
		}
	}

	public static class PlayerPrefs {
		static string file = Path.Combine (AppContext.BaseDirectory, "PlayerPrefs.txt");
		static Dictionary<string, int> ints;
		static Dictionary<string, int> Ints => ints ??= File.Exists (file) ? File.ReadAllLines (file).Select (l => l.Split ('=')).ToDictionary (p => p [0], p => int.Parse (p [1])) : new Dictionary<string, int> ();
		public static int GetInt (string key) => Ints.TryGetValue (key, out int v) ? v : 0;
		public static void SetInt (string key, int value) { Ints [key] = value; }
		/// <summary>
		/// Prefs reach the file only through Save, whereas Unity also writes them when the
		/// application quits.
		/// </summary>
		public static void Save () { File.WriteAllLines (file, Ints.Select (p => p.Key + "=" + p.Value)); }
	}

	public static class Shader {
		public static HashSet<string> keywords = new HashSet<string> ();
		public static Dictionary<string, float> floats = new Dictionary<string, float> ();
		public static Dictionary<string, Color> colors = new Dictionary<string, Color> ();
		public static void EnableKeyword (string k) { keywords.Add (k); }
		public static void DisableKeyword (string k) { keywords.Remove (k); }
		public static void SetGlobalFloat (string n, float v) { floats [n] = v; }
		public static void SetGlobalColor (string n, Color c) { colors [n] = c; }
	}

	public static class Debug {
		public static void Log (object message) { Console.WriteLine (message); }
		public static void LogError (object message) { Console.WriteLine ("Error: " + message); }
	}

	public static class Mathf {
		public static float Abs (float f) => Math.Abs (f);
		public static float Round (float f) => (float)Math.Round (f);
	}

	public static class Random {
		static System.Random r = new System.Random ();
		public static int Range (int min, int max) => r.Next (min, max);
	}

	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => a + b * -1;
		public static Vector3 operator * (Vector3 a, float f) => new Vector3 (a.x * f, a.y * f, a.z * f);
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp (t, 0, 1);
	}

	public struct Quaternion {
		public static Quaternion identity;
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color operator + (Color x, Color y) => new Color (x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
		public static Color operator * (Color x, float f) => new Color (x.r * f, x.g * f, x.b * f, x.a * f);
	}

	public struct GradientColorKey {
		public Color color;
		public float time;
		public GradientColorKey (Color color, float time) { this.color = color; this.time = time; }
	}

	public class Gradient {
		public GradientColorKey[] colorKeys = new GradientColorKey[0];
		public Color Evaluate (float t) {
			if (colorKeys.Length == 0) return new Color (1, 1, 1, 1);
			int j = Array.FindIndex (colorKeys, k => k.time >= t);
			if (j <= 0) return colorKeys [j < 0 ? colorKeys.Length - 1 : 0].color;
			GradientColorKey a = colorKeys [j - 1], b = colorKeys [j];
			float f = (t - a.time) / (b.time - a.time);
			return a.color * (1 - f) + b.color * f;
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text = "";
	}
}
