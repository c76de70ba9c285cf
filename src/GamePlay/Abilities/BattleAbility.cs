/*
 * Ties an ability to the battle unit that owns it, fixed when constructed.
 */
using Scripts.Client.GamePlay.Battle;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities
{
    public class BattleAbility
    {
        public BattleAbility(BattleUnit unit)
        {
            Unit = unit;
        }

        public BattleUnit Unit { get; private set; }
    }
}
