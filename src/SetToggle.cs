/*
 * Sets a UIToggle on or off, falling back to the UIToggle on this object when none was assigned.
 * If neither exists, the call does nothing.
 */
using UnityEngine;

public class SetToggle : MonoBehaviour
{
	public UIToggle TheToggle;

    public void SetToggleTrue()
    { 
        if (!TheToggle)
        {
            TheToggle = gameObject.GetComponent<UIToggle>();
        }

        if (TheToggle)
        {
            TheToggle.value = true;
        }
    }
    public void SetToggleFalse()
    
    { 
        if (!TheToggle)
        {
            TheToggle = gameObject.GetComponent<UIToggle>();
        }

        if (TheToggle)
        {
            TheToggle.value = false;
        }
    }


}
