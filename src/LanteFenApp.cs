using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;

using LanteFen.Services;
using LanteFen.ViewModels;

/// <summary>
/// The MvvmCross application: registers the model-side services and starts on the StartViewModel,
/// which updates the bundles and then opens the game.
/// </summary>
public class LanteFenApp : MvxApplication
{
	public override void Initialize()
	{
		// The clock is built on first use, once the messenger plugin is loaded.
		Mvx.LazyConstructAndRegisterSingleton<ITickService>(() => TickService.Initialise());

		RegisterAppStart<StartViewModel>();
	}
}
