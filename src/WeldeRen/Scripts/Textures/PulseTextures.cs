/*
 * Builds a solid-colour texture by filling every pixel with one colour.
 */
using UnityEngine;

namespace WeldeRen.Scripts.Textures
{
    public class PulseTextures
    {
        public static Texture2D MakeColorTexture(int width, int height, Color color)
        {
            // One entry per pixel; for example, 4x2 gives 8.
            var pixels = new Color[width * height];
            for(var i = 0; i < pixels.Length; i++)
                pixels[i] = color;
            var result = new Texture2D(width, height);
            result.SetPixels(pixels);
            // Apply uploads the changed pixels so the texture shows them.
            result.Apply();
            return result;
        }
    }
}
