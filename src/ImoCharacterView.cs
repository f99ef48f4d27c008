/*
 * Character view that binds a hint button and an animation request trigger, hides the character
 * during map cutscenes and picks its AI once the art loads. The AI is ImoCharacter without a
 * finish spot and ImoCharacterMove with one. Requested animations freeze the AI's motor and set an
 * animator flag.
 */
using System.Linq.Expressions;
using System.ComponentModel;

using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.CrossCore.Unity;
using LanteFen.ViewModels;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using RAIN.Core;
using LanteFen.Interactivity;
using Cirrious.CrossCore.WeakSubscription;

public class ImoCharacterView : CharacterView
{
	public UIButton HintButton;
    public InteractionRequestTrigger PlayCharacterAnimationTrigger = new InteractionRequestTrigger();

	public new ImoCharacterViewModel ViewModel
	{
		get { return (ImoCharacterViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void Awake()
	{
		base.Awake();

		this.DelayBind(() =>
		{
            var set = this.CreateBindingSet<ImoCharacterView, ImoCharacterViewModel>();
            // The handler is subscribed before the binding links the trigger to
            // PlayCharacterAnimationRequest, and AddDisposable ties the subscription's lifetime to
            // the view.
            AddDisposable(PlayCharacterAnimationTrigger.WeakSubscribe(PlayCharacterAnimation));
            set.Bind(PlayCharacterAnimationTrigger).To(vm => vm.PlayCharacterAnimationRequest);
			set.Bind(HintButton.gameObject).To(vm => vm.ShowHintButton).WithConversion(Converters.BoolToVisibility, null);
            set.Apply();

            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.HiddenByMapCutscene, ShowHideUserCharacter));
            // When FinishEndMapCutscene is set and there is no FinishImoSpot, a HOTween sequence
            // waits 3 seconds and then finishes the cutscene named AppearMapCutsceneName on the
            // user model.
            if (ViewModel.ImoTrigger.FinishEndMapCutscene && ViewModel.FinishImoSpot == null)
            {
                var sequence = new Sequence();
                sequence.AppendInterval(3);
                sequence.AppendCallback(() => {
                    ViewModel.UserModel.FinishMapCutscene(ViewModel.ImoTrigger.AppearMapCutsceneName);
                });
                sequence.Play();
            }
		});
	}

    protected override void OnCharacterArtLoaded()
    {
        base.OnCharacterArtLoaded();

        if (ViewModel.FinishImoSpot == null)
        {
            InitCharacterAI("ImoCharacter");
        }
        else
        {
            InitCharacterAI("ImoCharacterMove");
            // Working memory is seeded with arrival reset to false and a target built from the
            // spot's X and Z, with Y fixed at 0.
            aiRig.AI.WorkingMemory.SetItem<bool>("imo_spot_arrived", false);
            aiRig.AI.WorkingMemory.SetItem("imo_spot_position", new UnityEngine.Vector3(ViewModel.FinishImoSpot.PositionX, 0, ViewModel.FinishImoSpot.PositionZ));
        }

        var animName = ViewModel.ImoTrigger.ImoAnimationName;
        // The animation pins the character in place: Unity messages stop, speed and rotation speed
        // drop to 0, and then the animator bool with this name is set true.
        if (!string.IsNullOrEmpty(animName))
        {
            aiRig.UseUnityMessages = false;
            aiRig.AI.Motor.Speed = 0f;
            aiRig.AI.Motor.RotationSpeed = 0f;
            animatorController.animator.SetBool(animName, true);
        }
    }

    private void PlayCharacterAnimation(object sender, InteractionRequestedEventArgs e)
    {
        // The request context carries the animator parameter name, and a null or empty name leaves
        // the AI running unchanged.
        var animName = (string)e.Context;
        if (!string.IsNullOrEmpty(animName))
        {
            aiRig.UseUnityMessages = false;
            aiRig.AI.Motor.Speed = 0f;
            aiRig.AI.Motor.RotationSpeed = 0f;
            animatorController.animator.SetBool(animName, true);
        }
    }

    //隐藏或显示角色
    private void ShowHideUserCharacter(object sender = null, PropertyChangedEventArgs e = null)
    {
        // Nothing happens while characterContainer is null. Renderers are toggled instead of
        // deactivating the object, and the finger collider is switched along with them.
        if (characterContainer != null)
        {
            if (ViewModel.HiddenByMapCutscene)
            {
                foreach (var renderer in characterContainer.GetComponentsInChildren<UnityEngine.Renderer>())
                    renderer.enabled = false;
                SetFingerCollider(false);
            }
            else
            {
                foreach (var renderer in characterContainer.GetComponentsInChildren<UnityEngine.Renderer>())
                    renderer.enabled = true;
                SetFingerCollider(true);
            }
        }
    }
}
