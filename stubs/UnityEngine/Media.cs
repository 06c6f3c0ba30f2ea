// Stand-in for the Unity engine (not Unity itself): textures, sprites, audio and WWW. No rendering and no sound:
// an AudioSource only records what it was told to play. WWW downloads for real and decodes with StbImageSharp.
using System;
using System.Collections.Generic;
using System.Net.Http;
using StbImageSharp;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            (this.width, this.height) = (width, height);
            pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }

        // Row 0 is the bottom row, as in Unity.
        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        public Color GetPixel(int x, int y) => pixels[y * width + x];

        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { texture = texture, rect = rect };
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public float time;
        AudioClip current;

        // As in Unity, a newly set clip plays from its beginning.
        public AudioClip clip { get => current; set => (current, time) = (value, 0); }
        float startsAt = float.PositiveInfinity;

        // The stand-in's record of every clip it was told to play.
        public readonly List<AudioClip> played = new();
        public bool isPlaying => Time.time >= startsAt;

        public void PlayDelayed(float delay)
        {
            played.Add(clip);
            startsAt = Time.time + delay;
        }
    }

    public class WWW : YieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;
        Texture2D decoded;

        public WWW(string url) => request = UnityWebRequest.Get(url);

        // The stand-in holds no native buffers to release.
        public void Dispose()
        {
        }

        internal override bool keepWaiting => !request.isDone;

        // The downloaded image, or a small placeholder when the download or the decoding failed.
        public Texture2D texture => decoded ??= Decode(request.data);

        static Texture2D Decode(byte[] bytes)
        {
            try
            {
                var image = ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlueAlpha);
                var pixels = new Color[image.Width * image.Height];
                for (var i = 0; i < pixels.Length; i++)
                {
                    var s = ((image.Height - 1 - i / image.Width) * image.Width + i % image.Width) * 4;
                    pixels[i] = new Color(image.Data[s] / 255f, image.Data[s + 1] / 255f, image.Data[s + 2] / 255f, image.Data[s + 3] / 255f);
                }
                var texture = new Texture2D(image.Width, image.Height);
                texture.SetPixels(pixels);
                return texture;
            }
            catch (Exception)
            {
                return new Texture2D(8, 8);
            }
        }
    }
}

namespace UnityEngine.Networking
{
    // The download behind WWW, over HttpClient.
    public class UnityWebRequest
    {
        static readonly HttpClient client = new();
        volatile bool done;

        public byte[] data { get; private set; }
        public bool isDone => done;

        public static UnityWebRequest Get(string uri)
        {
            var request = new UnityWebRequest();
            request.Fetch(uri);
            return request;
        }

        async void Fetch(string uri)
        {
            try
            {
                data = await client.GetByteArrayAsync(uri);
            }
            catch (Exception)
            {
                // A failed download leaves no data.
            }
            done = true;
        }
    }
}
