/*
 * Requests one product, chosen from PurchaseCommon.ExchangeProductType, for a user; the reply is a
 * single reward and, unlike most messages here, has no success flag or error message.
 */
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using static SellaRo.Assets.Scripts.Common.PurchaseCommon;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class ExchangeDiamondForProductMessage : HttpMessage<ExchangeDiamondForProductMessage.RequestData, ExchangeDiamondForProductMessage.ResponseData>
    {
        public class RequestData
        {
            public int UserId;
            public ExchangeProductType ProductType;
        }

        public class ResponseData
        {
            public ClientRewardBase Reward;
        }

        public ExchangeDiamondForProductMessage(RequestData requestData) : base(requestData)
        {
        }
    }
}
