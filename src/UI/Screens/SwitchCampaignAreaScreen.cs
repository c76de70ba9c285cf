/*
 * Lets the player pick a campaign area from a horizontal scroll view and then sends the campaign
 * panel to that area. Start sets the scroll view's starting index from StarUpArea, wires both
 * buttons and the scroll events, and puts one area preview under each entry of AreaParents.
 * Whenever the scroll view starts moving to an item, the old preview's glow fades out and the new
 * one's fades in. Enter is enabled only for areas the user has reached. Enter and Cancel both take
 * the screen off the ScreenStack, and Enter may also switch the campaign panel's area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.UI.BasicControls;
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

namespace SellaRo.Assets.Scripts.Client.UI.Screens {
    public class SwitchCampaignAreaScreen : ScreenLogic {
        private const float AreaScaleUp = 1.2f;
        /// <summary>
        /// Length of each glow fade, passed as the tween duration to every ValueTo call below.
        /// </summary>
        private const float AreaScaleUpDuration = 0.15f;

        /// <summary>
        /// Entry i holds the preview for the i-th area and is looked up by the scroll view's item
        /// index, so it needs an entry for every index the scroll view can report.
        /// </summary>
        public List<RectTransform> AreaParents = new List<RectTransform>();

        public Button ButtonEnter;
        public Button ButtonCancel;
        public HorizontalScatteredScrollView AreaScrollView;

        public CampaignRace StarUpArea;
        /// <summary>
        /// Lets the first move event, where from and to are the same index, fade in the starting
        /// glow once; later same-index events leave the glows alone.
        /// </summary>
        private bool _firstTime = true;

        private void Start() {
            // The enum's numeric value is used directly as the scroll item index, so area values
            // and item positions must line up.
            AreaScrollView.StartUpIndex = (int)StarUpArea;

          ButtonEnter.onClick.AddListener(OnButtonEnterClicked);
            ButtonCancel.onClick.AddListener(OnButtonCancelClicked);

            AreaScrollView.FinishMovingToItem += OnFinishMoveToArea;
            AreaScrollView.StartMovingToItem += OnStartMoveToArea;
            
            // Enum.GetValues returns values sorted by numeric value, so allAreas[i] pairs with
            // AreaParents[i]; values of 100 and above are left out.
            var allAreas = Enum.GetValues(typeof(CampaignRace)).Cast<CampaignRace>().Where(r => (int) r < 100).ToList();
            // Taking the smaller count ignores surplus on either side, e.g. 5 areas and 4 parents
            // create 4 previews and drop the fifth area.
            for (var index = 0; index < Mathf.Min(allAreas.Count, AreaParents.Count); index++) {
                var previewObj = ResourceManager.InstantiateRectTransformPrefab("Menu",
                    "Screens/SwitchCampaignAreaScreen/CampaignAreaPreview", AreaParents[index].gameObject, Vector2.zero);
                previewObj.GetComponent<CampaignAreaPreview>().SetData(allAreas[index]);
            }
        }

        private void OnStartMoveToArea(int fromIndex, int toIndex) {
            if (fromIndex != toIndex) {
                SFXPlayer.Instance.PlayOneShot("PopUpOpen");

                var fromArea = AreaParents[fromIndex].GetComponentInChildren<CampaignAreaPreview>();
                // Tweens alpha from 1 to 0; each step reads the glow's current colour and replaces
                // only alpha, so its RGB is kept.
                fromArea.gameObject.ValueTo(1f, 0f, AreaScaleUpDuration, iTween.LoopType.none, iTween.EaseType.linear, (value) => {
                    var originalColor = fromArea.Glow.color;
                    fromArea.Glow.color = new Color(originalColor.r, originalColor.g, originalColor.b, value);
                });

                var toArea = AreaParents[toIndex].GetComponentInChildren<CampaignAreaPreview>();
                toArea.gameObject.ValueTo(0f, 1f, AreaScaleUpDuration, iTween.LoopType.none, iTween.EaseType.linear, (value) => {
                    var originalColor = toArea.Glow.color;
                    toArea.Glow.color = new Color(originalColor.r, originalColor.g, originalColor.b, value);
                });
              
            }
            else if (_firstTime) {
                // Cleared before the fade so any later event with equal indices skips this branch.
                _firstTime = false;
                var toArea = AreaParents[toIndex].GetComponentInChildren<CampaignAreaPreview>();
                toArea.gameObject.ValueTo(0f, 1f, AreaScaleUpDuration, iTween.LoopType.none, iTween.EaseType.linear,
                    (value) => {
                        var originalColor = toArea.Glow.color;
                        toArea.Glow.color = new Color(originalColor.r, originalColor.g, originalColor.b, value);
                    });
            }

           // Runs on every move start, same index included; e.g. with a campaign race of 2,
           // indices 0, 1 and 2 enable Enter and 3 disables it.
           ButtonEnter.interactable = toIndex <= (int) ClientUserDataManager.Instance.UserData.Campaign.Race;
        }

        private void OnFinishMoveToArea(int fromIndex, int toIndex) {
       
        }

        private void OnButtonEnterClicked() {
            // The screen is removed before switching, and choosing the area the map already shows
            // only closes it without calling SwitchToArea.
            ScreenStack.Instance.RemoveScreen(this);
            var campaignPanel = MainScreen.Instance.GetSubPanel<CampaignPanel>(MainScreen.SubPanelTypes.Campaign);
            if (AreaScrollView.CurrentItemIndex != (int) campaignPanel.CurrentArea) {
                // The scroll index is cast back to the enum, and the map opens at its bottom
                // position.
                campaignPanel.SwitchToArea((CampaignRace)AreaScrollView.CurrentItemIndex, CampaignPanel.StartUpPosition.Bottom);
            }
        }

        private void OnButtonCancelClicked() {
            ScreenStack.Instance.RemoveScreen(this);
        }
    }
}
