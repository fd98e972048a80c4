/*
 * Popup that surrounds one GUI element with four panels and lays a Middle panel over it, sizing
 * them from the target and the main canvas. Showing, hiding and updating are BasePopup's behaviour
 * unchanged. Only AttachToGUIGameObject adds anything, and it reads the target's and canvas's rect
 * sizes at the moment it is called. Each offset is added to a panel's current local position, so
 * panels first have to be recentred on the target, which the method does in its first step.
 */
using UnityEngine;

public class ClickBlocker : BasePopup{
    public RectTransform Left;
    public RectTransform Right;
    public RectTransform Top;
    public RectTransform Bottom;
    public RectTransform Middle;
    public Canvas mainCanvas;
	// Use this for initialization
	protected override void Start () {
	    base.Start();
	}

    protected override void Update()
    {
        base.Update();
    }
    
	public override void ShowPopup (float fadeTime = 0.2f) {
        base.ShowPopup(fadeTime);
	}

    public override void HidePopup(float fadeTime = 0.2f)
    {
        base.HidePopup(fadeTime);
    }

    public void AttachToGUIGameObject(GameObject go)
    {

        // First every panel is centred on the target, which gives the offsets below a common
        // origin; Left and Right keep their own vertical position.
        Left.transform.position = new Vector3(go.transform.position.x, Left.transform.position.y, 0);
        Right.transform.position = new Vector3(go.transform.position.x,Right.transform.position.y, 0);
        Top.transform.position = new Vector3(go.transform.position.x, go.transform.position.y, 0);
        Bottom.transform.position = new Vector3(go.transform.position.x, go.transform.position.y, 0);
        Middle.transform.position = new Vector3(go.transform.position.x, go.transform.position.y, 0);

        // Left and Right then move outward by half the target's width in local units; for a
        // 200-wide target, that is 100 to each side of its centre.
        Left.localPosition = new Vector3(Left.localPosition.x - go.GetComponent<RectTransform>().rect.width / 2, Left.localPosition.y, Left.localPosition.z);
        Right.localPosition = new Vector3(Right.localPosition.x + go.GetComponent<RectTransform>().rect.width / 2, Right.localPosition.y, Right.localPosition.z);

        Left.sizeDelta = new Vector2(mainCanvas.GetComponent<RectTransform>().rect.width, Left.rect.height);
        Right.sizeDelta = new Vector2(mainCanvas.GetComponent<RectTransform>().rect.width, Right.rect.height);

        // Top and Bottom move by half the target's height and take the target's width with the
        // full canvas height; Middle takes exactly the target's size.
        Top.localPosition = new Vector3(Top.localPosition.x, Top.localPosition.y + go.GetComponent<RectTransform>().rect.height / 2, Top.localPosition.z);
        Bottom.localPosition = new Vector3(Bottom.localPosition.x, Bottom.localPosition.y - go.GetComponent<RectTransform>().rect.height / 2, Bottom.localPosition.z);

        Top.sizeDelta = new Vector2(go.GetComponent<RectTransform>().rect.width, mainCanvas.GetComponent<RectTransform>().rect.height);
        Bottom.sizeDelta = new Vector2(go.GetComponent<RectTransform>().rect.width, mainCanvas.GetComponent<RectTransform>().rect.height);

        Middle.sizeDelta = new Vector2(go.GetComponent<RectTransform>().rect.width, go.GetComponent<RectTransform>().rect.height);
    }
}
