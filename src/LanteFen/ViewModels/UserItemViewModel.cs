/*
 * Loads an item definition and the user's owned record for one item id. It falls back to a new
 * record with quantity 0 when the user has none, so the view always has a UserItem to bind to.
 */
using Cirrious.MvvmCross.ViewModels;

using UnityEngine;

using LanteFen.Models;
using LanteFen.Models.DB;

namespace LanteFen.ViewModels
{
	public class UserItemViewModel : BaseViewModel
	{
		public UserItemViewModel () : base()
		{
		}
		
		//==========================================
		// Parameters
		//==========================================
		
		public class Parameters
		{
			public int ItemId
			{
				get;
				set;
			}
		}
		
		//==========================================
		// Variables
		//==========================================
		
		public Item	 	Item
		{
			get;
			set;
		}
		
		public UserItem UserItem
		{
			get;
			set;
		}
		
		public void Init (Parameters parameters)
		{
			Item = UserModel.GetItem(parameters.ItemId);
			UserItem 	= UserModel.GetUserItem(parameters.ItemId);
			
			if(UserItem == null)
			{
				UserItem 				= new UserItem();
				// Item is assumed found here; the placeholder takes its id from the definition.
				UserItem.ItemId			= Item.ItemId;
				UserItem.Quantity		= 0;
			}
		}

	}
}
