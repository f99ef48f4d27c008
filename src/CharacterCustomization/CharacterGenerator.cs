namespace CharacterCustomization{
	/// <summary>
	/// Builds a character from its configuration; the character holds one but calls nothing on it.
	/// </summary>
	public class CharacterGenerator {
	}
}
