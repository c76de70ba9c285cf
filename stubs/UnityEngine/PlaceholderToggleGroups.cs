// Stand-in for the Unity engine (UnityEngine): a blank prefab's toggles that its layout line
// "Type.ToggleGroup = fieldA, fieldB" names (a field may hold a list of toggles) share one ToggleGroup, the
// component's own ToggleGroup field if it has one, and the first of them starts on, as the prefab built for it
// would.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Placeholders
    {
        static void GroupToggles(Component c)
        {
            if (!Layouts.TryGetValue(c.GetType().Name + ".ToggleGroup", out var spec)) return;
            var fields = c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var group = fields.Select(f => f.GetValue(c)).OfType<ToggleGroup>().FirstOrDefault() ?? c.gameObject.AddComponent<ToggleGroup>();
            var toggles = spec.Split(',').Select(name => fields.FirstOrDefault(f => f.Name == name.Trim())?.GetValue(c))
                .SelectMany(value => value as IEnumerable<Toggle> ?? new[] { value as Toggle }).Where(t => t != null).ToList();
            foreach (var toggle in toggles) toggle.group = group;
            toggles.FirstOrDefault()?.SetIsOnWithoutNotify(true);
        }
    }
}
