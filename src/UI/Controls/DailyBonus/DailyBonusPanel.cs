using System;
using System.Collections;
using SellaRo.Assets.Scripts.Common.DailyBonus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus
{
    /// <summary>One day of the login-streak table: its reward, and a tick that shows once the day is reached.</summary>
    public class DailyBonusPanel : MonoBehaviour
    {
        public TMP_Text DayText;
        public DailyBonusItem Item;
        public Image Tick;
        public float TickSeconds = 0.5f;

        public int Day { get; private set; }

        /// <summary>A reached day shows its tick at once; the others keep it clear.</summary>
        public void Setup(int day, bool reached)
        {
            Day = day;
            DayText.text = day.ToString();
            var reward = DailyBonusTable.Rewards[day - 1];
            Item.Setup(reward.Item1, reward.Item2);
            Tick.color = reached ? Color.white : Color.clear;
        }

        /// <summary>Fades the tick in, then calls onFinished.</summary>
        public void ShowTick(Action onFinished)
        {
            StartCoroutine(DoShowTick(onFinished));
        }

        private IEnumerator DoShowTick(Action onFinished)
        {
            for (float t = 0; t < TickSeconds; t += Time.deltaTime)
            {
                Tick.color = new Color(1, 1, 1, t / TickSeconds);
                yield return null;
            }
            Tick.color = Color.white;
            onFinished?.Invoke();
        }
    }
}
