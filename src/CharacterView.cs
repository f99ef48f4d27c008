/*
 * A Unity view cell binds to a user character view model, loads the character's art from an asset
 * bundle, and lets the player tap, hold or drag the character into an edit mode to move it. Awake
 * finds the cameras by tag and defers binding until the view model is set. The deferred block
 * wires the flash trigger and starts the art load, and OnCharacterArtLoaded then sets up the
 * animator, finger collider, blob shadow, layers, saved materials and view model subscriptions.
 * BeginEdit is undone either by CancelEdit, which restores the saved transform, or by EndEdit,
 * which keeps the dragged spot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using LanteFen.Interactivity;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.BindingContext;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using LanteFen.Controllers;
using LanteFen.Models;
using LanteFen.ViewModels;
using PathologicalGames;
using RAIN.Core;
using RAIN.Memory;
using RAIN.Minds;
using RAIN.Motion;
using RAIN.Navigation;
using UnityEngine;

public abstract class CharacterView : BaseCollectionViewCell
{
	//Effect's triggers:
	public InteractionRequestTrigger PlayCharacterFlashEffectTrigger = new InteractionRequestTrigger();
	
	private GameObject _unitOffScreenIndicatorGo;
	/// <summary>
	/// Taken from the loaded art container. BeginEdit widens its radius by 2 and each edit exit
	/// narrows it by 2, so every BeginEdit must be matched by exactly one exit or the radius
	/// drifts.
	/// </summary>
	private CapsuleCollider _fingerCollider;
	private Transform _blob;
	protected Transform _uiOverlay;
	/// <summary>
	/// Kept so that a new flash can kill one that is still running.
	/// </summary>
	private Sequence _flashSequence;
	
	protected AIRig aiRig;
	protected Transform aiTransform;
	protected BasicMind mind;
	protected BasicMemory memory;
	protected AstarNavigator navigator;
	protected CharacterMotor motor;
	
	protected GameObject characterContainer;
	protected Transform characterArt;
	protected CameraController cameraController;
	
	protected bool IsInEditMode;
	protected bool IsSelected;
	
	protected Transform cachedTransform;
	protected GameObject cameraPivot;
	protected Camera uiCamera;
	protected Camera overlayCamera;
		
	protected AnimatorController animatorController;
	public RuntimeAnimatorController defaultAnimatorController;
	private static readonly string[] excludeLayers = new string[] { "Obstacle", "Trigger", "Sensor" };
		
	/// <summary>
	/// Holds the shared material arrays of each non-blob renderer, keyed by renderer instance ID.
	/// They are captured at load so the flash can put them back after its per-renderer copies are
	/// destroyed.
	/// </summary>
	protected Dictionary<int, Material[]> defaultMaterials;
	
	protected ArtLoader artLoader;
	
	public new UserCharacterViewModel	ViewModel
	{
		get { return (UserCharacterViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}
	
	protected override void	Awake()
	{
		base.Awake();
		cachedTransform = transform;
		_uiOverlay = cachedTransform.FindChild("UIOverlay");
				
		cameraPivot = GameObject.FindGameObjectWithTag("CameraPivot");
		uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
		overlayCamera = GameObject.FindGameObjectWithTag("OverlayCamera").GetComponent<Camera>();
		cameraController = cameraPivot.GetComponent<CameraController>();
		
		// The body runs once the binding context has data, so ViewModel is already set when
		// InitCharacterArt reads its resource path.
		this.DelayBind(() =>
		{
			var set = this.CreateBindingSet<CharacterView, UserCharacterViewModel>();
		    AddDisposable(this.PlayCharacterFlashEffectTrigger.WeakSubscribe(PlayCharacterFlashEffect));
            set.Bind(this.PlayCharacterFlashEffectTrigger).To(vm => vm.PlayCharacterFlashEffectRequest);
			set.Apply();
			
			this.InitCharacterArt();
		});
	}
	 
	protected override void Start ()
	{
		base.Start();
	}
	
	protected string AssetBundleName {
		get {
			// A path of "Characters/Bob" gives "Character_01.Bob". A path with no slash gives -1 +
			// 1 = 0, so the whole path is used.
			string fullPath = ViewModel.Character.ResourcePath;
			var prefabName = fullPath.Substring(fullPath.LastIndexOf('/')+1);
			return string.Format("{0}.{1}", "Character_01", prefabName);
		}
	}
	
	protected string PrefabName {
		get {
			return ViewModel.Character.ResourcePath;
		}
	}
	
	/// <summary>
	/// Runs from ArtLoader.OnLoaded, and every step after it needs characterArt and
	/// characterContainer, which point at the same loaded object.
	/// </summary>
	protected virtual void OnCharacterArtLoaded() 
	{		
		characterArt = artLoader.Art;
		characterContainer = artLoader.Art.gameObject;
		characterArt.parent = cachedTransform;
		characterArt.localPosition = Vector3.zero;
		characterArt.localEulerAngles = Vector3.zero;
		
		this.animatorController = this.characterContainer.AddComponent<AnimatorController>();
		this._fingerCollider = this.characterContainer.GetComponent<CapsuleCollider>();
		
		//Blob casted shadow//
		GameObject element = Resources.Load("Shadows/Blob") as GameObject;
		GameObject clone = Instantiate(element, Vector3.zero, Quaternion.identity) as GameObject;
		_blob = clone.transform;
		_blob.parent = characterArt;
		_blob.localPosition = new Vector3(0, 0.01f, 0);  
		_blob.localScale = new Vector3(0.5f, .5f, .5f);
        
        _blob.name = "Blob";
        
		this.animatorController.Init(defaultAnimatorController);
		
		_uiOverlay.position = new Vector3(-10,0,-10);
		_uiOverlay.GetComponent<CameraFacing>().pivot = characterArt;
			
		// Added to the art container with this object as target, so gestures on the art reach the
		// private OnFinger handlers below.
		GestureForwardEvents gestureForwader = this.characterContainer.AddComponent<GestureForwardEvents>();
		gestureForwader.target = gameObject;		
		gestureForwader.onFingerTap = true;
							
		if(ViewModel.Character.CharacterType != "imo_character")
		{	
			characterArt.gameObject.layer = LayerMask.NameToLayer("Character");
            _blob.gameObject.layer = LayerMask.NameToLayer("Character");
		}
		else
		{
			characterArt.gameObject.layer = LayerMask.NameToLayer("ImoCharacter");
            _blob.gameObject.layer =  LayerMask.NameToLayer("ImoCharacter");
		}
		
		// Overrides the zero placement above with the saved X and Z. Y stays at 0 and only the yaw
		// is applied.
		characterArt.localPosition = new Vector3(ViewModel.UserCharacter.PositionX,0.0f,ViewModel.UserCharacter.PositionZ);
		characterArt.eulerAngles = new Vector3(0,ViewModel.UserCharacter.Rotation,0);	
		
		defaultMaterials = this.characterContainer.GetNonBlobRenderers().ToDictionary(x => x.GetInstanceID(), x => x.sharedMaterials);
		
		// FocusCameraToCharacter
		FocusCameraToCharacter();
		
		// UpdateShowUIOverlay
		UpdateShowUIOverlay();
		
		this.AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.FocusCamera, new System.EventHandler<System.ComponentModel.PropertyChangedEventArgs>(FocusCameraToCharacter)));
		this.AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ShowUIOverlay, new System.EventHandler<System.ComponentModel.PropertyChangedEventArgs>(UpdateShowUIOverlay)));
	}
	
	private void InitCharacterArt() 
	{
		// The loader is created once, so the handler is attached only once, and later calls reload
		// it with the current names.
		if(artLoader == null) {
			artLoader = this.gameObject.AddComponent<ArtLoader>();
			artLoader.OnLoaded += OnCharacterArtLoaded;
		}
		artLoader.AssetBundleName = AssetBundleName;
		artLoader.PrefabName = PrefabName;
		artLoader.Load();
	}
	
	/// <summary>
	/// Spawns "&lt;name&gt;AI" from the "AI" pool; a name of "Bob" spawns "BobAI". It must run
	/// after the art is loaded, because it parents under characterArt and uses characterContainer
	/// and animatorController.
	/// </summary>
	protected void InitCharacterAI(string name) {
		this.aiTransform = PoolManager.Pools["AI"].Spawn(name + "AI");		
		aiTransform.parent = characterArt;
		aiTransform.localPosition = Vector3.zero;
		aiTransform.localRotation = Quaternion.identity;
		this.aiRig = this.aiTransform.GetComponentInChildren<AIRig>();		
		this.memory = this.aiRig.AI.WorkingMemory as BasicMemory;
		this.mind = this.aiRig.AI.Mind as BasicMind;
		this.motor = this.aiRig.AI.Motor as CharacterMotor;
		this.navigator = this.aiRig.AI.Navigator as AstarNavigator;
		this.aiRig.AI.Body = characterContainer;
		this.animatorController.aiRig = this.aiRig;		
	
		// Looked up only after Body is set to the container, so the motor drives the art's
		// Animator.
		motor.UnityAnimator = aiRig.AI.Body.GetComponentInChildren<Animator>();
	}
	
	protected override void OnDestroy ()
	{
		// Turns off the path finder before returning the AI object to the pool. Any exception is
		// caught so that base.OnDestroy still runs, for example when no AI was ever spawned and
		// navigator is null.
		try {
			if(PoolManager.Pools.ContainsKey("AI"))
			{
				navigator.pathFinder.enabled = false;
				PoolManager.Pools["AI"].Despawn(this.aiTransform, PoolManager.Pools["AI"].transform);
			}
		} catch {}		
		base.OnDestroy();
	}
	
	protected override void Dispose (bool disposing)
	{
		// Unhooks the load handler so a disposed view no longer gets art callbacks.
		if (disposing && artLoader != null) {
			artLoader.OnLoaded -= this.OnCharacterArtLoaded;
			artLoader = null;
		}
		
		base.Dispose(disposing);
	}
	
	private void OnFingerTap(TapGesture gesture)
	{
		Mvx.Trace("CharacterView OnFingerTap");
		
		// Selection toggles even in edit mode, but the click command runs only outside it.
		IsSelected = !IsSelected;
		
		if(IsInEditMode) {
			return;
		}
		
		ViewModel.CharacterClickCommand.Execute(null);
	}
	
	private void OnFingerHoldPress(HoldPressGesture gesture)
	{
		if (IsInEditMode) {
			return;
		}
		// Holds of 0.2 s or less are ignored. Edit mode starts only when a longer hold ends.
		if(gesture.ElapsedTime <= 0.2f) {
			return;
		}
		if(gesture.State == GestureRecognitionState.InProgress) {}
		else if(gesture.State == GestureRecognitionState.Ended) 
		{
    		if(!IsInEditMode) {
    			this.BeginEdit();			
    		}
		}
		else if(gesture.State == GestureRecognitionState.Failed) {}		
	}
	
	private void OnFingerUp(FingerUpEvent e)
	{
		if(IsInEditMode)
		{
			// If the dropped art overlaps something, the saved transform is restored; otherwise
			// the new spot is kept.
			if(animatorController.IsIntersect) {
				this.CancelEdit();	
			} else {
				EndEdit();
			}
		}
	}
	
	private void OnFingerDrag(DragGesture gesture)
	{
		// A drag enters edit mode at once, without a hold first.
		if(gesture.Phase == ContinuousGesturePhase.Started) {
			if(!IsInEditMode) {
				BeginEdit();
			}
		} else if(gesture.Phase == ContinuousGesturePhase.Ended && IsInEditMode) {
			if(animatorController.IsIntersect) {
				CancelEdit();	
			} else {
				EndEdit();
			}
		}
	}
	
	
	void BeginEdit()
	{
		IsInEditMode = true;
		// While editing, the overlay camera renders and takes input only from the
		// "EditableOverlay" layer.
		this.overlayCamera.cullingMask = 1 << LayerMask.NameToLayer("EditableOverlay");
		this.overlayCamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("EditableOverlay");
		this.cameraController.allowPaning = false;
		animatorController.allowDragging = true;
		_fingerCollider.radius = _fingerCollider.radius + 2;
		
		// While dragging, the art shows at double size with a fixed yaw of 225 and the blob
		// hidden.
		characterArt.localScale = new Vector3(2, 2, 2);
        characterArt.eulerAngles = new Vector3(0, 225, 0);
		_blob.gameObject.SetActive(false);
        _blob.transform.position = animatorController.lastPosition;
		// The container and every child renderer move to "Editable". RestoreArtLayer moves them
		// back when either exit runs.
		characterContainer.layer = LayerMask.NameToLayer("Editable");
		foreach(Renderer r in characterContainer.GetComponentsInChildren<Renderer>()) {
			r.gameObject.layer = LayerMask.NameToLayer("Editable");
		}
	}
	
	void CancelEdit()
	{
		IsInEditMode = false;
		this.overlayCamera.cullingMask = 1 << LayerMask.NameToLayer("Overlay");
		this.overlayCamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Overlay");
		this.cameraController.allowPaning = true;
		animatorController.allowDragging = false;			
		_fingerCollider.radius = _fingerCollider.radius - 2;
		
		// Puts back the position, rotation and scale kept by animatorController.
		characterArt.localPosition = animatorController.lastPosition;
		characterArt.localEulerAngles = animatorController.lastRotation;
		characterArt.localScale = animatorController.lastScale;
		
		_blob.gameObject.SetActive(true);
        _blob.transform.position = characterArt.position;
        
		overlayCamera.enabled = true;
		RestoreArtLayer();
	}
	
	void EndEdit()
	{
		IsInEditMode = false;
		this.cameraController.allowPaning = true;
		animatorController.allowDragging = false;
		_fingerCollider.radius = _fingerCollider.radius - 2;
		
		// Scale returns to 1 but the yaw of 225 from BeginEdit stays. The art is shifted by -1 on
		// X and Z with Y snapped to 0, so a drop at (5, 0.3, 7) ends at (4, 0, 6).
		characterArt.localScale = new Vector3(1, 1, 1);
		
		Vector3 pos = characterArt.position;
		characterArt.position = new Vector3(pos.x-1, 0, characterArt.position.z-1);
		
		_blob.gameObject.SetActive(true);
        _blob.transform.position = characterArt.position;
		
		this.overlayCamera.cullingMask = 1 << LayerMask.NameToLayer("Overlay");
		this.overlayCamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Overlay");
		RestoreArtLayer();
	}
	
	// Puts the art and every renderer under it back on the character's own layer after an edit, as
	// at load: "ImoCharacter" for an imo character, "Character" for every other type.
	void RestoreArtLayer()
	{
		// Uses the same type test as load, so the layers match what OnCharacterArtLoaded chose.
		int layer = LayerMask.NameToLayer(ViewModel.Character.CharacterType != "imo_character" ? "Character" : "ImoCharacter");
		characterArt.gameObject.layer = layer;
		foreach(Renderer r in characterContainer.GetComponentsInChildren<Renderer>()) {
			r.gameObject.layer = layer;
		}
	}
	
	#region Effects
	private void PlayCharacterFlashEffect(object sender, InteractionRequestedEventArgs e)
    {
        if(this.characterContainer == null) {
			return;
		}
        
        // Kills an unfinished flash first, so two sequences never tint the same materials.
        if(_flashSequence != null && !_flashSequence.isComplete) {
            _flashSequence.Kill();
            _flashSequence = null;
        }
        // When it completes, it destroys the per-renderer material copies that reading
        // renderer.materials created. It then puts back the shared arrays saved at load.
        _flashSequence = new Sequence(new SequenceParms().OnComplete(() => {
            // Restore following material
            foreach(MeshRenderer renderer in characterContainer.GetNonBlobRenderers()) {
                foreach(Material material in renderer.materials) {
                    Material.Destroy(material);
                }
                Material[] defaultMaterial;
                if(defaultMaterials.TryGetValue(renderer.GetInstanceID(), out defaultMaterial)) {
                    renderer.sharedMaterials = defaultMaterial;
                }
            }
        }));
        foreach(MeshRenderer renderer in characterContainer.GetNonBlobRenderers()) {
            foreach(Material material in renderer.materials) {
                if(material.HasProperty("_Color") == true) {
                    // Each material with a color goes to grey over 0–0.2 s and to white over
                    // 0.2–0.4 s, so a flash lasts 0.4 s.
                    _flashSequence.Insert(0, HOTween.To(material, 0.2f, new TweenParms().Prop("color", Color.grey)));
                    _flashSequence.Insert(0.2f, HOTween.To(material, 0.2f, new TweenParms().Prop("color", Color.white)));
                }
            }
        }
        _flashSequence.Play(); 
	}
	#endregion Effects

	public void SetFingerCollider(bool enabled) {
		this._fingerCollider.enabled = enabled;
	}
	
	private void FocusCameraToCharacter(object sender = null, PropertyChangedEventArgs e = null)
	{
		if(ViewModel.FocusCamera)
		{
			this.cameraController.FlyTo(this.characterArt.position, ViewModel.OffsetY);
		}
	}
	
	private void UpdateShowUIOverlay(object sender = null, PropertyChangedEventArgs e = null)
	{
		// Nothing changes before the AI exists, or when its memory marks the action structure as
		// "house".
		if(aiRig != null)
		{
			var actionStructure = aiRig.AI.WorkingMemory.GetItem<string>("action_structure_type");

            if (actionStructure != "house")
			{
				if(ViewModel.ShowUIOverlay && !ViewModel.UserCharacter.HiddenByImo)
				{
					// Shown at a scale of 0.04 and hidden by shrinking to nearly zero rather than
					// by deactivating it.
					_uiOverlay.localScale = new UnityEngine.Vector3(0.04f, 0.04f, 0.04f);
				} else {
					_uiOverlay.localScale = new UnityEngine.Vector3(0.00001f, 0.00001f, 0.00001f);
				}
			}
		}
	}
	
	public void Update()
	{
		// Re-centres the camera every frame with no offset while the view model asks for
		// continuous focus, once the art has loaded.
		if(ViewModel != null && ViewModel.ContinueFocusCamera && characterContainer != null)
		{
			this.cameraController.FlyTo(new Vector3(this.characterArt.position.x, this.characterArt.position.y, this.characterArt.position.z), 0f);
		}
	}
	
	public override string ToString()
	{		
		var memoryStringBuilder = new StringBuilder();
		memoryStringBuilder.Append("[");
		// Needs memory and navigator, so it works only after InitCharacterAI has run.
		foreach(var name in memory.GetItems()) {
			memoryStringBuilder.Append(string.Format("{0}={1},", name, memory.GetItem(name)));
		}
		memoryStringBuilder.Append("]");
	    var memoryString = memoryStringBuilder.ToString();
		
		return string.Format("[CharacterView: Navigator={0}, PathFinder={1}, Memory={2} ]", 
			navigator,navigator.pathFinder, memoryString);
	}
	
	protected void PlayAnimation(string whichAnimation)
	{
		if(animatorController != null)
		{
			// Clears the looping bools first, so the trigger is not held back by a loop that is
			// still set.
			StopAnimation();
			animatorController.animator.SetTrigger(whichAnimation);
		}
	}
	
	protected void LoopAnimation(string whichAnimation)
	{
		if(animatorController != null)
		{
			StopAnimation();
			animatorController.animator.SetBool(whichAnimation, true);
		}
	}
	
	/// <summary>
	/// Resets the eight looping bool parameters that LoopAnimation may have set.
	/// </summary>
	protected void StopAnimation()
	{
		if(animatorController != null)
		{
			animatorController.animator.SetBool("Wait", false);
			animatorController.animator.SetBool("Search", false);
			animatorController.animator.SetBool("Chat", false);
			animatorController.animator.SetBool("Exercise", false);
			animatorController.animator.SetBool("Dance", false);
			animatorController.animator.SetBool("Flirt", false);
			animatorController.animator.SetBool("Meditate", false);
			animatorController.animator.SetBool("Cheer", false);		    
		}
	}

}
