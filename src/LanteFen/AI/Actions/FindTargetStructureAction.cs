/*
 * Chooses the structure a character should head for, based on the kind entered in StructureName
 * and the desires stored on the character. Execute copies all harness instances, keeps those that
 * match the kind and pass its checks, and then picks one at random, preferring harnesses that
 * still have a free spot. The pick is written as both target (its GameObject) and target_harness,
 * which FindEntranceAction, FindSpotAction and EnterStructureAction read.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Linq;

using Cirrious.CrossCore;

using RAIN.Action;
using RAIN.Core;
using RAIN.Representation;

using LanteFen.ViewModels;
using LanteFen.Models;
using LanteFen.Models.DB;

namespace LanteFen.AI.Actions
{
    [RAINAction("FindTargetStructureAction")]
    public class FindTargetStructureAction : RAINAction
    {
        /// <summary>
        /// Each action instance has its own System.Random, used only to shuffle candidates.
        /// </summary>
        private System.Random random;
        private Transform _cachedTransform;
        private UserModel _userModel;
        private CharacterView _view;
        private UserCharacterViewModel _viewModel;

        /// <summary>
        /// tempList holds a per-tick copy of Harness.InstanceList. harnessList is reused and
        /// cleared on every tick.
        /// </summary>
        private Harness[] tempList;
        private List<Harness> harnessList = new List<Harness>();

        /// <summary>
        /// StructureName is compared by its entered text: house, facility, factory, market or
        /// decoration. Any other text matches no harness, so the action fails.
        /// </summary>
        public Expression StructureName;

        public FindTargetStructureAction ()
        {
            random = new System.Random();
        }

        public override void Start(RAIN.Core.AI ai)
        {
            if(_cachedTransform == null)
            {
                _cachedTransform = ai.Body.transform;
                _userModel = Mvx.Resolve<UserModel>();

                if(_cachedTransform.parent != null)
                {
                    _view = _cachedTransform.parent.GetComponent<CharacterView>();
                    _viewModel = (_view != null) ? _view.ViewModel : null;
                }
            }

            base.Start(ai);
        }

        public override ActionResult Execute(RAIN.Core.AI ai)
        {
            // ToArray copies the list, so the loop works on a fixed snapshot.
            tempList = Harness.InstanceList.ToArray();
            harnessList.Clear();

            // Guest has no available structure
            if(StructureName.ExpressionAsEntered == "house" && !_viewModel.UserModel.HasAvailableUserStructure(_viewModel.UserCharacter.DesireHouseStructureId))
            {
                // When no user structure of the desired house is available, the desire is
                // force-updated and the action fails without scanning any harness.
                _viewModel.UserModel.ForceUpdateGuestStructureDesire(_viewModel.UserCharacter.UserCharacterId, _viewModel.UserCharacter.DesireHouseStructureId);
                return ActionResult.FAILURE;
            }

            // The facility kind gets the same early exit for the desired facility structure.
            if(StructureName.ExpressionAsEntered == "facility" && !_viewModel.UserModel.HasAvailableUserStructure(_viewModel.UserCharacter.DesireFacilityStructureId))
            {
                _viewModel.UserModel.ForceUpdateGuestStructureDesire(_viewModel.UserCharacter.UserCharacterId, _viewModel.UserCharacter.DesireFacilityStructureId);
                return ActionResult.FAILURE;
            }

            for(int i = 0; i < tempList.Length; i++)
            {
                Harness harness = tempList[i];
                if(harness != null && harness.gameObject.activeSelf)
                {
                    if(StructureName.ExpressionAsEntered == "house" && harness.StructureId == _viewModel.UserCharacter.DesireHouseStructureId)
                    {
                        harnessList.Add(harness);
                    }
                    else if(StructureName.ExpressionAsEntered == "facility" && harness.StructureId == _viewModel.UserCharacter.DesireFacilityStructureId)
                    {
                        // A facility also needs a user structure whose ProcessType is event.
                        UserStructure userStructure = _viewModel.UserModel.GetUserStructure(harness.UserStructureId);
                        if(userStructure != null && userStructure.ProcessType == "event")
                        {
                            harnessList.Add(harness);
                        }
                    }
                    else if(StructureName.ExpressionAsEntered == "factory" && harness.StructureId == _viewModel.UserCharacter.DesireFactoryStructureId)
                    {
                        // Both kinds of guest need the desired item order to exist. Unique-trigger
                        // guests also need the user level to reach the item's unlock level, so at
                        // level 5 an item unlocking at 6 is skipped.
                        if(_viewModel.UserCharacter.IsUniqueGuestTrigger)
                        {
                            UserItemOrder itemOrder = _userModel.GetUserItemOrder(_viewModel.UserCharacter.DesireItemOrderId);
                            if(itemOrder != null)
                            {
                                Item item = _userModel.GetItem(itemOrder.ItemId);
                                if(_userModel.UserData.UserLevel >= item.UnlockLevel)
                                {
                                    harnessList.Add(harness);
                                }
                            }
                        }
                        else
                        {
                            UserItemOrder itemOrder = _userModel.GetUserItemOrder(_viewModel.UserCharacter.DesireItemOrderId);

                            if(itemOrder != null)
                            {
                                harnessList.Add(harness);
                            }
                        }
                    }
                    else if(StructureName.ExpressionAsEntered == "market" && !_viewModel.UserCharacter.MarketVisited && _userModel.MarketHasItem())
                    {
                        // Market harnesses are considered only while the guest has not visited the
                        // market and the market has an item. Each harness's structure must then be
                        // of type market.
                        Structure structure = _userModel.GetStructure(harness.StructureId);
                        if(structure.StructureType == "market")
                        {
                            harnessList.Add(harness);
                        }
                    }
                    else if(StructureName.ExpressionAsEntered == "decoration" && harness.StructureId > 0 && harness.UserStructureId > 0)
                    {
                        // Decorations also need positive structure and user-structure ids and an
                        // entrance.
                        Structure structure = _userModel.GetStructure(harness.StructureId);
                        if(structure.StructureType == "decoration")
                        {
                            Harness towardHarness = harness;
                            if(towardHarness != null && towardHarness.gameObject.activeSelf && towardHarness.HasEntrance())
                            {
                                harnessList.Add(towardHarness);
                            }
                        }
                    }
                }
            }

            // Clearing tempList drops the snapshot between ticks.
            tempList = null;

            if(harnessList.Count > 0)
            {
                // Ordering by random keys shuffles the candidates. FirstOrDefault gives null when
                // none has a free spot, and then any candidate is drawn the same way. With three
                // candidates and only one free, that one is always chosen.
                Harness target = harnessList.Where(x => x.HasFreeSpot()).OrderBy(x => random.Next()).FirstOrDefault();
                if(target == null)
                {
                    target = harnessList.OrderBy(x => random.Next()).First();
                }
                ai.WorkingMemory.SetItem<GameObject>("target", target.gameObject);
                ai.WorkingMemory.SetItem<Harness>("target_harness", target);

                return ActionResult.SUCCESS;
            }

            // When there is no candidate, target and target_harness are left untouched.
            return ActionResult.FAILURE;
        }
    }
}
