/*
 * Shows a spinning loading indicator. Start stores this instance in TheCircle and hides it.
 * StartToLoad shows it with the mask and rotates the picture 14.4 degrees every 0.033 seconds,
 * about 436 degrees a second. LoadEnd fades it out and hides it one second later.
 */
using UnityEngine;

public class CircleLoading : MonoBehaviour
{
    public Transform  TheRoundPic;
    public GameObject BgMask;
    public float      Speed    = 14.4f;
    public GameObject    TheLabel;

    
    public static CircleLoading TheCircle = null;

    void Start()
    {
        TheCircle = this;
        TheCircle.gameObject.SetActive(false);
        BgMask.SetActive(false);
    }

    public void StartToLoad()
    { 
        gameObject.SetActive(true);
        BgMask.SetActive(true);
 
        TweenAlpha.Begin(TheRoundPic.gameObject, 0, 0, 0);
        TweenAlpha.Begin(TheLabel, 0, 0, 0);
        TweenAlpha.Begin(TheLabel, 1, 1, 0);
        TweenAlpha.Begin(TheRoundPic.gameObject, 1, 1, 0);

        // Cancelling first keeps repeated StartToLoad calls from stacking several rotation timers.
        if (IsInvoking("ToRound")) { CancelInvoke("ToRound"); };
        InvokeRepeating("ToRound",0.033f,0.033f);
    }

    private void ToRound()
    {
        TheRoundPic.Rotate(new Vector3(0, 0, Speed));
    }



    public void LoadEnd()
    { 
        TweenAlpha.Begin(TheLabel, 1, 0, 0);
        TweenAlpha.Begin(TheRoundPic.gameObject, 1, 0, 0);
        Invoke("ToHide", 1);
        
    }

    private void ToHide()
    {
        CancelInvoke("ToRound");
        gameObject.SetActive(false);
        BgMask.SetActive(false);

   }


}
