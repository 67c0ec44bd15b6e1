/*
 * Holds one area's data: its outline points, a name, a size and a list of info strings.
 */
using System.Collections.Generic;
using UnityEngine;

public class TheAreaIteam : MonoBehaviour
{
	//数组里面的点，其实这个是原始数组（制作物体的几个点）
	public List<Vector2> TheLocalData;

	//文字的内容
	public string AreaName;
	public float AreaSize;

	public List<string> TheInfo = new List<string>();
}
