/*
 * Shows an obstacle structure in Unity and wires it to an ObstacleViewModel. Once binding is ready
 * it sets up the obstacle at once if a UserStructure exists. Otherwise it waits for
 * ObstacleUnlocked and sets it up then. Setup links the view model's DisplayItemRequest to a
 * flying drop-button effect. It also watches staff assignment, waiting-for-worker and removing
 * state to publish staff job messages, toggle a waiting overlay and run a looping bounce. When the
 * info view opens, its remove button and labels are bound under the "InfoView" clear key.
 */
using System.Collections;
using System.ComponentModel;
using System.Linq;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using EvdaFen;
using LanteFen.Interactivity;
using LanteFen.Messages;
using LanteFen.Models.DB;
using LanteFen.ViewModels;
using UnityEngine;
using Object = UnityEngine.Object;
using Vectrosity;

public class ObstacleView : StructureView
{
    public GameObject WaitingContainer;
    public GameObject PickUpItemButtonPrefab;
    public GameObject PickUpItemEffectPrefab;
    /// <summary>
    /// Copied from the view model's UserStructure in InitObstacle and stays 0 until then.
    /// </summary>
    public int UserStructureID;

    /// <summary>
    /// Bounce tween in progress; each pass of _RemovingEffect kills it if unfinished and replaces
    /// it.
    /// </summary>
    private Sequence _bounceSequence;

    public InteractionRequestTrigger DisplayItemTrigger = new InteractionRequestTrigger ();

    /// <summary>
    /// Hides the base property; the getter casts, so a base view model of another type throws
    /// InvalidCastException when read.
    /// </summary>
    public new ObstacleViewModel ViewModel
    {
        get
        {
            return (ObstacleViewModel) base.ViewModel;
        }
        set
        {
            base.ViewModel = value;
        }
    }
    
    protected override void Awake ()
    {
        base.Awake ();

        // Deferred until a data context is bound, so ViewModel can be read inside.
        this.DelayBind (() =>
        {
            if (ViewModel.UserStructure != null)
            {
                InitObstacle ();
            }
            else
            {
                // Not unlocked yet, so InitObstacle runs from OnObstacleUnlocked when that
                // property changes.
                AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.ObstacleUnlocked, OnObstacleUnlocked));
            }   
        });
    }

    #region StructureInfoView

    protected override void OnStructureInfoViewOpened(object sender, LanteFen.Interactivity.InteractionRequestedEventArgs e)
    {
        base.OnStructureInfoViewOpened (sender, e);

        // Each binding carries the "InfoView" key so all three can be cleared together.
        var set1 = this.CreateBindingSet<ObstacleView, ObstacleViewModel> ();
        set1.Bind<UIButton> (infoView.ObstacleRemoveButton)
            .To (vm => vm.CheckRemoveObstacleCommand)
            .WithClearBindingKey ("InfoView");
        
        // For example, RemoveEarnXp 25 renders as "[exp] 25".
        set1.Bind<UILabel> (infoView.ObstacleRemoveXpLabel)
            .To ("Format('[exp] {0}', RemoveEarnXp)")
            .WithClearBindingKey ("InfoView");

        set1.Bind<UILabel> (infoView.ObstacleRemoveCoinLabel)
            .To ("Format('Remove [coin] {0}', RemoveCoin)")
            .WithClearBindingKey ("InfoView");
            
            
        set1.Apply();        
    }

    #endregion

    #region Public Methods

    protected override void OnStructureLoaded()
    {
        base.OnStructureLoaded ();
    }
    
    #endregion

    #region Private Methods

    void ShowItemEffect(object sender, InteractionRequestedEventArgs e)
    {
        // The request context must be a CollectEffect<Item>, or this cast throws.
        var collectEffect = (CollectEffect<Item>)e.Context;
        // The button flies from structureContainer toward the object tagged StorageButton and is
        // placed under that object's grandparent.
        collectEffect.CreateDropButton (new CollectEffectSettings<Item>
        {
            Source = structureContainer,
            Target = GameObject.FindGameObjectWithTag ("StorageButton"),
            TargetContainer =  GameObject.FindGameObjectWithTag ("StorageButton").transform.parent.parent.gameObject,
            
            EffectButtonPrefab = PickUpItemButtonPrefab,
            OnEffectButtonCreated = (buttonGameObject, effect) =>
            {
                // set sprite
                var sprite = buttonGameObject.GetComponentInChildren<UISprite>();
                if(sprite != null)
                {
                    sprite.spriteName = effect.Value.ItemSpriteName;
                }
                
                // set fx
                var particleSystem = buttonGameObject.GetComponentInChildren<ParticleSystem>();
                // Rare drops play the particles; other drops clear and stop them so no leftover
                // particles show.
                if (effect.ShowRareEffect)
                {
                    particleSystem.Play ();
                }
                else
                {
                    particleSystem.Clear ();
                    particleSystem.Stop ();
                }
            },
            
            AfterEffectPrefab = PickUpItemEffectPrefab,
            OnAfterEffectCreated = (effectGameObject, effect) =>
            {
                // set sprite
                var sprite = effectGameObject.GetComponentInChildren<UISprite>();
                if(sprite != null)
                {
                    sprite.spriteName = effect.Value.ItemSpriteName;
                }
            },

            TextAfterEffectPrefab = EarnTextEffectPrefab,
            OnTextAfterEffectCreated = (effectGameObject, effect) =>
            {
                // For example, ItemName "Wood" with Quantity 3 shows "Wood +3".
                effectGameObject.GetComponentInChildren<UILabel>().text = effect.Value.ItemName + " +" + effect.Quantity;
            },

            TutorialDialogName = string.Empty
        });
    }
    
    void UpdateWaitingContainer(object sender, PropertyChangedEventArgs e)
    {
        DisplayWaitingMessage();
    }
    
    void OnObstacleUnlocked(object sender = null, PropertyChangedEventArgs e = null)
    {
        // Without a UserStructure none of the setup below can run, so this logs and returns.
        if (ViewModel.UserStructure == null) {
            EvdaFenDebugTrace.TaggedError ("RemoveObstacle", "Obstacle UserStructure reference are missing");
            return;
        }
        
        InitObstacle ();
        
        // Copies the structure's ids and rating onto the child Harness.
        var harness = GetComponentInChildren<Harness> ();
        if( harness != null )
        {
            harness.UserStructureId = ViewModel.UserStructure.UserStructureId;
            harness.StructureId = ViewModel.UserStructure.StructureId;
            harness.Rating = ViewModel.UserStructure.Rating;
        }
        else {
            EvdaFenDebugTrace.TaggedError ("RemoveObstacle", "Obstacle asset harness reference are missing on {0},{1}", ViewModel.UserStructure.PositionX, ViewModel.UserStructure.PositionZ);
        }
    }
    
    /// <summary>
    /// Needs ViewModel.UserStructure to be non-null; both callers check this first.
    /// </summary>
    void InitObstacle()
    {
        // Setup drop button
        AddDisposable (DisplayItemTrigger
            .WeakSubscribe (ShowItemEffect));
        
        // Pushes the view model's DisplayItemRequest into the trigger; raising it then runs
        // ShowItemEffect through the subscription above.
        this.CreateBinding (DisplayItemTrigger)
            .To<ObstacleViewModel> (vm => vm.DisplayItemRequest)
            .Apply ();

        // A change of staff refreshes the overlay and may publish a StaffJobMessage.
        AddDisposable (ViewModel.UserStructure.WeakSubscribe (() => ViewModel.UserStructure.StaffUserCharacterId, PublishStaffJobMessage));
        AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.IsWaitingForWorker, UpdateWaitingContainer));
        AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.IsRemoving, RemovingEffect));
    
        UserStructureID = ViewModel.UserStructure.UserStructureId;
    }

    void RemovingEffect(object sender, PropertyChangedEventArgs e)
    {
        if (ViewModel.IsRemoving)
        {
            // Started by name so StopCoroutine with the same string can end the loop.
            StartCoroutine ("_RemovingEffect");    
        }
        else
        {
            StopCoroutine ("_RemovingEffect");
        }
    }

    IEnumerator _RemovingEffect()
    {
        // Runs until stopped by RemovingEffect. Each pass waits 0.5s plus a frame, while the
        // bounce takes 0.4s: Y scale goes to 1.10 in 0.2s, then back to 1 in 0.2s.
        while (true)
        {
            // Stop or kill!
            if (_bounceSequence != null && !_bounceSequence.isComplete)
            {
                // An unfinished sequence is killed so two tweens never drive localScale at once.
                _bounceSequence.Kill ();
                _bounceSequence = null;
            }

            // insure before setting up
            structureArt.localScale = new Vector3 (structureArt.localScale.x, 1, structureArt.localScale.z);

            // anticipation
            _bounceSequence = new Sequence ();
            _bounceSequence.Append (HOTween.To (structureArt, 0.2f, new TweenParms ().Prop ("localScale", new PlugVector3Y (1.10f))));
            _bounceSequence.Append (HOTween.To (structureArt, 0.2f, new TweenParms ().Prop ("localScale", new PlugVector3Y (1f))));
            _bounceSequence.Play ();

            yield return new WaitForSeconds(0.5f);
            yield return new WaitForEndOfFrame();
        }
    }
    
    void PublishStaffJobMessage(object sender, PropertyChangedEventArgs e)
    {
        DisplayWaitingMessage();
        
        // Only a positive staff id publishes; the message targets this structure's harness.
        if (ViewModel.UserStructure.StaffUserCharacterId > 0)
        {
            Publish (new StaffJobMessage (this)
            {
                UserCharacterId = ViewModel.UserStructure.StaffUserCharacterId,
                target          = structureHarness.gameObject,
                Harness         = structureHarness
            });
        }
    }

    void DisplayWaitingMessage()
    {
        var waitingCheck = ViewModel.IsWaitingForWorker || (ViewModel.IsWaitingForWorker && ViewModel.UserStructure.StaffUserCharacterId > 0 && ViewModel.ProcessType == "none");
        // The overlay is shown or hidden from the waiting state on every call.
        NGUITools.SetActive (WaitingContainer, waitingCheck);
        
        if (WaitingContainer.activeSelf)
        {
            // Expects a UIOverlay child with a CameraFacing component. It is enabled and turned
            // toward the camera only when it was disabled, so an overlay that is already facing is
            // left alone.
            var uiOverlay = transform.FindChild("UIOverlay");
            
            var cameraFacing = uiOverlay.GetComponent<CameraFacing>();
            if(!cameraFacing.enabled)
            {
                cameraFacing.enabled = true;
                cameraFacing.FaceCamera();
            }
        }
    }

    #endregion

    #region Mono Behaviour
    public void OnDisable()
    {
    }
    
    public void OnDestroy()
    {
        base.OnDestroy ();
    }
    #endregion
}
