// Stands in for the game server: the answer to each message, worked out from the request and the user's stored state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.Configs;
using SellaRo.Assets.Scripts.Common.DailyBonus;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.PlayerStats;
using SellaRo.Assets.Scripts.Common.User;
using UnityEngine;
using static SellaRo.Assets.Scripts.Common.ClientRewards.ClientRewardBase;
using static SellaRo.Assets.Scripts.Common.PurchaseCommon;

namespace GameServer
{
    public partial class Server
    {
        const int FacebookInviteDiamondReward = 20;
        const int HeroCardOfferPrice = 3;
        const int RareResourceOfferPrice = 5;
        const int NicknameMaxLength = 15;

        readonly Dictionary<int, DateTime> _lastLoginDay = new Dictionary<int, DateTime>();
        readonly Dictionary<string, int> _facebookUsers = new Dictionary<string, int>();
        readonly System.Random _random = new System.Random();
        int _nextUserId = 1;
        long _nextHeroId = 1;
        int _nextOfferId = 1;

        /// <summary>The stored users by id.</summary>
        public Dictionary<int, UserData> Users { get; } = new Dictionary<int, UserData>();
        public List<string> Feedback { get; } = new List<string>();
        public Dictionary<int, GameStats> GamePlayStats { get; } = new Dictionary<int, GameStats>();
        /// <summary>Setting: the lowest client version that needs no update.</summary>
        public string MinClientVersion { get; set; } = "1.0";
        /// <summary>Setting: while true every login is refused as ServerUnderMaintenance.</summary>
        public bool UnderMaintenance { get; set; }
        /// <summary>Setting: the server's clock.</summary>
        public Func<DateTime> UtcNow { get; set; } = () => DateTime.UtcNow;

        void RegisterHandlers()
        {
            On<LoginMessage.LoginMessageRequestData, LoginMessage.LoginMessageResponseData>(nameof(LoginMessage), Login);
            On<CheckForUpdateMessage.RequestData, CheckForUpdateMessage.ResponseData>(nameof(CheckForUpdateMessage), r =>
                new CheckForUpdateMessage.ResponseData {NeedUpdate = new Version(r.ClientVersion) < new Version(MinClientVersion)});
            On<ReportCampaignFightEndMessage.RequestData, ReportCampaignFightEndMessage.ResponseData>(nameof(ReportCampaignFightEndMessage), ReportCampaignFightEnd);
            On<SetUserNicknameMessage.RequestData, SetUserNicknameMessage.ResponseData>(nameof(SetUserNicknameMessage), SetUserNickname);
            On<SetUserPortraitMessage.RequestData, SetUserPortraitMessage.ResponseData>(nameof(SetUserPortraitMessage), SetUserPortrait);
            On<SubmitUserFeedbackMessage.RequestData, SubmitUserFeedbackMessage.ResponseData>(nameof(SubmitUserFeedbackMessage), r =>
            {
                User(r.UserId);
                Feedback.Add(r.Content);
                return new SubmitUserFeedbackMessage.ResponseData();
            });
            On<ConnectFacebookMessage.RequestData, ConnectFacebookMessage.ResponseData>(nameof(ConnectFacebookMessage), ConnectFacebook);
            On<PlayerInviteFacebookFriendsMessage.RequestData, PlayerInviteFacebookFriendsMessage.ResponseData>(nameof(PlayerInviteFacebookFriendsMessage), r =>
            {
                var user = User(r.UserId);
                var reward = user.FacebookInvitedFriends ? 0 : FacebookInviteDiamondReward;
                user.FacebookInvitedFriends = true;
                user.InventoryData.Diamond += reward;
                return new PlayerInviteFacebookFriendsMessage.ResponseData {DiamondRewards = reward};
            });
            On<CheckForExistingPlatformSpecificUserMessage.RequestData, CheckForExistingPlatformSpecificUserMessage.ResponseData>(nameof(CheckForExistingPlatformSpecificUserMessage), r =>
                new CheckForExistingPlatformSpecificUserMessage.ResponseData {UserExisted = Users.Values.Any(u => u.UserId != r.UserId && u.PlatformSpecificUserId == r.PlatformSpecificUserId)});
            On<ExchangeDiamondForProductMessage.RequestData, ExchangeDiamondForProductMessage.ResponseData>(nameof(ExchangeDiamondForProductMessage), ExchangeDiamondForProduct);
            On<ClaimFreeGiftMessage.RequestData, ClaimFreeGiftMessage.ResponseData>(nameof(ClaimFreeGiftMessage), ClaimFreeGift);
            On<ValidateInAppPurchaseMessage.RequestData, ValidateInAppPurchaseMessage.ResponseData>(nameof(ValidateInAppPurchaseMessage), ValidateInAppPurchase);
            On<UseSpecialOfferMessage.RequestData, UseSpecialOfferMessage.ResponseData>(nameof(UseSpecialOfferMessage), UseSpecialOffer);
            On<RefreshSpecialOfferMessage.RequestData, RefreshSpecialOfferMessage.ResponseData>(nameof(RefreshSpecialOfferMessage), r =>
            {
                var user = User(r.UserId);
                var now = UtcNow();
                user.UserSpecialOffers = user.UserSpecialOffers.Select(o => o.ExpireOn > now ? o : NewOffer(o.RewardType == RewardType.HeroCard)).ToList();
                return new RefreshSpecialOfferMessage.ResponseData {RefreshedSpecialOfferData = user.UserSpecialOffers};
            });
            On<RefreshUserInventoryMessage.RequestData, RefreshUserInventoryMessage.ResponseData>(nameof(RefreshUserInventoryMessage), r =>
                new RefreshUserInventoryMessage.ResponseData {Diamond = User(r.UserId).InventoryData.Diamond});
            On<ClaimPendingUserRewardMessage.RequestData, ClaimPendingUserRewardMessage.ResponseData>(nameof(ClaimPendingUserRewardMessage), ClaimPendingUserReward);
            On<UpgradeHeroAbilityMessage.RequestData, UpgradeHeroAbilityMessage.ResponseData>(nameof(UpgradeHeroAbilityMessage), UpgradeHeroAbility);
            On<UpgradeHeroMessage.RequestData, UpgradeHeroMessage.ResponseData>(nameof(UpgradeHeroMessage), UpgradeHero);
            On<UploadUserGamePlayStatsMessage.RequestData, UploadUserGamePlayStatsMessage.ResponseData>(nameof(UploadUserGamePlayStatsMessage), r =>
            {
                User(r.UserId);
                GamePlayStats[r.UserId] = r.LastGameStats;
                return new UploadUserGamePlayStatsMessage.ResponseData();
            });
        }

        UserData User(int userId)
        {
            UserData user;
            if (!Users.TryGetValue(userId, out user))
                throw new RefusedException("Unknown user " + userId);
            return user;
        }

        /// <summary>
        /// UserId -1 logs in the user linked to the platform id, or a new user. The first login of
        /// a day moves the streak on (or restarts it after a missed day) and grants that day's
        /// bonus; the user data answered is from before the grant, since the client applies it.
        /// </summary>
        LoginMessage.LoginMessageResponseData Login(LoginMessage.LoginMessageRequestData r)
        {
            if (UnderMaintenance)
                return new LoginMessage.LoginMessageResponseData {FailReason = LoginMessage.LoginFailReason.ServerUnderMaintenance};
            var platformId = r.PlatformSpecificUserId ?? string.Empty;
            UserData user;
            if (r.UserId != -1)
            {
                if (!Users.TryGetValue(r.UserId, out user))
                    return new LoginMessage.LoginMessageResponseData {FailReason = LoginMessage.LoginFailReason.InvalidUserId};
                if (user.PlatformSpecificUserId == string.Empty && platformId != string.Empty && Users.Values.All(u => u.PlatformSpecificUserId != platformId))
                    user.PlatformSpecificUserId = platformId;
            }
            else
            {
                user = Users.Values.FirstOrDefault(u => platformId != string.Empty && u.PlatformSpecificUserId == platformId) ?? NewUser(platformId);
            }

            var today = UtcNow().Date;
            DateTime lastDay;
            var bonus = new List<ClientRewardBase>();
            if (!_lastLoginDay.TryGetValue(user.UserId, out lastDay) || lastDay != today)
            {
                user.ConsequtiveLoginDayCount = lastDay == today.AddDays(-1) ? user.ConsequtiveLoginDayCount % DailyBonusTable.Count + 1 : 1;
                var day = DailyBonusTable.Rewards[user.ConsequtiveLoginDayCount - 1];
                var type = day.Item1 == DailyBonusType.RandomHeroCard ? RewardType.HeroCard : (RewardType) Enum.Parse(typeof(RewardType), day.Item1.ToString());
                bonus.Add(NewReward(user, type, day.Item2));
                _lastLoginDay[user.UserId] = today;
            }
            user.DailyCampaign.Race = GlobalCommon.CampaignRace.DailyMonday + ((int) today.DayOfWeek + 6) % 7;
            user.DailyCampaign.CountDown = today.AddDays(1) - UtcNow();
            user.FreeGiftCountDown = FreeGiftCountDown(user.UserId);

            var answer = new LoginMessage.LoginMessageResponseData {Result = true, UserData = Copy(user), DailyBonus = bonus};
            Grant(user, bonus);
            return answer;
        }

        UserData NewUser(string platformId)
        {
            var user = new UserData
            {
                UserId = _nextUserId++,
                PlatformSpecificUserId = platformId,
                PlayerNickname = string.Empty,
                PortraitId = UserPortraitCommon.UserHeroPortraitMap.Keys.First(),
                CreatedTime = UtcNow(),
                CurrentStamina = (short) GlobalCommon.GetUserMaxStamina(false),
            };
            // The first two player heroes, which the first-steps tutorial equips; the new player bundle gives the third.
            foreach (var hero in UserPortraitCommon.UserHeroPortraitMap.Values.Take(2))
                user.InventoryHeroes.Add(NewHero(hero.Item1));
            user.UserSpecialOffers = new List<UserSpecialOfferData> {NewOffer(true), NewOffer(true), NewOffer(false)};
            Users.Add(user.UserId, user);
            return user;
        }

        UserHeroData NewHero(string occupation)
        {
            return new UserHeroData
            {
                HeroId = _nextHeroId++,
                OccupationName = occupation,
                HeroLevel = 1,
                Tier = HeroTier.Common,
                AbilityLevels = Enumerable.Repeat(1, HeroConstants.AbilityUpgradeMythrilRequirements.GetLength(0)).ToList()
            };
        }

        UserSpecialOfferData NewOffer(bool heroCard)
        {
            var heroes = UserPortraitCommon.UserHeroPortraitMap.Values.Select(v => v.Item1).ToList();
            return new UserSpecialOfferData
            {
                Id = _nextOfferId++,
                AvailableFrom = UtcNow(),
                ExpireOn = UtcNow().AddDays(1),
                RewardType = heroCard ? RewardType.HeroCard : RewardType.Mythril,
                RewardTypeExtra = heroCard ? heroes[_random.Next(heroes.Count)] : null,
                RewardQuantity = heroCard ? 1 : RareResourceOfferPrice,
                RequiredPriceType = UserSpecialOfferData.PriceType.Diamond,
                Price = heroCard ? HeroCardOfferPrice : RareResourceOfferPrice
            };
        }

        /// <summary>
        /// The reward of a type and quantity, as it stands for this user: hero cards go to the
        /// named (or a random) player hero, as a new hero or as experience of the owned one.
        /// </summary>
        ClientRewardBase NewReward(UserData user, RewardType type, int quantity, string occupation = null)
        {
            switch (type)
            {
                case RewardType.Gold:
                    return new ClientRewardGold {Quantity = quantity};
                case RewardType.Diamond:
                    return new ClientRewardDiamond {Quantity = quantity};
                case RewardType.Mythril:
                    return new ClientRewardMythril {Quantity = quantity};
                case RewardType.HeroCard:
                    var heroes = UserPortraitCommon.UserHeroPortraitMap.Values.Select(v => v.Item1).ToList();
                    occupation = occupation ?? heroes[_random.Next(heroes.Count)];
                    var owned = user.InventoryHeroes.FirstOrDefault(h => h.OccupationName == occupation);
                    var hero = owned == null ? NewHero(occupation) : Copy(owned);
                    hero.Experience += owned == null ? quantity - 1 : quantity;
                    return new ClientRewardHeroCard {Hero = hero};
                default:
                    var element = (GlobalCommon.GemElement) Enum.Parse(typeof(GlobalCommon.GemElement), type.ToString().Substring("ElementShard".Length));
                    return new ClientRewardElementShard {Element = element, Quantity = quantity};
            }
        }

        static void Grant(UserData user, IEnumerable<ClientRewardBase> rewards)
        {
            foreach (var reward in rewards)
                reward.Reward(user, GlobalCommon.SourceAndSinks.Unknown);
        }

        static T Copy<T>(T value)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(Newtonsoft.Json.JsonConvert.SerializeObject(value, Assets.Scripts.Client.Common.HttpMessageManager.JsonSettings), Assets.Scripts.Client.Common.HttpMessageManager.JsonSettings);
        }

        ExchangeDiamondForProductMessage.ResponseData ExchangeDiamondForProduct(ExchangeDiamondForProductMessage.RequestData r)
        {
            var user = User(r.UserId);
            var price = ExchangeProductPriceMap[r.ProductType];
            if (user.InventoryData.Diamond < price)
                throw new RefusedException("Not enough diamonds");
            user.InventoryData.Diamond -= price;

            ClientRewardBase reward;
            var name = r.ProductType.ToString();
            if (name.Contains("StaminaRefill"))
            {
                // Stamina is spent on the client and not granted here: the refill is a full bar,
                // which the client adds up to the maximum.
                reward = new ClientRewardStamina {Stamina = r.ProductType == ExchangeProductType.StaminaRefill
                    ? GlobalCommon.GetUserMaxStamina(user.DoubleStamina) : ExchangeProductContentMap[r.ProductType]};
            }
            else
            {
                var quantity = ExchangeProductContentMap[r.ProductType] + ExchangeProductBonusContentMap[r.ProductType];
                var type = name.StartsWith("GoldPack") ? RewardType.Gold
                    : name.StartsWith("CardPack") ? RewardType.HeroCard
                    : RewardType.ElementShardGold + _random.Next(5);
                reward = NewReward(user, type, quantity);
                Grant(user, new[] {reward});
            }
            return new ExchangeDiamondForProductMessage.ResponseData {Reward = reward};
        }

        /// <summary>A used offer stays in the list but is not available again before it expires.</summary>
        UseSpecialOfferMessage.ResponseData UseSpecialOffer(UseSpecialOfferMessage.RequestData r)
        {
            var user = User(r.UserId);
            var now = UtcNow();
            var offer = user.UserSpecialOffers.FirstOrDefault(o => o.Id == r.OfferId);
            if (offer == null || offer.AvailableFrom > now || offer.ExpireOn <= now)
                throw new RefusedException("The offer is not available");
            var gold = offer.RequiredPriceType == UserSpecialOfferData.PriceType.Gold;
            if ((gold ? user.InventoryData.Gold : user.InventoryData.Diamond) < offer.Price)
                throw new RefusedException(gold ? "Not enough gold" : "Not enough diamonds");
            if (gold)
                user.InventoryData.Gold -= offer.Price;
            else
                user.InventoryData.Diamond -= offer.Price;
            offer.AvailableFrom = offer.ExpireOn;

            var rewards = new List<ClientRewardBase> {NewReward(user, offer.RewardType, offer.RewardQuantity, offer.RewardTypeExtra)};
            Grant(user, rewards);
            return new UseSpecialOfferMessage.ResponseData
            {
                Rewards = rewards,
                UserGold = user.InventoryData.Gold,
                UserDiamond = user.InventoryData.Diamond,
                RefreshedSpecialOfferData = user.UserSpecialOffers
            };
        }

        SetUserNicknameMessage.ResponseData SetUserNickname(SetUserNicknameMessage.RequestData r)
        {
            var user = User(r.UserId);
            var nickname = (r.Nickname ?? string.Empty).Trim();
            string error = null;
            if (nickname.Length == 0 || nickname.Length > NicknameMaxLength)
                error = "The nickname must have 1 to " + NicknameMaxLength + " characters";
            else if (Users.Values.Any(u => u.UserId != user.UserId && u.PlayerNickname == nickname))
                error = "The nickname is taken";
            else
                user.PlayerNickname = nickname;
            return new SetUserNicknameMessage.ResponseData {Result = error == null, ErrorMessage = error};
        }

        /// <summary>A hero portrait needs the hero owned; a monster portrait needs its area reached.</summary>
        SetUserPortraitMessage.ResponseData SetUserPortrait(SetUserPortraitMessage.RequestData r)
        {
            var user = User(r.UserId);
            Tuple<string, string> hero;
            Tuple<GlobalCommon.CampaignRace, string> monster;
            var unlocked = UserPortraitCommon.UserHeroPortraitMap.TryGetValue(r.PortraitId, out hero)
                ? user.InventoryHeroes.Any(h => h.OccupationName == hero.Item1)
                : UserPortraitCommon.MonsterPortraitMap.TryGetValue(r.PortraitId, out monster) && user.Campaign.Race >= monster.Item1;
            if (unlocked)
                user.PortraitId = r.PortraitId;
            return new SetUserPortraitMessage.ResponseData
            {
                Result = unlocked,
                ErrorMessage = unlocked ? null : "The portrait is locked",
                NewPortraitId = user.PortraitId
            };
        }

        ConnectFacebookMessage.ResponseData ConnectFacebook(ConnectFacebookMessage.RequestData r)
        {
            User(r.UserId);
            int linked;
            string error = null;
            if (string.IsNullOrEmpty(r.FacebookId) || string.IsNullOrEmpty(r.AccessToken))
                error = "No Facebook session";
            else if (_facebookUsers.TryGetValue(r.FacebookId, out linked) && linked != r.UserId)
                error = "The Facebook account is linked to another player";
            else
                _facebookUsers[r.FacebookId] = r.UserId;
            return new ConnectFacebookMessage.ResponseData {Result = error == null, ErrorMessage = error};
        }

        ClaimPendingUserRewardMessage.ResponseData ClaimPendingUserReward(ClaimPendingUserRewardMessage.RequestData r)
        {
            var user = User(r.UserId);
            var pending = user.UserPendingRewards.Where(p => r.PendingRewardIds.Contains(p.Id)).ToList();
            if (pending.Count != r.PendingRewardIds.Distinct().Count())
                return new ClaimPendingUserRewardMessage.ResponseData {ErrorMessage = "No such pending reward"};
            var rewards = pending.Select(p => NewReward(user, p.RewardType, p.Quantity)).ToList();
            user.UserPendingRewards.RemoveAll(pending.Contains);
            Grant(user, rewards);
            return new ClaimPendingUserRewardMessage.ResponseData {Result = true, Rewards = rewards};
        }

        /// <summary>
        /// The ability goes up one level when the hero's level reaches the requirement for the
        /// current ability level and the user pays its Mythril.
        /// </summary>
        UpgradeHeroAbilityMessage.ResponseData UpgradeHeroAbility(UpgradeHeroAbilityMessage.RequestData r)
        {
            var user = User(r.UserId);
            var hero = user.InventoryHeroes.FirstOrDefault(h => h.HeroId == r.HeroId);
            string error = null;
            if (hero == null || r.AbilityIndex < 0 || r.AbilityIndex >= hero.AbilityLevels.Count)
                error = "No such hero ability";
            else if (hero.AbilityLevels[r.AbilityIndex] > HeroConstants.AbilityUpgradeMythrilRequirements.GetLength(1))
                error = "The ability is at its highest level";
            else if (hero.HeroLevel < HeroConstants.HeroSkillUpgradeRequireLevelMap[r.AbilityIndex, hero.AbilityLevels[r.AbilityIndex]])
                error = "The hero level is too low";
            else if (user.InventoryData.Mythril < HeroConstants.AbilityUpgradeMythrilRequirements[r.AbilityIndex, hero.AbilityLevels[r.AbilityIndex] - 1])
                error = "Not enough Mythril";
            if (error == null)
            {
                user.InventoryData.Mythril -= HeroConstants.AbilityUpgradeMythrilRequirements[r.AbilityIndex, hero.AbilityLevels[r.AbilityIndex] - 1];
                hero.AbilityLevels[r.AbilityIndex]++;
            }
            return new UpgradeHeroAbilityMessage.ResponseData {Result = error == null, ErrorMessage = error};
        }
        /// <summary>
        /// A win of a level the user has reached: the level's loot (the first-time loot for the
        /// current level, which also moves the campaign on to the next level or area).
        /// </summary>
        ReportCampaignFightEndMessage.ResponseData ReportCampaignFightEnd(ReportCampaignFightEndMessage.RequestData r)
        {
            var user = User(r.UserId);
            var campaign = user.Campaign;
            var daily = r.Race >= GlobalCommon.CampaignRace.DailyMonday;
            CampaignLevelConfigData level = null;
            Dictionary<int, CampaignLevelConfigData> levels;
            if (CampaignLevels.TryGetValue(r.Race, out levels))
                levels.TryGetValue(r.LevelOrder, out level);
            if (level == null || !daily && (r.Race > campaign.Race || r.Race == campaign.Race && r.LevelOrder > campaign.LevelOrder))
                return new ReportCampaignFightEndMessage.ResponseData {ErrorMessage = "The level is not open", Campaign = campaign};

            var firstTime = r.Race == campaign.Race && r.LevelOrder == campaign.LevelOrder;
            var rewards = new List<ClientRewardBase>();
            if (level.MythrilDrop > 0)
                rewards.Add(new ClientRewardMythril {Quantity = level.MythrilDrop});
            foreach (var drop in firstTime ? level.LootDropsFirstTime : level.LootDropsAfterwards)
            {
                if (_random.Next(100) < drop.ProbabilityPercentage)
                    rewards.Add(NewReward(user, (RewardType) Enum.Parse(typeof(RewardType), drop.LootType.ToString()), _random.Next(drop.MinDropCount, drop.MaxDropCount + 1)));
            }
            if (_random.Next(10000) < (firstTime ? level.FirstTimeElementShardDropRateOf10000 : level.ElementShardDropRateOf10000))
                rewards.Add(new ClientRewardElementShard {Element = level.ElementShardDropElement, Quantity = 1});
            Grant(user, rewards);

            if (firstTime && levels.ContainsKey(r.LevelOrder + 1))
                campaign.LevelOrder++;
            else if (firstTime && CampaignLevels.ContainsKey(r.Race + 1))
                user.Campaign = new UserCampaignData {Race = r.Race + 1, LevelOrder = 1};
            PostWinToLeaderboards(user.UserId, rewards);
            return new ReportCampaignFightEndMessage.ResponseData {Result = true, Rewards = rewards, Campaign = user.Campaign};
        }

        Dictionary<GlobalCommon.CampaignRace, Dictionary<int, CampaignLevelConfigData>> _campaignLevels;

        /// <summary>The campaign levels, read from the game's config file by GamePlayConfigManager.</summary>
        Dictionary<GlobalCommon.CampaignRace, Dictionary<int, CampaignLevelConfigData>> CampaignLevels
        {
            get { return _campaignLevels ?? (_campaignLevels = ReadConfig<GamePlayConfigManager>("GamePlayConfigs").CampaignLevelConfigs); }
        }

        /// <summary>A config file of the game's ConfigFiles bundle, read by the config's own Deserialize.</summary>
        static T ReadConfig<T>(string name) where T : IBinarySerializable, new()
        {
            var config = new T();
            using (var reader = new BinaryReader(File.OpenRead(Path.Combine(Application.dataPath, "GameResources", "ConfigFiles", name + ".bytes"))))
                config.Deserialize(reader);
            return config;
        }
    }
}
