/*
 * Maps an EffectType to a new effect instance on each call. Values other than the four listed
 * cases return null, so callers must check the result before calling Apply.
 */
using UnityEngine;

namespace DinosaurControl
{
    /// <summary>
    /// 特效加载器
    /// </summary>
    public static class EffectLoader
    {
        public static EffectImpBase CreateEffect(EffectType et)
        {
            EffectImpBase ret = null;
            switch (et)
            {
                case EffectType.gigantism:
                    ret = new EffectImpGigantism();
                    break;
                case EffectType.model_transparent:
                    ret = new EffectImpInvisible();
                    break;
                case EffectType.powerup:
                    ret = new EffectImpPowerUp();
                    break;
                case EffectType.morph:
                    ret = new EffectImpMorph();
                    break;
            }
            return ret;
        }
    }
}
