/*
 * Declares a latest-version query that returns a DataModelRequest. It takes either loose object
 * fields with a quick_check flag or a DataModel.Conditions, plus a JSON response handler.
 */
using EvdaFen.Net.Datamodel;

namespace EvdaFen.WebService
{
	public interface IUpdateServiceWebService
	{
		DataModelRequest ActionLatestVersion(object app_version, object platform, object texture_quality, object image_quality, object tag, object version_hash, bool quick_check, DataModel.JsonResponseHandler jsonResponseHandler);
		DataModelRequest ActionLatestVersion(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler);
	}
}
