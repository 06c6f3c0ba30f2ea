/*
 * Loads scenes by index or name through a singleton that survives scene changes. The plain loaders
 * wait delayStartLoading seconds and then load at once. The async loaders also show an optional
 * loading menu, drive an optional scrollbar with normalized progress, and raise start and finish
 * callbacks.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace WeldeRen.Scripts.Scene
{
    public class CustomScene : MonoBehaviour
    {
        public static CustomScene Instance;
        
        [Header("Loading Settings")]
        [SerializeField] private float delayStartLoading = 0f;
        
        [Header("Loading Display")]
        [SerializeField] private GameObject loadingMenu;
        [SerializeField] private Scrollbar loadingScrollbar;
        
        [Header("Unity Events Started")]
        public UnityAction<int> startedAsyncLoadInt;
        public UnityAction<string> startedAsyncLoadString;
        
        [Header("Unity Events Finished")]
        public UnityAction<int> finishedAsyncLoadInt;
        public UnityAction<string> finishedAsyncLoadString;

        public void LoadLevel(int sceneIndex)
        {
            StartCoroutine(Load(sceneIndex));
        }

        public void LoadLevel(string sceneName)
        {
            StartCoroutine(Load(sceneName));
        }

        public void LoadLevelAsync(int sceneIndex)
        {
            StartCoroutine(LoadAsync(sceneIndex));
        }

        public void LoadLevelAsync(string sceneName)
        {
            StartCoroutine(LoadAsync(sceneName));
        }
        
        private void Awake()
        {
            // A newer CustomScene replaces the older one by destroying its GameObject.
            if (Instance) {
                Destroy(Instance.gameObject);
            }
            
            Instance = this;
            // Surviving the load lets the async coroutines keep updating progress while the next
            // scene replaces this one.
            DontDestroyOnLoad(gameObject);
        }

        private IEnumerator Load(int sceneIndex)
        {
            // The delay applies even to this synchronous load.
            yield return new WaitForSeconds(delayStartLoading);
            SceneManager.LoadScene(sceneIndex);
        }
        
        private IEnumerator Load(string sceneName)
        {
            yield return new WaitForSeconds(delayStartLoading);
            SceneManager.LoadScene(sceneName);
        }
        
        private IEnumerator LoadAsync(int sceneIndex)
        {
            if(loadingMenu != null)
                loadingMenu.SetActive(true);
            yield return new WaitForSeconds(delayStartLoading);
            // Here the start callback fires before the async load is requested; the name-based
            // version fires it after.
            startedAsyncLoadInt?.Invoke(sceneIndex);
            var operation = SceneManager.LoadSceneAsync(sceneIndex);
            var finished = false;
            while (!operation.isDone)
            {
                // Unity reports async progress only up to 0.9 until activation, so dividing by 0.9
                // maps it onto 0 to 1; for example, raw 0.45 shows as 0.5.
                var progress = Mathf.Clamp01(operation.progress / .9f);
                if(loadingScrollbar != null)
                    loadingScrollbar.size = progress;
                // finished remembers the previous frame, so the callback fires once, on the first
                // frame above 0.9 normalized, which is raw progress above 0.81.
                if (progress > .9f && !finished)
                    finishedAsyncLoadInt?.Invoke(sceneIndex);
                finished = progress > .9f;
                yield return null;
            }
        }   
        
        private IEnumerator LoadAsync(string sceneName)
        {
            if(loadingMenu != null)
                loadingMenu.SetActive(true);
            yield return new WaitForSeconds(delayStartLoading);
            var operation = SceneManager.LoadSceneAsync(sceneName);
            startedAsyncLoadString?.Invoke(sceneName);
            var finished = false;
            while (!operation.isDone)
            {
                var progress = Mathf.Clamp01(operation.progress / .9f);
                if(loadingScrollbar != null)
                    loadingScrollbar.size = progress;
                // As in the index version, the finish callback fires once, on the first frame
                // whose normalized progress passes 0.9.
                if (progress > .9f && !finished)
                    finishedAsyncLoadString?.Invoke(sceneName);
                finished = progress > .9f;
                yield return null;
            }
        }
    }
}
