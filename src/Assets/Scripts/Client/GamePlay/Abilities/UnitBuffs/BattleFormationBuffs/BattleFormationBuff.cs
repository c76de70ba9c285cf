using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs
{
    /// <summary>
    /// The buff a formation grants once enough combos are made. Each formation type's buff is the
    /// subclass named after the type plus "Buff".
    /// </summary>
    public abstract class BattleFormationBuff : UnitBuff
    {
        public enum BattleFormationType
        {
            Formation1,
            Formation2,
            Formation3
        }

        /// <summary>
        /// Combos needed to reach each buff phase, from phase 1 to 3.
        /// </summary>
        public static IDictionary<int, int> BuffRequiredComboCountMap = new Dictionary<int, int>
        {
            { 1, 3 },
            { 2, 6 },
            { 3, 9 },
        };

        public static Type FindBattleFormationBuffType(BattleFormationType formationType)
        {
            return typeof(BattleFormationBuff).Assembly.GetTypes()
                .FirstOrDefault(t => t.IsSubclassOf(typeof(BattleFormationBuff)) && t.Name == formationType + "Buff");
        }
    }
}
