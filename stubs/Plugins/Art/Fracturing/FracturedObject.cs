// Stand-in for the fracturing plugin's FracturedObject component (global namespace, as the game names it): written
// from the game's call (DestructibleFracture explodes it when a dinosaur breaks foliage). Plain: no chunks fly.
using UnityEngine;

public class FracturedObject : MonoBehaviour
{
    // The game passes (position, 500, 5, false, true, false, false); the four switches are kept unnamed by meaning.
    public void Explode(Vector3 position, float force, float radius, bool flag1, bool flag2, bool flag3, bool flag4) { }
}
