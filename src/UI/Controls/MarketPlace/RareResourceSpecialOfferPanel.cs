/*
 * Displays one rare-resource special offer in a marketplace slot and lets the player buy it. Setup
 * stores the offer and a refresh callback and fills in the name, quantity, sprite and price; a
 * null offer leaves a disabled placeholder instead. Update then checks the offer against UTC time
 * every frame, enabling the button only inside its availability window and showing a countdown to
 * AvailableFrom before that. Clicking buy checks the local balance and sends a
 * UseSpecialOfferMessage. On success the server's balances and refreshed offer list are written
 * back into the client user data, and that list is handed to the Setup callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Assets.SmartLocalization.Scripts.uGUI;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
  internal class RareResourceSpecialOfferPanel : MonoBehaviour
  {
    public Button ButtonBuy;
    public LocalizedTmpText OfferContentsText;
    public TMP_Text OfferQuantityText;
    public Image ItemImage;
    public TMP_Text DiamondPrice;

    /// <summary>
    /// Both fields are set only by Setup; a null offer marks an empty slot, which the buy handler
    /// and Update treat as a no-op.
    /// </summary>
    private Action<List<UserSpecialOfferData>> _userSpecialOffersRefreshed;
    private UserSpecialOfferData _userSpecialOfferData;

    void Awake()
    {
      ButtonBuy.onClick.AddListener(OnButtonBuyClicked);
    }

    /// <summary>
    /// True once ExpireOn is strictly earlier than the current UTC time; this requires Setup to
    /// have stored a non-null offer.
    /// </summary>
    public bool OfferExpired
    {
      get { return _userSpecialOfferData.ExpireOn < DateTime.UtcNow; }
    }

    public void Setup(UserSpecialOfferData specialOffer, Action<List<UserSpecialOfferData>> userSpecialOffersRefreshed)
    {
      _userSpecialOfferData = specialOffer;
       _userSpecialOffersRefreshed = userSpecialOffersRefreshed;
      // The callback is stored before this check, so an empty slot still keeps it. Because Update
      // returns early on a null offer, the button disabled here stays disabled.
      if (specialOffer == null)
      {
        OfferContentsText.gameObject.SetActive(false);
        OfferQuantityText.text = string.Empty;
        ItemImage.color = Color.clear;
        DiamondPrice.text = string.Format("{0} {1}",
          InlineSpritesHelper.SetSizeAndVerticalOffset(InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Diamond), 150, -0.15f),
          3);
        ButtonBuy.interactable = false;
        return;
      }

      var allResources = ResourceManager.LoadSubAssets<Sprite>("UICommon", "Textures/Resource");

      OfferContentsText.gameObject.SetActive(true);
      // Reward types without a case here leave TextKey at whatever value it already had.
      switch (specialOffer.RewardType)
      {
        case ClientRewardBase.RewardType.ElementShardGold:
          OfferContentsText.TextKey = "UI.Common.MetalShard";
          break;
        case ClientRewardBase.RewardType.ElementShardWood:
          OfferContentsText.TextKey = "UI.Common.WoodShard";
          break;
        case ClientRewardBase.RewardType.ElementShardWater:
          OfferContentsText.TextKey = "UI.Common.WaterShard";
          break;
        case ClientRewardBase.RewardType.ElementShardFire:
          OfferContentsText.TextKey = "UI.Common.FireShard";
          break;
        case ClientRewardBase.RewardType.ElementShardEarth:
          OfferContentsText.TextKey = "UI.Common.EarthShard";
          break;
        case ClientRewardBase.RewardType.Mythril:
          OfferContentsText.TextKey = "UI.Common.Mythril";
          break;
      }

      // A RewardQuantity of 5 reads "x5".
      OfferQuantityText.text = string.Format("x{0}", specialOffer.RewardQuantity);
      // The sprite is matched by the enum name of RewardType, for example a sprite named Mythril
      // for RewardType.Mythril; First throws if no loaded sprite has that name.
      ItemImage.sprite = allResources.First(s => s.name == specialOffer.RewardType.ToString());
      // Every price type other than Diamond gets the gold icon.
      var priceTag = specialOffer.RequiredPriceType == UserSpecialOfferData.PriceType.Diamond
        ? InlineSpritesHelper.SpriteTag.Diamond
        : InlineSpritesHelper.SpriteTag.Gold;
      DiamondPrice.text = string.Format("{0} {1}",
        InlineSpritesHelper.SetSizeAndVerticalOffset(InlineSpritesHelper.GetSpriteTag(priceTag), 150, -0.15f),
        specialOffer.Price);
      // Update overrides this every frame from the availability window.
      ButtonBuy.interactable = true;
    }

    private void OnButtonBuyClicked()
    {
      if (_userSpecialOfferData == null)
      {
        return;
      }

      // The balance of the offer's price type is checked.
      var inventory = ClientUserDataManager.Instance.UserData.InventoryData;
      // For a Gold offer priced 50 with 30 gold on hand, 50 > 30, so the popup appears and no
      // request is sent; an equal balance passes.
      if (_userSpecialOfferData.Price > (_userSpecialOfferData.RequiredPriceType == UserSpecialOfferData.PriceType.Diamond ? inventory.Diamond : inventory.Gold))
      {
        ScreenStack.Instance.PopupNoCloseButton("ErrorMessage.NotEnoughDiamond", "UI.Common.OK");
        return;
      }

      var message = new UseSpecialOfferMessage(new UseSpecialOfferMessage.RequestData
      {
        UserId = ClientUserDataManager.Instance.UserData.UserId,
        OfferId = _userSpecialOfferData.Id
      });
      // OnSpecialOfferUsed or OnNetworkError receives the outcome, and the returned pending action
      // is handed to the loading circle.
      var pendingAction = HttpMessageManager.SendHttpMessage(message, OnSpecialOfferUsed, OnNetworkError, 15f, null);
      LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
    }

    //Event Handler
    private void OnSpecialOfferUsed(UseSpecialOfferMessage.ResponseData response)
    {
      // Logs the offer's Price as a sink of its currency.
      AnalyticsEventHelper.CurrencyEvent(GlobalCommon.SourceAndSinks.Sink_Shop_RandomRareResource,
        _userSpecialOfferData.RequiredPriceType == UserSpecialOfferData.PriceType.Diamond ? GlobalCommon.CurrencyType.Diamond : GlobalCommon.CurrencyType.Gold,
        -_userSpecialOfferData.Price);
      
      // The first callback fills the success screen and copies the server's Gold and Diamond
      // balances into the local inventory before firing the refresh event, so listeners read the
      // new values. The second stores the refreshed offer list in user data and passes the same
      // list to the callback given to Setup.
      ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<PurchaseSuccessScreen>(
        "Screens/PurchaseSuccessScreen/Screen",
        screen =>
        {
          screen.Rewards = response.Rewards;
          screen.ShowTutorialBackToInventoryScreen = false;
          screen.RewardSource = GlobalCommon.SourceAndSinks.Source_PurchaseWithDiamonds;
          ClientUserDataManager.Instance.UserData.InventoryData.Gold = response.UserGold;
          ClientUserDataManager.Instance.UserData.InventoryData.Diamond = response.UserDiamond;
          ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
        }, ScreenFade.FadeinTypes.None, false, true, false,
        screen =>
        {
          ClientUserDataManager.Instance.UserData.UserSpecialOffers = response.RefreshedSpecialOfferData;
          if (_userSpecialOffersRefreshed != null)
          {
            _userSpecialOffersRefreshed(response.RefreshedSpecialOfferData);
          }
        }));
    }

    /// <summary>
    /// Both error strings are ignored; only a generic popup is shown.
    /// </summary>
    private void OnNetworkError(string error, string errorDetails)
    {
      ScreenStack.Instance.PopupNoCloseButton("ErrorMessage.NetworkError", "UI.Common.OK");
    }

    /// <summary>
    /// Runs every frame so the button state and price text follow the clock, since availability can
    /// change while the panel is open.
    /// </summary>
    void Update()
    {
      if (_userSpecialOfferData == null)
      {
        return;
      }

      var now = DateTime.UtcNow;
      // The offer counts as available from the exact AvailableFrom instant, and the button turns
      // off as soon as ExpireOn is reached.
      var available = _userSpecialOfferData.AvailableFrom <= now;
      var expired = _userSpecialOfferData.ExpireOn <= now;

      ButtonBuy.interactable = available && !expired;

      // Once available, the price is shown with the icon of its price type, as in Setup.
      if (available)
      {
        DiamondPrice.text = string.Format("{0} {1}",
          InlineSpritesHelper.SetSizeAndVerticalOffset(InlineSpritesHelper.GetSpriteTag(_userSpecialOfferData.RequiredPriceType == UserSpecialOfferData.PriceType.Diamond
            ? InlineSpritesHelper.SpriteTag.Diamond
            : InlineSpritesHelper.SpriteTag.Gold), 150, -0.15f),
          _userSpecialOfferData.Price);
      }
      else
      {
        // Before the offer opens, the price label doubles as a countdown.
        var timeLeft = _userSpecialOfferData.AvailableFrom - now;
        // Total hours are shown, so a wait of 1 day 2 hours reads "26:00:00".
        DiamondPrice.text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeLeft.TotalHours, timeLeft.Minutes, timeLeft.Seconds);
      }
    }
  }
}
