/*
 * Caches sprites by URL, downloading uncached images in the background while callers get a
 * placeholder. Callers must ask again later to receive the downloaded sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace WeldeRen.Scripts.Image
{
    public class ImageDownload : MonoBehaviour
    {
        public static ImageDownload Instance;

        [SerializeField]
        private Sprite defaultImage;

        private readonly Dictionary<string, Sprite> downloadedImages = new();

        private void Awake()
        {
            Instance = this;
        }

        //Download images and sets them to downloaded images
        public Sprite DownloadImage(string url, bool overrideImage)
        {
            // With overrideImage set, the cached sprite is skipped and a fresh download replaces
            // it. Each call that misses the cache starts its own download.
            if (downloadedImages.ContainsKey(url) && !overrideImage)
                return downloadedImages[url];

            StartCoroutine(DownloadImage(url));
            return defaultImage;
        }

        private IEnumerator DownloadImage(string url)
        {
            using var www = new WWW(url);
            yield return www;
            // Builds the sprite from the whole texture, with its pivot at the bottom-left corner,
            // then stores it under the URL.
            var imageSprite = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), new Vector2(0f, 0f));
            downloadedImages[url] = imageSprite;
        }
    }
}
