// A plain stand-in for the Unity engine: objects, game objects, components and transforms. A
// destroyed object is false and == null, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool m_destroyed;

		public static implicit operator bool(Object o) { return !(o is null) && !o.m_destroyed; }
		public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b) || !a && !b; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static Object FindObjectOfType(Type type)
		{
			return Engine.Live<Component>().FirstOrDefault(type.IsInstanceOfType);
		}

		public static void Destroy(Object obj)
		{
			Engine.s_destroy.Add(obj);
		}

		/// <summary>
		/// Clones the object's game object with its children and components, points every
		/// reference into the original at its clone, and makes the clone active in the scene.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject go = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>();
			foreach(Component c in go.GetComponentsInChildren<Component>())
			{
				if(!map.ContainsKey(c.gameObject)) map[c.gameObject] = c.gameObject.MemberwiseClone();
				MonoBehaviour clone = (map[c] = c.MemberwiseClone()) as MonoBehaviour;
				// Awake and Start wait for the next Engine.Frame here, while Unity calls Awake
				// inside Instantiate when the clone is active.
				if(clone) clone.m_awoken = clone.m_started = false;
			}
			foreach(object clone in map.Values)
			{
				for(Type t = clone.GetType(); t != typeof(object); t = t.BaseType)
					foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(clone, Remap(f.GetValue(clone), map));
				if(clone is GameObject) Engine.s_objects.Add((GameObject)clone);
			}
			GameObject root = (GameObject)map[go];
			// The clone is always set active here, while in Unity a clone of an inactive object
			// stays inactive.
			root.SetActive(true);
			root.transform.position = position;
			root.transform.rotation = rotation;
			return map[original] as Object;
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			object clone;
			if(value is Object && map.TryGetValue(value, out clone)) return clone;
			Array array = value as Array;
			if(array != null)
			{
				array = (Array)array.Clone();
				for(int i = 0; i < array.Length; i++) array.SetValue(Remap(array.GetValue(i), map), i);
				return array;
			}
			IList list = value as IList;
			if(list == null) return value;
			IList copy = (IList)Activator.CreateInstance(value.GetType());
			foreach(object item in list) copy.Add(Remap(item, map));
			return copy;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		bool m_active = true;
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			Engine.s_objects.Add(this);
			AddComponent<Transform>();
		}

		public Transform transform { get { return (Transform)m_components[0]; } }
		public bool activeInHierarchy { get { return m_active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value) { m_active = value; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach(RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if(!GetComponent(r.m_Type0)) AddComponent(r.m_Type0);
			// Awake waits for the next Engine.Frame here, while Unity calls Awake and OnEnable
			// inside AddComponent on an active object.
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			c.name = name;
			m_components.Add(c);
			return c;
		}

		public Component GetComponent(Type type) { return m_components.FirstOrDefault(type.IsInstanceOfType); }
		public T GetComponent<T>() { return m_components.OfType<T>().FirstOrDefault(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>()
		{
			// Inactive children are searched too here, while Unity's call with no argument skips
			// them.
			IEnumerable<T> found = m_components.OfType<T>();
			foreach(Transform child in transform.m_children) found = found.Concat(child.gameObject.GetComponentsInChildren<T>());
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started;

		public void StartCoroutine(IEnumerator routine)
		{
			Engine.Resume(new Engine.Routine { m_owner = this, m_routine = routine });
		}
	}

	public enum Space { World, Self }

	public class Transform : Component
	{
		Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		/// <summary>
		/// Setting the parent keeps the world position and rotation.
		/// </summary>
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				if(!(m_parent is null)) m_parent.m_children.Remove(this);
				m_parent = value;
				if(!(value is null)) value.m_children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Vector3 position
		{
			get { return m_parent is null ? localPosition : m_parent.TransformPoint(localPosition); }
			set { localPosition = m_parent is null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent is null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = m_parent is null ? value.normalized : Quaternion.Inverse(m_parent.rotation) * value.normalized; }
		}

		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }

		/// <summary>
		/// There is no scale here, while Unity's TransformPoint also applies the transform's scale.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * p; }
		public Vector3 InverseTransformPoint(Vector3 p) { return Quaternion.Inverse(rotation) * (p - position); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}
	}
}
