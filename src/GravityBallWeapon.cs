/*
 * Draws the chain each frame as a two-point line from the anchor to the chain end, using their
 * local positions, after physics has moved both.
 */
using UnityEngine;

[RequireComponent (typeof (LineRenderer))]
public class GravityBallWeapon : BaseChainWeapon 
{
    public GameObject ChainWeaponEndObject;
    
    LineRenderer _lineRenderer;

    protected override void Start()
    {
        base.Start();
        
        _lineRenderer = GetComponent<LineRenderer>();
    }
    
    void LateUpdate()
    {
        _lineRenderer.SetPosition(0, AnchorObject.transform.localPosition);
        _lineRenderer.SetPosition(1, ChainWeaponEndObject.transform.localPosition);
    }
    
}
