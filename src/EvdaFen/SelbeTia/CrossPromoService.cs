/*
 * Wraps the SelbeTiaQuest cross-promotion calls and the QuestManager quest lists behind one
 * instance that holds the session token. Init must finish first: its delegate stores the token,
 * and every server call except ResetCrossPromoQuest returns without doing anything, and without
 * invoking its callback, while the token is empty. The list getters read QuestManager.Instance
 * directly and do not need the token. Database attach and detach go through GlobalData; detach is
 * static, so it can run without an instance.
 */
#define EVDAFEN_DEBUG_TRACE

using System;
using System.Collections.Generic;

using UnityEngine;

using SelbeTia;
using SelbeTia.Datas.Quests;
using SelbeTia.Models.DB;

namespace EvdaFen.SelbeTia
{
    public class CrossPromoService
    {
        /// <summary>
        /// Empty until Init's delegate runs; each token guard below tests it.
        /// </summary>
        private string token = string.Empty;

        #region Cross public methods

        public CrossPromoService()
        {

        }

        public void InitSelbetiaDB()
        {
            GlobalData.InitSelbeTiaDB();
        }

        /// <summary>
        /// 互推初始化
        /// </summary>
        public void Init(string deviceUniqueId, string bundleIdentifier, bool withQuestState, Action callback = null)
        {
            // The token arrives only through this delegate, and the optional callback runs after
            // it is stored, so quest calls made inside that callback already see the token.
            SelbeTiaQuest.Init2(deviceUniqueId, 1, bundleIdentifier, "0", withQuestState, delegate(string token)
            {
                EvdaFenDebugTrace.Trace("Found you cross promote token:" + token);

                this.token = token;
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// 获得所有互推任务
        /// </summary>
        public void SetupFullQuestList(Action callback)
        {
            // With no token yet, the callback is never called, so a caller waiting on it gets no
            // notice.
            if (!string.IsNullOrEmpty(token))
            {
                SelbeTiaQuest.GetQuestState(token, callback);
            }
        }

        /// <summary>
        /// 接受任务
        /// </summary>
        public void AcceptQuest(int iqid, Action<bool> callback)
        {
            if (!string.IsNullOrEmpty(token))
            {
                SelbeTiaQuest.AcceptCrossPromoQuest(token, iqid, callback);
            }
        }

        /// <summary>
        /// 结束任务
        /// </summary>
        public void FinishQuest(int iqid, Action<bool> callback)
        {
            if (!string.IsNullOrEmpty(token))
            {
                // The wrapper forwards the success flag unchanged to the caller's callback.
                SelbeTiaQuest.FinishCrossPromoQuest(token, iqid, delegate(bool success)
                {
                    callback(success);
                });
            }
        }

        /// <summary>
        /// 领取任务奖励
        /// </summary>
        public void RewardQuest(int iqid, Action<bool> callback)
        {
            if (!string.IsNullOrEmpty(token))
            {
                SelbeTiaQuest.RewardCrossPromoQuest(token, iqid, callback);
            }
        }

        public List<ClientQuestData> GetFullQuestList()
        {
            // Differs from GetInitialQuestList only in passing true instead of false.
            return QuestManager.Instance.GetQuestList(true);
        }

        public List<ClientQuestData> GetInitialQuestList()
        {
            return QuestManager.Instance.GetQuestList(false);
        }

        public List<ClientQuestData> GetAcceptedQuestList(bool needFilter = true)
        {
            return QuestManager.Instance.GetAcceptedQuestList(needFilter);
        }

        public List<ClientQuestData> GetCompletedQuestList()
        {
            return QuestManager.Instance.GetCompletedQuestList();
        }

        public void FinishEvent(CrossPromoEventState state, int event_value, Action<bool> callback)
        {
            if (!string.IsNullOrEmpty(token))
            {
                // The enum is sent as its integer, for example EVENT_LEVEL_UP is sent as 1.
                SelbeTiaQuest.FinishEvent(token, (int)state, event_value, callback);
            }
        }

        public void ResetCrossPromoQuest(Action callback)
        {
            // Read flags are cleared locally before the server reset. This call runs whether or
            // not a token has been received.
            ClientQuestData.ResetQuestHasRead();
            SelbeTiaQuest.ResetCrossPromoQuest(token, callback);
        }

        #endregion

        #region Static public methods

        public static void DetachSelbeTiaDB()
        {
            GlobalData.DetachSelbeTiaDB();
        }

        #endregion

        #region enum

        /// <summary>
        /// Values count up from 0 (0, 1, 2) and are sent as numbers, so reordering or inserting
        /// members changes what the server receives.
        /// </summary>
        public enum CrossPromoEventState
        {
            EVENT_FINISH_TUTORIAL = 0,
            EVENT_LEVEL_UP,
            EVENT_FINISH_TARGET_QUEST,
        }

        #endregion

       
		#region getTargetAppUrl
		
		/// <summary>
		/// 得到目标App的下载地址
		/// </summary>
		/// <returns>The target app URL.</returns>
		/// <param name="app">App.</param>
		public string GetTargetAppUrl(string app)
		{
			var targetApp = AppsPriorityManager.Instance.GetAppsInfoByName(app);
			// The Android path is returned whatever platform is running.
			return targetApp.AndroidPath;
		}
		
		
		#endregion
		
    }
}
