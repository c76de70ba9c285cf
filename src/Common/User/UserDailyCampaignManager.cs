/*
 * Runs the daily campaign countdown in user data down toward zero, in steps of one accumulated
 * second or more. Time reported through PausedSeconds joins the same accumulator, so time spent
 * paused is also taken off. The first instance persists across scenes and later copies destroy
 * themselves.
 */
using System;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.User
{
    public class UserDailyCampaignManager : PausableMonoBehaviour
    {
        public static UserDailyCampaignManager Instance;

        private double _timeInterval;

        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        private void Update()
        {
            // Example: frames of 0.4 s add up to 0.4, 0.8, then 1.2; at 1.2 the countdown drops by
            // 1.2 s and the total restarts at 0.
            _timeInterval += Time.deltaTime;
            _timeInterval += PausedSeconds;
            // Cleared so the same paused span is not added again next frame.
            PausedSeconds = 0;

            if (_timeInterval >= 1)
            {
                CountDownDailyCampaign(_timeInterval);
                _timeInterval = 0;
            }
        }

        private void CountDownDailyCampaign(double seconds)
        {

            // With no user data yet, the seconds are dropped, because Update resets the
            // accumulator either way.
            if (ClientUserDataManager.Instance == null || ClientUserDataManager.Instance.UserData == null) return;

            // A step larger than what remains clamps the countdown to zero instead of going
            // negative.
            if (ClientUserDataManager.Instance.UserData.DailyCampaign.CountDown.TotalSeconds >= seconds)
            {
                ClientUserDataManager.Instance.UserData.DailyCampaign.CountDown -= TimeSpan.FromSeconds(seconds);
            }
            else
            {
                ClientUserDataManager.Instance.UserData.DailyCampaign.CountDown = TimeSpan.Zero;
            }
        }
    }
}
