using System;
using System.Collections;
using System.Text;
using Common.Assets.Scripts.Common.HttpMessages;
using Newtonsoft.Json;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine.Networking;

namespace Assets.Scripts.Client.Common
{
    /// <summary>
    /// Sends messages to the game server; each send runs as a pending action that ends when the
    /// answer, an error or the timeout has been handed to the callbacks.
    /// </summary>
    public static class HttpMessageManager
    {
        /// <summary>
        /// Shared with the server; type names are kept so reward lists come back as their own classes.
        /// </summary>
        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto
        };

        public static PendingAction SendHttpMessage<TRequest, TResponse>(HttpMessage<TRequest, TResponse> message,
            Action<TResponse> onSuccess = null, Action<string, string> onError = null, float timeoutSeconds = 30f,
            Action onTimeout = null)
        {
            var action = PendingAction.CreateNew<HttpMessageAction>(message.Name);
            action.Routine = () => Send(message, onSuccess, onError, timeoutSeconds, onTimeout);
            return action;
        }

        /// <summary>A request starts at once: queued actions may be waiting for its answer (StartupScreen's retries).</summary>
        private class HttpMessageAction : PendingAction.RoutineAction
        {
            protected override bool WaitsInQueue
            {
                get { return false; }
            }
        }

        static IEnumerator Send<TRequest, TResponse>(HttpMessage<TRequest, TResponse> message, Action<TResponse> onSuccess,
            Action<string, string> onError, float timeoutSeconds, Action onTimeout)
        {
            var body = JsonConvert.SerializeObject(message.RequestData, JsonSettings);
            using (var request = new UnityWebRequest(MyRemoteSettings.ServerUrl + message.Name, UnityWebRequest.kHttpVerbPOST))
            {
                request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body));
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SetRequestHeader("Content-Type", "application/json");
                request.timeout = (int) Math.Ceiling(timeoutSeconds);
                yield return request.SendWebRequest();

                if (request.error == TimeoutError && onTimeout != null)
                {
                    onTimeout();
                }
                else if (request.isNetworkError || request.isHttpError)
                {
                    if (onError != null)
                        onError(request.error, request.downloadHandler.text);
                }
                else
                {
                    message.ResponseData = JsonConvert.DeserializeObject<TResponse>(request.downloadHandler.text, JsonSettings);
                    if (onSuccess != null)
                        onSuccess(message.ResponseData);
                }
            }
        }

        const string TimeoutError = "Request timeout";
    }
}
