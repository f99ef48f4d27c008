/*
 * Item element view model for guest orders, adding nothing to BaseItemElementViewModel.
 */
using Cirrious.MvvmCross.ViewModels; 
using LanteFen.Models.DB;
using LanteFen.Messages;

namespace LanteFen.ViewModels {
	public class GuestItemOrderElementViewModel : BaseItemElementViewModel {
		public GuestItemOrderElementViewModel() {}
	}
}
