// A plain stand-in for the Unity engine, which is not rebuilt here: only the types and members that the game's
// scripts call, working just enough for them to run. There is no physics and no renderer; the sound device and
// Animation.Play write one line each to standard output. Application.LoadLevel and Application.RunFrame are the
// engine's own part, which the host (example/Program.cs, the tests) calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		public static Object Instantiate(Object _original)
		{
			// Only GameObjects can be cloned here; any other Object fails the cast, while Unity's
			// Instantiate copies any Object.
			GameObject _clone = Clone((GameObject)_original);
			_clone.name += "(Clone)";
			return _clone;
		}

		public static Object Instantiate(Object _original, Vector3 _position, Quaternion _rotation)
		{
			// The rotation argument is ignored; Unity applies it to the clone.
			GameObject _clone = (GameObject)Instantiate(_original);
			_clone.transform.position = _position;
			return _clone;
		}

		private static GameObject Clone(GameObject _original)
		{
			GameObject _clone = (GameObject)_original.MemberwiseClone();
			_clone.gameObject = _clone;
			_clone.components = _original.components.Select(_c => (Component)_c.MemberwiseClone()).ToList();
			foreach(Component _c in _clone.components)
				_c.gameObject = _clone;
			_clone.transform.children = new List<Transform>();
			_clone.transform.parent = null;
			foreach(Transform _child in _original.transform.children)
				Clone(_child.gameObject).transform.parent = _clone.transform;
			Application.scene.Add(_clone);
			return _clone;
		}
	}

	// GameObject derives from Component here (its gameObject is itself), so that both share the shortcuts below.
	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform
		{
			get
			{
				return (Transform)gameObject.components[0];
			}
		}

		public Animation animation
		{
			get
			{
				return GetComponent<Animation>();
			}
		}

		public AudioSource audio
		{
			get
			{
				return GetComponent<AudioSource>();
			}
		}

		public Renderer renderer
		{
			get
			{
				return GetComponent<Renderer>();
			}
		}

		public Rigidbody2D rigidbody2D
		{
			get
			{
				return GetComponent<Rigidbody2D>();
			}
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)gameObject.components.Find(_c => _c is T);
		}
	}

	public class GameObject : Component
	{
		public string tag = "Untagged";
		public bool activeSelf = true;
		public List<Component> components = new List<Component>();

		public GameObject(string _name)
		{
			name = _name;
			gameObject = this;
			AddComponent<Transform>();
			Application.scene.Add(this);
		}

		public bool activeInHierarchy
		{
			get
			{
				return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool _value)
		{
			// Only the flag changes; Unity also calls OnEnable or OnDisable on the object's
			// scripts.
			activeSelf = _value;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			// No Awake is called here; Unity calls Awake, then OnEnable, on a script added to an
			// active object.
			T _c = new T();
			_c.gameObject = this;
			components.Add(_c);
			if(_c is MonoBehaviour && activeInHierarchy)
				(_c as MonoBehaviour).Call("OnEnable");
			return _c;
		}

		public static GameObject Find(string _name)
		{
			return Application.scene.Find(_g => _g.name == _name && _g.activeInHierarchy);
		}

		public static GameObject FindGameObjectWithTag(string _tag)
		{
			return Application.scene.Find(_g => _g.tag == _tag && _g.activeInHierarchy);
		}
	}

	public class Transform : Component
	{
		/// <summary>
		/// Positions are independent of the parent here: moving a parent does not move its
		/// children, as it does in Unity.
		/// </summary>
		public Vector3 position;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
		public List<Transform> children = new List<Transform>();
		private Transform parentTransform;

		public Transform parent
		{
			get
			{
				return parentTransform;
			}
			set
			{
				if(parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if(value != null)
					value.children.Add(this);
			}
		}

		public Transform GetChild(int _index)
		{
			return children[_index];
		}

		public Transform FindChild(string _name)
		{
			// Only direct children by exact name; Unity also accepts a path such as a/b.
			return children.Find(_t => _t.gameObject.name == _name);
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public void Invoke(string _method, float _time)
		{
			InvokeRepeating(_method, _time, 0f);
		}

		// A repeat rate of 0 calls the method once.
		public void InvokeRepeating(string _method, float _time, float _repeatRate)
		{
			Application.pending.Add((Application.now + _time, this, _method, null, _repeatRate));
		}

		public void CancelInvoke(string _method)
		{
			Application.pending.RemoveAll(_p => _p.owner == this && _p.method == _method);
		}

		public void StartCoroutine(IEnumerator _routine)
		{
			// A yield of anything but WaitForSeconds is due at once and resumes at the next due
			// step, which can be in the same frame, whereas Unity waits for the next frame.
			if(_routine.MoveNext())
				Application.pending.Add((Application.now + ((_routine.Current as WaitForSeconds)?.seconds ?? 0f), this, null, _routine, 0f));
		}

		public static void print(object _message)
		{
			Console.WriteLine(_message);
		}

		internal void Call(string _method)
		{
			GetType().GetMethod(_method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
		}
	}

	public class WaitForSeconds
	{
		public float seconds;

		public WaitForSeconds(float _seconds)
		{
			seconds = _seconds;
		}
	}

	public class Renderer : Behaviour
	{
	}

	public class SpriteRenderer : Renderer
	{
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class Animation : Behaviour
	{
		public void Play()
		{
			Play(gameObject.name);
		}

		public void Play(string _name)
		{
			Console.WriteLine("animation: " + _name);
		}
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		private Dictionary<string, int> integers = new Dictionary<string, int>();

		public void SetInteger(string _name, int _value)
		{
			integers[_name] = _value;
		}

		public int GetInteger(string _name)
		{
			return integers.GetValueOrDefault(_name);
		}
	}

	public class Rigidbody2D : Component
	{
		/// <summary>
		/// Defaults to true here; a new Rigidbody2D in Unity is dynamic, not kinematic.
		/// </summary>
		public bool isKinematic = true;
		public Vector2 velocity;

		public void AddForce(Vector2 _force)
		{
			// The force is added straight to the velocity, with no mass or time step; Unity's
			// default force mode scales it by both.
			velocity = new Vector2(velocity.x + _force.x, velocity.y + _force.y);
		}
	}

	public class BoxCollider2D : Behaviour
	{
		public Vector2 size;
	}

	public class CircleCollider2D : Behaviour
	{
	}

	public class AudioClip : Object
	{
	}

	// The sound device: each sound played is one line naming its clip.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;

		public void Play()
		{
			if(clip != null)
				PlayOneShot(clip);
		}

		public void Pause()
		{
			Console.WriteLine("pause: " + clip?.name);
		}

		public void PlayOneShot(AudioClip _clip)
		{
			PlayClipAtPoint(_clip, Vector3.zero);
		}

		public static void PlayClipAtPoint(AudioClip _clip, Vector3 _position)
		{
			Console.WriteLine("sound: " + _clip.name);
		}
	}

	public struct Vector2
	{
		public static Vector2 zero = new Vector2(0f, 0f);
		public static Vector2 up = new Vector2(0f, 1f);
		public float x;
		public float y;

		public Vector2(float _x, float _y)
		{
			x = _x;
			y = _y;
		}

		public static Vector2 operator *(Vector2 _v, float _f)
		{
			return new Vector2(_v.x * _f, _v.y * _f);
		}

		public static implicit operator Vector2(Vector3 _v)
		{
			return new Vector2(_v.x, _v.y);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0}, {1})", x, y);
		}
	}

	public struct Vector3
	{
		public static Vector3 zero = new Vector3(0f, 0f, 0f);
		public static Vector3 right = new Vector3(1f, 0f, 0f);
		public float x;
		public float y;
		public float z;

		public Vector3(float _x, float _y, float _z)
		{
			x = _x;
			y = _y;
			z = _z;
		}

		public static Vector3 operator +(Vector3 _a, Vector3 _b)
		{
			return new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z);
		}

		public static Vector3 operator *(Vector3 _v, float _f)
		{
			return new Vector3(_v.x * _f, _v.y * _f, _v.z * _f);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", x, y, z);
		}
	}

	public struct Quaternion
	{
		public static Quaternion identity = new Quaternion();
	}

	public enum KeyCode
	{
		Keypad0,
		Keypad1,
		KeypadMinus,
		KeypadPlus
	}

	public enum TouchPhase
	{
		Began,
		Ended
	}

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	// The device: the host sets what happens in the next frame; the one-frame flags clear after it.
	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool mouseButtonDown;
		public static bool mouseButtonUp;
		public static List<KeyCode> keysDown = new List<KeyCode>();
		public static Touch[] touches = new Touch[0];

		public static int touchCount
		{
			get
			{
				return touches.Length;
			}
		}

		public static bool GetKeyDown(KeyCode _key)
		{
			return keysDown.Contains(_key);
		}

		public static bool GetMouseButtonDown(int _button)
		{
			// The button number is ignored and every button reads the same flag, unlike Unity.
			return mouseButtonDown;
		}

		public static bool GetMouseButtonUp(int _button)
		{
			return mouseButtonUp;
		}
	}

	public static class Time
	{
		public static float timeScale = 1f;
		public static float time;
	}

	public static class Mathf
	{
		public static float Abs(float _f)
		{
			return Math.Abs(_f);
		}
	}

	public static class Random
	{
		private static System.Random random = new System.Random();

		public static int Range(int _min, int _max)
		{
			return random.Next(_min, _max);
		}
	}

	// The assets that the host registered, by name or path.
	public static class Resources
	{
		public static Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static Object Load(string _path)
		{
			return assets.GetValueOrDefault(_path);
		}

		public static Object LoadAssetAtPath(string _path, Type _type)
		{
			return Load(_path);
		}
	}

	// Kept as key=value lines in a plain text file in the working folder.
	public static class PlayerPrefs
	{
		private const string file = "PlayerPrefs.txt";
		private static Dictionary<string, string> prefs = File.Exists(file) ? File.ReadAllLines(file).Select(_l => _l.Split('=', 2)).ToDictionary(_p => _p[0], _p => _p[1]) : new Dictionary<string, string>();

		public static int GetInt(string _key)
		{
			int _value;
			int.TryParse(GetString(_key), out _value);
			return _value;
		}

		public static void SetInt(string _key, int _value)
		{
			SetString(_key, _value.ToString());
		}

		public static string GetString(string _key)
		{
			return prefs.GetValueOrDefault(_key, "");
		}

		public static void SetString(string _key, string _value)
		{
			prefs[_key] = _value;
		}

		public static void DeleteAll()
		{
			prefs.Clear();
		}

		public static void Save()
		{
			File.WriteAllLines(file, prefs.Select(_p => _p.Key + "=" + _p.Value));
		}
	}

	public static class Application
	{
		public static string loadedLevelName;
		public static List<GameObject> scene = new List<GameObject>();
		internal static List<(double time, MonoBehaviour owner, string method, IEnumerator routine, float repeatRate)> pending = new List<(double, MonoBehaviour, string, IEnumerator, float)>();
		internal static double now;
		private static double fixedTime;

		// A new, empty scene under the level's name.
		public static void LoadLevel(string _name)
		{
			loadedLevelName = _name;
			scene = new List<GameObject>();
			pending.Clear();
		}

		// One frame of _dt seconds: Start, FixedUpdate each 0.02 s of game time, Update, then what falls due.
		public static void RunFrame(float _dt)
		{
			List<MonoBehaviour> _scripts = scene.Where(_g => _g.activeInHierarchy).SelectMany(_g => _g.components.OfType<MonoBehaviour>()).Where(_b => _b.enabled).ToList();
			foreach(MonoBehaviour _b in _scripts.Where(_b => !_b.started))
			{
				_b.started = true;
				_b.Call("Start");
			}
			now += _dt * Math.Max(0f, Time.timeScale);
			Time.time = (float)now;
			for(; fixedTime + 0.02 <= now + 1e-4; fixedTime += 0.02)
				_scripts.ForEach(_b => _b.Call("FixedUpdate"));
			_scripts.ForEach(_b => _b.Call("Update"));
			while(pending.Any(_p => _p.time <= now + 1e-4))
			{
				var _due = pending.OrderBy(_p => _p.time).First();
				pending.Remove(_due);
				if(_due.routine == null)
				{
					if(_due.repeatRate > 0f)
						_due.owner.InvokeRepeating(_due.method, _due.repeatRate, _due.repeatRate);
					_due.owner.Call(_due.method);
				}
				else
					_due.owner.StartCoroutine(_due.routine);
			}
			Input.mouseButtonDown = false;
			Input.mouseButtonUp = false;
			Input.keysDown.Clear();
			Input.touches = new Touch[0];
		}
	}
}
