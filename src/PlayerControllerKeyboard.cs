/*
 * Supplies keyboard input for the base controller. It folds the pitch and roll axes into a clamped
 * square pattern, builds yaw from two separate axes and sets the close inputs from buttons.
 */
using UnityEngine;

/// <summary>
/// Player controller for the keyboard player.
/// </summary>
public class PlayerControllerKeyboard : PlayerController
{
	protected override void UpdateInput ()
	{
		float pitchInput = Input.GetAxis("p" + m_playerNumber + "_pitch");
		float rollInput = Input.GetAxis("p" + m_playerNumber + "_roll");
		// For axis values within -1..1 each term equals (1 − v)/2, so yaw is (left − right)/2;
		// left 1 with right -1 gives 1.
		float yawInput = -Mathf.Abs((-1 + Input.GetAxis("p" + m_playerNumber + "_yawLeft"))*0.5f) + Mathf.Abs((-1 + Input.GetAxis("p" + m_playerNumber + "_yawRight")) * 0.5f);
		
		// Null-round input
		float inputAngle = Mathf.Atan2(pitchInput, rollInput);
		float inputAmount = Mathf.Clamp(Mathf.Sqrt(pitchInput*pitchInput + rollInput*rollInput), 0f, 1f);
		
		// Straight up gives pitch 1 and roll 0; a 45 degree diagonal gives both at full strength.
		float tempRollInput = ((Mathf.Abs(inputAngle)-Mathf.PI/2.0f)/(Mathf.PI/2.0f)) * 2;
		float tempPitchInput = Mathf.Sign(pitchInput) * (2.0f - Mathf.Abs(tempRollInput));
		tempPitchInput = Mathf.Clamp(tempPitchInput, -1.0f, 1.0f);
		tempRollInput = Mathf.Clamp(tempRollInput, -1.0f, 1.0f);
		
		m_pitchInput = tempPitchInput * inputAmount;
		// Roll is negated so that the positive roll axis gives positive roll input.
		m_rollInput = -tempRollInput * inputAmount;
		m_yawInput = yawInput;
		
		// Arm & Leg close values
		bool armsClose = Input.GetButton("p" + m_playerNumber + "_armsclose");
		bool armsLClose = Input.GetButton("p" + m_playerNumber + "_armlclose");
		bool armsRClose = Input.GetButton("p" + m_playerNumber + "_armrclose");
		bool legsClose = Input.GetButton("p" + m_playerNumber + "_legsclose");
		
		// Resetting every frame means a close input lasts only while its button is held.
		m_legCloseInput = 0.0f;
		m_armLCloseInput = 0.0f;
		m_armRCloseInput = 0.0f;
		
		if(legsClose)
		{
			m_legCloseInput = 1.0f;
		}
		
		if(armsClose || armsLClose)
		{
			m_armLCloseInput = 1.0f;
		}
		
		if(armsClose || armsRClose)
		{
			m_armRCloseInput = 1.0f;
		}
	}
}
