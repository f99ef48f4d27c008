/*
 * Builds a protocol-type request whose payload holds a "module" name and a "params" hashtable,
 * which is null when no parameters are given. It also exposes a response callback that can be read
 * as soon as the request exists.
 */
using System;
using UnityEngine;
using EvdaFen.Net;

namespace EvdaFen.Net.Protocol
{
    class ProtocolRequest : HeaderRequest
    {
        public ProtocolRequest(String protocolName) : this(protocolName, null, null) { }
        public ProtocolRequest(String protocolName, RequestParams param) : this(protocolName, param, null) { }
        public ProtocolRequest(String protocolName, RequestParams param, object bind, int priority = 0) : base(JsonRequestType.Protocol, bind)
        {
            Priority = priority;
            SetData("module", protocolName);
            SetData("params", param == null ? null : param.ToHashtable());
        }

        private JsonResponse.CallbackHandler jsonResponseHandler = null;
        public JsonResponse.CallbackHandler JsonResponseHandler
        {
            get
            {
                // Created on first read, so a caller that never sets a handler still gets one. It
                // returns false for a null response; otherwise it runs the response's children and
                // returns true. Assigning the property replaces it.
                if (jsonResponseHandler == null) jsonResponseHandler = (jsonResponse) => { return responseHandler(jsonResponse); };
                return jsonResponseHandler;
            }
            set { jsonResponseHandler = value; }
        }
        private bool responseHandler(JsonResponse jsonResponse)
        {
            if (jsonResponse == null) return false;

            jsonResponse.ExecuteChildren();
            return true;
        }
    }
}
