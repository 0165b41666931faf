// Stand-in for the Super Blur asset's base class (SuperBlur.SuperBlurBase, which src/SuperBlur/SuperBlur.cs derives
// from): its settings and a Blur step; nothing is rendered, so the blur is a plain copy.
using UnityEngine;

namespace SuperBlur
{
    public enum RenderMode { Background, UI, OnlyUI }

    public abstract class SuperBlurBase : MonoBehaviour
    {
        protected static class Uniforms
        {
            public static readonly string _BackgroundTexture = "_SuperBlurTexture";
        }

        public RenderMode renderMode = RenderMode.Background;
        public int downsample = 1;
        public Material blurMaterial;
        public Material UIMaterial;

        protected void Blur(RenderTexture source, RenderTexture destination)
        {
            if (source != destination) Graphics.Blit(source, destination);
        }
    }
}
