// Stand-in for DOTween's easing: the ease curves the game names, as plain formulas of the time fraction p.
using System;

namespace DG.Tweening
{
    internal static class Eases
    {
        internal static float Evaluate(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.InSine: return 1 - (float)Math.Cos(p * Math.PI / 2);
                case Ease.OutQuad: return p * (2 - p);
                case Ease.InExpo: return p <= 0 ? 0 : (float)Math.Pow(2, 10 * (p - 1));
                case Ease.InCirc: return 1 - (float)Math.Sqrt(1 - p * p);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (p - 1) * (p - 1));
                case Ease.InOutBack:
                    const float s = 1.70158f * 1.525f;
                    float q = 2 * p;
                    if (q < 1) return q * q * ((s + 1) * q - s) / 2;
                    q -= 2;
                    return (q * q * ((s + 1) * q + s) + 2) / 2;
                // Any ease not named above moves linearly in this stub, while DOTween gives each
                // ease its own curve.
                default: return p;
            }
        }
    }
}
