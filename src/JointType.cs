/// <summary>
/// The kinds of joint that the player controller drives.
/// </summary>
public enum JointType
{
	Torso,
	ArmUpper,
	ArmLower,
	LegUpper,
	LegLower
}
