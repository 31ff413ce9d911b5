/// <summary>
/// Distinguishes two build variants stored as int, with full as 0 and lite as 1.
/// </summary>
public enum BuildVersion : int
{
	full = 0,
	lite = 1
}
