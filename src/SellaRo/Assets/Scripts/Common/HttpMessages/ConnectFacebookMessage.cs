/*
 * Links a Facebook account to a user by sending its Facebook id and access token; the reply gives
 * a success flag and an error message.
 */
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class ConnectFacebookMessage : HttpMessage<ConnectFacebookMessage.RequestData, ConnectFacebookMessage.ResponseData>
    {
        public class RequestData
        {
            public int UserId;
            public string FacebookId;
            public string AccessToken;
        }

        public class ResponseData
        {
            public bool Result;
            public string ErrorMessage;
        }

        public ConnectFacebookMessage(RequestData requestData) : base(requestData)
        {
        }
    }
}
