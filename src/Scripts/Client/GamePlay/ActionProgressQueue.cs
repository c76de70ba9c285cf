using UnityEngine;

namespace Scripts.Client.GamePlay
{
    /// <summary>
    /// The strip of units in turn order shown during a fight.
    /// </summary>
    public class ActionProgressQueue : MonoBehaviour
    {
        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }
    }
}
