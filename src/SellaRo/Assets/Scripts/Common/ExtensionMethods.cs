using System.Linq;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Common
{
    public static class ExtensionMethods
    {
        public static T GetOrAddComponent<T>(this GameObject go) where T : Component
        {
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        public static void DestroyAllChildren(this GameObject go)
        {
            foreach (var child in go.transform.Cast<Transform>().ToList())
                Object.Destroy(child.gameObject);
        }
    }
}
