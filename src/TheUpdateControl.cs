/*
 * Checks for an app update at startup and, when the server asks for one, downloads and installs a
 * new APK before moving on. Start launches SendToServer, which posts device details with a
 * timestamp, a random string and a SHA-1 checksum. AnalyticServerInfo reads the reply and either
 * calls TheAuthentication.TheControl.LoadMainScene or starts DownLoadApk. After the download,
 * WriteBytes saves the file and sets TheName; Update, which tracks progress while IsDown is set,
 * then launches the Android installer and loads the main scene. A failed request or download also
 * leads to the main scene.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using UnityEngine;

public class TheUpdateControl : MonoBehaviour
{
    public GameObject TheUpdataUI;
    public UISlider Progress;

    private bool IsDown;
    private WWW Thewww;
    private string PATH = string.Empty;
    private string TheName = string.Empty;
    private readonly string APIKEY = string.Empty;
    private void Start()
    {
        TheUpdataUI.SetActive(false);
        TheName = string.Empty;
        IsDown = false;
        // persistentDataPath is where the APK is written and later read back for installing.
        PATH = Application.persistentDataPath;
        StartCoroutine(SendToServer());
    }

    IEnumerator SendToServer()
    {
        WWWForm form = new WWWForm();
        form.AddField("api_key", "android");
        form.AddField("device_id", SystemInfo.deviceUniqueIdentifier);
        form.AddField("device_type",SystemInfo.deviceModel);
        form.AddField("os_version",SystemInfo.operatingSystem);
        string timestamp = Timestamp();
        form.AddField("timestamp", timestamp);
        string random = TheAuthentication.TheControl.Randstring();
        form.AddField("random", random);
        // The checksum is the lowercase SHA-1 hex of APIKEY, timestamp and random joined in that
        // order.
        form.AddField("checksum", Hash_SHA_1(APIKEY + timestamp + random, false));
        form.AddField("version", Application.version);

        string url = "http://203.0.113.6/app/public/mobile/api/tv/upgrade?version=1.0.0&device_type=iPhone7,1&api_key=android&os_version=10.200000&device_id=0000000000000000000000000000000000000000";

        //如果是引擎升级接口，其中url为：http://ip:port/api/tv/version ，参数version=xxx&api_key=android 
        //如果是硬件升级接口，其中url为：http://ip:port/api/tv/upgrade，参数version=xxx&device_id=xxx&device_type=xxx&os_version=xxx&api_key=android&timestamp=xxx&random=xxx&checksum=xxx

        WWW getData = new WWW(url, form);
        // Passing a form makes WWW send a POST. On any network error the update step is skipped
        // and the main scene loads.
        yield return getData;
        if (getData.error != null)
        {
            TheUpdataUI.SetActive(false);
            TheAuthentication.TheControl.LoadMainScene();
        }
        else
        {
            AnalyticServerInfo(getData.text);
        }
    }

    private void AnalyticServerInfo(string Str)
    {
        // The reply is wrapped in brackets so it parses as a one-element array, and the loop then
        // handles that single object.
        Str = "[" + Str + "]";
        JsonData Mes = JsonMapper.ToObject(Str);
        if (Mes.IsArray)
        {
            for (int i = 0; i < Mes.Count; i++)
            {
                // An empty data object means there is nothing to do. An upgrade_code other than
                // "0" starts the download from upgrade_url; a missing or zero code loads the main
                // scene.
                if (Mes[i]["data"].ToJson() == "{}")
                {
                    TheUpdataUI.SetActive(false);
                    TheAuthentication.TheControl.LoadMainScene();
                } //接口没数据
                else if (Mes[i]["data"]["upgrade_code"] != null && Mes[i]["data"]["upgrade_code"].ToString() != "0")
                {
                    TheUpdataUI.SetActive(true);
                    StartCoroutine(DownLoadApk(Mes[i]["data"]["upgrade_url"].ToString()));
                }
                else //引擎升级不强制
                {
                    TheUpdataUI.SetActive(false);
                    TheAuthentication.TheControl.LoadMainScene();
                }
            }
        }
        else
        {
            // If the parsed text is not an array, the UI is hidden but no scene is loaded.
            TheUpdataUI.SetActive(false);
        }
    }

    //加密算法
    public string Hash_SHA_1(string word, bool toUpper = true)
    {
        // Create a new instance of the SHA1CryptoServiceProvider class.
        // This generates a hash-code.
        SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();

        // UTF8编码模式
        byte[] data = Encoding.UTF8.GetBytes(word);
        // SHA-1 yields 20 bytes, which become a 40-character hex string.
        byte[] result = sha.ComputeHash(data);

        /*释放*/
        sha.Clear();
        string s = string.Empty;
        string s2 = string.Empty;
        for (int i = 0; i < result.Length; i++)
        {
            // Each byte becomes two hex digits, high nibble first: 175 gives 10 and 15, written
            // "A" and "F", so "AF". Digits are built in uppercase and lowercased only when toUpper
            // is false.
            long k = result[i] / 16;
            if (k > 9)
            {
                s2 = ((char)(k - 10 + 'A')).ToString();
            }
            else
            {
                s2 = ((char)(k + '0')).ToString();
            }
            k = result[i] % 16;
            if (k > 9)
            {
                s2 += ((char)(k - 10 + 'A')).ToString();
            }
            else
            {
                s2 += ((char)(k + '0')).ToString();
            }
            s += s2;
        }
        if (toUpper)
            return s;
        return s.ToLower();
    }

    //计算时间戳
    public string Timestamp()
    {
        // Milliseconds elapsed since the Unix epoch in UTC, sent as a decimal string.
        long TT = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
        return TT.ToString();
    }

    IEnumerator DownLoadApk(string url)
    {
        // IsDown lets Update mirror Thewww.progress on the slider while the download runs.
        IsDown = true;
        Thewww = new WWW(url);
        yield return Thewww;
        if (Thewww.error == null)
        {
            WriteBytes(Thewww.bytes);
        }
        else
        {
            IsDown = false;
            TheUpdataUI.SetActive(false);
            TheAuthentication.TheControl.LoadMainScene();
        }

    }

    private void Update()
    {
        if (IsDown)
        {
            Progress.value = Thewww.progress;
            // Installing waits for both full progress and TheName, which only WriteBytes sets once
            // the file is on disk. IsDown is cleared right after, so the install runs once.
            if (Progress.value >= 1f && TheName == "drawhuxing")
            {
                AndroidInstall(PATH + "/drawhuxing.apk");
                IsDown = false;
                TheUpdataUI.SetActive(false);
                TheAuthentication.TheControl.LoadMainScene();
            }
        }
    }

    private void WriteBytes(byte[] TheBytes)
    {
        // FileMode.Create overwrites any earlier download at the same path.
        FileStream fl = new FileStream(PATH + "/drawhuxing.apk", FileMode.Create, FileAccess.Write, FileShare.None);
        fl.Write(TheBytes, 0, TheBytes.Length);
        fl.Flush();
        fl.Close();
        fl.Dispose();
        TheName = "drawhuxing";
        TheUpdataUI.SetActive(false);
    }
    /// <summary>
    /// Builds an ACTION_VIEW intent with a file Uri and the APK MIME type, flags it as a new task,
    /// points it at the package installer activity, and starts it from Unity's current activity.
    /// </summary>
    private void AndroidInstall( string path) {
        
        AndroidJavaClass intent = new AndroidJavaClass("android.content.Intent");
        string ACTION_VIEW = intent.GetStatic<string>("ACTION_VIEW");
        int FLAG_ACTIVITY_NEW_TASK = intent.GetStatic<int>("FLAG_ACTIVITY_NEW_TASK");
        AndroidJavaObject i = new AndroidJavaObject("android.content.Intent", ACTION_VIEW);
        AndroidJavaObject file = new AndroidJavaObject("java.io.File", path);
        AndroidJavaClass uri = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject provider = uri.CallStatic<AndroidJavaObject>("fromFile", file);
            
        //设置intent的data和Type属性。
        i.Call<AndroidJavaObject>("setDataAndType", provider, "application/vnd.android.package-archive");
        i.Call<AndroidJavaObject>("addFlags", FLAG_ACTIVITY_NEW_TASK);
        i.Call<AndroidJavaObject>("setClassName", "com.android.packageinstaller", "com.android.packageinstaller.PackageInstallerActivity");
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("startActivity", i);
    }
}
