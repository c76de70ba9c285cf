/*
 * An empty MonoBehaviour that declares no fields or methods of its own.
 */
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.InGamePurchase
{
    public class PurchaseEventListenerIOS : MonoBehaviour
    {
    }
}
