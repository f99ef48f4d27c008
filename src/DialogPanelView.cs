/*
 * Shows one step of a conversation in one of three layouts chosen from the view model: graphic (an
 * item, structure or icon), character (a character with face and body animations) or narrative
 * (plain text). On load it renders the first step and wires the continue button after a one-second
 * delay. It renders again whenever IsLastDialog changes. Each render hides the panel, fills the
 * chosen container, blocks input for 0.3 seconds through _canProceed, then fades the panel in with
 * a sound. A click fades the panel out and runs GoCommand; on the last step it first hides the
 * button and removes the published character.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using EvdaFen.Loader;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Views;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using LanteFen.Messages;
using LanteFen.ViewModels;
using UnityEngine;

[MvxUnityView("Views/UserInterfaces/DialogPanelView")]
public class DialogPanelView : BaseViewController, IMvxModalUnityView
{
	#region INSPECTOR FIELDS

	public UIButton ContinueButton;
	public UIPanel DialogPanel;

	public GameObject NormalDialogContainer;
	public UILabel NormalDialogLabel;
	public UILabel NormalDialogCharacterName;
	public UITexture NormalDialogCharacterImage;

	public GameObject GraphicDialogContainer;
	public UILabel GraphicDialogLabel;
	public UITexture GraphicDialogImage;

	public GameObject NarrativeDialogContainer;
	public UILabel NarrativeDialogLabel;

	#endregion

	#region FIELDS

	private enum Direction { In, Out }
	/// <summary>
	/// Id of the character announced by CharacterAddMessage; 0 means none is tracked, so removal in
	/// ShowNormalDialog and Dispose is skipped.
	/// </summary>
	private int _addedCharacterId;
	/// <summary>
	/// Input gate: it is false while a step is being shown and for 0.3 seconds after. A click sets
	/// it false before the fade, so a second click during the fade returns early.
	/// </summary>
	private bool _canProceed;

	Dictionary<TypewriterEffect, int> TypeWriterSpeed = new Dictionary<TypewriterEffect, int>();
	#endregion

	public new DialogPanelViewModel ViewModel
	{
		get { return (DialogPanelViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	#region CONTROLLER LIFE CYCLE

	protected override void ViewDidLoad()
	{
		base.ViewDidLoad();

		// When AnimatePanel is set, the continue button's own panel starts transparent and fades
		// to alpha 0.5 over 0.2 seconds.
		if (ViewModel.AnimatePanel)
		{
			UIPanel panel = ContinueButton.GetComponent<UIPanel>();
			panel.alpha = 0f;
			TweenAlpha.Begin(panel.gameObject, 0.2f , 0.5f);
		}

		UpdateDialog(); // character and first dialog text

		// The click handler is attached only after a one-second interval, so clicks before then
		// reach no handler at all.
		Sequence sequence = new Sequence();
		sequence.AppendInterval(1);
		sequence.AppendCallback(() =>
		{
			EventDelegate.Add(ContinueButton.onClick, OnContinueButtonClick);
		});
		sequence.Play();

		// Renders again each time IsLastDialog reports a change; AddDisposable ties the
		// subscription's lifetime to this view.
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsLastDialog, UpdateDialog));
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Publishes a removal only for a character this view added, so graphic and narrative
			// dialogs publish none.
			if (_addedCharacterId > 0)
			{
				RemoveCharacter();
			}

			EventDelegate.Remove(ContinueButton.onClick, OnContinueButtonClick);
		}

		base.Dispose(disposing);
	}

	#endregion

	#region OVERRIDABLE METHODS

	private void UpdateDialog(object sender = null, PropertyChangedEventArgs e = null)
	{
		// The panel is hidden first so DialogPanelAnimationIn fades it in from zero.
		DialogPanel.alpha = 0f;

		// Graphic is checked before normal, so a step with a character and an ItemId above 0 shows
		// as graphic unless SelbeTiaQuest is set.
		if (IsGraphicDialog())
		{
			GraphicDialogContainer.SetActive(true);
			NormalDialogContainer.SetActive(false);
			NarrativeDialogContainer.SetActive(false);
			_canProceed = false;
			ShowGraphicDialog();
			Sequence seq = new Sequence();
			seq.AppendInterval(0.3f);
			// Input reopens 0.3 seconds after the content is filled; the same delay is used in all
			// three branches.
			seq.AppendCallback(()=>{ _canProceed = true; });
			seq.Play();
			DialogPanelAnimationIn(null);
		}
		else if (IsNormalDialog())
		{
			GraphicDialogContainer.SetActive(false);
			NormalDialogContainer.SetActive(true);
			NarrativeDialogContainer.SetActive(false);
			_canProceed = false;
			ShowNormalDialog();
			Sequence seq = new Sequence();
			seq.AppendInterval(0.3f);
			seq.AppendCallback(()=>{ _canProceed = true; });
			seq.Play();
			DialogPanelAnimationIn(null);
		}
		else
		{
			GraphicDialogContainer.SetActive(false);
			NormalDialogContainer.SetActive(false);
			NarrativeDialogContainer.SetActive(true);
			_canProceed = false;
			ShowNarrativeDialog();
			Sequence seq = new Sequence();
			seq.AppendInterval(0.3f);
			seq.AppendCallback(()=>{ _canProceed = true; });
			seq.Play();
			DialogPanelAnimationIn(null);
		}
	}

	#endregion

	#region GRAPHIC

	private bool IsGraphicDialog()
	{
		// Graphic when SelbeTiaQuest is null and the dialog has ItemId above 0, StructureId above
		// 0 or a non-empty IconPath; e.g. ItemId 0, StructureId 5 gives true.
		bool result = ViewModel.SelbeTiaQuest == null && (ViewModel.Dialog.ItemId > 0 || ViewModel.Dialog.StructureId > 0 || !string.IsNullOrEmpty(ViewModel.Dialog.IconPath));
		return result;
	}

	private void ShowGraphicDialog()
	{
		// The bracketed hex prefix is an NGUI color tag applied to the whole text.
		GraphicDialogLabel.text = "[603A17]" + ViewModel.DialogText;

		UITextureLoader textureLoader = UITextureLoader.Get(GraphicDialogImage.gameObject);
		textureLoader.TextureLoaded = (texture) =>
		{
			// Skips the assignment if the texture arrives after the widget has been destroyed,
			// since Unity objects compare equal to null then.
			if (GraphicDialogImage != null)
			{
				GraphicDialogImage.mainTexture = texture;
			}
		};
		textureLoader.FileName = ViewModel.IconPath;
	}

	#endregion

	#region NORMAL

	private bool IsNormalDialog()
	{
		return ViewModel.Character != null;
	}

	private void ShowNormalDialog()
	{
		// The previous step's character is removed before the new one is added, so only one added
		// id is tracked at a time.
		if (_addedCharacterId > 0)
		{
			RemoveCharacter();
		}

		NormalDialogLabel.text = "[603A17]" + ViewModel.DialogText;
		NormalDialogCharacterName.text = ViewModel.Character.DisplayName;
		AddCharacter();

		// Face and body animations are requested for the character just announced by AddCharacter.
		CharacterPlayAnimationMessage message = new CharacterPlayAnimationMessage(this);
		message.CharacterId = ViewModel.Character.CharacterId;
		message.FaceAnimationId = ViewModel.FaceAnimationId;
		message.BodyAnimationId = ViewModel.BodyAnimationId;
		this.Publish(message);

		// The character image is hidden on devices without render texture support.
		NormalDialogCharacterImage.gameObject.SetActive(SystemInfo.supportsRenderTextures);
	}

	private void AddCharacter()
	{
		// Publishes an active, focused add message and records the id so it can be removed later.
		if (ViewModel.Character != null)
		{
			CharacterAddMessage message = new CharacterAddMessage(this);
			message.CharacterId = ViewModel.Character.CharacterId;
			message.Gender = ViewModel.Character.CharacterGender;
			message.Active = true;
			message.Focus = true;
			this.Publish(message);

			_addedCharacterId = ViewModel.Character.CharacterId;
		}
	}

	private void RemoveCharacter()
	{
		CharacterRemoveMessage message = new CharacterRemoveMessage(this);
		message.CharacterId = _addedCharacterId;
		this.Publish(message);

		// Clearing the id keeps Dispose and ShowNormalDialog from publishing a second removal.
		_addedCharacterId = 0;
	}

	#endregion

	#region NARRATIVE

	private void ShowNarrativeDialog()
	{
		NarrativeDialogLabel.text = "[3F3F3F]" + ViewModel.DialogText;
	}

	#endregion

	/// <summary>
	/// Fades the panel to full alpha in 0.2 seconds. Graphic steps play QuestItemDialog, a step
	/// with DialogOrder 1 plays DialogBubble, and all others play DialogBubbleHalf.
	/// </summary>
	private void DialogPanelAnimationIn(CharacterLoadCompleteMessage message)
	{
		TweenAlpha.Begin(DialogPanel.gameObject, 0.2f, 1f);

		if (IsGraphicDialog())
		{
			ViewModel.IMvxSound.Play("QuestItemDialog");
		}
		else if  (ViewModel.Dialog != null && ViewModel.Dialog.DialogOrder == 1)
		{
			ViewModel.IMvxSound.Play("DialogBubble");
		}
		else
		{
			ViewModel.IMvxSound.Play("DialogBubbleHalf");
		}
	}

	private void OnContinueButtonClick()
	{
		if (!_canProceed) return;
		_canProceed = false;

		// Fades the panel out over 0.2 seconds; the next action runs only in OnComplete, after the
		// fade.
		HOTween.To(DialogPanel, 0.2f, new TweenParms()
			.Prop("alpha", 0f)
			.OnComplete(data =>
				{
					if (!ViewModel.IsLastDialog)
					{
						ViewModel.GoCommand.Execute();
					}
					else
					{
						// On the last step the button is hidden and AnimateDialog removes the
						// character before GoCommand runs.
						ContinueButton.gameObject.SetActive (false);
						AnimateDialog(Direction.Out, ContinueButtonCallback);
					}
				})
			);
	}

	/// <summary>
	/// Direction.In only invokes the callback; Out also removes the character when this is the last
	/// dialog.
	/// </summary>
	private void AnimateDialog(Direction direction, Action callback)
	{
		if (direction == Direction.Out)
		{
			if (ViewModel.IsLastDialog) {
				RemoveCharacter();
			}
		}

		if (callback != null)
		{
			callback.Invoke();
		}
	}

	private void ContinueButtonCallback()
	{
		ViewModel.GoCommand.Execute();
	}

	private void OnCloseButtonClick()
	{
		// Closing goes through the same Out path, so the character is removed on the last dialog
		// before CloseCommand runs.
		AnimateDialog(Direction.Out, CloseButtonCallback);
	}

	private void CloseButtonCallback()
	{
		ViewModel.CloseCommand.Execute();
	}

}
