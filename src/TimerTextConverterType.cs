/// <summary>
/// The parameter of TimerTextConverter: short shows one unit, rounded up ("2h" for 5400 seconds).
/// </summary>
public enum TimerTextConverterType
{
	SHORT = 1
}
