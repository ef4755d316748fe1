using UnityEngine;

/// <summary>
/// Player controller for the gamepad player.
/// </summary>
public class PlayerControllerGamepad : PlayerController
{
	/// <summary>
	/// Reads stick axes for this player and reshapes them so that pitch and roll favour whichever
	/// axis dominates.
	/// </summary>
	protected override void UpdateInput ()
	{
		float pitchInput = Input.GetAxis("p" + m_playerNumber + "_pitch");
		float rollInput = Input.GetAxis("p" + m_playerNumber + "_roll");
		float yawInput = Input.GetAxis("p" + m_playerNumber + "_yaw");
		
		// Null-round input
		float inputAngle = Mathf.Atan2(pitchInput, rollInput);
		float inputAmount = Mathf.Clamp(Mathf.Sqrt(pitchInput*pitchInput + rollInput*rollInput), 0f, 1f);
		
		// The stick angle is mapped so that straight left or right gives roll ±1 and straight up
		// or down gives pitch ±1, then clamped; at 45 degrees both axes are fully on.
		float tempRollInput = ((Mathf.Abs(inputAngle) - Mathf.PI/2.0f) / (Mathf.PI/2.0f)) * 2;
		float tempPitchInput = Mathf.Sign(pitchInput) * (2.0f - Mathf.Abs(tempRollInput));
		tempPitchInput = Mathf.Clamp(tempPitchInput, -1.0f, 1.0f);
		tempRollInput = Mathf.Clamp(tempRollInput, -1.0f, 1.0f);
		
		// Magnitude is capped at 1 so a diagonal is not stronger than a straight push.
		m_pitchInput = tempPitchInput * inputAmount;
		m_rollInput = tempRollInput * inputAmount;
		m_yawInput = yawInput;
	}
}
