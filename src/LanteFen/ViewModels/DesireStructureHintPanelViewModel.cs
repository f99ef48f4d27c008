/*
 * Shows a hint for a structure at a given rating and helps the player reach it. Init loads the
 * Structure and StructureRating from the parameters. The button closes the panel and focuses the
 * camera on an owned instance at that rating, or failing that at the nearest lower rating. If none
 * is owned, it opens the build panel for the structure's type with this structure hinted.
 */
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Models.DB;
using System.Windows.Input;
using Cirrious.MvvmCross.Plugins.Messenger;
using LanteFen.Messages;
using UnityEngine;

namespace LanteFen.ViewModels
{
    public class DesireStructureHintPanelViewModel : BaseViewModel
    {
        private StructureRating _structureRating;
        private string _hintText;

        private MvxSubscriptionToken _onButtonClickedToken;

        public DesireStructureHintPanelViewModel()
        {

        }

        public Structure Structure { get; set; }

        public StructureRating StructureRating
        {
			get
			{
				return _structureRating;
			}
			set
			{
				_structureRating = value;
				RaisePropertyChanged (() => StructureRating);
			}
		}

        public string HintText
        {
			get
			{
				return _hintText;
			}
			set
			{
				this._hintText = value;
				this.RaisePropertyChanged (() => HintText);
			}
        }

        /// <summary>
        /// The structure and the rating are both looked up from the parameters' StructureId and
        /// Rating.
        /// </summary>
        public void Init(Parameters parameters)
        {
            UserStructure userStructure =
				UserModel.GetUserStructure (parameters.StructureId, parameters.Rating, string.Empty, 0);
            Structure = UserModel.GetStructure(parameters.StructureId);
            StructureRating = UserModel.GetStructureRating(parameters.StructureId, parameters.Rating);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
            base.Dispose(disposing);
        }
        
        private IMvxCommand _structureButtonCommand;

        public ICommand StructureButtonCommand
        {
			get
			{
				if (_structureButtonCommand == null)
                {
					_structureButtonCommand = new MvxCommand(DoStructureHint);
				}
				return _structureButtonCommand;
			}
		}

        /// <summary>
        /// Closes this panel before publishing focus or opening the build panel.
        /// </summary>
        public void DoStructureHint()
        {
            DoClose();

            bool foundFocus = false;
			UserStructure userStructure =
				UserModel.GetUserStructure (Structure.StructureId, StructureRating.Rating, string.Empty, 0);
            if (userStructure != null)
            {
				Publish(new FocusStructureMessage(this)
                {
					UserStructureId = userStructure.UserStructureId,
                    FocusCamera = true
                });

                foundFocus = true;
            } 
            else
			{
                // Searches downward and stops at the first owned instance. For example, a hinted
                // rating 3 checks rating 2 and then rating 1, never 0.
                for (int i = StructureRating.Rating - 1; !foundFocus && i > 0; i--)
	                {
		                userStructure = UserModel.GetUserStructure(Structure.StructureId, i, string.Empty, 0);
                        if (userStructure != null)
                        {
							Publish(new FocusStructureMessage(this)
							{
			                    UserStructureId = userStructure.UserStructureId,
			                    FocusCamera = true
			                });

			                foundFocus = true;
		                }
	                }
            }

            // Reached only when no owned instance exists at any rating from the hinted one down to
            // 1.
            if(!foundFocus) 
            {
				ShowViewModel<BuildStructurePanelViewModel>(new BuildStructurePanelViewModel.Parameters
                    {
						StructureType = Structure.StructureType,
						HintedStructureId = Structure.StructureId,
                        UpdateUIProcess = true
                    }, true);
            }
        }

        protected override bool DoClose()
        {
            base.DoClose();
            UpdateUIPanelOpened(false);
            return true;
        }

        /// <summary>
        /// StructureId and Rating pick the hinted structure; UpdateUIProcess and the other base
        /// members come from BaseViewModelParameters.
        /// </summary>
        public class Parameters : BaseViewModelParameters
        {
            public int StructureId
            {
                get;
                set;
            }

            public int Rating
            {
                get;
                set;
            }

            public bool NotEnough
            {
                get;
                set;
            }
        }
    }
}
