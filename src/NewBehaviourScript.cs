/*
 * Rotates TheArea by 90 degrees about its local Y axis when A is pressed, unless
 * UIController.TheUI.TheAreaM.TargArea is set. It then sets each TheTex object to X 90 with Y
 * equal to the negative of the area's yaw.
 */
using System.Collections.Generic;
using UnityEngine;

public class NewBehaviourScript : MonoBehaviour
{
    public Transform TheArea;

    public static NewBehaviourScript TheScript;


    public List<GameObject> TheTex = new List<GameObject>();
    private void Awake()
    {
        // The last instance to wake is the one reachable through TheScript.
        TheScript = this;
        
    }
    public void ToRotArea()
    { 
		if(UIController.TheUI.TheAreaM.TargArea)
			return;
        TheArea.localEulerAngles = new Vector3(TheArea.localEulerAngles.x, TheArea.localEulerAngles.y+90, TheArea.localEulerAngles.z);
        for (int n = 0; n < TheTex.Count; n++)
        {
            TheTex[n].transform.localEulerAngles = new Vector3(90, -TheArea.localEulerAngles.y, 0);
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            ToRotArea();
        }
    }
}
