/*
 * Base view model for a required-structure icon. Init looks up the structure, its rating entry for
 * the required rating, and the count UserModel reports for that structure and rating, then sets
 * the tick when the count meets the requirement. The properties raise no change notifications and
 * nothing subscribes to updates, so the values stay as computed in Init.
 */
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Services;
using System.Windows.Input;
using UnityEngine;
using LanteFen.Models.DB;

namespace LanteFen.ViewModels
{
	public abstract class BaseStructureElementViewModel : BaseViewModel
	{
		private ICommand _clickCommand;

		protected BaseStructureElementViewModel ()
		{
		}

		public Structure Structure { get; set; }
		public StructureRating StructureRating { get; set; }
		public int StructureCount { get; set; }
		public int RequireQuantity { get; set; }
		public bool ShowQuantityLabel { get; set; }
		public bool ShowTickIcon { get; set; }

		public ICommand ClickCommand {
			get {
				return _clickCommand ?? (_clickCommand = new MvxCommand<GameObject>(DoClick));
			}
		}

		/// <summary>
		/// Empty by default; overriding classes supply the click behaviour.
		/// </summary>
		protected virtual void DoClick (GameObject at)
		{
		}

		public  virtual void Init (BaseStructureElementViewModel.Parameters parameters)
		{
			Structure = UserModel.GetStructure (parameters.StructureId);
			StructureRating = UserModel.GetStructureRating (parameters.StructureId, parameters.RequireRating);
			StructureCount = UserModel.GetRequireUserStructureCount (parameters.StructureId, parameters.RequireRating);
			RequireQuantity = parameters.RequireQuantity;
			ShowQuantityLabel = parameters.ShowQuantityLabel;
			// For example, 2 required and 2 counted shows the tick. A RequireQuantity of 0 never
			// shows it.
			ShowTickIcon = StructureCount >= RequireQuantity && RequireQuantity > 0;
		}

		public class Parameters
		{
		    public int StructureId { get; set; }
			public int RequireQuantity { get; set; }
			public int RequireRating { get; set; }
			public bool ShowQuantityLabel { get; set; }
			public bool ShowTickIcon { get; set; }
		}
	}
}
