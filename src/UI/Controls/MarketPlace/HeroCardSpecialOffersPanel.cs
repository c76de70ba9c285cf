/*
 * Shows up to two hero-card special offers in two child panels and fetches a fresh offer list from
 * the server when either panel reports that its offer has expired. Setup gives the caller's first
 * two offers to the panels, along with a callback. Update checks the panels' expiry every frame
 * and, guarded by _refreshingSpecialOffers, queues a single pending action that runs
 * RefreshSpecialOffers. That coroutine sends the refresh request under a local loading circle, and
 * the success handler stores the full list in the user data and fills the panels again. OnDestroy
 * stops any pending action that is still held.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    public class HeroCardSpecialOffersPanel : MonoBehaviour
    {
        [SerializeField]  private HeroCardSpecialOfferPanel OfferPanel1;
        [SerializeField] private HeroCardSpecialOfferPanel OfferPanel2;
        /// <summary>
        /// Set when a refresh is queued. It is cleared by either network handler, or when the send
        /// coroutine finishes. While it is set, Update skips the expiry check, so only one refresh
        /// runs at a time.
        /// </summary>
        private bool _refreshingSpecialOffers;
        private PendingAction _refreshSpecialOffersAction;
        private PendingAction _sendRefreshSpecialOfferMessageAction;

        public void Setup(List<UserSpecialOfferData> heroCardSpecialOffers,
            System.Action<List<UserSpecialOfferData>> userSpecialOffersRefreshed)
        {
            // ElementAtOrDefault returns null for a missing offer. With one offer the second panel
            // is set up with null, and with no offers both panels are.
            OfferPanel1.Setup(heroCardSpecialOffers.ElementAtOrDefault(0));
            OfferPanel2.Setup(heroCardSpecialOffers.ElementAtOrDefault(1));
            OfferPanel1.UserSpecialOffersRefreshed = userSpecialOffersRefreshed;
            OfferPanel2.UserSpecialOffersRefreshed = userSpecialOffersRefreshed;
        }

        // Update is called once per frame
        void Update()
        {
            if (_refreshingSpecialOffers) return;
            if (OfferPanel1.OfferExpired || OfferPanel2.OfferExpired)
            {
                _refreshingSpecialOffers = true;
                _refreshSpecialOffersAction =
                    PendingAction.CreateNew("Refresh Special Offers", RefreshSpecialOffers);
            }
        }

        void OnDestroy()
        {
            if (_sendRefreshSpecialOfferMessageAction != null)
            {
                _sendRefreshSpecialOfferMessageAction.Stop();
                _sendRefreshSpecialOfferMessageAction = null;
            }

            if (_refreshSpecialOffersAction != null)
            {
                _refreshSpecialOffersAction.Stop();
                _refreshSpecialOffersAction = null;
            }
        }

        /// <summary>
        /// Runs inside the pending action. It builds the request for the current user and starts
        /// the send with both handlers. It then attaches a loading circle to this object, tied to
        /// the send action, and waits on the send coroutine before clearing the send action and the
        /// flag.
        /// </summary>
        private IEnumerator RefreshSpecialOffers()
        {
            var message =
                new RefreshSpecialOfferMessage(new RefreshSpecialOfferMessage.RequestData()
                {
                    UserId = ClientUserDataManager.Instance.UserData.UserId
                });
            _sendRefreshSpecialOfferMessageAction = HttpMessageManager
              .SendHttpMessage<RefreshSpecialOfferMessage.RequestData,
                RefreshSpecialOfferMessage.ResponseData>(message,
                OnSpecialOfferRefreshed, OnNetworkError);
            LoadingCircle.Create("Menu",  @"Common/Controls/LocalLoadingCircle", _sendRefreshSpecialOfferMessageAction, gameObject);
            yield return _sendRefreshSpecialOfferMessageAction.Coroutine;
            _sendRefreshSpecialOfferMessageAction = null;
            _refreshingSpecialOffers = false;
        }

        private void OnNetworkError(string error, string errorDetails)
        {
            _refreshSpecialOffersAction = null;
            _refreshingSpecialOffers = false;
        }

        private void OnSpecialOfferRefreshed(RefreshSpecialOfferMessage.ResponseData response)
        {
            _refreshSpecialOffersAction = null;
            _refreshingSpecialOffers = false;
            ClientUserDataManager.Instance.UserData.UserSpecialOffers = response.RefreshedSpecialOfferData;
            // Unity's overloaded == reports a destroyed object as null. If this panel is gone, the
            // user data is still updated but the child panels are not touched.
            if (gameObject == null) return;
            // Only hero-card rewards are shown, ordered by RewardTypeExtra. The first two in that
            // order go to panel 1 and panel 2, and a shorter list leaves null for the missing
            // slot.
            var heroCardOffers = response.RefreshedSpecialOfferData
                .Where(uso => uso.RewardType == ClientRewardBase.RewardType.HeroCard)
                .OrderBy(uso => uso.RewardTypeExtra).ToList();
            OfferPanel1.Setup(heroCardOffers.ElementAtOrDefault(0));
            OfferPanel2.Setup(heroCardOffers.ElementAtOrDefault(1));
        }
    }
}
