/// <summary>
/// The quality levels, in the order of the engine's quality settings list (0 to 5).
/// </summary>
public enum Quality
{
	Lowest,
	Poor,
	Low,
	Medium,
	High,
	Highest
}
