/*
 * Regenerates stamina in user data over time and provides the calls that spend it and give it
 * back. Update adds frame time and pause time and, once a second or more has built up, moves the
 * refill timer on. When the timer runs out, one point is credited for each full refill period that
 * passed, up to a maximum from GlobalCommon that depends on the double-stamina flag.
 * StaminaRefillCountDown holds the time left until the next point. AddStamina clears it whenever
 * stamina reaches the maximum, and a refill step that fills the bar also clears it.
 */
using System;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.UI;
using SellaRo.Assets.Scripts.Common;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common
{
    public class UserStaminaManager : PausableMonoBehaviour
    {
        public static UserStaminaManager Instance;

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
            _timeInterval += Time.deltaTime;
            _timeInterval += PausedSeconds;
            PausedSeconds = 0;

            if (_timeInterval >= 1)
            {
                CountDownStaminaRefill(_timeInterval);
                _timeInterval = 0;
            }
        }

        public void DedecutStamina()
        {
            // Spending with none left throws, so stamina never drops below zero here.
            if (ClientUserDataManager.Instance.UserData.CurrentStamina == 0)
            {
                throw new Exception("You don't have enough stamina!");
            }

            bool doubleStamina = ClientUserDataManager.Instance.UserData.DoubleStamina;

            // Spending from a full bar starts the refill timer at one full period; below the
            // maximum, the running timer is left alone.
            if (ClientUserDataManager.Instance.UserData.CurrentStamina ==
                GlobalCommon.GetUserMaxStamina(doubleStamina))
            {
                ClientUserDataManager.Instance.UserData.StaminaRefillCountDown = new TimeSpan(GlobalCommon.StaminaRefillTime.Ticks);
            }

            ClientUserDataManager.Instance.UserData.CurrentStamina--;
        }

        public void AddStaminaBack()
        {
            // One point given back is capped like any normal gain.
            AddStamina(1, false);
        }
        /// <summary>
        /// Some event may cause the stamina is granted but might exceed the max stamina
        /// </summary>
        /// <param name="staminaToAdd"></param>
        /// <param name="ignoreFullStaminaLimit">If false, the new stamina won't exceed the stamina limit</param>
        public void AddStamina(int staminaToAdd, bool ignoreFullStaminaLimit)
        {
            bool doubleStamina = ClientUserDataManager.Instance.UserData.DoubleStamina;
            // The cap is applied after adding, so it only pulls an over-maximum result back down
            // when ignoreFullStaminaLimit is false.
            ClientUserDataManager.Instance.UserData.CurrentStamina += (short)staminaToAdd;
            if (!ignoreFullStaminaLimit && ClientUserDataManager.Instance.UserData.CurrentStamina > GlobalCommon.GetUserMaxStamina(doubleStamina))
            {
                ClientUserDataManager.Instance.UserData.CurrentStamina = (short)GlobalCommon.GetUserMaxStamina(doubleStamina);
            }

            // At or above the maximum, including an over-maximum total when the limit is ignored,
            // the refill timer is cleared.
            if (ClientUserDataManager.Instance.UserData.CurrentStamina >= GlobalCommon.GetUserMaxStamina(doubleStamina))
            {
                ClientUserDataManager.Instance.UserData.StaminaRefillCountDown = TimeSpan.Zero;
            }
        }

        private void CountDownStaminaRefill(double seconds)
        {

            if (ClientUserDataManager.Instance == null || ClientUserDataManager.Instance.UserData == null) return;

            bool doubleStamina = ClientUserDataManager.Instance.UserData.DoubleStamina;

            // A full bar runs no countdown, so the seconds are discarded.
            if (ClientUserDataManager.Instance.UserData.CurrentStamina >= GlobalCommon.GetUserMaxStamina(doubleStamina)) return;

            if (ClientUserDataManager.Instance.UserData.StaminaRefillCountDown.TotalSeconds >= seconds)
            {
                ClientUserDataManager.Instance.UserData.StaminaRefillCountDown -= TimeSpan.FromSeconds(seconds);
            }
            else
            {
                // Time until full is the current timer plus one full period for each missing point
                // after the next; with max 10, current 7, a 300 s period and 120 s left, that is
                // 2×300+120 = 720 s.
                int staminaNeeded = GlobalCommon.GetUserMaxStamina(doubleStamina) -
                                    ClientUserDataManager.Instance.UserData.CurrentStamina;

                double totalSeconds = (staminaNeeded - 1) *
                                      GlobalCommon.StaminaRefillTime.TotalSeconds +
                                      ClientUserDataManager.Instance.UserData.StaminaRefillCountDown.TotalSeconds;

                // Enough elapsed time to cover all of it fills the bar and clears the timer.
                if (seconds >= totalSeconds)
                {
                    //Full stamina refilled
                    ClientUserDataManager.Instance.UserData.CurrentStamina = (short)GlobalCommon.GetUserMaxStamina(doubleStamina);
                    ClientUserDataManager.Instance.UserData.StaminaRefillCountDown = TimeSpan.Zero;
                }
                else
                {
                    totalSeconds -= seconds;
                    // Continuing the example with 400 s elapsed: 320 s remain, 320/300 truncates
                    // to 1 more missing point, so stamina becomes 10−1−1 = 8 and the timer 320 mod
                    // 300 = 20 s.
                    ClientUserDataManager.Instance.UserData.CurrentStamina = (short)(GlobalCommon.GetUserMaxStamina(doubleStamina) - (short)(totalSeconds / GlobalCommon.StaminaRefillTime.TotalSeconds) - 1);
                    ClientUserDataManager.Instance.UserData.StaminaRefillCountDown = TimeSpan.FromSeconds(totalSeconds % GlobalCommon.StaminaRefillTime.TotalSeconds);
                }
            }
        }
    }
}
