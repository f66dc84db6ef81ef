/*
 * Holds an egg shell's opened flag and its value, which starts at -1 until something assigns it.
 */
using Farmland.Data;
using UnityEngine;

public class EggShellData
{
    private bool m_opend;
    public bool Opend
    {
        get { return m_opend; }
        set { m_opend = value; }
    }

    // 蛋壳数值
    private int  m_val = -1;
    public int Value
    {
        get { return m_val; }
        set { m_val = value; }
    }
}
