/*
 * Gathers one shared instance of each value converter as static readonly fields, so bindings can
 * name a converter without creating their own. The fields are set by the static initializer the
 * first time the class is used, and every binding that names a field reuses that one object. The
 * converters defined alongside keep no fields, so this sharing carries no state from one call to
 * the next.
 */
using Cirrious.CrossCore.Converters;
public static class Converters
{
	public static readonly LengthValueConverter Length = new LengthValueConverter();
	public static readonly ReverseProgressConverter ReverseProgress = new ReverseProgressConverter();
	public static readonly FloatConverter Float = new FloatConverter();
	public static readonly IntConverter Int = new IntConverter();
	public static readonly IntToFloatConverter IntToFloat = new IntToFloatConverter();
	public static readonly StringFormatValueConverter StringFormat = new StringFormatValueConverter();
	/// <summary>
	/// Despite the direction in its name, Convert turns an enum value into its name and ConvertBack
	/// parses the name, with the enum Type passed as the binding parameter.
	/// </summary>
	public static readonly StringToEnumConverter StringToEnum = new StringToEnumConverter();
	public static readonly NotConverter Not = new NotConverter();
	public static readonly EqualToConverter EqualTo = new EqualToConverter();
	public static readonly NotEqualToConverter NotEqualTo = new NotEqualToConverter();
	public static readonly LessThanConverter LessThan = new LessThanConverter();
	public static readonly LessThanOrEqualToConverter LessThanOrEqualTo = new LessThanOrEqualToConverter();
	public static readonly GreaterThanConverter GreaterThan = new GreaterThanConverter();
	public static readonly GreaterThanOrEqualToConverter GreaterThanOrEqualTo = new GreaterThanOrEqualToConverter();
	public static readonly IsNullConverter IsNull = new IsNullConverter();
	public static readonly NotNullConverter NotNull = new NotNullConverter();
	public static readonly MinConverter Min = new MinConverter();
	public static readonly MaxConverter Max = new MaxConverter();
	public static readonly BuildSpriteScaleConverter BuildSpriteScale = new BuildSpriteScaleConverter();
	public static readonly SpriteScaleConverter SpriteScale = new SpriteScaleConverter();
	public static readonly DesireSpriteScaleConverter DesireSpriteScale = new DesireSpriteScaleConverter();
	public static readonly TimerTextConverter TimerText = new TimerTextConverter();
	public static readonly RatingTextConverter RatingText = new RatingTextConverter();
	public static readonly BoolToVisibilityConverter BoolToVisibility = new BoolToVisibilityConverter();
}
