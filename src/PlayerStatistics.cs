/*
 * Measures the body for other components. Every frame it takes height above sea level and above
 * ground, finite-difference velocity, acceleration and jerk, local angular velocity and airspeed
 * relative to the atmosphere's wind. FixedUpdate then derives angle of attack, glide ratio and
 * angles to the ground from the latest relative velocity and the body's axes. Read-only properties
 * expose all results.
 */
using System;
using UnityEngine;

/// <summary>
/// Player statistics.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]
public class PlayerStatistics : MonoBehaviour 
{
	public int m_playerNumber;
	
	private Vector3 m_previousPosition = Vector3.zero;
	private Vector3 m_velocity = Vector3.zero;
	private Vector3 m_previousVelocity = Vector3.zero;
	private Vector3 m_acceleration = Vector3.zero;
	private Vector3 m_previousAcceleration = Vector3.zero;
	private Vector3 m_jerk = Vector3.zero;
	private Vector3 m_angularVelocity = Vector3.zero;
	private Vector3 m_relativeVelocity;
	private float m_angleOfAttack;
	private float m_trueAirspeed = 0;
	
	private float m_seaLevel;
	private float m_altitude;
	private int m_collisionMask;
	
	private float m_glideRatio;
	
	private float m_angleToGroundY;
	private float m_angleToGroundX;
	
	private Atmosphere m_atmosphere;
	
	// Properties
	public Vector3 relativeVelocity{get{return m_relativeVelocity;}}
	public Vector3 worldVelocity{get{return rigidbody.velocity;}}
	public float angleOfAttack{get{return m_angleOfAttack;}}
	public float trueAirspeed{get{return m_trueAirspeed;}}
	
	public float seaLevel{get{return m_seaLevel;}}
	public float altitude{get{return m_altitude;}}
	
	public Vector3 acceleration{get{return m_acceleration;}}
	public Vector3 jerk{get{return m_jerk;}}
	public Vector3 angularVelocity{get{return m_angularVelocity;}}
	
	public float glideRatio{get{return m_glideRatio;}}
	
	public float angleToGroundY{get{return m_angleToGroundY;}}
	public float angleToGroundX{get{return m_angleToGroundX;}}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	public void Awake()
	{
		m_previousPosition = transform.position;
		
		m_atmosphere = Atmosphere.instance;
		
		// Each mask clears one layer's bit; ANDing them lets the ground ray hit every layer except
		// Player and Camera.
		int playerLayer = ~(1<<LayerMask.NameToLayer("Player"));
		int cameraLayer = ~(1<<LayerMask.NameToLayer("Camera"));
		
		m_collisionMask = playerLayer & cameraLayer;
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update()
	{
		Debug.DrawLine(transform.position, transform.position + rigidbody.velocity, Color.blue);
		
		m_seaLevel = transform.position.y;
		
		RaycastHit hit;
		// If the ray hits nothing, altitude keeps its last value.
		if(Physics.Raycast(transform.position, Vector3.down, out hit, Mathf.Infinity, m_collisionMask))
		{
			m_altitude = hit.distance;
		}
		
		// Velocity comes from the change in position over the frame time, with zero used when
		// deltaTime is 0.
		m_velocity = Time.deltaTime>0f ? (transform.position - m_previousPosition) / Time.deltaTime : Vector3.zero;
		// Speeds below 1 m/s are zeroed.
		if(m_velocity.sqrMagnitude < 1.0f) m_velocity = Vector3.zero;
		
		// Acceleration and jerk are per-frame differences, not divided by time.
		m_acceleration = m_velocity - m_previousVelocity;
		m_jerk = m_acceleration - m_previousAcceleration;
		
		Debug.DrawLine(transform.position, transform.position + m_acceleration*4f, Color.yellow);
		
		// The previous values are stored only after this frame's differences have used them.
		m_previousPosition = transform.position;
		
		m_previousVelocity = m_velocity;
		m_previousAcceleration = m_acceleration;
		
		// The spin is in local axes, and anything below about 0.32 rad/s (squared 0.1) counts as
		// zero.
		m_angularVelocity = transform.InverseTransformDirection(rigidbody.angularVelocity);
		if(m_angularVelocity.sqrMagnitude < 0.1f) m_angularVelocity = Vector3.zero;
		
		// Relative wind velocity
		Vector3 windVelocity = m_atmosphere.WindVelocityAt(transform.position);
		m_relativeVelocity = rigidbody.velocity - windVelocity;
		m_trueAirspeed = m_relativeVelocity.magnitude;
	}
	
	/// <summary>
	/// Fixedupdate this instance.
	/// </summary>
	public void FixedUpdate()
	{
		// Angle of attack
		Vector3 wingNormal = transform.TransformDirection(Vector3.up).normalized;
		// Uses the relative velocity from the latest Update, so the angle lags wind changes by up
		// to one frame.
		Vector3 velocityDir = m_relativeVelocity.normalized;
		Vector3 localRight = transform.TransformDirection(Vector3.right);
		m_angleOfAttack = Math.AngleSigned(wingNormal, velocityDir, localRight);
		
		// Glide ratio
		float horizontalDistancePerSec = Mathf.Sqrt(Mathf.Pow(rigidbody.velocity.x, 2) + Mathf.Pow(rigidbody.velocity.z, 2));
		float verticalDistancePerSec = -rigidbody.velocity.y;
		// Float division, so zero vertical speed gives infinity or NaN instead of throwing;
		// climbing gives a negative ratio.
		m_glideRatio = horizontalDistancePerSec / verticalDistancePerSec;
		
		m_angleToGroundY = Math.AngleSigned(Vector3.down, transform.TransformDirection(Vector3.forward), transform.TransformDirection(Vector3.up));
		
		Vector3 localUp = transform.TransformDirection(Vector3.up);
		Vector3 projectedUp = new Vector3(localUp.x, 0.0f, localUp.z);
		// Projecting local up onto the horizontal plane gives the reference the tilt is measured
		// from.
		m_angleToGroundX = Math.AngleSigned(projectedUp, localUp, transform.TransformDirection(Vector3.right));
	}
}
