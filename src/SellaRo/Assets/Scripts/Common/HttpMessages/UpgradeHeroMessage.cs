using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    /// <summary>Levels a hero up to the level its experience reaches, or, with UpgradeTier, moves it on one tier.</summary>
    public class UpgradeHeroMessage : HttpMessage<UpgradeHeroMessage.RequestData, UpgradeHeroMessage.ResponseData>
    {
        public class RequestData
        {
            public int UserId;
            public long HeroId;
            public bool UpgradeTier;
        }

        public class ResponseData
        {
            public bool Result;
            public string ErrorMessage;
            public int HeroLevel;
            public HeroTier Tier;
        }

        public UpgradeHeroMessage(RequestData requestData) : base(requestData)
        {
        }
    }
}
