/*
 * Fires on a repeating timer: Start arms it, and each elapse spawns a projectile at the spawn
 * point, plays a muzzle particle and sound, launches the shot along the facing direction and
 * rearms the timer. While the wielder is defeated the elapse returns early without rearming, so
 * firing stops.
 */
using UnityEngine;

public class BaseRangedWeapon : BaseWeaponControl {
	
	public GameObject ProjectilePrefab;

		public Transform ProjectileSpawnPosition;
		public float ShootingInterval = 1.0f;
		public float ProjectileVelocity = 10;
		
		protected ScalableTimer _shootTimer = new ScalableTimer();

		protected override void Start()
		{
				base.Start();

				_shootTimer.OnScalableTimeElapsed += OnShootTimeElapsed;
				_shootTimer.Start(ShootingInterval);
		}

		protected override void OnDestroy()
		{
				// Unsubscribed before base teardown so the timer keeps no handler pointing at this
				// weapon.
				_shootTimer.OnScalableTimeElapsed -= OnShootTimeElapsed;
				base.OnDestroy();
		}

		protected virtual void OnShootTimeElapsed()
		{
			if(ParentTransform.GetComponentInParent<Character>().IsPlayerDefeated())
				return;
				GameObject obj = GameObject.Instantiate(ProjectilePrefab);
	
				obj.transform.position = ProjectileSpawnPosition.position;
				obj.GetComponent<BaseProjectileControl>().Shooter = GetPlayer();
				// The projectile takes the weapon's layer, so the layer collision rules for the
				// weapon also apply to its shots.
				obj.layer = this.gameObject.layer;

				ParticleControl _pc = Singleton.ParticleManager.SpawnAndAttachParticleControl(ParticleManager.ParticleType.GUN_SHOT, ProjectileSpawnPosition.gameObject);
				_pc.Play(1.0f, true);
				
				if (this.weaponOrientation == Character.PlayerOrientation.LEFT)
				{
						//Flip the projectile sprite so the projectile isn't fliped
						Vector3 newScale = obj.GetComponent<BaseProjectileControl>().ProjectileSprite.transform.localScale;
						newScale.x *= -1;
						obj.GetComponent<BaseProjectileControl>().ProjectileSprite.transform.localScale = newScale;
				}
				

				
				Rigidbody2D rigidBody = obj.GetComponent<Rigidbody2D>();

				if (rigidBody != null)
				{
                    Singleton.SoundManagerValvatix.PlaySFX(SoundManagerValvatix.TypeOfSFX.BASIC_SHOOT, float.MaxValue);
					// Velocity is direction times speed, e.g. facing left with the default 10
					// gives -transform.right * 10; rotation copies the weapon's z angle in
					// degrees.
					rigidBody.velocity = GetShootDirection() * ProjectileVelocity;
					rigidBody.rotation = this.transform.rotation.eulerAngles.z;
				}
				else
				{
						DebugUtils.LogError("Projectile: " + ProjectilePrefab.name + " doesn't have a rigidbody component!");
				}

				// Rearmed only after a full shot, so shots come ShootingInterval apart, 1 second
				// by default.
				_shootTimer.Start(ShootingInterval);
		}

		public void OnDrawGizmos() {
			Gizmos.color = Color.red;
			Gizmos.DrawLine(ProjectileSpawnPosition.position, ProjectileSpawnPosition.position + this.transform.right * 5);
		}

		public virtual Vector3 GetShootDirection()
		{
			// Only LEFT reverses the direction; RIGHT and every other orientation fire along
			// transform.right.
			if (this.weaponOrientation == Character.PlayerOrientation.LEFT)
			{
					return -this.transform.right;
			} 
			else if (this.weaponOrientation == Character.PlayerOrientation.RIGHT) 
			{
					return this.transform.right;
			}
			else
			{
					return this.transform.right;
			}
		}
		
		public void SpawnMuzzleFlash()
		{
				ParticleControl _pc = Singleton.ParticleManager.SpawnAndAttachParticleControl(ParticleManager.ParticleType.GUN_SHOT, ProjectileSpawnPosition.gameObject);
				_pc.Play(1.0f, true);
		}
}
