/*
 * Camera image effect that copies the frame into a smaller temporary texture and blurs it.
 * Depending on renderMode, it then writes the blur to the screen or hands it to UIMaterial as the
 * background texture.
 */
using UnityEngine;

namespace SuperBlur
{
    [AddComponentMenu("Effects/Super Blur", -1)]
    [RequireComponent(typeof(Camera))]
    public class SuperBlur : SuperBlurBase
    {
        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            // Without both materials, the method returns before anything is written to
            // destination.
            if (blurMaterial == null || UIMaterial == null)
            {
                return;
            }

            // Each downsample step halves the size: 1920x1080 with downsample 2 gives 480x270.
            int width = source.width >> downsample;
            int height = source.height >> downsample;

            RenderTexture rt = RenderTexture.GetTemporary(width, height, 0, source.format);
            Graphics.Blit(source, rt);

            if (renderMode == RenderMode.Background)
            {
                Blur(rt, destination);
            }
            else if (renderMode == RenderMode.UI)
            {
                Blur(rt, rt);
                UIMaterial.SetTexture(Uniforms._BackgroundTexture, rt);
                Graphics.Blit(source, destination);
            }
            else if (renderMode == RenderMode.OnlyUI)
            {
                // OnlyUI blurs for UIMaterial but does not blit anything to destination.
                Blur(rt, rt);
                UIMaterial.SetTexture(Uniforms._BackgroundTexture, rt);
            }

            RenderTexture.ReleaseTemporary(rt);
        }
    }
}
