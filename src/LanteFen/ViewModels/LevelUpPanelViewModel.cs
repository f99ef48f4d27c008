/*
 * Builds and confirms the level-up reward panel. Init announces itself with an
 * AutoPopUpPanelMessage and loads the LevelConfig for the user's current level. It then fills List
 * with one LevelUpElementViewModel per unlocked guest, buildable structure, item and raised
 * structure limit, in that order. Confirming closes the panel, records and grants the config's
 * coin and gem rewards, and clears the panel-open flag.
 */
using System.Collections.Generic;
using Cirrious.MvvmCross.ViewModels;
using System.Windows.Input;
using System.Collections.ObjectModel;
using LanteFen.Services;
using System.Linq;
using LanteFen.Models;
using LanteFen.Messages;
using Cirrious.MvvmCross.Plugins.Messenger;
using StructureMaxCount = LanteFen.Models.DB.StructureMaxCount;
using Guest = LanteFen.Models.DB.Guest;
using Item = LanteFen.Models.DB.Item;
using Structure = LanteFen.Models.DB.Structure;
using LevelConfig = LanteFen.Models.DB.LevelConfig;


namespace LanteFen.ViewModels
{
    public class LevelUpPanelViewModel : BaseViewModel
    {
        ObservableCollection<LevelUpElementViewModel> _list;
       
        public LevelUpPanelViewModel()
        {
        }
        public LevelConfig LevelConfig { get; set; }

        public ObservableCollection<LevelUpElementViewModel> List
        {
            get
            {
                return _list;
            }
            set
            {
                _list = value;
                RaisePropertyChanged(() => List);
            }
        }

        public void Init(BaseViewModelParameters parameters)
        {
            Publish(new AutoPopUpPanelMessage(this));
            // The config, and so the reward paid in DoConfirm, comes from the user's level at the
            // moment Init runs.
            LevelConfig = UserModel.GetLevelConfig(UserModel.UserData.UserLevel);
            // A fresh collection replaces any previous one, raising one property change; the
            // entries are then added to it one by one.
            List = new ObservableCollection<LevelUpElementViewModel>();
            foreach (var c in UserModel.GetLevelUnlockedUniqueGuest().ToList())
            {
                List.Add(CreateViewModel(c));
            }
            foreach (var d in UserModel.GetLevelUnlockedStructure().ToList())
            {
                if (d.NotAllowBuild == false) // hide all base item 
                { 
                    List.Add(CreateViewModel(d));
                }
            }
            foreach (var e in UserModel.GetLevelUnlockedItem().ToList())
            {
                List.Add(CreateViewModel(e));
            }
            // Limit entries carry only a StructureId, so the structure is looked up to apply the
            // same NotAllowBuild filter as for newly unlocked structures.
            foreach (var e in UserModel.GetStructureMaxCountByLevel().ToList())
            {
                var structure = UserModel.GetStructure(e.StructureId);
                if (structure.NotAllowBuild == false) // hide all base item 
                { 
                    List.Add(CreateViewModel(e));
                }
            }
        }

        /// <summary>
        /// Each overload creates an element directly and calls Init with a single id set, so the
        /// element loads just that record.
        /// </summary>
        LevelUpElementViewModel CreateViewModel(Structure structure)
        {
            var viewModel = new LevelUpElementViewModel();
            viewModel.Init(new LevelUpElementViewModel.Parameters { StructureId = structure.StructureId });
            return viewModel;
        }
        LevelUpElementViewModel CreateViewModel(Item item)
        {
            var viewModel = new LevelUpElementViewModel();
            viewModel.Init(new LevelUpElementViewModel.Parameters { ItemId = item.ItemId });
            return viewModel;
        }
        LevelUpElementViewModel CreateViewModel(Guest character)
        {
            var viewModel = new LevelUpElementViewModel();
            viewModel.Init(new LevelUpElementViewModel.Parameters { CharacterId = character.CharacterId });
            return viewModel;
        }
        /// <summary>
        /// Unlike the structure overload, this one also sets StructureCountIncrement, so the same
        /// element type can show a raised limit.
        /// </summary>
        LevelUpElementViewModel CreateViewModel(StructureMaxCount structureMaxCount)
        {
            var viewModel = new LevelUpElementViewModel();
            viewModel.Init(new LevelUpElementViewModel.Parameters { StructureId = structureMaxCount.StructureId, StructureCountIncrement = true });
            return viewModel;
        }

        ICommand _confirmCommand;
        public ICommand ConfirmCommand
        {
            get
            {
                return _confirmCommand ?? (_confirmCommand = new MvxCommand (DoConfirm));
            }
        }
        public void DoConfirm()
        {
            // The panel is closed first, and for each currency the income record is written before
            // EarnCoin or EarnGem grants the reward.
            DoClose();
            /* log event */
            UserModel.UpdateUserIncomeRecord("coin", "level_up", LevelConfig.RewardCoin);
            UserModel.UpdateUserIncomeRecord("gem", "level_up", LevelConfig.RewardGem);
            UserModel.EarnCoin(LevelConfig.RewardCoin, "LevelUp", string.Empty);
            UserModel.EarnGem(LevelConfig.RewardGem, "LevelUp", string.Empty);
            UpdateUIPanelOpened(false);
        }

        /// <summary>
        /// Returns true whatever the base close reports.
        /// </summary>
        protected override bool DoClose()
        {
            base.DoClose();
            return true;
        }
    }
}
