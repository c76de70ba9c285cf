using System.Collections.Generic;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.User;
using UnityEngine;

namespace Common.Assets.Scripts.Common.HttpMessages
{
    public class LoginMessage : HttpMessage<LoginMessage.LoginMessageRequestData, LoginMessage.LoginMessageResponseData>
    {
        public enum LoginFailReason
        {
            None,
            ServerUnderMaintenance,
            InvalidUserId,
        }

        public class LoginMessageRequestData
        {
            /// <summary>-1 asks for a new user, or the user linked to PlatformSpecificUserId.</summary>
            public int UserId;
            public RuntimePlatform Platform;
            public string PlatformSpecificUserId;
        }

        public class LoginMessageResponseData
        {
            public bool Result;
            public LoginFailReason FailReason;
            public UserData UserData;
            /// <summary>Today's daily bonus, already granted; empty when it was given earlier today.</summary>
            public List<ClientRewardBase> DailyBonus = new List<ClientRewardBase>();
        }

        public LoginMessage(LoginMessageRequestData requestData) : base(requestData)
        {
        }
    }
}
