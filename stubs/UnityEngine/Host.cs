// Stand-in for the Unity engine: the player loop. The host program (an example or a test) registers
// scene builders, loads levels, sets input and runs frames; the engine sends the scripts' messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	// One thing an OnGUI pass drew: kind is "label", "box", "button", "texture" or "slider"; text is
	// the caption or the texture's name; rect is on the screen (GUI.matrix applied).
	public class GuiItem
	{
		public string kind;
		public string text;
		public Rect rect;
	}

	public static class Host
	{
		internal static readonly List<GameObject> all = new List<GameObject>(); // scene objects and prefabs, in creation order
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static readonly HashSet<string> held = new HashSet<string>(), pressed = new HashSet<string>();
		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> doomed = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static bool building, inFrame;
		static int levelToLoad = -1;

		public static float FrameStep = 1 / 60f;
		public static int FrameCount { get; private set; }
		public static bool QuitRequested { get; internal set; }
		public static readonly List<Touch> Touches = new List<Touch>();
		public static Vector3 Acceleration;
		public static DeviceOrientation Orientation;
		public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
		public static List<GuiItem> Drawn { get; private set; } = new List<GuiItem>();
		public static string PendingClick { get; internal set; }

		public static string PrefsPath
		{
			get => PlayerPrefs.path;
			set
			{
				PlayerPrefs.path = value;
				PlayerPrefs.Load();
			}
		}

		// The coroutines now waiting on a WWW.
		public static int PendingRequests => coroutines.Count(c => !c.done && c.wait is WWW);

		public static IEnumerable<GameObject> Objects => all.Where(go => go.inScene).ToList();

		internal static IEnumerable<GameObject> Live() => all.Where(go => go.inScene && go.activeInHierarchy);

		// ---- scenes ----

		public static void RegisterScene(int level, Action build) => scenes[level] = build;

		public static GameObject Prefab(string name) => new GameObject(name) { prefab = true };

		// Clears the scene (but for DontDestroyOnLoad objects), builds the level, then sends Awake.
		public static void Load(int level)
		{
			if (!scenes.TryGetValue(level, out var build))
			{
				Debug.LogError($"Level {level} couldn't be loaded because it has not been registered");
				return;
			}
			foreach (var go in all.ToArray())
				if (go.inScene && go.transform.parent is null && !go.keep)
					DestroyNow(go);
			Application.loadedLevel = level;
			building = true;
			try
			{
				build();
			}
			finally
			{
				building = false;
			}
			AwakeAll(all);
		}

		internal static void LoadAtFrameEnd(int level) => levelToLoad = level;

		internal static void AwakeAll(IEnumerable<GameObject> objects)
		{
			foreach (var go in objects.ToArray())
				foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToArray())
					Awake(behaviour);
		}

		internal static void Awake(MonoBehaviour b)
		{
			if (building || b.awoken || b.destroyed || !b.gameObject.inScene || !b.gameObject.activeInHierarchy)
				return;
			b.awoken = true;
			// Awake is the only message sent when a behaviour comes alive here; Unity also sends
			// OnEnable to enabled behaviours, which this stub never sends.
			Call(b, "Awake", null, false);
		}

		// Copies original's whole hierarchy into the scene; references inside it point at the copies.
		internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			if (original is not GameObject && original is not Component)
			{
				var copy = original.Copy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var made = new List<GameObject>();
			GameObject Copy(GameObject source, Transform parent)
			{
				var go = new GameObject(source.name) { tag = source.tag, self = source.self };
				map[source] = go;
				map[source.transform] = go.transform;
				made.Add(go);
				go.transform.parent = parent;
				go.transform.localPosition = source.transform.localPosition;
				go.transform.localRotation = source.transform.localRotation;
				foreach (var c in source.components.Where(c => c is not Transform))
				{
					var component = (Component)c.Copy();
					component.gameObject = go;
					component.Cloned();
					go.components.Add(component);
					map[c] = component;
				}
				foreach (var child in source.transform.children.ToArray())
					Copy(child.gameObject, go.transform);
				return go;
			}
			var from = original as GameObject ?? ((Component)original).gameObject;
			var root = Copy(from, null);
			root.name = from.name + "(Clone)";
			root.transform.position = position ?? from.transform.position;
			root.transform.rotation = position.HasValue ? rotation : from.transform.rotation;
			const BindingFlags fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			foreach (var component in map.Values.OfType<Component>().Where(c => c is not Transform))
				for (var type = component.GetType(); type != typeof(Object); type = type.BaseType)
					foreach (var field in type.GetFields(fields))
					{
						var value = field.GetValue(component);
						if (value is Object o && map.TryGetValue(o, out var copied))
							field.SetValue(component, copied);
						else if (value is System.Array array && array.Rank == 1 && field.FieldType.IsArray)
						{
							var items = (System.Array)array.Clone();
							for (int i = 0; i < items.Length; i++)
								if (items.GetValue(i) is Object item && map.TryGetValue(item, out var copiedItem))
									items.SetValue(copiedItem, i);
							field.SetValue(component, items);
						}
					}
			AwakeAll(made);
			return original is GameObject ? root : map[original];
		}

		internal static void Destroy(Object o)
		{
			if (inFrame)
				doomed.Add(o);
			else
				DestroyNow(o);
		}

		static void DestroyNow(Object o)
		{
			if (o is null || o.destroyed || o is Transform)
				return;
			o.destroyed = true;
			if (o is GameObject go)
			{
				foreach (var child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				foreach (var b in go.components.OfType<MonoBehaviour>().Where(b => b.awoken).ToArray())
					Call(b, "OnDestroy", null, false);
				foreach (var c in go.components)
					c.destroyed = true;
				go.transform.parent?.children.Remove(go.transform);
				all.Remove(go);
			}
			else if (o is Component component)
				component.gameObject.components.Remove(component);
		}

		// ---- messages ----

		// The most-derived method of that name taking no argument, or one the argument fits.
		static MethodInfo Method(Type type, string name, object arg, bool withArg)
		{
			if (!methods.TryGetValue((type, name), out var candidates))
			{
				var found = new List<MethodInfo>();
				for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					found.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters));
				methods[(type, name)] = candidates = found.ToArray();
			}
			return candidates.FirstOrDefault(m => m.GetParameters() is var p && (p.Length == 0 || withArg
				&& (arg is null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(arg))));
		}

		static object Call(MonoBehaviour b, string name, object arg, bool withArg)
		{
			var method = Method(b.GetType(), name, arg, withArg);
			if (method is null)
				return null;
			try
			{
				return method.Invoke(b, method.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException, b, name);
				return null;
			}
		}

		static void Report(Exception e, MonoBehaviour b, string name) =>
			Debug.LogError($"{e.GetType().Name}: {e.Message} ({b.GetType().Name}.{name}{(e.TargetSite is { } site ? ", thrown in " + site.DeclaringType?.Name + "." + site.Name : "")})");

		static bool Ready(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.inScene && b.gameObject.activeInHierarchy;

		static List<MonoBehaviour> Behaviours() => Live().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();

		static void Send(GameObject go, string name, object arg)
		{
			foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
				if (Ready(b))
					Call(b, name, arg, true);
		}

		internal static void SendMessage(GameObject go, string name, object arg, bool withArg)
		{
			bool received = false;
			if (go.inScene && go.activeInHierarchy)
				foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
					if (Method(b.GetType(), name, arg, withArg) is not null)
					{
						received = true;
						Call(b, name, arg, withArg);
					}
			if (!received)
				Debug.LogError($"SendMessage {name} has no receiver!");
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			co.steppedFrame = inFrame ? FrameCount : -1;
			try
			{
				if (!co.routine.MoveNext())
				{
					co.done = true;
					return;
				}
			}
			catch (Exception e)
			{
				co.done = true;
				Report(e, co.owner, "coroutine");
				return;
			}
			co.wait = co.routine.Current;
			if (co.wait is WaitForSeconds w)
				co.waitLeft = w.seconds;
		}

		static void StepCoroutines()
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.done || co.steppedFrame == FrameCount)
					continue;
				// A coroutine keeps running here when its object is deactivated, whereas Unity
				// stops it then.
				if (co.owner.destroyed || !co.owner.gameObject.inScene)
				{
					co.done = true;
					continue;
				}
				bool ready = co.wait switch
				{
					WaitForSeconds => (co.waitLeft -= Time.deltaTime) <= 1e-6,
					WWW www => www.isDone,
					Coroutine inner => inner.done,
					_ => true,
				};
				if (ready)
					Step(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ---- the frame ----

		public static void Frame()
		{
			inFrame = true;
			// deltaTime is the fixed FrameStep scaled by timeScale, not measured time, and
			// FixedUpdate below runs exactly once per frame with this same step, whereas Unity
			// runs it zero or more times per frame at Time.fixedDeltaTime.
			Time.deltaTime = FrameStep * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (var b in Behaviours())
				if (b.awoken && !b.started && Ready(b))
				{
					b.started = true;
					if (Call(b, "Start", null, false) is IEnumerator routine)
						StartCoroutine(b, routine);
				}
			Phase("FixedUpdate");
			StepPhysics(Time.deltaTime);
			StepContacts();
			Phase("Update");
			StepCoroutines();
			foreach (var animation in Live().SelectMany(go => go.components.OfType<Animation>()).ToArray())
				if (animation.enabled)
					animation.Step(Time.deltaTime);
			Phase("LateUpdate");
			Drawn = new List<GuiItem>();
			foreach (var b in Behaviours())
				if (b.started && Ready(b))
				{
					GUI.Begin();
					// OnGUI runs once per frame here, while Unity calls it several times per
					// frame, once for each GUI event such as layout and repaint.
					Call(b, "OnGUI", null, false);
				}
			inFrame = false;
			foreach (var o in doomed.ToArray())
				DestroyNow(o);
			doomed.Clear();
			pressed.Clear();
			FrameCount++;
			if (levelToLoad >= 0)
			{
				int level = levelToLoad;
				levelToLoad = -1;
				Load(level);
			}
		}

		static void Phase(string message)
		{
			foreach (var b in Behaviours())
				if (b.started && Ready(b))
					Call(b, message, null, false);
		}

		// The Rigidbody on the object or its nearest parent.
		static Rigidbody Body(GameObject go)
		{
			for (var t = go.transform; t is not null; t = t.parent)
				if (t.GetComponent<Rigidbody>() is { } body)
					return body;
			return null;
		}

		static void StepPhysics(float dt)
		{
			var wheels = Live().SelectMany(go => go.components.OfType<WheelCollider>()).ToArray();
			// Wheels here only push along the body's forward axis and steer it, with none of the
			// suspension, grip or slip that Unity's WheelCollider models.
			foreach (var wheel in wheels)
				if (Body(wheel.gameObject) is { isKinematic: false } body && wheel.isGrounded && wheel.motorTorque != 0)
					body.velocity += body.transform.forward * (wheel.motorTorque / wheel.radius / body.mass * dt);
			// a grounded steered wheel turns its body about the up axis: speed x tan(angle) / wheelbase,
			// the wheelbase twice the wheel's distance ahead of the body's centre
			foreach (var steered in wheels.Where(w => w.isGrounded && w.steerAngle != 0).GroupBy(w => Body(w.gameObject)))
				if (steered.Key is { isKinematic: false } body)
				{
					float speed = Vector3.Dot(body.velocity, body.transform.forward);
					float rate = steered.Average(w => speed * (float)Math.Tan(w.steerAngle * Math.PI / 180) / (2 * body.transform.InverseTransformPoint(w.transform.position).z));
					var turn = Quaternion.Euler(0, rate * dt * 180 / (float)Math.PI, 0);
					body.rotation = turn * body.rotation;
					body.velocity = turn * body.velocity;
				}
			foreach (var body in Live().SelectMany(go => go.components.OfType<Rigidbody>()).ToArray())
				if (!body.isKinematic)
				{
					// Bodies move by velocity and drag alone, with no gravity and no collision
					// response, unlike Unity's Rigidbody.
					body.position += body.velocity * dt;
					body.velocity *= Math.Max(0, 1 - body.drag * dt);
				}
			foreach (var wheel in wheels)
				wheel.rpm = Body(wheel.gameObject) is { } body ? Vector3.Dot(body.velocity, body.transform.forward) / (2 * (float)Math.PI * wheel.radius) * 60 : 0;
		}

		// ---- physics events ----

		static Collider ColliderOf(GameObject go) => (Collider)(go.GetComponent(typeof(Collider)) ?? go.GetComponentInChildren(typeof(Collider)));

		static bool Overlap(Collider a, Collider b)
		{
			// Colliders are compared as axis-aligned boxes from position and size, ignoring
			// rotation and scale, while Unity tests the real shapes.
			Vector3 d = a.transform.position - b.transform.position, reach = (a.size + b.size) * 0.5f;
			return Math.Abs(d.x) < reach.x && Math.Abs(d.y) < reach.y && Math.Abs(d.z) < reach.z;
		}

		// Each pair of boxes on different objects, one at least on a Rigidbody, that begins to overlap
		// gets the trigger or the collision message, once until the two part.
		static void StepContacts()
		{
			var colliders = Live().SelectMany(go => go.components.OfType<Collider>()).Where(c => c is not WheelCollider).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Length; i++)
				for (int j = i + 1; j < colliders.Length; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					Rigidbody bodyA = Body(a.gameObject), bodyB = Body(b.gameObject);
					if (a.gameObject == b.gameObject || (object)bodyA == bodyB || !Overlap(a, b))
						continue;
					now.Add((a, b));
					if (touching.Contains((a, b)))
						continue;
					// Only the enter messages are sent; Unity also sends the Stay and Exit
					// messages for triggers and collisions.
					if (a.isTrigger || b.isTrigger)
						Trigger(a.gameObject, a, b.gameObject, b);
					else
						Collide(a.gameObject, a, b.gameObject, b, (bodyA?.velocity ?? Vector3.zero) - (bodyB?.velocity ?? Vector3.zero));
				}
			touching = now;
		}

		public static void Trigger(GameObject a, GameObject b) => Trigger(a, ColliderOf(a), b, ColliderOf(b));

		static void Trigger(GameObject a, Collider colliderA, GameObject b, Collider colliderB)
		{
			Send(a, "OnTriggerEnter", colliderB);
			Send(b, "OnTriggerEnter", colliderA);
		}

		public static void Collide(GameObject a, GameObject b, float speed) => Collide(a, ColliderOf(a), b, ColliderOf(b), Across(a, b) * speed);

		// The horizontal direction from a to b.
		static Vector3 Across(GameObject a, GameObject b)
		{
			var d = b.transform.position - a.transform.position;
			d.y = 0;
			return d.sqrMagnitude > 1e-10f ? d.normalized : Vector3.forward;
		}

		// velocity is a's velocity relative to b's.
		static void Collide(GameObject a, Collider colliderA, GameObject b, Collider colliderB, Vector3 velocity)
		{
			var d = Across(a, b);
			var middle = (a.transform.position + b.transform.position) * 0.5f;
			Collision Hit(GameObject other, Collider collider, Vector3 normal, Vector3 relative) => new Collision
			{
				gameObject = other, rigidbody = Body(other), collider = collider, relativeVelocity = relative,
				contacts = new[] { new ContactPoint { point = middle, normal = normal } },
			};
			Collision atA = Hit(b, colliderB, -d, -velocity), atB = Hit(a, colliderA, d, velocity);
			Send(a, "OnCollisionEnter", atA);
			Send(b, "OnCollisionEnter", atB);
		}

		// ---- input, screen and GUI ----

		public static void SetAxis(string name, float value) => axes[name] = value;
		public static void Hold(string name) => held.Add(name);
		public static void Press(string name) => pressed.Add(name);
		public static void Release(string name) => held.Remove(name);

		public static void SetScreen(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		public static void Click(string name) => PendingClick = name;

		// For tests: an empty engine, as at start, with Random seeded so that runs repeat.
		public static void Reset()
		{
			foreach (var go in all.ToArray())
				DestroyNow(go);
			all.Clear();
			scenes.Clear();
			coroutines.Clear();
			doomed.Clear();
			levelToLoad = -1;
			axes.Clear();
			held.Clear();
			pressed.Clear();
			Touches.Clear();
			Acceleration = Vector3.zero;
			Orientation = DeviceOrientation.Unknown;
			PendingClick = null;
			Drawn = new List<GuiItem>();
			Time.time = Time.deltaTime = 0;
			Time.timeScale = 1;
			Time.fixedDeltaTime = 0.02f;
			QuitRequested = false;
			FrameCount = 0;
			Application.loadedLevel = 0;
			QualitySettings.currentLevel = QualityLevel.Good;
			PlayerPrefs.Load();
			Random.random = new System.Random(1);
		}
	}
}
