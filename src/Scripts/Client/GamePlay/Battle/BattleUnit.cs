/*
 * Carries two settable flags for a unit in a fight, IsAI and IsLocalPlayer.
 */
using UnityEngine;

namespace Scripts.Client.GamePlay.Battle
{
    public class BattleUnit : MonoBehaviour
    {
        public bool IsAI { get; set; }
        public bool IsLocalPlayer { get; set; }
    }
}
