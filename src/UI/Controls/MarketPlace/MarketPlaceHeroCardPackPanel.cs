/*
 * Fills a hero-card pack tile, adds a lock overlay for packs the player cannot buy yet, and
 * creates a row of hero cards whose prefab depends on the pack size. Setup expects a
 * ProductHeroCardPack: it reads Locked and ProductType through an as-cast, which throws
 * NullReferenceException for any other product. Clicking the lock shows a popup naming the
 * campaign level that unlocks the pack. Language changes rewrite the name and contents.
 */
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.UI;
using SellaRo.Assets.Scripts.Client.UI.Common;
using Assets.SmartLocalization.Scripts.uGUI;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    class MarketPlaceHeroCardPackPanel : MarketPlaceProductPanel
    {
        public LocalizedTmpText ContentsText;
        public GameObject BonusContentsParent;
        public TMP_Text BonusContentsText;
        public TMP_Text DiamondPrice;
        public Button Lock;

        public Transform HeroCardsParent;

        /// <summary>
        /// The null check lets the panel be enabled when no LanguageManager instance exists; the
        /// panel then simply gets no language updates.
        /// </summary>
        void OnEnable()
        {
            if (LanguageManager.Instance != null)
            {
                LanguageManager.Instance.OnChangeLanguage += OnLanguageChanged;
            }
        }

        void OnDisable()
        {
            if (LanguageManager.Instance != null)
            {
                LanguageManager.Instance.OnChangeLanguage -= OnLanguageChanged;
            }
        }

        public override void Setup(IMarketPlaceProduct product)
        {
            Product = product;
            ProductName.text = Product.ProductName;
            DiamondPrice.text = string.Format("{0} {1}",
                InlineSpritesHelper.SetSizeAndVerticalOffset(InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Diamond), 150, -0.15f), product.ProductPrice);
            ContentsText.Text.text = product.ProductContents;
            if (string.IsNullOrEmpty(product.BonusContents))
            {
                BonusContentsParent.gameObject.SetActive(false);
            }
            else
            {
                BonusContentsParent.gameObject.SetActive(true);
                BonusContentsText.text = product.BonusContents;
            }
            // The lock is a button shown only for locked packs. Clicking it explains the unlock
            // condition instead of buying.
            Lock.onClick.AddListener(OnLockClicked);
            Lock.gameObject.SetActive((product as ProductHeroCardPack).Locked);

            var cardPack = (product as ProductHeroCardPack).ProductType;
            // Any other product type leaves the path empty and hands it to the prefab loader as
            // is.
            string prefabPath = string.Empty;
            // The pack types Small through Ultra map to prefabs holding 3 to 7 hero cards; for
            // example, CardPackLarge loads 5HeroCards.
            switch (cardPack)
            {
                case PurchaseCommon.ExchangeProductType.CardPackSmall:
                    prefabPath = "Screens/MainScreen/Controls/Shop/3HeroCards";
                    break;
                case PurchaseCommon.ExchangeProductType.CardPackMedium:
                    prefabPath = "Screens/MainScreen/Controls/Shop/4HeroCards";
                    break;
                case PurchaseCommon.ExchangeProductType.CardPackLarge:
                    prefabPath = "Screens/MainScreen/Controls/Shop/5HeroCards";
                    break;
                case PurchaseCommon.ExchangeProductType.CardPackSuper:
                    prefabPath = "Screens/MainScreen/Controls/Shop/6HeroCards";
                    break;
                case PurchaseCommon.ExchangeProductType.CardPackUltra:
                    prefabPath = "Screens/MainScreen/Controls/Shop/7HeroCards";
                    break;
                default:
                    break;
            }
            // The hero-card prefab is placed under HeroCardsParent.
            var obj = ResourceManager.InstantiateRectTransformPrefab("Menu", prefabPath, HeroCardsParent.gameObject, Vector2.zero);
        }

        /// <summary>
        /// Builds the message from the localized UnlockAfterFinishCampaignLevel text with the level
        /// inserted: 1-3 for Small, 1-6 for Medium, and 1-11 for Large, Super and Ultra. Any other
        /// product type throws ArgumentOutOfRangeException. The popup has only an OK button.
        /// </summary>
        private void OnLockClicked()
        {
            string message;
            switch ((Product as ProductHeroCardPack).ProductType)
            {
                case PurchaseCommon.ExchangeProductType.CardPackSmall:
                    message = string.Format(LanguageManager.Instance.GetTextValue("ErrorMessage.UnlockAfterFinishCampaignLevel"), "1-3");
                    break;
                case PurchaseCommon.ExchangeProductType.CardPackMedium:
                    message = string.Format(LanguageManager.Instance.GetTextValue("ErrorMessage.UnlockAfterFinishCampaignLevel"), "1-6");
                    break;
                case PurchaseCommon.ExchangeProductType.CardPackLarge:
                    message = string.Format(LanguageManager.Instance.GetTextValue("ErrorMessage.UnlockAfterFinishCampaignLevel"), "1-11");
                    break;
                case PurchaseCommon.ExchangeProductType.CardPackSuper:
                    message = string.Format(LanguageManager.Instance.GetTextValue("ErrorMessage.UnlockAfterFinishCampaignLevel"), "1-11");
                    break;
                case PurchaseCommon.ExchangeProductType.CardPackUltra:
                    message = string.Format(LanguageManager.Instance.GetTextValue("ErrorMessage.UnlockAfterFinishCampaignLevel"), "1-11");
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
            ScreenStack.Instance.PopupNoCloseButton(message, "UI.Common.OK");
        }

        /// <summary>
        /// Same rewrite of name and contents as the other pack panels; the bonus text is left as
        /// Setup set it.
        /// </summary>
        void OnLanguageChanged(LanguageManager thislanguagemanager)
        {      
            ProductName.text = Product.ProductName;   
            ContentsText.Text.text = Product.ProductContents;
        }
    }
}
