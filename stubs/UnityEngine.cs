// Plain stand-in for the Unity engine (UnityEngine, UnityEngine.UI), not Unity itself: only what the game's scripts use,
// and Engine, the host's side, which runs the frames that Unity would run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class SerializeField : Attribute { }

	public class HideInInspector : Attribute { }

	public class Header : Attribute
	{
		public Header(string header) { }
	}

	public class Object
	{
		public virtual string name { get; set; }

		/// <summary>
		/// Unlike Unity, which destroys at the end of the frame, this unparents the object at once
		/// and marks it and all its children as destroyed.
		/// </summary>
		public static void Destroy(GameObject obj)
		{
			obj.transform.SetParent(null, false);
			Forget(obj);
		}

		static void Forget(GameObject obj)
		{
			obj.destroyed = true;
			foreach (Transform child in obj.transform)
				Forget(child.gameObject);
		}

		public static GameObject Instantiate(GameObject original)
		{
			var clones = new Dictionary<object, object>();
			var copy = Clone(original, clones);
			foreach (var behaviour in clones.Values.OfType<MonoBehaviour>())
				foreach (var field in behaviour.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (field.GetValue(behaviour) is object value && clones.TryGetValue(value, out var own))
						field.SetValue(behaviour, own);
			return copy;
		}

		static GameObject Clone(GameObject original, Dictionary<object, object> clones)
		{
			var copy = new GameObject(original.name) { tag = original.tag };
			copy.SetActive(original.activeSelf);
			clones[original] = copy;
			clones[original.transform] = copy.transform;
			foreach (var component in original.components.Skip(1))
			{
				var own = (Component)component.MemberwiseClone();
				own.gameObject = copy;
				copy.components.Add(own);
				clones[component] = own;
			}
			foreach (Transform child in original.transform)
				Clone(child.gameObject, clones).transform.SetParent(copy.transform, false);
			return copy;
		}

		public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).kept = true;
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool destroyed, kept;
		/// <summary>
		/// Any string is accepted here, unlike Unity, which throws when a tag that is not defined
		/// is set.
		/// </summary>
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			AddComponent<RectTransform>();
			Engine.objects.Add(this);
		}

		public Transform transform => (Transform)components[0];
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) => activeSelf = value;
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			components.Add(component);
			// Awake runs at once even on an inactive GameObject, whereas Unity waits until the
			// object is first activated.
			Engine.Call(component, "Awake");
			return component;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Unity returns a Coroutine handle; this returns nothing, so a routine can't be stopped.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
	}

	public class Transform : Component, IEnumerable
	{
		readonly List<Transform> children = new List<Transform>();
		public Transform parent { get; private set; }
		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
		public Transform GetChild(int index) => children[index];

		/// <summary>
		/// worldPositionStays is ignored and there are no positions to keep, whereas Unity keeps
		/// the world position when it is true.
		/// </summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			this.parent?.children.Remove(this);
			this.parent = parent;
			parent?.children.Add(this);
		}
	}

	public class RectTransform : Transform
	{
		public Vector3 anchoredPosition3D;
	}

	public record struct Vector3(float x, float y, float z)
	{
		public static Vector3 zero => default;
	}

	public record struct Color(float r, float g, float b, float a);

	public record WaitForSeconds(float seconds);

	// There is no animation controller here: a trigger enters the state of its name, and Play puts the animator in a state.
	public class Animator : Behaviour
	{
		string state = string.Empty;
		public void SetTrigger(string name) => state = name;
		public void Play(string stateName) => state = stateName;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);
	}

	public record struct AnimatorStateInfo(string state)
	{
		public bool IsName(string name) => name == state;
	}

	// Kept in memory for the run.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
		static T Get<T>(string key, T defaultValue) => prefs.TryGetValue(key, out var value) && value is T found ? found : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
		public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
		public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
		public static void SetString(string key, string value) => prefs[key] = value;
		public static void SetInt(string key, int value) => prefs[key] = value;
		public static void SetFloat(string key, float value) => prefs[key] = value;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier => File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
		public static string deviceName => Environment.MachineName;
	}

	// The browser, the exit and the scene loader: each says what it does on a line of its own.
	public static class Application
	{
		public static string loadedLevelName { get; private set; } = string.Empty;

		public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
		public static void Quit() => Console.WriteLine("Quit");

		/// <summary>
		/// The old roots go at once and no objects of the new scene are built, whereas Unity
		/// replaces the scene with the loaded one's objects.
		/// </summary>
		public static void LoadLevel(string name)
		{
			foreach (var root in Engine.objects.Where(o => o.transform.parent == null && !o.kept && !o.destroyed).ToList())
				Object.Destroy(root);
			loadedLevelName = name;
			Console.WriteLine("LoadLevel " + name);
		}
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
	}

	// Real HTTP: a GET without a form, a POST of its fields with one. A request that fails ends done, with text "".
	public class WWW
	{
		public readonly string url;
		public string text { get; private set; } = string.Empty;
		volatile bool done;
		public bool isDone => done;

		public WWW(string url, WWWForm form = null)
		{
			this.url = url;
			Task.Run(async () =>
			{
				try
				{
					using var client = new HttpClient();
					var response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
					text = await response.Content.ReadAsStringAsync();
				}
				catch (Exception) { }
				done = true;
			});
		}

		public static string EscapeURL(string s) => Uri.EscapeDataString(s).Replace("%20", "+");
	}

	// The host's side, not Unity's API: one call to Frame runs one frame of 0.02 seconds.
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
		static readonly List<(MonoBehaviour owner, IEnumerator routine, Func<bool> ready)> routines = new();
		static float time;

		/// <summary>
		/// Only Start, FixedUpdate and coroutines run: Unity's Update and LateUpdate are never
		/// called here.
		/// </summary>
		public static void Frame()
		{
			Thread.Sleep(20);
			time += 0.02f;
			objects.RemoveAll(o => o.destroyed);
			var live = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
			foreach (var behaviour in live.Where(started.Add).ToList())
				Call(behaviour, "Start");
			foreach (var behaviour in live)
				Call(behaviour, "FixedUpdate");
			foreach (var routine in routines.ToList())
			{
				if (routine.owner.gameObject.destroyed)
					routines.Remove(routine);
				else if (routine.ready())
				{
					routines.Remove(routine);
					Run(routine.owner, routine.routine);
				}
			}
		}

		public static bool RunUntil(Func<bool> done, int maxFrames = 500)
		{
			for (int i = 0; i < maxFrames && !done(); i++)
				Frame();
			return done();
		}

		internal static void Run(MonoBehaviour owner, IEnumerator routine)
		{
			if (!routine.MoveNext())
				return;
			var wait = routine.Current;
			var until = time + ((wait as WaitForSeconds)?.seconds ?? 0f);
			routines.Add((owner, routine, () => wait is WWW www ? www.isDone : time > until));
		}

		internal static void Call(object target, string method) => target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Color color;
	}

	public class Text : Behaviour
	{
		public string text;
	}
}
