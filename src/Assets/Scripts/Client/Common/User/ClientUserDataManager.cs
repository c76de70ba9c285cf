/*
 * Holds the single persistent user data object for the client, applies lists of rewards to it, and
 * signals through two events when inventory or hero data may have changed. The first instance to
 * wake survives scene loads and becomes Instance, and later copies destroy their own game object.
 * Stamina rewards go to UserStaminaManager and every other reward applies itself through its
 * Reward method. After a non-empty list is applied, both refresh events fire. Hero-card "new"
 * flags live in PlayerPrefs, keyed by occupation name, rather than in UserData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.User;
using UnityEngine;

namespace Assets.Scripts.Client.Common.User
{
    public class ClientUserDataManager : MonoBehaviour
    {
        public static ClientUserDataManager Instance { get; private set; }

        /// <summary>
        /// Not assigned in this class; ObtainRewards reads it directly, so it must be set before
        /// any rewards are granted.
        /// </summary>
        public UserData UserData;

        public event Action UserInventoryDataRefreshed;
        public event Action UserHeroDataRefreshed;

        private void Awake()
        {
            if (Instance == null)
            {
                DontDestroyOnLoad(gameObject);
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public void FireUserInventoryDataRefreshedEvent()
        {
            UserInventoryDataRefreshed?.Invoke();
        }

        public void FireUserHeroDataRefreshedEvent()
        {
            UserHeroDataRefreshed?.Invoke();
        }

        public void ObtainRewards(List<ClientRewardBase> rewards, GlobalCommon.SourceAndSinks sourceAndSinks)
        {
            foreach (var reward in rewards)
            {
                // A hero card of a hero the user does not own yet makes it new until its details are opened.
                var heroCard = reward as ClientRewardHeroCard;
                // The ownership check runs before this reward is applied below, so a card whose
                // Reward call could add the hero still counts as unowned here.
                if (heroCard != null && UserData.InventoryHeroes.All(h => h.HeroId != heroCard.Hero.HeroId))
                {
                    SetHeroCardNew(heroCard.Hero.OccupationName, true);
                }
                // Stamina bought (a refill or the no-stamina exchange) fills the bar up to the maximum.
                if (reward is ClientRewardStamina stamina)
                {
                    // Stamina rewards skip Reward entirely, and passing false caps the new total
                    // at the user's maximum.
                    UserStaminaManager.Instance.AddStamina(stamina.Stamina, false);
                }
                else
                {
                    reward.Reward(UserData, sourceAndSinks);
                }
            }

            // An empty list raises no events; any non-empty list raises both, whatever kinds of
            // reward it held.
            if (rewards.Count <= 0) return;
            FireUserInventoryDataRefreshedEvent();
            FireUserHeroDataRefreshedEvent();
        }

        public void SetHeroCardNew(string heroOccupation, bool isNew)
        {
            // Stored as 1 or 0; IsHeroCardNew treats a missing key as not new, so an occupation
            // that was never flagged reads false.
            PlayerPrefs.SetInt(heroOccupation, isNew ? 1 : 0);
            PlayerPrefs.Save();
        }

        public bool IsHeroCardNew(string heroOccupation)
        {
            return PlayerPrefs.HasKey(heroOccupation) && PlayerPrefs.GetInt(heroOccupation) == 1;
        }
    }
}
