/*
 * Runs a Facebook sign-in through the system browser in two steps. GetSignCode opens the OAuth
 * dialog and waits on a local HttpListener for the redirect that carries the sign code.
 * GetUserData then trades that code for an access token and uses the token to fetch the user's id
 * and first name. Both steps run as coroutines on one hidden component that is created on first
 * use, and they share a static listener. The code from GetSignCode is the input to GetUserData, so
 * the calls must come in that order, and each call reports its result through a callback.
 */
using System;
using System.Text;
using System.Collections;
using System.Reflection;
using System.Threading.Tasks;
using System.Net;
using UnityEngine;
using UnityEngine.Networking;

namespace SignAPI
{
    public class Facebook : MonoBehaviour
    {
        /// <summary>
        /// Set lazily by Instance and cleared in OnDestroy, so that the next access builds a new
        /// host object.
        /// </summary>
        private static Facebook instance;

        private const string ApiVersion = "v14.0";
        private const string AppID = "YOUR_FACEBOOK_APP_ID";
        private const string ClientSecret = "YOUR_FACEBOOK_CLIENT_SECRET";
        private const string ListenerIPAddress = "http://localhost:8561/";
        private const string GameIconUri = "https://images.example/game-icon.jpg";
        private const string CompanyIconUri = "https://images.example/game-icon.jpg";
        private const string GameName = "Surviwar.io";

        /// <summary>
        /// Shared by every call: the constructor creates it, GetSignCode restarts it for each
        /// sign-in, and OnDestroy stops it.
        /// </summary>
        private static HttpListener listener;

        private static Facebook Instance
        {
            get
            {
                // Builds the host GameObject on first access, because coroutines need a component
                // to run on. HideAndDontSave keeps that object hidden and out of saved scenes.
                if (Equals(instance, null))
                {
                    GameObject obj = new GameObject("Facebook");
                    obj.hideFlags = HideFlags.HideAndDontSave;
                    instance = obj.AddComponent<Facebook>();
                }

                return instance;
            }
        }


        public delegate void SignCodeCallback(string signCode);
        /// <summary>
        /// When the error is anything but None, the data argument is the default value, with null
        /// id and name.
        /// </summary>
        public delegate void UserDataCallback(UserResponseData userResponseData, Error error);

        [Serializable]
        public struct UserResponseData
        {
            public string id;
            public string first_name;

            /// <summary>
            /// Builds the comma list for the fields query. It walks from the last field down to
            /// index 1 and appends a comma after each, then appends field 0 with no comma. With id
            /// and first_name this gives "first_name,id".
            /// </summary>
            public static string GetFieldsString()
            {
                StringBuilder stringBuilder = new StringBuilder();
                FieldInfo[] fields = typeof(UserResponseData).GetFields();

                // The loop stops above index 0, so field 0 ends the list. With no fields at all,
                // the result is an empty string.
                for (int i = fields.Length - 1; i > 0; i--)
                {
                    stringBuilder.Append(fields[i].Name);
                    stringBuilder.Append(',');
                }

                if (fields.Length > 0)
                {
                    stringBuilder.Append(fields[0].Name);
                }

                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// The dialog redirects to the listener's address, which is how the browser hands the code
        /// back to this process.
        /// </summary>
        private static string GetCodeAPIUri() => $"https://www.facebook.com/{ApiVersion}/dialog/oauth?client_id={AppID}&redirect_uri={ListenerIPAddress}&ret=login&fbapp_pres=1&display=popup&auth_type=reauthenticate&auth_nonce=random-nonce";
        /// <summary>
        /// Under OAuth rules, the redirect_uri sent here must match the one used by the dialog, or
        /// the code exchange is refused.
        /// </summary>
        private static string GetAccessTokenAPIUri(string signCode) => $"https://graph.facebook.com/{ApiVersion}/oauth/access_token?redirect_uri={ListenerIPAddress}&client_id={AppID}&client_secret={ClientSecret}&code={signCode}";
        private static string GetUserDataAPIUri(string accessToken) => $"https://graph.fb.gg/{ApiVersion}/me?fields={UserResponseData.GetFieldsString()}&access_token={accessToken}";
        /// <summary>
        /// Written back to the browser tab after the redirect. The doubled braces escape the CSS
        /// braces inside the interpolated string.
        /// </summary>
        private static string GetResponseHTML() => $"<head><link rel='preconnect' href='https://fonts.googleapis.com'><link rel='preconnect' href='https://fonts.gstatic.com' crossorigin><link href='https://fonts.googleapis.com/css2?family=Mukta:wght@500&display=swap' rel='stylesheet'><link rel='stylesheet' href='https://cdnjs.cloudflare.com/ajax/libs/font-awesome/4.7.0/css/font-awesome.min.css'><style>.fa {{padding: 8px;font-size: 36px;width: 36px;text-align: center;text-decoration: none;}}.fa:hover{{opacity: 0.7;}}.fa-facebook {{border-radius: 10px;margin-left:20px;background: #3B5998;color: white;}}.font {{font-family: 'Mukta', sans-serif;margin: 0px;}}</style></head><body style='background-color: black;'>https://images.example/game-icon.jpg<center><div style='background-color:#1f1f1f;max-width:590px;padding-top:10px;padding-bottom:5px;'><img src='{GameIconUri}' width='315' height='250' /><img src='https://images.example/company-icon.jpg' width='250' height='250'><p class='font' style='color: #FA5C5C; font-size: 72px;'><b>{GameName}</b></p><p class='font' style='color: white; font-size: 36px;'>You signed in with Facebook<a href='#' class='fa fa-facebook'></a></p><p class='font' style='color: white; font-size: 20px;'>Please back to the game.<p></div></center></body>";

        /// <summary>
        /// None means success. Every other value names the step that failed.
        /// </summary>
        public enum Error : int
        {
            None,
            NetworkError,
            MissingAccessToken,
            MissingUserData,
        }

        [Serializable]
        public struct AccessTokenResponseData
        {
            public string access_token;
            public string token_type;
            public int expires_in;
        }

        /// <summary>
        /// Each construction replaces the shared listener with a new one bound to the redirect
        /// address. The listener is only started later, in GetSignCode.
        /// </summary>
        private Facebook()
        {
            listener = new HttpListener();
            listener.Prefixes.Add(ListenerIPAddress);
        }

        private void OnDestroy()
        {
            // Stopping the listener frees its address when the host object goes away, and clearing
            // instance lets Instance create a fresh host.
            listener.Stop();

            instance = null;
        }

        /// <summary>
        /// Both entry points return at once. The work runs across frames on the main thread, and
        /// the callback fires when it finishes.
        /// </summary>
        public static void GetUserData(string signCode, UserDataCallback callback) => Instance.StartCoroutine(GetUserDataAsync(signCode, callback));
        public static void GetSignCode(SignCodeCallback callback) => Instance.StartCoroutine(GetSignCodeAsync(callback));

        private static IEnumerator GetUserDataAsync(string signCode, UserDataCallback callback)
        {
            using UnityWebRequest request = UnityWebRequest.Get(GetAccessTokenAPIUri(signCode));
            yield return request.SendWebRequest();

            // Network failures and HTTP error statuses are both reported as NetworkError, and the
            // token step stops there.
            if (request.isNetworkError || request.isHttpError)
            {
                callback?.Invoke(default, Error.NetworkError);
                yield break;
            }
            else
            {
                AccessTokenResponseData accessTokenResponseData = JsonUtility.FromJson<AccessTokenResponseData>(request.downloadHandler.text);

                // A reply whose access_token is still null after parsing is reported as
                // MissingAccessToken, and no user request is made.
                if (Equals(accessTokenResponseData.access_token, null))
                {
                    callback?.Invoke(default, Error.MissingAccessToken);
                    yield break;
                }

                using UnityWebRequest userRequest = UnityWebRequest.Get(GetUserDataAPIUri(accessTokenResponseData.access_token));
                // The second request runs only after a token has been obtained. The nested using
                // disposes it when the coroutine ends.
                yield return userRequest.SendWebRequest();

                if (userRequest.isNetworkError || userRequest.isHttpError)
                {
                    callback?.Invoke(default, Error.NetworkError);
                    yield break;
                }

                UserResponseData userResponseData = JsonUtility.FromJson<UserResponseData>(userRequest.downloadHandler.text);

                // A missing id counts as a failed fetch even when the HTTP call itself succeeded.
                if (Equals(userResponseData.id, null))
                {
                    callback?.Invoke(default, Error.MissingUserData);
                    yield break;
                }

                // Success is reported only after both requests succeed and an id is present.
                callback?.Invoke(userResponseData, Error.None);
            }
        }

        private static IEnumerator GetSignCodeAsync(SignCodeCallback callback)
        {
            // The dialog opens in the system browser. Stopping and then starting the listener
            // resets it from any earlier attempt before it waits for the redirect.
            Application.OpenURL(GetCodeAPIUri());
            listener.Stop();
            listener.Start();

            // GetContextAsync completes on the first incoming request, which is expected to be the
            // browser's redirect.
            Task<HttpListenerContext> getContextTask = listener.GetContextAsync();

            // WaitUntil checks the task once per frame, so the main thread keeps running while the
            // listener waits.
            yield return new WaitUntil(() => getContextTask.IsCompleted);

            // If the redirect has no code parameter, the query string lookup yields null, and that
            // null is passed to the callback.
            string code = getContextTask.Result.Request.QueryString["code"];
            byte[] buffer = Encoding.UTF8.GetBytes(GetResponseHTML());
            getContextTask.Result.Response.OutputStream.Write(buffer, 0, buffer.Length);
            // Closing the output stream ends the response, so the browser shows the confirmation
            // page.
            getContextTask.Result.Response.OutputStream.Close();

            // Stopping here means each sign-in handles exactly one redirect.
            listener.Stop();

            // Pass this code on to GetUserData to obtain the user's details.
            callback?.Invoke(code);
        }
    }
}
