using System;
using System.Collections;
using System.Globalization;

using UnityEngine;

using EvdaFen.Net.Datamodel;
using EvdaFen.Net.Protocol;
using EvdaFen.WebService.SelbeTia;

namespace EvdaFen.SelbeTia.Announcement
{
    /// <summary>
    /// Fetches the announcements newer than the last one received and hands on the newest.
    /// </summary>
    public static class AnnouncementSystem
    {
        public delegate void AnnouncementCallback(bool success, AnnouncementData data);

        /// <summary>
        /// The id of the newest announcement received, so each one is handed on once.
        /// </summary>
        private const string MaxAnnouncementIdKey = "selbetia_max_announcement_id";

        /// <summary>
        /// The callback runs on the thread that read the answer: success is false when there is
        /// no new announcement or the request failed.
        /// </summary>
        public static void GetAnnouncement(string appId, string version, AnnouncementCallback callback)
        {
            // Defaults to 0 when no id has been stored yet.
            int maxAnnouncementId = PlayerPrefs.GetInt(MaxAnnouncementIdKey, 0);

            AnnouncementSystemWebService webService = new AnnouncementSystemWebService();
            webService.ActionGetAnnouncement(version, appId, Application.platform.ToString(), maxAnnouncementId,
                (JsonResponse jsonResponse, DataModelRequest request) =>
                {
                    // The highest id wins, not the last item: ids 5, 9, 7 give 9, and on a tie the
                    // first one seen stays.
                    AnnouncementData newest = null;
                    Hashtable data = jsonResponse.DataAsHashtable;
                    ArrayList list = data == null ? null : data["announcements"] as ArrayList;
                    if (list != null)
                    {
                        foreach (object item in list)
                        {
                            AnnouncementData announcement = Parse(item as Hashtable);
                            if (announcement != null && (newest == null || announcement.Id > newest.Id))
                            {
                                newest = announcement;
                            }
                        }
                    }
                    if (newest != null)
                    {
                        // Written only when an announcement came, so an empty answer keeps the old
                        // id.
                        PlayerPrefs.SetInt(MaxAnnouncementIdKey, newest.Id);
                        PlayerPrefs.Save();
                    }
                    callback(newest != null, newest);
                })
                .OnError((string error, DataModelRequest request) =>
                {
                    callback(false, null);
                })
                .Commit();
        }

        /// <summary>
        /// Reads {"announcement_id", "title", "message", "has_close_button", "buttons"}; buttons
        /// is a list (or JSON text of one) of {"title", "link"}.
        /// </summary>
        private static AnnouncementData Parse(Hashtable item)
        {
            if (item == null)
            {
                return null;
            }
            // A missing or unreadable id becomes 0, and fractions are cut toward zero, so 3.7
            // gives 3.
            int id = (int)ToDouble(item["announcement_id"]);
            object close = item["has_close_button"];
            // A bool is used as it is; otherwise any nonzero number, such as 1 or "1", means true,
            // and a missing value reads as 0, so false.
            bool hasCloseButton = close is bool ? (bool)close : ToDouble(close) != 0;
            AnnouncementData announcement = new AnnouncementData(id, item["title"] as string, item["message"] as string, hasCloseButton);

            object buttons = item["buttons"];
            // The button list may come as JSON text; it is decoded once and then read as a list.
            if (buttons is string)
            {
                buttons = MiniJSON.jsonDecode((string)buttons);
            }
            if (buttons is ArrayList)
            {
                foreach (object b in (ArrayList)buttons)
                {
                    Hashtable button = b as Hashtable;
                    if (button != null)
                    {
                        // A missing link becomes the empty string; a missing title stays null.
                        announcement.AddButton(new AnnouncementButtonData(button["title"] as string, (button["link"] as string) ?? string.Empty));
                    }
                }
            }
            return announcement;
        }

        private static double ToDouble(object value)
        {
            if (value is double)
            {
                return (double)value;
            }
            double d;
            // Other values are turned to text and parsed with the invariant culture, so "2.5"
            // reads the same in every locale; null or non-numeric text gives 0.
            return double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }
    }
}
