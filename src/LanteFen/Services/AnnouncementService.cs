/*
 * Requests the announcement for this app's id and version through AnnouncementSystem and keeps the
 * answer in a bindable property. GetAnnouncement starts the request, and the callback
 * OnGetAnnouncement stores the data, or null on failure. The property setter raises a change
 * notification so that bound views update.
 */
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore;

using EvdaFen.SelbeTia.Announcement;

namespace LanteFen.Services
{		
	public class AnnouncementService : MvxNotifyPropertyChanged
	{
		private AnnouncementData _announcementData;
	
		public AnnouncementService()
		{
		}
		
		public AnnouncementData AnnouncementData
		{
			get { return this._announcementData; }
			set 
			{ 
				this._announcementData = value; 
				
				this.RaisePropertyChanged (() => AnnouncementData);
			}
		}
		
		/// <summary>
		/// Return retrieved announcement data even not new
		/// </summary>
		/// <returns>The last retrieved announcement data.</returns>
		public AnnouncementData GetAnnouncementData()
		{
			return AnnouncementData;
		}
		
		public void GetAnnouncement()
		{
			string appId = EvdaFenApplicationDetails.CurrentDetails.AppId;
			string version = EvdaFenApplicationDetails.CurrentDetails.ApplicationVersion;
			
			Mvx.TaggedTrace(this.GetType().Name, "GetAnnouncement");
			Mvx.TaggedTrace(this.GetType().Name, "AppId={0} Version={1}", appId, version);
			
			AnnouncementSystem.GetAnnouncement(appId, version, OnGetAnnouncement);
		}
		
		private void OnGetAnnouncement(bool success, AnnouncementData data)
		{
			// Content is only read on success, so a failed call may hand back null data without
			// this trace throwing.
			Mvx.TaggedTrace(this.GetType().Name, "Success={0} content={1}", success, success ? data.Content : "None");
			
			this.AnnouncementData = success ? data : null;
			Mvx.TaggedTrace(this.GetType().Name, "GetAnnouncement Completed");			
		}
	}
}
