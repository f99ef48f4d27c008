/*
 * Enumerates blend settings: alpha and RGB output modes, alpha sources, node types, blend
 * operations, color storage types and texture slots.
 */
namespace EvdaFen.Fob
{
	public enum AlphaOutMode
	{
		ImageRGBAvg,
		AlphaSrc
	}

	public enum AlphaSourceMode
	{
		ImageAlpha,
		ImageRGBAvg,
		One
	}

	public enum RgbOutMode
	{
		ImageRGB,
		AlphaSrc
	}

	/// <summary>
	/// Members start at 1, so the default value 0 matches no named node type.
	/// </summary>
	public enum BlendNodeType
	{
		generic = 1,
		bitmap = 2,
		mask_blend = 3,
		gradient = 4,
		mask = 5
	}

	public enum BlendOperation
	{
		normal,
		multiply,
		screen,
		additive,
		subtractive,
		stamp,
		difference,
		negation,
		exclusion,
		darken,
		lighten,
		overlay,
		hard_light,
		soft_light,
		dodge,
		burn,
		quadratic,
		interpolation,
		average,
		hue,
		saturation,
		luminance,
		color
	}

	public enum ColorStorageType
	{
		Byte,
		Float
	}

	/// <summary>
	/// Stored as a byte with explicit values, so 0, 4 and the values from 6 to 99 have no named
	/// member.
	/// </summary>
	public enum TextureSlot : byte
	{
		Diffuse = 1,
		Specular = 2,
		Bump = 3,
		SelfIllumination = 5,
		DiffuseOpacity = 100
	}
}
