/*
 * Handles taps on a facility structure and chooses a reaction from its state. A quest lock shows
 * an alert. Pending coins are collected, scaled by the rating's reward modifier. Otherwise the
 * facility event panel opens. Locked, event and search taps show an alert, the info view or the
 * base behaviour. Most paths play a click sound that is picked by matching the structure's trimmed
 * display name against a shared static table. The active facility event's name and icon are
 * refreshed into bindable properties before the info view opens.
 */
using System;
using System.Collections.Generic;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Sound;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Models.DB;
using LanteFen.Interactivity;
using LanteFen.Messages;
using UnityEngine;

namespace LanteFen.ViewModels
{
    public class FacilityViewModel : UserStructureViewModel
    {
        #region Constructor

        public FacilityViewModel()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
            base.Dispose(disposing);

        }

        #endregion
        #region Properties

        private string _facilityEventName;
        public string FacilityEventName
        {
            get { return _facilityEventName; }
            set { _facilityEventName = value; RaisePropertyChanged(() => FacilityEventName); }
        }

        private string _facilityEventIcon;
        public string FacilityEventIcon
        {
            get { return _facilityEventIcon; }
            set { _facilityEventIcon = value; RaisePropertyChanged(() => FacilityEventIcon); }
        }
        #endregion

        protected override void DoStructureClickWhenNone()
        {
            ShowHintButton = false;
            QuestRequirement req = UserModel.GetQuestRequirementByStructureId(Structure.StructureId);
            // An unfinished quest requirement blocks everything else: only the alert is shown and
            // nothing is collected or opened.
            if (req != null && !UserModel.IsQuestRequirementFinished(Structure.StructureId))
            {
                var quest = UserModel.GetQuest(req.QuestId);
                AlertViewModel.Parameters p = new AlertViewModel.Parameters
                {
                    Message = "Locked by quest " + quest.QuestTitle,
                    ButtonTexts = "OK",
                    UpdateUIProcess = true
                };
                this.ShowViewModel<AlertViewModel>(p, true);

                return;
            }
            // Only pending coins are tested. A structure with pending XP but no coins takes the
            // else branch and opens the event panel instead.
            if (IUserStructure.CurrentCollectCoin > 0f)
            {
                DoCollect();
                // The first collection made during StartEventTutorial finishes that tutorial and
                // asks the tutorial dialog to close its panel.
                if (UserModel.IsUserTutorialStarted(TutorialId.StartEventTutorial))
                {
                    UserModel.FinishUserTutorial(TutorialId.StartEventTutorial);
                    var m = new TutorialDialogMessage(this);
                    m.ClosePanel = true;
                    Publish(m);
                }
            }
            else
            {
                // If the factory or UI panel is already open, the tap is ignored entirely, with no
                // panel and no sound.
                if (UserModel.UserData.IsFactoryPanelOpened || UserModel.UserData.IsUIPanelOpened)
                {
                    return;
                }

                var p = new FacilityEventPanelViewModel.Parameters
                {
                    UserStructureId = UserStructure.UserStructureId,
                    UpdateUIProcess = true
                };
                this.ShowViewModel<FacilityEventPanelViewModel>(p, true);
                PlayFacilitySound();
            }


        }

        /// <summary>
        /// A static cache shared by every instance, built on the first call to PlayFacilitySound.
        /// </summary>
        private static Dictionary<string, int> cpr;

        private void PlayFacilitySound()
        {
            var current_struct = UserModel.GetStructure(this.IUserStructure.StructureId);
            string sound_str = string.Empty;
            // Trimming lets names with surrounding spaces still match. The match is otherwise
            // exact and case-sensitive under the dictionary's default comparer.
            var fn = current_struct.DisplayName.Trim();

            
            
            if (cpr == null)
            {
                cpr = new Dictionary<string, int>(){
					{"Jacuzzi",0},
					{"Tennis Court",1},
					{"Pavilion",2},
					{"Swimming Pool",3},
					{"Gym",4},
					{"Mother Tree",5},
					{"Family Day Beds",6},
					{"Surf Center",7},
					{"Hammock",8},
					{"Fire Pit",9},
					{"Dive Center",10},
					{"Parachute",11},
					{"Putting Green",12},
					{"Yoga Facility",13},
					{"Caving",14},
					{"Marine Life Pool",15},
					{"Butterfly House",16},
					{"Zipline",17},
					{"Zen Garden",18},
					{"Wedding Chapel",19},
					{"Volcano",20}

				};
            }
            int pi;
            // A display name not in the table leaves sound_str empty, so no sound is played.
            if (cpr.TryGetValue(fn, out pi))
            {
                // Maps the table's index to the name of the sound clip to play.
                switch (pi)
                {
                    case 0:
                        {
                            sound_str = "ClickJacuzzi";
                            break;
                        }
                    case 1:
                        {
                            sound_str = "ClickTennisCourt";
                            break;
                        }
                    case 2:
                        {
                            sound_str = "ClickPavilion";
                            break;
                        }
                    case 3:
                        {
                            sound_str = "ClickSwimmingPool";
                            break;
                        }
                    case 4:
                        {
                            sound_str = "ClickGym";
                            break;
                        }
                    case 5:
                        {
                            sound_str = "ClickMotherTree";
                            break;
                        }
                    case 6:
                        {
                            sound_str = "ClickFamilyDayBed";
                            break;
                        }
                    case 7:
                        {
                            sound_str = "ClickSurfCenter";
                            break;
                        }
                    case 8:
                        {
                            sound_str = "ClickHammock";
                            break;
                        }
                    case 9:
                        {
                            sound_str = "ClickFirePit";
                            break;
                        }
                    case 10:
                        {
                            sound_str = "ClickDiveCenter";
                            break;
                        }
                    case 11:
                        {
                            sound_str = "ClickParachute";
                            break;
                        }
                    case 12:
                        {
                            sound_str = "ClickPuttingGreen";
                            break;
                        }
                    case 13:
                        {
                            sound_str = "ClickZenGarden";
                            break;
                        }
                    case 14:
                        {
                            sound_str = "ClickCaving";
                            break;
                        }
                    case 15:
                        {
                            sound_str = "ClickMarineLifePool";
                            break;
                        }
                    case 16:
                        {
                            sound_str = "ClickButterFly";
                            break;
                        }
                    case 17:
                        {
                            sound_str = "ClickZipline";
                            break;
                        }
                    case 18:
                        {
                            sound_str = "ClickZenGarden";
                            break;
                        }
                    case 19:
                        {
                            sound_str = "ClickChapelKiss";
                            break;
                        }
                    case 20:
                        {
                            sound_str = "ClickVolcano";
                            break;
                        }
                }
            }

            
            if (!string.IsNullOrEmpty(sound_str))
            {
                // The sound service is resolved from the IoC container on every play.
                Cirrious.CrossCore.Mvx.Resolve<IMvxSound>().Play(sound_str);
            }
        }

        protected override void DoStructureClickWhenLocked()
        {
            // Until the tutorial has ended, taps on a locked facility are ignored.
            if (!UserModel.IsTutorialEnded())
            {
                return;
            }

            // Any open panel is told to close before the description alert is shown.
            Publish(new ClosePanelMessage(this));
            AlertViewModel.Parameters p = new AlertViewModel.Parameters
            {
                Message = Structure.StructureDescription,
                ButtonTexts = "OK",
                UpdateUIProcess = true
            };
            this.ShowViewModel<AlertViewModel>(p, true);
            PlayFacilitySound();
        }

        protected override void DoCollect()
        {
            Publish(new CameraTapMessage(this));
            // The modifier is a percentage. For example, 250 pending coins with modifier 120 gives
            // 250 × 120 / 100 = 300. The int cast truncates, so 3 coins with modifier 30 gives
            // 0.9, which becomes 0 and skips the coin effect.
            int coin = (int)(IUserStructure.CurrentCollectCoin * StructureRating.FacilityEventRewardModifier / 100f);
            int xp = (int)(IUserStructure.CurrentCollectXp * StructureRating.FacilityEventRewardModifier / 100f);

            if (coin > 0)
            {
                CollectEffect.Multiple(coin, RaiseDisplayCoinRequest);
            }
            if (xp > 0)
            {
                // The XP effect calls OnEarnXp once it has finished displaying.
                RaiseRequest(DisplayXpRequest,
                  new CollectEffect<int>()
                  {
                      Value = xp,
                      OnAfterEffect = OnEarnXp
                  });
            }
            // The collection is recorded in UserModel even when both scaled amounts truncated to
            // zero.
            UserModel.CollectUserStructure(UserStructure.UserStructureId);
        }

        protected override void DoUpgrade()
        {
            // The camera tap is published even when the guard below returns early.
            Publish(new CameraTapMessage(this));
            
            if (UserModel.UserData.IsFactoryPanelOpened || UserModel.UserData.IsUIPanelOpened)
            {
                return;
            }

            var p = new CollectUpgradePanelViewModel.Parameters
            {
                UserStructureId = UserStructure.UserStructureId,
                UpdateUIProcess = true
            };
            this.ShowViewModel<CollectUpgradePanelViewModel>(p, true);
        }

        protected override void DoStructureClickWhenEvent()
        {
            // Refreshes the event name and icon first, so the info view opened next reads current
            // values.
            FacilityActivedEventName();
            RaiseRequest(OpenInfoViewRequest);
            PlayFacilitySound();
        }

        protected override void DoStructureClickWhenSearch()
        {
            base.DoStructureClickWhenSearch();
            PlayFacilitySound();
        }

        private string FacilityActivedEventName()
        {
            // A null result means no active event, and both properties are cleared to empty
            // strings.
            var evts=UserModel.GetUserFacilityEvent(this.UserStructure.UserStructureId);
            if (evts == null)
            {
                this.FacilityEventIcon = string.Empty;
                this.FacilityEventName = string.Empty;
            }
            else
            {
                var efc = UserModel.GetFacilityEvent(evts.FacilityEventId);
                this.FacilityEventIcon = efc.IconPath;
                this.FacilityEventName = efc.EventName;
            }
            return this.FacilityEventName;
        }
    }
}
