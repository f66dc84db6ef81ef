/*
 * Each effect class changes the current dinosaur object in Apply and undoes that change in Remove.
 * Neither method keeps the object: both read ExploreMgr.Instance.CurrentDinosaurGO when called, so
 * Remove acts on whatever dinosaur is current at that moment. The power-up effect is the only one
 * with its own state, the id saved by Apply, and Remove reads it, so Apply must run first. The
 * base methods do nothing; subclasses call them first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DinosaurControl
{
    /// <summary>
    /// 特效表现基类
    /// </summary>
    public class EffectImpBase
    {
        public virtual void Apply(params object[] param)
        {

        }

        public virtual void Remove()
        {

        }
    }

    /// <summary>
    /// 腾龙
    /// </summary>
    public class EffectImpGigantism : EffectImpBase
    {
        public override void Apply(params object[] param)
        {
            base.Apply(param);
            var obj = ExploreMgr.Instance.CurrentDinosaurGO;
            // Sets the scale to exactly 2 on every axis rather than multiplying the current scale,
            // and Remove sets it back to exactly 1.
            obj.transform.localScale = Vector3.one * 2;
        }

        public override void Remove()
        {
            base.Remove();
            ExploreMgr.Instance.CurrentDinosaurGO.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// 盗龙
    /// </summary>
    public class EffectImpInvisible : EffectImpBase
    {
        public override void Apply(params object[] param)
        {
            base.Apply(param);
            int tansID = Shader.PropertyToID("_Transparency");
            // The true argument also collects renderers on inactive children. Renderer.material
            // gives each renderer its own material instance, so the change stays on this dinosaur.
            var objs = ExploreMgr.Instance.CurrentDinosaurGO.GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < objs.Length; i++)
            {
                // Renderers whose shader has no _Transparency property are not affected. Remove
                // sets the value back to 1.
                objs[i].material.SetFloat(tansID, 0.65f);
            }
        }

        public override void Remove()
        {
            base.Remove();
            int tansID = Shader.PropertyToID("_Transparency");
            var objs = ExploreMgr.Instance.CurrentDinosaurGO.GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < objs.Length; i++)
            {
                objs[i].material.SetFloat(tansID, 1);
            }
        }
    }

    /// <summary>
    /// 变形
    /// </summary>
    public class EffectImpMorph : EffectImpBase
    {
        public override void Apply(params object[] param)
        {
            base.Apply(param);
            // param[0] must be a boxed int buff id, or the unboxing cast throws.
            int buffId = (int)param[0];
            var buff = Singleton<PowerUpMgr>.Instance.GetBuff(buffId);
            var root = ExploreMgr.Instance.CurrentDinosaurGO;

            //隐藏原模型
            root.transform.Find("Model").gameObject.SetActive(false);
            //防止打开了帮助界面!!!-新手目的地箭头闪烁的问题
            root.transform.Find("Triggers").gameObject.SetActive(false);

            //显示新模型
            GameObject prefab = ResourceCacheMgr.Instance.Load(buff.model) as GameObject;
            // If the prefab fails to load, Apply returns with Model and Triggers still hidden and
            // no morph child created.
            if (prefab == null)
                return;
            GameObject o = MonoBehaviour.Instantiate(prefab) as GameObject;
            o.transform.SetParent(root.transform);
            o.transform.localPosition = Vector3.zero;
            o.transform.localEulerAngles = Vector3.zero;
            // Remove finds the spawned model by this name.
            o.transform.name = "morph";

            // The morph model is registered with the controller, and Remove registers the root
            // again.
            ExploreMgr.Instance.DinoCtrller.InitMorphableComponent(o);
        }

        public override void Remove()
        {
            base.Remove();
            var root = ExploreMgr.Instance.CurrentDinosaurGO;

            // Checking first lets Remove run after an Apply that returned early without creating a
            // morph.
            if (root.transform.Find("morph") != null)
                GameObject.Destroy(root.transform.Find("morph").gameObject);
            //显示原模型
            root.transform.Find("Model").gameObject.SetActive(true);
            root.transform.Find("Triggers").gameObject.SetActive(true);

            ExploreMgr.Instance.DinoCtrller.InitMorphableComponent(root);
        }
    }

    /// <summary>
    /// 获得道具特效buff
    /// </summary>
    public class EffectImpPowerUp : EffectImpBase
    {
        /// <summary>
        /// Saved by Apply so that Remove can look up the same power-up's exit effect.
        /// </summary>
        private int powerup_id;

        public override void Apply(params object[] param)
        {
            base.Apply(param);
            powerup_id = (int)param[0];
            var data = Singleton<PowerUpMgr>.Instance.GetPowerUp(powerup_id);

            var p = ExploreMgr.Instance.CurrentDinosaurGO.transform.Find("EffectRoot");

            // The enter effect is created under EffectRoot and renamed so that Remove can find and
            // destroy it.
            var powerUp = Utility.CreateGameObject(data.enterEffect, p);
            powerUp.name = "powerup";
        }

        public override void Remove()
        {
            base.Remove();
            var p = ExploreMgr.Instance.CurrentDinosaurGO.transform.Find("EffectRoot");
            var effect = p.Find("powerup");
            if (effect != null)
                MonoBehaviour.Destroy(effect.gameObject);

            //播放退出特效
            var data = Singleton<PowerUpMgr>.Instance.GetPowerUp(powerup_id);
            // The exit effect is placed at EffectRoot's origin. AutoDestroy with m_lifeTime 3
            // removes it later without being tracked here.
            var goExitEffect = Utility.CreateGameObject(data.exitEffect, p);
            goExitEffect.name = "powerup_end";
            goExitEffect.transform.SetParent(p);
            goExitEffect.transform.localPosition = Vector3.zero;
            var ad = goExitEffect.AddComponent<AutoDestroy>();
            ad.m_lifeTime = 3;
        }
    }
}
