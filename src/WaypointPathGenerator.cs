/*
 * Moves a walker object along a chain of straight and quarter-circle fragments. GeneratePath, run
 * beforehand, turns PathList into waypoint children in PointList, sprites, and a radius and centre
 * per fragment in CircleList. At run time Awake puts the walker on the first point and FixedUpdate
 * advances it along the current fragment. On each arrival SetNextFragment picks the next pair of
 * indices by pathType and reads the fragment's type and turning side, then Clear and Init reset
 * the arc progress and load its circle.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaypointPathGenerator : Obstacle {
    /// <summary>
    /// One fragment from a waypoint to the next. length is read only for LINE; for arcs mirror puts
    /// the centre on the other side of the chord and reverses the turn, and for lines it flips the
    /// sprite vertically.
    /// </summary>
    [System.Serializable]
    public class PathDefinition {
		public WaypointPathGenerator.MoveType moveType; //type of ruch
		public WaypointPathGenerator.PathDirection pathDirection;
		public float length; //length of the LINE lenght
		public bool mirror;
	}

	public Sprite LINE_sprite;

	public Sprite SMALL_CIRCLE_INSIDE_sprite;
	public Sprite SMALL_CIRCLE_OUTSIDE_sprite;

	public Sprite BIG_CIRCLE_INSIDE_sprite;
	public Sprite BIG_CIRCLE_OUTSIDE_sprite;



	public enum MoveType {
		LINE, 
		SMALL_CIRCLE_INSIDE,
		SMALL_CIRCLE_OUTSIDE,

		BIG_CIRCLE_INSIDE,
		BIG_CIRCLE_OUTSIDE
	}

	public enum PathDirection {
		UP,
		DOWN,
		LEFT, 
		RIGHT
	}

	/// <summary>
	/// How SetNextFragment treats the last point: LOOP continues to START along EndToStart, SINGLE
	/// stops, SINGLE_REPEAT jumps back to START, PING_PONG walks the points in reverse.
	/// </summary>
	public enum PathType {
		LOOP, 
		SINGLE,
		SINGLE_REPEAT,
		PING_PONG
	}

	public PathType pathType;

	/// <summary>
	/// Units per second along lines and along the curve of arcs, since FixedUpdate divides it by
	/// the radius.
	/// </summary>
	public float Speed = 5f;
	/// <summary>
	/// Read only by PING_PONG, to toggle flipX on the walker's SpriteRenderer at each turn.
	/// </summary>
	public bool flipAtEnd = true;

	/// <summary>
	/// Radius and centre of one fragment's arc, the centre in the obstacle's local space.
	/// </summary>
	[System.Serializable]
	public class CirclesDefinitions {
		public float radius;
		public Vector2 circleCenter;

		public CirclesDefinitions (float r, Vector2 c) {
            this.radius = r;
            this.circleCenter = c;
        }
		

	}

	public GameObject walker;

	public List<PathDefinition> PathList = new List<PathDefinition>();
	/// <summary>
	/// Fragment from the last point back to START; used only when pathType is LOOP.
	/// </summary>
	public PathDefinition EndToStart;

	[HideInInspector]
	public List<GameObject> PointList;
	[HideInInspector]
	public List<CirclesDefinitions> CircleList;

	/// <summary>
	/// Indices into PointList of the point the walker left and the one it heads for; fragment k
	/// joins points k and k+1, so PathList at the smaller index describes the fragment in either
	/// direction.
	/// </summary>
	private int iterator_current;
	private int iterator_next = 1;
	/// <summary>
	/// +1 walks forward, -1 backward; only PING_PONG changes it.
	/// </summary>
	private int direction = 1;
	private MoveType currentMoveType;
	private Vector3 circleCenter = Vector3.zero;

	/// <summary>
	/// When true the arc step is negated, turning the walker anticlockwise instead of clockwise.
	/// </summary>
	private bool convex;

	/// <summary>
	/// FixedUpdate moves the walker only while this is true; it is cleared on arrival, and SINGLE
	/// never sets it again.
	/// </summary>
	private bool moveing;
	private bool comeback;
	/// <summary>
	/// _angle is the angle already travelled on the current arc, r its radius and maxAngle its
	/// span, a quarter turn.
	/// </summary>
	private float _angle;
	private float r;
	private float maxAngle;
    private static float maxAngleHalf = Mathf.PI;
    private static float maxAngleQuater = Mathf.PI / 2;

	/// <summary>
	/// Needs GeneratePath to have filled PointList and CircleList and PathList to hold at least one
	/// fragment; without a walker nothing is set moving. The walker starts on point 0 heading for
	/// point 1.
	/// </summary>
	void Awake() {
        this.currentMoveType = PathList[0].moveType;

		if (PathList[0].mirror)
			this.convex = true;
		else
			this.convex = false;

		if(walker != null) {
			walker.transform.position = PointList[0].transform.position;
			Clear();
			Init();
			this.moveing = true;
		} 
	}
	
	/// <summary>
	/// Called on arrival at iterator_next: that point becomes current, the next is one step along
	/// direction, and pathType corrects the step at the ends. With four points and LOOP, arriving
	/// at 3 gives next 4, which is wrapped to 0.
	/// </summary>
	void SetNextFragment() {
		
		this.iterator_current = iterator_next;
		this.iterator_next = iterator_next + direction;
		bool stop = false;
		switch (this.pathType){
			case PathType.LOOP:
				if (this.iterator_current == PointList.Count - 1)
					this.iterator_next = 0;
				break;
			case PathType.SINGLE:
				if (this.iterator_current == PointList.Count - 1)
				{
					stop = true;
				}
				break;
			// The walker is put back on START, and the fragment from point 0 is set up as usual
			// below.
			case PathType.SINGLE_REPEAT:
				if (this.iterator_current == PointList.Count - 1)
				{
					this.walker.transform.position = PointList[0].transform.position;
					this.iterator_current = 0;
					this.iterator_next = 1;
				}
				break;
			// At either end direction is reversed and the walker turned round: its RotateBehaviour
			// is inverted and, with flipAtEnd, its sprite flipped.
			case PathType.PING_PONG:
				if (direction == 1 && this.iterator_current == PointList.Count - 1) {
					direction = -1;
					this.iterator_next = iterator_current - 1;					
					
					if (walker.GetComponent<RotateBehaviour>() != null)
						walker.GetComponent<RotateBehaviour>().InverseRotation();

					if (walker.GetComponentInChildren<SpriteRenderer>() != null && flipAtEnd)
						walker.GetComponentInChildren<SpriteRenderer>().flipX = !walker.GetComponentInChildren<SpriteRenderer>().flipX;

				}
				else if (direction == -1 && iterator_current == 0) {
					direction = 1;
					this.iterator_next = iterator_current + 1;

					if (walker.GetComponent<RotateBehaviour>() != null)
						walker.GetComponent<RotateBehaviour>().InverseRotation();

					if (walker.GetComponentInChildren<SpriteRenderer>() != null && flipAtEnd)
						walker.GetComponentInChildren<SpriteRenderer>().flipX = !walker.GetComponentInChildren<SpriteRenderer>().flipX;

				}

				break;
		}
		
		// When SINGLE has stopped, moveing stays false and the walker rests on the last point.
		if (!stop) {
			this.currentMoveType = PathList[Mathf.Min(iterator_current, iterator_next)].moveType;

			// The closing LOOP fragment takes its type and side from EndToStart instead of
			// PathList[0].
			if (this.iterator_current == PointList.Count - 1 && this.iterator_next == 0 && this.pathType == PathType.LOOP) {
				this.currentMoveType = EndToStart.moveType;
				convex = EndToStart.mirror;
			}
			else {
				if (PathList[Mathf.Min(iterator_current, iterator_next)].mirror)
					this.convex = true;
				else
					this.convex = false;

				// Walked backwards, the same arc is traced in the opposite turning sense, so the
				// side is inverted.
				if (direction == -1)
					convex = !convex;
			}
				
			Clear();
			Init();
			this.moveing = true;
		}
	}

	private void Clear() {
		this._angle = 0f;
		this.r = 0f;
	}

	/// <summary>
	/// Loads the radius and centre of the arc being entered. CircleList[k] belongs to the fragment
	/// that starts at point k, so on the way back it is read at iterator_next; in LOOP the last
	/// entry is EndToStart's. The centre is kept in local space and turned to world space here, so
	/// the arc follows the obstacle wherever it stands. A LINE leaves r at 0, and FixedUpdate never
	/// divides by it.
	/// </summary>
	private void Init() {
		if (this.currentMoveType == MoveType.SMALL_CIRCLE_INSIDE ||
			this.currentMoveType == MoveType.SMALL_CIRCLE_OUTSIDE ||
			this.currentMoveType == MoveType.BIG_CIRCLE_INSIDE ||
			this.currentMoveType == MoveType.BIG_CIRCLE_OUTSIDE) {

			this.maxAngle = maxAngleQuater; //Maximum angle of the defined pie part



			if (direction == 1) {
				this.r = CircleList[iterator_current].radius;
				this.circleCenter = transform.TransformPoint(CircleList[iterator_current].circleCenter);
			}
			else if (direction == -1) {
				this.r = CircleList[iterator_next].radius;
				this.circleCenter = transform.TransformPoint(CircleList[iterator_next].circleCenter);               
			}
        }
	}

	/// <summary>
	/// A quarter circle's chord is r times √2, so the radius is the chord divided by √2; only x and
	/// y count. Points (0,0) and (2,2) give a chord of about 2.83 and a radius of 2.
	/// </summary>
	private float GetCircleRadius(Vector3 a, Vector3 b) {
		return Vector2.Distance(a, b) / Mathf.Sqrt(2);
	}

	/// <summary>
	/// From the chord's midpoint M the centre lies along the chord's normal at sqrt(radius² −
	/// (AB/2)²), and mirror picks the side. Example: a (0,0), b (2,0), radius √2 give an offset of
	/// 1, so the centre is (1,1) with mirror and (1,−1) without.
	/// </summary>
	private Vector3 GetCircleCenter(Vector3 a, Vector3 b, float radius, bool mirror){
		float AB = Mathf.Sqrt( Mathf.Pow(b.x - a.x, 2) + Mathf.Pow(b.y - a.y, 2));
		float Ym = (a.y + b.y) / 2; //Y point of point M --> middle of segment AB
		float Xm = (a.x + b.x) / 2; //X point of point M --> middle of segment AB

		float d = Mathf.Pow(radius, 2) - ( Mathf.Pow(AB/2, 2));
		float h1 = Mathf.Sqrt( d ) * ( (a.y - b.y) / AB);

		float e = Mathf.Pow(radius, 2) - ( Mathf.Pow(AB/2, 2));
		float h2 = Mathf.Sqrt( e ) * ( (b.x - a.x) / AB);

		if (mirror)
			return new Vector3(Xm + h1, Ym + h2, 0);
		else
			return new Vector3(Xm - h1, Ym - h2, 0);
	}
	
	/// <summary>
	/// Inside FixedUpdate Time.deltaTime is the fixed step, so the walker moves once per physics
	/// step.
	/// </summary>
	void FixedUpdate() {
		if (this.moveing) {
			if (this.currentMoveType == MoveType.LINE) {
				
				float dist = Speed * Time.deltaTime;
				walker.transform.position = Vector3.MoveTowards(walker.transform.position, PointList[iterator_next].transform.position, dist);
				// Vector3.MoveTowards lands exactly on the target once it is within dist, so this
				// equality is reached.
				if (walker.transform.position == PointList[iterator_next].transform.position) {
					this.moveing = false;
					SetNextFragment();
				}
			}
			else if (this.currentMoveType != MoveType.LINE) {

				// Arc length divided by radius gives the angle step: Speed 5, a 0.02 s step and r
				// 2 give 0.05 rad, so _angle passes the quarter turn on the 32nd step.
				float rad = (Time.deltaTime * Speed) / r;
				this._angle += rad;

				if (convex)
					rad = rad * (-1);

				// The step that would pass the quarter turn is replaced by a snap onto the end
				// point, so rounding never leaves the walker off the waypoint.
				if (this._angle <= maxAngle) {
					this.walker.transform.position = RotateByRadians(circleCenter, walker.transform.position.ToVector2(), rad);
				}
				else {
					this.walker.transform.position = this.PointList[iterator_next].transform.position;
					this.moveing = false;
					SetNextFragment();


                }
			}
			
		}
	}

	/// <summary>
	/// Turns A about Center clockwise for a positive angle: (x, y) relative to Center becomes
	/// (x·cos + y·sin, y·cos − x·sin), so (1,0) about the origin by π/2 gives (0,−1). With
	/// GetCircleCenter's centres, a clockwise quarter turn without mirror, or anticlockwise with
	/// it, carries the start point onto the end point.
	/// </summary>
	public Vector2 RotateByRadians (Vector2 Center, Vector2 A, float angle) {
		Vector2 A_new = A - Center;
		float ret_x = (A_new.x * Mathf.Cos(angle)) + (A_new.y * Mathf.Sin(angle));
        float ret_y = (A_new.y * Mathf.Cos(angle)) - (A_new.x * Mathf.Sin(angle));
		Vector2 ret = new Vector2(ret_x, ret_y) + Center;
		return ret;
	}
	
	/// <summary>
	/// Editor-side builder. It starts PointList and CircleList anew, so a second call replaces the
	/// earlier path. It adds a child START, then for each fragment an end waypoint and a sprite.
	/// The walk continues from each end point.
	/// </summary>
	public void GeneratePath() {
		GameObject start = new GameObject ("START");
		this.PointList = new List<GameObject>();
		this.CircleList = new List<CirclesDefinitions>();
		start.transform.parent = this.gameObject.transform;
		start.transform.localPosition = new Vector3 (0, 0, 0);

		float angle = 0f;

		this.PointList.Add(start);
		
		for (int i = 0; i < this.PathList.Count; i++) {
			GameObject end = new GameObject ("waypoint_"+i);
			end.transform.parent = this.gameObject.transform;
			this.PointList.Add(end);



			// Each case sets the end point as an offset from start, along +x for lines or up and
			// to the right for arcs, then turns it about start by the angle chosen from
			// pathDirection.
			switch (PathList [i].moveType) {
				case MoveType.LINE:
					end.transform.localPosition = start.transform.localPosition + new Vector3 (PathList [i].length, 0f, 0f);

					switch (PathList[i].pathDirection) {
					case PathDirection.UP:
						// UP uses −π/2 because RotateByRadians turns clockwise for positive
						// angles: (length, 0) becomes (0, length).
						angle = -Mathf.PI / 2;
						break;
					case PathDirection.DOWN:
						angle = Mathf.PI / 2;
						break;
					case PathDirection.LEFT:
						angle = Mathf.PI;
						break;
					case PathDirection.RIGHT:
						angle = 0;
						break;
					}
					end.transform.localPosition = RotateByRadians (start.transform.localPosition, end.transform.localPosition, angle);
					GameObject go_line = new GameObject (this.PathList [i].moveType.ToString() + "_" + i);
					go_line.transform.parent = this.gameObject.transform;
					go_line.AddComponent<SpriteRenderer> ();
					go_line.GetComponent<SpriteRenderer> ().sprite = LINE_sprite;
					go_line.GetComponent<SpriteRenderer> ().drawMode = SpriteDrawMode.Tiled;
		
					go_line.GetComponent<SpriteRenderer> ().tileMode = SpriteTileMode.Adaptive;

					go_line.GetComponent<SpriteRenderer> ().size = new Vector2(PathList [i].length, go_line.GetComponent<SpriteRenderer> ().size.y);
					// The sprite gets the same angle in degrees, negated because a positive z
					// rotation turns anticlockwise, and is centred between the two points so its
					// tiled width spans the segment.
					go_line.transform.eulerAngles = new Vector3( 0, 0, -angle * Mathf.Rad2Deg);
					go_line.transform.localPosition = (start.transform.localPosition + end.transform.localPosition) / 2;



					go_line.GetComponent<SpriteRenderer> ().flipY = PathList [i].mirror;

					break;
				case MoveType.SMALL_CIRCLE_INSIDE:
					end.transform.localPosition = start.transform.localPosition + new Vector3 (3.20f,3.20f, 0f);

					switch (PathList[i].pathDirection) {
					case PathDirection.UP:
						angle = 0;
						break;
					case PathDirection.DOWN:
						angle = Mathf.PI;
						break;
					case PathDirection.LEFT:
						angle = -Mathf.PI / 2;
						break;
					case PathDirection.RIGHT:
						angle = Mathf.PI / 2;
						break;
					}

					end.transform.localPosition = RotateByRadians (start.transform.localPosition, end.transform.localPosition, angle);
					GameObject go_sci = new GameObject (this.PathList [i].moveType.ToString() + "_" + i);
					go_sci.transform.parent = this.gameObject.transform;
					go_sci.AddComponent<SpriteRenderer> ();
					go_sci.GetComponent<SpriteRenderer> ().sprite = SMALL_CIRCLE_INSIDE_sprite;

					// The arc sprite sits on the circle centre, turned like the fragment and by a
					// further half turn when mirror moves the centre across the chord.
					go_sci.transform.localPosition = GetCircleCenter (start.transform.localPosition, end.transform.localPosition, 
						GetCircleRadius (start.transform.localPosition, end.transform.localPosition), PathList[i].mirror);
					go_sci.transform.eulerAngles = new Vector3( 0, 0, -angle * Mathf.Rad2Deg);
					if (PathList [i].mirror)
						go_sci.transform.eulerAngles += new Vector3 (0, 0, 180);
					break;
				case MoveType.SMALL_CIRCLE_OUTSIDE:

					end.transform.localPosition = start.transform.localPosition + new Vector3 (3.24f, 3.24f, 0f);

					switch (PathList[i].pathDirection) {
					case PathDirection.UP:
						angle = 0;
						break;
					case PathDirection.DOWN:
						angle = Mathf.PI;
						break;
					case PathDirection.LEFT:
						angle = -Mathf.PI / 2;
						break;
					case PathDirection.RIGHT:
						angle = Mathf.PI / 2;
						break;
					}

					end.transform.localPosition = RotateByRadians (start.transform.localPosition, end.transform.localPosition, angle);
					GameObject go_sco = new GameObject (this.PathList [i].moveType.ToString() + "_" + i);
					go_sco.transform.parent = this.gameObject.transform;
					go_sco.AddComponent<SpriteRenderer> ();
					go_sco.GetComponent<SpriteRenderer> ().sprite = SMALL_CIRCLE_OUTSIDE_sprite;

					go_sco.transform.localPosition = GetCircleCenter (start.transform.localPosition, end.transform.localPosition, 
						GetCircleRadius (start.transform.localPosition, end.transform.localPosition), PathList[i].mirror);
					go_sco.transform.eulerAngles = new Vector3( 0, 0, -angle * Mathf.Rad2Deg);
					if (PathList [i].mirror)
						go_sco.transform.eulerAngles += new Vector3 (0, 0, 180);
					break;
				case MoveType.BIG_CIRCLE_INSIDE:

					end.transform.localPosition = start.transform.localPosition + new Vector3 (6.07f, 6.07f, 0f);

					switch (PathList[i].pathDirection) {
					case PathDirection.UP:
						angle = 0;
						break;
					case PathDirection.DOWN:
						angle = Mathf.PI;
						break;
					case PathDirection.LEFT:
						angle = -Mathf.PI / 2;
						break;
					case PathDirection.RIGHT:
						angle = Mathf.PI / 2;
						break;
					}

					end.transform.localPosition = RotateByRadians (start.transform.localPosition, end.transform.localPosition, angle);
					GameObject go_bci = new GameObject (this.PathList [i].moveType.ToString() + "_" + i);
					go_bci.transform.parent = this.gameObject.transform;
					go_bci.AddComponent<SpriteRenderer> ();
					go_bci.GetComponent<SpriteRenderer> ().sprite = BIG_CIRCLE_INSIDE_sprite;

					go_bci.transform.localPosition = GetCircleCenter (start.transform.localPosition, end.transform.localPosition, 
						GetCircleRadius (start.transform.localPosition, end.transform.localPosition), PathList[i].mirror);
					go_bci.transform.eulerAngles = new Vector3( 0, 0, -angle * Mathf.Rad2Deg);

					if (PathList [i].mirror)
						go_bci.transform.eulerAngles += new Vector3 (0, 0, 180);
					break;
				case MoveType.BIG_CIRCLE_OUTSIDE:

					end.transform.localPosition = start.transform.localPosition + new Vector3 (6.07f, 6.07f, 0f);

					switch (PathList[i].pathDirection) {
					case PathDirection.UP:
						angle = 0;
						break;
					case PathDirection.DOWN:
						angle = Mathf.PI;
						break;
					case PathDirection.LEFT:
						angle = -Mathf.PI / 2;
						break;
					case PathDirection.RIGHT:
						angle = Mathf.PI / 2;
						break;
					}

					end.transform.localPosition = RotateByRadians (start.transform.localPosition, end.transform.localPosition, angle);
					GameObject go_bco = new GameObject (this.PathList [i].moveType.ToString() + "_" + i);
					go_bco.transform.parent = this.gameObject.transform;
					go_bco.AddComponent<SpriteRenderer> ();
					go_bco.GetComponent<SpriteRenderer> ().sprite = BIG_CIRCLE_OUTSIDE_sprite;
					go_bco.transform.localPosition = GetCircleCenter (start.transform.localPosition, end.transform.localPosition, 
						GetCircleRadius (start.transform.localPosition, end.transform.localPosition), PathList[i].mirror);
					go_bco.transform.eulerAngles = new Vector3( 0, 0, -angle * Mathf.Rad2Deg);
					if (PathList [i].mirror)
						go_bco.transform.eulerAngles += new Vector3 (0, 0, 180);
					break;
			}

			this.maxAngle = maxAngleQuater;

			// Stored for every fragment, lines included, so CircleList indices match PointList
			// start indices. Local positions are used, and Init turns the centre to world space,
			// where FixedUpdate moves the walker.
			float radius = GetCircleRadius(start.transform.localPosition, end.transform.localPosition);
			Vector2 center = GetCircleCenter(start.transform.localPosition, end.transform.localPosition, radius, PathList[i].mirror);
			this.CircleList.Add(new CirclesDefinitions(radius, center));

			start = end;
		}
			
		// LOOP walks EndToStart from the last point back to START, so its arc is stored at the last
		// point's index.
		if (this.pathType == PathType.LOOP) {
			float radius = GetCircleRadius(start.transform.localPosition, PointList[0].transform.localPosition);
			this.CircleList.Add(new CirclesDefinitions(radius, GetCircleCenter(start.transform.localPosition, PointList[0].transform.localPosition, radius, EndToStart.mirror)));
		}
	}
}
