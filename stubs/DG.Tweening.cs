// Stand-in for the DOTween tweening library (DG.Tweening). Not the library; a plain stand-in:
// DOPunchScale would shake the scale and bring it back, so here the scale simply stays as it was.
using UnityEngine;

namespace DG.Tweening
{
    public class Tweener
    {
        public Transform target;
        public float duration;
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return new Tweener { target = t, duration = duration };
        }
    }
}
