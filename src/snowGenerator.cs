/*
 * Spawns one snowflake per frame as a child, at a random local x within ±szerokosc_gen and with a
 * random mass.
 */
using UnityEngine;

public class snowGenerator : MonoBehaviour {
	public GameObject obj;
	public float szerokosc_gen;

	// Update is called once per frame
	void Update () {
		GameObject snowFlake = Instantiate (obj, this.transform);
		snowFlake.transform.localPosition = new Vector3(Random.Range(-szerokosc_gen,szerokosc_gen),0,0);
		snowFlake.GetComponent<Rigidbody2D> ().mass = Random.Range (0.01f, 0.2f);
		// Each flake lives 10 s, so the live count follows frame rate: at 60 fps about 600 exist
		// at once.
		Destroy(snowFlake,10f);
	}
}
