// Stand-in for Unity's engine core (UnityEngine.Object/GameObject/Component/MonoBehaviour/Transform): plain scene graph and lifecycle, not the real engine.
using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objName = "";
		public virtual string name { get { return objName; } set { objName = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static Object Instantiate(Object original) { return Engine.Instantiate(original, null); }
		/// <summary>
		/// The rotation argument is ignored and only the position is applied, whereas Unity also
		/// gives the clone that rotation.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Instantiate(original, position); }
		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t) { if (obj != null) Engine.destroys.Add(new KeyValuePair<Object, double>(obj, Engine.time + t)); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
			go.transform.root.gameObject.keep = true;
		}
		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.objects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return (Object[])Engine.TypedArray(type, found);
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active = true, keep, inScene;
		internal Func<GameObject> prefab;
		Transform tr;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			tr = new Transform();
			Attach(tr);
			if (Engine.templateMode > 0) return;
			inScene = true;
			Engine.objects.Add(this);
		}
		internal void Attach(Component c) { c.gameObject = this; components.Add(c); }

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return tr; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Engine.Refresh(this, true);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			Attach(c);
			Engine.Refresh(this, false);
			return c;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponentInChildren<T>() where T : Component
		{
			List<Component> found = new List<Component>();
			Engine.Collect(this, typeof(T), found, true);
			return found.Count > 0 ? (T)found[0] : null;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			List<Component> found = new List<Component>();
			Engine.Collect(this, typeof(T), found, false, includeInactive);
			return (T[])Engine.TypedArray(typeof(T), found);
		}
		public Component[] GetComponentsInChildren(Type type)
		{
			List<Component> found = new List<Component>();
			Engine.Collect(this, type, found, false);
			return (Component[])Engine.TypedArray(type, found);
		}

		public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, null); }
		public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, value); }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type) { return gameObject.GetComponentsInChildren(type); }
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set { if (isEnabled == value) return; isEnabled = value; if (gameObject != null) Engine.Refresh(gameObject, false); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, on, started;
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	}

	public class Transform : Component
	{
		Transform par;
		internal List<Transform> children = new List<Transform>();
		internal Transform() { }

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Vector3 localEulerAngles { get; set; }
		/// <summary>
		/// eulerAngles here is just the local angles, without the parents' rotation that Unity adds
		/// to them.
		/// </summary>
		public Vector3 eulerAngles { get { return localEulerAngles; } set { localEulerAngles = value; } }
		public Vector3 position
		{
			// World position here is the sum of the parents' local positions, with their rotation
			// and scale left out, whereas Unity applies the parents' rotation and scale too.
			get { return par == null ? localPosition : par.position + localPosition; }
			set { localPosition = par == null ? value : value - par.position; }
		}
		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = localScale;
				for (Transform p = par; p != null; p = p.par) s = new Vector3(s.x * p.localScale.x, s.y * p.localScale.y, s.z * p.localScale.z);
				return s;
			}
		}
		/// <summary>
		/// forward is always world forward, whatever the rotation, whereas Unity turns it with the
		/// transform.
		/// </summary>
		public Vector3 forward { get { return Vector3.forward; } }
		public Transform parent
		{
			get { return par; }
			set
			{
				Vector3 p = position;
				SetParent(value);
				position = p;
				Engine.Refresh(gameObject, true);
			}
		}
		internal void SetParent(Transform value)
		{
			if (par != null) par.children.Remove(this);
			par = value;
			if (par != null) par.children.Add(this);
		}
		public Transform root { get { return par == null ? this : par.root; } }
		public void Rotate(Vector3 eulers) { localEulerAngles += eulers; }
		public bool IsChildOf(Transform t)
		{
			for (Transform p = this; p != null; p = p.par) if (ReferenceEquals(p, t)) return true;
			return false;
		}
	}

	// The scene, the lifecycle calls and the frame loop behind the public API.
	internal static class Engine
	{
		internal const double Step = 1.0 / 30;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		internal static int buildDepth, templateMode, frame, pendingLevel = -1;
		internal static double time;
		internal static AsyncOperation pendingOp;
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		internal static Array TypedArray(Type type, List<Object> items) { return TypedArray(type, items.ConvertAll(o => (object)o)); }
		internal static Array TypedArray(Type type, List<Component> items) { return TypedArray(type, items.ConvertAll(o => (object)o)); }
		static Array TypedArray(Type type, List<object> items)
		{
			Array arr = Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
			return arr;
		}

		internal static void Collect(GameObject go, Type type, List<Component> found, bool firstOnly, bool includeInactive = false)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.components)
			{
				if (firstOnly && found.Count > 0) return;
				if (type.IsInstanceOfType(c)) found.Add(c);
			}
			foreach (Transform t in go.transform.children) Collect(t.gameObject, type, found, firstOnly, includeInactive);
		}

		static MethodInfo Method(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
			return methods[key] = m;
		}

		internal static bool Call(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = Method(mb.GetType(), name);
			if (m == null) return false;
			try
			{
				object r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { arg });
				if (r is IEnumerator) mb.StartCoroutine((IEnumerator)r);
			}
			catch (Exception e) { Report(e); }
			return true;
		}

		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			string line = e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", Array.FindAll((e.StackTrace ?? "").Split('\n'), l => !l.Contains(" System.Reflection.") && !l.Contains("InvokeStub_")));
			StandIn.Player.Errors.Add(line);
			Debug.LogError(line);
		}

		internal static void SendMessage(GameObject go, string name, object arg)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed && Call((MonoBehaviour)c, name, arg)) received = true;
			if (!received)
				Debug.LogWarning("SendMessage " + name + " has no receiver! (" + go.name + ")");
		}

		// Awake/OnEnable/OnDisable as the object's activation and the behaviours' enabled flags say (deferred while building).
		internal static void Refresh(GameObject go, bool deep)
		{
			if (!go.inScene || go.destroyed || buildDepth > 0) return;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed || !ReferenceEquals(mb.gameObject, go)) continue;
				if (!mb.awoken && go.activeInHierarchy) { mb.awoken = true; Call(mb, "Awake", null); }
				bool on = go.activeInHierarchy && mb.enabled && !mb.destroyed;
				if (on == mb.on) continue;
				mb.on = on;
				if (!on && !go.activeInHierarchy) StopCoroutines(mb);
				Call(mb, on ? "OnEnable" : "OnDisable", null);
			}
			if (deep) foreach (Transform t in go.transform.children.ToArray()) Refresh(t.gameObject, true);
		}

		internal static void Build(Action build)
		{
			buildDepth++;
			try { build(); }
			finally { buildDepth--; }
			if (buildDepth > 0) return;
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) Refresh(go, true);
		}

		internal static Object Instantiate(Object original, Vector3? position)
		{
			GameObject template = original as GameObject ?? ((Component)original).gameObject;
			// Only objects built through Resources.Load can be cloned here, whereas Unity's
			// Instantiate copies any object, scene objects included.
			if (template.prefab == null) throw new NotSupportedException("Instantiate: '" + template.name + "' is not a prefab from Resources.Load");
			GameObject go = null;
			Build(() =>
			{
				go = template.prefab();
				if (position != null) go.transform.position = position.Value;
			});
			return original is GameObject ? (Object)go : go.GetComponent(original.GetType());
		}

		internal static void LoadLevel(int index)
		{
			Action build;
			if (!Application.scenes.TryGetValue(index, out build)) { Debug.LogError("Level " + index + " is not registered"); return; }
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.keep) DestroyNow(go);
			Build(build);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				go.transform.SetParent(null);
				Kill(go);
				return;
			}
			Component c = obj as Component;
			if (c == null) { obj.destroyed = true; return; }
			// Destroying a Transform is silently ignored here, whereas Unity logs an error saying
			// the game object should be destroyed instead.
			if (c is Transform) return;
			Disable(c);
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		static void Disable(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			StopCoroutines(mb);
			if (mb.on) { mb.on = false; Call(mb, "OnDisable", null); }
			if (mb.awoken) Call(mb, "OnDestroy", null);
		}

		static void Kill(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) Disable(c);
			foreach (Transform t in go.transform.children.ToArray()) Kill(t.gameObject);
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
			objects.Remove(go);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				co.done = true;
				return co;
			}
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines) if (ReferenceEquals(co.owner, owner)) co.done = true;
		}

		static void Advance(Coroutine co)
		{
			co.frame = frame;
			try
			{
				if (!co.routine.MoveNext()) { co.done = true; return; }
			}
			catch (Exception e) { co.done = true; Report(e); return; }
			object wait = co.routine.Current;
			if (wait is IEnumerator) wait = StartCoroutine(co.owner, (IEnumerator)wait);
			if (wait is WaitForSeconds) co.until = time + ((WaitForSeconds)wait).seconds - 1e-6;
			co.wait = wait;
		}

		static bool Ready(Coroutine co)
		{
			object w = co.wait;
			if (w is WaitForEndOfFrame || co.frame == frame) return false;
			if (w is WaitForSeconds) return time >= co.until;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is Coroutine) return ((Coroutine)w).done;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				if (endOfFrame ? co.wait is WaitForEndOfFrame : Ready(co)) Advance(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> all = new List<MonoBehaviour>();
			foreach (GameObject go in objects)
				foreach (Component c in go.components) if (c is MonoBehaviour) all.Add((MonoBehaviour)c);
			return all;
		}

		// Continuations (ContinueWith) that game code starts on the main loop run there at the next frame, in order.
		sealed class MainLoopScheduler : TaskScheduler
		{
			List<Task> queued = new List<Task>();
			protected override void QueueTask(Task task) { lock (queued) queued.Add(task); }
			protected override bool TryExecuteTaskInline(Task task, bool wasQueued) { return TryExecuteTask(task); }
			protected override IEnumerable<Task> GetScheduledTasks() { lock (queued) return queued.ToArray(); }
			internal void RunQueued()
			{
				Task[] tasks;
				lock (queued) { tasks = queued.ToArray(); queued.Clear(); }
				foreach (Task t in tasks) TryExecuteTask(t);
			}
		}
		static MainLoopScheduler mainLoop = new MainLoopScheduler();

		internal static void OnMainLoop(Action action)
		{
			Task task = new Task(action);
			task.RunSynchronously(mainLoop);
			if (task.IsFaulted) ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
		}

		internal static void Frame() { OnMainLoop(FrameWork); }

		static void FrameWork()
		{
			mainLoop.RunQueued();
			frame++;
			// Time advances in fixed steps of 1/30 s per frame instead of Unity's measured time.
			// So a WaitForSeconds(1) begun at time 0 waits until 0.999999 and resumes on frame 30.
			time = frame * Step;
			if (pendingLevel >= 0)
			{
				int level = pendingLevel;
				AsyncOperation op = pendingOp;
				pendingLevel = -1;
				pendingOp = null;
				LoadLevel(level);
				if (op != null) op.Finish();
			}
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.on && !mb.started && !mb.destroyed) { mb.started = true; Call(mb, "Start", null); }
			// This loop sends only Start and Update. It has no LateUpdate or FixedUpdate step as
			// Unity's frame does.
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.on && mb.started && !mb.destroyed) Call(mb, "Update", null);
			RunCoroutines(false);
			global::LeanTween.Tick();
			StandIn.Player.ShowScreen();
			RunCoroutines(true);
			foreach (KeyValuePair<Object, double> d in destroys.ToArray())
				if (d.Value <= time + 1e-6) { destroys.Remove(d); DestroyNow(d.Key); }
		}

		internal static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			coroutines.Clear();
			destroys.Clear();
			buildDepth = templateMode = frame = 0;
			time = 0;
			pendingLevel = -1;
			pendingOp = null;
			mainLoop = new MainLoopScheduler();
		}
	}
}
