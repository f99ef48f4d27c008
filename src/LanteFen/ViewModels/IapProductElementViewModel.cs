/*
 * Wraps one IAP product as a list row for IapProductPanelViewModel. Init loads the product by id,
 * and the purchase command passes its Sku back to the owning panel, which does the actual buying.
 */
using Cirrious.MvvmCross.ViewModels;
using System.Windows.Input;
using UnityEngine;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Messages;

namespace LanteFen.ViewModels
{
	public class IapProductElementViewModel : BaseViewModel
	{
		private IapProductPanelViewModel _parent;
		private ICommand _purchaseCommand;

		#region Parameters
		/// <summary>
		/// Only IapProductId is read by Init. The other fields are not used here.
		/// </summary>
		public class Parameters
		{
			public Parameters ()
			{
			}

			public int IapProductId { get; set; }

			public int CoinAmount { get; set; }

			public int GemAmount { get; set; }

			public int StructureId { get; set; }

			public int Rating { get; set; }

			public int ItemId { get; set; }

			public string ActionType { get; set; }
		}
		#endregion

		/// <summary>
		/// The parent panel is held for the life of the row, so that purchases go through the
		/// parent's blocking and connectivity checks.
		/// </summary>
		public IapProductElementViewModel (IapProductPanelViewModel parent)
		{
			_parent = parent;
		}

		#region Properties
		public IapProduct IapProduct { get; set; }

		#endregion

		public virtual void Init (Parameters parameters)
		{
			IapProduct = UserModel.GetIapProduct (parameters.IapProductId);
		}

		#region Commands

		public ICommand PurchaseCommand {
			get {
				return _purchaseCommand ?? (_purchaseCommand = new MvxCommand (DoPurchase));
			}
		}

		/// <summary>
		/// Init must have run first, because this reads IapProduct.Sku.
		/// </summary>
		public void DoPurchase ()
		{
			_parent.Purchase (IapProduct.Sku);
		}

		#endregion


	}
}
