/*
 * A portrait tile the player can pick. Setup stores the id, sprite name, discovered and in-use
 * state and a callback, and Start reads them, so Setup must run before Start. Start loads the
 * sprite from the "HeroesAndMonsters" bundle, gives undiscovered portraits the black-and-white
 * material and shows the frame on the one in use.
 */
using System;
using Scripts.Client.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    public class UserPortraitControl : MonoBehaviour
    {
        public Button ClickButton;

        public Image Portrait;

        public Image SelectedFrame;

        public Material BlackWhiteMaterial;

        public int UserPortraitId { get; private set; }

        private string _portraitName;

        private bool _discovered;

        private bool _used;

        private Action<int> _portraitUsed;

        public void Setup(int userPortraitId, string portraitName, bool discovered, bool used, Action<int> portraitUsed)
        {
            UserPortraitId = userPortraitId;
            _portraitName = portraitName;
            _discovered = discovered;
            _used = used;
            _portraitUsed = portraitUsed;
        }

        public void NotUsing()
        {
            SelectedFrame.gameObject.SetActive(false);
            _used = false;
        }

        private void Start()
        {
            ClickButton.onClick.AddListener(OnClicked);

            Portrait.overrideSprite = ResourceManager.LoadAsset<Sprite>("HeroesAndMonsters", _portraitName);

            Portrait.material = _discovered ? null : BlackWhiteMaterial;

            SelectedFrame.gameObject.SetActive(_used);
        }

        private void OnClicked()
        {
            // Clicks on undiscovered or already used tiles do nothing; otherwise this tile shows
            // its frame and reports its id, while other tiles are cleared only through NotUsing.
            if (!_discovered) return;

            if (!_used)
            {
                _used = true;

                SelectedFrame.gameObject.SetActive(true);

                _portraitUsed?.Invoke(UserPortraitId);
            }
        }
    }
}
