/*
 * Asks for a user's special offers again; the reply is the full refreshed UserSpecialOfferData
 * list, the same shape UseSpecialOfferMessage returns after an offer is used.
 */
using System.Collections.Generic;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class RefreshSpecialOfferMessage : HttpMessage<RefreshSpecialOfferMessage.RequestData, RefreshSpecialOfferMessage.ResponseData>
    {
        public class RequestData
        {
            public int UserId;
        }

        public class ResponseData
        {
            public List<UserSpecialOfferData> RefreshedSpecialOfferData;
        }

        public RefreshSpecialOfferMessage(RequestData requestData) : base(requestData)
        {
        }
    }
}
