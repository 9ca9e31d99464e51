/*
 * A pickup that spins about the vertical axis until FollowLeaderAsStatus switches it to status
 * mode and disables its collider. After that it moves 70 percent of the way to the leader cube
 * each frame and counts time toward its duration. Past two thirds of that duration it starts
 * blinking. When the duration ends, or as soon as no leader cube exists, ForceExpire stops the
 * blinking, raises OnBoosterExpired and destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using MovementEffects;
using DG.Tweening;

public class Booster : MonoBehaviour
{
	public BoosterType boosterType;
	public CubeSkill boosterSkill { get; set; }
	public float duration { get; set; }

	public event Action OnBoosterExpired = () => { };

	private bool statusMode;
	private float timer;

	/// <summary>
	/// With the 7-second duration set by Init, blinking begins once the timer passes about 4.69
	/// seconds.
	/// </summary>
	private readonly float critRatio = 0.67f;
	private IEnumerator<float> blinkingCoro;

	public void Init ()
	{
		if (boosterType == BoosterType.Axe)
			boosterSkill = CubeSkill.TreeStomper;
		else if (boosterType == BoosterType.Bridge)
			boosterSkill = CubeSkill.BridgeBuilder;

		duration = 7f;
		timer = 0f;
	}

	public void AnimateBlinkFade ()
	{
		// LateUpdate calls this every frame once the threshold is passed, so this guard keeps a
		// second blink coroutine from starting.
		if (blinkingCoro != null)
			return;

		blinkingCoro = Timing.RunCoroutine (BlinkFade ());
	}

	IEnumerator<float> BlinkFade ()
	{
		var mr = GetComponentInChildren<MeshRenderer> (true);
		while (true) {
			mr.enabled = !mr.enabled;
			yield return Timing.WaitForSeconds (0.1f);
		}
	}

	public void ForceExpire ()
	{
		Timing.KillCoroutines (blinkingCoro);
		OnBoosterExpired ();
		Destroy (gameObject);
	}

	public void FollowLeaderAsStatus (Cube self)
	{
		statusMode = true;
		GetComponent<Collider> ().enabled = false;
	}

	void LateUpdate ()
	{
		var leaderCube = Singleton<CubeController>.Inst.leaderCube;

		if (!leaderCube) {
			if (statusMode) {
				ForceExpire ();
			}
			return;
		}

		if (statusMode) {
			timer += Time.deltaTime;
			if (timer >= duration) {
				ForceExpire ();
				return;
			} else if (timer > duration * critRatio)
				AnimateBlinkFade ();

			transform.position = Vector3.Lerp (transform.position, leaderCube.transform.position, 0.7f).withY (1.8f);

			transform.Rotate (Vector3.up, Time.deltaTime * 160f);

		} else {
			transform.Rotate (Vector3.up, Time.deltaTime * 160f);
		}
	}
}
