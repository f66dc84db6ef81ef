/*
 * Draws a radar chart as a UI mesh. Each of m_polyCount axes gets a point at m_radius times its
 * coefficient, and those points form a filled polygon around a centre vertex. A band m_skirtWidth
 * wide is drawn outside its edge in m_outerColor. SetPropertyCoe stores the coefficients, and both
 * ModifyMesh overloads clear the geometry and rebuild it through Build.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class RadarChart : Graphic, IMeshModifier
{

    [Range(3, 20)]
    public int m_polyCount = 5;
    public Color m_innerColor;
    public Color m_outerColor;
    public float m_radius = 100;
    public float m_skirtWidth = 5;

    /// <summary>
    /// Per-axis fractions of m_radius, in axis order; _GetPropertyCoe reads any axis past the end
    /// of this list as 0, which collapses that point onto the centre.
    /// </summary>
    private List<float> m_propertyCoeList = new List<float>();

    /// <summary>
    /// 设置图表上的各项分数占比
    /// </summary>
    /// <param name="list">百分比</param>
    public void SetPropertyCoe(List<float> list)
    {
        m_propertyCoeList.Clear();
        m_propertyCoeList.AddRange(list);
    }

    public void ModifyMesh(VertexHelper vh)
    {
        vh.Clear();
        Build(vh);
    }

    public void ModifyMesh(Mesh mesh)
    {
        mesh.Clear();
        using (var vh = new VertexHelper(mesh))
        {
            Build(vh);
            vh.FillMesh(mesh);
        }
    }

    private float _GetPropertyCoe(int i)
    {
        if (i < m_propertyCoeList.Count)
            return m_propertyCoeList[i];
        else
            return 0;
    }

    private void Build(VertexHelper vh)
    {
        // Angle step between axes; with 5 sides it is 2π/5 (72°). Sin feeds x and cos feeds y, so
        // axis 0 points straight up and later axes go clockwise.
        float rad = Mathf.PI * 2 / m_polyCount;
        // Vertex layout: 0 is the centre, 1..n the inner ring, n+1..2n the same points again in
        // m_outerColor, and 2n+1..3n the skirt ring pushed out by m_skirtWidth.
        vh.AddVert(new Vector3(0, 0), m_innerColor, Vector2.zero);
        for (int i = 0; i < m_polyCount; i++)
        {
            float cRad = rad * i;
            float r = m_radius * _GetPropertyCoe(i);
            float x = r * Mathf.Sin(cRad);
            float y = r * Mathf.Cos(cRad);
            vh.AddVert(new Vector3(x, y), m_innerColor, Vector2.one);
        }

        for (int i = 0; i < m_polyCount; i++)
        {
            float cRad = rad * i;
            float r = m_radius * _GetPropertyCoe(i);
            float x = r * Mathf.Sin(cRad);
            float y = r * Mathf.Cos(cRad);
            vh.AddVert(new Vector3(x, y), m_outerColor, Vector2.zero);
        }

        for (int i = 0; i < m_polyCount; i++)
        {
            float cRad = rad * i;
            float r = m_radius * _GetPropertyCoe(i);
            float x = (r + m_skirtWidth) * Mathf.Sin(cRad);
            float y = (r + m_skirtWidth) * Mathf.Cos(cRad);
            vh.AddVert(new Vector3(x, y), m_outerColor, Vector2.zero);
        }

        // Fan from the centre over the inner ring; the extra triangle closes it from vertex n back
        // to vertex 1.
        for (int i = 1; i < m_polyCount; i++)
        {
            vh.AddTriangle(0, i, i + 1);
        }
        vh.AddTriangle(0, m_polyCount, 1);

        for (int i = 1; i < m_polyCount; i++)
        {
            vh.AddTriangle(m_polyCount + i, m_polyCount * 2 + i, m_polyCount * 2 + i + 1);
            vh.AddTriangle(m_polyCount + i, m_polyCount * 2 + i + 1, m_polyCount + i + 1);
        }

        // Two triangles close the skirt band between the last axis and the first.
        vh.AddTriangle(m_polyCount*2, m_polyCount*3, m_polyCount * 2+1);
        vh.AddTriangle(m_polyCount*2, m_polyCount * 2 + 1, m_polyCount+1);
    }
}
