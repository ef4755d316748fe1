// A plain stand-in for the Unity engine: the built-in components, curves and attributes that the
// scripts use. Bodies and joints move as the frame loop's physics step and joint drives say.
using System;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public float mass = 1;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		internal Vector3 m_force;

		/// <summary>
		/// The force acts in the next physics step; no torque.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			m_force += force;
		}
	}

	/// <summary>
	/// Drives its own object, kinematically: its first local rotation times the target rotation,
	/// its first local position plus the target position.
	/// </summary>
	public class ConfigurableJoint : Component
	{
		public Quaternion targetRotation = Quaternion.identity;
		public Vector3 targetPosition;
		bool m_driven;
		Quaternion m_startRotation;
		Vector3 m_startPosition;

		internal void Drive()
		{
			if(!m_driven)
			{
				m_driven = true;
				m_startRotation = transform.localRotation;
				m_startPosition = transform.localPosition;
			}
			transform.localRotation = (m_startRotation * targetRotation).normalized;
			transform.localPosition = m_startPosition + targetPosition;
		}
	}

	public class CapsuleCollider : Component
	{
	}

	/// <summary>
	/// An axis-aligned box of its size around its transform's position.
	/// </summary>
	public class BoxCollider : Component
	{
		public Vector3 size = Vector3.one;
	}

	public class AudioSource : Component
	{
		public float pitch = 1;
		public float volume = 1;
	}

	public struct Keyframe
	{
		public float time, value;

		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	/// <summary>
	/// Linear between its keys, flat beyond them.
	/// </summary>
	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public float Evaluate(float time)
		{
			if(time <= keys[0].time) return keys[0].value;
			for(int i = 1; i < keys.Length; i++)
				if(time <= keys[i].time)
					return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
			return keys[keys.Length - 1].value;
		}
	}

	public class WaitForSeconds
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
