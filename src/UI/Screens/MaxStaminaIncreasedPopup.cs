/*
 * Popup that shows the old and new stamina cap after a campaign area is finished, then chains a
 * follow-up once it closes. Setting FinishedRace fills the texts, so the serialized fields must
 * already be wired up. Closing with OK removes the screen from ScreenStack. When it fades out, the
 * stored race decides what comes next: Area1 may push the new-player bundle offer, Area2 shows a
 * tutorial, and Area3 asks for a rating if the user has not rated yet.
 */
using System;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Common.User;
using UnityEngine;
using UnityEngine.UI;
using Common.Assets.Scripts.Common;
using Scripts.Client.UI.BasicControls;
using UnityEngine.Purchasing;
using TMPro;
using SellaRo.Assets.Scripts.Client.Common;
using Assets.SmartLocalization.Scripts.uGUI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    internal class MaxStaminaIncreasedPopup : ScreenLogic
    {
        [SerializeField] private LocalizedTmpText title;

        [SerializeField] private TMP_Text oldMaxStamina;

        [SerializeField] private TMP_Text newMaxStamina;

        [SerializeField] private Button buttonOk;

        /// <summary>
        /// Read later by OnAfterFadeout to pick the follow-up action.
        /// </summary>
        private GlobalCommon.CampaignRace finishedRace;

        public GlobalCommon.CampaignRace FinishedRace
        {
            get
            {
                return finishedRace;
            }

            set
            {
                // The value is stored even for races outside the switch, which return early and
                // leave the texts untouched.
                finishedRace = value;

                int oldMaxStaminaInt;
                int newMaxStaminaInt;

                switch (value)
                {
                    case GlobalCommon.CampaignRace.Area1:
                        // Each area raises the cap by one, or by two with DoubleStamina. For Area2
                        // with DoubleStamina the popup shows 26 → 28, and without it 13 → 14.
                        oldMaxStaminaInt = ClientUserDataManager.Instance.UserData.DoubleStamina ? 24 : 12;
                        newMaxStaminaInt = ClientUserDataManager.Instance.UserData.DoubleStamina ? 26 : 13;
                        break;
                    case GlobalCommon.CampaignRace.Area2:
                        oldMaxStaminaInt = ClientUserDataManager.Instance.UserData.DoubleStamina ? 26 : 13;
                        newMaxStaminaInt = ClientUserDataManager.Instance.UserData.DoubleStamina ? 28 : 14;
                        break;
                    case GlobalCommon.CampaignRace.Area3:
                        oldMaxStaminaInt = ClientUserDataManager.Instance.UserData.DoubleStamina ? 28 : 14;
                        newMaxStaminaInt = ClientUserDataManager.Instance.UserData.DoubleStamina ? 30 : 15;
                        break;
                    default:
                        return;
                }

                this.oldMaxStamina.text = oldMaxStaminaInt.ToString();
                this.newMaxStamina.text = newMaxStaminaInt.ToString();
                // The localized title receives the new cap as its only format parameter.
                this.title.TextKey = "UI.MaxStaminaIncreased";
                this.title.Parameters = new object[]
                {
                    newMaxStaminaInt
                };
            }
        }

        private void Awake()
        {
            // Registered once in Awake, so OK removes the screen, and the fade-out then triggers
            // OnAfterFadeout.
            buttonOk.onClick.AddListener(OnButtonOkClicked);
        }

        private void OnButtonOkClicked()
        {
            ScreenStack.Instance.RemoveScreen(this);
        }

        protected override void OnAfterFadeout()
        {
            if (finishedRace == GlobalCommon.CampaignRace.Area1)
            {
                TimeSpan timeSpan;
                // OfferExpired reports expiry as a bool; the remaining time it returns through
                // timeSpan is not used here.
                bool isTimeExpired = NewPlayerBundleEntry.OfferExpired(out timeSpan);
                // Matches any store product whose id contains "newplayerbundle", and yields null
                // when the shop has no such product loaded.
                Product newPlayerBundleProduct = OnlineShopPanel.Products.FirstOrDefault(p => p.definition.id.Contains("newplayerbundle"));
                // The offer is skipped once the user owns a hero with this occupation name.
                bool doesSpecialRobotHeroExist = ClientUserDataManager.Instance.UserData.InventoryHeroes.Any(ih => ih.OccupationName == "Player Hero HW2GO Robot");

                // All three conditions must hold: the offer is still running, the product was
                // found, and that hero is not owned.
                if (!isTimeExpired && newPlayerBundleProduct != null && !doesSpecialRobotHeroExist)
                {
                    ScreenStack.Instance.StartCoroutine(
                            ScreenStack.Instance.PushScreenNew<NewPlayerBundlePurchaseScreen>(
                            "Screens/NewPlayerBundlePurchaseScreen/Screen",
                            (screen) =>
                            {
                                // The product is wrapped so the screen can display it, and the buy
                                // callback unwraps it again through the cast below.
                                screen.Setup(new ProductNewPlayerBundle(newPlayerBundleProduct));
                                screen.BuyProductClicked =
                                    (IMarketPlaceProduct product) =>
                                    {
                                        // The purchase runs as a PendingAction, and the loading
                                        // circle is tied to that action.
                                        PendingAction action =
                                            OnlineShopPanel.BuyRealMoneyProduct((product as ProductNewPlayerBundle).Product);

                                        LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle",
                                            action);
                                    };
                            },
                            ScreenFade.FadeinTypes.ClassicPopup));
                }
            }
            else
            {
                // The Area2 and Area3 branches sit under else, so an Area1 race never reaches
                // them.
                if (finishedRace == GlobalCommon.CampaignRace.Area2)
                {
                    TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialDailyRift_Introduction);
                }
                else
                {
                    // The rating popup appears only when RatedUs is false, so a user who has rated
                    // does not see it again.
                    if (finishedRace == GlobalCommon.CampaignRace.Area3 &&
                        ClientUserDataManager.Instance.UserData.RatedUs == false)
                    {
                        ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<RateAppPopup>(
                            "Screens/RateAppPopup/Screen", null, ScreenFade.FadeinTypes.ClassicPopup));
                    }
                }
            }
        }
    }
}
