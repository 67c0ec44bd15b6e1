/*
 * Holds the plan editor's UI references and handles the plan-name dialog and the Bluetooth
 * indicator. InputName fills in a default name, ChangeName opens the dialog with the current name,
 * and NameInputEnd or ToGiveUp closes it. Both fade the panel out over 0.2 s and deactivate it by
 * Invoke after the same delay. Other scripts reach this component through TheUI, which is set in
 * Awake.
 */
using UnityEngine;

public class UIController : MonoBehaviour
{
	public static UIController TheUI;
	public AreaMenu TheAreaM;
	public EditArea TheEditA;
	public GameObject InputNamePanel;
	public UIInput TheInput;
	public UILabel PlanNameLab;
	public UILabel PlanAreaLab;
	public UILabel TheHouseName;
	public UISprite BTState;
	public Color BTDiable;
	public Color BTEnable;
	public GameObject UserNamePanel;
	public enum ApplicationState
	{
		OneApp=0,
		RunInOtherAPP=1
	}
	public	ApplicationState TheApplicationState = ApplicationState.OneApp;

	void Awake ()
	{
		TheUI = this;
		// The user-name panel is shown only when running as a standalone app.
		if (TheApplicationState == ApplicationState.OneApp) {
			UserNamePanel.SetActive (true);
		}
	}

	// Use this for initialization
	void Start ()
	{

	}

	public void SetBTState (bool IsEnable)
	{
		if (BTState) {
			if (IsEnable) {
				BTState.color = BTEnable;
			} else {
				BTState.color = BTDiable;
			}
		}
	}

	public void InputName ()
	{
		PlanController TheP = PlanController.ThePlan;
		// The default name is a fixed prefix plus year-month-day, unpadded.
		string TheName = "户型一 (" + System.DateTime.Now.Year + "-" + System.DateTime.Now.Month + "-" + System.DateTime.Now.Day + ")";
		PlanNameLab.text = TheName;
		TheInput.value = TheName;
		TheP.ChartName = TheName;
	}

	public void ChangeName ()
	{
		TheInput.value = PlanController.ThePlan.ChartName;
		InputNamePanel.SetActive (true);
		TweenAlpha.Begin (InputNamePanel, 0.2f, 1, 0);
	}

	public void NameInputEnd ()
	{
		string TheName = TheInput.value;
		// A name made only of spaces is rejected. An accepted name is trimmed, updates both labels
		// and marks the plan for saving.
		if (!string.IsNullOrEmpty (TheName.Replace (" ", string.Empty))) {
			TheName = TheName.Trim ();
			TweenAlpha.Begin (InputNamePanel, 0.2f, 0, 0);
			PlanController.ThePlan.ChartName = TheName;
			PlanNameLab.text = TheName;
			TheHouseName.text = TheName;
			PlanController.ThePlan.NeedSave = true;
			Invoke ("SetNameInputFalse", 0.2f);
		} else {
			NoticePanel.TheNoticeP.StartToNotice ("户型名为空", "您需要填写一个户型名称。");
		}

	}

	public void ToGiveUp ()
	{
		// If the plan still has no name, cancelling also calls BackToMain.
		if (PlanController.ThePlan.ChartName == string.Empty) {
			TweenAlpha.Begin (InputNamePanel, 0.2f, 0, 0);
			Invoke ("SetNameInputFalse", 0.2f);
			PlanController.ThePlan.BackToMain ();
		} else {
			TweenAlpha.Begin (InputNamePanel, 0.2f, 0, 0);
			Invoke ("SetNameInputFalse", 0.2f);
		}
	}

	void SetNameInputFalse ()
	{
		InputNamePanel.SetActive (false);
	}

	public void ToConnectDevice ()
	{
		DataManager.TheData.ToConnectDevice ();
	}
}
