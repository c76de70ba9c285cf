/*
 * Fetches a user's current diamond count from the server; the reply holds only Diamond and no
 * other inventory items.
 */
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class RefreshUserInventoryMessage : HttpMessage<RefreshUserInventoryMessage.RequestData, RefreshUserInventoryMessage.ResponseData>
    {
        public class RequestData
        {
            public int UserId;
        }

        public class ResponseData
        {
            public int Diamond;
        }

        public RefreshUserInventoryMessage(RequestData requestData) : base(requestData)
        {
        }
    }
}
