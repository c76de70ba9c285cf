using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Client.UI.BasicControls
{
    /// <summary>
    /// A horizontal row of full-width items that is moved one item at a time. It first moves to
    /// StartUpIndex a frame after it starts, so its owner can set that in its own Start.
    /// </summary>
    public class HorizontalScatteredScrollView : MonoBehaviour
    {
        public const float MoveSeconds = 0.3f;

        /// <summary>Raised with (fromIndex, toIndex) when a move begins.</summary>
        public event Action<int, int> StartMovingToItem;

        /// <summary>Raised with (fromIndex, toIndex) when a move has ended.</summary>
        public event Action<int, int> FinishMovingToItem;

        public int StartUpIndex { get; set; }

        public int CurrentItemIndex { get; private set; }

        private IEnumerator Start()
        {
            yield return null;
            CurrentItemIndex = StartUpIndex;
            MoveToItem(StartUpIndex);
        }

        public void MoveToItem(int index)
        {
            StopAllCoroutines();
            StartCoroutine(DoMoveToItem(CurrentItemIndex, index));
        }

        private IEnumerator DoMoveToItem(int fromIndex, int toIndex)
        {
            if (StartMovingToItem != null)
            {
                StartMovingToItem(fromIndex, toIndex);
            }

            yield return new WaitForSeconds(MoveSeconds);
            CurrentItemIndex = toIndex;
            if (FinishMovingToItem != null)
            {
                FinishMovingToItem(fromIndex, toIndex);
            }
        }
    }
}
