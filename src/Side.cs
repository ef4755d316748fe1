/// <summary>
/// Which side of the body a joint or wing is on; both leg wings take Left.
/// </summary>
public enum Side
{
	Left,
	Right
}
