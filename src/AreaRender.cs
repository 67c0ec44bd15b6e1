/*
 * Builds an off-screen top-down preview of a room from its wall codes. It clones the plan's
 * template area under this object, offsets it by its bounding-box center, paints it with one
 * material and fits an orthographic camera that renders into a reused 256x256 texture.
 */
using UnityEngine;

public class AreaRender : MonoBehaviour
{

    public RenderTexture TheTexture;
    public Camera RenderCam;
    public Material RenderMat;
    public TheArea AreaR;
    private Vector3 CenterPos;//画面中心点
    private float XLengh;
    private float YLenth;

    public RenderTexture TheRT(string WallCodes)
    {
        if (!TheTexture)
        {
            // Created once and reused, so every preview call draws into the same texture.
            TheTexture = new RenderTexture(256,256,16,RenderTextureFormat.ARGB32);
        }
        if (AreaR)
        {
            // Only one preview area exists at a time; the previous one is destroyed before the new
            // clone is made.
            Destroy(AreaR.gameObject);
        }
        AreaR = Instantiate(PlanController.ThePlan.EgArea.gameObject).GetComponent<TheArea>();
        AreaR.gameObject.SetActive(true);
        AreaR.transform.parent = this.transform;
        AreaR.transform.localPosition = Vector3.zero;
        AreaR.ToInit(WallCodes, string.Empty);
        CenterPos = new Vector3(((AreaR.MaxX() + AreaR.MinX()) * 0.5f), 0f, ((AreaR.MaxY() + AreaR.MinY()) * 0.5f));
        // Sets the clone's local position to this object's world position minus the bounding-box
        // center.
        AreaR.transform.localPosition -= CenterPos - this.transform.position;
        AreaR.ChangeMat(RenderMat,RenderMat,RenderMat);
        XLengh = Mathf.Abs(AreaR.MaxX() - AreaR.MinX());
        YLenth = Mathf.Abs(AreaR.MaxY() - AreaR.MinY());
        // Ortho size is half the larger extent plus a 0.2 margin, so a 6 by 4 area gives 3.2.
        if (XLengh > YLenth)
        {
            RenderCam.orthographicSize = (XLengh * 0.5f) + 0.2f;
        }
        else
        {
            RenderCam.orthographicSize = (YLenth * 0.5f) + 0.2f;
        }
        RenderCam.targetTexture = TheTexture;
        return TheTexture;
    }
}
