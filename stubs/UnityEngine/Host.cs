// Stand-in for the Unity engine (not rebuilt here): the scene, the message calls and the frame loop
// that Unity runs; Host is the API the host part (scene builder, tests) drives it with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<GameObject> destroyQueue = new List<GameObject>();
		internal static MonoBehaviour current;
		static bool loaded;
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		public static List<string> Log = new List<string>();

		// A prefab: an asset outside the scene, with no messages and no raycast hits.
		public static GameObject Prefab(string name, Transform parent = null)
		{
			GameObject go = new GameObject(name, false);
			go.transform.parent = parent;
			return go;
		}

		public static IEnumerable<GameObject> Scene { get { return objects.Where(x => !x.destroyed); } }

		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			if (!loaded)
			{
				loaded = true;
				foreach (GameObject go in objects.ToArray())
					Refresh(go, false);
			}
			Network.Deliver();
			for (MonoBehaviour[] pending = Pending(); pending.Length > 0; pending = Pending())
				foreach (MonoBehaviour mb in pending)
				{
					mb.started = true;
					Send(mb, "Start");
				}
			Broadcast("Update");
			GUI.Drawn.Clear();
			// OnGUI runs once per frame here, whereas Unity calls it once for each GUI event,
			// layout and repaint included, so it can run several times a frame.
			Broadcast("OnGUI");
			foreach (GameObject go in destroyQueue.ToArray())
				Remove(go);
			destroyQueue.Clear();
			Input.mouseUp = false;
		}

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (Live(mb))
					Send(mb, "OnApplicationPause", paused);
		}

		// A frame message to every started, live behaviour.
		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && Live(mb))
					Send(mb, message);
		}

		static MonoBehaviour[] Pending() { return behaviours.Where(x => !x.started && Live(x)).ToArray(); }

		static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.isActiveAndEnabled; }

		internal static void Register(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
				behaviours.Add(mb);
		}

		// Calls Awake, OnEnable and OnDisable where the object's state in the hierarchy has changed.
		internal static void Refresh(GameObject root, bool withChildren = true)
		{
			if (!loaded || !root.inScene)
				return;
			foreach (Component c in root.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed)
					continue;
				if (!mb.awoken && root.activeInHierarchy)
				{
					mb.awoken = true;
					Send(mb, "Awake");
				}
				bool on = mb.awoken && mb.isActiveAndEnabled && !root.destroyed;
				if (on != mb.onEnabled)
				{
					mb.onEnabled = on;
					Send(mb, on ? "OnEnable" : "OnDisable");
				}
			}
			if (withChildren)
				foreach (Transform child in root.transform.children.ToArray())
					Refresh(child.gameObject);
		}

		// Calls a message by name on any access level; an exception is logged, as Unity does.
		internal static void Send(MonoBehaviour mb, string message, params object[] args)
		{
			MethodInfo m = Find(mb.GetType(), message, args.Length);
			if (m != null)
				Invoke(mb, m, args);
		}

		internal static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			MonoBehaviour previous = current;
			current = mb;
			try
			{
				m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.Log(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Debug.LogError(m.Name + ": " + e.Message);
			}
			finally
			{
				current = previous;
			}
		}

		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			string key = type.FullName + "." + name + "/" + argCount;
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
			methods[key] = found;
			return found;
		}

		internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = Copy(original, null);
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Enter(copy);
			Refresh(copy);
			return copy;
		}

		static GameObject Copy(GameObject original, Transform parent)
		{
			GameObject go = new GameObject(original.name, false);
			go.layer = original.layer;
			go.SetActive(original.activeSelf);
			go.transform.parent = parent;
			go.transform.localPosition = original.transform.localPosition;
			go.transform.localRotation = original.transform.localRotation;
			foreach (Component c in original.components.Skip(1))
			{
				Component n = go.AddComponent(c.GetType());
				for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && Serialized(f.FieldType))
							f.SetValue(n, CopyValue(f.GetValue(c)));
			}
			foreach (Transform child in original.transform.children)
				Copy(child.gameObject, go.transform);
			return go;
		}

		// Field types Unity serializes: plain values, engine structs and objects, and lists of them.
		static bool Serialized(Type t)
		{
			if (t.IsArray)
				return Serialized(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Serialized(t.GetGenericArguments()[0]);
			// A custom class marked [Serializable] is not copied here, though Unity would
			// serialize it and so clone it.
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsValueType && t.Namespace == "UnityEngine");
		}

		static object CopyValue(object value)
		{
			Array array = value as Array;
			if (array != null)
				return array.Clone();
			IList list = value as IList;
			if (list != null)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(item);
				return copy;
			}
			return value;
		}

		static void Enter(GameObject go)
		{
			go.inScene = true;
			objects.Add(go);
			foreach (Component c in go.components)
				Register(c);
			foreach (Transform child in go.transform.children)
				Enter(child.gameObject);
		}

		static void Remove(GameObject go)
		{
			go.destroyed = true;
			Refresh(go, false);
			foreach (Component c in go.components)
			{
				c.destroyed = true;
				behaviours.Remove(c as MonoBehaviour);
			}
			objects.Remove(go);
			foreach (Transform child in go.transform.children.ToArray())
				Remove(child.gameObject);
		}
	}

	public static class Time
	{
		/// <summary>
		/// A plain field that the host sets each frame, whereas Unity's Time.deltaTime is a
		/// read-only property.
		/// </summary>
		public static float deltaTime;
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed at 853 by 476 in this stub, whereas Unity reports the real size
		/// of the game window.
		/// </summary>
		public static int width = 853;
		public static int height = 476;
	}

	public static class Input
	{
		internal static bool mouseUp;
		// Pixels, y up from the bottom of the screen.
		public static Vector3 mousePosition;
		/// <summary>
		/// Only button 0 can report a release here, and only from Release until the end of the next
		/// frame; Unity tracks every mouse button.
		/// </summary>
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		// Host: the button is released at this point during the next frame.
		public static void Release(Vector2 pixel)
		{
			mousePosition = pixel;
			mouseUp = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			string line = message == null ? "Null" : message.ToString();
			Host.Log.Add(line);
			Console.WriteLine(line);
		}

		/// <summary>
		/// Writes through Log with an "Error: " prefix, rather than logging at Unity's error level.
		/// </summary>
		public static void LogError(object message) { Log("Error: " + message); }
	}
}
