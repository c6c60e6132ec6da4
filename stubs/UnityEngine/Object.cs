// Stand-in for the Unity engine: Object, GameObject, Component, Transform, behaviours, coroutines
// and the script attributes. The scene itself is kept by Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		static bool Dead(Object o) => o is null || o.destroyed;

		// A destroyed object equals null and is false, as in Unity.
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object exists) => !Dead(exists);

		public override string ToString() => $"{name} ({GetType().FullName})";

		internal Object Copy() => (Object)MemberwiseClone();

		public static Object Instantiate(Object original) => Host.Clone(original, null, Quaternion.identity);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Host.Clone(original, position, rotation);
		public static void Destroy(Object obj) => Host.Destroy(obj);

		// Every component of that type on active scene objects, in an array of that type.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = Host.Live().SelectMany(go => go.components.Where(type.IsInstanceOfType)).ToArray();
			var result = System.Array.CreateInstance(type, found.Length);
			System.Array.Copy(found, result, found.Length);
			return (Object[])result;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go is not null)
				go.keep = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool prefab, keep, self = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Host.all.Add(this);
		}

		public Transform transform { get; }
		public string tag { get; set; } = "Untagged";

		// Unity 4: sets the object's own flag; it is active in the hierarchy when its parents are too.
		public bool active
		{
			get => self;
			set
			{
				self = value;
				if (value)
					Host.AwakeAll(Tree());
			}
		}

		public bool activeSelf => self;
		public bool activeInHierarchy => self && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
		internal bool inScene => !destroyed && !transform.Root.gameObject.prefab;

		// This object, then its children depth-first.
		internal IEnumerable<GameObject> Tree()
		{
			yield return this;
			foreach (var child in transform.children.ToArray())
				foreach (var go in child.gameObject.Tree())
					yield return go;
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(required.type) is null)
					AddComponent(required.type);
			var component = (Component)Activator.CreateInstance(componentType, true);
			component.gameObject = this;
			components.Add(component);
			if (component is MonoBehaviour behaviour)
				Host.Awake(behaviour);
			return component;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

		public Component GetComponentInChildren(Type type) =>
			Tree().Where(go => go.activeInHierarchy).Select(go => go.GetComponent(type)).FirstOrDefault(c => c is not null);

		public Component[] GetComponentsInChildren(Type type) =>
			Tree().Where(go => go.activeInHierarchy).SelectMany(go => go.components.Where(type.IsInstanceOfType)).ToArray();

		public void SendMessage(string methodName) => Host.SendMessage(this, methodName, null, false);
		public void SendMessage(string methodName, object value) => Host.SendMessage(this, methodName, value, true);

		public static GameObject Find(string name) => Host.Live().FirstOrDefault(go => go.name == name);
		public static GameObject FindWithTag(string tag) => Host.Live().FirstOrDefault(go => go.tag == tag);

		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Collider collider => GetComponent<Collider>();
		public Renderer renderer => GetComponent<Renderer>();
		public Animation animation => GetComponent<Animation>();
		public Camera camera => GetComponent<Camera>();
		public GUITexture guiTexture => GetComponent<GUITexture>();
		public GUIText guiText => GetComponent<GUIText>();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		public Component GetComponentInChildren(Type type) => gameObject.GetComponentInChildren(type);
		public Component[] GetComponentsInChildren(Type type) => gameObject.GetComponentsInChildren(type);

		public Rigidbody rigidbody => gameObject.rigidbody;
		public Collider collider => gameObject.collider;
		public Renderer renderer => gameObject.renderer;
		public Animation animation => gameObject.animation;
		public Camera camera => gameObject.camera;
		public GUITexture guiTexture => gameObject.guiTexture;
		public GUIText guiText => gameObject.guiText;

		// Called on a copy made by Instantiate, to drop state that belongs to the original.
		internal virtual void Cloned() { }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);

		public static void print(object message) => Debug.Log(message);

		internal override void Cloned() => awoken = started = false;
	}

	// Position and rotation relative to the parent (no scale).
	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		Quaternion local = Quaternion.identity;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get => local; set => local = Quaternion.Normalize(value); }
		public Vector3 localEulerAngles => local.eulerAngles;

		public Vector3 position
		{
			get => parentTransform is null ? localPosition : parentTransform.TransformPoint(localPosition);
			set => localPosition = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => parentTransform is null ? local : parentTransform.rotation * local;
			set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
		}

		public Vector3 eulerAngles => rotation.eulerAngles;

		// Setting the parent keeps the world position and rotation.
		public Transform parent
		{
			get => parentTransform;
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				parentTransform?.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		internal Transform Root => parentTransform is null ? this : parentTransform.Root;
		public int childCount => children.Count;
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;

		// Setting up turns the transform by the smallest rotation that brings its up onto the value.
		public Vector3 up
		{
			get => rotation * Vector3.up;
			set => rotation = Quaternion.FromToRotation(up, value) * rotation;
		}

		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
		public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;
		public Vector3 TransformPoint(Vector3 point) => position + rotation * point;
		public Vector3 InverseTransformPoint(Vector3 point) => Quaternion.Inverse(rotation) * (point - position);

		public void LookAt(Transform target)
		{
			var direction = target.position - position;
			if (direction.sqrMagnitude > 1e-10f)
				rotation = Quaternion.LookRotation(direction);
		}

		// Turns about the transform's own axes.
		public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation = local * Quaternion.Euler(xAngle, yAngle, zAngle);
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal double waitLeft;
		internal int steppedFrame = -1;
		internal bool done;
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type type;

		/// <summary>
		/// Only this one-type constructor exists here; Unity also has constructors that take two or
		/// three required types.
		/// </summary>
		public RequireComponent(Type requiredComponent) => type = requiredComponent;
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		/// <summary>
		/// The menu name is ignored here; in Unity it places the script under that path in the
		/// editor's Add Component menu.
		/// </summary>
		public AddComponentMenu(string menuName) { }
	}
}
