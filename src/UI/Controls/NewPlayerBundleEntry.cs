/*
 * Shows a time-limited entry button for the new-player bundle and opens its purchase screen. Every
 * frame, Update removes the entry once the player owns the HW2GO robot hero or the window measured
 * from account creation has run out. It keeps the entry hidden until a store product whose id
 * contains "newplayerbundle" is found, and otherwise shows the remaining time. The static
 * OfferExpired computes that window for any caller.
 */
using System;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
  public class NewPlayerBundleEntry : MonoBehaviour
  {
    [SerializeField]
    private CanvasGroup _parent;
    [SerializeField]
    private Button _buttonEntry;
    [SerializeField]
    private TMP_Text _countdownText;

    private Product _newPlayerBundleProduct;
    private bool _purchaseInProgress;

    private bool OwnHW2GO()
    {
      return ClientUserDataManager.Instance.UserData.InventoryHeroes.Any(ih => ih.OccupationName == "Player Hero HW2GO Robot");
    }

    public static bool OfferExpired(out TimeSpan countdown)
    {
      // If CreatedTime lies in the future, the elapsed time is clamped to zero, so countdown never
      // exceeds the full valid duration. With a 48-hour duration and a 47.5-hour-old account,
      // countdown is 30 minutes and the method returns false.
      var firstPlay = DateTime.UtcNow - ClientUserDataManager.Instance.UserData.CreatedTime;
      if (firstPlay < TimeSpan.Zero)
      {
        firstPlay = TimeSpan.Zero;
      }

      countdown = GlobalCommon.NewPlayerBundleValidDuration - firstPlay;
      return countdown <= TimeSpan.Zero;
    }

    void Awake()
    {
      _buttonEntry.onClick.AddListener(OnButtonEntryClicked);
    }

    void Start()
    {
      if (OwnHW2GO())
      {
        Destroy(gameObject);
      }
    }

    private void OnButtonEntryClicked()
    {
      ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<NewPlayerBundlePurchaseScreen>(
        "Screens/NewPlayerBundlePurchaseScreen/Screen",
        screen =>
        {
          screen.Setup(new ProductNewPlayerBundle(_newPlayerBundleProduct));
          screen.BuyProductClicked = product =>
          {
            // The screen hands back the wrapper it was given, so the cast recovers it and the
            // underlying store Product is bought.
            var pendingAction = OnlineShopPanel.BuyRealMoneyProduct((product as ProductNewPlayerBundle).Product);
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
          };
        },
        ScreenFade.FadeinTypes.ClassicPopup, true));
    }

    void Update()
    {
      if (OwnHW2GO())
      {
        Destroy(gameObject);
        // Destroy is deferred to the end of the frame, so without this return the rest of Update
        // would still run.
        return;
      }

      if (_newPlayerBundleProduct == null)
      {
        // The product is looked up every frame until the store list contains a match, then cached.
        _newPlayerBundleProduct = OnlineShopPanel.Products.FirstOrDefault(p => p.definition.id.Contains("newplayerbundle"));
      }

      if (_newPlayerBundleProduct == null)
      {
        _parent.alpha = 0;
        _buttonEntry.interactable = false;
        return;
      }

      _parent.alpha = 1;
      _buttonEntry.interactable = true;
      TimeSpan countdown;
      if (OfferExpired(out countdown))
      {
        Destroy(gameObject);
      }
      else
      {
        // Hours are not padded, so 5 h 3 min 9 s reads "5:03:09" and 30 hours reads "30:00:00".
        _countdownText.text = string.Format("{0}:{1:00}:{2:00}", (int)countdown.TotalHours, countdown.Minutes, countdown.Seconds);
      }
    }
  }
}
