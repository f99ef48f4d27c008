/*
 * Wraps the one remote action, actionGetAnnouncement, whose four keys are declared in the base
 * constructor call. The typed overload puts its arguments into a new Conditions in the declared
 * order and hands it to the Conditions overload. That overload passes the action name, handler and
 * conditions to GetModelRequest.
 */
using EvdaFen.Net.Datamodel;

namespace EvdaFen.WebService.SelbeTia
{
	internal class AnnouncementSystemWebService : DataModel
	{
		public AnnouncementSystemWebService()
			: base("EvdaFen_SelbeTia_AnnouncementSystem", string.Empty,
				"actionGetAnnouncement:version,appId,platform,maxAnnouncementId"
			)
		{
		}

		/** This method invokes service Function:GetAnnouncement */
		public DataModelRequest ActionGetAnnouncement(
				object version = null,
				object appId = null,
				object platform = null,
				object maxAnnouncementId = null,
				DataModel.JsonResponseHandler jsonResponseHandler = null)
		{
			// No argument is skipped for being null; each of the four keys goes to Add.
			Conditions cond = new Conditions();
			cond.Add("version", version);
			cond.Add("appId", appId);
			cond.Add("platform", platform);
			cond.Add("maxAnnouncementId", maxAnnouncementId);

			DataModelRequest request = ActionGetAnnouncement(cond, jsonResponseHandler);

			return request;
		}

		/** This method invokes service Function:GetAnnouncement */
		public DataModelRequest ActionGetAnnouncement(
				Conditions conditions,
				DataModel.JsonResponseHandler jsonResponseHandler)
		{
			DataModelRequest request = GetModelRequest("actionGetAnnouncement", jsonResponseHandler, conditions);

			return request;
		}
	}
}
