using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    /// <summary>
    /// Marker tying a map button to a campaign area and level; both values are set in the
    /// inspector.
    /// </summary>
    public class CampaignLevelAnchor : MonoBehaviour
    {
        /// <summary>
        /// The campaign race this button links to
        /// </summary>
        [Tooltip("The campaign race this button links to")]
        public global::Common.Assets.Scripts.Common.GlobalCommon.CampaignRace Area;

        /// <summary>
        /// The level order starts from 1
        /// </summary>
        [Tooltip("The level order starts from 1")]
        public int LevelOrder;
    }
}
