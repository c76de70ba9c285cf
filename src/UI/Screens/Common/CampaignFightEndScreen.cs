/*
 * Builds the reward tiles of a won campaign fight from the server's answer, and sends the player
 * back to the title scene. FightEndResponse must be set before Start runs, because Start reads its
 * Rewards. Start looks up each reward's class in TileTypes and keeps the tiles it has made in a
 * local map, keyed by tile class, so each tile class gets at most one tile. A reward whose class
 * has no tile is not shown.
 */
using System;
using System.Collections.Generic;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;
using ResourceManager = Scripts.Client.Common.ResourceManager;

namespace SellaRo.Assets.Scripts.Client.UI.Screens.Common
{
    /// <summary>
    /// The rewards of a won campaign fight, one tile per reward type (the code has tiles for
    /// mythril and stamina); Continue goes back through the loading scene to the title scene.
    /// </summary>
    [ScreenLogic.AssetBundle("InGameHUD")]
    public class CampaignFightEndScreen : ScreenLogic
    {
        /// <summary>
        /// Maps a reward class to the class of the tile component that shows it. The tile's prefab
        /// file is named after that tile class.
        /// </summary>
        private static readonly Dictionary<Type, Type> TileTypes = new Dictionary<Type, Type>
        {
            {typeof(ClientRewardMythril), typeof(CampaignFightEndRewardMythril)},
            {typeof(ClientRewardStamina), typeof(CampaignFightEndRewardStamina)}
        };

        public GameObject RewardsAnchor;
        public Button ButtonContinue;

        public ReportCampaignFightEndMessage.ResponseData FightEndResponse { get; set; }

        private void Start()
        {
            ButtonContinue.onClick.AddListener(OnButtonContinueClicked);

            var tiles = new Dictionary<Type, CampaignFightEndReward>();
            foreach (var reward in FightEndResponse.Rewards)
            {
                Type tileType;
                CampaignFightEndReward tile;
                if (!TileTypes.TryGetValue(reward.GetType(), out tileType))
                {
                    continue;
                }

                // A later reward of the same tile class is added into the existing tile by Merge
                // instead of making a new tile. For example, two ClientRewardMythril rewards give
                // one Mythril tile.
                if (tiles.TryGetValue(tileType, out tile))
                {
                    tile.Merge(reward);
                    continue;
                }

                tile = (CampaignFightEndReward) ResourceManager.InstantiatePrefab("InGameHUD",
                    "CampaignFightEndScreen/" + tileType.Name, RewardsAnchor, false).GetComponent(tileType);
                tile.SetReward(reward);
                tiles[tileType] = tile;
            }
        }

        private void OnButtonContinueClicked()
        {
            // Turned off so that a second click cannot start a second level load.
            ButtonContinue.interactable = false;
            LevelTransition.LoadLevel("TitleScene", "LoadingScene",
                new List<string>() {"GamePlay", "InGameHUD"}, new List<string>() {"Menu"}, bCrossFadeWaitingTime: true);
        }
    }
}
