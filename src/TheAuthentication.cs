/*
 * Checks a PC licence with a server before loading the main scene. StartForPc gathers a fresh
 * random salt, this machine's MAC address and the process id, then posts them. The MAC is sent
 * only as an MD5 digest of the API key, MAC and salt. The reply must report success with code 0
 * and carry an MD5 of the key and MAC without salt, and only then is the "Jigsaw" scene loaded.
 * Any other outcome shows the server's message or the network error.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using LitJson;
using System.Text;
using System;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using System.Diagnostics;

public class TheAuthentication : MonoBehaviour
{
	public static TheAuthentication TheControl;
	private const string URL = "http://license-server.example:8844/verifyStarmateAuth";
	private const string APIKEY = "YOUR_API_KEY";
	private string MacAddress = string.Empty;
	private int ProcessId = -1;
	private string Salt = string.Empty;

	void Awake ()
	{
		TheControl = this;
	}

	public void StartForPc ()
	{
		Salt = Randstring ();
		MacAddress = GetMacAddress ();
		ProcessId = GetProcessId ();
		StartCoroutine (SendToCheck ());
	}

	IEnumerator SendToCheck ()
	{
		WWWForm form = new WWWForm ();
		form.AddField ("pid", ProcessId.ToString ());
		form.AddField ("macMd5", CreateMD5 (APIKEY + MacAddress + Salt));
		form.AddField ("salt", Salt);
		WWW getData = new WWW (URL, form);
		yield return getData;
		if (getData.error != null) {
			ShowTips (getData.error);
		} else {
			AnalyticServerInfo (getData.text);
		}
	}

	private void ShowTips (string Str)
	{
		NoticePanel.TheNoticeP.StartToNotice ("程序启动失败", Str);
	}

	private void AnalyticServerInfo (string Str)
	{
		// Wrapping the reply in brackets turns a single JSON object into a one-element array, so
		// the loop handles it as entry 0.
		Str = "[" + Str + "]";
		JsonData WebInfor = JsonMapper.ToObject (Str);
		if (WebInfor.IsArray) {
			for (int i = 0; i < WebInfor.Count; i++) {
				if (WebInfor [i] ["succeed"].ToString ().ToLower () == "true" && WebInfor [i] ["code"].ToString ().ToLower () == "0") {
					if (WebInfor [i] ["data"] ["MD5"].ToString ().ToLower () == CreateMD5 (APIKEY + MacAddress)) {
						LoadMainScene ();
					} else {
						ShowTips (WebInfor [i] ["msg"].ToString ());
					}
				} else {
					ShowTips (WebInfor [i] ["msg"].ToString ());
				}
			}
		}
	}

	//获取本机网卡的 MAC 地址（优先 en0）
	private string GetMacAddress ()
	{
		String macAddress = String.Empty;
		System.Net.NetworkInformation.NetworkInterface[] nics = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces ();
		foreach (System.Net.NetworkInformation.NetworkInterface adapter in nics) {
			// Scanning stops at the first adapter described as en0 or at the first one with a
			// non-empty address, whichever comes first. So en0 is chosen only when no earlier
			// adapter has an address.
			if (adapter.Description == "en0") {
				macAddress = adapter.GetPhysicalAddress ().ToString ();
				break;
			} else {
				macAddress = adapter.GetPhysicalAddress ().ToString ();
				if (macAddress != String.Empty) {
					break;
				}
			}
		}
		return macAddress.ToLower ();
	}

	//获取当前PID
	private int GetProcessId ()
	{
		return Process.GetCurrentProcess ().Id;
	}

	public string CreateMD5 (string input)
	{
		// Use input string to calculate MD5 hash
		System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create ();
		// ASCII encoding turns any non-ASCII character into '?', which then enters the digest.
		byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes (input);
		byte[] hash = md5.ComputeHash (inputBytes);
		// Convert the byte array to hexadecimal string
		StringBuilder sb = new StringBuilder ();
		for (int i = 0; i < hash.Length; i++) {
			sb.Append (hash [i].ToString ("X2"));
		}
		// The result is always 32 lowercase hex characters, two per hash byte.
		return sb.ToString ().ToLower ();
	}

	public string Randstring ()
	{
		string[] alphabet = {"a","b","c","d","e","f","g","h","i","j","k","l","m","n","o","p","q","r","s","t","u","v","w","x","y","z"};
		RandomNumberGenerator rdm = RandomNumberGenerator.Create ();
		byte[] randomBytes = new byte[16];
		rdm.GetBytes (randomBytes);
		StringBuilder all = new StringBuilder (alphabet.Length);
		for (int i = 0; i < 16; i++) {
			// Each random byte picks a letter by remainder: byte 27 gives 27 % 26 = 1, which is
			// "b". The result is 16 lowercase letters.
			all.Append (alphabet [randomBytes [i] % alphabet.Length]);
		}
		return all.ToString ();
	}

	public void LoadMainScene ()
	{
		StartCoroutine (LoadScene ());
	}

	IEnumerator LoadScene ()
	{
		if (CircleLoading.TheCircle != null) {
			CircleLoading.TheCircle.StartToLoad ();
		}
		// Lets at least one frame pass after the spinner starts before the load begins.
		yield return new WaitForSeconds (0.05f);
		AsyncOperation theAsync = SceneManager.LoadSceneAsync ("Jigsaw");
		yield return theAsync;
		if (CircleLoading.TheCircle != null) {
			CircleLoading.TheCircle.LoadEnd ();
		}
	}

	public void OnQuit ()
	{
		Application.Quit ();
	}

}
