using System;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common.HttpMessages;
using UnityEngine;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace Assets.Scripts.Client.Common
{
    /// <summary>
    /// The server calls that move user data between the game server and ClientUserDataManager.
    /// </summary>
    public static class OnlineUserDataAdapter
    {
        const string UserIdPlayerPref = "UserIdPlayerPref";

        public static bool NeedUpdateChecked { get; private set; }
        public static bool LoginFinished { get; private set; }
        public static bool LoginSuccess { get; private set; }
        public static LoginMessage.LoginFailReason LoginFailedReason { get; private set; }

        /// <summary>
        /// On success the user id is stored, so the next start logs in as the same user.
        /// LoginFinished stays false after a network error, until a later attempt is answered.
        /// </summary>
        public static void Login(LoginMessage.LoginMessageRequestData requestData,
            Action<LoginMessage.LoginMessageResponseData> onSuccess, Action<string, string> onError)
        {
            LoginFinished = false;
            HttpMessageManager.SendHttpMessage(new LoginMessage(requestData), response =>
            {
                LoginSuccess = response.Result;
                LoginFailedReason = response.FailReason;
                if (response.Result)
                {
                    PlayerPrefs.SetInt(UserIdPlayerPref, response.UserData.UserId);
                    PlayerPrefs.Save();
                    onSuccess(response);
                }
                LoginFinished = true;
            }, onError);
        }

        public static void CheckForUpdate(Action<CheckForUpdateMessage.ResponseData> onSuccess, Action<string, string> onError)
        {
            NeedUpdateChecked = false;
            var message = new CheckForUpdateMessage(new CheckForUpdateMessage.RequestData
            {
                ClientVersion = Application.version
            });
            HttpMessageManager.SendHttpMessage(message, response =>
            {
                onSuccess(response);
                NeedUpdateChecked = true;
            }, onError);
        }

        /// <summary>
        /// A won fight: an accepted report moves the local campaign on and grants the rewards
        /// before onSuccess; a refused one goes to onRefused.
        /// </summary>
        public static void ReportCampaignFightEnd(long fightId, CampaignRace race, int levelOrder, bool allHeroAlive,
            bool allHero50PlusPercentHpLeft, Action<ReportCampaignFightEndMessage.ResponseData> onSuccess,
            Action<ReportCampaignFightEndMessage.ResponseData> onRefused, Action<string, string> onNetworkError,
            Action onTimeout)
        {
            var userData = ClientUserDataManager.Instance.UserData;
            var message = new ReportCampaignFightEndMessage(new ReportCampaignFightEndMessage.RequestData
            {
                UserId = userData.UserId,
                FightId = fightId,
                Race = race,
                LevelOrder = levelOrder,
                AllHeroAlive = allHeroAlive,
                AllHero50PlusPercentHpLeft = allHero50PlusPercentHpLeft
            });
            HttpMessageManager.SendHttpMessage(message, response =>
            {
                if (!response.Result)
                {
                    onRefused(response);
                    return;
                }
                userData.Campaign = response.Campaign;
                foreach (var reward in response.Rewards)
                {
                    reward.Reward(userData, SourceAndSinks.Unknown);
                }
                ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
                onSuccess(response);
            }, onNetworkError, 15f, onTimeout);
        }
    }
}
