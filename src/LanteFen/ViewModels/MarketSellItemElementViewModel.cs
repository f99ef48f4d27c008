/*
 * List element of the market sell panel. A click passes this element's item id to the owning
 * MarketSellItemPanelViewModel, which loads that item as the selection and resets the sell
 * quantity.
 */
using UnityEngine;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Models.DB;
using LanteFen.Models;

namespace LanteFen.ViewModels
{
	public class MarketSellItemElementViewModel : BaseItemElementViewModel
	{
		#region Properties
		public MarketSellItemPanelViewModel Parent { get; set; }
		#endregion //Properties

		#region Constructor
		public MarketSellItemElementViewModel(MarketSellItemPanelViewModel parent)
		{
			Parent = parent;
		}
		#endregion //Constructor

		public override void Init(Parameters parameters)
		{
			base.Init(parameters);
		}

		#region Private Method
		protected override void DoClick()
		{
			Parent.SelectItem(Item.ItemId);
		}
		#endregion //Private Method
	}
}
