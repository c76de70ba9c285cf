/*
 * Uploads the stats of the user's last fight as a GameStats object, the type
 * PlayerStatsManager.LastGameStats holds; the reply is empty.
 */
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.PlayerStats;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class UploadUserGamePlayStatsMessage : HttpMessage<UploadUserGamePlayStatsMessage.RequestData, UploadUserGamePlayStatsMessage.ResponseData>
    {
        public class RequestData
        {
            public int UserId;
            public GameStats LastGameStats;
        }

        public class ResponseData
        {
        }

        public UploadUserGamePlayStatsMessage(RequestData requestData) : base(requestData)
        {
        }
    }
}
