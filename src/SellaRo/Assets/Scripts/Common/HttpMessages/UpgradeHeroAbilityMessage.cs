/*
 * Asks to upgrade one ability of a user's hero, chosen by HeroId and AbilityIndex; the reply is a
 * success flag and an error message. HeroConstants holds per-slot level and Mythril tables.
 */
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class UpgradeHeroAbilityMessage : HttpMessage<UpgradeHeroAbilityMessage.RequestData, UpgradeHeroAbilityMessage.ResponseData>
    {
        public class RequestData
        {
            public int UserId;
            public long HeroId;
            public int AbilityIndex;
        }

        public class ResponseData
        {
            public bool Result;
            public string ErrorMessage;
        }

        public UpgradeHeroAbilityMessage(RequestData requestData) : base(requestData)
        {
        }
    }
}
