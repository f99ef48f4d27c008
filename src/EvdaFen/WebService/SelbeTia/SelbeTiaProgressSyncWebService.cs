using EvdaFen.Net.Datamodel;

namespace EvdaFen.WebService.SelbeTia
{
    /// <summary>
    /// SelbeTiaProgressSyncWebService
    /// </summary>
    class SelbeTiaProgressSyncWebService : EvdaFen.Net.Datamodel.DataModel
    {
        /// <summary>
        /// Initializes a new instance of the SelbeTiaProgressSyncWebService class
        /// </summary>
        public SelbeTiaProgressSyncWebService()
            : base("EvdaFen_SelbeTia_SelbeTiaProgressSync", string.Empty, "actionUpdateProgress:user_id,app,source_path")
        {
        }

        /// <summary>
        /// ActionUpdateProgress
        /// </summary>
        /// <param name="user_id">User id</param>
        /// <param name="app">App</param>
        /// <param name="source_path">Source path</param>
        /// <param name="jsonResponseHandler">JsonResponseHandler</param>
        /// <returns>DataModelRequest</returns>
        public DataModelRequest ActionUpdateProgress(object user_id, object app, object source_path, DataModel.JsonResponseHandler jsonResponseHandler)
        {
            // An empty field list is passed to the base constructor, so this service has only this
            // action.
            var conditions = new DataModel.Conditions();
            conditions.Add("user_id", user_id);
            conditions.Add("app", app);
            // All three keys are always added, matching the actionUpdateProgress entry in the
            // constructor list.
            conditions.Add("source_path", source_path);
            return ActionUpdateProgress(conditions, jsonResponseHandler);
        }

        /// <summary>
        /// ActionUpdateProgress
        /// </summary>
        /// <param name="conditions">Conditions</param>
        /// <param name="jsonResponseHandler">JsonResponseHandler</param>
        /// <returns>DataModelRequest</returns>
        public DataModelRequest ActionUpdateProgress(DataModel.Conditions conditions, DataModel.JsonResponseHandler jsonResponseHandler)
        {
            // The reply comes back through a JSON handler.
            return GetModelRequest("actionUpdateProgress", jsonResponseHandler, conditions);
        }
    }
}
