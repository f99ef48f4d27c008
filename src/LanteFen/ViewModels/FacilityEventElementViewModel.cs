/*
 * One entry in a facility event list. Init loads the event, the user structure and that
 * structure's current rating. The owning panel must be passed through Parent before activation.
 * DoActive plays a generic sound and a facility-specific sound, closes the parent through its
 * CloseCommand, and starts the event in the user model. While StartEventTutorial is in progress,
 * it also publishes the next tutorial dialog.
 */
using System;
using System.Windows.Input;
using LanteFen.Models;
using LanteFen.Models.DB;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Sound;
using LanteFen.Messages;


namespace LanteFen.ViewModels
{
    public class FacilityEventElementViewModel : BaseViewModel
    {
        /// <summary>
        /// Set only through Parent. DoActive calls its CloseCommand, so Parent must be called
        /// before the command runs.
        /// </summary>
        BaseViewModel _parent;

        public FacilityEvent FacilityEvent { get; set; }

        public UserStructure UserStructure { get; set; }
        public StructureRating StructureRating { get; set; }

        public class Parameters : BaseViewModelParameters
        {
            public int FacilityEventId { get; set; }

            public int UserStructureId { get; set; }
        }

        public void Parent(BaseViewModel facilityEventPanelViewModel)
        {
            _parent = facilityEventPanelViewModel;
        }

        public void Init(Parameters parameters)
        {
            FacilityEvent = UserModel.GetFacilityEvent(parameters.FacilityEventId);

            UserStructure = UserModel.GetUserStructure(parameters.UserStructureId);
            // The rating is looked up at the structure's current rating, not a fixed one.
            StructureRating = UserModel.GetStructureRating(UserStructure.StructureId, UserStructure.Rating);

        }

        ICommand _activeEventCommand;
        public ICommand ActiveEventCommand { get { return _activeEventCommand ?? (_activeEventCommand = new MvxCommand(DoActive)); } }

        /// <summary>
        /// The order is the sounds, then closing the parent, then starting the event, then the
        /// tutorial step.
        /// </summary>
        private void DoActive()
        {
            UnityEngine.Debug.Log("Starting facility:" + FacilityEvent.EventName + ":" + FacilityEvent.StructureId + ":" + FacilityEvent.UnlockLevel);
            Mvx.Resolve<IMvxSound>().Play("FacilityEvent");
            PlayFacilitySound();
            _parent.CloseCommand.Execute(null);

            UserModel.StartUserFacilityEvent(FacilityEvent.FacilityEventId, UserStructure.UserStructureId);

            // Checked after the event starts; the tutorial message names the dialog
            // "FacilityEvent2".
            if (UserModel.IsUserTutorialStarted(TutorialId.StartEventTutorial))
            {
                var msg = new TutorialDialogMessage(this);
                msg.TutorialDialogName = "FacilityEvent2";
                this.Publish(msg);

            }
       }


        /// <summary>
        /// Maps the facility's trimmed DisplayName to a sound cue. The match is exact and
        /// case-sensitive after trimming, so " Gym " matches but "gym" does not. "Yoga Facility"
        /// and "Zen Garden" both map to ClickZenGarden.
        /// </summary>
        private void PlayFacilitySound()
        {
            Structure facility = UserModel.GetStructure(UserStructure.StructureId);
            string soundName = string.Empty;
            switch (facility.DisplayName.Trim())
            {
                case "Jacuzzi":
                    soundName = "ClickJacuzzi";
                    break;

                case "Tennis Court":
                    soundName = "ClickTennisCourt";
                    break;

                case "Pavilion":
                    soundName = "ClickPavilion";
                    break;

                case "Swimming Pool":
                    soundName = "ClickSwimmingPool";
                    break;

                case "Gym":
                    soundName = "ClickGym";
                    break;

                case "Mother Tree":
                    soundName = "ClickMotherTree";
                    break;

                case "Family Day Beds":
                    soundName = "ClickFamilyDayBed";
                    break;

                case "Surf Center":
                    soundName = "ClickSurfCenter";
                    break;

                case "Hammock":
                    soundName = "ClickHammock";
                    break;

                case "Fire Pit":
                    soundName = "ClickFirePit";
                    break;

                case "Dive Center":
                    soundName = "ClickDiveCenter";
                    break;

                case "Parachute":
                    soundName = "ClickParachute";
                    break;

                case "Putting Green":
                    soundName = "ClickPuttingGreen";
                    break;

                case "Yoga Facility":
                    soundName = "ClickZenGarden";
                    break;

                case "Caving":
                    soundName = "ClickCaving";
                    break;

                case "Marine Life Pool":
                    soundName = "ClickMarineLifePool";
                    break;

                case "Butterfly House":
                    soundName = "ClickButterFly";
                    break;

                case "Zipline":
                    soundName = "ClickZipline";
                    break;

                case "Zen Garden":
                    soundName = "ClickZenGarden";
                    break;

                case "Wedding Chapel":
                    soundName = "ClickChapelKiss";
                    break;

                case "Volcano":
                    soundName = "ClickVolcano";
                    break;


            }

            // Names not in the switch leave soundName empty, so no facility sound plays for them.
            if (!(string.IsNullOrEmpty(soundName))) {
                Mvx.Resolve<IMvxSound>().Play(soundName);
            }
        }
    }
}
