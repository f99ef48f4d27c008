/*
 * Holds one character of the order boat list: Init loads the character by id, and tapping only
 * ever sets IsSelected to true, so clearing a selection has to come from outside this class.
 */
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Models.DB;

namespace LanteFen.ViewModels
{
    /// <summary>
    /// One character portrait in the order boat's character list; tapping it selects it.
    /// </summary>
    public class OrderBoatCharacterElementViewModel : BaseViewModel
    {
        private Character _character;
        private bool _isSelected;
        private string _frameSpriteName;
        private ICommand _selectCharacterCommand;

        public Character Character
        {
            get { return _character; }
            set
            {
                _character = value;
                RaisePropertyChanged(() => Character);
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            // No equality check, so every set raises a change, even setting true again on an
            // already selected element.
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        public string FrameSpriteName
        {
            get { return _frameSpriteName; }
            set
            {
                _frameSpriteName = value;
                RaisePropertyChanged(() => FrameSpriteName);
            }
        }

        public ICommand SelectCharacterCommand
        {
            // Built on first read and then reused; each tap assigns true, so a repeated tap still
            // notifies listeners.
            get { return _selectCharacterCommand ?? (_selectCharacterCommand = new MvxCommand(() => IsSelected = true)); }
        }

        public class Parameters
        {
            public int CharacterId { get; set; }
        }

        public void Init(Parameters parameters)
        {
            // MvvmCross calls Init with the navigation parameters when this element is shown.
            Character = UserModel.GetCharacter(parameters.CharacterId);
        }
    }
}
