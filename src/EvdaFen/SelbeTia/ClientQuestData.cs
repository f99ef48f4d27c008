using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

using SelbeTia;
using SelbeTia.Models.DB;

namespace EvdaFen.SelbeTia
{
    /// <summary>
    /// One cross-promotion quest as the game shows it: the stored quest, the state this device
    /// holds for it and the name of the app it is done in. The quest's JSON columns read:
    /// button_json {"quest_title", "quest_desc", "quest_avatar", "task_title", "task_desc",
    /// "task_avatar"}, reward_json {"coins", "gems"}, and each slide column a list of
    /// {"title", "content", "avatar", "animation"}.
    /// </summary>
    public class ClientQuestData
    {
        private const string HasReadKey = "selbetia_quest_has_read_";

        public ClientQuestData(InitialQuest quest, string questState, string targetApps)
        {
            QuestId = quest.QuestId;
            TargetClientQuestId = quest.TargetClientQuestId;
            QuestState = questState;
            TargetApps = targetApps;

            Hashtable button = GlobalData.GetJsonData(quest.ButtonJson) ?? new Hashtable();
            QuestTitle = button["quest_title"] as string ?? string.Empty;
            QuestDesc = button["quest_desc"] as string ?? string.Empty;
            QuestAvatarIcon = button["quest_avatar"] as string ?? string.Empty;
            TaskTitle = button["task_title"] as string ?? string.Empty;
            TaskDesc = button["task_desc"] as string ?? string.Empty;
            TaskAvatarIcon = button["task_avatar"] as string ?? string.Empty;

            Hashtable reward = GlobalData.GetJsonData(quest.RewardJson) ?? new Hashtable();
            RewardCoins = ToInt(reward["coins"]);
            RewardGems = ToInt(reward["gems"]);

            OpeningSlideList = ParseSlides(quest.OpeningSlideJson);
            ClosingSlideList = ParseSlides(quest.ClosingSlideJson);
            GreetingSlideList = ParseSlides(quest.GreetingSlideJson);
            FarewellSlideList = ParseSlides(quest.FarewellSlideJson);
        }

        #region Properities

        public int QuestId { get; private set; }

        public int TargetClientQuestId { get; private set; }

        /// <summary>
        /// "not_accepted", "accepted", "completed" or "rewarded".
        /// </summary>
        public string QuestState { get; private set; }

        /// <summary>
        /// The name of the app the quest is done in (NewAppsPriority.AppName).
        /// </summary>
        public string TargetApps { get; private set; }

        public string QuestTitle { get; private set; }

        public string QuestDesc { get; private set; }

        public string QuestAvatarIcon { get; private set; }

        public string TaskTitle { get; private set; }

        public string TaskDesc { get; private set; }

        public string TaskAvatarIcon { get; private set; }

        public int RewardCoins { get; private set; }

        public int RewardGems { get; private set; }

        public List<CrossPromoSlide> OpeningSlideList { get; private set; }

        public List<CrossPromoSlide> ClosingSlideList { get; private set; }

        public List<CrossPromoSlide> GreetingSlideList { get; private set; }

        public List<CrossPromoSlide> FarewellSlideList { get; private set; }

        /// <summary>
        /// Kept on this device, so it outlives the quest list it was read from.
        /// </summary>
        public bool HasRead
        {
            get
            {
                return PlayerPrefs.GetInt(HasReadKey + QuestId, 0) == 1;
            }

            set
            {
                PlayerPrefs.SetInt(HasReadKey + QuestId, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        #endregion

        /// <summary>
        /// Clears the read flag of every stored quest.
        /// </summary>
        public static void ResetQuestHasRead()
        {
            if (GlobalData.Connection == null)
            {
                return;
            }

            foreach (InitialQuest quest in GlobalData.Connection.Table<InitialQuest>())
            {
                PlayerPrefs.SetInt(HasReadKey + quest.QuestId, 0);
            }
            PlayerPrefs.Save();
        }

        private static List<CrossPromoSlide> ParseSlides(string json)
        {
            List<CrossPromoSlide> slides = new List<CrossPromoSlide>();
            ArrayList list = MiniJSON.jsonDecode(json) as ArrayList;
            if (list != null)
            {
                foreach (object item in list)
                {
                    Hashtable slide = item as Hashtable;
                    if (slide != null)
                    {
                        slides.Add(new CrossPromoSlide {
                            Title = slide["title"] as string ?? string.Empty,
                            Content = slide["content"] as string ?? string.Empty,
                            Avatar = slide["avatar"] as string ?? string.Empty,
                            AnimationSet = slide["animation"] as ArrayList
                        });
                    }
                }
            }
            return slides;
        }

        private static int ToInt(object value)
        {
            double d;
            if (value is double)
            {
                return (int)(double)value;
            }
            return double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
        }
    }
}
