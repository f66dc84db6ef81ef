/*
 * Sort option item that, after the base set-up, shows the direction flag by rotating the option
 * image 180 degrees around Z when the flag is set and resetting the rotation otherwise. It expects
 * SortOptionDataEx data.
 */
using UnityEngine;
using UnityEngine.UI;

public class SortDropDownItemEx : DropDownItemEx
{
    public override void Init(DropDownEx.OptionDataEx optData)
    {
        base.Init(optData);
        SortDropDownEx.SortOptionDataEx sortData = optData as SortDropDownEx.SortOptionDataEx;
        if (sortData.m_upOrDown)
        {
            m_imgOpt.transform.localEulerAngles = Vector3.forward * 180;
        }
        else
        {
            m_imgOpt.transform.localEulerAngles = Vector3.zero;
        }
    }
}
