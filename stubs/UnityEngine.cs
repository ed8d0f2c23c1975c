// Stand-in for the Unity engine (UnityEngine): a plain replacement with only the members the game's
// scripts call, and a frame loop (Engine) that a host drives. Not Unity's code; it renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	/// <summary>
	/// The frame loop: loads the scene the host builds, calls the scripts' messages, runs invokes,
	/// coroutines and the host's key and pause events.
	/// </summary>
	public static class Engine
	{
		/// <summary>Builds the scene in code; called on load and on every Application.LoadLevel.</summary>
		public static Action BuildScene;
		public static bool QuitRequested;
		public static int SceneLoads;
		public static readonly HashSet<KeyCode> HeldKeys = new HashSet<KeyCode>();
		internal static List<GameObject> roots = new List<GameObject>();
		internal static bool loading;
		internal static int pendingLoads;
		static List<Invocation> invokes = new List<Invocation>();
		static List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
		static List<Action> nextFrame = new List<Action>();
		static Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

		class Invocation { public MonoBehaviour Owner; public string Method; public float Due, Rate; }

		/// <summary>Drops the scene and everything running in it, then builds it again.</summary>
		public static void LoadScene()
		{
			foreach (GameObject root in roots)
				root.MarkDestroyed();
			roots = new List<GameObject>();
			invokes.Clear();
			coroutines.Clear();
			nextFrame.Clear();
			SceneLoads++;
			loading = true;
			BuildScene();
			loading = false;
			foreach (GameObject go in AllObjects().Where(o => o.activeInHierarchy).ToList())
				if (go.activeInHierarchy)
					go.WakeUp();
		}

		public static IEnumerable<GameObject> AllObjects()
		{
			var stack = new Stack<Transform>(roots.Select(r => r.transform).Reverse());
			while (stack.Count > 0)
			{
				Transform t = stack.Pop();
				yield return t.gameObject;
				for (int i = t.children.Count - 1; i >= 0; i--)
					stack.Push(t.children[i]);
			}
		}

		/// <summary>Runs the loop for that many seconds at 60 frames a second.</summary>
		public static void Run(float seconds)
		{
			for (int i = 0; i < Math.Round(seconds * 60) && !QuitRequested; i++)
				Frame(1f / 60f);
		}

		public static void Frame(float dt)
		{
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			List<Behaviour> live = AllObjects().Where(o => o.activeInHierarchy)
				.SelectMany(o => o.components.OfType<Behaviour>()).Where(b => b.enabled).ToList();
			foreach (Behaviour b in live.Where(b => !b.started).ToList())
			{
				b.started = true;
				Call(b, "Start");
			}
			foreach (Behaviour b in live.Where(b => !b.destroyed && b.gameObject.activeInHierarchy))
				Call(b, "Update");
			foreach (Invocation inv in invokes.ToList())
			{
				if (inv.Owner.destroyed) { invokes.Remove(inv); continue; }
				if (inv.Due > Time.time || !invokes.Contains(inv)) continue;
				if (inv.Rate < 0) invokes.Remove(inv); else inv.Due += inv.Rate;
				Call(inv.Owner, inv.Method);
			}
			foreach (var co in coroutines.ToList())
			{
				if (co.owner.destroyed || (co.routine.Current is WWW www && !www.isDone)) continue;
				if (!co.routine.MoveNext()) coroutines.Remove(co);
			}
			List<Action> actions = nextFrame;
			nextFrame = new List<Action>();
			actions.ForEach(a => a());
			for (; pendingLoads > 0; pendingLoads--)
				LoadScene();
		}

		/// <summary>The app leaves (true) or comes back (false): OnApplicationPause on every active script.</summary>
		public static void ApplicationPause(bool paused)
		{
			foreach (GameObject go in AllObjects().Where(o => o.activeInHierarchy).ToList())
				foreach (Component c in go.components.ToList())
					Call(c, "OnApplicationPause", paused);
		}

		internal static void Later(Action action) { nextFrame.Add(action); }

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
		{
			invokes.Add(new Invocation { Owner = owner, Method = method, Due = Time.time + delay, Rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => i.Owner == owner && (method == null || i.Method == method));
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine.MoveNext())
				coroutines.Add((owner, routine));
		}

		/// <summary>Calls a method by name, private or public, with no argument or one; false when there is none.</summary>
		internal static bool Call(Component target, string name, params object[] args)
		{
			Type type = target.GetType();
			if (!methods.TryGetValue((type, name), out MethodInfo[] found))
			{
				found = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1)
					.OrderBy(m => m.GetParameters().Length).ToArray();
				methods[(type, name)] = found;
			}
			if (found.Length == 0)
				return false;
			MethodInfo method = found.FirstOrDefault(m => m.GetParameters().Length == args.Length) ?? found[0];
			try
			{
				method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { args.Length > 0 ? args[0] : null });
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return true;
		}
	}

	public class Object
	{
		public string name;
		internal bool destroyed;

		public static GameObject Instantiate(GameObject original) { return original.Clone(null); }

		public override string ToString() { return name; }
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		public string tag = "Untagged";
		bool active = true;

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			// Every object gets a RectTransform as its first component, where Unity gives a plain
			// Transform to objects made in code.
			AddComponent<RectTransform>();
			Engine.roots.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			if (!Engine.loading && activeInHierarchy)
				c.WakeUp();
			return c;
		}

		public T GetComponent<T>() where T : class { return components.OfType<T>().FirstOrDefault(); }

		public void SetActive(bool value)
		{
			if (value == active) return;
			List<GameObject> before = Engine.loading ? new List<GameObject>() : Subtree().Where(o => o.activeInHierarchy).ToList();
			active = value;
			if (Engine.loading) return;
			if (value)
				foreach (GameObject go in Subtree().Where(o => o.activeInHierarchy).ToList()) go.WakeUp();
			else
				foreach (GameObject go in before)
					foreach (Behaviour b in go.components.OfType<Behaviour>().Where(b => b.enabled)) Engine.Call(b, "OnDisable");
		}

		internal IEnumerable<GameObject> Subtree()
		{
			yield return this;
			foreach (Transform child in transform.children.ToList())
				foreach (GameObject go in child.gameObject.Subtree()) yield return go;
		}

		internal void WakeUp()
		{
			foreach (Component c in components.ToList())
				c.WakeUp();
		}

		internal void MarkDestroyed()
		{
			foreach (GameObject go in Subtree())
			{
				go.destroyed = true;
				go.components.ForEach(c => c.destroyed = true);
			}
		}

		internal GameObject Clone(Transform parent)
		{
			var copy = new GameObject(name + (parent == null ? "(Clone)" : ""));
			copy.active = active;
			Transform t = copy.transform;
			// Local values are copied, so a clone of an object that has a parent sits at the
			// original's local position as a root; Unity's Instantiate keeps the original's world
			// position.
			t.localPosition = transform.localPosition;
			t.localRotation = transform.localRotation;
			t.localScale = transform.localScale;
			if (parent != null) t.SetParent(parent, false);
			foreach (Component c in components.Skip(1))
			{
				// Each copy is a shallow field copy: references to objects inside the original
				// still point there, where Unity remaps them to the matching parts of the clone.
				Component cc = c.Copy();
				cc.gameObject = copy;
				copy.components.Add(cc);
			}
			foreach (Transform child in transform.children)
				child.gameObject.Clone(t);
			if (parent == null && !Engine.loading && copy.activeInHierarchy)
				foreach (GameObject go in copy.Subtree()) go.WakeUp();
			return copy;
		}

		/// <summary>Messages are sent to active objects only; a message no script takes is logged.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			if (!activeInHierarchy) return;
			bool taken = false;
			foreach (Component c in components.ToList())
				taken |= value == null ? Engine.Call(c, methodName) : Engine.Call(c, methodName, value);
			if (!taken)
				Debug.Log("SendMessage " + methodName + " has no receiver! (" + name + ")");
		}

		public static GameObject Find(string name)
		{
			// Matches the whole name only; Unity's Find also takes a path such as "Parent/Child".
			return Engine.AllObjects().FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal bool awoken, started;
		public Transform transform { get { return gameObject.transform; } }
		public new string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }

		internal Component Copy()
		{
			var c = (Component)MemberwiseClone();
			c.awoken = c.started = false;
			return c;
		}

		internal void WakeUp()
		{
			if (!awoken) { awoken = true; Engine.Call(this, "Awake"); }
			if (this is Behaviour b && b.enabled) Engine.Call(this, "OnEnable");
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
		/// <summary>
		/// Returns null, where Unity returns a Coroutine handle that can be yielded on or stopped.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) { Engine.StartCoroutine(this, routine); return null; }
		public static void print(object message) { Debug.Log(message); }
	}

	public class Coroutine { }

	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent { get { return parentTransform; } }
		public int childCount { get { return children.Count; } }

		/// <summary>World position: translation only, parents' rotation and scale are not applied.</summary>
		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		/// <summary>
		/// Gives the local rotation as is; Unity's rotation combines it with every parent's
		/// rotation.
		/// </summary>
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			Vector3 world = position;
			if (parentTransform != null) parentTransform.children.Remove(this);
			else Engine.roots.Remove(gameObject);
			parentTransform = newParent;
			if (newParent != null) newParent.children.Add(this);
			else Engine.roots.Add(gameObject);
			if (worldPositionStays) position = world;
		}

		/// <summary>
		/// Searches direct children by exact name only; Unity's Find also follows a path down to
		/// deeper children.
		/// </summary>
		public Transform FindChild(string childName) { return children.FirstOrDefault(c => c.name == childName); }
		/// <summary>
		/// Adds the offset to the local position as is; Unity's Translate moves along the object's
		/// own axes by default.
		/// </summary>
		public void Translate(float x, float y, float z) { localPosition += new Vector3(x, y, z); }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public static float Distance(Vector3 a, Vector3 b) { Vector3 d = a - b; return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z); }
		public override string ToString() { return string.Format("({0:0.#}, {1:0.#}, {2:0.#})", x, y, z); }
	}

	/// <summary>A rotation; keeps the Euler angles it was made from beside its components.</summary>
	public struct Quaternion
	{
		public float x, y, z, w;
		/// <summary>
		/// Holds the angles exactly as given, so -90 stays -90 where Unity would report 270.
		/// </summary>
		public Vector3 eulerAngles;
		public static Quaternion identity { get { return Euler(0, 0, 0); } }

		public static Quaternion Euler(float ex, float ey, float ez)
		{
			double cx = Math.Cos(ex * Math.PI / 360), sx = Math.Sin(ex * Math.PI / 360);
			double cy = Math.Cos(ey * Math.PI / 360), sy = Math.Sin(ey * Math.PI / 360);
			double cz = Math.Cos(ez * Math.PI / 360), sz = Math.Sin(ez * Math.PI / 360);
			return new Quaternion
			{
				x = (float)(sx * cy * cz + cx * sy * sz), y = (float)(cx * sy * cz - sx * cy * sz),
				z = (float)(cx * cy * sz - sx * sy * cz), w = (float)(cx * cy * cz + sx * sy * sz),
				eulerAngles = new Vector3(ex, ey, ez)
			};
		}

		public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime;
		public static float time;
	}

	public static class Application
	{
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		/// <summary>
		/// Always 0, whatever was loaded; Unity gives the index of the loaded scene.
		/// </summary>
		public static int loadedLevel { get { return 0; } }
		/// <summary>The scene is dropped and built again at the end of the frame.</summary>
		public static void LoadLevel(int index) { Debug.Log("(scene reload)"); Engine.pendingLoads++; }
		/// <summary>
		/// Only sets a flag that stops Engine.Run before its next frame, where Unity closes the
		/// player.
		/// </summary>
		public static void Quit() { Debug.Log("(Application.Quit)"); Engine.QuitRequested = true; }
	}

	public static class Input
	{
		public static bool GetKey(KeyCode key) { return Engine.HeldKeys.Contains(key); }
	}

	public static class Random
	{
		static System.Random rng = new System.Random();
		public static void InitState(int seed) { rng = new System.Random(seed); }
		/// <summary>The upper bound is excluded.</summary>
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		/// <summary>
		/// Never returns max, as NextDouble stays below 1; Unity's float Range can return max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
	}

	/// <summary>Saved values, kept in memory for the life of the process.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();
		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) ? (int)v : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) ? (string)v : defaultValue; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteAll() { values.Clear(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public class Camera : Behaviour
	{
		/// <summary>The active camera tagged MainCamera.</summary>
		public static Camera main
		{
			get { return Engine.AllObjects().Where(o => o.activeInHierarchy && o.tag == "MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
		}
	}

	public class Canvas : Behaviour { }

	public class AudioClip : Object { }

	/// <summary>Plays nothing: it says what would sound.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool isPlaying;
		public void Play() { isPlaying = true; Debug.Log("(sound) " + name + " plays"); }
		public void Stop() { isPlaying = false; Debug.Log("(sound) " + name + " stops"); }
		public void PlayOneShot(AudioClip oneShot) { Debug.Log("(sound) " + name + " plays once"); }
	}

	public class ParticleSystem : Component
	{
		public bool loop = true;
		/// <summary>
		/// Play and Stop do nothing, unlike Unity's, which start and stop the system's emission.
		/// </summary>
		public void Play() { }
		public void Stop() { }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture { }

	public class Sprite : Object
	{
		/// <summary>
		/// Takes only the texture's name; rect, pivot and pixelsPerUnit are ignored, where Unity
		/// cuts the sprite from that part of the texture.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return new Sprite { name = texture.name }; }
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
	}

	/// <summary>No network here: every request ends at once with an error.</summary>
	public class WWW : IDisposable
	{
		public WWW(string url) { error = "no network: " + url; }
		public bool isDone { get { return true; } }
		public string error;
		public Texture2D texture { get { return null; } }
		public void Dispose() { }
	}

	public enum KeyCode { Escape }

	public enum SystemLanguage { English, Korean, Japanese, Chinese, ChineseSimplified, ChineseTraditional, Unknown }

	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

	public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }

	/// <summary>Game Center: sign-in always answers not signed in; reports are only printed.</summary>
	public static class Social
	{
		public static LocalUser localUser = new LocalUser();

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("(Game Center) not signed in: achievement " + achievementID + " " + progress + " not reported");
			callback(false);
		}

		public class LocalUser
		{
			public void Authenticate(Action<bool> callback)
			{
				Debug.Log("(Game Center) sign-in: not signed in");
				callback(false);
			}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	/// <summary>Scenes are loaded through Application.LoadLevel here.</summary>
	public static class SceneManager { }
}

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			// Only prints the event; Unity Analytics sends it to the analytics service.
			Debug.Log("(analytics) " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
		}
	}
}

namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		/// <summary>
		/// Only prints a line, where Unity Ads shows a full-screen ad.
		/// </summary>
		public static void Show() { Debug.Log("(ads) an ad is shown"); }
	}
}
