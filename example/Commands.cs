/*
 * Turns one typed line into an action on the running scene. Execute splits off the verb and
 * dispatches it. Every command reaches objects through FindType, SceneObjects and Target, which
 * resolve "Type" or "Type#n" to a live component outside the inactive "Prefabs" root. Click and
 * type refuse any object for which Kit.CoverOver returns a cover. Click then goes through a button
 * wired to the method when one exists, and calls the method directly only when none is. Failures
 * print one line and the session goes on; only quit makes Execute return false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The typed commands (a user's hands and eyes):
	///   click Type[#n].Method [arg]   calls what a button would: the public method on the active object of that type
	///                                 (the n-th, from 0, when there are several; an inactive one if none is active);
	///                                 through a shown, interactable button wired to it, if any; never a purchase answer
	///                                 or under a cover
	///   type Type[#n].field text      types into that field: InputField text, Slider value, Toggle isOn; not under a cover
	///   tap nationId                  mouse down and up on that nation
	///   key KeyCode                   presses a key for one frame
	///   wait seconds                  lets the frames run for that long
	///   show Type[#n]                 prints that object's public fields
	///   map                           prints each nation: id, key, owner, troops
	///   quit                          ends the program
	/// </summary>
	public class Commands
	{
		const BindingFlags PUBLIC = BindingFlags.Instance | BindingFlags.Public;

		/// <summary>Methods that only a purchase answer runs: no button does.</summary>
		static readonly HashSet<string> purchaseAnswers = new HashSet<string> {
			"UpsellingController.SuccessCallback", "UpsellingController.FailCallback",
			"MainMenuUpsellingController.SuccessCallback", "MainMenuUpsellingController.FailCallback",
			"OnlineUpsellingController.SuccessCallback", "OnlineUpsellingController.FailCallback",
			"OfflineGameOptionsViewController.SetUpUnrestricted",
		};

		readonly TextWriter output;
		readonly Frames frames;
		/// <summary>
		/// Shared by all instances. It maps each requested name to the type found, so each name
		/// scans the loaded assemblies at most once.
		/// </summary>
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		public Commands(TextWriter output, Frames frames)
		{
			this.output = output;
			this.frames = frames;
		}

		/// <summary>Runs one command line; false when the program should end.</summary>
		public bool Execute(string line)
		{
			// The verb is everything before the first space, and the rest is trimmed. A line that
			// starts with a space has space == 0, so the whole line stays the verb and is reported
			// as unknown; so is an empty line. Verbs are case sensitive, while key names are
			// matched ignoring case.
			string verb = line;
			string rest = string.Empty;
			int space = line.IndexOf(' ');
			if (space > 0)
			{
				verb = line.Substring(0, space);
				rest = line.Substring(space + 1).Trim();
			}
			try
			{
				switch (verb)
				{
				case "click": Click(rest); break;
				case "type": TypeInto(rest); break;
				case "tap": Tap(rest); break;
				case "key": Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
				case "wait": frames.Wait(float.Parse(rest, CultureInfo.InvariantCulture)); break;
				case "show": Show(rest); break;
				case "map": ShowMap(); break;
				case "quit": return false;
				default:
					output.WriteLine("error: unknown command '" + verb + "' (click, type, tap, key, wait, show, map, quit)");
					break;
				}
			}
			catch (CommandException e)
			{
				output.WriteLine("error: " + e.Message);
			}
			catch (TargetInvocationException e)
			{
				// Reflection wraps whatever the invoked game method threw. The inner exception is
				// printed with its stack trace, since that is where the failure happened.
				Exception inner = e.InnerException ?? e;
				output.WriteLine("exception: " + inner.GetType().Name + ": " + inner.Message);
				output.WriteLine(inner.StackTrace);
			}
			catch (Exception e)
			{
				output.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
			}
			return true;
		}

		class CommandException : Exception
		{
			public CommandException(string message) : base(message) { }
		}

		// ---------------------------------------------------------------- finding things

		public static Type FindType(string name)
		{
			// A full-name match always wins and replaces an earlier simple-name match. Among
			// simple-name matches, only the first one seen in assembly order is kept. So "Map"
			// returns the first class named Map in any loaded assembly, unless some type's full
			// name is exactly "Map".
			Type found;
			if (types.TryGetValue(name, out found))
				return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] all;
				try { all = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { all = e.Types.Where(t => t != null).ToArray(); }
				foreach (Type t in all)
				{
					// Assemblies that fail to load some types still contribute the ones that did
					// load, with the nulls dropped.
					if (t.FullName == name || (t.Name == name && found == null))
						found = t;
				}
			}
			// Stored even when null, so a later lookup of a name that matched nothing returns null
			// without scanning again.
			types[name] = found;
			return found;
		}

		/// <summary>Prefabs sit under the inactive root "Prefabs": they are not scene objects.</summary>
		static bool InPrefab(Component c)
		{
			// Climbs to the hierarchy root. Only a root that is named "Prefabs" and is itself
			// inactive marks a template, so an active root with that name counts as scene content.
			Transform t = c.transform;
			while (t.parent != null)
				t = t.parent;
			return t.name == "Prefabs" && !t.gameObject.activeSelf;
		}

		/// <summary>The scene's live components of a type, in creation order.</summary>
		public static List<Component> SceneObjects(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in Host.Components(type))
			{
				// The != null test uses Unity's equality, so destroyed components are skipped
				// along with real nulls.
				if (c != null && !InPrefab(c))
					list.Add(c);
			}
			return list;
		}

		static Type ComponentType(string name)
		{
			Type t = FindType(name);
			if (t == null || !typeof(Component).IsAssignableFrom(t))
				throw new CommandException("no component type named " + name);
			return t;
		}

		/// <summary>"Type" or "Type#n"; activeOnly prefers the active objects (falling back to the inactive ones).</summary>
		Component Target(string spec, bool activeOnly)
		{
			// Without "#", index 0 is used. The number counts within the chosen list. With three
			// Buttons whose second is inactive, click's "Button#1" is the third Button overall,
			// but show's "Button#1" is the second. When none is active, the active-only pick falls
			// back to all of them. A missing or non-numeric index throws a FormatException, which
			// Execute prints.
			int index = 0;
			string name = spec;
			int hash = spec.IndexOf('#');
			if (hash >= 0)
			{
				name = spec.Substring(0, hash);
				index = int.Parse(spec.Substring(hash + 1), CultureInfo.InvariantCulture);
			}
			Type type = ComponentType(name);
			List<Component> all = SceneObjects(type);
			List<Component> pick = all;
			if (activeOnly)
			{
				List<Component> active = all.Where(c => c.gameObject.activeInHierarchy).ToList();
				if (active.Count > 0)
					pick = active;
			}
			if (pick.Count == 0)
				throw new CommandException("no " + name + " in the scene");
			if (index < 0 || index >= pick.Count)
				throw new CommandException(name + "#" + index + ": there are " + pick.Count);
			return pick[index];
		}

		/// <summary>Splits "Type[#n].member" at its last dot.</summary>
		static void SplitMember(string spec, out string target, out string member)
		{
			// Splitting at the last dot lets a namespaced type through: "Example.Map.Foo" gives
			// target "Example.Map" and member "Foo". A leading dot, no dot or a trailing dot is
			// refused.
			int dot = spec.LastIndexOf('.');
			if (dot <= 0 || dot == spec.Length - 1)
				throw new CommandException("expected Type.member, got '" + spec + "'");
			target = spec.Substring(0, dot);
			member = spec.Substring(dot + 1);
		}

		static GameObject FindObject(string name)
		{
			foreach (Component t in SceneObjects(typeof(Transform)))
			{
				if (t.gameObject.name == name)
					return t.gameObject;
			}
			throw new CommandException("no object named " + name);
		}

		static object Convert(string text, Type type)
		{
			if (type == typeof(string))
				return text;
			// Only "1", "true" or "on", in any case, read as true. Any other text, typos included,
			// reads as false instead of failing.
			if (type == typeof(bool))
				return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase) || text.Equals("on", StringComparison.OrdinalIgnoreCase);
			if (type.IsEnum)
				return Enum.Parse(type, text, true);
			// Object and component arguments are GameObject names resolved by FindObject, which
			// returns the first scene object with that name, active or not. A component argument
			// must be on that very object.
			if (type == typeof(GameObject))
				return FindObject(text);
			if (typeof(Component).IsAssignableFrom(type))
			{
				Component c = FindObject(text).GetComponent(type);
				if (c == null)
					throw new CommandException("object " + text + " has no " + type.Name);
				return c;
			}
			// Everything else goes through ChangeType with the invariant culture, so "3" becomes
			// int 3 and "1.5" becomes float 1.5; unparsable text throws.
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		// ---------------------------------------------------------------- commands

		void Click(string rest)
		{
			string spec = rest;
			string arg = null;
			int space = rest.IndexOf(' ');
			if (space > 0)
			{
				spec = rest.Substring(0, space);
				arg = rest.Substring(space + 1).Trim();
			}
			string target, method;
			SplitMember(spec, out target, out method);
			Component c = Target(target, true);
			Uncovered(c, target);
			// The key is the component's runtime class name, a dot and the method. The check runs
			// after Target and the cover check but before any method lookup.
			if (purchaseAnswers.Contains(c.GetType().Name + "." + method))
				throw new CommandException(c.GetType().Name + "." + method + " answers a purchase: no button runs it");
			// Only methods with no parameter or exactly one can be clicked. Whether an argument
			// was typed decides which overload is sought.
			int count = arg == null ? 0 : 1;
			MethodInfo m = null;
			// Walks from the runtime class toward its bases one level at a time, so the most
			// derived public declaration with that name and parameter count wins.
			for (Type t = c.GetType(); t != null && m == null; t = t.BaseType)
				m = t.GetMethods(PUBLIC | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == count);
			if (m == null)
				throw new CommandException(c.GetType().Name + " has no public method " + method + " taking " + count + " argument" + (count == 1 ? "" : "s"));
			// The argument is converted to the parameter's type even on the button path, because
			// the wired arguments are compared with the converted value, not the text.
			object[] args = count == 0 ? new object[0] : new object[] { Convert(arg, m.GetParameters()[0].ParameterType) };
			List<Kit.Wire> wires = Kit.WiresTo(c, method);
			// Once any button is wired to this method on this object, the click must go through a
			// button and the method is never called directly. Here m only validates the name and
			// supplies the parameter type.
			if (wires.Count > 0)
			{
				// Each argument is compared by Equals. With two buttons wired to one method with
				// arguments 0 and 1, a click with argument 1 keeps only the second.
				wires = wires.FindAll(x => x.args.SequenceEqual(args));
				if (wires.Count == 0)
					throw new CommandException("no button runs " + method + " " + arg);
				// Preference goes to a shown, interactable and enabled button, then any shown one,
				// then the first wire. The checks below then report why the chosen button cannot
				// be pressed.
				Kit.Wire w = wires.Find(x => x.button.gameObject.activeInHierarchy && x.button.interactable && x.button.enabled)
					?? wires.Find(x => x.button.gameObject.activeInHierarchy) ?? wires[0];
				if (!w.button.gameObject.activeInHierarchy)
					throw new CommandException("button '" + w.button.name + "' is not shown: nothing to press");
				if (!w.button.interactable || !w.button.enabled)
					throw new CommandException("button '" + w.button.name + "' is not interactable: the press does nothing");
				// Sends a pointer click to the button's GameObject through the current event
				// system, as a user's click would, so the button's own click handling runs.
				ExecuteEvents.Execute(w.button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
				return;
			}
			// No wired button exists, so the method is invoked directly. One that returns
			// IEnumerator is started as a coroutine on the same component, so its steps run over
			// later frames.
			object result = m.Invoke(c, args);
			if (m.ReturnType == typeof(IEnumerator))
				((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
		}

		void TypeInto(string rest)
		{
			int space = rest.IndexOf(' ');
			// The text is everything after the first space, untrimmed; with no space, the control
			// is set to empty text.
			string spec = space > 0 ? rest.Substring(0, space) : rest;
			string text = space > 0 ? rest.Substring(space + 1) : string.Empty;
			string target, member;
			SplitMember(spec, out target, out member);
			Component c = Target(target, true);
			Uncovered(c, target);
			FieldInfo f = c.GetType().GetField(member, PUBLIC);
			if (f == null)
				throw new CommandException(c.GetType().Name + " has no public field " + member);
			// The named public field holds the UI control, and the control itself is changed. A
			// Slider's number uses the invariant culture. A Toggle is read like a click argument,
			// so "off" or any unrecognised word unchecks it.
			object value = f.GetValue(c);
			if (value is InputField)
				((InputField)value).text = text;
			else if (value is Slider)
				((Slider)value).value = float.Parse(text, CultureInfo.InvariantCulture);
			else if (value is Toggle)
				((Toggle)value).isOn = (bool)Convert(text, typeof(bool));
			else
				throw new CommandException(member + " is a " + f.FieldType.Name + ": only an InputField, a Slider or a Toggle takes typing");
		}

		static void Uncovered(Component c, string target)
		{
			GameObject cover = Kit.CoverOver(c.gameObject);
			if (cover != null)
				throw new CommandException(target + " is covered by '" + cover.name + "' (active): the press reaches that instead");
		}

		static Map TheMap()
		{
			List<Component> maps = SceneObjects(typeof(Map));
			if (maps.Count == 0)
				throw new CommandException("no map in this scene");
			return (Map)maps[0];
		}

		void Tap(string rest)
		{
			int id = int.Parse(rest, CultureInfo.InvariantCulture);
			Nation nation = TheMap().GetNationWithId(id);
			if (nation == null)
				throw new CommandException("no nation " + id);
			// frames.Run sits between the down message and the two up messages, so the down is not
			// sent in the same step as the ups.
			Host.SendMouse(nation.gameObject, "OnMouseDown");
			frames.Run();
			Host.SendMouse(nation.gameObject, "OnMouseUp");
			Host.SendMouse(nation.gameObject, "OnMouseUpAsButton");
		}

		void ShowMap()
		{
			Map map = TheMap();
			foreach (Nation n in map.nations)
			{
				Player owner = n.Owner;
				string who = owner == null ? "-" : owner.playerName + " (id " + owner.playerId + ", color " + owner.colorId + ")";
				output.WriteLine(n.nationId + " " + n.localizationKey + " owner=" + who + " troops=" + n.Troops);
			}
		}

		void Show(string spec)
		{
			// Passing false lets inactive objects count in the index alongside active ones, unlike
			// click and type.
			Component c = Target(spec, false);
			output.WriteLine(Describe(c));
			foreach (FieldInfo f in PublicFields(c.GetType()))
				output.WriteLine("  " + f.Name + ": " + Describe(f.GetValue(c)));
		}

		static IEnumerable<FieldInfo> PublicFields(Type type)
		{
			// Builds the class chain upward while Kit.IsGameType holds, inserting each class at
			// the front so base fields print before derived ones. Nothing from the first failing
			// base upward is listed.
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && Kit.IsGameType(t); t = t.BaseType)
				chain.Insert(0, t);
			foreach (Type t in chain)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					yield return f;
		}

		static string Quote(string s)
		{
			// Null prints bare, which tells it apart from the text "null", which prints quoted.
			return s == null ? "null" : "\"" + s + "\"";
		}

		/// <summary>A value as the eye sees it: text, active, interactable, isOn, value.</summary>
		public static string Describe(object value)
		{
			// The first matching case wins, so order matters. InputField, Slider and Toggle are
			// Selectables and must precede that case, and Image and Text precede the Behaviour
			// case.
			if (value == null)
				return "null";
			UnityEngine.Object u = value as UnityEngine.Object;
			// A destroyed Unity object still holds a reference yet compares equal to null under
			// Unity's equality; the cast to object tells the two apart.
			if ((object)u != null && u == null)
				return "null (destroyed)";
			if (value is GameObject)
				return "active=" + ((GameObject)value).activeSelf;
			Component c = value as Component;
			if (c != null)
			{
				string active = "active=" + c.gameObject.activeSelf;
				if (value is InputField) return "text=" + Quote(((InputField)value).text) + " " + active;
				if (value is Text) return "text=" + Quote(((Text)value).text) + " " + active;
				if (value is Slider) return "value=" + ((Slider)value).value.ToString(CultureInfo.InvariantCulture) + " " + active;
				if (value is Toggle) return "isOn=" + ((Toggle)value).isOn + " " + active;
				if (value is Image) return "sprite=" + Short(((Image)value).sprite) + " color=" + ((Image)value).color + " " + active;
				if (value is Selectable) return "interactable=" + ((Selectable)value).interactable + " " + active;
				if (value is Transform) return "'" + c.gameObject.name + "' " + active;
				if (value is Behaviour) active += " enabled=" + ((Behaviour)value).enabled;
				return c.GetType().Name + " '" + c.gameObject.name + "' " + active;
			}
			if (u != null)
				return u.GetType().Name + " '" + u.name + "'";
			if (value is string)
				return Quote((string)value);
			if (value is float)
				return ((float)value).ToString(CultureInfo.InvariantCulture);
			// Prints the count, then the items only when there are eight or fewer. A List<int> of
			// 3 and 5 prints "[2] 3 5", while nine items print only "[9]".
			if (value is ICollection)
			{
				ICollection list = (ICollection)value;
				StringBuilder sb = new StringBuilder("[" + list.Count + "]");
				if (list.Count <= 8)
				{
					foreach (object o in list)
						sb.Append(" " + (o is UnityEngine.Object || o == null ? Short(o) : System.Convert.ToString(o, CultureInfo.InvariantCulture)));
				}
				return sb.ToString();
			}
			return System.Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		static string Short(object o)
		{
			UnityEngine.Object u = o as UnityEngine.Object;
			if (u == null)
				return "null";
			return "'" + u.name + "'";
		}
	}
}
