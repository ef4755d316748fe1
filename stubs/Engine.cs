// A plain stand-in for the Unity engine: the frame loop, time, input, logging, the debug lines and
// gizmos that a renderer would draw (recorded for a caller to read), a GUI that prints its labels,
// and raycasts against box colliders. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// The frame loop. The scene is the game objects made and not destroyed.
	/// </summary>
	public static class Engine
	{
		internal class Routine
		{
			public MonoBehaviour m_owner;
			public IEnumerator m_routine;
			public int m_frame;
		}

		internal static List<GameObject> s_objects = new List<GameObject>();
		internal static List<Object> s_destroy = new List<Object>();
		static List<Routine> s_routines = new List<Routine>();
		static Dictionary<string, MethodInfo> s_messages = new Dictionary<string, MethodInfo>();
		static int s_frame;

		internal static List<T> Live<T>()
		{
			return s_objects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_components.OfType<T>()).ToList();
		}

		public static void Frame()
		{
			Debug.lines.Clear();
			List<MonoBehaviour> live = Live<MonoBehaviour>();
			foreach(MonoBehaviour b in live.Where(b => !b.m_awoken))
			{
				b.m_awoken = true;
				Send(b, "Awake");
				if(b.enabled) Send(b, "OnEnable");
			}
			foreach(MonoBehaviour b in live.Where(b => b.enabled && !b.m_started))
			{
				b.m_started = true;
				Send(b, "Start");
			}
			Send(live, "FixedUpdate");
			Physics.Step();
			Send(live, "Update");
			foreach(Routine r in s_routines.Where(r => r.m_frame <= s_frame).ToList())
			{
				s_routines.Remove(r);
				if(r.m_owner && r.m_owner.gameObject.activeInHierarchy) Resume(r);
			}
			Send(live, "LateUpdate");
			foreach(ConfigurableJoint joint in Live<ConfigurableJoint>()) joint.Drive();
			foreach(Object o in s_destroy) Kill(o);
			s_destroy.Clear();
			Input.s_held = new HashSet<string>(Input.buttons);
			s_frame++;
		}

		/// <summary>
		/// Runs OnGUI and OnDrawGizmos, as a renderer drawing the current frame would.
		/// </summary>
		public static void Draw()
		{
			Gizmos.spheres.Clear();
			List<MonoBehaviour> live = Live<MonoBehaviour>();
			Send(live, "OnGUI");
			Send(live, "OnDrawGizmos");
		}

		/// <summary>
		/// Destroys the whole scene and resets input, for a new scene.
		/// </summary>
		public static void Clear()
		{
			s_objects.ToList().ForEach(Kill);
			s_routines.Clear();
			Input.axes.Clear();
			Input.buttons.Clear();
			Input.s_held.Clear();
		}

		internal static void Resume(Routine r)
		{
			if(!r.m_routine.MoveNext()) return;
			WaitForSeconds wait = r.m_routine.Current as WaitForSeconds;
			r.m_frame = s_frame + (wait == null ? 1 : Math.Max(1, (int)Math.Ceiling(wait.m_Seconds / Time.deltaTime - 0.001)));
			s_routines.Add(r);
		}

		static void Kill(Object o)
		{
			o.m_destroyed = true;
			GameObject go = o as GameObject;
			if(go is null)
			{
				((Component)o).gameObject.m_components.Remove((Component)o);
				return;
			}
			s_objects.Remove(go);
			go.m_components.ForEach(c => c.m_destroyed = true);
			go.transform.m_children.ToList().ForEach(t => Kill(t.gameObject));
			if(!(go.transform.parent is null)) go.transform.parent.m_children.Remove(go.transform);
		}

		static void Send(List<MonoBehaviour> live, string message)
		{
			foreach(MonoBehaviour b in live)
				if(b.enabled && b.m_started && b) Send(b, message);
		}

		/// <summary>
		/// Calls the message on the behaviour's class or a base class, whatever its access; an
		/// exception is logged, as Unity does.
		/// </summary>
		static void Send(MonoBehaviour b, string message)
		{
			MethodInfo method;
			string key = b.GetType() + "." + message;
			if(!s_messages.TryGetValue(key, out method))
			{
				for(Type t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				s_messages[key] = method;
			}
			try
			{
				if(method != null) method.Invoke(b, null);
			}
			catch(TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
		}
	}

	public static class Time
	{
		public static float deltaTime { get { return 0.02f; } }
	}

	/// <summary>
	/// The engine's part sets the axes and held buttons for each frame.
	/// </summary>
	public static class Input
	{
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static HashSet<string> buttons = new HashSet<string>();
		internal static HashSet<string> s_held = new HashSet<string>();

		public static float GetAxis(string axisName)
		{
			float value;
			axes.TryGetValue(axisName, out value);
			return value;
		}

		public static bool GetButton(string buttonName) { return buttons.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return buttons.Contains(buttonName) && !s_held.Contains(buttonName); }
	}

	public static class Debug
	{
		public static List<(Vector3 start, Vector3 end, Color color)> lines = new List<(Vector3, Vector3, Color)>();

		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { lines.Add((start, end, color)); }
	}

	public static class Gizmos
	{
		public static Color color;
		public static List<(Vector3 center, float radius, Color color)> spheres = new List<(Vector3, float, Color)>();

		public static void DrawWireSphere(Vector3 center, float radius) { spheres.Add((center, radius, color)); }
	}

	public class GUIStyle
	{
	}

	public class GUISkin
	{
		public GUIStyle box = new GUIStyle();
	}

	public static class GUI
	{
		public static GUISkin skin = new GUISkin();
	}

	/// <summary>
	/// Writes each label as one line to standard output; lays nothing out.
	/// </summary>
	public static class GUILayout
	{
		public static void Label(string text) { Console.WriteLine(text); }
		public static void Space(float pixels) { }
		public static void BeginVertical(GUIStyle style = null) { }
		public static void EndVertical() { }
		public static void BeginHorizontal(GUIStyle style = null) { }
		public static void EndHorizontal() { }
	}

	public struct RaycastHit
	{
		public float distance;
	}

	public struct LayerMask
	{
		public int value;

		/// <summary>
		/// Unity's built-in layers; the engine's part names the project's layers from 8 on.
		/// </summary>
		public static List<string> layerNames = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

		public static int NameToLayer(string layerName) { return layerNames.IndexOf(layerName); }

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		/// <summary>
		/// The nearest hit of the ray on a box collider of a layer in the mask; a box that holds
		/// the origin is not hit.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit { distance = Mathf.Infinity };
			direction = direction.normalized;
			foreach(BoxCollider box in Engine.Live<BoxCollider>().Where(b => (layerMask & (1 << b.gameObject.layer)) != 0))
			{
				float near = 0, far = maxDistance;
				Vector3 center = box.transform.position;
				bool inside = true;
				for(int i = 0; i < 3; i++)
				{
					float low = center[i] - box.size[i] / 2 - origin[i], high = low + box.size[i];
					if(direction[i] == 0)
					{
						if(low > 0 || high < 0) far = -1;
						continue;
					}
					inside &= low < 0 && high > 0;
					near = Math.Max(near, Math.Min(low / direction[i], high / direction[i]));
					far = Math.Min(far, Math.Max(low / direction[i], high / direction[i]));
				}
				if(near <= far && !inside && near < hitInfo.distance) hitInfo.distance = near;
			}
			return hitInfo.distance < Mathf.Infinity;
		}

		/// <summary>
		/// Moves each body with no body above it under gravity plus the forces added this step to
		/// it and to the bodies below it, over their total mass; the bodies below ride along.
		/// </summary>
		internal static void Step()
		{
			foreach(Rigidbody body in Engine.Live<Rigidbody>())
			{
				Transform t = body.transform.parent;
				while(!(t is null) && !t.rigidbody) t = t.parent;
				if(!(t is null)) continue;
				Vector3 force = Vector3.zero;
				float mass = 0;
				foreach(Rigidbody b in body.GetComponentsInChildren<Rigidbody>())
				{
					force += b.m_force;
					mass += b.mass;
					b.m_force = Vector3.zero;
				}
				body.velocity += (gravity + force / mass) * Time.deltaTime;
				body.transform.position += body.velocity * Time.deltaTime;
			}
		}
	}
}
