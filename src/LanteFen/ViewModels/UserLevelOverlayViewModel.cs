/*
 * Drives the XP overlay. It mirrors level, XP, the next requirement, the max-level flag and the
 * bonus-gem flag from UserModel.UserData through weak subscriptions set up in Init, which also
 * pushes the initial values. Most setters return early on an unchanged value, so notifications
 * fire only on real changes. The bonus-gem command, once the tutorial has ended, resets XP when
 * the bonus is available. The add-XP command, when cheats are on, grants 90% of a level's
 * requirement.
 */
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore.WeakSubscription;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Messages;

namespace LanteFen.ViewModels
{
	public class UserLevelOverlayViewModel : BaseViewModel
	{
		public UserLevelOverlayViewModel ()
		{
		}
		
		//==========================================
		// Variables
		//==========================================
		
		private bool _showDisplay;
		public bool ShowDisplay
		{
			get{return _showDisplay;}
			set
			{
				_showDisplay = value;
				RaisePropertyChanged(() => ShowDisplay);
			}
		}
		
		private int _userLevel;
		public int UserLevel
		{
			get{return _userLevel;}
			set
			{
				if(_userLevel == value) return;
				
				_userLevel = value;
				
				RaisePropertyChanged(() => UserLevel);
			}
		}
		
		private int _userXp;
		public int UserXp
		{
			get{return _userXp;}
			set
			{
				if(_userXp == value) return;
				
				_userXp = value;
				
				RaisePropertyChanged(() => UserXp);
			}
		}
		
		private int _nextLevelXp;
		public int NextLevelXp
		{
			get{return _nextLevelXp;}
			set
			{
				if(_nextLevelXp == value) return;
				
				_nextLevelXp = value;
				
				RaisePropertyChanged(() => NextLevelXp);
			}
		}
		
		private bool _isMaxLevel;
		public bool IsMaxLevel
		{
			get{return _isMaxLevel;}
			set
			{
				if(_isMaxLevel == value) return;
				
				_isMaxLevel = value;
				
				RaisePropertyChanged(() => IsMaxLevel);
			}
		}
		
		private bool _hasBonusGem;
		public bool HasBonusGem
		{
			get{return _hasBonusGem;}
			set
			{
				if(_hasBonusGem == value) return;
				
				_hasBonusGem = value;
				
				RaisePropertyChanged(() => HasBonusGem);
			}
		}
		
		private bool _showBonusGem;
		public bool ShowBonusGem
		{
			get{return _showBonusGem;}
			set
			{
				if(_showBonusGem == value) return;
				
				_showBonusGem = value;
				
				RaisePropertyChanged(() => ShowBonusGem);
			}
		}
		
		/// <summary>
		/// Reads and writes the shared FeatureSwitch settings rather than a field, and the setter
		/// raises a notification even when the value is unchanged.
		/// </summary>
		public bool IsCheatEnabled
		{
			get
			{
				return FeatureSwitch.CurrentSettings.IsCheatEnabled;
			}
			set
			{
				FeatureSwitch.CurrentSettings.IsCheatEnabled = value;
				
				RaisePropertyChanged(() => IsCheatEnabled);
			}
		}
		
		//==========================================
		// Command
		//==========================================
		
		private ICommand _bonusGemCommand;
		public ICommand BonusGemCommand
		{
			get{return _bonusGemCommand = _bonusGemCommand ?? new MvxCommand(DoBonusGem);}
		}
		
		public void DoBonusGem ()
		{
			if(UserModel.IsTutorialEnded() == false)
			{
				return;
			}
			
			// The camera tap is published whether or not a bonus is pending.
			Publish (new CameraTapMessage(this));
			
			// The flag is cleared locally before ResetXp, so the overlay shows no bonus right
			// away.
			if(HasBonusGem == true)
			{
				HasBonusGem = false;
				UserModel.ResetXp();
			}
		}
		
		private ICommand _addXpCommand;
		public ICommand AddXpCommand
		{
			get{return _addXpCommand = _addXpCommand ?? new MvxCommand(DoAddXp);}
		}
		
		public void DoAddXp ()
		{
			Publish (new CameraTapMessage(this));
			
			if(IsCheatEnabled == true)
			{
				// The next level's config is used, falling back to the current one at the top
				// level. The grant uses integer math: RequireXp 1000 gives 900, and 15 gives 135 /
				// 10 = 13.
				LevelConfig levelConfig = UserModel.GetLevelConfig(UserModel.UserData.UserLevel + 1);

				if(levelConfig == null)
				{
					levelConfig = UserModel.GetLevelConfig(UserModel.UserData.UserLevel);
				}

				UserModel.EarnXp(levelConfig.RequireXp * 9 / 10);
			}
		}
		
		public void Init ()
		{
			UserData userData = UserModel.UserData;
			
			
			// Each UserData property gets its own handler; UserLevel and UserXp each have two
			// subscriptions.
			AddDisposable(userData.WeakSubscribe(() => userData.UserLevel, UpdateUserLevel));
			AddDisposable(userData.WeakSubscribe(() => userData.UserXp, UpdateUserXp));
			// The next-level XP depends on level, and on XP through HasBonusGem, so it is
			// refreshed here when either changes.
			AddDisposable(userData.WeakSubscribe(() => userData.UserLevel, UpdateNextLevelXp));
			AddDisposable(userData.WeakSubscribe(() => userData.UserXp, UpdateNextLevelXp));
			AddDisposable(userData.WeakSubscribe(() => userData.ShowXPDisplay, OnShowDisplay));
			
			// Shown at start regardless of ShowXPDisplay, which only takes effect on its next
			// change.
			ShowDisplay = true;
			UpdateUserLevel();
			UpdateUserXp();
			UpdateNextLevelXp();
		}
		
		/// <summary>
		/// The default arguments let the handler also be called with no arguments.
		/// </summary>
		void OnShowDisplay (object sender = null , PropertyChangedEventArgs e = null)
		{
			ShowDisplay = UserModel.UserData.ShowXPDisplay;
		}
		
		//==========================================
		// Event Handlr
		//==========================================
		
		private void UpdateUserLevel (object sender , PropertyChangedEventArgs e)
		{
			UpdateUserLevel();
		}
		
		private void UpdateUserLevel()
		{
			UserData userData = UserModel.UserData;
			
			UserLevel 	= userData.UserLevel;
		}
		
		private void UpdateUserXp (object sender , PropertyChangedEventArgs e)
		{
			UpdateUserXp();
		}
		
		private void UpdateUserXp()
		{
			UserData userData = UserModel.UserData;
			
			UserXp 		= userData.UserXp;
		}
		
		private void UpdateNextLevelXp (object sender , PropertyChangedEventArgs e)
		{
			UpdateNextLevelXp();
		}
		
		private void UpdateNextLevelXp()
		{
			UserData userData = UserModel.UserData;
			
			// A level below the config count compares against the next level. For example, with 10
			// configs, level 9 uses level 10's requirement, and level 10 counts as max. The count
			// is rebuilt with ToList on every call.
			if(userData.UserLevel < UserModel.LevelConfigList.ToList().Count)
			{
				IsMaxLevel	= false;
			
				LevelConfig levelConfig 	= UserModel.GetLevelConfig(userData.UserLevel + 1);
				
				// The bonus is available only when XP exactly equals the requirement, not when it
				// exceeds it.
				HasBonusGem = userData.UserXp == levelConfig.RequireXp;
				
				NextLevelXp	= levelConfig.RequireXp;
			}
			else
			{
				IsMaxLevel	= true;
				
				// At max level, the bonus and the display both use the current level's own
				// requirement.
				LevelConfig levelConfig 	= UserModel.GetLevelConfig(userData.UserLevel);
				
				HasBonusGem = userData.UserXp == levelConfig.RequireXp;
				
				NextLevelXp	= levelConfig.RequireXp;
			}
		}
	}
}
