// Stand-in for the Unity engine (UnityEngine): a blank prefab's toggles that its layout line
// "Type.ToggleGroup = fieldA, fieldB" names share one ToggleGroup, as the prefab built for it would.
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
            var group = c.gameObject.AddComponent<ToggleGroup>();
            foreach (var name in spec.Split(',').Select(s => s.Trim()))
                if (c.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(c) is Toggle toggle)
                    toggle.group = group;
        }
    }
}
