/*
 * Hides this object on the frame the primary mouse button is pressed.
 */
using UnityEngine;

public class ExploreTalentUI : MonoBehaviour
{
    void Update ()
	{
		if(Input.GetMouseButtonDown(0))
		{
			gameObject.SetActive(false);
		}
	}
}
