/*
 * Spawns pooled particle effects by type, either at a world position or attached to a GameObject.
 * On BEGIN of any loaded scene it looks up the scene's object named particleContainer and keeps
 * its ParticleContainer. On END of a scene close it drops the reference. While no container is
 * held, both spawn methods return null.
 */
using UnityEngine;

public class ParticleManager : BaseSingletonObject
{
	/// <summary>
	/// Stays null between scene END and the next BEGIN, or when a scene has no particleContainer
	/// object.
	/// </summary>
	private ParticleContainer particleContainer = null;

	public enum ParticleType
	{
		UNDEFINED,
		FLAME_THROWER_SMALL,
		FLAME_THROWER_FULL,
		FLAME_THROWER_BURST,
		PLAYER_BURNED,
		PISTOL_BULLET_HIT,
		PLAYER_BLOOD,
		WEAPON_DESTROYED,
		STUN_MACE_GLOW,
		STAR_BOOM_TRAIL,
		STAR_BOOM,
		PLAYER_STUN,
		TRAIL_RED,
		TRAIL_BLUE,
		SAW_SPARKS,
		WIND,
		GUN_SHOT,
		FINAL_BOOM,
		PLAYERHIT_OBSTACLE,
		PLAYERHIT_PLAYER,
		SHIELD,
		TRAIL_BLUE_FAST,
		TRAIL_BLUE_SLOW,
		TRAIL_RED_FAST,
		TRAIL_RED_SLOW,
		DEADLYTOUCH,
		PLAYERSLOWDOWN,
		PLAYERSPEEDUP,
		IGNI_FIRE,
		ARROW_EXPLOSION,
		TRAIL_BATARANG_BLUE,
		TRAIL_BATARANG_RED,
		TRAIL_NEGATIVE_BOOSTER
	}

	public ParticleManager()
	{

	}

	~ParticleManager()
	{

	}

	// override base method
	protected override void InitInternal()
	{
		base.InitInternal();

		Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;
	}

	// override base method
	protected override void DeinitInternal()
	{
		if (Singleton.IsValid)
		{
			Singleton.ScenesManager.OnSceneLoad -= OnSceneLoad;
			Singleton.ScenesManager.OnSceneClose -= OnSceneClose;
		}

		particleContainer = null;

		base.DeinitInternal();
	}

	private void OnSceneLoad(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
	{
		switch (phase)
		{
			case ScenesManager.LevelStatePhase.BEGIN:
				// Runs for every scene type; if the object is missing, the reference from an
				// earlier scene is left as it was.
				if (GameObject.Find("particleContainer") != null)
				{
					particleContainer = GameObject.Find("particleContainer").GetComponent<ParticleContainer>();
				}
				else
				{
					Debug.LogWarning("particleContainer not found");
				}
				break;
		}
	}

	private void OnSceneClose(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
	{
		switch (phase)
		{
			case ScenesManager.LevelStatePhase.END:
				particleContainer = null;
				break;
		}
	}

	public void Update()
	{
	}

	//returns ParticleControl Instance
	public ParticleControl SpawnParticleControl(ParticleType particleType, Vector3 worldPos, float playbackSpeed = 1.0f, bool destroyAfterPlaying = false)
	{
		// With no loaded container, or an unknown type, nothing is spawned: the error is logged and
		// null returned.
		ParticleControl pControl = particleContainer != null ? particleContainer.GetParticleInstance(particleType) : null;
		if(pControl == null)
		{
			DebugUtils.LogError("There is no such particle");
			return null;
		}
		// The position is set before Play so the effect starts where it was asked for.
		pControl.gameObject.transform.position = worldPos;
		pControl.Play(playbackSpeed, destroyAfterPlaying);
		return pControl;
	}

	//returns ParticleControl Instance
	public ParticleControl SpawnAndAttachParticleControl(ParticleType particleType, GameObject goToAttach)
	{
		// Unlike SpawnParticleControl, a failed lookup here returns null without logging.
		ParticleControl pControl = particleContainer != null ? particleContainer.GetParticleInstance(particleType) : null;
		if(pControl == null)
		{
			return null;
		}
		// Parenting first and then zeroing the local position puts the effect at the target's
		// origin, and it follows the target as it moves.
		pControl.gameObject.transform.parent = goToAttach.transform;
		pControl.gameObject.transform.localPosition = Vector3.zero;
		// Plays at normal speed and is not destroyed after playing, so the caller owns its
		// lifetime.
		pControl.Play(1.0f, false);
		return pControl;
	}
}
