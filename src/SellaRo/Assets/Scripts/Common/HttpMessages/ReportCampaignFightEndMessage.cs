/*
 * Reports a finished campaign fight: its FightId, its race and level, and two flags on how the
 * heroes ended it. The reply gives a success flag, an error message, the rewards and the user's
 * updated campaign data.
 */
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.User;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace Common.Assets.Scripts.Common.HttpMessages
{
    public class ReportCampaignFightEndMessage : HttpMessage<ReportCampaignFightEndMessage.RequestData, ReportCampaignFightEndMessage.ResponseData>
    {
        public class RequestData
        {
            public int UserId;
            public long FightId;
            /// <summary>
            /// GlobalCommon.CampaignRace covers map areas, daily races and random stages, so all of
            /// them share this one message.
            /// </summary>
            public CampaignRace Race;
            public int LevelOrder;
            public bool AllHeroAlive;
            public bool AllHero50PlusPercentHpLeft;
        }

        public class ResponseData
        {
            public bool Result;
            public string ErrorMessage;
            public List<ClientRewardBase> Rewards;
            public UserCampaignData Campaign;
        }

        public ReportCampaignFightEndMessage(RequestData requestData) : base(requestData)
        {
        }
    }
}
