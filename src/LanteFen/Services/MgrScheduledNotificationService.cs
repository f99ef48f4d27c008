/*
 * Wraps another IScheduledNotificationService with the game's own plan of local notifications.
 * ScheduleNotifications cancels everything pending. If a UserModel can be resolved, it gathers the
 * finish times of running builds, upgrades and factory crafts into hour bands set by
 * TimeSlotStartTimes, keeping at most one notification per band. It then queues a fixed set of
 * reminders counted in days. Texts are picked at random from a list for each kind, and each list
 * here holds one text. Every notification goes through ScheduleNotification, which traces it and
 * forwards it to the wrapped service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cirrious.CrossCore;
using LanteFen.Models;
using LanteFen.Models.DB;

namespace LanteFen.Services
{
    public class MgrScheduledNotificationService : EvdaFen.Services.ScheduledNotification.IScheduledNotificationService
    {
		private readonly System.Random Random = new System.Random();
		
		/// <summary>
		/// Keys are looked up by the AddFor methods; in each text {0} is the structure or item
		/// name, and {1}, for ItemCrafted, is the factory name.
		/// </summary>
		private static readonly IDictionary<string, IList<string>> TimeSlotNotifications
			= new Dictionary<string, IList<string>>()
			{
				{
					"StructureBuilt", new string[]
					{
						"{0} ready. Your guests can't wait!"
					}
				},
				{
					"StructureUpgraded", new string[]
					{
						"{0} upgraded. Your guests can't wait!"
					}
				},
				{
					"ItemCrafted", new string[]
					{
						"{0} is ready at the the {1}. Come pick it up!"
					}
				}
			};

		/// <summary>
		/// Band starts in hours: band i covers the hours from TimeSlotStartTimes[i] up to the next
		/// start, and the last band is open-ended from 120 hours.
		/// </summary>
		private static readonly int[] TimeSlotStartTimes = new int[]
		{ 0, 1, 3, 6, 12, 24, 36, 48, 96, 120 };

		private class TimeSlot
		{
			public int SecondsFromNow = 0;

			public string NotificationText = string.Empty;
			
			public int SlotIndex
			{
				get
				{
					int hoursFromNow = SecondsFromNow / 3600;
					
					int index;
					// Stops at the first start past the hour count, which integer division has
					// truncated. For 7200 seconds, hour 2 passes start 1 but not start 3, so band
					// 1 is returned. 138 hours runs to the end and returns band 9, and any hour
					// count below 1 gives band 0.
					for (index = 1; index < TimeSlotStartTimes.Length && TimeSlotStartTimes[index] <= hoursFromNow; ++index)
					{
						
					}
					
					return index - 1;
				}
			}
		}

		/// <summary>
		/// Keys are days from now, which ScheduleDefaultNotifications turns into seconds; 720 days
		/// is 62,208,000 seconds, which fits in an int.
		/// </summary>
		private static readonly IDictionary<int, IList<string>> DefaultNotifications
			= new Dictionary<int, IList<string>>()
			{
				{
					1, new string[]
					{
						"Paradise is calling, you coming?"
					}
				},
				{
					2, new string[]
					{
						"Everyone's thirsty! Come back to Paradise."
					}
				},
				{
					4, new string[]
					{
						"Jon is stuck again, head over and help him!"
					}
				},
				{
					6, new string[]
					{
						"Guests have requests! Come back to the resort!"
					}
				},
				{
					7, new string[]
					{
						"Guests want to meet you, come back to Paradise!"
					}
				},
				{
					14, new string[]
					{
						"It's lonely in Paradise, Come to the island!"
					}
				},
				{
					30, new string[]
					{
						"Feel like Paradise, Come to the island!"
					}
				},
				{
					60, new string[]
					{
						"New items available at the resort!"
					}
				},
				{
					90, new string[]
					{
						"Fabulous facilities are waiting for you!"
					}
				},
				{
					180, new string[]
					{
						"A celebrity wants to visit your island!"
					}
				},
				{
					360, new string[]
					{
						"Ready to host a royal wedding on the island?"
					}
				},
				{
					720, new string[]
					{
						"Paradise is looking for you!"
					}
				}
			};
		
		private EvdaFen.Services.ScheduledNotification.IScheduledNotificationService NotificationService { get; set; }
		
		public MgrScheduledNotificationService(EvdaFen.Services.ScheduledNotification.IScheduledNotificationService notificationService)
        {
            NotificationService = notificationService;
        }
		
		public void ScheduleNotification(int secondsFromNow, string text, string action = "")
		{
			Mvx.TaggedTrace(this.GetType().Name, "{0} {1}", secondsFromNow, text);
			NotificationService.ScheduleNotification(secondsFromNow, text, string.Empty);
		}

		public void CancelNotifications()
		{
			Mvx.TaggedTrace(this.GetType().Name, "CancelNotifications");
			NotificationService.CancelNotifications();
			Mvx.TaggedTrace(this.GetType().Name, "CancelNotifications Completed");
		}

		/// <summary>
		/// Cancelling first means a repeated call replaces the whole schedule rather than adding
		/// duplicates.
		/// </summary>
		public void ScheduleNotifications()
		{
			Mvx.TaggedTrace(this.GetType().Name, "ScheduleNotifications");

			NotificationService.CancelNotifications();

			UserModel userModel;
			// Without a registered UserModel, only the reminders counted in days are scheduled.
			if (Mvx.TryResolve(out userModel))
			{
				ScheduleTimeSlotNotifications(userModel);
			}
			ScheduleDefaultNotifications();
			Mvx.TaggedTrace(this.GetType().Name, "ScheduleNotifications Completed");
		}

		private void ScheduleTimeSlotNotifications(UserModel userModel)
		{
			Mvx.TaggedTrace(this.GetType().Name, "ScheduleTimeSlotNotifications");

			TimeSlot[] timeSlots = new TimeSlot[TimeSlotStartTimes.Length];

			// Order matters: AddTimeSlot keeps the first entry for a band, so builds win over
			// upgrades, and upgrades over crafts.
			AddForStructureBuilt(userModel, timeSlots);
			AddForStructureUpgraded(userModel, timeSlots);
			AddForItemCrafted(userModel, timeSlots);

			// Starts at 1, so anything finishing within the first hour, band 0, is never
			// scheduled.
			for (int i = 1; i < timeSlots.Length; ++i)
			{
				var timeSlot = timeSlots[i];
				if (timeSlot == null)
				{
					continue;
				}
				ScheduleNotification(timeSlot.SecondsFromNow, timeSlot.NotificationText);
			}
			Mvx.TaggedTrace(this.GetType().Name, "ScheduleTimeSlotNotifications Completed");
		}

		/// <summary>
		/// Leaves a band that is already filled as it is, so later timers in the same band are
		/// dropped.
		/// </summary>
		private static void AddTimeSlot(IList<TimeSlot> timeSlots, TimeSlot timeSlot)
		{
			var index = timeSlot.SlotIndex;
			if (timeSlots[timeSlot.SlotIndex] == null)
			{
				timeSlots[timeSlot.SlotIndex] = timeSlot;
			}
		}

		private void AddForStructureBuilt(UserModel userModel, IList<TimeSlot> timeSlots)
		{
			float now = userModel.CurrentGameTime;
			// Only build entries still running at the current game time are taken; finished ones
			// would give a delay of zero or less.
			var entriesInQueue = userModel.UserStructureList.Where(x => x.ProcessType == "build" && x.ProcessEndGameTime > now).ToList();
			
			var notificationTexts = TimeSlotNotifications["StructureBuilt"];

			foreach (UserStructure userStructure in entriesInQueue)
			{
				Mvx.TaggedTrace(this.GetType().Name, "AddForStructureBuilt userStructure={0}, structure={1}", userStructure.UserStructureId, userStructure.StructureId);
				// The delay is the end time minus now, truncated to a whole number, and SlotIndex
				// reads it as seconds.
				var timeSlot = new TimeSlot
					{
						SecondsFromNow = (int)(userStructure.ProcessEndGameTime - now),
						NotificationText = string.Format(notificationTexts[Random.Next(notificationTexts.Count)], userModel.GetStructure(userStructure.StructureId).StructureName) 
					};
				AddTimeSlot(timeSlots, timeSlot);
			}
		}
		
		private void AddForStructureUpgraded(UserModel userModel, IList<TimeSlot> timeSlots)
		{
			float now = userModel.CurrentGameTime;
			var entriesInQueue = userModel.UserStructureList.Where(x => x.ProcessType == "upgrade" && x.ProcessEndGameTime > now).ToList();

			var notificationTexts = TimeSlotNotifications["StructureUpgraded"];

			foreach (UserStructure userStructure in entriesInQueue)
			{
				Mvx.TaggedTrace(this.GetType().Name, "AddForStructureUpgraded userStructure={0}, structure={1}", userStructure.UserStructureId, userStructure.StructureId);
				var timeSlot = new TimeSlot
					{
						SecondsFromNow = (int)(userStructure.ProcessEndGameTime - now),
						NotificationText = string.Format(notificationTexts[Random.Next(notificationTexts.Count)], userModel.GetStructure(userStructure.StructureId).StructureName)
					};
				AddTimeSlot(timeSlots, timeSlot);
			}
		}
		
		private void AddForItemCrafted(UserModel userModel, IList<TimeSlot> timeSlots)
		{
			float now = userModel.CurrentGameTime;
			var notificationTexts = TimeSlotNotifications["ItemCrafted"];

			// Go through each factory that is crafting.
			foreach (UserStructure userStructure in userModel.UserStructureList)
			{
				var structure = userModel.GetStructure(userStructure.StructureId);
				if (structure.StructureType == "factory")
				{
					var slotList = userModel.GetUserFactorySlotListForStructure(userStructure.UserStructureId);
					// Keeps list order, so waiting slots are taken to run one after another behind
					// the earlier ones.
					var crafting = slotList.Where(x => x.Status == "started" || x.Status == "waiting").ToList();

                    // Running total of queue time: each item's notification fires once the items
                    // before it and its own period are done. A started slot ending in 600 gives
                    // 600, then a waiting recipe of 3000 gives 3600, which is band 1.
                    int durationSoFar = 0;
					for (int i = 0; i < crafting.Count; i++)
					{
						var userFactorySlot = crafting[i];
						
						int period = 0;
						if (userFactorySlot.Status == "started")
						{
							period = (int)(userFactorySlot.EndGameTime - now);
						}
						else if (userFactorySlot.ItemId > 0)
						{
							period = userModel.GetItemCraftRecipe(userFactorySlot.ItemId).CraftPeriod;
						}
						
						// A period of zero or less adds nothing and leaves the total unchanged. It
						// comes from a waiting slot with no positive item id, or from a started
						// slot already past its end.
						if (period > 0)
						{
							int notificationTime = durationSoFar + period;
							var timeSlot = new TimeSlot
							{
								SecondsFromNow = notificationTime,
								NotificationText = string.Format(notificationTexts[Random.Next(notificationTexts.Count)], userModel.GetItem(userFactorySlot.ItemId).ItemName, structure.StructureName)
							};
							AddTimeSlot(timeSlots, timeSlot);

							durationSoFar = notificationTime;
						}
					}
				}
			}
		}

		private void ScheduleDefaultNotifications()
		{
			Mvx.TaggedTrace(this.GetType().Name, "ScheduleDefaultNotifications");
			foreach (var defaultNotification in DefaultNotifications)
			{
				// Days to seconds: key 7 gives 7 × 86400 = 604800.
				int secondsFromNow = defaultNotification.Key * (3600 * 24);
				IList<string> texts = defaultNotification.Value;
				string text = texts[Random.Next(texts.Count)];
				ScheduleNotification(secondsFromNow, text);
			}
			Mvx.TaggedTrace(this.GetType().Name, "ScheduleDefaultNotifications Completed");
		}
	}
}
