using UnityEngine;

public static class Math
{
	/// <summary>
	/// The angle in degrees from one vector to another, -180..180, positive where their cross
	/// product points along the axis.
	/// </summary>
	public static float AngleSigned(Vector3 from, Vector3 to, Vector3 axis)
	{
		Vector3 cross = Vector3.Cross(from, to);
		float angle = Mathf.Atan2(cross.magnitude, Vector3.Dot(from, to)) * Mathf.Rad2Deg;
		return Vector3.Dot(cross, axis) < 0f ? -angle : angle;
	}
	
	/// <summary>
	/// Brings the angle into -wrap..wrap by whole turns, then clamps it to min..max.
	/// </summary>
	public static float ClampAngle(float angle, float min, float max, float wrap)
	{
		while(angle < -wrap) angle += 360f;
		while(angle > wrap) angle -= 360f;
		return Mathf.Clamp(angle, min, max);
	}
}
