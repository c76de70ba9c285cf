/*
 * Uses one special offer, chosen by id. The reply returns the rewards, the user's gold and diamond
 * values, and the refreshed offer list, so the client can update its balances and its offers from
 * one answer.
 */
using System.Collections.Generic;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class UseSpecialOfferMessage : HttpMessage<UseSpecialOfferMessage.RequestData, UseSpecialOfferMessage.ResponseData>
    {
        public class RequestData
        {
            public int UserId;
            public int OfferId;
        }

        public class ResponseData
        {
            public List<ClientRewardBase> Rewards;
            public int UserGold;
            public int UserDiamond;
            public List<UserSpecialOfferData> RefreshedSpecialOfferData;
        }

        public UseSpecialOfferMessage(RequestData requestData) : base(requestData)
        {
        }
    }
}
