/*
 * Drives one task icon inside a quest panel: it turns a set of requirement ids into on-screen
 * text, progress numbers, button visibility and Go/Give actions. Init checks the ids in Parameters
 * in a fixed order, builds the matching nested task-state object, subscribes to the UserModel
 * update events that task needs, and then calls the state's own Init. Each state fills this view
 * model's bound properties from UserModel records, and later reads them back in Go or Give to
 * publish camera-focus messages or open build, buy, currency or storage panels. The event handlers
 * re-read UserModel and refresh quantities and the done flag. The gem "buy all" flow is split in
 * two: a Show method stores the shortfall and cost in fields and subscribes to button clicks, and
 * ConfirmGemBuyItem later reads those fields to perform the purchase.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Cirrious.MvvmCross.Binding.Bindings;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Services;
using LanteFen.Messages;
using UnityEngine;
using EvdaFen.SelbeTia;

namespace LanteFen.ViewModels
{
    /// <summary>
    /// Exactly one nested task-state object backs each instance, and it is chosen in Init.
    /// Properties that raise PropertyChanged are the ones meant for binding; the plain
    /// auto-properties only carry lookup results from a state's Init to its later Go or Give calls.
    /// </summary>
    public class QuestTaskIconElementViewModel : BaseViewModel 
	{
		#region class Parameters

		/// <summary>
		/// A flat input bag in which zero means "not set". Init tests the static requirement ids
		/// one after another and takes the first one that is above zero. Only when none of them is
		/// positive does it fall back to DynamicQuestType.
		/// </summary>
		public class Parameters
		{
			public Parameters()
			{
			}

			public int QuestStructureRequirementId { get; set; }

			public int QuestItemRequirementId { get; set; }

			public int QuestRemoveRequirementId { get; set; }

			public int QuestReadRequirementId { get; set; }

			public int QuestCurrencyRequirementId { get; set; }

			public int QuestEventRequirementId { get; set; }

			public int QuestMoveRequirementId { get; set; }

			public int QuestStorageRequirementId { get; set; }

			public int QuestTileGroupRequirementId { get; set; }

			public int QuestImoRequirementId { get; set; }

			/// <summary>
			/// The fields from UserDynamicQuestId through RequireQuantity are read only by the
			/// dynamic-quest states. For those tasks the progress numbers are passed in here
			/// instead of being looked up from requirement records.
			/// </summary>
			public int UserDynamicQuestId { get; set; }

			public string DynamicQuestType { get; set; }

			public int DynamicQuestItemId { get; set; }

			public int CurrentQuantity { get; set; }

			public int RequireQuantity { get; set; }

			/// <summary>
			/// Selects the SelbeTia task state when it is positive and every earlier static
			/// requirement id is zero.
			/// </summary>
			public int InitialSelbeTiaQuestId { get; set; }

			public bool IsQuestProgressed { get; set; }

			/// <summary>
			/// Copied into BackgroundSpriteName on every Init, so a null here replaces the "border"
			/// default.
			/// </summary>
			public string BackgroundSpriteName { get; set; }
		}

		#endregion
		
		#region task states

		/// <summary>
		/// Abstract base shared by all task kinds. A subclass receives the owning view model and
		/// the UserModel, and writes its results straight into the view model's properties, so the
		/// view model acts as the shared state between Init, Go and Give.
		/// </summary>
		public abstract class ITaskElementState
		{
			protected ITaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
			{
				ViewModel = viewModel;
				UserModel = userModel;
			}

			protected QuestTaskIconElementViewModel ViewModel { get; set; }

			protected UserModel UserModel { get; set; }

			/// <summary>
			/// Receives the same Parameters object that was passed to the view model's Init. It
			/// looks up the records it needs and sets the title, quantities, TaskDone and button
			/// flags.
			/// </summary>
			public abstract void Init(Parameters parameters);

			/// <summary>
			/// Go is meant to steer the player toward completing the task; Give hands over items or
			/// currency. Many states leave one of the two empty.
			/// </summary>
			public abstract void Go();

			public abstract void Give();
		}

		public class BuildStructureTaskElementState : ITaskElementState
		{
			public BuildStructureTaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
				: base(viewModel, userModel)
			{}

			#region implemented abstract members of ITaskElementState

			/// <summary>
			/// Handles structure requirements at rating 1. It stores the requirement, the structure
			/// and two rating records (the target rating and rating 1), and then derives the title
			/// and progress from them.
			/// </summary>
			public override void Init(Parameters parameters)
			{
				ViewModel.QuestStructureRequirement = UserModel.GetQuestStructureRequirement(parameters.QuestStructureRequirementId);
				ViewModel.Structure = UserModel.GetStructure(ViewModel.QuestStructureRequirement.StructureId);
				ViewModel.StructureRating = UserModel.GetStructureRating(ViewModel.QuestStructureRequirement.StructureId, ViewModel.QuestStructureRequirement.Rating);
				ViewModel.FirstStructureRating = UserModel.GetStructureRating(ViewModel.QuestStructureRequirement.StructureId, 1);
                // Houses get a definite-article title ("Build the X House"); every other structure
                // type reads "Build a X".
                if(ViewModel.Structure.StructureType == "house")
                {
                    ViewModel.TitleLabelText = "Build the " + ViewModel.Structure.DisplayName + " House";
                }
                else
                {
				    ViewModel.TitleLabelText = "Build a " + ViewModel.Structure.DisplayName;
                }
				// Progress counts the user's structures of this id at the required rating.
				// Example: Quantity 2 with one such structure gives 1/2 and TaskDone false; a
				// second one makes it true.
				ViewModel.CurrentQuantity = UserModel.GetRequireUserStructureCount(ViewModel.QuestStructureRequirement.StructureId, ViewModel.QuestStructureRequirement.Rating);
				ViewModel.RequireQuantity = ViewModel.QuestStructureRequirement.Quantity;
				ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
			}

			/// <summary>
			/// If a copy of the structure is already under construction, the camera moves to it
			/// with a hint button. Otherwise the build panel opens with this structure hinted.
			/// </summary>
			public override void Go()
			{
				var userStructure = UserModel.GetBuildingUserStructure(ViewModel.Structure.StructureId);
				if (userStructure != null)
				{
					ViewModel.Publish(new FocusStructureMessage(this)
						{
							UserStructureId = userStructure.UserStructureId,
							FocusCamera = true,
							ShowHintButton = true
						});
				}
				else
				{
					var structureType = ViewModel.Structure.StructureType;
                    // Casino, market and order board structures are listed in the build panel
                    // under the "facility" type, so the panel is opened on that type instead of
                    // their own.
                    if(structureType == "casino" || structureType == "market" || structureType == "order_board")
                    {
                        structureType = "facility";
                    }

					ViewModel.ShowBuildStructurePanelViewModel(structureType, ViewModel.Structure.StructureId);
				}
			}

			public override void Give()
			{
			}

			#endregion
		}

		public class UpgradeStructureTaskElementState : ITaskElementState
		{
			public UpgradeStructureTaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
				: base(viewModel, userModel)
			{}

			#region implemented abstract members of ITaskElementState

			/// <summary>
			/// Handles structure requirements whose rating is not 1. It loads the same records as
			/// the build state, but factories are worded as being opened rather than upgraded.
			/// </summary>
			public override void Init(Parameters parameters)
			{
				ViewModel.QuestStructureRequirement = UserModel.GetQuestStructureRequirement(parameters.QuestStructureRequirementId);
				ViewModel.Structure = UserModel.GetStructure(ViewModel.QuestStructureRequirement.StructureId);
				ViewModel.StructureRating = UserModel.GetStructureRating(ViewModel.QuestStructureRequirement.StructureId, ViewModel.QuestStructureRequirement.Rating);
				ViewModel.FirstStructureRating = UserModel.GetStructureRating(ViewModel.QuestStructureRequirement.StructureId, 1);
                if(ViewModel.Structure.StructureType == "factory")
                {
                    ViewModel.TitleLabelText = "Open the " + ViewModel.Structure.DisplayName;
                }
                else
                {
				    ViewModel.TitleLabelText = "Upgrade " + ViewModel.Structure.DisplayName + " to ";
				    // Appends one "[rating]" token for each rating step. Rating 3 gives "Upgrade X
				    // to [rating][rating][rating]", which the view presumably renders as icons.
				    for (var i = 0; i < ViewModel.QuestStructureRequirement.Rating; i ++)
				    {
					    ViewModel.TitleLabelText += "[rating]";
				    }
                }
				ViewModel.CurrentQuantity = UserModel.GetRequireUserStructureCount(ViewModel.QuestStructureRequirement.StructureId, ViewModel.QuestStructureRequirement.Rating);
				ViewModel.RequireQuantity = ViewModel.QuestStructureRequirement.Quantity;
				ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
			}

			public override void Go()
			{
				// Looks for a copy of the structure that sits one step below the target rating and
				// can therefore be upgraded to it. A target of 3 searches at rating 2.
				var userStructure = UserModel.GetUpgradingUserStructure(ViewModel.Structure.StructureId, ViewModel.QuestStructureRequirement.Rating - 1);
				if (userStructure != null)
				{
					ViewModel.Publish(new FocusStructureMessage(this)
						{
							UserStructureId = userStructure.UserStructureId,
							FocusCamera = true,
							ShowHintButton = true
						});
				}
				
				else
				{
                    // When no upgradable copy exists, a factory points the camera at its locked
                    // placeholder and flags it IsLocked. If there is no locked placeholder,
                    // nothing happens. Any other structure type opens the build panel instead.
                    if(ViewModel.Structure.StructureType == "factory")
                    {
                        var lockedUserStructure = UserModel.GetLockedUserStructure(ViewModel.Structure.StructureId, 1);
                        if(lockedUserStructure != null)
                        {
                            ViewModel.Publish(new FocusStructureMessage(this)
                            {
                                UserStructureId = lockedUserStructure.LockedUserStructureId,
                                FocusCamera = true,
                                IsLocked = true
                            });
                        }
                    }
                    else
                    {
    					ViewModel.ShowBuildStructurePanelViewModel(ViewModel.Structure.StructureType, ViewModel.Structure.StructureId);
                    }
				}
			}

			public override void Give()
			{
			}

			#endregion
		}

		public class ConsumeItemTaskElementState : ITaskElementState
		{
			public ConsumeItemTaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
				: base(viewModel, userModel)
			{}

			#region implemented abstract members of ITaskElementState

			/// <summary>
			/// Handles items that must be handed over, which is why it loads two progress sources.
			/// UserItem holds what is in the inventory, and UserQuestItemRequirement holds how many
			/// have already been delivered to the quest.
			/// </summary>
			public override void Init(Parameters parameters)
			{
				ViewModel.QuestItemRequirement = UserModel.GetQuestItemRequirement(parameters.QuestItemRequirementId);
				ViewModel.UserQuestItemRequirement = UserModel.GetUserQuestItemRequirementByQuestItemRequirementId(parameters.QuestItemRequirementId);

				ViewModel.Item = UserModel.GetItem(ViewModel.QuestItemRequirement.ItemId);
				// When the user has none of the item, a zero-quantity placeholder stands in. This
				// lets every later Quantity read work, and OnUserItemQuantityChanged can match on
				// its ItemId.
				ViewModel.UserItem = UserModel.GetUserItem(ViewModel.QuestItemRequirement.ItemId) ?? new UserItem { ItemId = ViewModel.QuestItemRequirement.ItemId, Quantity = 0 };
                // Only raw and crafted items resolve a producing structure, along with
                // ShowItemActionButton and NeedBuild. For any other item type these properties
                // keep their previous values.
                if(ViewModel.Item.ItemType == "raw")
                {
				    var structureId = UserModel.GetStructureIdForResourceItem(ViewModel.Item.ItemId);
				    ViewModel.ShowItemActionButton = ViewModel.UserItem.Quantity < ViewModel.QuestItemRequirement.Quantity;
				    ViewModel.Structure = UserModel.GetStructure(structureId);
                    ViewModel.NeedBuild = UserModel.GetUserStructure(ViewModel.Structure.StructureId, 1) == null;
                }
                else if(ViewModel.Item.ItemType == "crafted")
                {
				    var structureId = UserModel.GetStructureIdForCraftedItem(ViewModel.Item.ItemId);
				    ViewModel.ShowItemActionButton = ViewModel.UserItem.Quantity < ViewModel.QuestItemRequirement.Quantity;
				    ViewModel.Structure = UserModel.GetStructure(structureId);
                    // A crafted item's structure also counts as present when a locked placeholder
                    // exists, so NeedBuild becomes true only when neither a built copy nor a
                    // locked one is found.
                    ViewModel.NeedBuild = UserModel.GetUserStructure(ViewModel.Structure.StructureId, 1) == null && UserModel.GetLockedUserStructure(ViewModel.Structure.StructureId, 1) == null;
                }

				// A required quantity of 0 or 1 shows the singular ItemName; anything above that
				// shows PluralName.
				ViewModel.TitleLabelText = string.Format("{0}", ViewModel.QuestItemRequirement.Quantity <= 1 ? ViewModel.Item.ItemName : ViewModel.Item.PluralName);
				
				ViewModel.CurrentQuantity = ViewModel.UserItem.Quantity;
				ViewModel.RequireQuantity = ViewModel.QuestItemRequirement.Quantity;
				// The background marks "enough in inventory", while TaskDone tracks delivery.
				// Example: inventory 5, required 3, delivered 0 shows the background, but the task
				// stays open until Give is used.
				if (ViewModel.CurrentQuantity >= ViewModel.RequireQuantity)
				{
					ViewModel.BackgroundVisible = true;
				}
				ViewModel.TaskDone = ViewModel.UserQuestItemRequirement.Quantity >= ViewModel.RequireQuantity;
				// Item delivery is done through the Give button, so Go is hidden for this task
				// kind.
				ViewModel.HideGoButton = true;
				ViewModel.HideGiveButton = false;
			}

			/// <summary>
			/// Acts only while the inventory is short. It tries the built producing structure
			/// first, then its locked placeholder, and finally the build panel.
			/// </summary>
			public override void Go()
			{
				if (ViewModel.CurrentQuantity < ViewModel.RequireQuantity)
				{
					var userStructure = UserModel.GetUserStructure(ViewModel.Structure.StructureId, 1);
					if (userStructure != null)
					{
						ViewModel.Publish(new FocusStructureMessage(this)
								{
									UserStructureId = userStructure.UserStructureId,
									ShowHintButton = true,
									FocusCamera = true
								});
					}
					else
					{
                        var lockedUserStructure = UserModel.GetLockedUserStructure(ViewModel.Structure.StructureId, 1);
                        if(lockedUserStructure != null)
                        {
                            ViewModel.Publish(new FocusStructureMessage(this)
                                {
                                    UserStructureId = lockedUserStructure.LockedUserStructureId,
                                    FocusCamera = true,
                                    IsLocked = true,
                                });
                        }
                        else
                        {
						    ViewModel.ShowBuildStructurePanelViewModel(ViewModel.Structure.StructureType, ViewModel.Structure.StructureId);
                        }
					}
				}
			}

			/// <summary>
			/// Reads the inventory again instead of trusting CurrentQuantity. When the user is
			/// short, non-recyclable items open the single-item shop and other items open the gem
			/// buy-all alert. Otherwise the delivery is recorded, and the resulting
			/// UserQuestItemRequirementUpdated event updates TaskDone.
			/// </summary>
			public override void Give()
			{
				var userItem = UserModel.GetUserItem(ViewModel.Item.ItemId);
				if (userItem == null || userItem.Quantity < ViewModel.RequireQuantity)
				{
                    if(ViewModel.Item.ItemType == "nonrecycle")
                    {
					    ViewModel.ShowBuyItemPanelViewModel(ViewModel.Item.ItemId);
                    }
                    else
					{
					ViewModel.ShowBuyAllItemPanelViewModel(ViewModel.Item.ItemId);
					}
				}
				else
				{
					ViewModel.UserModel.UpdateUserQuestItemRequirement(ViewModel.QuestItemRequirement.QuestItemRequirementId);
				}
			}
			#endregion
		}

        public class HaveRawItemTaskElementState : ITaskElementState
        {
            public HaveRawItemTaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
                : base(viewModel, userModel)
            {}

            #region implemented abstract members of ITaskElementState

            /// <summary>
            /// Handles a raw item the user only needs to own, not hand over. Progress and TaskDone
            /// both come from the inventory count, and Structure is the resource structure that
            /// yields the item.
            /// </summary>
            public override void Init(Parameters parameters)
            {
                ViewModel.QuestItemRequirement = UserModel.GetQuestItemRequirement(parameters.QuestItemRequirementId);
                
                ViewModel.Item = UserModel.GetItem(ViewModel.QuestItemRequirement.ItemId);
                ViewModel.UserItem = UserModel.GetUserItem(ViewModel.QuestItemRequirement.ItemId) ?? new UserItem { ItemId = ViewModel.QuestItemRequirement.ItemId, Quantity = 0 };
                var structureId = UserModel.GetStructureIdForResourceItem(ViewModel.Item.ItemId);
                ViewModel.Structure = UserModel.GetStructure(structureId);

                // Produces text such as "Search any <structure> for <plural item name>". The
                // singular is used when the required quantity is 1 or less.
                ViewModel.TitleLabelText = string.Format("Search any {0} for {1}", ViewModel.Structure.DisplayName, (ViewModel.QuestItemRequirement.Quantity <= 1 ? ViewModel.Item.ItemName : ViewModel.Item.PluralName));
                
                ViewModel.CurrentQuantity = ViewModel.UserItem.Quantity;
                ViewModel.RequireQuantity = ViewModel.QuestItemRequirement.Quantity;
                if (ViewModel.CurrentQuantity >= ViewModel.RequireQuantity)
                {
                    ViewModel.BackgroundVisible = true;
                }
                ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
            }

            /// <summary>
            /// While the item is short, the camera focuses on a built copy of the resource
            /// structure. If there is none, the build panel opens for it.
            /// </summary>
            public override void Go()
            {
                if (ViewModel.CurrentQuantity < ViewModel.RequireQuantity)
                {
                    var userStructure = UserModel.GetUserStructure(ViewModel.Structure.StructureId, 1);
                    if (userStructure != null)
                    {
                        ViewModel.Publish(new FocusStructureMessage(this)
                            {
                                UserStructureId = userStructure.UserStructureId,
                                ShowHintButton = true,
                                FocusCamera = true
                            });
                    }
                    else
                    {
                        ViewModel.ShowBuildStructurePanelViewModel(ViewModel.Structure.StructureType, ViewModel.Structure.StructureId);
                    }
                }
            }

            public override void Give()
            {
            }
            #endregion
        }

        public class HaveCraftItemTaskElementState : ITaskElementState
        {
            public HaveCraftItemTaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
                : base(viewModel, userModel)
            {}

            #region implemented abstract members of ITaskElementState

            /// <summary>
            /// Handles a crafted item the user only needs to own. It mirrors the raw-item state,
            /// but Structure is the crafting structure.
            /// </summary>
            public override void Init(Parameters parameters)
            {
                ViewModel.QuestItemRequirement = UserModel.GetQuestItemRequirement(parameters.QuestItemRequirementId);
                
                ViewModel.Item = UserModel.GetItem(ViewModel.QuestItemRequirement.ItemId);
                ViewModel.UserItem = UserModel.GetUserItem(ViewModel.QuestItemRequirement.ItemId) ?? new UserItem { ItemId = ViewModel.QuestItemRequirement.ItemId, Quantity = 0 };
                var structureId = UserModel.GetStructureIdForCraftedItem(ViewModel.Item.ItemId);
                ViewModel.Structure = UserModel.GetStructure(structureId);

                // The placeholders are swapped on purpose so the item comes first: "Craft <items>
                // from the <structure>".
                ViewModel.TitleLabelText = string.Format("Craft {1} from the {0}", ViewModel.Structure.DisplayName, (ViewModel.QuestItemRequirement.Quantity <= 1 ? ViewModel.Item.ItemName : ViewModel.Item.PluralName));

                ViewModel.CurrentQuantity = ViewModel.UserItem.Quantity;
                ViewModel.RequireQuantity = ViewModel.QuestItemRequirement.Quantity;
                if (ViewModel.CurrentQuantity >= ViewModel.RequireQuantity)
                {
                    ViewModel.BackgroundVisible = true;
                }
                ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
            }

            public override void Go()
            {
                if (ViewModel.CurrentQuantity < ViewModel.RequireQuantity)
                {
                    var userStructure = UserModel.GetUserStructure(ViewModel.Structure.StructureId, 1);
                    if (userStructure != null)
                    {
                        // The first lookup only confirms that a built copy exists. The copy
                        // actually focused is fetched again with the extra "none" argument, and
                        // the message also carries ItemId so the focused structure knows which
                        // item is wanted.
                        userStructure = UserModel.GetUserStructure(ViewModel.Structure.StructureId, 1, "none");
                        ViewModel.Publish(new FocusStructureMessage(this)
                            {
                                UserStructureId = userStructure.UserStructureId,
                                ShowHintButton = true,
                                FocusCamera = true,
                                ItemId = ViewModel.Item.ItemId
                            });
                    }
                    else
                    {
                        // With no built crafting structure, the chain goes on to a locked
                        // placeholder and then to the build panel, the same way the consume state
                        // does.
                        var lockedUserStructure = UserModel.GetLockedUserStructure(ViewModel.Structure.StructureId, 1);
                        if(lockedUserStructure != null)
                        {
                            ViewModel.Publish(new FocusStructureMessage(this)
                                {
                                    UserStructureId = lockedUserStructure.LockedUserStructureId,
                                    FocusCamera = true,
                                    IsLocked = true,
                                });
                        }
                        else
                        {
                            var structureType = ViewModel.Structure.StructureType;
                            ViewModel.ShowBuildStructurePanelViewModel(structureType, ViewModel.Structure.StructureId);
                        }
                    }
                }
            }

            public override void Give()
            {
            }
            #endregion
        }

        /// <summary>
        /// Handles items that no raw or crafted structure produces. The title explains where the
        /// item comes from instead of where to make it.
        /// </summary>
        public class HaveExpansionOrQuestItemTaskElementState : ITaskElementState
        {
            public HaveExpansionOrQuestItemTaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
                : base(viewModel, userModel)
            {}

            #region implemented abstract members of ITaskElementState

            public override void Init(Parameters parameters)
            {
                ViewModel.QuestItemRequirement = UserModel.GetQuestItemRequirement(parameters.QuestItemRequirementId);
                
                ViewModel.Item = UserModel.GetItem(ViewModel.QuestItemRequirement.ItemId);
                ViewModel.UserItem = UserModel.GetUserItem(ViewModel.QuestItemRequirement.ItemId) ?? new UserItem { ItemId = ViewModel.QuestItemRequirement.ItemId, Quantity = 0 };
                // The first matching category decides the title. An item that is neither rare,
                // expansion nor non-recyclable gets no title from this method.
                if (ViewModel.UserModel.IsResourceRareItem(ViewModel.Item.ItemId) || ViewModel.UserModel.IsObstacleExpansionItem(ViewModel.Item.ItemId))
                {
                    ViewModel.TitleLabelText = string.Format("{0} - drops during searching & clearing", ViewModel.Item.ItemName);
                }
                else if (ViewModel.UserModel.IsGuestExpansionItem(ViewModel.Item.ItemId))
                {
                    ViewModel.TitleLabelText = string.Format("{0} - drops during guest serving", ViewModel.Item.ItemName);
                }
				else if (ViewModel.Item.ItemType == "nonrecycle")
				{
					// Finds the quest that rewards this item and names it in the title, so the
					// player knows which quest unlocks it.
					var itemReward = UserModel.GetQuestItemRewardByItemId(ViewModel.Item.ItemId);
					var quest = UserModel.GetQuest(itemReward.QuestId);
					ViewModel.TitleLabelText = string.Format("{0} (unlocked in {1})", ViewModel.Item.ItemName, quest.QuestTitle);
				}

                ViewModel.CurrentQuantity = ViewModel.UserItem.Quantity;
                ViewModel.RequireQuantity = ViewModel.QuestItemRequirement.Quantity;
                if (ViewModel.CurrentQuantity >= ViewModel.RequireQuantity)
                {
                    ViewModel.BackgroundVisible = true;
                }
                ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
            }

            /// <summary>
            /// Non-recyclable items always open the single-item shop. Other items open the gem
            /// buy-all alert, but only while the inventory is below the requirement.
            /// </summary>
            public override void Go()
            {
				if (ViewModel.Item.ItemType == "nonrecycle")
				{
					ViewModel.ShowBuyItemPanelViewModel(ViewModel.Item.ItemId);
				}
				else
				{
					var userItem = UserModel.GetUserItem(ViewModel.Item.ItemId);
					if (userItem == null || userItem.Quantity < ViewModel.RequireQuantity)
					{
						ViewModel.ShowBuyAllItemPanelViewModel(ViewModel.Item.ItemId);
					}
				}
            }

            public override void Give()
            {
            }

            #endregion
        }

        public class RemoveStructureTaskElementState : ITaskElementState
        {
            public RemoveStructureTaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
                : base(viewModel, userModel)
            {}

            #region implemented abstract members of ITaskElementState

            /// <summary>
            /// Handles structure removal. Progress comes from the user's removal record, not from
            /// counting map objects.
            /// </summary>
            public override void Init(Parameters parameters)
            {
                ViewModel.QuestRemoveRequirement = UserModel.GetQuestRemoveRequirement(parameters.QuestRemoveRequirementId);
                ViewModel.UserQuestRemoveRequirement = UserModel.GetUserQuestRemoveRequirementByQuestRemoveRequirementId(parameters.QuestRemoveRequirementId);

                ViewModel.Structure = UserModel.GetStructure(ViewModel.QuestRemoveRequirement.StructureId);
                ViewModel.RemoveStructureRating = UserModel.GetStructureRating(ViewModel.QuestRemoveRequirement.StructureId, ViewModel.QuestRemoveRequirement.Rating);

                ViewModel.TitleLabelText = "Remove " + ViewModel.Structure.DisplayName;

                // Example: a requirement to remove 3 with 1 recorded shows 1/3 and TaskDone false.
                ViewModel.CurrentQuantity = ViewModel.UserQuestRemoveRequirement.Quantity;
                ViewModel.RequireQuantity = ViewModel.QuestRemoveRequirement.Quantity;
                ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
            }

            public override void Go()
            {
                // Compares the requirement records directly. If no unlocked obstacle of this
                // structure is found, Go does nothing.
                if (ViewModel.UserQuestRemoveRequirement.Quantity < ViewModel.QuestRemoveRequirement.Quantity)
                {
                    var unlockedObstacle = UserModel.GetUnlockedObstacle(ViewModel.Structure.StructureId);
                    if(unlockedObstacle != null)
                    {
                        ViewModel.Publish(new FocusStructureMessage(this)
                            {
                                UserStructureId = unlockedObstacle.UserStructureId,
                                ShowHintButton = true,
                                FocusCamera = true
                            });
                    }
                }
            }

            public override void Give()
            {
            }

            #endregion
        }

        public class EventTaskElementState : ITaskElementState
        {
            public EventTaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
                : base(viewModel, userModel)
            {}

            #region implemented abstract members of ITaskElementState

            /// <summary>
            /// A StructureId above zero takes precedence over FacilityEventId, so only one of
            /// EventStructureRating or FacilityEvent is set. Go relies on that choice. If neither
            /// id is positive, the title stays unset.
            /// </summary>
            public override void Init(Parameters parameters)
            {
                ViewModel.QuestEventRequirement = UserModel.GetQuestEventRequirement(parameters.QuestEventRequirementId);
                ViewModel.UserQuestEventRequirement = UserModel.GetUserQuestEventRequirementByQuestEventRequirementId(parameters.QuestEventRequirementId);

                if(ViewModel.QuestEventRequirement.StructureId > 0)
                {
                    ViewModel.EventStructureRating = UserModel.GetStructureRating(ViewModel.QuestEventRequirement.StructureId, 1);
                    var structure = UserModel.GetStructure(ViewModel.QuestEventRequirement.StructureId);
                    ViewModel.TitleLabelText = "Do activities in the " + structure.DisplayName;
                }
                else if(ViewModel.QuestEventRequirement.FacilityEventId > 0)
                {
                    ViewModel.FacilityEvent = UserModel.GetFacilityEvent(ViewModel.QuestEventRequirement.FacilityEventId);
                    ViewModel.TitleLabelText = ViewModel.FacilityEvent.EventName;
                }
                
                // Progress counts events, so both sides use Count rather than Quantity.
                ViewModel.CurrentQuantity = ViewModel.UserQuestEventRequirement.Count;
                ViewModel.RequireQuantity = ViewModel.QuestEventRequirement.Count;
                ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
                ViewModel.HideGoButton = false;
                ViewModel.HideGiveButton = true;
            }

            /// <summary>
            /// Resolves the structure from whichever of the two records Init filled in. If the user
            /// has a built copy the camera focuses on it; otherwise the build panel opens on the
            /// "facility" type.
            /// </summary>
            public override void Go()
            {
                Structure structure = null;
                UserStructure userStructure = null;

                if(ViewModel.EventStructureRating != null)
                {
                    structure = UserModel.GetStructure(ViewModel.EventStructureRating.StructureId);
                    userStructure = UserModel.GetUserStructure(ViewModel.EventStructureRating.StructureId, 1);
                }
                else if(ViewModel.FacilityEvent != null)
                {
                    structure = UserModel.GetStructure(ViewModel.FacilityEvent.StructureId);
                    userStructure = UserModel.GetUserStructure(ViewModel.FacilityEvent.StructureId, 1);
                }

                if(userStructure != null)
                {
                    ViewModel.Publish(new FocusStructureMessage(this)
                        {
                            UserStructureId = userStructure.UserStructureId,
                            ShowHintButton = true,
                            FocusCamera = true
                        });
                }
                else
                {
                    ViewModel.ShowBuildStructurePanelViewModel("facility", structure.StructureId);
                }
            }

            public override void Give()
            {
            }

            #endregion
        }

        public class ReadTaskElementState : ITaskElementState
        {
            public ReadTaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
                : base(viewModel, userModel)
            {}

            #region implemented abstract members of ITaskElementState

            /// <summary>
            /// Handles a read task. TaskDone mirrors the user record's Complete flag instead of a
            /// quantity comparison, and ShowQuestReadGo follows CanFinishUserQuest for the quest,
            /// called with its second argument set to true.
            /// </summary>
            public override void Init(Parameters parameters)
            {
                ViewModel.QuestReadRequirement = UserModel.GetQuestReadRequirement(parameters.QuestReadRequirementId);
                ViewModel.UserQuestReadRequirement = UserModel.GetUserQuestReadRequirementByQuestReadRequirementId(parameters.QuestReadRequirementId);

                ViewModel.TitleLabelText = ViewModel.QuestReadRequirement.TaskText;

                ViewModel.TaskDone = ViewModel.UserQuestReadRequirement.Complete;

                ViewModel.ShowQuestReadGo = ViewModel.UserModel.CanFinishUserQuest(ViewModel.QuestReadRequirement.QuestId, true);
                ViewModel.HideGoButton = false;
                ViewModel.HideGiveButton = true;
            }

            /// <summary>
            /// Asks UserModel to finish the quest through this read requirement only when
            /// CanFinishUserQuest allows it. The change comes back through
            /// OnUserQuestReadRequirementCompleted.
            /// </summary>
            public override void Go()
            {
                if(ViewModel.UserModel.CanFinishUserQuest(ViewModel.QuestReadRequirement.QuestId, true))
                {
                    ViewModel.UserModel.CheckUserQuestFinishedByQuestReadRequirement(ViewModel.QuestReadRequirement.QuestReadRequirementId);
                }
            }

            public override void Give()
            {
            }

            #endregion
        }

        public class CurrencyTaskElementState : ITaskElementState
        {
            public CurrencyTaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
                : base(viewModel, userModel)
            {}

            #region implemented abstract members of ITaskElementState

            /// <summary>
            /// Coins take precedence: a requirement that sets both shows and charges only coins. If
            /// both are zero, no title is set and Give does nothing.
            /// </summary>
            public override void Init(Parameters parameters)
            {
                ViewModel.QuestCurrencyRequirement = UserModel.GetQuestCurrencyRequirement(parameters.QuestCurrencyRequirementId);
                ViewModel.UserQuestCurrencyRequirement = UserModel.GetUserQuestCurrencyRequirementByQuestCurrencyRequirementId(parameters.QuestCurrencyRequirementId);

                if(ViewModel.QuestCurrencyRequirement.RequireCoin > 0)
                {
                    ViewModel.TitleLabelText = "Give " + ViewModel.QuestCurrencyRequirement.RequireCoin + " coins";
                }
                else if(ViewModel.QuestCurrencyRequirement.RequireGem > 0)
                {
                    ViewModel.TitleLabelText = "Give " + ViewModel.QuestCurrencyRequirement.RequireGem + " gems";
                }

                // Currency tasks are finished through Give, so the Go button is hidden and Give is
                // shown.
                ViewModel.TaskDone = ViewModel.UserQuestCurrencyRequirement.Complete;
                ViewModel.HideGoButton = true;
                ViewModel.HideGiveButton = false;
            }

            public override void Go()
            {
                
            }

            /// <summary>
            /// Checks affordability first. If the user can pay, it asks UserModel to complete the
            /// requirement, and OnUserQuestCurrencyRequirementCompleted then sets TaskDone. If not,
            /// the purchase panel opens with the full required amount, and the panel method reduces
            /// that to the shortfall.
            /// </summary>
            public override void Give()
            {
                if(ViewModel.QuestCurrencyRequirement.RequireCoin > 0)
                {
                    if(ViewModel.UserModel.CanSpendCoin(ViewModel.QuestCurrencyRequirement.RequireCoin))
                    {
                        ViewModel.UserModel.CheckUserQuestFinishedByQuestCurrencyRequirement(ViewModel.QuestCurrencyRequirement.QuestCurrencyRequirementId);
                    }
                    else
                    {
                        ViewModel.ShowNotEnoughCurrencyPanelViewModel(ViewModel.QuestCurrencyRequirement.RequireCoin, 0);
                    }
                }
                else if(ViewModel.QuestCurrencyRequirement.RequireGem > 0)
                {
                    if(ViewModel.UserModel.CanSpendGem(ViewModel.QuestCurrencyRequirement.RequireGem))
                    {
                        ViewModel.UserModel.CheckUserQuestFinishedByQuestCurrencyRequirement(ViewModel.QuestCurrencyRequirement.QuestCurrencyRequirementId);
                    }
                    else
                    {
                        ViewModel.ShowNotEnoughCurrencyPanelViewModel(0, ViewModel.QuestCurrencyRequirement.RequireGem);
                    }
                }
            }

            #endregion
        }

        public class MoveStructureTaskElementState : ITaskElementState
        {
            public MoveStructureTaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
                : base(viewModel, userModel)
            {}

            #region implemented abstract members of ITaskElementState

            /// <summary>
            /// Handles moving a structure. StructureRating and FirstStructureRating are both the
            /// rating-1 record here.
            /// </summary>
            public override void Init(Parameters parameters)
            {
                ViewModel.QuestMoveRequirement = UserModel.GetQuestMoveRequirement(parameters.QuestMoveRequirementId);
                ViewModel.UserQuestMoveRequirement = UserModel.GetUserQuestMoveRequirementByQuestMoveRequirementId(parameters.QuestMoveRequirementId);

                ViewModel.Structure = UserModel.GetStructure(ViewModel.QuestMoveRequirement.StructureId);
                ViewModel.StructureRating = UserModel.GetStructureRating(ViewModel.QuestMoveRequirement.StructureId, 1);
                ViewModel.FirstStructureRating = UserModel.GetStructureRating(ViewModel.QuestMoveRequirement.StructureId, 1);

                ViewModel.TitleLabelText = "Tap and hold to move the " + ViewModel.Structure.DisplayName;

                // Maps the Complete flag to 0 or 1 out of 1, so the same quantity display works
                // for a yes/no task.
                ViewModel.CurrentQuantity = ViewModel.UserQuestMoveRequirement.Complete ? 1 : 0;
                ViewModel.RequireQuantity = 1;
                ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
            }

            public override void Go()
            {
                // Does nothing once the move is recorded, or when the user owns no built copy to
                // focus.
                if(!ViewModel.UserQuestMoveRequirement.Complete)
                {
                    var userStructure = UserModel.GetUserStructure(ViewModel.Structure.StructureId, 1);
                    if (userStructure != null)
                    {
                        ViewModel.Publish(new FocusStructureMessage(this)
                            {
                                UserStructureId = userStructure.UserStructureId,
                                ShowHintButton = true,
                                FocusCamera = true
                            });
                    }
                }
            }

            public override void Give()
            {
            }

            #endregion
        }

        public class StorageTaskElementState : ITaskElementState
        {
            public StorageTaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
                : base(viewModel, userModel)
            {}

            #region implemented abstract members of ITaskElementState

            /// <summary>
            /// Handles storage capacity. The check is binary: capacity 50 against a target of 60
            /// shows 0/1, and capacity 60 or more shows 1/1.
            /// </summary>
            public override void Init(Parameters parameters)
            {
                ViewModel.QuestStorageRequirement = UserModel.GetQuestStorageRequirement(parameters.QuestStorageRequirementId);
                ViewModel.TitleLabelText = "Expand Storage capacity to " + ViewModel.QuestStorageRequirement.StorageCount;

                ViewModel.CurrentQuantity = ViewModel.UserModel.UserData.StorageCount < ViewModel.QuestStorageRequirement.StorageCount ? 0 : 1;
                ViewModel.RequireQuantity = 1;
                ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
            }

            /// <summary>
            /// Uses the same comparison as Init, so the storage panel opens only while capacity is
            /// below the target.
            /// </summary>
            public override void Go()
            {
                if(ViewModel.UserModel.UserData.StorageCount <  ViewModel.QuestStorageRequirement.StorageCount)
                {
                    ViewModel.ShowStoragePanel();
                }
            }

            public override void Give()
            {
            }

            #endregion
        }
		
        public class UnlockTileGroupTaskElementState : ITaskElementState
        {
            public UnlockTileGroupTaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
                : base(viewModel, userModel)
            {}
			
            #region implemented abstract members of ITaskElementState
			
            /// <summary>
            /// A tile group counts as unlocked when the user has a UserTileGroup record for it. No
            /// record shows 0/1.
            /// </summary>
            public override void Init(Parameters parameters)
            {
                ViewModel.TitleLabelText = "Unlock land";
				ViewModel.QuestTileGroupRequirement = UserModel.GetQuestTileGroupRequirement(parameters.QuestTileGroupRequirementId);
				ViewModel.UserTileGroup = UserModel.GetUserTileGroup(ViewModel.QuestTileGroupRequirement.TileGroupId);
				
                ViewModel.CurrentQuantity = ViewModel.UserTileGroup == null? 0 : 1;
                ViewModel.RequireQuantity = 1;
                ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
			}
			
            /// <summary>
            /// While the group is still locked, it publishes a tile-group hint asking for a camera
            /// focus and a hint button.
            /// </summary>
            public override void Go()
            {
                if(ViewModel.UserTileGroup == null)
                {
					ViewModel.Publish(new TileGroupHintMessage(this)
                        {
							TileGroupId = ViewModel.QuestTileGroupRequirement.TileGroupId,
                            ShowHintButton = true,
                            FocusCamera = true
                        });
                }
            }
			
            public override void Give()
            {
            }
			
            #endregion
            }		
		
        public class ClickImoCharacterTaskElementState : ITaskElementState
        {
            public ClickImoCharacterTaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
                : base(viewModel, userModel)
            {}

            #region implemented abstract members of ITaskElementState

            /// <summary>
            /// The trigger's CharacterId picks the character shown. Progress is 0 or 1 from the
            /// Complete flag, while the target is the requirement's Quantity.
            /// </summary>
            public override void Init(Parameters parameters)
            {
                ViewModel.UserQuestImoRequirement = UserModel.GetUserQuestImoRequirementByQuestImoRequirementId(parameters.QuestImoRequirementId);
                ViewModel.QuestImoRequirement = UserModel.GetQuestImoRequirement(parameters.QuestImoRequirementId);

                var imoTrigger = UserModel.GetImoTrigger(ViewModel.QuestImoRequirement.ImoTriggerId);
                ViewModel.ImoCharacter = UserModel.GetCharacter(imoTrigger.CharacterId);
                
                ViewModel.TitleLabelText = ViewModel.ImoCharacter.DisplayName;

                ViewModel.CurrentQuantity = ViewModel.UserQuestImoRequirement.Complete ? 1 : 0;
                ViewModel.RequireQuantity = ViewModel.QuestImoRequirement.Quantity;
                ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
            }

            /// <summary>
            /// Focuses the camera on the user's instance of that character and asks it to show a
            /// hint.
            /// </summary>
            public override void Go()
            {
                if(ViewModel.CurrentQuantity < ViewModel.QuestImoRequirement.Quantity)
                {
                    var userCharacter = UserModel.GetUserCharacterByCharacterId(ViewModel.ImoCharacter.CharacterId);
                    ViewModel.Publish(new FocusUserCharacterMessage(this)
                        {
                            UserCharacterId = userCharacter.UserCharacterId,
                            FocusCamera = true,
                            ShowHint = true
                        });
                }
            }

            public override void Give()
            {
            }

            #endregion
        }
		
        public class ClickImoStructureTaskElementState : ITaskElementState
        {
            public ClickImoStructureTaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
                : base(viewModel, userModel)
            {}

            #region implemented abstract members of ITaskElementState

            /// <summary>
            /// Uses the trigger's structure. Progress is the number of completed records for this
            /// quest on that structure, so several requirements on one structure add up together.
            /// </summary>
            public override void Init(Parameters parameters)
            {
                ViewModel.UserQuestImoRequirement = UserModel.GetUserQuestImoRequirementByQuestImoRequirementId(parameters.QuestImoRequirementId);
                ViewModel.QuestImoRequirement = UserModel.GetQuestImoRequirement(parameters.QuestImoRequirementId);
			
                var imoTrigger = UserModel.GetImoTrigger(ViewModel.QuestImoRequirement.ImoTriggerId);
                ViewModel.Structure = UserModel.GetStructure(imoTrigger.StructureId);
				ViewModel.ImoStructureRating = UserModel.GetStructureRating(imoTrigger.StructureId, 1);
				
                // The title reads the structure's display name; the same structure is also stored
                // in Structure.
                ViewModel.TitleLabelText = UserModel.GetStructure(imoTrigger.StructureId).DisplayName;
				
                ViewModel.CurrentQuantity = UserModel.GetQuestImoRequirementCompleteCountForStructure(ViewModel.QuestImoRequirement.QuestId, imoTrigger.StructureId);
				
                ViewModel.RequireQuantity = ViewModel.QuestImoRequirement.Quantity;
                ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
            }
			
            /// <summary>
            /// While below the target, it focuses a built copy of the structure with a hint.
            /// Without a built copy, Go does nothing.
            /// </summary>
            public override void Go()
            {
                if(ViewModel.CurrentQuantity < ViewModel.QuestImoRequirement.Quantity)
                {
                    var userStructure = UserModel.GetUserStructure(ViewModel.Structure.StructureId, 1);
                    if (userStructure != null)
                    {
                        ViewModel.Publish(new FocusStructureMessage(this)
                        {
                            UserStructureId = userStructure.UserStructureId,
                            ShowHintButton = true,
                            FocusCamera = true
                        });
                    }
                }
            }
			
            public override void Give()
            {
            }
			
            #endregion
        }

        public class ServeGuestTaskElementState : ITaskElementState
        {
            public ServeGuestTaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
                : base(viewModel, userModel)
            {}
            
            #region implemented abstract members of ITaskElementState
            
            /// <summary>
            /// Dynamic serve task: the title comes from UserModel's formatted title, and both
            /// quantities are taken from Parameters as given.
            /// </summary>
            public override void Init(Parameters parameters)
            {
                var userDynamicQuest = UserModel.GetUserDynamicQuest(parameters.UserDynamicQuestId);
				ViewModel.TitleLabelText = UserModel.GetUserDynamicQuestFormattedTitle(parameters.UserDynamicQuestId);
                
                ViewModel.CurrentQuantity = parameters.CurrentQuantity;
                ViewModel.RequireQuantity = parameters.RequireQuantity;
                ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
                
				// Structure is whatever the user structure found by the name "Cafe" refers to. Go
				// focuses on it without a hint button.
				var cafe = UserModel.GetUserStructureByName("Cafe");
				ViewModel.Structure = UserModel.GetStructure(cafe.StructureId);
            }
            
            public override void Go()
            {
                var userStructure = UserModel.GetUserStructure(ViewModel.Structure.StructureId, 1);
                if (userStructure != null)
                {
                    ViewModel.Publish(new FocusStructureMessage(this)
                        {
                            UserStructureId = userStructure.UserStructureId,
                            FocusCamera = true
                        });
                }
            }
            
            public override void Give()
            {
            }
            #endregion
        }
        
        public class SearchItemTaskElementState : ITaskElementState
        {
            public SearchItemTaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
                : base(viewModel, userModel)
            {}
            
            #region implemented abstract members of ITaskElementState
            
            /// <summary>
            /// Dynamic search task: the item comes from DynamicQuestItemId, and Structure is the
            /// resource structure that yields it.
            /// </summary>
            public override void Init(Parameters parameters)
            {
                ViewModel.Item = UserModel.GetItem(parameters.DynamicQuestItemId);
                var userDynamicQuest = UserModel.GetUserDynamicQuest(parameters.UserDynamicQuestId);
				ViewModel.TitleLabelText = UserModel.GetUserDynamicQuestFormattedTitle(parameters.UserDynamicQuestId);
                
                ViewModel.CurrentQuantity = parameters.CurrentQuantity;
                ViewModel.RequireQuantity = parameters.RequireQuantity;
                ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
                
				var structureId = UserModel.GetStructureIdForResourceItem(ViewModel.Item.ItemId);
                ViewModel.Structure = UserModel.GetStructure(structureId);
            }
            
            public override void Go()
            {
                if(ViewModel.CurrentQuantity < ViewModel.RequireQuantity)
                {
                    // Uses the search-specific lookup for a structure to focus. If none is found,
                    // the build panel opens for that structure type.
                    var userStructure = UserModel.GetSearchUserStructure(ViewModel.Structure.StructureId);
                    if (userStructure != null)
                    {
                        ViewModel.Publish(new FocusStructureMessage(this)
                            {
                                UserStructureId = userStructure.UserStructureId,
                                ShowHintButton = true,
                                FocusCamera = true
                            });
                    }
                    else
                    {
                        var structureType = ViewModel.Structure.StructureType;
                        ViewModel.ShowBuildStructurePanelViewModel(structureType, ViewModel.Structure.StructureId);
                    }
                }
            }
            
            public override void Give()
            {
            }
            #endregion
        }
        
        public class CraftItemTaskElementState : ITaskElementState
        {
            public CraftItemTaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
                : base(viewModel, userModel)
            {}
            
            #region implemented abstract members of ITaskElementState
            
            /// <summary>
            /// Dynamic craft task. Progress is taken from Parameters, and the Cafe structure is
            /// used as the focus target, the same way the serve task does.
            /// </summary>
            public override void Init(Parameters parameters)
            {
                ViewModel.Item = UserModel.GetItem(parameters.DynamicQuestItemId);
                var userDynamicQuest = UserModel.GetUserDynamicQuest(parameters.UserDynamicQuestId);
				ViewModel.TitleLabelText = UserModel.GetUserDynamicQuestFormattedTitle(parameters.UserDynamicQuestId);
                
                ViewModel.CurrentQuantity = parameters.CurrentQuantity;
                ViewModel.RequireQuantity = parameters.RequireQuantity;
                if (ViewModel.CurrentQuantity >= ViewModel.RequireQuantity)
                {
                    ViewModel.BackgroundVisible = true;
                }
                ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
                
				var cafe = UserModel.GetUserStructureByName("Cafe");
				ViewModel.Structure = UserModel.GetStructure(cafe.StructureId);
            }
            
            public override void Go()
            {
                var userStructure = UserModel.GetUserStructure(ViewModel.Structure.StructureId, 1);
                if (userStructure != null)
                {
                    ViewModel.Publish(new FocusStructureMessage(this)
                        {
                            UserStructureId = userStructure.UserStructureId,
                            ShowHintButton = true,
                            FocusCamera = true
                        });
                }
            }
            
            public override void Give()
            {
            }
            #endregion
        }
        
        public class GiveItemTaskElementState : ITaskElementState
        {
            public GiveItemTaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
                : base(viewModel, userModel)
            {}
            
            #region implemented abstract members of ITaskElementState
            
            /// <summary>
            /// Dynamic give task. The display follows the live inventory, but TaskDone comes from
            /// parameters.CurrentQuantity. Example: inventory 4, required 3, parameter 0 shows the
            /// background with TaskDone false until the quest records the delivery.
            /// </summary>
            public override void Init(Parameters parameters)
            {
                ViewModel.Item = UserModel.GetItem(parameters.DynamicQuestItemId);
                var dynamicQuest = UserModel.GetUserDynamicQuest(parameters.UserDynamicQuestId);
				ViewModel.TitleLabelText = UserModel.GetUserDynamicQuestFormattedTitle(parameters.UserDynamicQuestId);
				
				ViewModel.UserItem = UserModel.GetUserItem(ViewModel.Item.ItemId) ?? new UserItem { ItemId = ViewModel.Item.ItemId, Quantity = 0 };
                ViewModel.CurrentQuantity = ViewModel.UserItem.Quantity;
                ViewModel.RequireQuantity = parameters.RequireQuantity;
                if (ViewModel.CurrentQuantity >= ViewModel.RequireQuantity)
                {
                    ViewModel.BackgroundVisible = true;
                }
                ViewModel.TaskDone = parameters.CurrentQuantity >= ViewModel.RequireQuantity;
                ViewModel.HideGoButton = true;
                ViewModel.HideGiveButton = false;
            }
            
            public override void Go()
            {
            }
            
            /// <summary>
            /// Reads the inventory again. If the user is short, the dynamic buy-all alert opens.
            /// Otherwise the required quantity of this item is reported to the dynamic quest as a
            /// "give".
            /// </summary>
            public override void Give()
			{
                var userItem = UserModel.GetUserItem(ViewModel.Item.ItemId);
                if (userItem == null || userItem.Quantity < ViewModel.RequireQuantity)
                {
					ViewModel.DynamicQuestShowBuyAllItemPanelViewModel(ViewModel.Item.ItemId);
                }
                else
                {
                    ViewModel.UserModel.UpdateUserDynamicQuestByType("give", userItem.ItemId, ViewModel.RequireQuantity);
                }
			}
            #endregion
        }
        
        public class SatisfyGuestTaskElementState : ITaskElementState
        {
            public SatisfyGuestTaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
                : base(viewModel, userModel)
            {}
            
            #region implemented abstract members of ITaskElementState
            
            /// <summary>
            /// Dynamic satisfy task: it only shows the title and progress from Parameters. Go is
            /// hidden, and Give stays hidden from the defaults set in the view model's Init.
            /// </summary>
            public override void Init(Parameters parameters)
            {
                var userDynamicQuest = UserModel.GetUserDynamicQuest(parameters.UserDynamicQuestId);
				ViewModel.TitleLabelText = UserModel.GetUserDynamicQuestFormattedTitle(parameters.UserDynamicQuestId);
                
                ViewModel.CurrentQuantity = parameters.CurrentQuantity;
                ViewModel.RequireQuantity = parameters.RequireQuantity;
                ViewModel.TaskDone = ViewModel.CurrentQuantity >= ViewModel.RequireQuantity;
                ViewModel.HideGoButton = true;
            }
            
            public override void Go()
            {
            }
            
            public override void Give()
            {
            }
            #endregion
        }
        /// <summary>
        /// Handles SelbeTia tasks. Init loads the quest data and the Character named by
        /// TaskAvatarIcon, and sets no title, quantities or done flag.
        /// </summary>
        public class SelbeTiaQuestTaskElementState : ITaskElementState
		{
			public SelbeTiaQuestTaskElementState(QuestTaskIconElementViewModel viewModel, UserModel userModel)
				: base(viewModel, userModel)
			{}

			#region implemented abstract members of ITaskElementState

			public override void Init(Parameters parameters)
			{
                ViewModel.InitialSelbeTiaQuest = UserModel.GetInitialSelbeTiaQuest(parameters.InitialSelbeTiaQuestId);
                ViewModel.Character = UserModel.GetCharacter(ViewModel.InitialSelbeTiaQuest.TaskAvatarIcon);
			}

            /// <summary>
            /// A quest in the "not_accepted" state is accepted first, and the target app URL opens
            /// inside the callback whatever the success value is. Any other state opens the URL
            /// right away.
            /// </summary>
            public override void Go()
            {
                if(ViewModel.InitialSelbeTiaQuest != null)
                {
                    if(ViewModel.InitialSelbeTiaQuest.QuestState == "not_accepted")
                    {
                        UserModel.CrossPromoService.AcceptQuest(ViewModel.InitialSelbeTiaQuest.QuestId, (success) => {
                                Debug.Log("AcceptQuest: "+ViewModel.InitialSelbeTiaQuest.QuestId + " => "+success);
                                Application.OpenURL(GetTargetAppUrl(ViewModel.InitialSelbeTiaQuest.TargetApps));
                                });
                    }
                    else
                    {
                        Application.OpenURL(GetTargetAppUrl(ViewModel.InitialSelbeTiaQuest.TargetApps));
                    }
                }
			}

			public override void Give()
			{
			}

            /// <summary>
            /// Looks up the app entry by name through AppsPriorityManager and returns its
            /// AndroidPath as the URL to open.
            /// </summary>
            public string GetTargetAppUrl(string appName)
            {
                var appsInModel = AppsPriorityManager.Instance.GetAppsInfoByName(appName);
                return appsInModel.AndroidPath;
            }

			#endregion
		}

		#endregion

		/// <summary>
		/// Parent is needed by ConfirmGemBuyItem, which closes the parent panel after a purchase
		/// can finish the quest.
		/// </summary>
		public QuestTaskIconElementViewModel(QuestElementViewModel parent = null)
		{
			Parent = parent;
		}

		/// <summary>
		/// Set once per Init call and used to run that task kind's Init. It stays null when no
		/// branch matches.
		/// </summary>
		private ITaskElementState TaskElementState;

		#region Properties

        /// <summary>
        /// Starts as "border", but Init always replaces it with parameters.BackgroundSpriteName.
        /// </summary>
        private string _backgroundSpriteName = "border";

        private string _titleLabelText;
		/// <summary>
		/// Like the other bound properties, the setter raises PropertyChanged on every assignment,
		/// including when the value has not changed.
		/// </summary>
		public string TitleLabelText
		{
			get { return _titleLabelText; }
			set
			{
				_titleLabelText = value;
                RaisePropertyChanged(() => TitleLabelText);
			}
		}

		private int _currentQuantity;
		public int CurrentQuantity
		{
			get { return _currentQuantity; }
			set
			{
				_currentQuantity = value;
                RaisePropertyChanged(() => CurrentQuantity);
			}
		}

		private int _requireQuantity;
		public int RequireQuantity
		{
			get { return _requireQuantity; }
			set
			{
				_requireQuantity = value;
                RaisePropertyChanged(() => RequireQuantity);
			}
		}

		private bool _taskDone;
		/// <summary>
		/// Setting true also turns BackgroundVisible on, but setting false leaves it alone. Once a
		/// task shows done, its background stays visible even if TaskDone later drops.
		/// </summary>
		public bool TaskDone
		{
			get { return _taskDone; }
			set
			{
				_taskDone = value;
				if(value == true)
				{
				BackgroundVisible = value;
				}
                RaisePropertyChanged(() => TaskDone);
			}
		}

		private bool _backgroundVisible;
		public bool BackgroundVisible
		{
			get { return _backgroundVisible; }
			set
			{
				_backgroundVisible = value;
                RaisePropertyChanged(() => BackgroundVisible);
			}
		}


		private bool _hideGoButton;
		public bool HideGoButton
		{
			get { return _hideGoButton; }
			set
			{
				_hideGoButton = value;
                RaisePropertyChanged(() => HideGoButton);
			}
		}

		private bool _hideGiveButton;
		public bool HideGiveButton
		{
			get { return _hideGiveButton; }
			set
			{
				_hideGiveButton = value;
                RaisePropertyChanged(() => HideGiveButton);
			}
		}

		public string BackgroundSpriteName
        {
            get { return _backgroundSpriteName; }
            set
            {
				_backgroundSpriteName = value;
                RaisePropertyChanged(() => BackgroundSpriteName);
            }
        }

		/// <summary>
		/// Plain auto-properties like this one raise no change notification. A view bound to them
		/// sees only the values present when it reads them.
		/// </summary>
		public QuestStructureRequirement QuestStructureRequirement { get; set; }

		public Structure Structure { get; set; }

		public StructureRating StructureRating { get; set; }

		public StructureRating FirstStructureRating { get; set; }

        public bool NeedBuild { get; set; }

		public QuestItemRequirement QuestItemRequirement { get; set; }

		public UserQuestItemRequirement UserQuestItemRequirement { get; set; }

		/// <summary>
		/// Set by the consume state for raw and crafted items: true while the inventory is below
		/// the required quantity.
		/// </summary>
		public bool ShowItemActionButton { get; set; }

		public Item Item { get; set; }

		private UserItem _userItem;
		public UserItem UserItem
		{
			get { return _userItem; }
			set
            {
				_userItem = value;
                RaisePropertyChanged(() => UserItem);
            }
		}

		public QuestRemoveRequirement QuestRemoveRequirement { get; set; }

		private UserQuestRemoveRequirement _userQuestRemoveRequirement;
		public UserQuestRemoveRequirement UserQuestRemoveRequirement
		{
			get { return _userQuestRemoveRequirement; }
			set
            {
				_userQuestRemoveRequirement = value;
                RaisePropertyChanged(() => UserQuestRemoveRequirement);
            }
		}

		public StructureRating RemoveStructureRating { get; set; }

		public QuestReadRequirement QuestReadRequirement { get; set; }

		private UserQuestReadRequirement _userQuestReadRequirement;
		public UserQuestReadRequirement UserQuestReadRequirement
		{
			get { return _userQuestReadRequirement; }
			set
            {
				_userQuestReadRequirement = value;
                RaisePropertyChanged(() => UserQuestReadRequirement);
            }
		}

		/// <summary>
		/// Defaults to true. The event handlers set it back to true whenever this task has no read
		/// requirement.
		/// </summary>
		private bool _showQuestReadGo = true;
		public bool ShowQuestReadGo
		{
			get { return _showQuestReadGo; }
			set
            {
				_showQuestReadGo = value;
                RaisePropertyChanged(() => ShowQuestReadGo);
            }
		}

		public QuestCurrencyRequirement QuestCurrencyRequirement { get; set; }

		private UserQuestCurrencyRequirement _userQuestCurrencyRequirement;
		public UserQuestCurrencyRequirement UserQuestCurrencyRequirement
		{
			get { return _userQuestCurrencyRequirement; }
			set
            {
				_userQuestCurrencyRequirement = value;
                RaisePropertyChanged(() => UserQuestCurrencyRequirement);
            }
		}

		public StructureRating EventStructureRating { get; set; }

		public FacilityEvent FacilityEvent { get; set; }

		public QuestEventRequirement QuestEventRequirement { get; set; }

		private UserQuestEventRequirement _userQuestEventRequirement;
		public UserQuestEventRequirement UserQuestEventRequirement
		{
			get { return _userQuestEventRequirement; }
			set
            {
				_userQuestEventRequirement = value;
                RaisePropertyChanged(() => UserQuestEventRequirement);
            }
		}

		public QuestMoveRequirement QuestMoveRequirement { get; set; }

		public UserQuestMoveRequirement UserQuestMoveRequirement { get; set; }

		public QuestTileGroupRequirement QuestTileGroupRequirement { get; set; }

		public UserTileGroup UserTileGroup { get; set; }

		public QuestStorageRequirement QuestStorageRequirement { get; set; }

		public QuestImoRequirement QuestImoRequirement { get; set; }

		public UserQuestImoRequirement UserQuestImoRequirement { get; set; }
		
        public StructureRating ImoStructureRating { get; set; }

		public Character ImoCharacter { get; set; }

		public string DynamicQuestType { get; set; }

		/// <summary>
		/// The SelbeTia quest data used by SelbeTiaQuestTaskElementState. Go tests it for null
		/// before acting.
		/// </summary>
		public EvdaFen.SelbeTia.ClientQuestData InitialSelbeTiaQuest { get; set; }

		public Character Character { get; set; }
		#endregion

        public bool IsQuestProgressed { get; set; }
        private QuestElementViewModel Parent { get; set; }
        /// <summary>
        /// Must run before the commands are used. It resets the button defaults (Go shown, Give
        /// hidden), picks the task state, wires the events that state depends on, and then lets the
        /// state fill in the properties. The state's Init can overwrite the button defaults.
        /// </summary>
        public void Init(Parameters parameters)
		{
            HideGoButton = false;
            HideGiveButton = true;
            BackgroundSpriteName = parameters.BackgroundSpriteName;
            IsQuestProgressed = parameters.IsQuestProgressed;
			if (parameters.QuestStructureRequirementId > 0)
			{
				var structureRequirement = UserModel.GetQuestStructureRequirement(parameters.QuestStructureRequirementId);
				// Rating 1 means building a new structure; any other rating is an upgrade.
				if (structureRequirement.Rating == 1)
				{
					TaskElementState = new BuildStructureTaskElementState(this, UserModel);
				}
				else
				{
					TaskElementState = new UpgradeStructureTaskElementState(this, UserModel);
				}
			}
			else if (parameters.QuestItemRequirementId > 0)
			{
				var itemRequirement = UserModel.GetQuestItemRequirement(parameters.QuestItemRequirementId);
				var item = UserModel.GetItem(itemRequirement.ItemId);
				// Items are classified in this order: consumed, then produced by a resource
				// structure, then produced by a crafting structure, and otherwise expansion or
				// quest items.
				if (itemRequirement.Consume)
				{
					TaskElementState = new ConsumeItemTaskElementState(this, UserModel);
					// Only consume tasks listen for delivery updates, since only they track a
					// UserQuestItemRequirement. The token returned by WeakSubscribe is kept
					// through AddDisposable.
					AddDisposable(UserModel.UserQuestItemRequirementUpdated.WeakSubscribe(OnUserQuestItemRequirementUpdated));
				}
				else
				{
					var resourceStructureId = UserModel.GetStructureIdForResourceItem(item.ItemId);
					if (resourceStructureId > 0)
					{
						TaskElementState = new HaveRawItemTaskElementState(this, UserModel);
					}
					else
					{
						var craftStructureId = UserModel.GetStructureIdForCraftedItem(item.ItemId);
						if (craftStructureId > 0)
						{
							TaskElementState = new HaveCraftItemTaskElementState(this, UserModel);
						}
						else
						{
							TaskElementState = new HaveExpansionOrQuestItemTaskElementState(this, UserModel);
						}
					}
				}
				// Every static item task listens for inventory changes so CurrentQuantity stays
				// live.
				AddDisposable(UserModel.UserItemQuantityChanged.WeakSubscribe(OnUserItemQuantityChanged));
			}
			else if (parameters.QuestRemoveRequirementId > 0)
			{
				TaskElementState = new RemoveStructureTaskElementState(this, UserModel);
			}
			else if (parameters.QuestCurrencyRequirementId > 0)
			{
				TaskElementState = new CurrencyTaskElementState(this, UserModel);
				AddDisposable(UserModel.UserQuestCurrencyRequirementCompleted.WeakSubscribe(OnUserQuestCurrencyRequirementCompleted));
			}
			else if (parameters.QuestEventRequirementId > 0)
			{
				TaskElementState = new EventTaskElementState(this, UserModel);
			}
			else if (parameters.QuestMoveRequirementId > 0)
			{
				TaskElementState = new MoveStructureTaskElementState(this, UserModel);
			}
			else if (parameters.QuestStorageRequirementId > 0)
			{
				TaskElementState = new StorageTaskElementState(this, UserModel);
			}
			else if (parameters.QuestTileGroupRequirementId > 0)
			{
				TaskElementState = new UnlockTileGroupTaskElementState(this, UserModel);
			}
			else if (parameters.QuestImoRequirementId > 0)
			{
				var userImoRequirement = UserModel.GetQuestImoRequirement(parameters.QuestImoRequirementId);
				var imoTrigger = UserModel.GetImoTrigger(userImoRequirement.ImoTriggerId);
				// A trigger with a CharacterId above zero is clicked on a character; otherwise it
				// is clicked on the trigger's structure.
				if (imoTrigger.CharacterId > 0)
				{
					TaskElementState = new ClickImoCharacterTaskElementState(this, UserModel);
				}
				else
				{
					TaskElementState = new ClickImoStructureTaskElementState(this, UserModel);
				}
			}
			else if (parameters.QuestReadRequirementId > 0)
			{
				// Whether a read task can finish depends on the quest's other tasks, so it
				// subscribes to all four update events. Each handler recomputes ShowQuestReadGo.
				TaskElementState = new ReadTaskElementState(this, UserModel);
				AddDisposable(UserModel.UserItemQuantityChanged.WeakSubscribe(OnUserItemQuantityChanged));
				AddDisposable(UserModel.UserQuestItemRequirementUpdated.WeakSubscribe(OnUserQuestItemRequirementUpdated));
				AddDisposable(UserModel.UserQuestCurrencyRequirementCompleted.WeakSubscribe(OnUserQuestCurrencyRequirementCompleted));
				AddDisposable(UserModel.UserQuestReadRequirementCompleted.WeakSubscribe(OnUserQuestReadRequirementCompleted));
			}
			else if (parameters.InitialSelbeTiaQuestId > 0)
			{
				TaskElementState = new SelbeTiaQuestTaskElementState(this, UserModel);
			}
            else
            {
                // The dynamic branch runs only when every static id is zero or negative. An
                // unknown type leaves TaskElementState null, and the state Init is skipped.
                DynamicQuestType = parameters.DynamicQuestType;

                switch (parameters.DynamicQuestType)
                {
				case "serve":
				TaskElementState = new ServeGuestTaskElementState(this, UserModel);
				break;
				
				case "search":
				TaskElementState = new SearchItemTaskElementState(this, UserModel);
				break;
				
				case "craft":
				TaskElementState = new CraftItemTaskElementState(this, UserModel);
				break;
				
				case "give":
				TaskElementState = new GiveItemTaskElementState(this, UserModel);
				// Only the dynamic give task tracks the inventory live. OnUserItemQuantityChanged
				// has a branch that matches on DynamicQuestType "give".
				AddDisposable(UserModel.UserItemQuantityChanged.WeakSubscribe(OnUserItemQuantityChanged));
				break;
				
				case "satisfy":
				TaskElementState = new SatisfyGuestTaskElementState(this, UserModel);
				break;                    
                }
            }

			// A failing state Init is logged rather than rethrown, so the panel keeps whatever
			// properties were set before the failure.
			if (TaskElementState != null)
			{
				try
				{
					TaskElementState.Init(parameters);
				}
				catch (Exception e)
				{
					// Both a wrapper naming the state type and the original exception are logged,
					// so the log shows which task kind failed together with the real stack trace.
					var ex = new Exception("Task Element fucked:" + TaskElementState);
					Debug.LogException(ex);
					Debug.LogException(e);
				}
			}
		}

		/// <summary>
		/// Reacts only to events for this task's own read requirement. It reads the Complete flag
		/// from UserModel again rather than from the event arguments.
		/// </summary>
		private void OnUserQuestReadRequirementCompleted(object sender, UserQuestReadRequirementCompletedEventArgs e)
		{
			if(QuestReadRequirement != null && UserQuestReadRequirement != null && QuestReadRequirement.QuestReadRequirementId == e.QuestReadRequirementId)
			{
				UserQuestReadRequirement.Complete = UserModel.GetUserQuestReadRequirementByQuestReadRequirementId(e.QuestReadRequirementId).Complete;
				TaskDone = UserQuestReadRequirement.Complete;
			}
		}

		/// <summary>
		/// The Complete flag is re-read from UserModel for a matching id. ShowQuestReadGo is
		/// refreshed on every event, matching or not, because another task's completion can make
		/// the read task finishable.
		/// </summary>
		private void OnUserQuestCurrencyRequirementCompleted(object sender, UserQuestCurrencyRequirementCompletedEventArgs e)
		{
			if(QuestCurrencyRequirement != null && UserQuestCurrencyRequirement != null && QuestCurrencyRequirement.QuestCurrencyRequirementId == e.QuestCurrencyRequirementId)
			{
				UserQuestCurrencyRequirement.Complete = UserModel.GetUserQuestCurrencyRequirementByQuestCurrencyRequirementId(e.QuestCurrencyRequirementId).Complete;
				TaskDone = UserQuestCurrencyRequirement.Complete;
			}
            ShowQuestReadGo = QuestReadRequirement != null ? UserModel.CanFinishUserQuest(QuestReadRequirement.QuestId, true) : true;
		}

		/// <summary>
		/// Copies the delivered quantity from UserModel. Example: 2 delivered against a required 3
		/// keeps TaskDone false, and 3 sets it true.
		/// </summary>
		private void OnUserQuestItemRequirementUpdated(object sender, UserQuestItemRequirementUpdatedEventArgs e)
		{
			if(QuestItemRequirement != null && UserQuestItemRequirement != null && QuestItemRequirement.QuestItemRequirementId == e.QuestItemRequirementId)
			{
				UserQuestItemRequirement.Quantity = UserModel.GetUserQuestItemRequirementByQuestItemRequirementId(e.QuestItemRequirementId).Quantity;
				TaskDone = UserQuestItemRequirement.Quantity >= RequireQuantity;
			}
            ShowQuestReadGo = QuestReadRequirement != null ? UserModel.CanFinishUserQuest(QuestReadRequirement.QuestId, true) : true;
		}

		/// <summary>
		/// Matches on ItemId, which works even when UserItem is the zero-quantity placeholder. For
		/// static item tasks, TaskDone follows the inventory only when there is no delivery record,
		/// so consume tasks wait for the delivery event instead.
		/// </summary>
		private void OnUserItemQuantityChanged(object sender, UserItemQuantityChangedEventArgs e)
		{
			if(QuestItemRequirement != null && UserItem != null && UserItem.ItemId == e.ItemId)
			{
				UserItem = UserModel.GetUserItem(e.ItemId);
				CurrentQuantity = UserItem.Quantity;
				if(UserQuestItemRequirement == null)
				{
					TaskDone = CurrentQuantity >= RequireQuantity;
				}
			}
			else if(DynamicQuestType == "give" && UserItem != null && UserItem.ItemId == e.ItemId)
			{
				UserItem = UserModel.GetUserItem(e.ItemId);
				CurrentQuantity = UserItem.Quantity;
			}
            
        ShowQuestReadGo = QuestReadRequirement != null ? UserModel.CanFinishUserQuest(QuestReadRequirement.QuestId, true) : true;
		}

		#region Go Command

		private ICommand _goCommand;

		public ICommand GoCommand
		{
			get
			{
				// The command is created on first access and then reused, so bindings always
				// receive the same instance.
				return _goCommand ?? (_goCommand = new MvxCommand(DoGo));
			}
		}

		public void DoGo()
		{
		}
		#endregion

		#region Give Command

		private ICommand _giveCommand;

		public ICommand GiveCommand
		{
			get
			{
				// Created on first access and reused, in the same way as GoCommand.
				return _giveCommand ?? (_giveCommand = new MvxCommand(DoGive));
			}
		}

		public void DoGive()
		{
		}
		#endregion

		#region Show panel

		/// <summary>
		/// Opens the build panel filtered to a structure type, with one structure hinted. The
		/// structure states pass their own type, or "facility" where they remap it.
		/// </summary>
		public void ShowBuildStructurePanelViewModel(string structureType, int hintedStructureId)
		{
			var parameters = new BuildStructurePanelViewModel.Parameters
			{
				StructureType = structureType,
				HintedStructureId = hintedStructureId,
                UpdateUIProcess = true
			};
			ShowViewModel<BuildStructurePanelViewModel>(parameters, true);
		}

		/// <summary>
		/// Both this and _remainQuantity are computed when the buy-all alert opens and read back in
		/// ConfirmGemBuyItem. Opening another alert before confirming replaces the stored values.
		/// </summary>
		private int _requireGem;
		private int _remainQuantity;
		private MvxSubscriptionToken _onButtonClickedToken;
		/// <summary>
		/// Cost is the shortfall times the item's gem price. Example: need 5, own 2, BuyGem 3 gives
		/// a remainder of 3, icon text "x 3,", and a button reading "Buy all for [gem] 9". The
		/// sprite and text lists end with a comma, matching the alert's list format.
		/// </summary>
		public void ShowBuyAllItemPanelViewModel(int itemId)
		{
			string itemSpriteNames = string.Empty;
			string itemIconTexts = string.Empty;

			_requireGem = 0;
			_remainQuantity = QuestItemRequirement.Quantity - UserItem.Quantity;
			itemSpriteNames = itemSpriteNames + Item.ItemSpriteName + ",";
			itemIconTexts = itemIconTexts + "x " + _remainQuantity.ToString() + ",";
			_requireGem += _remainQuantity * Item.BuyGem;

			// Any ButtonClickMessage received next reaches ConfirmGemBuyItem. That method
			// unsubscribes with this token before doing anything else, so only one click is
			// handled.
			_onButtonClickedToken = this.Subscribe<ButtonClickMessage>(ConfirmGemBuyItem);
			var parameters = new AlertViewModel.Parameters
			{
				Message = "you need the following items to complete this task",
				ItemSpriteNames = itemSpriteNames,
				ItemIconTexts = itemIconTexts,
				ConfirmButtonText = "Buy all for [gem] " + _requireGem.ToString(),
			};
			ShowViewModel<AlertViewModel>(parameters, false);
		}

		/// <summary>
		/// Opens the single-item shop panel for the given item instead of the gem buy-all alert.
		/// </summary>
		public void ShowBuyItemPanelViewModel(int itemId)
		{
			var parameters = new BuyItemPanelViewModel.Parameters
			{
				ItemId = itemId
			};
			ShowViewModel<BuyItemPanelViewModel>(parameters, false);
		}

		/// <summary>
		/// Passes only the shortfall. Example: 100 coins required with 30 held gives 70; if the
		/// user already holds enough, the amount is 0.
		/// </summary>
		public void ShowNotEnoughCurrencyPanelViewModel(int requireCoin, int requireGem)
		{
			var parameters = new IapProductPanelViewModel.Parameters
			{
				CoinAmount = requireCoin <= UserModel.UserData.UserCoin ? 0 : requireCoin - UserModel.UserData.UserCoin,
				GemAmount = requireGem <= UserModel.UserData.UserGem ? 0 : requireGem - UserModel.UserData.UserGem,
				ActionType = "currency_task",
				SelectedProductType = "gem",
				UpdateUIProcess = false
			};
			ShowViewModel<IapProductPanelViewModel>(parameters, false);
		}
        
        
        //Dynamic Quest
		
        public void DynamicQuestShowBuyAllItemPanelViewModel(int itemId)
		{
			// Same flow as ShowBuyAllItemPanelViewModel, but the shortfall uses RequireQuantity
			// because dynamic tasks have no QuestItemRequirement. ConfirmGemBuyItem tells the two
			// apart by checking whether QuestItemRequirement is null.
			string itemSpriteNames = string.Empty;
			string itemIconTexts = string.Empty;
			
			_requireGem = 0;
			_remainQuantity = RequireQuantity - UserItem.Quantity;
			itemSpriteNames = itemSpriteNames + Item.ItemSpriteName + ",";
			itemIconTexts = itemIconTexts + "x " + _remainQuantity.ToString() + ",";
			_requireGem += _remainQuantity * Item.BuyGem;
			
			_onButtonClickedToken = this.Subscribe<ButtonClickMessage>(ConfirmGemBuyItem);
			var parameters = new AlertViewModel.Parameters
			{
				Message = "you need the following items to complete this task",
				ItemSpriteNames = itemSpriteNames,
				ItemIconTexts = itemIconTexts,
				ConfirmButtonText = "Buy all for [gem] " + _requireGem.ToString(),
			};
			ShowViewModel<AlertViewModel>(parameters, false);
		}
        #endregion

		public void ShowStoragePanel()
		{
			// Does nothing while another UI panel is open, so the storage panel is not stacked
			// over it.
			if(UserModel.UserData.IsUIPanelOpened)
			{
				return;
			}
			var parameters = new StoragePanelViewModel.Parameters
			{
				InitShowUpgrade = true,
                UpdateUIProcess = true
			};
			ShowViewModel<StoragePanelViewModel>(parameters, true);
		}

		/// <summary>
		/// Handles the alert's button press. Only "Confirm" acts, and a zero or negative shortfall
		/// buys nothing. With enough gems it logs the purchase, buys the shortfall and then
		/// advances the task. Without enough gems it opens the gem purchase panel.
		/// </summary>
		private void ConfirmGemBuyItem(ButtonClickMessage message)
        {
            Unsubscribe(_onButtonClickedToken);
            if (message.ButtonAction == "Confirm")
            {
                if(UserModel.CanSpendGem(_requireGem))
				{
					if(_remainQuantity > 0)
					{
						if(QuestItemRequirement != null)
						{
							// The statistics calls are queued onto the main thread, while the
							// purchase below runs right away without waiting for them. Example
							// event: a shortfall of 3 for quest 12 logs
							// "buy_3_<sprite>_for_task_in_quest_12".
							InvokeOnMainThread(() => {
								IStatisticsService.LogGemUse(StatisticsService.GemAction.buyAll, _requireGem, "quest_task", 0, Item.ItemSpriteName, string.Empty);
                            	IStatisticsService.LogIapActionSequence("gem", 0, "buy_" + _remainQuantity.ToString() + "_" + Item.ItemSpriteName + "_for_task_in_quest_" + QuestItemRequirement.QuestId, Item.BuyGem * _remainQuantity, string.Empty);
							});
							UserModel.BuyItemWithGem(Item.ItemId, _remainQuantity);
							// The parent panel closes only when the purchase lets the quest
							// finish; this check passes false as its second argument.
							if(UserModel.CanFinishUserQuest(QuestItemRequirement.QuestId, false))
							{
								Parent.CloseCommand.Execute(null);
							}
							// For consume tasks the bought items are delivered at once, so buy-all
							// completes the hand-over in one step instead of requiring a separate
							// Give.
							if(QuestItemRequirement.Consume)
							{
								UserModel.UpdateUserQuestItemRequirement(QuestItemRequirement.QuestItemRequirementId);
							}
						}
						else
						{
                            // The dynamic path closes the parent panel unconditionally and reports
                            // the purchase to the dynamic quest using the stored DynamicQuestType
                            // and the full RequireQuantity.
                            InvokeOnMainThread(() => {
							    IStatisticsService.LogIapActionSequence("gem", 0, "buy_" + _remainQuantity.ToString() + "_" + Item.ItemSpriteName + "_for_task_in_dynamic_quest", Item.BuyGem * _remainQuantity, string.Empty);
                            });
							UserModel.BuyItemWithGem(Item.ItemId, _remainQuantity);
							Parent.CloseCommand.Execute(null);
							UserModel.UpdateUserDynamicQuestByType(DynamicQuestType, Item.ItemId, RequireQuantity);
						}
					}
                }
                else
                {
                    // Asks for only the missing gems. Example: a cost of 9 with 4 held requests 5.
                    var parameters = new IapProductPanelViewModel.Parameters
                    {
                        GemAmount = _requireGem - UserModel.UserData.UserGem,
                        ActionType = "buy_all_item",
                        SelectedProductType = "gem",
                        UpdateUIProcess = false                            
                    };
					ShowViewModel<IapProductPanelViewModel>(parameters, false);
                }
            }
        }
    }
}
