using System.Collections.Generic;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.ClientRewards;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    /// <summary>
    /// Hands a paid store purchase to the server, which checks the receipt and grants the product:
    /// its rewards and the ad removal / double stamina flags the user now has.
    /// </summary>
    public class ValidateInAppPurchaseMessage : HttpMessage<ValidateInAppPurchaseMessage.RequestData, ValidateInAppPurchaseMessage.ResponseData>
    {
        public class RequestData
        {
            public int UserId;
            public string ProductId;
            public string Receipt;
        }

        public class ResponseData
        {
            public bool Result;
            public string ErrorMessage;
            public List<ClientRewardBase> Rewards;
            public bool AdRemoved;
            public bool DoubleStamina;
        }

        public ValidateInAppPurchaseMessage(RequestData requestData) : base(requestData)
        {
        }
    }
}
