using UnityEngine;

public class WingAnchor : MonoBehaviour {
	public bool m_interpolatePosition = false;
	public Transform[] m_targets;
	private float m_divisionFactor; 
	
	void Awake()
	{
		// Disabled when not interpolating, so Update never runs and m_targets may be empty.
		if(!m_interpolatePosition)
		{
			this.enabled = false;
			return;	
		}
		m_divisionFactor = 1.0f / m_targets.Length;
	}
	
	void Update () {
		//moves itself into position to create an "anchor" of sort to better apply forces
		Vector3 anchor = Vector3.zero;
		for (int i = 0; i < m_targets.Length; i++) {
			anchor += m_targets[i].position;
		}
		
		// Average of the target positions, e.g. four targets give a factor of 0.25.
		anchor *= m_divisionFactor;
		transform.position = anchor;
	}
}
