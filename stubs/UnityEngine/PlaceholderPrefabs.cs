// Stand-in for the Unity engine (UnityEngine): a blank prefab asked for a component by an abstract base type holds the
// subclass that PlaceholderLayouts.txt names for the prefab ("prefab.name = Type"), as the prefab built for it would.
using System;
using System.Linq;

namespace UnityEngine
{
    public static partial class Placeholders
    {
        /// <summary>The type to add to a placeholder asked for type: type itself, or the subclass named for the prefab; null when none.</summary>
        internal static Type Concrete(GameObject go, Type type)
        {
            if (CanAdd(type)) return type;
            var prefab = go.name.Replace("(Clone)", "");
            var key = Layouts.Keys.FirstOrDefault(k => string.Equals(k, prefab, StringComparison.OrdinalIgnoreCase));
            var named = key == null ? null : Items(key, type).FirstOrDefault();
            return named != null && type.IsAssignableFrom(named) && CanAdd(named) ? named : null;
        }
    }
}
