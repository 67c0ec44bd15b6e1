/*
 * Shows a wait overlay with optional title and text, fading it in over 0.2 s; WaitEnd fades it out
 * and then deactivates it.
 */
using UnityEngine;

public class WaitPanel : MonoBehaviour {

	public static WaitPanel TheWaitP;

	public UILabel WaitTitle;
	public UILabel WaitText;
	public UIWidget OffsetPanel;

	void Awake(){
		TheWaitP = this;
	}

	public void StartToWait(string TheWaitText){
		WaitTitle.text = string.Empty;
		WaitText.text = TheWaitText;
		OffsetPanel.gameObject.SetActive (true);
		TweenAlpha.Begin (OffsetPanel.gameObject, 0.2F, 1f, 0F);
	}

	public void StartToWait(string TheWaitTitle ,string TheWaitText){
		WaitTitle.text = TheWaitTitle;
		WaitText.text = TheWaitText;
		OffsetPanel.gameObject.SetActive (true);
		TweenAlpha.Begin (OffsetPanel.gameObject, 0.2F, 1f, 0F);
	}

	public void WaitEnd(){
		TweenAlpha.Begin (OffsetPanel.gameObject, 0.2F, 0f, 0F);
		// Deactivation waits the same 0.2 s as the fade, so the panel disappears only once it is
		// transparent.
		Invoke ("SetActiveF",0.2F);
	}

	private void SetActiveF(){
		OffsetPanel.gameObject.SetActive (false);
	}


}
