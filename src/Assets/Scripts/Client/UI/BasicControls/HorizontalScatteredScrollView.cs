using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Client.UI.BasicControls
{
    /// <summary>
    /// A horizontal row of full-width items that moves from one item to another. Each move raises
    /// StartMovingToItem when it begins and FinishMovingToItem when it arrives.
    /// </summary>
    public class HorizontalScatteredScrollView : MonoBehaviour
    {
        public float MoveDuration = 0.3f;

        /// <summary>The item the view opens on; read one frame after Start, so owners set it in their own Start.</summary>
        public int StartUpIndex { get; set; }

        public int CurrentItemIndex { get; private set; }

        public event Action<int, int> StartMovingToItem;
        public event Action<int, int> FinishMovingToItem;

        private int _targetIndex = -1;
        private float _moveTime;

        private IEnumerator Start()
        {
            yield return null;
            var from = CurrentItemIndex;
            StartMovingToItem?.Invoke(from, StartUpIndex);
            CurrentItemIndex = StartUpIndex;
            FinishMovingToItem?.Invoke(from, StartUpIndex);
        }

        public void MoveToItem(int index)
        {
            _targetIndex = index;
            _moveTime = 0;
            StartMovingToItem?.Invoke(CurrentItemIndex, index);
        }

        private void Update()
        {
            if (_targetIndex < 0)
            {
                return;
            }
            _moveTime += Time.deltaTime;
            if (_moveTime >= MoveDuration)
            {
                var from = CurrentItemIndex;
                CurrentItemIndex = _targetIndex;
                _targetIndex = -1;
                FinishMovingToItem?.Invoke(from, CurrentItemIndex);
            }
        }
    }
}
