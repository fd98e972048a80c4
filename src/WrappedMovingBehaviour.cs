/*
 * Scrolls the object by moveSpeed per second of real time. When it passes the bound in its
 * direction of travel, it jumps back by wrapDistance, giving endless scrolling.
 */
using UnityEngine;

public class WrappedMovingBehaviour : MonoBehaviour {

    public Vector2 moveSpeed;
    public float wrapLeftBounds;
    public float wrapRightBounds;
    public float wrapDistance;

    // Use this for initialization
    void Start () 
    {
    }
	
	// Update is called once per frame
	void Update () 
    {
        Usefull.MoveLocalPosition(this.gameObject, moveSpeed * Singleton.TimeMachine.deltaTimeReal);

        // Only horizontal speed decides wrapping. With zero x speed the object never wraps.
        if (moveSpeed.x > 0)
        {
            if(this.gameObject.transform.localPosition.x > wrapRightBounds)
            {
                // Example: wrapRightBounds 10 and wrapDistance 20 move an object at x 10.2 back to
                // -9.8.
                Usefull.MoveLocalPosition(this.gameObject, -wrapDistance,0.0f);
            }
        }
        else if(moveSpeed.x < 0)
        {
            if(this.gameObject.transform.localPosition.x < wrapLeftBounds)
            {
                Usefull.MoveLocalPosition(this.gameObject, wrapDistance, 0.0f);
            }
        }
    }
}
