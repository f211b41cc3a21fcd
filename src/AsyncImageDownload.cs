/*
 * Gives a caller a texture for an image URL, from a disk cache when it can. downloadImage first
 * tries the cached file named by a hash of the URL. A cached file that decodes is handed back at
 * once, inside the call; otherwise a coroutine on the shared instance fetches the URL and calls
 * back later. The callback gets a path and a texture together, or null for both.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Downloads images by URL and keeps a copy under persistentDataPath.
/// </summary>
public class AsyncImageDownload : MonoBehaviour
{
    private static AsyncImageDownload instance;

    /// <summary>
    /// Made on first use on a new object that is kept across scene loads, so downloads keep running
    /// when scenes change.
    /// </summary>
    public static AsyncImageDownload Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("AsyncImageDownload");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<AsyncImageDownload>();
            }
            return instance;
        }
    }

    public void downloadImage(string url, Action<string, Texture> callback, int width, int height)
    {
        if (string.IsNullOrEmpty(url))
        {
            if (callback != null)
            {
                callback(null, null);
            }
            return;
        }

        string path = cachePath(url);
        // LoadImage resizes the texture to the decoded image, so width and height only matter
        // until an image loads.
        Texture2D texture = new Texture2D(width, height);
        if (File.Exists(path) && texture.LoadImage(File.ReadAllBytes(path)))
        {
            if (callback != null)
            {
                callback(path, texture);
            }
            return;
        }
        StartCoroutine(download(url, path, callback, texture));
    }

    private IEnumerator download(string url, string path, Action<string, Texture> callback, Texture2D texture)
    {
        WWW www = new WWW(url);
        yield return www;

        // Only bytes that make an image are kept, so an error page is never cached.
        if (string.IsNullOrEmpty(www.error) && texture.LoadImage(www.bytes))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, www.bytes);
        }
        else
        {
            path = null;
            texture = null;
        }

        if (callback != null)
        {
            callback(path, texture);
        }
    }

    private static string cachePath(string url)
    {
        // The file name is the MD5 of the URL's UTF-8 bytes as 32 hex digits, so one URL always
        // maps to the same file.
        byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(url));
        return Path.Combine(Path.Combine(Application.persistentDataPath, "ImageCache"), BitConverter.ToString(hash).Replace("-", ""));
    }
}
