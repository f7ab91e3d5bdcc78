/*
 * Captures either the whole screen or one camera's view into a new Texture2D and passes it to a
 * callback. The methods are coroutines, so the caller has to run them with StartCoroutine or yield
 * them. Passing null as the camera selects the whole-screen path.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public static class ScreenCapturer
{
    // Cameraを渡すと対応したカメラ、nullで全体のキャプチャを行う。
    public static IEnumerator Capture(Camera target, UnityAction<Texture2D> onCompleted)
    {
        if (target == null)
        {
            yield return CaptureAll(onCompleted);
        }
        else
        {
            yield return CaptureCamera(target, onCompleted);
        }
    }

    // 全体をキャプチャ
    static IEnumerator CaptureAll(UnityAction<Texture2D> onCompleted)
    {
        // Waiting for the end of the frame means the screen has been fully drawn before it is
        // read.
        yield return new WaitForEndOfFrame();
        Texture2D image = ScreenCapture.CaptureScreenshotAsTexture();
        if (onCompleted != null)
        {
            onCompleted(image);
        }
    }

    // カメラをキャプチャ
    static IEnumerator CaptureCamera(Camera target, UnityAction<Texture2D> onCompleted)
    {
        // クライアントの解像度分のRenderTextureを作成
        var rt = new RenderTexture(target.pixelWidth, target.pixelHeight, 24);

        // いったん対象カメラにRenderTextureを設定して、対象カメラに描画してもらう
        var prevRT = target.targetTexture;
        target.targetTexture = rt;
        // Render draws this camera into rt right away, ahead of the normal frame.
        target.Render();
        target.targetTexture = prevRT; // 元に戻す

        var image = new Texture2D(target.pixelWidth, target.pixelHeight, TextureFormat.RGB24, false);
        prevRT = RenderTexture.active;
        // ReadPixels reads from the active render texture, so rt is made active here and the
        // previous one is put back afterwards.
        RenderTexture.active = rt;
        // Render Textureからテクスチャにピクセルを読み込む
        image.ReadPixels(new Rect(0, 0, image.width, image.height), 0, 0);
        image.Apply();
        RenderTexture.active = prevRT;
        // The render texture is needed only for this capture; destroying it frees its memory.
        Object.Destroy(rt);

        if (onCompleted != null)
        {
            onCompleted(image);
        }

        yield break;
    }
}
