/*
 * Shows the out-of-stamina popup and hands each choice back to whoever opened it through three
 * callback fields. Start looks up the double-stamina bundle among the shop products. Together with
 * the player's diamond count, that picks one of four description and button-label pairs. The
 * shared button either asks for a diamond exchange or sends the player to the shop, depending on
 * whether any diamonds are held when it is pressed. Each handled choice runs its callback first
 * and then removes the popup from the screen stack.
 */
using System.Linq;
using Assets.Scripts.Client.Audio;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class NoStaminaPopup : EscapableScreen
    {
        [SerializeField] private Button buttonBack;
        [SerializeField] private Button buttonGoToShop;
        [SerializeField] private Button buttonPurchaseDoubleStamina;

        [SerializeField] private TMPro.TMP_Text description;
        [SerializeField] private TMPro.TMP_Text buttonText;

        [SerializeField] private GameObject doubleStaminaPanel;

        /// <summary>
        /// Raised by the shared button when the player holds at least one diamond; the subscriber
        /// carries out the exchange itself.
        /// </summary>
        public System.Action ExchangeSmallStaminaRefillClicked;

        public System.Action GoToShopClicked;

        /// <summary>
        /// Receives the product found in Start, so the purchase handler passes it along without a
        /// second lookup.
        /// </summary>
        public System.Action<UnityEngine.Purchasing.Product> PurchaseDoubleStaminaClicked;

        private UnityEngine.Purchasing.Product _doubleStaminaBundleProduct;

        protected override void OnAfterFadein()
        {
            CanEscape = true;
        }

        private void Awake()
        {
            buttonBack.onClick.AddListener(this.OnButtonBackClicked);
            buttonGoToShop.onClick.AddListener(this.OnButtonGoToShopClicked);
            buttonPurchaseDoubleStamina.onClick.AddListener(this.OnButtonPurchaseDoubleStaminaClicked);
        }
        private void OnButtonBackClicked()
        {
            ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
        }

        private void OnButtonGoToShopClicked()
        {
            // The diamond count is read again here rather than reused from Start, so the branch
            // follows the inventory at click time. If the chosen branch has no subscriber, nothing
            // runs and the popup stays open.
            if (ClientUserDataManager.Instance.UserData.InventoryData.Diamond > 0)
            {
                if (this.ExchangeSmallStaminaRefillClicked != null)
                {
                    this.ExchangeSmallStaminaRefillClicked();
                    ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
                }
            }
            else
            {
                if (this.GoToShopClicked != null)
                {
                    this.GoToShopClicked();
                    ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
                }
            }
        }

        private void OnButtonPurchaseDoubleStaminaClicked()
        {
            if (this.PurchaseDoubleStaminaClicked != null)
            {
                this.PurchaseDoubleStaminaClicked(_doubleStaminaBundleProduct);
                ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
            }
        }

        private void Start()
        {
            // Matches by substring on the store product id, so any id containing the text
            // qualifies and the first match wins; the result is null when none does.
            this._doubleStaminaBundleProduct =
                OnlineShopPanel.Products.FirstOrDefault(p => p.definition.id.Contains("doublestaminabundle"));

            // The offer is hidden when the store has no such product or the player already owns
            // double stamina. In the else branch the text is worded as an alternative to the offer
            // shown beside it.
            if (_doubleStaminaBundleProduct == null || ClientUserDataManager.Instance.UserData.DoubleStamina)
            {
                doubleStaminaPanel.SetActive(false);

                if (ClientUserDataManager.Instance.UserData.InventoryData.Diamond > 0)
                {
                    description.text =
                        "Do you want to exchange 1 diamond for 2 stamina and continue the fight?";
                    buttonText.text = string.Format("Yes {0}-1", InlineSpritesHelper.SetSizeAndVerticalOffset(InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Diamond),150,-0.15f));
                }
                else
                {
                    description.text =
                        "Take a break while they recover their stamina, or purchase instant stamina refill from the shop.";
                    buttonText.text = "Go To Shop";
                }
            }
            else
            {
                if (ClientUserDataManager.Instance.UserData.InventoryData.Diamond > 0)
                {
                    description.text =
                        "Or you can exchange 1 diamond for 2 stamina and continue the fight.";
                    buttonText.text = string.Format("Yes {0}-1", InlineSpritesHelper.SetSizeAndVerticalOffset(InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Diamond), 150, -0.15f));
                }
                else
                {
                    description.text =
                        "Or you can purchase instant stamina refill from the shop.";
                    buttonText.text = "Go To Shop";
                }
            }
        }
    }
}
