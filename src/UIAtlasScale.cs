/// <summary>
/// The scale of the UI atlases; the value is the atlas variant's factor, e.g. Hd loads the "_2x" atlas.
/// </summary>
public enum UIAtlasScale
{
	Sd = 1,
	Hd = 2
}
