/*
 * Runs the free gift countdown in user data down toward zero, in steps of one accumulated second
 * or more. Frame time and pause time reported through PausedSeconds are summed together, so paused
 * time also counts. The first instance persists across scene loads and any later copy destroys
 * itself.
 */
using System;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common
{
    public class UserFreeGiftManager : PausableMonoBehaviour
    {
        public static UserFreeGiftManager Instance;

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
            // Example: 0.5 s frames reach 1.0 on the second frame, which subtracts 1 s and
            // restarts the total.
            _timeInterval += Time.deltaTime;
            _timeInterval += PausedSeconds;
            // Reset so one pause is counted only once.
            PausedSeconds = 0;

            if (_timeInterval >= 1)
            {
                CountDownFreeGift(_timeInterval);
                _timeInterval = 0;
            }
        }

        private void CountDownFreeGift(double seconds)
        {

            // Seconds built up before user data exists are lost, since the accumulator is zeroed
            // after this call.
            if (ClientUserDataManager.Instance == null || ClientUserDataManager.Instance.UserData == null) return;

            // Steps longer than the time left set the countdown to exactly zero.
            if (ClientUserDataManager.Instance.UserData.FreeGiftCountDown.TotalSeconds >= seconds)
            {
                ClientUserDataManager.Instance.UserData.FreeGiftCountDown -= TimeSpan.FromSeconds(seconds);
            }
            else
            {
                ClientUserDataManager.Instance.UserData.FreeGiftCountDown = TimeSpan.Zero;
            }
        }
    }
}
