/*
 * Keeps the session identifier in the PHPSESSID cookie, so the session counts as started exactly
 * when that cookie holds a non-empty value. Init and Stop clear the cookie and Start stores a
 * given id; nothing else in this class writes it. KeepAlive, Login and Logout each send one
 * "protocol_session" request whose "action" parameter selects the operation, passing an optional
 * callback through. None of those three changes the cookie here.
 */
using System;
using EvdaFen.Net.Protocol;

namespace EvdaFen.Net.Service
{
    /// <summary>
    /// 会话服务
    /// </summary>
    public static class Session
    {
        #region SessionID
        public static string SessionId
        {
            get { 
                return Net.HttpCookie.Get("PHPSESSID");
            }
			private set { 
                Net.HttpCookie.Set("PHPSESSID", value); 
			}
        }
        /// <summary>
        /// Null and empty both count as not started, so clearing with String.Empty in Init or Stop
        /// is enough to end the session.
        /// </summary>
        public static Boolean IsSessionStarted { get { return !string.IsNullOrEmpty(SessionId); } }
        #endregion

        public static void Init()
        {
            SessionId = String.Empty;
        }

        public static void Start(string phpSessId)
        {
            SessionId = phpSessId;
        }

        public static void Stop()
        {
            SessionId = String.Empty;
        }
        
        public static void KeepAlive()
        {
            KeepAlive(null);
        }

        public static void KeepAlive(JsonResponse.CallbackHandler callbackHandler)
        {
            var param = new RequestParams();
            param.Add("action", "keepalive");

            HttpRequestControl.Protocol("protocol_session", param, callbackHandler);
        }

        public static void Login(string username, string password)
        {
            Login(username, password, null);
        }

        public static void Login(string username, string password, JsonResponse.CallbackHandler callbackHandler)
        {
            var param = new RequestParams();
            param.Add("action", "login");
            param.Add("username", username);
            param.Add("password", password);

            HttpRequestControl.Protocol("protocol_session", param, callbackHandler);
        }

        public static void Logout()
        {
            Logout(null);
        }

        public static void Logout(JsonResponse.CallbackHandler callbackHandler)
        {
            var param = new RequestParams();
            param.Add("action", "logout");

            HttpRequestControl.Protocol("protocol_session", param, callbackHandler);
        }
    }
}
