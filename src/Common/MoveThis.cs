using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common
{
    /// <summary>
    /// Moves its object at a constant local velocity; Reset puts it back where it started.
    /// </summary>
    public class MoveThis : MonoBehaviour
    {
        public Vector3 Velocity;
        private Vector3 _startPosition;

        private void Awake()
        {
            _startPosition = transform.localPosition;
        }

        private void Update()
        {
            transform.localPosition += Velocity * Time.deltaTime;
        }

        public void Reset()
        {
            transform.localPosition = _startPosition;
        }
    }
}
