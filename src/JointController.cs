/*
 * Drives a ConfigurableJoint toward a target rotation and position that other code sets through
 * the properties. Awake resets both targets to identity and zero, and each Update copies them into
 * the joint.
 */
using UnityEngine;

[RequireComponent(typeof(ConfigurableJoint))]
[RequireComponent(typeof(Rigidbody))]
public class JointController : MonoBehaviour {
	private ConfigurableJoint m_joint;
	public JointType m_jointType;
	private Quaternion m_targetRotation = Quaternion.identity;
	private Vector3 m_targetPosition = Vector3.zero;
	public static float m_maxForce = 400;
	
	public Side m_side = Side.Left;
	
	public Quaternion targetRotation
	{
		get{
			return m_targetRotation;
		}
		set{
			m_targetRotation = value;
		}
	}
	public Vector3 targetPosition
	{
		get{
			return m_targetPosition;
		}
		set{
			m_targetPosition = value;
		}
	}
	
	
	public void Awake(){
		m_joint = (ConfigurableJoint)GetComponent(typeof(ConfigurableJoint));
		m_targetPosition = Vector3.zero;
		m_targetRotation = Quaternion.identity;
	}
	
	public void Update(){
		// Because the values are copied every frame, the joint follows the latest set targets, not
		// only the values at the time they were assigned.
		m_joint.targetRotation = m_targetRotation;
		m_joint.targetPosition = m_targetPosition;
	}
	
	public void FixedUpdate(){	
	}
	
	
}
