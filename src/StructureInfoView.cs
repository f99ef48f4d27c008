/*
 * Holds references to the widgets of a structure info panel, grouped by the kinds of info it can
 * show: facility events, collecting, resource searching, obstacle removal, the pier and its boat,
 * and build and facility progress. The class declares no methods, so these fields are only filled,
 * shown and hidden from outside it. Unity serializes public fields, so they are normally assigned
 * in the Inspector, and any left unassigned stay null.
 */
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Messages;
using LanteFen.ViewModels;
using Holoville.HOTween;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.Converters;
using LanteFen.Models.DB;

public class StructureInfoView : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject StructureInfoPanel;
	public UnityEngine.GameObject StructureContainer;
	public UITexture StructureIcon;
	public UILabel StructureNameLabel;
	public UILabel StructureRatingLabel;
	public UnityEngine.GameObject FacilityEventContainer;
	public UISprite FacilityEventIcon;
	public UILabel FacilityNameLabel;
	/// <summary>
	/// The container fields are plain GameObjects, so a whole section can be shown or hidden with
	/// SetActive, as StoragePanelView does with its containers.
	/// </summary>
	public UnityEngine.GameObject CollectInfoContainer;
	public UISprite SpotSprite;
	public UILabel SpotStatusLabel;
	public UIButton UpgradeButton;
	public UIButton CollectButton;
	public UILabel CollectCoinLabel;
	public UILabel CollectInfoLabel;
	public UnityEngine.GameObject ResourceInfoContainer;
	public UnityEngine.GameObject SearchableContainer;
	public UISprite ResourceItemSprite;
	public UIButton SearchButton;
	public UnityEngine.GameObject CooldownContainer;
	public UILabel SearchRemainTimeLabel;
	public UIButton SearchRushButton;
	public UILabel SearchRushGemLabel;
	public UnityEngine.GameObject ObstacleInfoContainer;
	public UIButton ObstacleRemoveButton;
	public UILabel ObstacleRemoveXpLabel;
	public UILabel ObstacleRemoveCoinLabel;
	public UnityEngine.GameObject PierInfoContainer;
	public UITexture BoatIcon;
	public UILabel BoatRemainTimeLabel;
	public UILabel VehicleRatingLabel;
	public UIButton PierUpgradeButton;
	public UIButton SpeedUpBoatButton;
	public UILabel SpeedUpBoatLabel;
	public UnityEngine.GameObject ProgressContainer;
	public UILabel ProgressRemainTimeLabel;
	public UIButton RushButton;
	public UILabel RushGemLabel;
	public UnityEngine.GameObject FacilityProgressContainer;
	public UILabel FacilityProgressRemainTimeLabel;
	public UIButton FacilityRushButton;
	public UIButton FacilityUpgradeButton;
	public UILabel FacilityRushGemLabel;
	public UILabel FacilityEventNameLabel;
	
	// User structure Id
	public int UserStructureId;
}
