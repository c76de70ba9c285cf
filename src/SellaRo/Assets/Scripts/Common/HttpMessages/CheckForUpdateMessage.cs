/*
 * Sends the client's version string to the server; NeedUpdate in the reply tells whether an update
 * is needed.
 */
namespace Common.Assets.Scripts.Common.HttpMessages
{
    public class CheckForUpdateMessage : HttpMessage<CheckForUpdateMessage.RequestData, CheckForUpdateMessage.ResponseData>
    {
        public class RequestData
        {
            public string ClientVersion;
        }

        public class ResponseData
        {
            public bool NeedUpdate;
        }

        public CheckForUpdateMessage(RequestData requestData) : base(requestData)
        {
        }
    }
}
