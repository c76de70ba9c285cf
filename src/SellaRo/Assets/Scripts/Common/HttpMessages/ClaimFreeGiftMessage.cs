using System;
using System.Collections.Generic;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.ClientRewards;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    /// <summary>Claims the free gift after a watched ad; the answer holds the gift and the time to the next one.</summary>
    public class ClaimFreeGiftMessage : HttpMessage<ClaimFreeGiftMessage.RequestData, ClaimFreeGiftMessage.ResponseData>
    {
        public class RequestData
        {
            public int UserId;
        }

        public class ResponseData
        {
            public bool Result;
            public string ErrorMessage;
            public List<ClientRewardBase> Rewards;
            public TimeSpan FreeGiftCountDown;
        }

        public ClaimFreeGiftMessage(RequestData requestData) : base(requestData)
        {
        }
    }
}
