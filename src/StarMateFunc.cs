/*
 * Exposes a natively linked iOS function that returns to the iOS window.
 */
using UnityEngine;


using System.Runtime.InteropServices; 

public class StarMateFunc :MonoBehaviour
{

	[DllImport("__Internal")]
	private static extern void _BackToIOSWindow();

	public static void BackToIOSWindow()
	{
		_BackToIOSWindow();
	}

}
