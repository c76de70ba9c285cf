/*
 * Lets the player choose a profile portrait from two tables, hero portraits and monster portraits,
 * and saves the choice on the server. Start reads the stored portrait id, shows its sprite in the
 * preview, and builds one control per table entry with its own unlock rule. Clicking a control
 * goes through OnPortraitUsed, which changes only the pending id and the preview. Confirm sends a
 * request only when the pending id differs from the stored one. On success the stored id is
 * updated, listeners are told and the popup closes; on failure or a network error the popup stays
 * open and escape is enabled again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class SetUserPortraitPopup : BasicControls.EscapableScreen
    {
        public UnityEngine.UI.Button ButtonClose;
        public UnityEngine.UI.Button ButtonConfirm;
        public Image UserPortrait;
        public GameObject PortraitsParent;

        /// <summary>
        /// Called with the server-confirmed id after a successful save; it may be unset, so it is
        /// null-checked before each call.
        /// </summary>
        public Action<int> UserPortraitIdChanged;

        /// <summary>
        /// Pending selection: it starts as the stored id and is compared with it again on confirm
        /// to decide whether a request is needed at all.
        /// </summary>
        private int _userPortraitId;
        private readonly List<Controls.UserPortraitControl> _userPortraitControls = new List<Controls.UserPortraitControl>();

        protected override void OnAfterFadein()
        {
            // Escape is enabled only once fade-in ends; OnButtonConfirmClicked turns it off while
            // a request is in flight and each response path turns it back on.
            CanEscape = true;
        }

        void Start()
        {
            _userPortraitId = ClientUserDataManager.Instance.UserData.PortraitId;
            ButtonClose.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None));
            ButtonConfirm.onClick.AddListener(OnButtonConfirmClicked);
            UserPortrait.overrideSprite = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", UserPortraitCommon.GetUserPortraitName(_userPortraitId, "Odin"));

            foreach (var kvp in UserPortraitCommon.UserHeroPortraitMap)
            {
                // A hero portrait is usable when at least one inventory hero has an OccupationName
                // equal to the entry's Item1.
                bool canUse = ClientUserDataManager.Instance.UserData.InventoryHeroes.FirstOrDefault(h => h.OccupationName == kvp.Value.Item1) != null;
                bool inUse = ClientUserDataManager.Instance.UserData.PortraitId == kvp.Key;
                var prefab = ResourceManager.InstantiatePrefab("Menu", "Screens/SetUserPortraitPopup/PortraitControl", PortraitsParent, Vector3.zero, Quaternion.identity);
                var control = prefab.GetComponent<Controls.UserPortraitControl>();
                control.Setup(kvp.Key, kvp.Value.Item2, canUse, inUse, OnPortraitUsed);
                _userPortraitControls.Add(control);
            }
            foreach (var kvp in UserPortraitCommon.MonsterPortraitMap)
            {
                // With >=, reaching the entry's Item1 race or any later one unlocks the portrait.
                bool canUse = ClientUserDataManager.Instance.UserData.Campaign.Race >= kvp.Value.Item1;
                bool inUse = ClientUserDataManager.Instance.UserData.PortraitId == kvp.Key;
                var prefab = ResourceManager.InstantiatePrefab("Menu", "Screens/SetUserPortraitPopup/PortraitControl", PortraitsParent, Vector3.zero, Quaternion.identity);
                var control = prefab.GetComponent<Controls.UserPortraitControl>();
                control.Setup(kvp.Key, kvp.Value.Item2,  canUse, inUse, OnPortraitUsed);
                _userPortraitControls.Add(control);
            }
        }

        private void OnButtonConfirmClicked()
        {
            // An unchanged selection closes the popup without contacting the server.
            if (_userPortraitId != ClientUserDataManager.Instance.UserData.PortraitId)
            {
                // Blocks escape so the popup cannot be closed while OnResponseReceived or
                // OnNetworkError is still pending.
                CanEscape = false;
                var message = new SetUserPortraitMessage(new SetUserPortraitMessage.RequestData
                {
                    PortraitId = _userPortraitId,
                    UserId = ClientUserDataManager.Instance.UserData.UserId
                });
                GamePlay.PendingActions.PendingAction actionInProgress = HttpMessageManager.SendHttpMessage<SetUserPortraitMessage.RequestData, SetUserPortraitMessage.ResponseData>(message, OnResponseReceived, OnNetworkError, 15f, null);
                // The loading circle is tied to the pending action returned by the send call.
                BasicControls.LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", actionInProgress, null);
            }
            else
            {
                ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
            }
        }

        private void OnResponseReceived(SetUserPortraitMessage.ResponseData response)
        {
            if (response.Result)
            {
                // Stores the id the server returned, not _userPortraitId.
                ClientUserDataManager.Instance.UserData.PortraitId = response.NewPortraitId;
                if (UserPortraitIdChanged != null)
                {
                    UserPortraitIdChanged(response.NewPortraitId);
                }
                ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
            }
            else
            {
                // A rejected save leaves the popup open with the pending selection unchanged.
                CanEscape = true;
            }
        }

        private void OnNetworkError(string error, string errorDetails)
        {
            CanEscape = true;
            ScreenStack.Instance.PopupNoCloseButton("ErrorMessage.NetworkError", "UI.Common.OK");
        }

        private void OnPortraitUsed(int portraitId)
        {
            // Finds the control of the previous pending id before it is overwritten and clears its
            // in-use mark; if no control matches, nothing is cleared.
            Controls.UserPortraitControl last =_userPortraitControls.FirstOrDefault(pc => pc.UserPortraitId == _userPortraitId);
            if (last != null)
            {
                last.NotUsing();
            }
            _userPortraitId = portraitId;
            UserPortrait.overrideSprite = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", UserPortraitCommon.GetUserPortraitName(portraitId, "Odin"));
        }
    }
}
