/*
 * Binds a button and a loading indicator to the shared TapjoyOfferWallManager and relays its show
 * and dismiss events to this panel's public handlers. The panel subscribes to the manager in
 * OnEnable and unsubscribes in OnDisable, so events reach it only while it is active. It also
 * polls IsContentReady every frame to show the loading circle and lock the button until content is
 * ready.
 */
using System;
using SellaRo.Assets.Scripts.Client.Common.Helpers;
using UnityEngine;
using UnityEngine.UI;


namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
  public class TapjoyOfferWallPanel : MonoBehaviour
  {
    [SerializeField]
    private Button buttonShowContent;

    [SerializeField]
    private GameObject loadingCircle;

    public Action ContentShowHandler;
    public Action ContentDismissedHandler;

    void OnEnable()
    {
      TapjoyOfferWallManager.Instance.ContentShowHandler += OnContentShow;
      TapjoyOfferWallManager.Instance.ContentDismissedHandler += OnContentDismissed;
    }

    void OnDisable()
    {
      TapjoyOfferWallManager.Instance.ContentShowHandler -= OnContentShow;
      TapjoyOfferWallManager.Instance.ContentDismissedHandler -= OnContentDismissed;
    }

    void Awake()
    {
      buttonShowContent.onClick.AddListener(OnButtonShowContentClicked);
      // Sets the initial state before the first Update runs.
      loadingCircle.SetActive(!TapjoyOfferWallManager.Instance.IsContentReady);
    }

    void Update()
    {
      var isContentReady = TapjoyOfferWallManager.Instance.IsContentReady;
      loadingCircle.SetActive(!isContentReady);

      buttonShowContent.interactable = isContentReady;
    }

    private void OnButtonShowContentClicked()
    {
      TapjoyOfferWallManager.Instance.ShowContent();
    }


    /// <summary>
    /// The public handlers are optional, hence the null checks here and below.
    /// </summary>
    private void OnContentShow()
    {
      if (ContentShowHandler != null)
      {
        ContentShowHandler();
      }
    }

    private void OnContentDismissed()
    {
      if (ContentDismissedHandler != null)
      {
        ContentDismissedHandler();
      }
    }
  }
}
