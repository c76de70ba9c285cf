/*
 * Ties an instance to the pool that made it and raises events when it leaves and returns;
 * disabling the instance is what sends it back.
 */
using System;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.ObjectPooling
{
    public class PooledObject : MonoBehaviour
    {
        private ObjectPool _thePool;

        public event Action CreatedFromPool;
        public event Action ReturningToPool;
        public virtual void OnCreatedFromPool()
        {
            if (CreatedFromPool != null)
                CreatedFromPool();
        }

        public void SetPool(ObjectPool pool)
        {
            _thePool = pool;
        }

        /// <summary>
        /// Objects without a pool are never queued. ReturningToPool handlers run before the object
        /// is queued, and the move back under the pool happens through Invoke instead of inside
        /// this callback.
        /// </summary>
        private void OnDisable()
        {
            if (_thePool != null)
            {
                if (ReturningToPool != null)
                    ReturningToPool();
                
                _thePool.ReturnToPool(this);
                Invoke("SetParentBackToPool", 0f);
            }
        }

        private void SetParentBackToPool()
        {
            transform.SetParent(_thePool.transform);
        }
    }
}
