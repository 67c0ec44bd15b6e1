/*
 * Maps a clicked shape button to a preset wall-code string, starts a hand-drawn area with it
 * through SurveyArea, and hides the shape picker. Button names outside the three cases do nothing
 * and leave the picker visible.
 */
using UnityEngine;

public class TheStyleControl : MonoBehaviour
{

    public SurveyArea TheControl;
    public void OnClickStyle(GameObject Target)
    {
        switch (Target.name)
        {
            case "Rectangle"://矩形
                TheControl.ToStartAreaByHand("2,2,2,2");
                this.gameObject.SetActive(false);
                break;
            case "Triangle"://三角形
                TheControl.ToStartAreaByHand("2,2,2,1,2,2,2,5");
                this.gameObject.SetActive(false);
                break;
            case "Trapezoid"://梯形
                TheControl.ToStartAreaByHand("3,1,2,2,1,3");
                this.gameObject.SetActive(false);
                break;
        }
    }
}
