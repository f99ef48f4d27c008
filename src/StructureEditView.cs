/*
 * Holds Inspector-assigned references to the structure edit panel, its OK label and its OK,
 * cancel, rotate and remove buttons; it declares no behaviour.
 */
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Messages;
using LanteFen.ViewModels;
using Holoville.HOTween;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using LanteFen.Models.DB;

public class StructureEditView : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject StructureEditPanel;
	public UIButton OkButton;
	public UILabel OkLabel;
	public UIButton CancelButton;
	public UIButton RotateButton;
	public UIButton RemoveButton;
}
