// Namespaces that InGameHUD imports without using a type from them.
namespace SellaRo.Assets.Scripts.Client.GamePlay.Abilities.UnitBuffs.BattleFormationBuffs
{
}

namespace SellaRo.Assets.Scripts.Client.GamePlay.Events
{
}

namespace SellaRo.Assets.Scripts.Common.Messages
{
}
