/*
 * Places an arm wing at the centroid of three reference points, facing from point 0 toward point
 * 1, and rates how open it is by the spread between points 0 and 2.
 */
using UnityEngine;

public class WingArm : Wing {
	protected override void Align()
	{
		Vector3 up = Vector3.zero;
		switch(m_side)
		{
		case Side.Left:
			up = Vector3.Cross(m_points[0].position - m_points[1].position, m_points[2].position - m_points[0].position);
			break;
		case Side.Right:
			// Reverses the second edge, which flips the normal relative to the left side.
			up = Vector3.Cross(m_points[0].position - m_points[1].position, m_points[0].position - m_points[2].position);
			break;
		}
		Vector3 forward = Vector3.zero;
		
		transform.position = (m_points[0].position + m_points[1].position + m_points[2].position) / 3.0f;
		forward = m_points[1].position - m_points[0].position;
		transform.rotation = Quaternion.LookRotation(forward, up) * new Quaternion(1, 0, 0, 1);
	}

	protected override void FindWingOpenFactor()
	{
		//for arm's x axis is along the real Z axis
		float dist = m_wingOpenDistance - m_wingClosedDistance;
		// Example: open 0.5, closed 0.1 and a spread of 0.3 give (0.3 - 0.1) / 0.4 = 0.5 before
		// the curve is applied.
		m_wingOpenFactor = Mathf.Clamp(Vector3.Distance(m_points[0].position, m_points[2].position) - m_wingClosedDistance, 0, dist);
		m_wingOpenFactor /= dist;
		m_wingOpenFactor = m_wingOpenFactorCurve.Evaluate(m_wingOpenFactor);
	}
}
