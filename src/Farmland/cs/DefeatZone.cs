/*
 * Declares an empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;
using Farmland;
using Farmland.Data;

public class DefeatZone : MonoBehaviour 
{
}
