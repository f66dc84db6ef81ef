/*
 * Dinosaur info panel that hides the action button and switches the model's animators to unscaled
 * time, so they keep playing while Time.timeScale is zero.
 */
using Farmland;
using Farmland.Data;
using UnityEngine;
using UnityEngine.UI;

public class DinoInfoUIExplorePause : DinoInfoUIBase
{
    public override void InitUI(DinosaurData dino)
    {
        base.InitUI(dino);
        m_btnActive.gameObject.SetActive(false);

        var animators = m_dinoRoot.GetComponentsInChildren<Animator>();
        for (int i = 0; i < animators.Length; i++)
        {
            animators[i].updateMode = AnimatorUpdateMode.UnscaledTime;
        }
    }
}
