/*
 * A leg wing variant that splits the combined lift and drag between two bodies according to a roll
 * factor. Each force is applied with an offset along that body's up axis, and the wing aligns
 * itself between three reference points.
 */
using UnityEngine;

public class WingLeg : Wing {
	private Vector3 m_forceL;
	private Vector3 m_forceR;
	private Vector3 m_forceOffsetL;
	private Vector3 m_forceOffsetR;
	private float m_rollFactor = 0.5f;
	
	public float rollFactor
	{
		get{ return m_rollFactor; }
		// The setter halves its input, so a value of 1 gives 0.5 and sends all force to the first
		// body; the field's own default is already 0.5.
		set{ m_rollFactor = value * 0.5f; }
	}
	
	protected override void Update () {
		base.Update();
		
		if(Game.ShowDebug)
		{
			Debug.DrawLine((m_bodies[0].transform.position + m_forceOffsetL), (m_bodies[0].transform.position + m_forceL * DEBUG_FORCE_SCALE) + m_forceOffsetL, Color.cyan);
			Debug.DrawLine((m_bodies[1].transform.position + m_forceOffsetR), (m_bodies[1].transform.position + m_forceR * DEBUG_FORCE_SCALE) + m_forceOffsetR, Color.cyan);
		}
	}
	
	protected override void ApplyForces()
	{
		Vector3 localPointOfAction = transform.position + transform.TransformDirection(m_centerOfPressure);
		m_forceOffsetL = m_bodies[0].transform.TransformDirection(new Vector3(0f, 0.3f * m_rollFactor, 0f));
		m_forceOffsetR = m_bodies[1].transform.TransformDirection(new Vector3(0f, 0.3f * -m_rollFactor, 0f));
		
		// With a roll factor of 0 each side gets half; with 0.25 the left gets 0.75 and the right
		// 0.25 of the total.
		m_forceL = ((m_liftVector + m_dragVector) * (0.5f + m_rollFactor));
		m_bodies[0].AddForceAtPosition(m_forceL, localPointOfAction + m_forceOffsetL);
		
		m_forceR = ((m_liftVector +  m_dragVector) * (0.5f - m_rollFactor));
		m_bodies[1].AddForceAtPosition(m_forceR, localPointOfAction + m_forceOffsetR);
		
		// Bodies from index 3 on get their distributed share; index 2 gets nothing here, and the
		// first two bodies must always exist.
		if(m_bodies.Count > 3)
		{
			for (int i = 3; i < m_bodies.Count; i++) {
				m_bodies[i].AddForceAtPosition((m_liftVector + m_dragVector) * (m_forceDistribution[i]), localPointOfAction);
			}
		}
	}
	
	protected override void Align()
	{
		Vector3 up = Vector3.Cross(m_points[0].position - m_points[1].position, m_points[2].position - m_points[0].position);
		Vector3 forward = Vector3.zero;
		
		transform.position = (m_points[0].position + m_points[1].position + m_points[2].position) / 3.0f;
		
		// Forward points from the centroid toward point 0.
		forward = m_points[0].position - transform.position;
		
		transform.rotation = Quaternion.LookRotation(forward, up) * new Quaternion(1, 0, 0, 1);
	}
	
	protected override void FindWingOpenFactor()
	{
		//for leg's x axis is along the real Y axis
		float dist = m_wingOpenDistance - m_wingClosedDistance;
		// Openness here comes from the spread between points 1 and 2.
		m_wingOpenFactor = Mathf.Clamp(Vector3.Distance(m_points[1].position, m_points[2].position) - m_wingClosedDistance, 0, dist);
		m_wingOpenFactor /= dist;
		m_wingOpenFactor = m_wingOpenFactorCurve.Evaluate(m_wingOpenFactor);
	}
}
