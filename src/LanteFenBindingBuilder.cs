using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.EvdaFen.Target;
using Cirrious.MvvmCross.Binding.Unity;
using LanteFen.Interactivity;

/// <summary>
/// The binding builder of the game: the engine and widget bindings, the atlas content bindings and
/// the value converters the views name in their bindings.
/// </summary>
public class LanteFenBindingBuilder : MvxUnityBindingBuilder
{
	protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
	{
		base.FillTargetFactories(registry);

		// The binding name is the atlas part to replace: its texture or its sprite data.
		registry.RegisterCustomBindingFactory<UIAtlas>("mainTexture", atlas => new MvxUIAtlasChangeContentTargetBinding(atlas, "mainTexture"));
		registry.RegisterCustomBindingFactory<UIAtlas>("data", atlas => new MvxUIAtlasChangeContentTargetBinding(atlas, "data"));
	}

	protected override void FillDefaultBindingNames(IMvxBindingNameRegistry registry)
	{
		base.FillDefaultBindingNames(registry);

		// Views bind the triggers without naming the target property.
		registry.AddOrOverwrite(typeof(InteractionRequestTrigger), "InteractionRequest");
	}

	protected override void FillValueConverters(IMvxValueConverterRegistry registry)
	{
		base.FillValueConverters(registry);

		// Registered under the names the views use in WithConversion and binding expressions.
		registry.AddOrOverwrite("Length", Converters.Length);
		registry.AddOrOverwrite("ReverseProgress", Converters.ReverseProgress);
		registry.AddOrOverwrite("Float", Converters.Float);
		registry.AddOrOverwrite("Int", Converters.Int);
		registry.AddOrOverwrite("IntToFloat", Converters.IntToFloat);
		registry.AddOrOverwrite("StringFormat", Converters.StringFormat);
		registry.AddOrOverwrite("StringToEnum", Converters.StringToEnum);
		registry.AddOrOverwrite("Not", Converters.Not);
		registry.AddOrOverwrite("EqualTo", Converters.EqualTo);
		registry.AddOrOverwrite("NotEqualTo", Converters.NotEqualTo);
		registry.AddOrOverwrite("LessThan", Converters.LessThan);
		registry.AddOrOverwrite("LessThanOrEqualTo", Converters.LessThanOrEqualTo);
		registry.AddOrOverwrite("GreaterThan", Converters.GreaterThan);
		registry.AddOrOverwrite("GreaterThanOrEqualTo", Converters.GreaterThanOrEqualTo);
		registry.AddOrOverwrite("IsNull", Converters.IsNull);
		registry.AddOrOverwrite("NotNull", Converters.NotNull);
		registry.AddOrOverwrite("Min", Converters.Min);
		registry.AddOrOverwrite("Max", Converters.Max);
		registry.AddOrOverwrite("BuildSpriteScale", Converters.BuildSpriteScale);
		registry.AddOrOverwrite("SpriteScale", Converters.SpriteScale);
		registry.AddOrOverwrite("DesireSpriteScale", Converters.DesireSpriteScale);
		registry.AddOrOverwrite("TimerText", Converters.TimerText);
		registry.AddOrOverwrite("RatingText", Converters.RatingText);
	}
}
