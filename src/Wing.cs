/*
 * Simulates an aerodynamic surface. Each physics step it measures its own velocity from its change
 * in position, subtracts the atmosphere's wind, and derives the angle of attack. It then computes
 * lift and drag from curves supplied by WingManager and pushes the result into the listed
 * rigidbodies. Subclasses override Align to place the wing from reference points,
 * FindWingOpenFactor to scale forces by spread, and ApplyForces to share force differently. Start
 * must run first, because it caches the atmosphere, the curves and the starting position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Wing : MonoBehaviour {
	public const float DEBUG_FORCE_SCALE = 0.0025f;
	public const float DEBUG_VELOCITY_SCALE = 0.01f;
	
	public float m_wingOpenDistance = 0.5f;
	public float m_wingClosedDistance = 0.1f;
	
	public List<Rigidbody> m_bodies;
	public List<float> m_forceDistribution;
	public Transform[] m_points;
	
	public Side m_side;
	public Vector2 m_wingDimensions;
	protected float m_surfaceArea;
	protected float m_wingOpenFactor = 1;
	protected AnimationCurve m_wingOpenFactorCurve;
	protected AnimationCurve m_sideFactorCurve;
	private float m_cLiftFactor = 54f;
	protected AnimationCurve m_cLiftCurve;
	protected float m_cLift;
	protected float m_lift = 0;
	protected Vector3 m_liftVector = Vector3.zero;
	public Vector3 m_centerOfPressure = Vector3.zero;
	private float m_cDragFactor = 16f;	
	protected AnimationCurve m_cDragCurve;
	protected float m_drag = 0;
	protected Vector3 m_dragVector = Vector3.zero;
	public float alphaOffset; //offset to adjust the optimal angle of attack
	protected Vector3 m_relativeVelocity = Vector3.zero;
	protected Vector3 m_velocity = Vector3.zero;
	protected Vector3 m_localVelocity = Vector3.zero;
	protected float m_alpha;
	protected float m_criticalAlpha;
	protected float m_trueAirspeed;
	protected Vector3 m_previousPosition;
	
	protected Atmosphere m_atmosphere;
	
	public float surfaceArea
	{
		get { return m_surfaceArea; }
	}
	public float wingOpenFactor
	{
		get { return m_wingOpenFactor; }
	}
	public float lift
	{
		get { return m_lift; }
	}	
	public Vector3 liftVector
	{
		get { return m_liftVector; }
	}
	public float drag
	{
		get { return m_drag; }
	}	
	public Vector3 dragVector
	{
		get { return m_dragVector; }
	}
	public Vector3 relativeVelocity
	{
		get { return m_relativeVelocity; }
	}
	public float alpha
	{
		get { return m_alpha; }
	}
	public float trueAirspeed
	{
		get { return m_trueAirspeed; }
	}
	
	public Vector3 velocity
	{
		get { return m_velocity; }
	}
	
	
	protected void Start () {
		m_atmosphere = Atmosphere.instance;
		m_previousPosition = transform.position;
		
		// The wing is treated as a triangle: dimensions (2, 1) give an area of 1.
		m_surfaceArea = m_wingDimensions.x * m_wingDimensions.y / 2;
		m_cLiftCurve = WingManager.instance.m_cLiftCurveWing;
		m_cDragCurve = WingManager.instance.m_cDragCurveWing;
		m_wingOpenFactorCurve = WingManager.instance.m_wingOpenFactorCurve;
		m_sideFactorCurve = WingManager.instance.m_sideFactorCurve;

		// Scans whole degrees 0 to 89 and keeps the first angle with the highest lift coefficient;
		// a later angle replaces it only if its coefficient is strictly greater.
		for (float i = 0; i < 90; i++) {
			if(m_cLiftCurve.Evaluate(i) > m_cLiftCurve.Evaluate(m_criticalAlpha)) m_criticalAlpha = i;
		}
	}
	
	protected virtual void Update() {
		Align();
		// Shifts from green to yellow as alpha passes the critical angle, reaching full yellow 10
		// degrees beyond it.
		Color stallingColor = Color.Lerp(Color.green, Color.yellow, Mathf.Clamp(m_alpha - m_criticalAlpha, 0f, 90) * 0.1f);
		
		if(Game.ShowDebug)
		{
			Vector3 localPointOfAction = transform.position + transform.TransformDirection(m_centerOfPressure);
			Debug.DrawLine(localPointOfAction, localPointOfAction + -m_relativeVelocity * DEBUG_VELOCITY_SCALE, Color.white);
			Debug.DrawLine(localPointOfAction, localPointOfAction + m_liftVector * DEBUG_FORCE_SCALE, stallingColor);
			Debug.DrawLine(localPointOfAction, localPointOfAction + m_dragVector * DEBUG_FORCE_SCALE, Color.red);
		}
	}
	
	protected void FixedUpdate()
	{
		Align();
		FindWingOpenFactor();
		
		//find velocity
		m_velocity = (transform.position - m_previousPosition) / Time.deltaTime;
		m_localVelocity = transform.InverseTransformDirection(m_velocity);
		// The position is stored only after the velocity is measured; storing it earlier would
		// make the displacement zero.
		m_previousPosition = transform.position;
		
		//find wind (and turbulence) effects		
		Vector3 wind = m_atmosphere.WindVelocityAt(transform.position);
		
		//find relative airflow
		m_relativeVelocity = m_velocity - wind;
		m_trueAirspeed = m_relativeVelocity.magnitude;
		
		//find the alpha (angle between the relative velocity and the zero lift direction of the foil)
		Vector3 localUp = transform.TransformDirection(Vector3.up);
		Vector3 localRight = transform.TransformDirection(Vector3.right);
		// Signed angle between the wing's up axis and the airflow, measured around its right axis,
		// then shifted by alphaOffset.
		m_alpha = Math.AngleSigned(localUp, m_relativeVelocity, localRight) + alphaOffset;
		//find side factor
		float dir =  Math.ClampAngle(Math.AngleSigned(localRight, m_relativeVelocity, transform.TransformDirection(Vector3.up)) + 90f, -360f, 360f, 180f);
		// The side factor curve scales alpha according to the direction of the airflow around the
		// wing's up axis.
		dir = m_sideFactorCurve.Evaluate(dir);
		m_alpha *= dir;

		//find the air density
		float airDensity = m_atmosphere.AirDensityAt(transform.position);
		
		//find lift and drag
		m_cLift = m_cLiftCurve.Evaluate(m_alpha) * m_cLiftFactor;
		// Standard lift equation: half the density times airspeed squared times area times
		// coefficient, further scaled by how open the wing is and by the step length.
		m_lift = 0.5f * airDensity * Mathf.Pow(m_trueAirspeed, 2) * m_surfaceArea * m_cLift * m_wingOpenFactor;
		m_lift *= Time.deltaTime;
		// Lift points perpendicular to both the airflow and the wing's right axis; a zero relative
		// velocity gives a zero vector.
		m_liftVector = Vector3.Cross(m_relativeVelocity, localRight).normalized * m_lift;

		// Uses the alpha property, which holds the side-scaled m_alpha computed above.
		float cDrag = m_cDragCurve.Evaluate(alpha) * m_cDragFactor;
		m_drag = 0.5f * airDensity * m_trueAirspeed * m_trueAirspeed * m_surfaceArea * cDrag * m_wingOpenFactor;
		//directs drag oppsite of velocity
		m_dragVector = -m_relativeVelocity.normalized*m_drag*Time.deltaTime;
		
		ApplyForces();
	}
	
	protected virtual void ApplyForces()
	{
		Vector3 localPointOfAction = transform.position + transform.TransformDirection(m_centerOfPressure);
		for (int i = 0; i < m_bodies.Count; i++) {
			// m_forceDistribution is indexed in parallel with m_bodies, so it needs at least as
			// many entries; each body receives its weighted share at the center of pressure.
			m_bodies[i].AddForceAtPosition(m_liftVector * m_forceDistribution[i], localPointOfAction);
		}
		for (int i = 0; i < m_bodies.Count; i++) {
			m_bodies[i].AddForceAtPosition(m_dragVector * m_forceDistribution[i], localPointOfAction);
		}
	}
	
	/// <summary>
	/// Empty in the base class; subclasses position and rotate the transform here before each force
	/// calculation.
	/// </summary>
	protected virtual void Align(){
		
	}
	
	protected virtual void FindWingOpenFactor()
	{
		
	}
		
}
