/*
 * Asks to set a user's portrait by id; besides a success flag and an error message, the reply
 * returns NewPortraitId, the portrait id the server sends back.
 */
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class SetUserPortraitMessage : HttpMessage<SetUserPortraitMessage.RequestData, SetUserPortraitMessage.ResponseData>
    {
        public class RequestData
        {
            public int UserId;
            public int PortraitId;
        }

        public class ResponseData
        {
            public bool Result;
            public string ErrorMessage;
            public int NewPortraitId;
        }

        public SetUserPortraitMessage(RequestData requestData) : base(requestData)
        {
        }
    }
}
