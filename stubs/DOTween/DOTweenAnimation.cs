// Stand-in for DOTween Pro's DOTweenAnimation component: one tween set up in the scene (move, rotate or scale to endValueV3), played and paused by the scripts.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// This builds its tweener lazily, in Start or on the first DOPlay, and turns off autoKill so
    /// that the tweener outlives completion and can be paused and played again.
    /// </summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public enum AnimationType { Move, LocalMove, Rotate, LocalRotate, Scale }

        public AnimationType animationType = AnimationType.Scale;
        public Vector3 endValueV3;
        public float duration = 1f;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType = LoopType.Restart;
        public bool autoPlay = true;

        Tween tween;

        void Start()
        {
            if (tween == null) Create(autoPlay);
        }

        public void DOPlay()
        {
            if (tween == null) Create(true); else tween.Play();
        }

        public void DOPause()
        {
            tween.Pause();
        }

        void Create(bool play)
        {
            var t = transform;
            Tweener tw;
            switch (animationType)
            {
                case AnimationType.Move: tw = t.DOMove(endValueV3, duration); break;
                case AnimationType.LocalMove: tw = t.DOLocalMove(endValueV3, duration); break;
                case AnimationType.Rotate: tw = t.DORotate(endValueV3, duration); break;
                case AnimationType.LocalRotate: tw = t.DOLocalRotate(endValueV3, duration); break;
                default: tw = t.DOScale(endValueV3, duration); break;
            }
            tw.SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType);
            tw.autoKill = false;
            tw.playing = play;
            tween = tw;
        }
    }
}
