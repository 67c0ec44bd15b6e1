/*
 * A plan point placed on the ground plane, where Vector2 (x, y) maps to (x, z), with its width
 * copied into its LineRenderer.
 */
using UnityEngine;

public class ThePoint : MonoBehaviour
{
	public LineRenderer TheRenderer;
	public float TheWidth;

	public void ToInit(Vector2 Pos, float TheW, float y = 0f)
	{
		transform.localPosition = new Vector3(Pos.x, y, Pos.y);
		TheWidth = TheW;
		TheRenderer.widthMultiplier = TheW;
	}

	/// <summary>
	/// Sets world position, unlike ToInit, which sets local position and may raise y.
	/// </summary>
	public void ToInitByPos(Vector2 Pos, float TheW)
	{
		transform.position = new Vector3(Pos.x, 0, Pos.y);
		TheWidth = TheW;
		TheRenderer.widthMultiplier = TheW;
	}
	public void SetPosition(float x, float z)
	{
		// Sets world x and z, then resets local y to 0, so the point lies flat in its parent at a
		// fixed width of 0.15.
		transform.position = new Vector3(x, transform.localPosition.y + 0.1f, z);
		TheWidth = 0.15f;
		TheRenderer.widthMultiplier = TheWidth;
		transform.localPosition = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);
	}

	public void SetLocalPosition(float x, float z)
	{
		transform.localPosition = new Vector3(x, 0, z);
		TheWidth = 0.15f;
		TheRenderer.widthMultiplier = TheWidth;
	}

	public Vector3 GetPos()
	{
		return transform.localPosition;
	}

	public Vector3 GetWorldPos()
	{
		return transform.position;
	}

	public Vector2 GetV2Pos()
	{
		return new Vector2(transform.position.x, transform.position.z);
	}

	public Vector2 GetV2LocPos()
	{
		return new Vector2(transform.localPosition.x, transform.localPosition.z);
	}
}
