/*
 * Holds inspector references for a unit status panel (element icon, health text, two ability
 * panels and the unit shown) and has no behaviour of its own.
 */
using SellaRo.Assets.Scripts.Client.GamePlay.Abilities;
using Scripts.Client.GamePlay.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Client.UI.Screens.InGameHUD
{
    public class StatusPanel : MonoBehaviour
    {
        public Image ElementIcon;
        public Text HealthText;

        public GameObject BattleAbilityPanel;

        public GameObject PassiveAbilityPanel;

        public BattleUnit CurrentUnit;
    }
}
