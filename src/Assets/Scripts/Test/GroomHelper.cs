/*
 * Test driver for a Groom. START initializes it with the test texture and logs the starting
 * progress from a coroutine a frame later, and CHECK logs the current progress. Holding the left
 * mouse button moves the Groom to the cursor's world x and y.
 */
using UnityEngine;
using System.Collections;

public class GroomHelper : MonoBehaviour 
{
	public Groom m_groom;
    public Texture2D m_testTex;

    void OnGUI()
    {
        if (GUI.Button(new Rect(0, 0, 200, 200), "START"))
        {
            // REBUILD
            m_groom.Init();
            m_groom.StartGroom(m_testTex);

            StartCoroutine("InitBrushProgress"); // should wait rebuild to get progress
        }

        if (GUI.Button(new Rect(200, 0, 200, 200), "CHECK"))
        {
            float progress = m_groom.CheckProgress();
            Utility.Log("progress : "+ progress);
        }
    }

    void Update()
    {
        if(Input.GetMouseButton(0))
        {
            // mousePosition has z 0, so only the returned x and y are used.
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector3 p = m_groom.transform.position;   // keep z pos
            m_groom.transform.position = new Vector3(pos.x, pos.y, p.z);
        }
    }

    IEnumerator InitBrushProgress()
    {
        yield return null;	// one frame for rebuild mesh etc
        float progress = m_groom.CheckProgress();
        Utility.Log("progress init : " + progress);
        yield return null;  // render target one frame back
    }
}
