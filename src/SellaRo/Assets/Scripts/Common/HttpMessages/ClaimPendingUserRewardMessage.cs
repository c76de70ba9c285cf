/*
 * Claims several pending rewards of one user at once, listed by their ids. The reply holds a
 * success flag, an error message and the list of rewards returned to the client.
 */
using System.Collections.Generic;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.ClientRewards;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class ClaimPendingUserRewardMessage : HttpMessage<ClaimPendingUserRewardMessage.RequestData, ClaimPendingUserRewardMessage.ResponseData>
    {
        public class RequestData
        {
            public int UserId;
            public List<int> PendingRewardIds;
        }

        public class ResponseData
        {
            public bool Result;
            public string ErrorMessage;
            public List<ClientRewardBase> Rewards;
        }

        public ClaimPendingUserRewardMessage(RequestData requestData) : base(requestData)
        {
        }
    }
}
