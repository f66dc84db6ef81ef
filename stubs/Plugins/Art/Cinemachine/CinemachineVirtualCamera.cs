// Stand-in for Cinemachine's CinemachineVirtualCamera (Cinemachine package): written from the game's calls
// (StableUI switches these cameras on and off and reads their transform). Plain: it moves no camera.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour { }
}
