/*
 * Tells the server that the user invited Facebook friends; the reply holds only the diamond count
 * returned in DiamondRewards.
 */
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    public class PlayerInviteFacebookFriendsMessage : HttpMessage<PlayerInviteFacebookFriendsMessage.RequestData, PlayerInviteFacebookFriendsMessage.ResponseData>
    {
        public class RequestData
        {
            public int UserId;
        }

        public class ResponseData
        {
            public int DiamondRewards;
        }

        public PlayerInviteFacebookFriendsMessage(RequestData requestData) : base(requestData)
        {
        }
    }
}
