/*
 * Base class for market tiles. It holds the product a tile shows and raises BuyClicked with that
 * product when the buy button is pressed. Subclasses fill the UI in Setup, and those with other
 * clickable areas raise the same event through FireBuyButtonClickedEvent.
 */
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    public abstract class MarketPlaceProductPanel : MonoBehaviour {
        public Button ButtonBuy;
        public TMP_Text ProductName;
        public IMarketPlaceProduct Product;

        public abstract void Setup(IMarketPlaceProduct product);

        /// <summary>
        /// Handlers receive whatever Product holds at click time, so a tile clicked before Setup
        /// passes null.
        /// </summary>
        public event System.Action<IMarketPlaceProduct> BuyClicked;
        
        void Start()
        {
            ButtonBuy.onClick.AddListener(OnButtonBuyClicked);
        }

        void OnButtonBuyClicked()
        {
            if (BuyClicked != null)
            {
                BuyClicked(Product);
            }
        }

        protected void FireBuyButtonClickedEvent()
        {
            if (BuyClicked != null)
            {
                BuyClicked(Product);
            }
        }
    }
}
