/*
 * Calls Reset on each listed MoveThis whenever its pooled object is about to return to the pool.
 */
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common.ObjectPooling;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.GamePlay.Gems
{
    /// <summary>
    /// RequireComponent makes sure the PooledObject that Awake fetches and subscribes to is
    /// present.
    /// </summary>
    [RequireComponent(typeof(PooledObject))]
    public class ShockWave : MonoBehaviour
    {
        private PooledObject _pooledObject;
        [SerializeField] private List<MoveThis> _waves = new List<MoveThis>();

        private void Awake()
        {
            _pooledObject = GetComponent<PooledObject>();
            _pooledObject.ReturningToPool += OnReturningToPool;
        }

        private void OnReturningToPool()
        {
            _waves.ForEach(w => w.Reset());
        }
    }
}
