/*
 * Shows a compass panel for choosing the plan's facing direction. SetDirectin takes English codes
 * such as "NE", stores the matching Chinese name and tweens the compass to its angle. ChooseEnd
 * writes the chosen name back to the plan and marks the plan for saving. GetDirectionAngle accepts
 * either form, so the Chinese name read from the plan also drives the compass when the panel
 * opens.
 */
using UnityEngine;

public class SetDirection : MonoBehaviour
{
	public GameObject TheCompass;
	public AnimationCurve RotCurve;
	public string NowDirection = "北";

	public void ViewThisPanel ()
	{
		TheGlobalControl.AnalyEvent ("SelectiveOrientation");
		gameObject.SetActive (true);
		TweenAlpha.Begin (gameObject, 0.3f, 1, 0);
		NowDirection = PlanController.ThePlan.PlanDirection;
		TweenRotation.Begin (TheCompass, 0.5f, Quaternion.Euler (GetDirectionAngle (NowDirection)));
		TheCompass.GetComponent<TweenRotation> ().animationCurve = RotCurve;
	}

	public void SetDirectin (string DirectionName)
	{
		NowDirection = GetChineseDirection (DirectionName);
		TweenRotation.Begin (TheCompass, 0.5f, Quaternion.Euler (GetDirectionAngle (DirectionName)));
		TheCompass.GetComponent<TweenRotation> ().animationCurve = RotCurve;
	}

	public void ChooseEnd ()
	{
		PlanController.ThePlan.NeedSave = true;
		PlanController.ThePlan.SetPlanDirection (NowDirection);
		ToHideThisPanel ();
	}

	public void ToHideThisPanel ()
	{
		TweenAlpha.Begin (gameObject, 0.2f, 0, 0);
		// Waits slightly longer than the 0.2 s fade before deactivating, so the fade can finish.
		Invoke ("ToHide", 0.3f);
	}

	void ToHide ()
	{
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Returns a z rotation in degrees, with east at +90 and west at -90. For example, "SE" or its
	/// Chinese name gives 135. Unknown names give zero, the same as north.
	/// </summary>
	public Vector3 GetDirectionAngle (string DirectionName)
	{
		switch (DirectionName) {
		case "N":
			return Vector3.zero;
		case "北":
			return Vector3.zero;
		case "NE":
			return new Vector3 (0, 0, 45);
		case "东北":
			return new Vector3 (0, 0, 45);
		case "E":
			return new Vector3 (0, 0, 90);
		case "东":
			return new Vector3 (0, 0, 90);
		case "SE":
			return new Vector3 (0, 0, 135);
		case "东南":
			return new Vector3 (0, 0, 135);
		case "S":
			return new Vector3 (0, 0, 180);
		case "南":
			return new Vector3 (0, 0, 180);
		case "SW":
			return new Vector3 (0, 0, -135);
		case "西南":
			return new Vector3 (0, 0, -135);
		case "W":
			return new Vector3 (0, 0, -90);
		case "西":
			return new Vector3 (0, 0, -90);
		case "NW":
			return new Vector3 (0, 0, -45);
		case "西北":
			return new Vector3 (0, 0, -45);
		default:
			return Vector3.zero;
		}
	}

	/// <summary>
	/// Unknown codes, including Chinese names, give an empty string.
	/// </summary>
	public string GetChineseDirection (string DirectionName)
	{
		switch (DirectionName) {
		case "N":
			return "北";
		case "NE":
			return "东北";
		case "E":
			return "东";
		case "SE":
			return "东南";
		case "S":
			return "南";
		case "SW":
			return "西南";
		case "W":
			return "西";
		case "NW":
			return "西北";
		default:
			return string.Empty;
		}		
	}
}
