// Stand-in for Sycoforge's Easy Decal component (ch.sycoforge.Decal): written from the game's calls (Build finds it
// under a building's shadow and turns it on and off). Plain: it projects nothing.
using UnityEngine;

namespace ch.sycoforge.Decal
{
    public class EasyDecal : MonoBehaviour { }
}
