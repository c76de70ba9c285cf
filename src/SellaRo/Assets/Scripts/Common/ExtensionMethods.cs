/*
 * Small Unity and date helpers, plus the rank label text for a leaderboard reward tier.
 */
using System;
using System.Linq;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Common
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Returns the component already on the object, and adds a new one only when GetComponent
        /// finds none.
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject go) where T : Component
        {
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        public static void DestroyAllChildren(this GameObject go)
        {
            // The children are copied to a list first, so destroying them does not change the
            // transform while it is being walked; Unity removes them at the end of the frame.
            foreach (var child in go.transform.Cast<Transform>().ToList())
                UnityEngine.Object.Destroy(child.gameObject);
        }
   
        public static DateTime StartOfDay(this DateTime time)
        {
            return time.Date;
        }

        /// <summary>
        /// The rank band shown for a tier, e.g. "4-10".
        /// </summary>
        public static string ToString(LeaderboardRewards.LeaderboardRewardTier tier)
        {
            // Top100 and any other value fall to the default, "51-100".
            switch (tier)
            {
                case LeaderboardRewards.LeaderboardRewardTier.First:
                    return "1";
                case LeaderboardRewards.LeaderboardRewardTier.Second:
                    return "2";
                case LeaderboardRewards.LeaderboardRewardTier.Third:
                    return "3";
                case LeaderboardRewards.LeaderboardRewardTier.Top10:
                    return "4-10";
                case LeaderboardRewards.LeaderboardRewardTier.Top50:
                    return "11-50";
                default:
                    return "51-100";
            }
        }
    }
}
