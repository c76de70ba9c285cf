// Stands in for the game server: hero level-ups and tier-ups.
using System.Linq;
using Assets.Scripts.Client.Common;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.HttpMessages;

namespace GameServer
{
    public partial class Server
    {
        UserHeroExperienceManager _heroExperience;

        /// <summary>The hero experience table, read from the game's config file by UserHeroExperienceManager.</summary>
        UserHeroExperienceManager HeroExperience
        {
            get { return _heroExperience ?? (_heroExperience = ReadConfig<UserHeroExperienceManager>("UserHeroExpTable")); }
        }

        /// <summary>
        /// A level-up raises the hero to the level its experience reaches; a tier-up moves it on to
        /// the next tier at HeroTierUpLevelMap's level, never from Brass or Legendary.
        /// </summary>
        UpgradeHeroMessage.ResponseData UpgradeHero(UpgradeHeroMessage.RequestData r)
        {
            var hero = User(r.UserId).InventoryHeroes.FirstOrDefault(h => h.HeroId == r.HeroId);
            if (hero == null)
                return new UpgradeHeroMessage.ResponseData {ErrorMessage = "No such hero"};
            string error = null;
            if (r.UpgradeTier && (hero.Tier == HeroTier.Brass || hero.Tier == HeroTier.Legendary || hero.HeroLevel < HeroConstants.HeroTierUpLevelMap[hero.Tier]))
                error = "The hero cannot tier up";
            else if (!r.UpgradeTier && HeroExperience.GetLevel(hero.Experience) <= hero.HeroLevel)
                error = "Not enough experience";
            else if (r.UpgradeTier)
                hero.Tier++;
            else
                hero.HeroLevel = HeroExperience.GetLevel(hero.Experience);
            return new UpgradeHeroMessage.ResponseData {Result = error == null, ErrorMessage = error, HeroLevel = hero.HeroLevel, Tier = hero.Tier};
        }
    }
}
