/*
 * Holds the scene-wide links to the Bluetooth and audio managers and routes Bluetooth events to
 * the rest of the UI. Callers turn measuring on with SetTheBTAuto, which installs OnBTValueIn as
 * the value handler. Each incoming value then goes to the subscribed float delegates and to the
 * audio manager as text, and the current device name is recorded. State changes drive the UI
 * indicator and the notices, and a found device can trigger a confirm-before-connect dialog whose
 * approval stays open for five seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class DataManager : MonoBehaviour
{
	public static DataManager TheData;
	public int TheFramRate = 30;
	public BluetoothManager TheBlueT;
	public AudioManager TheAudio;
	public FloatDelegate BTValueTarge;
	public string BlueToothAddress = string.Empty;
	private bool NeedNotice;

	void Awake ()
	{
		TheData = this;
		Application.runInBackground = true;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.targetFrameRate = TheFramRate;
	}

	// Use this for initialization
	void Start ()
	{
		if (TheBlueT) {
			// The state handler is only registered when a Bluetooth manager is assigned.
			BluetoothManager.handlerOfBtStatus = OnBTStateChange;
		}
	}
	public ArrayList TheLineAreas (float[] TheLines)
	{
		SC.ChartGenerator Generator = new SC.ChartGenerator ();
		return Generator.getPoints (TheLines);
	}

	public void OnBTValueIn (float TheValue)
	{
		if (BTValueTarge != null) {
			BTValueTarge (TheValue);
			TheAudio.playCurrentValue ("" + TheValue);
			BlueToothAddress = TheBlueT.TargetDeviceName;
		}
	}

	public void OnBTStateChange (BluetoothManager.States TheState, string TheMessage)
	{
		if (TheState == BluetoothManager.States.Subscribe) {
			UIController.TheUI.SetBTState (true);
		} else if (TheState == BluetoothManager.States.TargetFound) {
			// canConnect is true only during the five seconds after the user approves in
			// ToMakeSureConnect, so any other found device goes through the confirmation dialog
			// first.
			if (BluetoothManager.canConnect) {
				TheBlueT.connect ();
			} else {
				StartCoroutine (ToMakeSureConnect ());
			}
		} else {
			if (NeedNotice && Application.platform != RuntimePlatform.WindowsEditor) {
				// A message of the form "title|body" is shown as a title and a body, and one
				// without a '|' is shown as a single text.
				string[] Messages = TheMessage.Split ('|');
				if (Messages.Length > 1) {
					NoticePanel.TheNoticeP.StartToNotice (Messages [0], Messages [1]);
				} else {
					NoticePanel.TheNoticeP.StartToNotice (TheMessage);
				}
			}
			UIController.TheUI.SetBTState (false);
		}
	}

	IEnumerator ToMakeSureConnect ()
	{
		NoticePanel.TheNoticeP.ChooseOK ();
		AskPanel.TheAskP.StartToAskYesOrNo ("发现测距仪", "是否连接到该测距仪？");
		// Polls the ask panel every 0.1 s until the user answers, and a "no" answer does nothing
		// further.
		while (!AskPanel.TheAskP.ChooseEnd) {
			yield return new WaitForSeconds (0.1f);
		}
		if (AskPanel.TheAskP.ChooseValue) {
			BluetoothManager.canConnect = true;
			TheBlueT.connect ();
			// Cancelling any pending reset restarts the five-second window, so an older timer
			// cannot end it early.
			if (IsInvoking ("SetCanConnect")) {
				CancelInvoke ("SetCanConnect");
			}
			Invoke ("SetCanConnect", 5);
		}
	}

	void SetCanConnect ()
	{
		BluetoothManager.canConnect = false;
	}

	/// <summary>
	/// A non-null delegate turns on auto-connect and is added to the existing subscribers. Null
	/// turns auto-connect off, removes the value handler and drops every subscriber. NeedNotice
	/// follows ToNotice in both cases.
	/// </summary>
	public void SetTheBTAuto (FloatDelegate TheFdele, bool ToNotice)
	{
		if (TheFdele != null) {
			BluetoothManager.handlerOfBtValue = OnBTValueIn;
			TheBlueT.EnableAutoConnect ();
			BTValueTarge += TheFdele;
			NeedNotice = ToNotice;
		} else {
			BluetoothManager.handlerOfBtValue = null;
			TheBlueT.DisableAutoConnect ();
			BTValueTarge = null;
			NeedNotice = ToNotice;
		}
	}

	public void ToConnectDevice ()
	{
		TheBlueT.Reconnect ();
	}

	public string GoodFloat (float Thef)
	{
		// Works in hundredths. For example, 0.05 gives "5" and becomes "0.05", 0.5 gives "50" and
		// becomes "0.50", and 12.34 gives "1234" and becomes "12.34".
		string OutValue = "" + Mathf.RoundToInt (Thef * 100);
		if (OutValue.Length == 1) {
			OutValue = "0.0" + OutValue;
		} else if (OutValue.Length == 2) {
			OutValue = "0." + OutValue;
		} else {
			OutValue = OutValue.Substring (0, OutValue.Length - 2) + "." + OutValue.Substring (OutValue.Length - 2, 2);
		}
		return OutValue;
	}
}
