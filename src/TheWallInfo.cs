/*
 * Plain wall data with no behaviour: a MonoBehaviour holding Vector2 endpoints, position,
 * roration, a GameObject list, flags and strings, and a plain class adding a centre point and
 * length.
 */
using System.Collections.Generic;
using UnityEngine;

public class TheWallInfo : MonoBehaviour
{
	public Vector2 startpoint;
	public Vector2 endpoint;
	public string info;
	public Vector3 pos;
	public float roration;
	public List<GameObject> ThingsList;
	public bool IsCross;
	public bool IsRound;
	public float RoundLong;
	public string materialname;
	public string WeighInfo = string.Empty;
}

public class TheWallRuleInfo
{
	public Vector2 startpoint;
	public Vector2 endpoint;
	public Vector2 centerpoint;
	public float roration;
	public float length;
}
