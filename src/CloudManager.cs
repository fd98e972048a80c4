/*
 * Keeps a pool of cloud objects under this object and gives each one random settings for a move
 * toward the end helper. Start subscribes to the scene manager's load event, and OnDestroy
 * unsubscribes. On the END phase the pool is topped up to cloudCount and StartClouds scatters the
 * clouds between the helpers. RestartCloud re-rolls a single cloud from the start helper's x.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CloudManager : MonoBehaviour
{
	public GameObject cloudPrefab;
	public GameObject startPositionHelper;
	public GameObject endPositionHelper;
	public int cloudCount = 10;
	public List<Sprite> spritesList = new List<Sprite>();
	public List<Color> colorsList = new List<Color>();
	public Vector2 waitTime;
	public Vector2 speed;

	/// <summary>
	/// Clouds persist across scene loads; StartClouds indexes this list directly, so it must hold
	/// at least cloudCount entries.
	/// </summary>
	private List<GameObject> clouds = new List<GameObject>();

	void Start()
	{
		Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;
	}


	void OnSceneLoad(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
	{
		// Clouds are created only in the END phase of a scene load, up to cloudCount; a later load
		// makes no more and StartClouds initialises them all again.
		if (phase == ScenesManager.LevelStatePhase.END)
		{
			for (int i = clouds.Count; i < cloudCount; i++)
			{
				GameObject cloud = Instantiate(cloudPrefab, this.gameObject.transform);
				clouds.Add(cloud);
			}
			StartClouds();
		}
	}

	void OnDestroy()
	{
		if (Singleton.IsValid)
		{
			Singleton.ScenesManager.OnSceneLoad -= OnSceneLoad;
		}
	}

	/// <summary>
	/// Integer Random.Range excludes its upper bound, so sprite and colour indices stay in range,
	/// but both lists must be non-empty.
	/// </summary>
	void StartClouds()
	{
		for (int i = 0; i < cloudCount; i++)
		{
			Sprite sprite = spritesList[UnityEngine.Random.Range(0, spritesList.Count)];
			float yPos = UnityEngine.Random.Range(endPositionHelper.transform.position.y, startPositionHelper.transform.position.y);
			// x spans the whole area so the first clouds start spread out; endPos keeps the rolled
			// y, so each cloud travels horizontally.
			float xPos = UnityEngine.Random.Range(endPositionHelper.transform.position.x, startPositionHelper.transform.position.x);
			float wait = UnityEngine.Random.Range(waitTime.x, waitTime.y);
			float speed = UnityEngine.Random.Range(this.speed.x, this.speed.y);
			Color color = colorsList[UnityEngine.Random.Range(0, colorsList.Count)];

			Vector3 endPos = new Vector3(endPositionHelper.transform.position.x, yPos , 0);
			clouds[i].GetComponent<MoveingCloud>().Init(sprite, color, xPos, yPos, wait, speed, endPos);
		}
	}

	public void RestartCloud(GameObject cloud)
	{
		Sprite sprite = spritesList[UnityEngine.Random.Range(0, spritesList.Count)];
		float yPos = UnityEngine.Random.Range(endPositionHelper.transform.position.y, startPositionHelper.transform.position.y);
		// A restarted cloud always starts at the start helper's x, and ReInit is called instead of
		// Init.
		float xPos = startPositionHelper.transform.position.x;
		float wait = UnityEngine.Random.Range(waitTime.x, waitTime.y);
		float speed = UnityEngine.Random.Range(this.speed.x, this.speed.y);
		Color color = colorsList[UnityEngine.Random.Range(0, colorsList.Count)];

		Vector3 endPos = new Vector3(endPositionHelper.transform.position.x, yPos, 0);
		cloud.GetComponent<MoveingCloud>().ReInit(sprite, color, xPos, yPos, wait, speed, endPos);
	}
}
