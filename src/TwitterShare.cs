/*
 * Builds a tweet intent URL from the escaped text and comma-joined hashtags, then opens it with
 * Application.OpenURL.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TwitterShare
{
    /// <summary>
    /// ツイートウインドウを開く
    /// </summary>
    public static void Share(string text, IEnumerable<string> tags = null)
    {
        string url = "http://twitter.com/intent/tweet?text=" + Uri.EscapeDataString(text);
        if (tags != null)
        {
            // Tags {"a","b"} produce "&hashtags=a,b". An empty sequence joins to "", so the
            // parameter is left out.
            string hashtags = string.Join(",", tags);
            if (!string.IsNullOrEmpty(hashtags))
            {
                url = url + "&hashtags=" + hashtags;
            }
        }

        OpenWindow(url, 600, 300);
    }

    /// <summary>
    /// URLを開く
    /// </summary>
    static void OpenWindow(string url, int width, int height)
    {
        Application.OpenURL(url);
    }
}
