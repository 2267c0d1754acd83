// A plain stand-in for the Unity engine: its objects, components and player loop, holding only what
// the game's scripts and the start program call. No renderer, no physics beyond box contacts.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	// The host's side of the engine: the scene, the frame and the scene loader.
	public static class Engine
	{
		internal static List<GameObject> scene = new List<GameObject>();
		public static Action<int> build; // the host's builder of scene n
		public static bool quit;
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>(); // keys the host holds
		internal static HashSet<KeyCode> lastKeys = new HashSet<KeyCode>();
		internal static int pending = -1;
		static List<(MonoBehaviour owner, IEnumerator routine, float at)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
		static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

		// Takes an object and its children out of the scene: a prefab is never updated or found.
		public static GameObject Prefab(GameObject root)
		{
			Remove(root);
			return root;
		}

		internal static void Remove(GameObject go)
		{
			scene.Remove(go);
			foreach (Transform child in go.transform.children)
				Remove(child.gameObject);
		}

		public static void Load(int n)
		{
			pending = -1;
			scene.Clear();
			routines.Clear();
			touching.Clear();
			build(n);
		}

		static IEnumerable<MonoBehaviour> Scripts() => scene.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();

		static void Send(MonoBehaviour script, string message, params object[] args)
		{
			MethodInfo method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			method?.Invoke(script, method.GetParameters().Length == 0 ? null : args);
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour script in Scripts().Where(s => s.started && s.enabled && s.gameObject.activeInHierarchy))
				Send(script, message);
		}

		// One frame of the player loop, 0.02 s of scaled time.
		public static void Frame()
		{
			Time.deltaTime = 0.02f * Time.timeScale;
			Time.time += Time.deltaTime;
			for (List<MonoBehaviour> fresh; (fresh = Scripts().Where(s => !s.awoken).ToList()).Count > 0;)
				foreach (MonoBehaviour script in fresh)
				{
					script.awoken = true;
					Send(script, "Awake");
				}
			foreach (MonoBehaviour script in Scripts().Where(s => !s.started && s.enabled && s.gameObject.activeInHierarchy))
			{
				script.started = true;
				Send(script, "Start");
			}
			Each("Update");
			// FixedUpdate runs once a frame, after Update. Unity runs it before Update, zero or
			// more times a frame on its own fixed step.
			Each("FixedUpdate");
			Contacts();
			foreach (var r in routines.Where(r => r.at <= Time.time).ToList())
			{
				routines.Remove(r);
				Step(r.owner, r.routine);
			}
			Each("LateUpdate");
			lastKeys = new HashSet<KeyCode>(keys);
			if (pending >= 0)
				Load(pending);
		}

		internal static void Step(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine.MoveNext())
				routines.Add((owner, routine, Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
		}

		// OnCollisionEnter goes to a body's scripts when its box starts to overlap another box.
		static void Contacts()
		{
			List<BoxCollider> boxes = scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<BoxCollider>().ToList();
			foreach (BoxCollider body in boxes.Where(b => b.GetComponent<Rigidbody>() != null))
				foreach (BoxCollider other in boxes.Where(b => b.gameObject != body.gameObject))
				{
					Vector3 d = body.transform.position - other.transform.position, reach = (body.size + other.size) * 0.5f;
					if (Math.Abs(d.x) < reach.x && Math.Abs(d.y) < reach.y && Math.Abs(d.z) < reach.z)
					{
						// Only the box whose object has a Rigidbody hears of the contact, and only
						// when it begins. Unity sends OnCollisionEnter to the scripts of both
						// objects.
						if (touching.Add((body, other)))
							foreach (MonoBehaviour script in body.gameObject.components.OfType<MonoBehaviour>())
								Send(script, "OnCollisionEnter", new Collision { transform = other.transform });
					}
					else
						touching.Remove((body, other));
				}
		}

		// Copies an object's hierarchy and components; references to parts of the original point at the copy's.
		internal static GameObject Copy(GameObject original, Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<object, object>();
			GameObject copy = CopyTree(original, null, map);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (Component part in map.Values.OfType<Component>().Where(c => !(c is Transform)))
				for (Type type = part.GetType(); type != typeof(Component); type = type.BaseType)
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object value = field.GetValue(part);
						if (value is Array array)
						{
							array = (Array)array.Clone();
							for (int i = 0; i < array.Length; i++)
								if (array.GetValue(i) is Object item && map.TryGetValue(item, out object found))
									array.SetValue(found, i);
							field.SetValue(part, array);
						}
						else if (value != null && map.TryGetValue(value, out object found))
							field.SetValue(part, found);
					}
			return copy;
		}

		static GameObject CopyTree(GameObject original, Transform parent, Dictionary<object, object> map)
		{
			var copy = new GameObject(original.name) { tag = original.tag };
			copy.SetActive(original.activeSelf);
			map[original] = copy;
			map[original.transform] = copy.transform;
			copy.transform.parent = parent;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.rotation = original.transform.rotation;
			foreach (Component part in original.components)
			{
				var clone = (Component)part.Clone();
				clone.gameObject = copy;
				// A copy's Awake and Start wait for the next Frame, whereas Unity calls Awake
				// inside Instantiate for an active object.
				if (clone is MonoBehaviour script)
					script.awoken = script.started = false;
				copy.components.Add(clone);
				map[part] = clone;
			}
			foreach (Transform child in original.transform.children)
				CopyTree(child.gameObject, copy.transform, map);
			return copy;
		}
	}

	public class Object
	{
		public string name;

		internal object Clone() => MemberwiseClone();

		public static T Instantiate<T>(T original) where T : Object
		{
			var go = original as GameObject;
			return (T)(Object)Engine.Copy(go, go.transform.position, go.transform.rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)(Object)Engine.Copy(original as GameObject, position, rotation);
		}

		public static void Destroy(Object obj)
		{
			// Removal happens at once, and only a GameObject can be passed. Unity destroys at the
			// end of the frame and also accepts components.
			var go = (GameObject)obj;
			go.transform.parent = null;
			Engine.Remove(go);
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

		public static Object FindObjectOfType(Type type) => FindObjectsOfType<Component>().FirstOrDefault(type.IsInstanceOfType);
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public readonly Transform transform;
		internal List<Component> components = new List<Component>();
		internal bool activeSelf = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			Engine.scene.Add(this);
		}

		public GameObject gameObject => this;
		public bool active { get => activeSelf; set => activeSelf = value; }
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) => activeSelf = value;

		public T AddComponent<T>() where T : Component, new()
		{
			// Awake waits for the next Frame, so fields set after AddComponent are in place when
			// it runs. Unity calls Awake here at once on an active object.
			var part = new T { gameObject = this };
			components.Add(part);
			return part;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public static GameObject Find(string name) => Engine.scene.Find(g => g.name == name && g.activeInHierarchy);

		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.scene.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

		public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void StartCoroutine(string methodName)
		{
			var routine = (IEnumerator)GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
			Engine.Step(this, routine);
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	// Position is the parent's position plus localPosition; rotation doesn't turn the children.
	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		Transform _parent;
		internal Vector3 localPosition;
		public Quaternion rotation;

		public Transform parent
		{
			get => _parent;
			set
			{
				_parent?.children.Remove(this);
				_parent = value;
				value?.children.Add(this);
			}
		}

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + localPosition;
			set => localPosition = parent == null ? value : value - parent.position;
		}

		public Transform GetChild(int index) => children[index];
		public Transform Find(string name) => children.Find(c => c.gameObject.name == name);
		public void Translate(Vector3 translation) => position += translation;
		/// <summary>
		/// Adds axis times angle to the stored Euler angles, whereas Unity composes a rotation
		/// about the axis.
		/// </summary>
		public void Rotate(Vector3 axis, float angle) => rotation = Quaternion.Euler(rotation.x + axis.x * angle, rotation.y + axis.y * angle, rotation.z + axis.z * angle);
	}
}
