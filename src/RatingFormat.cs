/// <summary>
/// How many rating markers RatingTextConverter writes: short 3 (as the views pass 3), long 5 (its
/// default).
/// </summary>
public enum RatingFormat
{
	SHORT = 3,
	LONG = 5
}
