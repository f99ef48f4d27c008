/*
 * Checks MvvmCross data binding onto NGUI UILabels and the game's interaction triggers. Each test
 * first clears every singleton, so its binding builder registers into empty state. The first test
 * binds two labels, through a small Owner holding a binding context over a FetcherItemObject, to
 * expressions built from Format, If, Min and the game's TimerText converter. It checks the text
 * after Apply, after a property change notification, and after the data context is swapped. The
 * second test binds an InteractionRequestTrigger through the game's builder without naming a
 * target property, and checks that raising the request fires the trigger once.
 */
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity;
using LanteFen.Interactivity;
using LanteFen.Models;
using UnityEngine;
using Xunit;

namespace Tests.MvvmCross
{
    [Collection("Mvx")]
    public class BindingExpressionTests
    {
        /// <summary>
        /// Supplies only the binding context that the CreateBindingSet and CreateBinding extensions
        /// need from an owner.
        /// </summary>
        private class Owner : IMvxBindingContextOwner
        {
            public Owner(object dataContext)
            {
                BindingContext = new MvxBindingContext(dataContext);
            }

            public IMvxBindingContext BindingContext { get; set; }
        }

        private class Requests
        {
            public InteractionRequest DisplayItemRequest { get; } = new InteractionRequest();
        }

        [Fact]
        public void FetcherItemReachesNguiLabelsThroughExpressionsAndNamedConverters()
        {
            MvxSingleton.ClearAllSingletons();
            new MvxUnityBindingBuilder().DoRegistration();
            // as the setup does: the game's converters are found by name without their suffix
            Mvx.Resolve<IMvxValueConverterRegistry>().Fill(typeof(TimerTextConverter).Assembly);

            var item = new FetcherItemObject { RequestItemQuantity = 5, RewardItemQuantity = 3, RewardCoins = 90 };
            var owner = new Owner(item);
            var quantity = new GameObject("QuantityLabel").AddComponent<UILabel>();
            var timer = new GameObject("TimerLabel").AddComponent<UILabel>();
            var set = owner.CreateBindingSet<Owner, FetcherItemObject>();
            // Traced with 3 rewarded of 5 requested: 3 < 5 picks the red code and Min gives 3, so
            // the text is "[FF0000]3/5". With 7 rewarded, the green code is chosen and Min gives
            // 5. No For is named, so the label's default binding target takes the text.
            set.Bind(quantity).To("Format('{0}{1}/{2}', If(RewardItemQuantity < RequestItemQuantity, '[FF0000]', '[43BF00]'), Min(RequestItemQuantity, RewardItemQuantity), RequestItemQuantity)");
            set.Bind(timer).For("text").To("Format('[timer] {0}', TimerText(RewardCoins))");
            set.Apply();

            Assert.Equal("[FF0000]3/5", quantity.text);
            Assert.Equal("[timer] 1m", timer.text);

            item.RewardItemQuantity = 7;
            // The notification is what makes the binding re-evaluate the expression with the new
            // quantity.
            item.RaisePropertyChanged(() => item.RewardItemQuantity);
            Assert.Equal("[43BF00]5/5", quantity.text);

            // a new data context re-reads every binding
            owner.BindingContext.DataContext = new FetcherItemObject { RequestItemQuantity = 2, RewardItemQuantity = 1, RewardCoins = 3725 };
            Assert.Equal("[FF0000]1/2", quantity.text);
            Assert.Equal("[timer] 1h", timer.text);
        }

        [Fact]
        public void GameBindingBuilderBindsAnInteractionTriggerNamingNoTargetProperty()
        {
            MvxSingleton.ClearAllSingletons();
            new LanteFenBindingBuilder().DoRegistration();
            var requests = new Requests();
            var trigger = new InteractionRequestTrigger();
            int raised = 0;
            trigger.Raised += (sender, args) => raised++;

            // as ResourceView binds its trigger
            new Owner(requests).CreateBinding(trigger).To<Requests>(vm => vm.DisplayItemRequest).Apply();
            requests.DisplayItemRequest.Raise();

            Assert.Equal(1, raised);
        }
    }
}
