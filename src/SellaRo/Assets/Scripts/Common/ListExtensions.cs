using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Assets.Scripts.Common
{
    public static class ListExtensions
    {
        private static readonly System.Random Random = new System.Random();

        /// <summary>
        /// Picks an item with the chance of its weight (weights line up with the items); with
        /// remove, the picked item is taken out of the list.
        /// </summary>
        public static T PickRandom<T>(this IList<T> list, bool remove, List<int> weights)
        {
            var roll = Random.Next(weights.Take(list.Count).Sum());
            var index = 0;
            while (roll >= weights[index])
            {
                roll -= weights[index];
                index++;
            }

            var item = list[index];
            if (remove)
                list.RemoveAt(index);
            return item;
        }
    }
}
