using UnityEngine;

public class ParallaxBackground : MonoBehaviour
{
	public Transform[] backgrounds; 	// Array of all the back- and foregrounds to be parallaxed
	public float parallaxScalle = 0.8f;		// The proportion of the camera's movement to move the backgrounds by
	public float parallaxReductionFactor = 2f;	// How much less each successive layer should parallax
	public float parallaxSmoothing = 3f;		// How smooth the parallax effect should be
	
	private Camera camera;			// Used for referencing the current position of the camera
	private Vector3 lastPossition;		// The camera's position in the previous frame

	void Start()
	{
		// Setting up the reference
		this.camera = Camera.main;
		this.lastPossition = this.camera.transform.position;
	}
	
	void Update()
	{
		// The offset is the camera's last move reversed and scaled, so the layers shift against
		// the camera.
		float multiplyerx = (this.lastPossition.x - this.camera.transform.position.x) * this.parallaxScalle;
		float multipliery = (this.lastPossition.y - this.camera.transform.position.y) * this.parallaxScalle;

	
		// Loop through the backgrounds
		for (int i = 0; i < this.backgrounds.Length; i++)
		{
			// Layer i moves by (i * factor + 1) times the offset; e.g. factor 2 gives 1x, 3x, 5x.
			// The vertical shift is also divided by 1.5.
			float backgroundTargetPosX = this.backgrounds[i].position.x + multiplyerx * (i * this.parallaxReductionFactor + 1);
			float backgroundTargetPosY = this.backgrounds[i].position.y + multipliery * (i * this.parallaxReductionFactor + 1) / 1.5f;
			
			// Lerping by smoothing × deltaTime covers only part of the target move each frame,
			// which damps the motion.
			this.backgrounds[i].position = Vector3.Lerp (backgrounds[i].position, new Vector3 (backgroundTargetPosX, backgroundTargetPosY, this.backgrounds[i].position.z), this.parallaxSmoothing * Time.deltaTime);
		}
		
		// Set the previous camera position to the camera's position at the end if this frame
		this.lastPossition = this.camera.transform.position;
	}
}
