/*
 * Shows the blurred screen capture in a RawImage and toggles it with a chosen soft mask. Awake
 * starts a coroutine that polls each frame until the SuperBlurCustomized singleton exists, then
 * binds its destination texture, so the blur component may initialise later. EnableBlur waits one
 * frame, then either captures a fresh blur, shows this view and applies the mask texture for the
 * type, or hides the view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace FenteRel.CSD.UI
{
    [RequireComponent(typeof(RawImage))]
    public class UIBlurImageHelper : View
    {
        public SoftMaskScript softMaskHelper;
        public Dictionary<MaskType, Texture> maskTextures;
        public override void Awake()
        {
            base.Awake();

            StartCoroutine("GetRenderTexture");
            uiBlur = this;
        }
        public void EnableBlur(bool state, MaskType maskType)
        {
            StartCoroutine(SetAfterTime(state, maskType));
        }
        IEnumerator SetAfterTime(bool state, MaskType maskType)
        {
            yield return 0;
            if (state)
            {
                SuperBlur.SuperBlurCustomized.instance.CaptureBlurImage();
                Show(false);
                SetMask(maskType);

            }
            else
            {
                Hide(false);
            }
        }

        void SetMask(MaskType type)
        {
            // A mask type with no entry throws KeyNotFoundException after the view has already
            // been shown.
            softMaskHelper.AlphaMask = maskTextures[type];
        }

        IEnumerator GetRenderTexture()
        {
            while (SuperBlur.SuperBlurCustomized.instance == null)
                yield return 0;

            GetComponent<RawImage>().texture = SuperBlur.SuperBlurCustomized.instance.destinationTexture;
        }
    }
}
