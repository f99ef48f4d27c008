using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using EvdaFen.Net.Protocol;

namespace EvdaFen.Net.Datamodel {
  /// <summary>
  /// One action of a domain model. Commit posts the conditions as form fields to
  /// {server}/datamodel/{model name}/{action}; a "success" answer goes to the json or data
  /// matrix handler, anything else (no answer, an error status, an "error" answer) to the
  /// error handler. Handlers run on a worker thread.
  /// </summary>
  public class DataModelRequest {
    public delegate void ErrorHandler(string error, DataModelRequest dataModelRequest);

    /// <summary>
    /// The commits still waiting for their answer; ResetCache forgets them and their answers
    /// are dropped.
    /// </summary>
    private static readonly HashSet<object> pendingCommits = new HashSet<object>();

    private DataModel dataModel;
    private string actionName;
    private DataModel.Conditions conditions;
    private DataModel.JsonResponseHandler jsonResponseHandler;
    private DataModel.DataMatrixHandler dataMatrixHandler;
    private ErrorHandler errorHandler;

    public DataModelRequest(DataModel dataModel, string actionName) {
      this.dataModel = dataModel;
      this.actionName = actionName;
    }

    public DataModelRequest(DataModel dataModel, string actionName, DataModel.JsonResponseHandler jsonResponseHandler):this(dataModel, actionName) {
      this.jsonResponseHandler = jsonResponseHandler;
    }

    public DataModelRequest(DataModel dataModel, string actionName, DataModel.DataMatrixHandler dataMatrixHandler):this(dataModel, actionName) {
      this.dataMatrixHandler = dataMatrixHandler;
    }

    public DataModel DataModel {
      get { return dataModel; }
    }

    public string ActionName {
      get { return actionName; }
    }

    public DataModel.Conditions Conditions {
      get { return conditions; }
    }

    public string Url {
      get { return HttpRequest.ServerPath("datamodel/" + dataModel.Name + "/" + actionName); }
    }

    /// <summary>
    /// The answer of the last commit, null until one came back.
    /// </summary>
    public JsonResponse JsonResponse { get; private set; }

    /// <summary>
    /// The failure of the last commit, null when it succeeded.
    /// </summary>
    public string Error { get; private set; }

    public DataModelRequest NoHandler() {
      jsonResponseHandler = null;
      dataMatrixHandler = null;
      errorHandler = null;
      return this;
    }

    public DataModelRequest Handler(DataModel.JsonResponseHandler jsonResponseHandler) {
      NoHandler();
      this.jsonResponseHandler = jsonResponseHandler;
      return this;
    }

    public DataModelRequest Handler(DataModel.DataMatrixHandler dataMatrixHandler) {
      NoHandler();
      this.dataMatrixHandler = dataMatrixHandler;
      return this;
    }

    public DataModelRequest OnError(ErrorHandler errorHandler) {
      this.errorHandler = errorHandler;
      return this;
    }

    public DataModelRequest Parameters(DataModel.Conditions conditions) {
      this.conditions = conditions;
      return this;
    }

    public static void ResetCache() {
      lock (pendingCommits) {
        pendingCommits.Clear();
      }
    }

    /// <summary>
    /// Sends the request. The handlers and conditions set now are the ones this commit uses,
    /// so the same request may be committed again before the answer is back.
    /// </summary>
    public DataModelRequest Commit() {
      DataModel.JsonResponseHandler onJson = jsonResponseHandler;
      DataModel.DataMatrixHandler onMatrix = dataMatrixHandler;
      ErrorHandler onError = errorHandler;
      object commit = new object();
      lock (pendingCommits) {
        pendingCommits.Add(commit);
      }

      WWWForm_Replacement form = new WWWForm_Replacement();
      if (conditions != null) {
        foreach (KeyValuePair<string, object> condition in conditions) {
          // A null condition is left out; the server reads a missing field as null.
          if (condition.Value != null) {
            form.AddField(condition.Key, ToFieldValue(condition.Value));
          }
        }
      }

      new HttpRequest(Url, form).Send(httpRequest => {
        lock (pendingCommits) {
          if (!pendingCommits.Remove(commit)) {
            return;
          }
        }
        OnAnswer(httpRequest, onJson, onMatrix, onError);
      });
      return this;
    }

    private void OnAnswer(HttpRequest httpRequest, DataModel.JsonResponseHandler onJson, DataModel.DataMatrixHandler onMatrix, ErrorHandler onError) {
      JsonResponse response = httpRequest.Bytes == null ? null : JsonResponse.Parse(httpRequest.Text);
      JsonResponse = response;

      string error = httpRequest.Error;
      if (response != null && !response.IsSuccess) {
        error = string.IsNullOrEmpty(response.Message) ? "The server answered " + response.Status : response.Message;
      } else if (error == null && response == null) {
        error = "The server's answer is not JSON";
      }
      Error = error;

      try {
        if (error != null) {
          if (onError != null) {
            onError(error, this);
          } else {
            UnityEngine.Debug.LogWarning(dataModel.Name + "." + actionName + " failed: " + error);
          }
        } else if (onJson != null) {
          onJson(response, this);
        } else if (onMatrix != null) {
          onMatrix(DataMatrix.FromData(response.Data, dataModel.GetRowType(), dataModel.Header), this);
        }
      } catch (Exception e) {
        UnityEngine.Debug.LogError(dataModel.Name + "." + actionName + " handler threw: " + e);
      }
    }

    /// <summary>
    /// Strings go as they are, numbers in invariant form, booleans as 1/0, tables and lists as
    /// JSON.
    /// </summary>
    private static string ToFieldValue(object value) {
      if (value is string) {
        return (string)value;
      }
      if (value is bool) {
        return (bool)value ? "1" : "0";
      }
      if (value is IDictionary || value is IList) {
        return MiniJSON.jsonEncode(value);
      }
      return Convert.ToString(value, CultureInfo.InvariantCulture);
    }
  }
}
