using UnityEngine;

namespace SuperBlur
{
    /// <summary>
    /// Blur on request for the garage UI: CaptureBlurImage makes the camera's next frame be blurred
    /// once into destinationTexture, which then keeps that picture for the UI's raw images.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class SuperBlurCustomized : SuperBlurBase
    {
        public static SuperBlurCustomized instance;

        public RenderTexture destinationTexture;

        private bool m_Capture;

        private void Awake()
        {
            instance = this;
            if (destinationTexture == null)
            {
                destinationTexture = new RenderTexture(Screen.width >> downsample, Screen.height >> downsample, 0);
            }
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public void CaptureBlurImage()
        {
            m_Capture = true;
        }

        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            // The frame itself goes on unchanged; only a requested capture is blurred.
            Graphics.Blit(source, destination);
            if (!m_Capture)
            {
                return;
            }
            m_Capture = false;

            RenderTexture rt = RenderTexture.GetTemporary(destinationTexture.width, destinationTexture.height, 0, source.format);
            Graphics.Blit(source, rt);
            Blur(rt, destinationTexture);
            RenderTexture.ReleaseTemporary(rt);
        }
    }
}
