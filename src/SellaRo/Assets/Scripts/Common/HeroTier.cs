/*
 * Hero tier values: Common is 0, Brass 1, Legendary 2.
 */
namespace Common.Assets.Scripts.Common
{
    public enum HeroTier
    {
        Common,
        Brass,
        Legendary,
    }
}
