/*
 * Plays sound effects for a character one at a time: each parameterless method stops the source
 * started by the previous call, then asks the sound manager for a new effect of one fixed type and
 * keeps the returned AudioSource for the next stop. Nothing in this class calls these methods;
 * Unity can reach a MonoBehaviour's private methods by name, as animation events and SendMessage
 * do, so renaming one can silently break such a caller.
 */
using UnityEngine;

public class AnimationSounds : MonoBehaviour {

	/// <summary>
	/// Null until the first effect is played; it is only replaced, never cleared.
	/// </summary>
	AudioSource currentSFX;
	
	void Mute()
	{
		// The null check covers calls made before any effect was started.
		if (currentSFX!=null) {
						currentSFX.Stop ();
				}
	}
	
	void LightSaberLightMove()
	{
		Mute ();
	 	// Every method follows this stop-then-play order, so a new effect cuts off the one this
	 	// component started before it.
	 	currentSFX = Singleton.SoundManagerValvatix.PlaySFX (SoundManagerValvatix.TypeOfSFX.LIGHTSABER_LIGHTMOVE, float.MaxValue);
	}

	void LightSaberQuickMove()
	{
		Mute ();
		currentSFX = Singleton.SoundManagerValvatix.PlaySFX (SoundManagerValvatix.TypeOfSFX.LIGHTSABER_QUICKMOVE, float.MaxValue);
	}
	void LightSaberStedy()
	{
		Mute ();
		currentSFX = Singleton.SoundManagerValvatix.PlaySFX (SoundManagerValvatix.TypeOfSFX.LIGHTSABER_STEDY, float.MaxValue);
	}

	void SwordMove()
	{
		Mute ();
		// Plays the same SWING type as Swing.
		currentSFX = Singleton.SoundManagerValvatix.PlaySFX (SoundManagerValvatix.TypeOfSFX.SWING, float.MaxValue);
	}

	void Swing()
	{
		Mute ();
		currentSFX = Singleton.SoundManagerValvatix.PlaySFX (SoundManagerValvatix.TypeOfSFX.SWING, float.MaxValue);
	}

	void PickaxeIn()
	{
		Mute ();
		currentSFX = Singleton.SoundManagerValvatix.PlaySFX (SoundManagerValvatix.TypeOfSFX.PICKAXE_IN, float.MaxValue);
	}
	void PickaxeOut()
	{
		Mute ();
		currentSFX = Singleton.SoundManagerValvatix.PlaySFX (SoundManagerValvatix.TypeOfSFX.PICKAXE_OUT, float.MaxValue);
	}
	void DroppingThings()
	{
		Mute ();
		currentSFX = Singleton.SoundManagerValvatix.PlaySFX (SoundManagerValvatix.TypeOfSFX.DROPPING_THINGS, float.MaxValue);
	}
	void BowShot()
	{
		Mute ();
		currentSFX = Singleton.SoundManagerValvatix.PlaySFX (SoundManagerValvatix.TypeOfSFX.BOW_SHOT, float.MaxValue);
	}
	void Catch()
	{
		Mute ();
		currentSFX = Singleton.SoundManagerValvatix.PlaySFX (SoundManagerValvatix.TypeOfSFX.CATCH, float.MaxValue);
	}
	void Revolver()
	{
		Mute ();
		currentSFX = Singleton.SoundManagerValvatix.PlaySFX (SoundManagerValvatix.TypeOfSFX.REVOLVER, float.MaxValue);
	}
	void ReloadQuick()
	{
		Mute ();
		currentSFX = Singleton.SoundManagerValvatix.PlaySFX (SoundManagerValvatix.TypeOfSFX.RELOAD_QUICK, float.MaxValue);
	}
	void ReloadSlow()
	{
		Mute ();
		currentSFX = Singleton.SoundManagerValvatix.PlaySFX (SoundManagerValvatix.TypeOfSFX.RELOAD_SLOW, float.MaxValue);
	}
	void HeavyThrow()
	{
		Mute ();
		currentSFX = Singleton.SoundManagerValvatix.PlaySFX (SoundManagerValvatix.TypeOfSFX.HEAVY_THROW, float.MaxValue);
	}
	void HeavyCatch()
	{
		Mute ();
		currentSFX = Singleton.SoundManagerValvatix.PlaySFX (SoundManagerValvatix.TypeOfSFX.HEAVY_CATCH, float.MaxValue);
	}
	void SwordIn()
	{
		Mute ();
		currentSFX = Singleton.SoundManagerValvatix.PlaySFX (SoundManagerValvatix.TypeOfSFX.SWORD_IN, float.MaxValue);
	}
	void SwordOut()
	{
		Mute ();
		currentSFX = Singleton.SoundManagerValvatix.PlaySFX (SoundManagerValvatix.TypeOfSFX.SWORD_OUT, float.MaxValue);
	}
	void Igni()
	{
		Mute ();
		currentSFX = Singleton.SoundManagerValvatix.PlaySFX (SoundManagerValvatix.TypeOfSFX.IGNI, float.MaxValue);
	}
	void FlippingPizzaIn()
	{
		Mute ();
		currentSFX = Singleton.SoundManagerValvatix.PlaySFX (SoundManagerValvatix.TypeOfSFX.FLIPPING_PIZZA_IN, float.MaxValue);
	}
	
	void FlippingPizzaOut()
	{
		Mute ();
		currentSFX = Singleton.SoundManagerValvatix.PlaySFX (SoundManagerValvatix.TypeOfSFX.FLIPPING_PIZZA_OUT, float.MaxValue);
	}
}
