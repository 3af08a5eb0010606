// Stand-in for the Unity engine API (only the members the game calls): the engine's inner loop
// (object registry, lifetime, messages, coroutines, Invoke, frames, scene loading). Not public API.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The engine's state and loop, driven by Host.</summary>
	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		static readonly List<Component> held = new List<Component>();
		static bool loading;
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeCall> invokes = new List<InvokeCall>();
		internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static int pendingLoad = -1;
		internal static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		internal static HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		static float fixedAccumulator;
		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

		class InvokeCall { public MonoBehaviour owner; public string method; public float due; }

		// ---- registry and lifecycle ----

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static Component CreateComponent(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			components.Add(c);
			if (loading) { c.m_Held = true; held.Add(c); }
			return c;
		}

		/// <summary>Brings a component's Awake/OnEnable/OnDisable in line with its activity.</summary>
		internal static void Refresh(Component c)
		{
			Behaviour b = c as Behaviour;
			if ((object)b == null || b.m_Held || b.m_Destroyed) return;
			if (!b.m_Awoken && b.m_GameObject.ActiveInHierarchy)
			{
				b.m_Awoken = true;
				Message(b, "Awake");
				if (b.m_Destroyed) return;
			}
			bool active = b.m_GameObject.ActiveInHierarchy;
			bool want = active && b.m_Enabled && b.m_Awoken;
			if (want && !b.m_EnabledState)
			{
				b.m_EnabledState = true;
				Message(b, "OnEnable");
			}
			else if (!want && b.m_EnabledState)
			{
				b.m_EnabledState = false;
				Message(b, "OnDisable");
			}
			if (!active && b is MonoBehaviour) StopAllCoroutines((MonoBehaviour)b);
		}

		internal static void RefreshTree(GameObject go)
		{
			foreach (GameObject g in Tree(go))
				foreach (Component c in g.m_Components.ToArray())
					Refresh(c);
		}

		/// <summary>The GameObject and its descendants, parents first, children in order.</summary>
		internal static List<GameObject> Tree(GameObject go)
		{
			List<GameObject> list = new List<GameObject>();
			AddTree(go, list);
			return list;
		}

		static void AddTree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				AddTree(child.m_GameObject, list);
		}

		internal static void SetParent(Transform t, Transform parent)
		{
			if ((object)t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
			t.m_Parent = parent;
			if ((object)parent != null) parent.m_Children.Add(t);
			RefreshTree(t.m_GameObject);
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).m_GameObject;
			if ((object)go == null) return;
			Transform root = go.m_Transform;
			while ((object)root.m_Parent != null) root = root.m_Parent;
			// The object's root is kept here even when the object is a child. Unity only applies
			// DontDestroyOnLoad to root GameObjects, or to components on them, and logs a warning
			// for any other object.
			root.m_GameObject.m_KeepOnLoad = true;
		}

		internal static void Destroy(Object obj)
		{
			if (Object.IsNull(obj) || obj.m_DestroyQueued) return;
			obj.m_DestroyQueued = true;
			destroyQueue.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			if (obj is GameObject)
			{
				GameObject go = (GameObject)obj;
				List<GameObject> tree = Tree(go);
				foreach (GameObject g in tree)
					foreach (Component c in g.m_Components.ToArray())
						DisableForDestroy(c);
				foreach (GameObject g in tree)
					foreach (Component c in g.m_Components.ToArray())
						if (c.m_Awoken && !c.m_Destroyed) Message(c, "OnDestroy");
				Transform t = go.m_Transform;
				if ((object)t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
				t.m_Parent = null;
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_Components) Forget(c);
					g.m_Destroyed = true;
					objects.Remove(g);
				}
			}
			else if (obj is Component)
			{
				Component c = (Component)obj;
				if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.m_GameObject.name + "'."); return; }
				DisableForDestroy(c);
				if (c.m_Awoken) Message(c, "OnDestroy");
				c.m_GameObject.m_Components.Remove(c);
				Forget(c);
			}
			else
				obj.m_Destroyed = true;
		}

		static void DisableForDestroy(Component c)
		{
			if (c.m_EnabledState)
			{
				c.m_EnabledState = false;
				Message(c, "OnDisable");
			}
			if (c is MonoBehaviour) StopAllCoroutines((MonoBehaviour)c);
		}

		static void Forget(Component c)
		{
			c.m_Destroyed = true;
			components.Remove(c);
			held.Remove(c);
		}

		// ---- finding ----

		internal static Object FindObjectOfType(Type type)
		{
			foreach (Component c in components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c) && c.m_GameObject.ActiveInHierarchy) return c;
			return null;
		}

		internal static List<Component> ComponentsInChildren(GameObject go, Type type, bool includeInactive, bool firstOnly)
		{
			List<Component> found = new List<Component>();
			foreach (GameObject g in Tree(go))
			{
				if (!includeInactive && !g.ActiveInHierarchy) continue;
				foreach (Component c in g.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c))
					{
						found.Add(c);
						if (firstOnly) return found;
					}
			}
			return found;
		}

		internal static GameObject FindGameObject(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.Trim('/').Split('/');
				foreach (GameObject g in objects)
				{
					if (g.m_Destroyed || (object)g.m_Transform.m_Parent != null || g.name != parts[0]) continue;
					Transform t = g.m_Transform;
					for (int i = 1; i < parts.Length && (object)t != null; i++)
						t = t.m_Children.Find(x => x.m_GameObject.name == parts[i]);
					if ((object)t != null && t.m_GameObject.ActiveInHierarchy) return t.m_GameObject;
				}
				return null;
			}
			foreach (GameObject g in objects)
				if (!g.m_Destroyed && g.name == name && g.ActiveInHierarchy) return g;
			return null;
		}

		// ---- messages ----

		static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				if (found != null) break;
			}
			methodCache[key] = found;
			return found;
		}

		internal static bool HasMethod(Component c, string name, int argCount) { return FindMethod(c.GetType(), name, argCount) != null; }

		/// <summary>Calls the named method on the component if it has one; exceptions are logged.</summary>
		internal static bool Message(Component c, string name, params object[] args)
		{
			MethodInfo m = FindMethod(c.GetType(), name, args.Length);
			if (m == null && args.Length == 1) { m = FindMethod(c.GetType(), name, 0); args = new object[0]; }
			if (m == null) return false;
			try
			{
				object result = m.Invoke(c, args);
				if (result is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)result);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return true;
		}

		internal static void SendMessage(GameObject go, string name, object value)
		{
			bool any = false;
			if (!go.ActiveInHierarchy) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if ((object)b == null || b.m_Destroyed) continue;
				any |= value == null ? Message(b, name) : Message(b, name, value);
			}
			if (!any) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void RunCallback(Action callback)
		{
			try { callback(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (!owner.m_GameObject.ActiveInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.routine = routine;
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			co.lastStepFrame = Time.frameCount;
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (co.done) return;
			if (!more) { co.done = true; coroutines.Remove(co); return; }
			object y = co.routine.Current;
			co.wait = y;
			if (y is WaitForSeconds) co.waitUntil = Time.time + ((WaitForSeconds)y).seconds;
			else if (y is IEnumerator) co.wait = StartCoroutine(co.owner, (IEnumerator)y);
		}

		static bool Ready(Coroutine co)
		{
			object w = co.wait;
			if (w == null) return true;
			if (w is WaitForSeconds) return Time.time >= co.waitUntil;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is WWW) return ((WWW)w).isDone;
			// Any other yielded value resumes on the next frame, as null does. In Unity, yield
			// instructions such as WaitForFixedUpdate and WaitForEndOfFrame each wait for their
			// own point in the frame.
			return true;
		}

		internal static void StopCoroutine(MonoBehaviour owner, Coroutine co)
		{
			if (co == null || !ReferenceEquals(co.owner, owner)) return;
			co.done = true;
			coroutines.Remove(co);
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (ReferenceEquals(co.owner, owner)) { co.done = true; coroutines.Remove(co); }
		}

		internal static void Invoke(MonoBehaviour owner, string method, float delay)
		{
			invokes.Add(new InvokeCall { owner = owner, method = method, due = Time.time + delay });
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject) return new Cloner().CloneTree((GameObject)original);
			if (original is Component)
			{
				Cloner cloner = new Cloner();
				cloner.CloneTree(((Component)original).m_GameObject);
				return (Object)cloner.map[original];
			}
			// A plain Object, such as an asset, gets a shallow member copy here, so reference-type
			// fields like lists stay shared with the original. Unity's Instantiate copies
			// serialized data, so the clone gets its own lists and arrays.
			Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		/// <summary>Copies a GameObject tree as the engine's serializer would: serialized fields copied,
		/// references into the tree pointing into the copy.</summary>
		class Cloner
		{
			internal readonly Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			readonly List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();

			internal GameObject CloneTree(GameObject source)
			{
				GameObject root = CloneObject(source, null);
				root.name = source.name + "(Clone)";
				foreach (KeyValuePair<Component, Component> p in pairs)
					CopyFields(p.Key, p.Value, p.Key.GetType());
				foreach (KeyValuePair<Component, Component> p in pairs)
					if (!(p.Value is Transform)) Refresh(p.Value);
				return root;
			}

			GameObject CloneObject(GameObject source, Transform parent)
			{
				GameObject go = new GameObject(source.name);
				go.m_ActiveSelf = source.m_ActiveSelf;
				go.tag = source.tag;
				map[source] = go;
				map[source.m_Transform] = go.m_Transform;
				pairs.Add(new KeyValuePair<Component, Component>(source.m_Transform, go.m_Transform));
				if ((object)parent != null) { go.m_Transform.m_Parent = parent; parent.m_Children.Add(go.m_Transform); }
				foreach (Component c in source.m_Components)
				{
					if (c is Transform || c.m_Destroyed) continue;
					Component copy = CreateComponent(go, c.GetType());
					map[c] = copy;
					pairs.Add(new KeyValuePair<Component, Component>(c, copy));
				}
				foreach (Transform child in source.m_Transform.m_Children)
					CloneObject(child.m_GameObject, go.m_Transform);
				return go;
			}

			void CopyFields(object from, object to, Type type)
			{
				for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				{
					bool engineType = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
					foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
#pragma warning disable SYSLIB0050
						if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly) continue;
#pragma warning restore SYSLIB0050
						// Only public fields of game types are copied here. Unity's serializer
						// also copies private fields marked with SerializeField.
						if (!engineType && !(f.IsPublic && Serializable(f.FieldType))) continue;
						f.SetValue(to, Copy(f.GetValue(from), 0));
					}
				}
			}

			static bool Serializable(Type t)
			{
				if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
				if (typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)) return true;
				if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
				return t.Assembly == typeof(Engine).Assembly && t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
					&& !typeof(Delegate).IsAssignableFrom(t);
			}

			object Copy(object value, int depth)
			{
				// A null stays null here. Unity's serializer gives a null field whose type is a
				// serializable custom class a fresh instance in the copy.
				if (value == null) return null;
				if (value is Object)
				{
					object mapped;
					return map.TryGetValue(value, out mapped) ? mapped : value;
				}
				Type t = value.GetType();
				if (t.IsValueType || value is string) return value;
				if (value is Delegate)
				{
					Delegate d = (Delegate)value;
					object target;
					if (d.Target != null && d.GetInvocationList().Length == 1 && map.TryGetValue(d.Target, out target))
						return Delegate.CreateDelegate(d.GetType(), target, d.Method);
					return d;
				}
				if (value is Array)
				{
					Array a = (Array)value;
					Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), depth), i);
					return copy;
				}
				if (value is IList && t.IsGenericType)
				{
					IList copy = (IList)Activator.CreateInstance(t);
					foreach (object o in (IList)value) copy.Add(Copy(o, depth));
					return copy;
				}
				if (depth > 8) return null;
				object result;
				try { result = Activator.CreateInstance(t, true); }
				catch (MissingMethodException) { result = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
				CopyFields(value, result, t);
				return result;
			}
		}

		// ---- scenes ----

		internal static int SceneIndex(string name) { return scenes.FindIndex(s => s.Key == name); }

		internal static void RequestLoad(int index)
		{
			if (index < 0 || index >= scenes.Count) { Debug.LogError("Level " + index + " couldn't be loaded because it is not registered."); return; }
			pendingLoad = index;
		}

		internal static void LoadScene(int index, bool sendLevelWasLoaded)
		{
			FlushDestroyQueue();
			foreach (GameObject g in objects.ToArray())
				if (!g.m_Destroyed && (object)g.m_Transform.m_Parent == null && !g.m_KeepOnLoad) DestroyNow(g);
			Application.s_LoadedLevel = index;
			Application.s_LoadedLevelName = scenes[index].Key;
			loading = true;
			try { RunCallback(scenes[index].Value); }
			finally { loading = false; }
			List<Component> released = new List<Component>(held);
			held.Clear();
			foreach (Component c in released) c.m_Held = false;
			foreach (Component c in released) Refresh(c);
			if (sendLevelWasLoaded)
				foreach (Component c in components.ToArray())
					if (c is MonoBehaviour && !c.m_Destroyed && c.m_GameObject.ActiveInHierarchy) Message(c, "OnLevelWasLoaded", index);
			FlushDestroyQueue();
		}

		// ---- frames ----

		internal static void RunFrame(float seconds)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = seconds;
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += seconds;

			keysDown = keysPressed;
			keysUp = keysPressed;
			keysPressed = new HashSet<KeyCode>();

			int count = posted.Count;
			Action callback;
			for (int i = 0; i < count && posted.TryDequeue(out callback); i++) RunCallback(callback);

			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.m_Started && c.m_EnabledState && !c.m_Destroyed)
				{
					c.m_Started = true;
					Message(c, "Start");
				}

			float frameDelta = Time.deltaTime;
			fixedAccumulator += frameDelta;
			// There is no catch-up limit, so a long frame runs as many FixedUpdates as fit in the
			// accumulated time. Unity caps the time simulated per frame at Time.maximumDeltaTime.
			while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				CallOnRunning("FixedUpdate");
			}
			Time.deltaTime = frameDelta;

			CallOnRunning("Update");

			foreach (InvokeCall call in invokes.ToArray())
			{
				if (call.due > Time.time) continue;
				invokes.Remove(call);
				if (call.owner.m_Destroyed) continue;
				if (!Message(call.owner, call.method) && !HasMethod(call.owner, call.method, 0))
					Debug.LogError("Trying to Invoke method: " + call.owner.GetType().Name + "." + call.method + " couldn't be called.");
			}

			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && co.lastStepFrame != Time.frameCount && !co.owner.m_Destroyed && Ready(co)) Step(co);

			CallOnRunning("LateUpdate");

			FlushDestroyQueue();
			if (pendingLoad >= 0)
			{
				int index = pendingLoad;
				pendingLoad = -1;
				LoadScene(index, true);
			}
		}

		static void CallOnRunning(string message)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && c.m_Started && c.m_EnabledState && !c.m_Destroyed) Message(c, message);
		}

		static void FlushDestroyQueue()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] queue = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in queue) DestroyNow(o);
			}
		}

		internal static void Reset()
		{
			foreach (GameObject g in objects) g.m_Destroyed = true;
			foreach (Component c in components) c.m_Destroyed = true;
			objects.Clear();
			components.Clear();
			held.Clear();
			loading = false;
			destroyQueue.Clear();
			coroutines.Clear();
			invokes.Clear();
			scenes.Clear();
			pendingLoad = -1;
			Action ignored;
			while (posted.TryDequeue(out ignored)) { }
			keysPressed = new HashSet<KeyCode>();
			keysDown = new HashSet<KeyCode>();
			keysUp = new HashSet<KeyCode>();
			fixedAccumulator = 0f;
			Time.Reset();
			Application.s_LoadedLevel = 0;
			Application.s_LoadedLevelName = "";
			PlayerPrefs.Unload();
		}
	}
}
