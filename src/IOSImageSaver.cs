using UnityEngine;
using System.Runtime.InteropServices;

public class IOSImageSaver:MonoBehaviour
{
	/// <summary>
	/// Bound to a native iOS symbol; "__Internal" needs the function linked into the app binary.
	/// </summary>
	[DllImport("__Internal")]
	private static extern void _SavePhoto(string readAddr);

	/// <summary>
	/// Saves the photo.
	/// </summary>
	/// <param name="readAddr">Read address.</param>
	public static void SavePhoto(string readAddr)
	{
		_SavePhoto (readAddr);
	}
}
