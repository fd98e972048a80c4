/*
 * Builds a physics chain of alternating sprite links under this object, either hanging from one
 * static anchor or strung between two. GenerateAnchors must run first. It creates PointA and, for
 * a spanning chain, PointB, each with a "helper" child that the other two methods find by name and
 * use as the attach point. GenerateChain then creates numberOfLinks links, joining each to the one
 * before with a HingeJoint2D. It can also add a weight at the end, or, for a spanning chain, a
 * hinge on PointB. UpdateValues applies the current inspector values to the links in linksList,
 * destroys surplus links and builds missing ones, then re-anchors the weight or PointB to the new
 * last link.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Chain2DGenerator : Obstacle 
{
    public bool anchorsGenerated;
    public bool chainGenerated;
    public GameObject PointA;
    public GameObject PointB;
    public GameObject Weight;
    public Sprite ChainSpriteA;
    public Vector2 SizeA;
    public Sprite ChainSpriteB;
    public Vector2 SizeB;
    public GameObject WeightPrefab;
    public Sprite AnchorSprite;
    public int anchorsCount = 1;
    /// <summary>
    /// True hangs the chain from PointA alone and gives every link a DistanceJoint2D back to it;
    /// false spaces the links evenly along the line from PointA to PointB.
    /// </summary>
    public bool isFreeHanging = true;
    public float linkLinearDrag;
    public float linkAngularDrag = .05f;
    public float linkMass = 1;
    public float weightLinearDrag;
    public float weightAngularDrag = .05f;
    public float weightMass = 1;
    /// <summary>
    /// Links in chain order, with index 0 next to PointA; UpdateValues reuses these entries by
    /// index and only builds links for indices past the end.
    /// </summary>
    public List<GameObject> linksList = new List<GameObject>();
    /// <summary>
    /// Percentage of a link's height shared with its neighbour; half of it is taken off each end
    /// when placing hinge anchors, e.g. 20 on a 1-unit link puts the anchor 0.1 in from the edge.
    /// </summary>
    public int linksOverlap;
    public int numberOfLinks = 1;
    public bool hasWeightOnEnd = false;
    /// <summary>
    /// Percentage of the weight's height overlapping the last link, applied the same way as
    /// linksOverlap but to the weight's own height.
    /// </summary>
    public int weightOverlap;
    /// <summary>
    /// False keeps links out of collisions and fades their sprites to 0.6 alpha; GenerateChain
    /// disables the collider, while links built by UpdateValues are made triggers instead.
    /// </summary>
    public bool chainColliders = true;

    /// <summary>
    /// Builds every link from scratch and appends it to linksList; a second call leaves earlier
    /// links in place and adds another full set. PointA with its helper must exist, and for a
    /// spanning chain so must PointB with its helper.
    /// </summary>
    public void GenerateChain()
    {
        gameObject.layer = LayerMask.NameToLayer("Obstacles");
        GameObject previousLink = PointA;
        float distSplit = 0;

        if (!isFreeHanging)
        {
            // Gap between link centres on a spanning chain: the A-to-B distance over the link
            // count, e.g. 4 units and 4 links give 1.
            distSplit = Vector3.Distance(PointA.transform.localPosition, PointB.transform.localPosition) / numberOfLinks;
        }

        // previousLink starts as PointA, so link 0 hinges to the anchor's static body and each
        // later link hinges to the one built just before it.
        for (var i = 0; i < numberOfLinks; i++)
        {
            var _link = new GameObject("Link" + i);
            _link.transform.parent = gameObject.transform;
            _link.layer = LayerMask.NameToLayer("Obstacles");

            // Odd indices use SizeA and ChainSpriteA, even ones SizeB and ChainSpriteB; sorting
            // orders 2 and 1 draw the even links over the odd ones.
            Vector2 size = i % 2 != 0 ? SizeA : SizeB;

            var linkSR = _link.AddComponent<SpriteRenderer>();
            linkSR.sprite = i % 2 != 0 ? ChainSpriteA : ChainSpriteB;
            linkSR.sortingOrder = i % 2 != 0 ? 1 : 2;

            _link.AddComponent<BoxCollider2D>();
            _link.GetComponent<BoxCollider2D>().size = size;

            if (!chainColliders)
            {
                var linkColor = linkSR.color;
                linkColor.a = .6f;
                linkSR.color = linkColor;
                _link.GetComponent<BoxCollider2D>().enabled = false;
            }

            var linkRB2D = _link.AddComponent<Rigidbody2D>();
            linkRB2D.mass = linkMass;
            linkRB2D.drag = linkLinearDrag;
            linkRB2D.angularDrag = linkAngularDrag;

            var linkHinge = _link.AddComponent<HingeJoint2D>();
            linkHinge.connectedBody = previousLink.gameObject.GetComponent<Rigidbody2D>();

            linkHinge.autoConfigureConnectedAnchor = false;
            // Hinge point near the top of this link: half its height minus half the overlap share,
            // e.g. height 1 and linksOverlap 20 give 0.5 - 0.1 = 0.4.
            linkHinge.anchor = new Vector2(0, (size.y / 2) - (size.y * linksOverlap / 200));

            if (i > 0)
            {
                if (isFreeHanging)
                {
                    // Stacks the link below the previous one so their hinge points meet. With both
                    // heights 1, overlap 20 and the previous link at y 0, the result is 0 - 0.5 -
                    // (0.5 - 0.2) = -0.8. The anchor at +0.4 then sits at -0.4, matching the
                    // previous link's connected anchor.
                    _link.transform.localPosition = new Vector3(previousLink.transform.localPosition.x, previousLink.transform.localPosition.y - previousLink.GetComponent<BoxCollider2D>().size.y / 2 - ((size.y / 2) - (size.y * linksOverlap / 100)), 0);
                }
                else
                {
                    var newDist = PointB.transform.localPosition - PointA.transform.localPosition;
                    // Link i sits i gaps along the A-to-B direction, e.g. A at (0,0), B at (4,0)
                    // and gap 1 put link 2 at (2,0); only the position is set, not the rotation.
                    newDist = newDist.normalized * distSplit * i;

                    _link.transform.localPosition = PointA.transform.localPosition + newDist;
                }
                // Point near the previous link's bottom that this hinge attaches to, e.g. -0.5 +
                // 0.1 = -0.4 for height 1 and overlap 20.
                linkHinge.connectedAnchor = new Vector2(0, -previousLink.GetComponent<BoxCollider2D>().size.y / 2 + (previousLink.GetComponent<BoxCollider2D>().size.y * linksOverlap / 200));
            }
            else
            {
                // The first link is placed in world space below PointA's helper, with its top
                // raised by half the overlap share. Its connected anchor is the helper's local
                // offset, because PointA's body is the connected body.
                _link.transform.position = new Vector3(PointA.transform.Find("helper").gameObject.transform.position.x, PointA.transform.Find("helper").gameObject.transform.position.y - (size.y / 2) + ((size.y * linksOverlap / 200)), 0);
                linkHinge.connectedAnchor = PointA.transform.Find("helper").gameObject.transform.localPosition;
            }

            if (isFreeHanging)
            {
                // Caps each link's distance from PointA's helper at its built distance plus 0.05,
                // so the chain cannot stretch past its built length; maxDistanceOnly still lets
                // links swing and bunch closer.
                var linkDist = _link.AddComponent<DistanceJoint2D>();
                linkDist.connectedBody = PointA.GetComponent<Rigidbody2D>();

                linkDist.autoConfigureDistance = false;
                linkDist.anchor = linkHinge.anchor;
                linkDist.connectedAnchor = PointA.transform.Find("helper").gameObject.transform.localPosition;
                // Measured from the link's position set above; the distance depends on that
                // placement having happened first.
                linkDist.distance = Vector3.Distance(PointA.transform.Find("helper").gameObject.transform.position, _link.transform.TransformPoint(linkDist.anchor));
                linkDist.distance += .05f;
                linkDist.maxDistanceOnly = true;
            }

            linksList.Add(_link);
            // Becomes the hinge target for the next link and, after the loop, for the weight or
            // PointB.
            previousLink = _link;
        }

        if (hasWeightOnEnd)
        {
            // The prefab must carry a SpriteRenderer, because its world-space bounds size the
            // weight's placement and anchors below.
            Weight = Instantiate(WeightPrefab);
            Weight.layer = LayerMask.NameToLayer("Obstacles");
            Weight.transform.parent = gameObject.transform;
            var weightSR = Weight.GetComponent<SpriteRenderer>();
            var weightRB2D = Weight.AddComponent<Rigidbody2D>();
            weightRB2D.mass = weightMass;
            weightRB2D.drag = weightLinearDrag;
            weightRB2D.angularDrag = weightAngularDrag;

            // Same stacking as the links, using weightOverlap, e.g. previous link at y 0 with
            // height 1, weight height 2 and overlap 10 give 0 - 0.5 - 1 + 0.2 = -1.3.
            Weight.transform.localPosition = new Vector3(previousLink.transform.localPosition.x, previousLink.transform.localPosition.y - previousLink.GetComponent<BoxCollider2D>().size.y / 2 - weightSR.bounds.size.y / 2 + ((weightSR.bounds.size.y * weightOverlap / 100)), 0);

            var weightHinge = Weight.AddComponent<HingeJoint2D>();
            weightHinge.connectedBody = previousLink.gameObject.GetComponent<Rigidbody2D>();

            weightHinge.autoConfigureConnectedAnchor = false;
            weightHinge.connectedAnchor = new Vector2(0, -previousLink.GetComponent<BoxCollider2D>().size.y / 2 + (previousLink.GetComponent<BoxCollider2D>().size.y * linksOverlap / 200));

            weightHinge.anchor = new Vector2(0, weightSR.bounds.size.y / 2 - ((weightSR.bounds.size.y * weightOverlap / 200)));

            // Like the links' distance joints but without the 0.05 slack, so the weight cannot
            // move further from PointA's helper than its built position.
            var weightDist = Weight.AddComponent<DistanceJoint2D>();
            weightDist.connectedBody = PointA.GetComponent<Rigidbody2D>();
            weightDist.anchor = weightHinge.anchor;
            weightDist.connectedAnchor = PointA.transform.Find("helper").gameObject.transform.localPosition;
            weightDist.autoConfigureDistance = false;
            weightDist.distance = Vector3.Distance(PointA.transform.Find("helper").gameObject.transform.position, Weight.transform.TransformPoint(weightDist.anchor));
            weightDist.maxDistanceOnly = true;
        }
        else if (!isFreeHanging)
        {
            // A spanning chain without a weight is closed by hinging PointB's helper to the lower
            // end of the last link.
            var pointBHinge = PointB.AddComponent<HingeJoint2D>();

            pointBHinge.connectedBody = previousLink.gameObject.GetComponent<Rigidbody2D>();

            pointBHinge.autoConfigureConnectedAnchor = false;
            pointBHinge.connectedAnchor = new Vector2(0, -previousLink.GetComponent<BoxCollider2D>().size.y / 2 + (previousLink.GetComponent<BoxCollider2D>().size.y * linksOverlap / 200));

            pointBHinge.anchor = PointB.transform.Find("helper").gameObject.transform.localPosition;
        }
    }

    /// <summary>
    /// Creates the anchors at this object's origin. Each gets a static Rigidbody2D, the anchor
    /// sprite and a "helper" child at zero offset. PointB is made only for a spanning chain and has
    /// its sprite flipped on both axes. Both anchors start at the same spot, so the link gap is
    /// zero until PointB is moved.
    /// </summary>
    public void GenerateAnchors()
    {
        PointA = new GameObject("Anchor");
        PointA.transform.parent = gameObject.transform;
        PointA.transform.localPosition = new Vector3(0, 0, 0);

        PointA.AddComponent<Rigidbody2D>();
        PointA.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;

        var spriteR = PointA.AddComponent<SpriteRenderer>();
        spriteR.sprite = AnchorSprite;
        spriteR.sortingOrder = 0;

        var helper = new GameObject("helper");
        helper.transform.parent = PointA.transform;
        helper.transform.localPosition = new Vector3(0, 0, 0);

        if (!isFreeHanging)
        {
            PointB = new GameObject("Anchor B");
            PointB.transform.parent = gameObject.transform;
            PointB.transform.localPosition = new Vector3(0, 0, 0);

            PointB.AddComponent<Rigidbody2D>();
            PointB.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;

            spriteR = PointB.AddComponent<SpriteRenderer>();
            spriteR.sprite = AnchorSprite;
            spriteR.sortingOrder = 0;
            spriteR.flipX = true;
            spriteR.flipY = true;

            var helperB = new GameObject("helper");
            helperB.transform.parent = PointB.transform;
            helperB.transform.localPosition = new Vector3(0, 0, 0);
        }
    }

    /// <summary>
    /// Applies current settings to an existing chain without rebuilding it. GenerateAnchors and
    /// GenerateChain must already have run, and Weight or PointB's hinge must exist when
    /// hasWeightOnEnd or a spanning chain uses them. Existing links keep their sprites; only mass,
    /// drag, collider size, position and anchors are rewritten.
    /// </summary>
    public void UpdateValues()
    {
        GameObject previousLink = PointA;
        float distSplit = 0;

        if (!isFreeHanging)
        {
            distSplit = Vector3.Distance(PointA.transform.localPosition, PointB.transform.localPosition) / numberOfLinks;
        }

        // Shrinking: links past the new count are destroyed at once and dropped from the list,
        // e.g. going from 6 to 4 links removes indices 4 and 5.
        if (numberOfLinks < linksList.Count)
        {
            for (var i = numberOfLinks; i < linksList.Count; i++)
            {
                DestroyImmediate(linksList[i]);
            }
            linksList.RemoveRange(numberOfLinks, linksList.Count - numberOfLinks);
        }

        for (var i = 0; i < numberOfLinks; i++)
        {
            // Indices already in linksList are updated in place; when numberOfLinks has grown, the
            // rest are built as in GenerateChain.
            if (i < linksList.Count)
            {
                var linkRB2D = linksList[i].GetComponent<Rigidbody2D>();
                linkRB2D.mass = linkMass;
                linkRB2D.drag = linkLinearDrag;
                linkRB2D.angularDrag = linkAngularDrag;

                var linkBC = linksList[i].GetComponent<BoxCollider2D>();
                // The collider is resized before placement and anchors, which read its height.
                linkBC.size = i % 2 != 0 ? SizeA : SizeB;

                if (i > 0)
                {
                    if (isFreeHanging)
                    {
                        linksList[i].transform.localPosition = new Vector3(previousLink.transform.localPosition.x, previousLink.transform.localPosition.y - previousLink.GetComponent<BoxCollider2D>().size.y / 2 - linksList[i].GetComponent<BoxCollider2D>().size.y / 2 + ((linksList[i].GetComponent<BoxCollider2D>().size.y * linksOverlap / 100)), 0);
                    }
                    else
                    {
                        var newDist = PointB.transform.localPosition - PointA.transform.localPosition;
                        newDist = newDist.normalized * distSplit * i;
                        linksList[i].transform.localPosition = PointA.transform.localPosition + newDist;
                    }
                    linksList[i].GetComponent<HingeJoint2D>().connectedAnchor = new Vector2(0, -previousLink.GetComponent<BoxCollider2D>().size.y / 2 + (previousLink.GetComponent<BoxCollider2D>().size.y * linksOverlap / 200));
                }
                else
                {
                    linksList[i].transform.position = new Vector3(PointA.transform.Find("helper").gameObject.transform.position.x, PointA.transform.Find("helper").gameObject.transform.position.y - linksList[i].GetComponent<BoxCollider2D>().size.y / 2 + ((linksList[i].GetComponent<BoxCollider2D>().size.y * linksOverlap / 200)), 0);
                    linksList[i].GetComponent<HingeJoint2D>().connectedAnchor = PointA.transform.Find("helper").gameObject.transform.localPosition;
                }

                // The anchor is recomputed from the resized collider, e.g. height 1 and overlap 20
                // give 0.4.
                linksList[i].GetComponent<HingeJoint2D>().anchor = new Vector2(0, linksList[i].GetComponent<BoxCollider2D>().size.y / 2 - (linksList[i].GetComponent<BoxCollider2D>().size.y * linksOverlap / 200));

                if (isFreeHanging)
                {
                    // Expects the link to already have a DistanceJoint2D, as links built while
                    // isFreeHanging do; the distance is measured again from the new position with
                    // the same 0.05 slack.
                    var linkDist = linksList[i].GetComponent<DistanceJoint2D>();
                    linkDist.anchor = linksList[i].GetComponent<HingeJoint2D>().anchor;
                    linkDist.connectedAnchor = PointA.transform.Find("helper").gameObject.transform.localPosition;
                    linkDist.distance = Vector3.Distance(PointA.transform.Find("helper").gameObject.transform.position, linksList[i].transform.TransformPoint(linkDist.anchor));
                    linkDist.distance += .05f;
                }

                previousLink = linksList[i];
            }
            else
            {
                var _link = new GameObject("Link" + i);
                _link.transform.parent = gameObject.transform;
                _link.layer = LayerMask.NameToLayer("Obstacles");

                Vector2 size = i % 2 != 0 ? SizeA : SizeB;

                var linkSR = _link.AddComponent<SpriteRenderer>();
                linkSR.sprite = i % 2 != 0 ? ChainSpriteA : ChainSpriteB;
                linkSR.sortingOrder = i % 2 != 0 ? 1 : 2;

                _link.AddComponent<BoxCollider2D>();
                _link.GetComponent<BoxCollider2D>().size = size;

                if (!chainColliders)
                {
                    var linkColor = linkSR.color;
                    linkColor.a = .6f;
                    linkSR.color = linkColor;
                    // Links built here become triggers, whereas GenerateChain disables the
                    // collider.
                    _link.GetComponent<BoxCollider2D>().isTrigger = true;
                }

                var linkRB2D = _link.AddComponent<Rigidbody2D>();
                linkRB2D.mass = linkMass;
                linkRB2D.drag = linkLinearDrag;
                linkRB2D.angularDrag = linkAngularDrag;

                var linkHinge = _link.AddComponent<HingeJoint2D>();
                linkHinge.connectedBody = previousLink.gameObject.GetComponent<Rigidbody2D>();

                linkHinge.autoConfigureConnectedAnchor = false;
                linkHinge.anchor = new Vector2(0, (size.y / 2) - (size.y * linksOverlap / 200));

                if (i > 0)
                {
                    if (isFreeHanging)
                    {
                        _link.transform.localPosition = new Vector3(previousLink.transform.localPosition.x, previousLink.transform.localPosition.y - previousLink.GetComponent<BoxCollider2D>().size.y / 2 - (_link.GetComponent<BoxCollider2D>().size.y / 2) + (_link.GetComponent<BoxCollider2D>().size.y * linksOverlap / 100), 0);
                    }
                    else
                    {
                        var newDist = PointB.transform.localPosition - PointA.transform.localPosition;
                        newDist = newDist.normalized * distSplit * i;
                        _link.transform.localPosition = PointA.transform.localPosition + newDist;
                    }
                    linkHinge.connectedAnchor = new Vector2(0, -previousLink.GetComponent<BoxCollider2D>().size.y / 2 + (previousLink.GetComponent<BoxCollider2D>().size.y * linksOverlap / 200));
                }
                else
                {
                    _link.transform.position = new Vector3(PointA.transform.Find("helper").gameObject.transform.position.x, PointA.transform.Find("helper").gameObject.transform.position.y - (size.y / 2) + ((size.y * linksOverlap / 200)), 0);
                    linkHinge.connectedAnchor = PointA.transform.Find("helper").gameObject.transform.localPosition;
                }

                if (isFreeHanging)
                {
                    var linkDist = _link.AddComponent<DistanceJoint2D>();
                    linkDist.connectedBody = PointA.GetComponent<Rigidbody2D>();

                    linkDist.autoConfigureDistance = false;
                    linkDist.anchor = linkHinge.anchor;
                    linkDist.connectedAnchor = PointA.transform.Find("helper").gameObject.transform.localPosition;
                    linkDist.distance = Vector3.Distance(PointA.transform.Find("helper").gameObject.transform.position, _link.transform.TransformPoint(linkDist.anchor));
                    linkDist.distance += .05f;
                    linkDist.maxDistanceOnly = true;
                }

                linksList.Add(_link);
                previousLink = _link;
            }
        }

        // Reads the weight's BoxCollider2D height, where GenerateChain used sprite bounds, so the
        // weight needs a BoxCollider2D for this branch to run.
        if (hasWeightOnEnd)
        {
            var weightRB2D = Weight.GetComponent<Rigidbody2D>();
            weightRB2D.mass = weightMass;
            weightRB2D.drag = weightLinearDrag;
            weightRB2D.angularDrag = weightAngularDrag;

            Weight.transform.localPosition = new Vector3(previousLink.transform.localPosition.x, previousLink.transform.localPosition.y - previousLink.GetComponent<BoxCollider2D>().size.y / 2 - Weight.GetComponent<BoxCollider2D>().size.y / 2 + ((Weight.GetComponent<BoxCollider2D>().size.y * weightOverlap / 100)), 0);

            // Re-points the hinge at the current last link, which changes when links were added or
            // removed.
            Weight.GetComponent<HingeJoint2D>().connectedBody = previousLink.gameObject.GetComponent<Rigidbody2D>();

            Weight.GetComponent<HingeJoint2D>().connectedAnchor = new Vector2(0, -previousLink.GetComponent<BoxCollider2D>().size.y / 2 + (previousLink.GetComponent<BoxCollider2D>().size.y * linksOverlap / 200));

            Weight.GetComponent<HingeJoint2D>().anchor = new Vector2(0, Weight.GetComponent<BoxCollider2D>().size.y / 2 - (Weight.GetComponent<BoxCollider2D>().size.y * weightOverlap / 200));

            var weightDist = Weight.GetComponent<DistanceJoint2D>();
            weightDist.anchor = Weight.GetComponent<HingeJoint2D>().anchor;
            weightDist.connectedAnchor = PointA.transform.Find("helper").gameObject.transform.localPosition;
            // Measured again after the weight was moved above, with no slack, as in GenerateChain.
            weightDist.distance = Vector3.Distance(PointA.transform.Find("helper").gameObject.transform.position, Weight.transform.TransformPoint(weightDist.anchor));
        }
        else if (!isFreeHanging)
        {
            // Uses the hinge GenerateChain added to PointB, re-pointed at the current last link.
            var pointBHj2D = PointB.GetComponent<HingeJoint2D>();

            pointBHj2D.connectedBody = previousLink.gameObject.GetComponent<Rigidbody2D>();

            pointBHj2D.autoConfigureConnectedAnchor = false;
            pointBHj2D.connectedAnchor = new Vector2(0, -previousLink.GetComponent<BoxCollider2D>().size.y / 2 + (previousLink.GetComponent<BoxCollider2D>().size.y * linksOverlap / 200));

            pointBHj2D.anchor = PointB.transform.Find("helper").gameObject.transform.localPosition;
        }
    }
}
