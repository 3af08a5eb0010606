using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// What a scene file does for a builder: objects and components it creates, prefabs (kept under an
	/// inactive holder, so they never wake and are not found, while their clones come out active), and
	/// the serialized fields a scene would fill: a reference field left null is set to the scene's one
	/// object of that type when the type is one of the project's behaviours, else to a blank child
	/// object (with that component); art (Sprite, AudioClip, Texture2D) gets a blank placeholder; strings
	/// become "", arrays and lists empty, as Unity deserializes them.
	/// </summary>
	public static class Kit
	{
		static readonly List<Component> built = new List<Component>();
		static GameObject prefabs;
		static readonly Dictionary<GameObject, GameObject> covers = new Dictionary<GameObject, GameObject>();
		static readonly List<Wire> wires = new List<Wire>();

		/// <summary>One entry of a button's On Click list: a public method of a scene object, with its arguments.</summary>
		public class Wire
		{
			public Button button;
			public Component target;
			public string method;
			public object[] args;
		}

		/// <summary>
		/// Fields that a scene leaves empty because the code keeps run-time state in them.
		/// </summary>
		static readonly HashSet<string> runtimeFields = new HashSet<string> {
			"Rules.current",
			"AttackNationTool.targetGlow",
			"PlaceTroopTool.selectedNationGlow",
			"ContinentReinforcementTool.selectedNationGlow",
			"FortifyTroopTool.selectedNationGlow",
			"FortifyTroopTool.toNationGlow",
			"ProfileViewController.currentAchievement",
		};

		/// <summary>Runs a builder, then fills what it left empty. Every scene has its UI EventSystem.</summary>
		public static void Build(Action builder)
		{
			built.Clear();
			covers.Clear();
			wires.Clear();
			prefabs = null;
			New<UnityEngine.EventSystems.EventSystem>("EventSystem");
			builder();
			Fill();
			built.Clear();
			prefabs = null;
		}

		public static GameObject Obj(string name, GameObject parent = null, bool active = true)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
				go.transform.SetParent(parent.transform);
			if (!active)
				go.SetActive(false);
			return go;
		}

		public static T Add<T>(GameObject go) where T : Component
		{
			return (T)Add(go, typeof(T));
		}

		public static Component Add(GameObject go, Type type)
		{
			Component c = go.AddComponent(type);
			built.Add(c);
			return c;
		}

		/// <summary>A new object holding T.</summary>
		public static T New<T>(string name, GameObject parent = null, bool active = true) where T : Component
		{
			GameObject go = Obj(name, parent, active);
			return Add<T>(go);
		}

		/// <summary>n children named prefix0..prefix(n-1), each holding T.</summary>
		public static T[] Many<T>(GameObject parent, string prefix, int n) where T : Component
		{
			T[] a = new T[n];
			for (int i = 0; i < n; i++)
				a[i] = New<T>(prefix + i, parent);
			return a;
		}

		/// <summary>An object that is a prefab: under the scene's inactive holder, itself active.</summary>
		public static GameObject Prefab(string name)
		{
			if (prefabs == null)
				prefabs = Obj("Prefabs", null, false);
			return Obj(name, prefabs);
		}

		/// <summary>
		/// Lays cover over covered, as a UI element drawn on top: while cover is active, pressing what is
		/// under it reaches the cover instead (the host refuses a click there).
		/// </summary>
		public static void Cover(GameObject covered, GameObject cover)
		{
			covers[covered] = cover;
		}

		/// <summary>The active cover over that object, or null.</summary>
		public static GameObject CoverOver(GameObject go)
		{
			GameObject cover;
			if (covers.TryGetValue(go, out cover) && !IsNull(cover) && cover.activeInHierarchy)
				return cover;
			return null;
		}

		/// <summary>Wires button to target's method, as the scene's On Click list does: a click on the button runs it.</summary>
		public static void OnClick(Button button, Component target, string method, params object[] args)
		{
			MethodInfo m = target.GetType().GetMethod(method, args.Select(a => a.GetType()).ToArray());
			button.onClick.AddListener(() => {
				try { m.Invoke(target, args); }
				catch (TargetInvocationException e) { ExceptionDispatchInfo.Throw(e.InnerException); }
			});
			wires.Add(new Wire { button = button, target = target, method = method, args = args });
		}

		/// <summary>The buttons wired to that method of that object.</summary>
		public static List<Wire> WiresTo(Component target, string method)
		{
			return wires.FindAll(w => w.target == target && w.method == method);
		}

		public static bool IsGameType(Type t)
		{
			string ns = t.Namespace ?? string.Empty;
			return typeof(Component).IsAssignableFrom(t) && !ns.StartsWith("UnityEngine");
		}

		static bool IsNull(object o)
		{
			if (o == null)
				return true;
			UnityEngine.Object u = o as UnityEngine.Object;
			return u != null ? u == null : false;
		}

		/// <summary>The prefab root a component sits in, or null for a scene object.</summary>
		static Transform ScopeOf(Component c)
		{
			if (prefabs == null)
				return null;
			Transform t = c.transform;
			while (t != null)
			{
				if (t.parent == prefabs.transform)
					return t;
				t = t.parent;
			}
			return null;
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string))
				return true;
			if (typeof(UnityEngine.Object).IsAssignableFrom(t))
				return true;
			if (t.Namespace != null && t.Namespace.StartsWith("UnityEngine") && t.IsValueType)
				return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
		}

		public static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && IsGameType(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
						continue;
					if (!f.IsPublic)
						continue;
					yield return f;
				}
			}
		}

		static GameObject BlankChild(Component owner, string name, bool active)
		{
			return Obj(name, owner.gameObject, active);
		}

		static object BlankOf(Type ft, Component owner, string name, bool activeObject)
		{
			if (ft == typeof(GameObject))
				return BlankChild(owner, name, activeObject);
			if (ft == typeof(Transform) || ft == typeof(RectTransform))
				return BlankChild(owner, name, true).transform;
			if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
				return Add(BlankChild(owner, name, true), ft);
			return null;
		}

		static void Fill()
		{
			List<Component> snapshot = new List<Component>(built);
			foreach (Component c in snapshot)
			{
				if (IsNull(c) || !IsGameType(c.GetType()))
					continue;
				Transform scope = ScopeOf(c);
				foreach (FieldInfo f in SerializedFields(c.GetType()))
				{
					if (runtimeFields.Contains(f.DeclaringType.Name + "." + f.Name) || runtimeFields.Contains(c.GetType().Name + "." + f.Name))
						continue;
					Type ft = f.FieldType;
					object value = f.GetValue(c);
					if (ft == typeof(string))
					{
						if (value == null)
							f.SetValue(c, string.Empty);
					}
					else if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
					{
						if (!IsNull(value))
							continue;
						if (IsGameType(ft))
						{
							Component only = TheOne(ft, c, scope);
							if (only != null)
								f.SetValue(c, only);
						}
						else
						{
							object blank = BlankOf(ft, c, f.Name, false);
							if (blank != null)
								f.SetValue(c, blank);
						}
					}
					else if (ft == typeof(Sprite) || ft == typeof(AudioClip) || ft == typeof(Texture2D))
					{
						if (IsNull(value))
							f.SetValue(c, Resources.Load(f.Name, ft));
					}
					else if (ft.IsArray)
					{
						if (value != null || ft.GetArrayRank() != 1 || !Serializable(ft.GetElementType()))
							continue;
						Type et = ft.GetElementType();
						bool one = et == typeof(GameObject) || (typeof(Component).IsAssignableFrom(et) && !IsGameType(et) && !et.IsAbstract);
						Array a = Array.CreateInstance(et, one ? 1 : 0);
						if (one)
							a.SetValue(BlankOf(et, c, f.Name + "0", true), 0);
						f.SetValue(c, a);
					}
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
					{
						if (value == null && Serializable(ft.GetGenericArguments()[0]))
							f.SetValue(c, Activator.CreateInstance(ft));
					}
					else if (!ft.IsValueType && value == null && Serializable(ft) && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						f.SetValue(c, Activator.CreateInstance(ft));
					}
				}
			}
		}

		static Component TheOne(Type ft, Component self, Transform scope)
		{
			Component found = null;
			foreach (Component o in built)
			{
				if (IsNull(o) || o == self || !ft.IsInstanceOfType(o) || ScopeOf(o) != scope)
					continue;
				if (found != null)
					return null;
				found = o;
			}
			return found;
		}
	}
}
