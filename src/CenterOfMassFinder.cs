/*
 * Computes the mass-weighted average position of every rigidbody under the parent's rigidbody, in
 * this object's local space. It runs once at start, then each frame while continuous updating is
 * on, and is drawn as a red gizmo.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CenterOfMassFinder : MonoBehaviour {
	
	private Rigidbody m_parentBody;
	private List<Rigidbody> m_bodies;
	private float m_totalMass;
	private Vector3 m_centerOfMass = Vector3.zero;
	public bool m_UpdateContinuously = true;
	
	public Vector3 centerOfMass
	{
		get { return m_centerOfMass; }
	}
	public float totalMass
	{
		get { return m_totalMass; }
	}
	
	void Start () {
		m_parentBody = transform.parent.rigidbody;
		m_bodies = new List<Rigidbody>(m_parentBody.GetComponentsInChildren<Rigidbody>());
		
		for (int i = 0; i < m_bodies.Count; i++) {
			m_totalMass += m_bodies[i].mass;
		}
		// The parent body is dropped from the list so FindCenterOfMass can add it separately
		// exactly once; its mass is already in the total.
		for (int i = 0; i < m_bodies.Count; i++) {
			if(m_bodies[i] == m_parentBody){
				m_bodies.Remove(m_parentBody);
				break;
			}
		}
		
		FindCenterOfMass();
	}
	
	void Update () {
		if(m_UpdateContinuously){
			FindCenterOfMass();					
		}
		
	}
	void OnDrawGizmos(){
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.TransformPoint(m_centerOfMass), 0.05f);
	}
	
	void FindCenterOfMass(){
		Vector3 centerOfMass = Vector3.zero;
		for (int i = 0; i < m_bodies.Count; i++) {
			centerOfMass += m_bodies[i].mass * transform.InverseTransformPoint(m_bodies[i].transform.position);
		}
		centerOfMass += m_parentBody.mass * transform.InverseTransformPoint(m_parentBody.transform.position);
		
		// Example: mass 2 at local (0,0,0) and mass 1 at (3,0,0) give (3,0,0) / 3 = (1,0,0).
		m_centerOfMass = centerOfMass / m_totalMass;
	}
}
