// Stand-in for the Unity engine (not rebuilt here): objects, components and the transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public class Object
	{
		internal bool destroyed;
		string objName = string.Empty;
		public virtual string name { get { return objName; } set { objName = value; } }

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static T Instantiate<T>(T original) where T : Object
		{
			// Only a GameObject can be cloned here: a component original leaves go null and throws
			// a NullReferenceException, whereas Unity clones the component's whole object and
			// returns the matching component.
			GameObject go = original as GameObject;
			return Host.Instantiate(go, go.transform.position, go.transform.rotation) as T;
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return Host.Instantiate(original as GameObject, position, rotation) as T;
		}

		// Removed at the end of the frame.
		public static void Destroy(Object obj)
		{
			// Anything but a GameObject is ignored here, whereas Unity's Destroy can also remove a
			// single component.
			GameObject go = obj as GameObject;
			if (go != null)
				Host.destroyQueue.Add(go);
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool inScene;
		bool active = true;
		public int layer;
		public Transform transform;

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool scene)
		{
			this.name = name;
			inScene = scene;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			if (scene)
				Host.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			active = value;
			Host.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (inScene)
				Host.Register(c);
			Host.Refresh(this);
			return c;
		}

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in components)
				if (c is T)
					return c as T;
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
					return;
				isEnabled = value;
				Host.Refresh(gameObject);
			}
		}
		public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnabled;
		public bool useGUILayout = true;
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentTr;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		public Vector3 position
		{
			// Transforms have no scale in this stub: the world position is the parent's position
			// plus its rotated local offset, whereas Unity also applies the parents' scale.
			get { return parentTr == null ? localPosition : parentTr.position + parentTr.rotation * localPosition; }
			set { localPosition = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * (value - parentTr.position); }
		}

		public Quaternion rotation
		{
			get { return parentTr == null ? localRotation : parentTr.rotation * localRotation; }
			set { localRotation = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
		}

		// Keeps the world pose, as Unity's parent setter does.
		public Transform parent
		{
			get { return parentTr; }
			set
			{
				if (parentTr == value)
					return;
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentTr != null)
					parentTr.children.Remove(this);
				parentTr = value;
				if (value != null)
					value.children.Add(this);
				position = p;
				rotation = r;
				Host.Refresh(gameObject);
			}
		}

		public int childCount { get { return children.Count; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public void Translate(Vector3 translation) { position += rotation * translation; }
		public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }

		// Walks by index, so a child detached inside the loop does not throw.
		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < children.Count; i++)
				yield return children[i];
		}
	}
}
