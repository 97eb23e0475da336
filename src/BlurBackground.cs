/*
 * Shows a blurred snapshot of a camera's view as a background. Init renders one frame, shrinks and
 * blurs it, then fades the image in; OnFinish fades it out and then calls the callback.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using Common.Utils;

public class BlurBackground : DBackground
{
    public RawImage image;

    public override void Init(BackgroundInit values)
    {
        var blurArgs = values as CameraBack;
        var selectedCamera = CameraCache.mainCamera;
        // Uses the cached main camera unless the values are a CameraBack that carries a camera. If
        // neither gives a camera, nothing is shown.
        if (blurArgs != null && blurArgs.camera != null)
            selectedCamera = blurArgs.camera;

        if (selectedCamera == null) return;

        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 32);
        // ReadPixels copies from RenderTexture.active, so the texture must be active and rendered
        // into before the read.
        RenderTexture.active = rt;
        selectedCamera.targetTexture = rt;
        selectedCamera.Render();

        Texture2D snapshot = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
        snapshot.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        snapshot.Apply();
        selectedCamera.targetTexture = null;
        RenderTexture.active = null;

        // Passes a quarter of each side, so a 1920 by 1080 screen gives 480 by 270 before the
        // blur.
        TextureScale.Bilinear(snapshot, (rt.width / 4), (rt.height / 4));
        // The snapshot is read, so the render texture is released.
        Destroy(rt);

        TextureBlur blur = new TextureBlur();
        snapshot = blur.FastBlur(snapshot, 2, 2);

        this.image.texture = snapshot;
        FloatAnimator.CreateNewAnimation((f) => image.color = new Color(1, 1, 1, f), 0, 1, 0.5f, null, false, EaseType.InOutQuad);
    }

    public override void OnFinish(Action onFinish)
    {
        FloatAnimator.CreateNewAnimation((f) => { 
            if (image) image.color = new Color(1, 1, 1, f); }, 1, 0, 0.5f, onFinish, false, EaseType.InOutQuad);
    }

    public class CameraBack : DBackground.BackgroundInit
    {
        public Camera camera;
        public CameraBack(Camera camera)
        {
            this.camera = camera;
        }
    }
}
