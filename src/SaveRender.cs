/*
 * Captures a camera view as JPEG bytes and writes them to a platform-specific folder, then tells
 * the user where the picture went. GetCameraRTBytes renders the camera once into a temporary
 * render texture and reads it back. SaveThePic stores the bytes under a name built from the
 * current time, passes the file to the iOS photo saver or the Android gallery, and shows a notice.
 */
using UnityEngine;
using System.IO;
using System;

public class SaveRender : MonoBehaviour
{
	public static SaveRender TheCameraRender;
	public string PathName = "StarChartPictures";
	public Camera TheCam;
	public RenderTexture TheRTex;
	private AndroidJavaClass TheJavaClass;

	void Awake ()
	{
		TheCameraRender = this;
		if (!TheCam) {
			TheCam = this.gameObject.GetComponent<Camera> ();
		}
		// Reads UIController.TheUI, which must already be set when this Awake runs. The Java class
		// is created only outside OneApp mode, matching the only call to it in SaveThePic.
		if (UIController.TheUI.TheApplicationState != UIController.ApplicationState.OneApp) {
			TheJavaClass = new AndroidJavaClass ("com.weldavo.starchart.UnityPlayerActivity");
		}
	}

	public byte[] GetCameraRTBytes (int PcWidth, int PicHight)
	{
		TheRTex = new RenderTexture (PcWidth, PicHight, 16, RenderTextureFormat.ARGB32);
		TheRTex.antiAliasing = 8;
		Texture2D TheTempTex = new Texture2D (TheRTex.width, TheRTex.height);
		TheCam.targetTexture = TheRTex;
		TheCam.Render ();	
		// ReadPixels copies from the active render texture, so this must be set after rendering
		// and before reading.
		RenderTexture.active = TheRTex;
		TheTempTex.ReadPixels (new Rect (0, 0, TheRTex.width, TheRTex.height), 0, 0);
		TheTempTex.Apply ();
		byte[] bytes = TheTempTex.EncodeToJPG ();		
		// Restores the camera target and the active render texture before both textures are
		// destroyed.
		TheCam.targetTexture = null;
		RenderTexture.active = null;
		Destroy (TheRTex);
		Destroy (TheTempTex);
		return bytes;
	}

	public void SaveThePic (byte[] PicBytes, string FileName)
	{
		int tempHour = System.DateTime.Now.Hour;
		// The parts are joined without padding or separators, and AM or PM is appended from the
		// hour: hour 14 gives PM and hour 9 gives AM.
		string TheTime = System.DateTime.Now.Year.ToString () + System.DateTime.Now.Month.ToString () + System.DateTime.Now.Day.ToString () + tempHour.ToString () + System.DateTime.Now.Minute.ToString () + System.DateTime.Now.Second.ToString ();
		if (tempHour >= 12 && tempHour != 24) {
			TheTime = TheTime + " PM";
		} else {
			TheTime = TheTime + " AM";
		}
		FileName = TheTime;
		string Path;
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			Path = Application.persistentDataPath + "/" + PathName;
			if (!Directory.Exists (Path)) {
				Directory.CreateDirectory (Path);
			}
			Path = Path + "/" + FileName + ".jpg";
			File.WriteAllBytes (Path, PicBytes);
			print (Path);
			IOSImageSaver.SavePhoto (Path);
		} else if (Application.platform == RuntimePlatform.Android) {
			Path = "/mnt/sdcard/DCIM/Camera";
			if (!Directory.Exists (Path)) {
				Directory.CreateDirectory (Path);
			}
			Path = Path + "/" + FileName + ".jpg";
			File.WriteAllBytes (Path, PicBytes);
			if (UIController.TheUI.TheApplicationState != UIController.ApplicationState.OneApp) {
				TheJavaClass.CallStatic ("updateGallery", Path);
			}
			print (Path);
		} else {
			Path = Application.persistentDataPath + "/" + PathName;
			if (!Directory.Exists (Path)) {
				Directory.CreateDirectory (Path);
			}
			Path = Path + "/" + FileName + ".jpg";
			File.WriteAllBytes (Path, PicBytes);
			NoticePanel.TheNoticeP.StartToNotice ("导出成功", "图片“" + FileName + ".jpg”导出完成,请到" + Path + "中查看");
			// Returns early because this branch shows its own notice with the full path instead of
			// the album message below.
			return;
		}
		NoticePanel.TheNoticeP.StartToNotice ("导出成功", "图片“" + FileName + ".jpg”导出完成，请到相册中查看。");
	}
	
}
