// Stands in for the game server: the free gift and the granting of paid store purchases.
using System;
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;
using static SellaRo.Assets.Scripts.Common.ClientRewards.ClientRewardBase;

namespace GameServer
{
    public partial class Server
    {
        const int FreeGiftDiamonds = 10;
        static readonly TimeSpan FreeGiftInterval = TimeSpan.FromHours(4);

        /// <summary>The diamonds of each store diamond pack, by the product id's last part.</summary>
        public static readonly Dictionary<string, int> DiamondPacks = new Dictionary<string, int>
        {
            {"diamondpack1", 100}, {"diamondpack2", 550}, {"diamondpack3", 1200}, {"diamondpack4", 2500},
        };

        readonly Dictionary<int, DateTime> _freeGiftAt = new Dictionary<int, DateTime>();
        readonly HashSet<string> _receipts = new HashSet<string>();

        TimeSpan FreeGiftCountDown(int userId)
        {
            DateTime at;
            return _freeGiftAt.TryGetValue(userId, out at) && at > UtcNow() ? at - UtcNow() : TimeSpan.Zero;
        }

        ClaimFreeGiftMessage.ResponseData ClaimFreeGift(ClaimFreeGiftMessage.RequestData r)
        {
            var user = User(r.UserId);
            var countDown = FreeGiftCountDown(user.UserId);
            if (countDown > TimeSpan.Zero)
                return new ClaimFreeGiftMessage.ResponseData {ErrorMessage = "The free gift is not ready", FreeGiftCountDown = countDown};
            _freeGiftAt[user.UserId] = UtcNow() + FreeGiftInterval;
            var rewards = new List<ClientRewardBase> {new ClientRewardDiamond {Quantity = FreeGiftDiamonds}};
            Grant(user, rewards);
            return new ClaimFreeGiftMessage.ResponseData {Result = true, Rewards = rewards, FreeGiftCountDown = FreeGiftInterval};
        }

        /// <summary>
        /// A receipt is granted once. Diamond packs give their diamonds, the new player bundle the
        /// HW2GO robot hero; the ad removal and stamina bundles set the user's flags.
        /// </summary>
        ValidateInAppPurchaseMessage.ResponseData ValidateInAppPurchase(ValidateInAppPurchaseMessage.RequestData r)
        {
            var user = User(r.UserId);
            if (string.IsNullOrEmpty(r.Receipt) || !_receipts.Add(r.Receipt))
                return new ValidateInAppPurchaseMessage.ResponseData {ErrorMessage = "Invalid receipt"};
            var name = r.ProductId.Substring(r.ProductId.LastIndexOf('.') + 1);
            var rewards = new List<ClientRewardBase>();
            int diamonds;
            if (DiamondPacks.TryGetValue(name, out diamonds))
                rewards.Add(NewReward(user, RewardType.Diamond, diamonds));
            else if (name == "newplayerbundle")
                rewards.Add(NewReward(user, RewardType.HeroCard, 1, "Player Hero HW2GO Robot"));
            user.AdRemoved |= name == "adremovalbundle" || name == "adplusstaminabundle";
            user.DoubleStamina |= name == "doublestaminabundle" || name == "adplusstaminabundle";
            Grant(user, rewards);
            return new ValidateInAppPurchaseMessage.ResponseData {Result = true, Rewards = rewards, AdRemoved = user.AdRemoved, DoubleStamina = user.DoubleStamina};
        }
    }
}
