using System;
using System.Reflection;

namespace Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs
{
    public abstract class UnitBuff
    {
        /// <summary>
        /// Names a buff type for display, e.g. the short name on the formation labels.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class)]
        public class UnitBuffDetailsAttribute : Attribute
        {
            public UnitBuffDetailsAttribute(string shortName)
            {
                ShortName = shortName;
            }

            public string ShortName { get; private set; }
        }

        /// <summary>
        /// Null when the type is null or carries no details attribute.
        /// </summary>
        public static UnitBuffDetailsAttribute GetDetailsAttribute(Type buffType)
        {
            return buffType == null ? null : buffType.GetCustomAttribute<UnitBuffDetailsAttribute>();
        }
    }
}
