/*
 * On Start, builds one row for each module held by the InGameProfileManager singleton, in the
 * order that collection gives them. Each row is an instance of the serialized prefab, placed as a
 * child of this panel, and receives its module through Setup.
 */
namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    using SellaRo.Assets.Scripts.Client.Profile;

    using UnityEngine;

    public class InGameProfilePanel : MonoBehaviour
    {
        [SerializeField]
        private InGameProfileModulePanel _profileModuelPanelPrefab;

        private void Start()
        {
            var profileModules = InGameProfileManager.Instance.ProfileModules;

            foreach (var profileModule in profileModules)
            {
                this.LoadProfileModule(profileModule);
            }
        }

        private void LoadProfileModule(InGameProfileModule profileModule)
        {
            var panel = Instantiate(this._profileModuelPanelPrefab, this.transform);

            panel.Setup(profileModule);
        }
    }
}
