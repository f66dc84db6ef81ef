/*
 * Inspector component holding a building model's height, offset and maximum pinch values.
 */
using UnityEngine;

public class BuildingModelConfig : MonoBehaviour
{
    public int m_height = 7;
    public Vector2 m_offset = Vector2.one * 2.0f;
    public float m_maxPinch = 150;
}
