/*
 * Loads a PNG or JPG file from disk into a new texture; null when the bytes are not an image.
 */
using System.IO;
using UnityEngine;

public static class ImageLoader
{
    public static Texture2D LoadImage(string path)
    {
        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(File.ReadAllBytes(path)))
        {
            return null;
        }
        return texture;
    }
}
