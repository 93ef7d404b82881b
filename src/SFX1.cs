/*
 * Plays Effekseer effects at board positions and shakes the camera. Each Types value is an index
 * into effects, so names sharing a number play the same asset. Play scales most effects to 0.1 and
 * two battle types to 0.5.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class SFX1 : MonoBehaviour {
	public enum Types {
		CRATE = 33, FIRE_1 = 33, BIG_EXPLOSION_1 = 15, BIG_EXPLOSION_2 = 16, GOAL_TRAIL_END = 13, POWER_UP_APPEARED = 31, SINGLE_HIT = 36, SWAPPER_ACTIVATED = 37, GOT_SOMETHING = 38, TELEPORT_IN = 40, BUTTON_PUSH = 0, REVEAL_CELL = 39,
		HIT_FISH = 41, BATTLE_HIT_BOSS = 42, BATTLE_HIT_PLAYER = 49,
		BATTLE_CHAIN_HIT = 43, BATTLE_CHAIN_DESTROYED = 44, BATTLE_BULLET_HIT_BUT_NO_CHAIN = 45, BULLET_FIRED = 46,
		BATTLE_SHOOTER_HEAL = 47, BATTLE_SHOOTER_RESURRECT = 48, BATTLE_SHOOTER_CHARGE = 3,
		BATTLE_PLAYER_HEALING = 50, BATTLE_PLAYER_ATTACK_BOOST = 51, BATTLE_PLAYER_ART_BUTTON_REVEALED = 0
	}

	public Camera shakeCamera;
	public Effekseer.EffekseerEffectAsset[] effects;
	/// <summary>
	/// Static buffers shared by all instances and overwritten on every Play call.
	/// </summary>
	static Vector2 tmp;
	static Vector2 tmpscale;

	public void BuildLayout()
	{
	}

	DG.Tweening.Sequence seqShake;

	public void ShakeScreen()
	{
		// A new shake starts only when none is running; OnKill clears the field and puts the
		// camera back at (0, 0, -10) whenever the sequence is killed, for instance by
		// DOTween.KillAll.
		if (seqShake == null)
		{
			seqShake = DG.Tweening.DOTween.Sequence();
			seqShake.Append(
				shakeCamera.transform.DOShakePosition(0.5f, 0.7f, 20, 90f, false, true)
			);
			seqShake.OnKill(() =>
			{
				seqShake = null;
				shakeCamera.transform.position = new Vector3(0f, 0f, -10f);
			});
			seqShake.Play();
		}
	}

	public void PlayRandomOffset(Types sfxType, GameObject positionObject, float offsetMargin)
	{
		// Each axis is moved by an independent random amount in [-offsetMargin, offsetMargin].
		Play(sfxType,
			positionObject.transform.position.x + UnityEngine.Random.Range(-offsetMargin, offsetMargin),
			positionObject.transform.position.y + UnityEngine.Random.Range(-offsetMargin, offsetMargin)
		);
	}

	public void Play(Types sfxType, GameObject positionObject) {
		Play(sfxType, positionObject.transform.position.x, positionObject.transform.position.y);
	}

	public void Play(Types sfxType, float x, float y)
	{
		int isfx = (int)sfxType;
		tmp.Set(x, y);

		switch (sfxType)
		{
			case Types.BATTLE_BULLET_HIT_BUT_NO_CHAIN:
				tmpscale.Set(0.5f, 0.5f);
				break;
			case Types.BATTLE_PLAYER_HEALING:
				tmpscale.Set(0.5f, 0.5f);
				break;
			default:
				tmpscale.Set(0.1f, 0.1f);
				break;
		}

		Effekseer.EffekseerSystem.PlayEffect(effects[isfx], tmp).SetScale(tmpscale);
	}
}
