
/*
 * Builds requests for an upload action: the first overload packs base64 data and a file name into
 * a Conditions set, and the second hands that set to GetModelRequest under the name
 * "actionUploadFile".
 */
using EvdaFen.Net.Datamodel;

namespace EvdaFen.CustomService
{
	public class FileUploaderWebService : DataModel
	{
		/// <summary>
		/// The third base argument pairs that action name with the two parameter names the
		/// overloads add.
		/// </summary>
		public FileUploaderWebService() : base( "EvdaFen_CustomerService_FileUploader", string.Empty, "actionUploadFile:base64_data,filename" )
		{
			
		}
		public DataModelRequest ActionUploadFile( object base64_data=null, object filename=null, DataModel.JsonResponseHandler jsonResponseHandler=null )
		{
			DataModel.Conditions conditions = new DataModel.Conditions();
			conditions.Add( "base64_data", base64_data );
			conditions.Add( "filename", filename );
			return ActionUploadFile( conditions, jsonResponseHandler );
		}
		public DataModelRequest ActionUploadFile( DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler )
		{
			return GetModelRequest( "actionUploadFile", jsonResponseHandler, conditions );
		}
		
	}
}
