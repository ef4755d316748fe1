/*
 * Turns each frame's steering input into target poses for the body's joints. A subclass's
 * UpdateInput writes the pitch, roll, yaw and close inputs. Update shapes them by curves and
 * airspeed and mixes them into one normalized value per joint. It can add roll-yaw coupling,
 * automatic yaw and damping from the body's spin, then clamps each value to -1..1, scales it by
 * that joint's maximum and adds fixed trims. The results go into JointController rotation and
 * position targets and into the wing legs' roll factor, with body state read from
 * PlayerStatistics.
 */
using UnityEngine;

/// <summary>
/// An abstract class to handle all the player input and use that to set up all the joints.
/// </summary>
public abstract class PlayerController : MonoBehaviour 
{	
	/// <summary>
	/// Forms the prefix of every Input name this controller and its subclasses read; for example, 2
	/// reads "p2_respawn".
	/// </summary>
	public int m_playerNumber;

	/// <summary>
	/// When false, Update returns at once, so no input is read and the joints keep the targets they
	/// were last given.
	/// </summary>
	public bool m_controlled = true;
	
	public PlayerStatistics m_body;
	public WingArm m_wingArmL, m_wingArmR;
	public WingLeg m_wingLegUpper, m_wingLegLower;
	public JointController m_jointLegLUpper, m_jointLegLLower, m_jointLegRUpper, m_jointLegRLower, m_jointArmLUpper, m_jointArmLLower, m_jointArmRUpper, m_jointArmRLower, m_jointTorso;
	
	/// <summary>
	/// Each m_max* value scales a joint's -1..1 value into the degrees passed to Quaternion.Euler;
	/// m_maxShoulderPitch instead scales the shoulder z position target.
	/// </summary>
	public float m_maxShoulderPitch = 0.05f;
	private float m_shoulderLPitch, m_shoulderRPitch;
	
	public float m_maxArmUpperPitch = 45.0f;
	private float m_armLUpperPitch, m_armRUpperPitch;
	
	public float m_maxArmUpperRoll = 30.0f;
	private float m_armLUpperRoll, m_armRUpperRoll;
	
	public float m_maxArmClose = 20.0f;
	private float m_armLLowerPitch, m_armRLowerPitch;
	
	public float m_maxArmLowerPitch = 60.0f;
	private float m_armLClose, m_armRClose;
	
	public float m_maxLegUpperPitch = 22.0f;
	private float m_legLUpperPitch, m_legRUpperPitch;
	
	public float m_maxLegUpperRoll = 30.0f;
	private float m_legLUpperRoll, m_legRUpperRoll;
	
	public float m_maxLegLowerPitch = 10.0f;
	private float m_legLUpperClose, m_legRUpperClose;
	
	public float m_maxLegUpperClose = 6.0f;
	private float m_legLLowerPitch, m_legRLowerPitch;
	
	public float m_maxTorsoPitch = 20.0f;
	private float m_torsoPitch, m_torsoRoll, m_torsoYaw;
	
	public float m_maxTorsoRoll = 20.0f;
	
	public float m_maxTorsoYaw = 20.0f;
	
	
	/// <summary>
	/// Raw inputs written by UpdateInput each frame; the three close inputs stay 0 unless a
	/// subclass sets them.
	/// </summary>
	protected float m_rollInput = 0.0f;
	protected float m_pitchInput = 0.0f;
	protected float m_yawInput = 0.0f;
	protected float m_legCloseInput = 0.0f;
	protected float m_armLCloseInput = 0.0f;
	protected float m_armRCloseInput = 0.0f;
	
	/// <summary>
	/// The first curve reshapes each signed input; the second maps airspeed to a factor that scales
	/// all shaped inputs.
	/// </summary>
	public AnimationCurve m_inputCurve;
	public AnimationCurve speedInputScale;
	
	/// <summary>
	/// Trims are in degrees and are added after scaling, so they are neither clamped nor scaled;
	/// roll, spread and close trims go in with opposite signs on the left and right.
	/// </summary>
	public float m_legPitchTrim = 1.5f;
	public float m_legRollTrim = 26.0f;
	public float m_legSpreadTrim = 16.0f;
	public float m_legLowerPitchTrim = -2.0f;
	public float m_armUpperRollTrim = 0.0f;
	public float m_armUpperPitchTrim = 1.5f;
	public float m_shoulderPitchTrim = 0.0f;
	public float m_armCloseTrim = 35.0f;
	public float m_armLowerPitchTrim = 15.0f;
	
	private float m_legRollFactor;
	
	public float m_maxLegForceShift = 0.5f;
	public bool m_combineRollYaw = true;
	public bool m_autoYaw = true;
	public bool m_stabilize = true;
	public float m_pitchStabilityFactor = 0.5f;
	public float m_rollStabilityFactor = 0.5f;
	public float m_yawStabilityFactor = 0.5f;
	
	/// <summary>
	/// Handle input.
	/// </summary>
	protected abstract void UpdateInput ();
	
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update()
	{
		if(!m_controlled) return;
		
		// GetButtonDown is true only on the frame of the press, so one press spawns one new
		// player; the rest of this frame's joint update still runs on this object.
		if(Input.GetButtonDown("p" + m_playerNumber + "_respawn"))
		{
			Respawner.Instance.Respawn(gameObject, CameraController.main);
		}
		
		UpdateInput();
		// relativeVelocity is the velocity relative to the wind, so gusts change input strength as
		// well as ground speed.
		float speedScale = speedInputScale.Evaluate(m_body.relativeVelocity.magnitude);
		// The curve is evaluated at the signed input and multiplied by the input's sign;
		// Mathf.Sign(0) is 1, so zero input gives the curve's value at 0 times speedScale.
		m_pitchInput = Mathf.Sign(m_pitchInput) * m_inputCurve.Evaluate(m_pitchInput) * speedScale;
		m_rollInput = Mathf.Sign(m_rollInput) * m_inputCurve.Evaluate(m_rollInput) * speedScale;
		m_yawInput = Mathf.Sign(m_yawInput) * m_inputCurve.Evaluate(m_yawInput) * speedScale;
		
		m_armLClose = Mathf.Sign(m_armLClose) * m_inputCurve.Evaluate(m_armLClose) * speedScale;
		m_armRClose = Mathf.Sign(m_armRClose) * m_inputCurve.Evaluate(m_armRClose) * speedScale;
		
		// Shoulder movement
		m_shoulderLPitch = m_pitchInput * 0.5f + m_rollInput - m_armLCloseInput;
		m_shoulderRPitch = m_pitchInput * 0.5f - m_rollInput - m_armRCloseInput;
		
		// Arm pitch upper
		m_armLUpperPitch = -m_pitchInput * 0.5f + m_rollInput * 0.1f - m_armLCloseInput * 0.5f + m_yawInput * (m_yawInput<0F ? 0.7F:0.2F);
		m_armRUpperPitch = -m_pitchInput * 0.5f - m_rollInput * 0.1f - m_armRCloseInput * 0.5f - m_yawInput * (m_yawInput>0F ? 0.7F:0.2F);
		
		// Arm roll upper
		m_armLUpperRoll = m_pitchInput;
		m_armRUpperRoll = -m_pitchInput;
		
		// Arm pitch lower
		m_armLLowerPitch = -m_pitchInput + m_rollInput * 1.0f + m_armLCloseInput * 0.5f - m_legCloseInput * 0.3f;
		m_armRLowerPitch = -m_pitchInput - m_rollInput * 1.0f + m_armRCloseInput * 0.5f - m_legCloseInput * 0.3f;
		
		// Arm close
		m_armLClose = -m_armLCloseInput * 0.35f - m_pitchInput * 0.5f + m_rollInput * (m_rollInput<0f ? 0.99f:0f);
		m_armRClose = m_armRCloseInput * 0.35f + m_pitchInput * 0.5f + m_rollInput * (m_rollInput>0f ? 0.99f:0f);
		
		// Leg pitch
		m_legLUpperPitch = m_pitchInput * 0.7f;
		m_legRUpperPitch = m_pitchInput * 0.7f;
		
		// Leg roll
		m_legLUpperRoll = m_rollInput;
		m_legRUpperRoll = m_rollInput;
		
		// Leg close
		m_legLUpperClose = -m_legCloseInput;
		m_legRUpperClose = m_legCloseInput;
		
		// Lower leg pitch
		m_legLLowerPitch = m_pitchInput<0F ? m_pitchInput * 1.0f:0F;
		m_legRLowerPitch = m_pitchInput<0F ? m_pitchInput * 1.0f:0F;
		
		// Body roll
		m_legRollFactor = -m_rollInput;
		
		// Torso
		m_torsoPitch = -m_pitchInput;
		m_torsoRoll = m_rollInput * 0.9f;
		m_torsoYaw = -m_yawInput * 1.0f;
		
		// Roll also turns the torso in yaw, and the lower leg on the rolling side bends by a
		// further 0.2 of the roll.
		if(m_combineRollYaw)
		{
			float torsoYawInput = m_rollInput * 1.0f;
			m_torsoYaw += torsoYawInput * 0.9f;
			
			
			m_legLLowerPitch += (m_rollInput<0F ? m_rollInput * 1.0f:0F) * 0.2f;
			m_legRLowerPitch += (m_rollInput>0F ? -m_rollInput * 1.0f:0F) * 0.2f;
		}
		
		if(m_autoYaw)
		{
			// Runs only while angleToGroundY lies within ±90 degrees.
			if(Mathf.Abs(m_body.angleToGroundY) < 90.0f)
			{
				// Example: angleToGroundY 45 with no yaw input gives -0.5 × 0.44 = -0.22, added to
				// torso yaw; since it is negative, both left leg pitches drop by 0.066. Full yaw
				// input cancels the term.
				float autoRoll = -m_body.angleToGroundY / 90.0f;
				autoRoll *= 44.0f/100.0f*(1-Mathf.Abs(m_yawInput));
				
				// The ±0.36 clamp limits only the torso term; near ±90 degrees autoRoll reaches
				// 0.44, and the leg terms use that unclamped value.
				m_torsoYaw += Mathf.Clamp(autoRoll, -36.0f/100.0f, 36.0f/100.0f);
				
				if(autoRoll<0)
				{
					m_legLUpperPitch += autoRoll * 0.3f;
					m_legLLowerPitch += autoRoll * 0.3f;
				}
				if(autoRoll>0)
				{
					m_legRUpperPitch -= autoRoll * 0.3f;
					m_legRLowerPitch -= autoRoll * 0.3f;
				}
				
				
			}
		}
		
		// Stabilization
		if(m_stabilize)
		{
			// The weight falls from 1 at zero pitch input to 0 at |input| of 1/3 or more (0.2
			// gives 0.4), so damping gives way to deliberate steering.
			float pitchStabilizerWeight = (1.0f - Mathf.Clamp(Mathf.Abs(m_pitchInput)*3.0f, 0.0f, 1.0f));
			float pitchControl = m_body.angularVelocity.x;
			// A 0.2 dead band on local angular velocity keeps small spins from moving the limbs.
			if(Mathf.Abs(pitchControl)>0.2f)
			{
				m_legLUpperPitch -= pitchControl * pitchStabilizerWeight * m_pitchStabilityFactor * 0.6f;
				m_legRUpperPitch -= pitchControl * pitchStabilizerWeight * m_pitchStabilityFactor * 0.6f;
				m_legLLowerPitch -= pitchControl * pitchStabilizerWeight * m_pitchStabilityFactor * 0.1f;
				m_legRLowerPitch -= pitchControl * pitchStabilizerWeight * m_pitchStabilityFactor * 0.1f;
				m_armLUpperPitch += pitchControl * pitchStabilizerWeight * m_pitchStabilityFactor;
				m_armRUpperPitch += pitchControl * pitchStabilizerWeight * m_pitchStabilityFactor;
				m_torsoPitch += pitchControl * pitchStabilizerWeight * m_pitchStabilityFactor;
			}
			
			float rollStabilizerWeight = (1.0f - Mathf.Clamp(Mathf.Abs(m_rollInput)*3.0f, 0.0f, 1.0f));
			// Local y spin feeds roll damping into the leg roll factor, the shoulders, the upper
			// arms and torso roll.
			float rollControl = m_body.angularVelocity.y;
			if(Mathf.Abs(rollControl)>0.2f)
			{
				float rollStabilization = rollControl * rollStabilizerWeight * m_rollStabilityFactor;
				m_legRollFactor += rollStabilization;
				m_shoulderLPitch += rollStabilization;
				m_shoulderRPitch -= rollStabilization;
				m_armLUpperPitch += rollStabilization * 0.2f;
				m_armRUpperPitch -= rollStabilization * 0.2f;
				
				m_torsoRoll += rollStabilization;
			}
			
			float yawStabilizerWeight = (1.0f - Mathf.Clamp(Mathf.Abs(m_rollInput)*3.0f, 0.0f, 1.0f));
			// Local z spin damps through opposite upper leg pitches and torso yaw.
			float yawControl = m_body.angularVelocity.z;
			if(Mathf.Abs(yawControl)>0.2f)
			{
				m_legLUpperPitch += yawControl * yawStabilizerWeight * m_yawStabilityFactor;
				m_legRUpperPitch -= yawControl * yawStabilizerWeight * m_yawStabilityFactor;
				
				m_torsoYaw += yawControl * yawStabilizerWeight * m_yawStabilityFactor;
			}
		}
		
		
		// Clamp all values to -1..1
		m_shoulderLPitch = Mathf.Clamp(m_shoulderLPitch, -1.0f, 1.0f);
		m_shoulderRPitch = Mathf.Clamp(m_shoulderRPitch, -1.0f, 1.0f);
		
		m_armLUpperPitch = Mathf.Clamp(m_armLUpperPitch, -1.0f, 1.0f);
		m_armRUpperPitch = Mathf.Clamp(m_armRUpperPitch, -1.0f, 1.0f);
		
		m_armLUpperRoll = Mathf.Clamp(m_armLUpperRoll, -1.0f, 1.0f);
		m_armRUpperRoll = Mathf.Clamp(m_armRUpperRoll, -1.0f, 1.0f);
		
		m_armLLowerPitch = Mathf.Clamp(m_armLLowerPitch, -1.0f, 1.0f);
		m_armRLowerPitch = Mathf.Clamp(m_armRLowerPitch, -1.0f, 1.0f);
		
		m_armLClose = Mathf.Clamp(m_armLClose, -1.0f, 1.0f);
		m_armRClose = Mathf.Clamp(m_armRClose, -1.0f, 1.0f);
		
		m_legLUpperPitch = Mathf.Clamp(m_legLUpperPitch, -1.0f, 1.0f);
		m_legRUpperPitch = Mathf.Clamp(m_legRUpperPitch, -1.0f, 1.0f);
		
		m_legLUpperRoll = Mathf.Clamp(m_legLUpperRoll, -1.0f, 1.0f);
		m_legRUpperRoll = Mathf.Clamp(m_legRUpperRoll, -1.0f, 1.0f);
		
		m_legLUpperClose = Mathf.Clamp(m_legLUpperClose, -1.0f, 1.0f);
		m_legRUpperClose = Mathf.Clamp(m_legRUpperClose, -1.0f, 1.0f);
		
		m_legLLowerPitch = Mathf.Clamp(m_legLLowerPitch, -1.0f, 1.0f);
		m_legRLowerPitch = Mathf.Clamp(m_legRLowerPitch, -1.0f, 1.0f);
		
		m_legRollFactor = Mathf.Clamp(m_legRollFactor, -1.0f, 1.0f);
		
		m_torsoPitch = Mathf.Clamp(m_torsoPitch, -1.0f, 1.0f);
		m_torsoRoll = Mathf.Clamp(m_torsoRoll, -1.0f, 1.0f);
		m_torsoYaw = Mathf.Clamp(m_torsoYaw, -1.0f, 1.0f);
		
		// Multiply all values with component max
		m_shoulderLPitch *= m_maxShoulderPitch;
		m_shoulderRPitch *= m_maxShoulderPitch;
		
		m_armLUpperPitch *= m_maxArmUpperPitch;
		m_armRUpperPitch *= m_maxArmUpperPitch;
		
		m_armLUpperRoll *= m_maxArmUpperRoll;
		m_armRUpperRoll *= m_maxArmUpperRoll;
		
		m_armLLowerPitch *= m_maxArmLowerPitch;
		m_armRLowerPitch *= m_maxArmLowerPitch;
		
		m_armLClose *= m_maxArmClose;
		m_armRClose *= m_maxArmClose;
		
		m_legLUpperPitch *= m_maxLegUpperPitch;
		m_legRUpperPitch *= m_maxLegUpperPitch;
		
		m_legLUpperRoll *= m_maxLegUpperRoll;
		m_legRUpperRoll *= m_maxLegUpperRoll;
		
		m_legLUpperClose *= m_maxLegUpperClose;
		m_legRUpperClose *= m_maxLegUpperClose;
		
		m_legLLowerPitch *= m_maxLegLowerPitch;
		m_legRLowerPitch *= m_maxLegLowerPitch;
		
		m_torsoPitch *= m_maxTorsoPitch;
		m_torsoRoll *= m_maxTorsoRoll;
		m_torsoYaw *= m_maxTorsoYaw;
		
		// The leg roll factor ends within ±m_maxLegForceShift and gets no trim.
		m_legRollFactor *= m_maxLegForceShift;
		
		
		
		// Add trim
		m_shoulderLPitch += m_shoulderPitchTrim;
		m_shoulderRPitch += m_shoulderPitchTrim;
		
		m_armLUpperPitch += m_armUpperPitchTrim;
		m_armRUpperPitch += m_armUpperPitchTrim;
		
		m_armLUpperRoll -= m_armUpperRollTrim;
		m_armRUpperRoll += m_armUpperRollTrim;
		
		m_armLLowerPitch += m_armLowerPitchTrim;
		m_armRLowerPitch += m_armLowerPitchTrim;
		
		m_armLClose -= m_armCloseTrim;
		m_armRClose += m_armCloseTrim;
		
		m_legLLowerPitch += m_legLowerPitchTrim;
		m_legRLowerPitch += m_legLowerPitchTrim;
		
		m_legLUpperPitch += m_legPitchTrim;
		m_legRUpperPitch += m_legPitchTrim;
		
		m_legLUpperRoll -= m_legRollTrim;
		m_legRUpperRoll += m_legRollTrim;
		
		m_legLUpperClose += m_legSpreadTrim;
		m_legRUpperClose -= m_legSpreadTrim;
		
		// A fixed 5 degree pitch offset is added to the torso.
		m_torsoPitch += 5;
		m_torsoRoll += 0;
		m_torsoYaw += 0;
		
		// Set quaternion rotations
		m_jointLegLUpper.targetRotation = Quaternion.Euler(m_legLUpperPitch, m_legLUpperRoll, m_legLUpperClose);
		m_jointLegRUpper.targetRotation = Quaternion.Euler(m_legRUpperPitch, m_legRUpperRoll, m_legRUpperClose);
		
		m_jointLegLLower.targetRotation = Quaternion.Euler(m_legLLowerPitch, 0.0f, 0.0f);
		m_jointLegRLower.targetRotation = Quaternion.Euler(m_legRLowerPitch, 0.0f, 0.0f);
		
		m_jointArmLUpper.targetRotation = Quaternion.Euler(m_armLUpperPitch, m_armLUpperRoll, m_armLClose);
		m_jointArmRUpper.targetRotation = Quaternion.Euler(m_armRUpperPitch, m_armRUpperRoll, m_armRClose);
		
		m_jointArmLLower.targetRotation = Quaternion.Euler(m_armLLowerPitch, 0.0f, 0.0f);
		m_jointArmRLower.targetRotation = Quaternion.Euler(m_armRLowerPitch, 0.0f, 0.0f);
		
		m_jointTorso.targetRotation = Quaternion.Euler(m_torsoPitch, m_torsoRoll, m_torsoYaw);
		
		// Set position targets
		m_jointArmLUpper.targetPosition = new Vector3(0.0f, 0.0f, m_shoulderLPitch);
		m_jointArmRUpper.targetPosition = new Vector3(0.0f, 0.0f, m_shoulderRPitch);
		
		// Set wing leg feathering angles 
		m_wingLegUpper.rollFactor = m_legRollFactor;
		m_wingLegLower.rollFactor = m_legRollFactor;
	}
}
