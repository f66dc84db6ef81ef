/*
 * A building that shows the dinosaur guarding it under DinoRoot, refreshing that display shortly
 * after its model is created.
 */
using UnityEngine;
using Farmland.Data;
using Farmland;

public class GuardBuilding:Build {

    public override void CreateModel()
    {
        base.CreateModel();

        // UpdateGuardDino runs 0.3 seconds later through Invoke by name, not in the same frame as
        // the model creation.
        Invoke("UpdateGuardDino", 0.3f);
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount stays fixed during each loop.
    /// Every call clears DinoRoot and, if a guarding dinosaur exists, respawns it with an identity
    /// local transform.
    /// </summary>
    public virtual void UpdateGuardDino()
    {
        if(this.m_buildData.GuardingDinoData != null && DinoRoot != null)
        {
            for (int i = 0; i < DinoRoot.childCount; i++)
            {
                Destroy(DinoRoot.GetChild(i).gameObject);
            }
            DinoAvatar avatar = DinosaurDataMgr.Instance.GetDinoGuardBuildingAvatar(m_buildData.GuardingDinoData, m_buildData.m_cfgData.id);
            GameObject dinoGm = DinoUtility.CreateDinosaur_GuardBuilding(avatar);
            if (dinoGm != null)
            {
                dinoGm.transform.SetParent(DinoRoot);
                dinoGm.transform.localScale = Vector3.one;
                dinoGm.transform.localPosition = Vector3.zero;
                dinoGm.transform.localEulerAngles = Vector3.zero;
            }
        }
        else if(DinoRoot != null)
        {
            for(int i = 0; i < DinoRoot.childCount; i ++)
            {
                Destroy(DinoRoot.GetChild(i).gameObject);
            }
        }
    }
    
}
