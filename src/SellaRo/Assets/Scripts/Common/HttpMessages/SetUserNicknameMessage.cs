/*
 * Sends a new nickname for a user; the reply is a success flag and an error message, with no echo
 * of the stored name.
 */
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class SetUserNicknameMessage : HttpMessage<SetUserNicknameMessage.RequestData, SetUserNicknameMessage.ResponseData>
    {
        public class RequestData
        {
            public int UserId;
            public string Nickname;
        }

        public class ResponseData
        {
            public bool Result;
            public string ErrorMessage;
        }

        public SetUserNicknameMessage(RequestData requestData) : base(requestData)
        {
        }
    }
}
