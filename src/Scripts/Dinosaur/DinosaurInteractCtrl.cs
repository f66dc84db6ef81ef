/*
 * Lets a player poke the dinosaur in the home scene. A press that is not over UI and not part of a
 * multi-touch raycasts against the Dino_Home layer and records the time and the collider hit. A
 * release within m_clickTime that hits the same collider name fires an animator trigger for that
 * body part.
 */
using UnityEngine;

public class DinosaurInteractCtrl : MonoBehaviour {
    public float m_clickTime = 0.5f;

    protected float m_startClickTime;
    protected bool m_bClickDown;
    private string m_bodyPart;
    private Animator anima;

	// Use this for initialization
	void Start () {
        anima = GetComponentInChildren<Animator>();		
	}
	
	// Update is called once per frame
	void Update () {
        bool ismouseui = false;


        if (Input.GetMouseButtonDown(0))
        {
            // Presses during multi-touch are ignored.
            if (Input.touchCount > 1)
                return;

            ismouseui = Utility.IsPointerOverUIObject();
            if (!ismouseui)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("Dino_Home")))
                {
                    m_startClickTime = Time.time;
                    m_bClickDown = true;
                    m_bodyPart = hit.collider.name;
                }
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            m_bClickDown = false;

			ismouseui = Utility.IsPointerOverUIObject();
			if (ismouseui)
            {
				return ;
		    }

            // The tap is accepted only if released within m_clickTime. For example, a press at 3.0
            // and a release at 3.4 give 0.4 ≤ 0.5.
            if (Time.time - m_startClickTime > m_clickTime)
            {
                return;
            }

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            
            // The release must land on the collider name recorded at the press, so dragging off
            // the body part cancels the tap.
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("Dino_Home")) &&
                    m_bodyPart==hit.collider.name)     

            {
                
                PlayAnima(m_bodyPart);
            }
        }
    }

    /// <summary>
    /// Maps the four bone collider names to animator triggers; any other name does nothing.
    /// </summary>
    private void PlayAnima(string name)
    {
        switch (name)
        {
            case "Bip001 Spine" :
                {
                    anima.SetTrigger("touch_body");
                    break;
                }
            case "Bip001 L Foot":
                {
                    anima.SetTrigger("touch_Lfoot");
                    break;
                }
            case "Bip001 R Foot":
                {
                    anima.SetTrigger("touch_Rfoot");
                    break;
                }
            case "Bip001 Head":
                {
                    anima.SetTrigger("touch_head");
                    break;
                }
        }
    }
}
