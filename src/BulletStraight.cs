/*
 * A projectile that moves in a straight line at constant speed on a linear tween and spins about
 * its own forward axis. When the tween completes, it shrinks and destroys itself. Init sets its
 * layer, which decides which colliders destroy it in OnTriggerEnter. MoveInDir can be called again
 * to redirect it for only the time that remains.
 */
using UnityEngine;
using DG.Tweening;

public class BulletStraight : MonoBehaviour
{
	private float speed;
	private Tween moveTween;
	private float duration = 5f;

	public void Init (Vector3 position, Vector3 direction, float speed, int duration, string layerName)
	{
		gameObject.layer = LayerMask.NameToLayer (layerName);
		transform.position = position;

		this.duration = duration;
		this.speed = speed;
		MoveInDir (direction);
	}

	public void MoveInDir (Vector3 direction)
	{
		float remainingDuration = duration;
		if (moveTween != null) {
			// Redirecting keeps the total lifetime: with duration 5 and 2 seconds elapsed, the new
			// tween runs 3 seconds and covers speed times 3 units.
			remainingDuration = duration - moveTween.Elapsed (true);
			duration = remainingDuration;
			moveTween.Kill ();
			moveTween = null;
		}

		transform.forward = direction;

		moveTween = transform.DOMove (transform.position + direction * speed * remainingDuration, remainingDuration).SetEase (Ease.Linear);
		// Auto-kill is off so the finished tween stays alive long enough for Update to see
		// IsComplete.
		moveTween.SetAutoKill (false);
	}

	void Update ()
	{
		transform.Rotate (Vector3.forward, 360f * Time.deltaTime, Space.Self);

		if (moveTween != null && moveTween.IsComplete ()) {
			moveTween.Kill ();
			// Clearing the tween first makes the shrink-and-destroy start only once.
			moveTween = null;
			transform.DOScale (Vector3.zero, 0.5f).OnComplete (() => {
				Destroy (gameObject);
			});
		}
	}

	/// <summary>
	/// A bullet on the PlayerBullet layer: the enemies it enters die.
	/// </summary>
	public static bool IsPlayerBullet (Collider col)
	{
		return col.GetComponent<BulletStraight> () != null && col.gameObject.layer == LayerMask.NameToLayer ("PlayerBullet");
	}

	void OnTriggerEnter (Collider col)
	{
		if (gameObject.layer == LayerMask.NameToLayer ("EnemyBullet")) {
			if (col.GetComponent<Cube> () != null ||
			    col.GetComponent<Tree> () != null ||
			    col.GetComponent<Trunk> () != null ||
			    col.GetComponent<BunnyKing>() != null) {
				Destroy (gameObject);
			}
		} else if (gameObject.layer == LayerMask.NameToLayer ("PlayerBullet")) {
			if (col.GetComponent<Tree> () != null ||
			    col.GetComponent<Bee> () != null ||
			    col.GetComponent<Frog> () != null ||
			    col.GetComponent<Scorpion>() != null ||
			    col.GetComponent<Snake>() != null ||
			    col.GetComponent<Trunk> () != null ||
			    col.GetComponent<BunnyKing>() != null ||
			    col.GetComponent<ShooterFlower>() != null) {
				Destroy (gameObject);
			}
		}
	}
}
