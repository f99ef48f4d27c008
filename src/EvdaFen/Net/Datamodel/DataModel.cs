/*
 * Keeps a named model's column headers and its actions (each with a list of argument names), and
 * caches one request object per action name. The three-string constructor parses these from text.
 * The GetModelRequest overloads create the cache on first use and hand back the same cached
 * request on later calls with that action name. On each call they set or clear the request's
 * handler and apply any conditions given.
 */
using System;
using System.Collections.Generic;

using EvdaFen.Net.Protocol;

namespace EvdaFen.Net.Datamodel {
  public class DataModel {
    public class HeaderList:List<string> {}
    public class Conditions:RequestParams {}
    public class DataModelRequestList:Dictionary<string, DataModelRequest> {}
    public class ArgumentList:List<string> {}
    public class ActionDictionary:Dictionary<string, ArgumentList> {}

    public delegate void DataMatrixHandler(DataMatrix dataMatrix, DataModelRequest dataModelRequest);
    public delegate void JsonResponseHandler(JsonResponse jsonResponse, DataModelRequest dataModelRequest);
    public delegate DataModelRequest DoAction(JsonResponseHandler jsonResponseHandler, Conditions conditions);
    public delegate DataModelRequest FindAction(DataMatrixHandler dataMatrixHandler, Conditions conditions);

    protected string name;
    protected HeaderList header;
    protected ActionDictionary actions;
    protected DataModelRequestList modelRequests;

		public DataModel():this(null) {}
		/// <summary>
		/// Empty header and action strings add nothing, so both collections stay null until the
		/// Header or Actions getter first creates them.
		/// </summary>
		public DataModel(string name):this(name, string.Empty, string.Empty) {}
		public DataModel(string name, HeaderList header):this(name, header, null) {}
		public DataModel(string name, ActionDictionary actions):this(name, null, actions) {}
		public DataModel(string name, HeaderList header, ActionDictionary actions) {
      this.name = name;
			this.header = header;
			this.actions = actions;
    }

		/// <summary>
		/// Example: header "id,name" gives [id, name], and actions "find:id,name;save:id" gives
		/// find→[id, name] and save→[id]. Parts are not trimmed. A segment without exactly one
		/// colon, such as "bad" or "a:b:c", is skipped. A repeated action name makes Dictionary.Add
		/// throw.
		/// </summary>
		public DataModel(string name, string header, string actions) {
      this.name = name;

			if ((header != null) && (header != string.Empty)) {
				foreach(string s in header.Split(',')) {
					// Going through the Header property creates the list on the first add.
					Header.Add(s);
        }
      }

			if ((actions != null) && (actions != string.Empty)) {
				foreach(string a in actions.Split(';')) {
					string[] x = a.Split(':');
					if (x.Length == 2) {
						string k = x[0];
						string[] parms = x[1].Split(',');
						ArgumentList v = new ArgumentList();
						foreach(string p in parms) {
							v.Add(p);
            }
            Actions.Add(k, v);
          }
        }
      }
    }

		public string Name {
			get { return name; }
			set { name = value; }
    }

		/// <summary>
		/// The lazy getter never returns null. Assigning null just makes the next get build a fresh
		/// empty list.
		/// </summary>
		public HeaderList Header {
			get {
				if (header == null) {
          header = new HeaderList();
        }
        return header;
      }
			set {
        header = value;
      }
    }

		public ActionDictionary Actions {
			get {
				if (actions == null) {
          actions = new ActionDictionary();
        }
        return actions;
      }
			set {
        actions = value;
      }
    }

    public virtual Type GetRowType() {
			return typeof(DataMatrix.Row);
    }

		/// <summary>
		/// Returns null for an unknown action name instead of throwing.
		/// </summary>
		public ArgumentList GetActionArguments(string actionName) {
			if (Actions.ContainsKey(actionName)) {
				return Actions[actionName];
      }
			return null;
    }

		public DataModelRequest GetModelRequest(string actionName, Conditions conditions) {
      if (modelRequests == null) {
				modelRequests = new DataModelRequestList();
      }

      // The cached request is reused and NoHandler is called on it, so callers asking for the same
      // action share one object.
      if (modelRequests.ContainsKey(actionName)) {
				modelRequests[actionName].NoHandler();
			} else {
				modelRequests[actionName] = new DataModelRequest(this, actionName);
      }

      // With null conditions, Parameters is not called, so a reused request keeps whatever
      // parameters earlier calls set.
      if (conditions != null) {
				modelRequests[actionName].Parameters (conditions);
      }
		
      return modelRequests[actionName];
    }

		public DataModelRequest GetModelRequest(string actionName, JsonResponseHandler jsonResponseHandler, Conditions conditions) {
      if (modelRequests == null) {
				modelRequests = new DataModelRequestList();
      }

      // An existing request for this action gets the new handler through Handler rather than being
      // replaced.
      if (modelRequests.ContainsKey(actionName)) {
				modelRequests[actionName].Handler(jsonResponseHandler);
			} else {
				modelRequests[actionName] = new DataModelRequest(this, actionName, jsonResponseHandler);
      }

      if (conditions != null) {
				modelRequests[actionName].Parameters (conditions);
      }
		
      return modelRequests[actionName];
    }

		public DataModelRequest GetModelRequest(string actionName, DataMatrixHandler dataMatrixHandler, Conditions conditions) {
      if (modelRequests == null) {
				modelRequests = new DataModelRequestList();
      }

      // Same reuse rule as above, but for a DataMatrixHandler.
      if (modelRequests.ContainsKey(actionName)) {
				modelRequests[actionName].Handler(dataMatrixHandler);
			} else {
				modelRequests[actionName] = new DataModelRequest(this, actionName, dataMatrixHandler);
      }

      if (conditions != null) {
				modelRequests[actionName].Parameters (conditions);
      }
		
      return modelRequests[actionName];
    }
  }
}
