/*
 * Tests view models with no engine: an alert's answer sent through the messenger, how
 * CollectEffect.Multiple splits an amount into shares, and the converters that the game's binding
 * builder registers. FreshIoC clears the process-wide singletons, rebuilds the container and
 * registers a new messenger for the view models to resolve.
 */
using System.Collections.Generic;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.IoC;
using Cirrious.MvvmCross.Plugins.Messenger;
using LanteFen.Interactivity;
using LanteFen.Messages;
using LanteFen.ViewModels;
using Xunit;

namespace Tests.ViewModels
{
    public class ViewModelTests
    {
        static IMvxMessenger FreshIoC()
        {
            MvxSingleton.ClearAllSingletons();
            MvxSimpleIoCContainer.Initialize();
            var messenger = new MvxMessenger();
            Mvx.RegisterSingleton<IMvxMessenger>(messenger);
            return messenger;
        }

        [Fact]
        public void AlertAnswersOnceWithTheChosenButtonWhenItCloses()
        {
            var messenger = FreshIoC();
            var answers = new List<string>();
            // The token is kept alive until the end of the test, so the messenger's weak
            // subscription is not collected before the second alert answers.
            var token = messenger.Subscribe<ButtonClickMessage>(m => answers.Add(m.ButtonIndex + ":" + m.ButtonAction));

            var alert = new AlertViewModel();
            alert.Init(new AlertViewModel.Parameters { Message = "Discard all?", ButtonTexts = "Cancel,OK" });
            Assert.False(alert.ShowCloseButton); // a two-button choice has no close button
            alert.ButtonClickCommand.Execute(1); // the button closes the alert

            Assert.Equal(new[] { "1:OK" }, answers);

            // dismissed without a choice, it answers "Close"
            var other = new AlertViewModel();
            other.Init(new AlertViewModel.Parameters { Message = "Locked", ButtonTexts = "OK" });
            other.CloseCommand.Execute(null);
            Assert.Equal("-1:Close", answers[1]);
            System.GC.KeepAlive(token);
        }

        [Fact]
        public void MultipleCollectEffectsShareTheWholeAmount()
        {
            var shares = new List<int>();
            // The 25 comes out as 13 and then 12; the shares sum to the whole amount, with the
            // larger share first.
            CollectEffect.Multiple(25, shares.Add, 0f, 0);
            Assert.Equal(new[] { 13, 12 }, shares);

            shares.Clear();
            // Here 3 comes out as three shares of 1, so every share is whole and the total is
            // kept.
            CollectEffect.Multiple(3, shares.Add, 0f, 5);
            Assert.Equal(new[] { 1, 1, 1 }, shares);
        }

        [Fact]
        public void BindingBuilderRegistersTheConvertersTheViewsName()
        {
            FreshIoC();
            new LanteFenBindingBuilder().DoRegistration();
            var converters = Mvx.Resolve<IMvxValueConverterLookup>();
            foreach (var name in new[] { "EqualTo", "NotNull", "RatingText", "StringFormat", "TimerText", "Min" })
            {
                Assert.NotNull(converters.Find(name));
            }
            // The Not converter inverts a bool: false in gives true back.
            Assert.Equal(true, converters.Find("Not").Convert(false, typeof(bool), null, null));
        }
    }
}
