/// <summary>
/// Switches that turn parts of the application on or off in this build.
/// </summary>
public class FeatureSwitch
{
	public static FeatureSwitch CurrentSettings = new FeatureSwitch();

	public bool UseUnitOfWork;
	public bool DisableTransaction;
	public bool DisableTransactionPoint;
	public bool EnableCrossPromo;
	public bool EnableVoiceOver = true;
	public bool DisableFacilityUIParticleEffect;

	/// <summary>
	/// Cheats may be offered in this build.
	/// </summary>
	public bool CheatEnabled;
	/// <summary>
	/// The player has the cheats turned on.
	/// </summary>
	public bool IsCheatEnabled;
	public bool HideSkipTutorialButton;
	public bool NoAsk;
	public bool CanSkipStoryIntro;
}
