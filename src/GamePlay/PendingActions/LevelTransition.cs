/*
 * Changes scenes by way of a loading scene. LoadLevel sets InTransition and creates the action,
 * which runs later as a PendingAction. The action opens the loading scene and waits a frame for
 * it. It then unloads the old scene's bundles and loads the listed bundles one after another.
 * After an optional one-second pause for a cross-fade, it opens the new scene.
 */
using System.Collections;
using System.Collections.Generic;
using Scripts.Client.Common;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    /// <summary>
    /// Goes to a scene through a loading scene: in the loading scene it unloads the bundles the
    /// old scene used and loads the ones the new scene needs, then opens the new scene.
    /// </summary>
    public class LevelTransition : PendingAction
    {
        private const float CrossFadeWaitingSeconds = 1f;

        private string _newSceneName;
        private string _loadingSceneName;
        private List<string> _unloadAssetBundleNames;
        private List<string> _waitAssetBundleNames;
        private bool _crossFadeWaitingTime;

        public static bool InTransition { get; private set; }

        public static LevelTransition LoadLevel(string newSceneName, string loadingSceneName, List<string> unloadAssetBundleNames, List<string> waitAssetBundleNames, bool bCrossFadeWaitingTime = false)
        {
            // Set at creation, so the flag is already true while the action waits in the queue.
            InTransition = true;
            var transition = CreateNew<LevelTransition>("Level transition to " + newSceneName);
            transition._newSceneName = newSceneName;
            transition._loadingSceneName = loadingSceneName;
            transition._unloadAssetBundleNames = unloadAssetBundleNames;
            transition._waitAssetBundleNames = waitAssetBundleNames;
            transition._crossFadeWaitingTime = bCrossFadeWaitingTime;
            return transition;
        }

        protected override IEnumerator DoThings()
        {
            SceneManager.LoadScene(_loadingSceneName);
            // LoadScene takes effect on a later frame, so this wait lets the loading scene become
            // active before the unloading starts.
            yield return null;

            foreach (var bundle in _unloadAssetBundleNames)
            {
                ResourceManager.UnloadAssetBundle(bundle, true);
            }

            foreach (var bundle in _waitAssetBundleNames)
            {
                // Each bundle finishes loading before the next one starts.
                yield return ResourceManager.LoadAssetBundle(bundle, null).Coroutine;
            }

            if (_crossFadeWaitingTime)
            {
                yield return new WaitForSeconds(CrossFadeWaitingSeconds);
            }

            SceneManager.LoadScene(_newSceneName);
            // Cleared right after the new scene is requested, although that scene only becomes
            // active on a later frame.
            InTransition = false;
        }
    }
}
