/*
 * Repeatedly drives an object by deltaX along local X at speed units per second, then snaps it
 * back to its start and waits before the next pass.
 */
using UnityEngine;

public class ObjectDriveThrough : MonoBehaviour {
	
	public float firstDelay = 2f;
	public float speed = 40;
	public float breakTime = 5;
	public float breakTimeAmplitude = 0;
	public float deltaX = 4f;
	
	private float counter = 0;
	private float currentDelay;
	private Vector3 start;
	private Vector3 target;

	// Use this for initialization
	void Start () {
		start = transform.localPosition;
		target = transform.localPosition + new Vector3(deltaX,0,0);
	}
	
	// Update is called once per frame
	void Update () {
		
		counter+=Time.deltaTime;
		if(counter > firstDelay){
			
			float step = speed * Time.deltaTime;
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, step);
			
			if(transform.localPosition==target){
				
				// Later waits are breakTime plus a random offset within ±breakTimeAmplitude,
				// counted from this reset.
				firstDelay = breakTime + UnityEngine.Random.Range(-breakTimeAmplitude,breakTimeAmplitude);
				counter = 0;
				transform.localPosition = start;
			}
		}
	}
}
