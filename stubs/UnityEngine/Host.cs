// Stand-in for the Unity engine API (only the members the game calls): the host side, which the
// engine's player would be. It registers scene builders, runs frames, presses keys, sends mouse
// messages and runs callbacks queued from other threads on the main thread.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Drives the engine stand-in: scenes, frames, input and callbacks from other threads.</summary>
	public static class Host
	{
		/// <summary>Set by Application.Quit: the program should end.</summary>
		public static bool QuitRequested;

		/// <summary>Registers a scene builder; the order of registration is the scene index.</summary>
		public static void RegisterScene(string name, Action builder)
		{
			Engine.scenes.Add(new KeyValuePair<string, Action>(name, builder));
		}

		/// <summary>Loads the first scene and runs one frame.</summary>
		public static void Start(string sceneName)
		{
			int index = Engine.SceneIndex(sceneName);
			if (index < 0) throw new ArgumentException("Scene '" + sceneName + "' is not registered.");
			Engine.LoadScene(index, false);
			RunFrame(1f / 60f);
		}

		/// <summary>Runs one frame of that duration (deltaTime = seconds * timeScale).</summary>
		public static void RunFrame(float seconds) { Engine.RunFrame(seconds); }

		/// <summary>A tap of the key: Input.GetKeyDown and GetKeyUp are both true during the next frame
		/// (as the Android back key gives them).</summary>
		public static void PressKey(KeyCode key) { Engine.keysPressed.Add(key); }

		/// <summary>Sends "OnMouseDown", "OnMouseUp" or "OnMouseUpAsButton" to the GameObject's behaviours.</summary>
		public static void SendMouse(GameObject go, string message)
		{
			if (!go || !go.ActiveInHierarchy) return;
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour && c.m_EnabledState && !c.m_Destroyed) Engine.Message(c, message);
		}

		/// <summary>Thread-safe; the callback runs on the main thread at the start of the next frame.</summary>
		public static void Post(Action callback) { Engine.posted.Enqueue(callback); }

		/// <summary>Every live component of that type (active or not), in creation order.</summary>
		public static List<Component> Components(Type type)
		{
			return Engine.components.FindAll(c => !c.m_Destroyed && type.IsInstanceOfType(c));
		}

		/// <summary>Destroys every object (kept ones too) and clears scenes, queued callbacks, keys and time.</summary>
		public static void Reset()
		{
			Engine.Reset();
			QuitRequested = false;
		}
	}
}
