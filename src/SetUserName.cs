/*
 * Sets the user id at startup. After initialising the plan, it takes the saved name, or the device
 * identifier without dashes if none is saved. It then confirms the name straight away, which
 * stores it, opens the chart list and hides this panel.
 */
using UnityEngine;
using System.Text;

public class SetUserName : MonoBehaviour
{
	public string SavedName = "UserId";
	public ChartListPanel TheChartList;
	public UIInput NameInput;
	private string Str;
	// Use this for initialization
	void Start ()
	{
		SetName ();
	}

	public void SetName ()
	{
		gameObject.GetComponent<UIPanel> ().alpha = 0;
		// The plan starts with "1" when the test range-finder flag is set and "0" otherwise.
		if (TheGlobalControl.TheGlControl.HasRangeFiderForTest) {
			PlanController.ThePlan.RunInit ("1");
		} else {
			PlanController.ThePlan.RunInit ("0");
		}
		byte[] SaveData = NGUITools.Load (SavedName);
		if (SaveData != null) {
			NameInput.value = Encoding.UTF8.GetString (SaveData);
		} else {
			Str = SystemInfo.deviceUniqueIdentifier;
			if (Str.Contains ("-")) {
				Str = Str.Replace ("-", string.Empty);
			}
			NameInput.value = Str;
		}
		SureName ();
	}

	public void SureName ()
	{
		// An empty name leaves the panel in place and only shows a notice.
		if (string.IsNullOrEmpty (NameInput.value)) {
			NoticePanel.TheNoticeP.StartToNotice ("用户名为空", "您必须输入一个用户名。");
			return;
		}
		PlanController.ThePlan.UserId = NameInput.value;
		NGUITools.Save (SavedName, Encoding.UTF8.GetBytes (NameInput.value));
		TheChartList.ToViewPage ();
		TweenAlpha.Begin (gameObject, 0.3f, 0, 0);
		Invoke ("SetActiveFalse", 0.3f);
	}

	void SetActiveFalse ()
	{
		gameObject.SetActive (false);
	}

}
