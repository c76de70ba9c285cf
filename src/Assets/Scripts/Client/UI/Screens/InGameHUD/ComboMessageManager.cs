/*
 * Spawns floating messages on its own canvas when the gameplay context reports a combo count
 * change or a captured element shard. Start subscribes both handlers and puts the canvas in
 * screen-space-camera mode on the context's UI camera. Each handler maps a gem board cell to world
 * space, then to the main gameplay camera's viewport, then to canvas units, and instantiates a
 * prefab as a child at that point. Shard messages then tween toward the canvas centre. Combo
 * messages are scaled by the count and also shake the camera.
 */
using UnityEngine;
using UnityEngine.UI;
using Scripts.Client.GamePlay;
using Scripts.Client.Common;
using static Common.Assets.Scripts.Common.GlobalCommon;
using System.Linq;
using TMPro;

namespace Assets.Scripts.Client.UI.Screens.InGameHUD
{
    [RequireComponent(typeof(Canvas))]
    public class ComboMessageManager : MonoBehaviour
    {
        public Color Combo2Color;
        public Color Combo3Color;
        public Color Combo4Color;
        public Color Combo5Color;
        public Color Combo6Color;
        public Color Combo7OrMoreColor;

        void Start()
        {
            GamePlayContext.Instance.ComboCountChanged += OnComboCountChanged;
            GamePlayContext.Instance.ElementShardCaptured += OnElementShardCaptured;

            Canvas myCanvas = GetComponent<Canvas>();
            myCanvas.renderMode = RenderMode.ScreenSpaceCamera;
            myCanvas.worldCamera = GamePlayContext.Instance.UICamera;
            myCanvas.sortingLayerName = "UI";
            myCanvas.planeDistance = 999;
        }

        #region Private methods

        private void OnElementShardCaptured(GemElement element, int column, int row)
        {
            Vector3 worldPos = GamePlayContext.Instance.GemBoard.GetWorldPosition(new GemLocation(column, row));
            Vector3 viewPortPoint = GamePlayContext.Instance.GamePlayMainCamera.WorldToViewportPoint(worldPos);
            Canvas myCanvas = GetComponent<Canvas>();
            // Viewport coordinates run from 0 to 1, so multiplying by the pixel size and dividing
            // by scaleFactor gives canvas units. For example, viewport x 0.5 on a 1920-pixel-wide
            // canvas with scaleFactor 2 gives 480.
            Vector2 canvasPos = new Vector2(viewPortPoint.x * myCanvas.pixelRect.width / myCanvas.scaleFactor,
                viewPortPoint.y * myCanvas.pixelRect.height / myCanvas.scaleFactor);

            var shardMessageObj = ResourceManager.InstantiateRectTransformPrefab(
                "GamePlay",
                "Common/Prefabs/ElementShardMessage",
                gameObject,
                new Vector2(canvasPos.x, canvasPos.y));

            var shardImage = shardMessageObj.GetComponentInChildren<Image>();
            Sprite[] sprites = ResourceManager.LoadSubAssets<Sprite>(
                "UICommon",
                "Textures/Resource");
            // Enumerable.First throws if no sprite in the sheet is named "ElementShard" followed
            // by the element's enum name.
            shardImage.sprite = sprites.First(s => s.name == "ElementShard" + element);

            // A two-point path from the capture point to the centre of the canvas, in the same
            // canvas units.
            Vector3[] path = new Vector3[] 
            {
                new Vector3(canvasPos.x, canvasPos.y),
                new Vector3(myCanvas.pixelRect.width / myCanvas.scaleFactor / 2, myCanvas.pixelRect.height / myCanvas.scaleFactor / 2),
            };

            Assets.Scripts.Client.Common.ITweenHelper.MoveAlongPath(shardMessageObj, path, iTween.EaseType.easeOutCirc, iTween.LoopType.none, 0.30f, delay: 0.40f);
        }

        private void OnComboCountChanged(GemLocation location, int newComboCount)
        {
            // A count of zero or below shows nothing and does not shake the camera.
            if (newComboCount < 1)
            {
                return;
            }

            Vector3 worldPos = GamePlayContext.Instance.GemBoard.GetWorldPosition(location);
            Vector3 viewPortPoint = GamePlayContext.Instance.GamePlayMainCamera.WorldToViewportPoint(worldPos);
            Canvas myCanvas = GetComponent<Canvas>();
            Vector2 canvasPos = new Vector2(viewPortPoint.x * myCanvas.pixelRect.width / myCanvas.scaleFactor,
                viewPortPoint.y * myCanvas.pixelRect.height / myCanvas.scaleFactor);
            
            var comboMessageObj = ResourceManager.InstantiateRectTransformPrefab(
                "GamePlay",
                "Common/Prefabs/ComboMessage",
                gameObject,
                new Vector2(canvasPos.x, canvasPos.y));
            var comboRectTrans = comboMessageObj.GetComponent<RectTransform>();
            // Growth is 10% per combo, capped at double size. Combo 1 gives 1.1, combo 5 about
            // 1.61, combo 7 about 1.95, and combo 8 would be about 2.14 but is clamped to 2.
            float scale = Mathf.Min(2f, Mathf.Pow(1.1f, newComboCount));
            comboRectTrans.localScale = new Vector3(scale, scale, 1);
            var comboText = comboMessageObj.GetComponentInChildren<TMP_Text>();
            comboText.text = string.Format("Combo X {0}", newComboCount);

            GamePlayContext.Instance.ShakeCamera(newComboCount);
        }

        #endregion
    }
}
