/*
 * Static helpers for short visual effects and UI tweens. CreateCoin launches a coin with random
 * upward speed, sideways drift and spin, then bursts it into particles and destroys it.
 * CreateStartArrow pulses an arrow and destroys it. CreateCubicWave instantiates and starts a wave
 * prefab. FlyIn and ScaleIn start a RectTransform or Transform from an offset position or zero
 * scale and tween it back to its value at call time. FlyOut moves an element away by a delta.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class AnimLib
{
	/* position: 코인 생성 위치
	 * angleRange: 각도 범위 (휴대폰화면 보고 수평 상태에서 어느 원 위치로 튀어오를지 각도)
	 * distRange: 각도에 따라서 x, z축 얼마나 걸어갈것인가.
	 */
	static public GameObject CreateCoin( Vector3 position, Vector2 angleRange, Vector2 distRange )
	{
		var coinObj = Utils.MakeResObj<GameObject> ( "Floors/gold_coin" );
		coinObj.transform.position = position;
		var rigidbody = coinObj.GetComponent<Rigidbody>();
		// Collisions are turned off, so the coin flies through everything while it is airborne.
		rigidbody.detectCollisions = false;
		rigidbody.position = position;

		{
			rigidbody.rotation = Quaternion.Euler( 0, UnityEngine.Random.value * 360, 0 );
			// The horizontal push is a random planar direction within angleRange, scaled by a
			// random distance from distRange.
			var randomDir = Utils.RandomPlanarDir ( angleRange.x, angleRange.y ) * UnityEngine.Random.Range (distRange.x, distRange.y);
			rigidbody.velocity = new Vector3( randomDir.x, UnityEngine.Random.Range (6.0f, 8.0f), randomDir.z );
			rigidbody.angularVelocity = new Vector3(
				UnityEngine.Random.Range (10.0f, 14.0f) * Utils.RandomSign(),
				UnityEngine.Random.Range (10.0f, 14.0f) * Utils.RandomSign(),
				UnityEngine.Random.Range (10.0f, 14.0f) * Utils.RandomSign() );
		}

		// After 0.6 seconds the mesh is hidden and the particles play. The null check skips this
		// step if the coin was already destroyed elsewhere.
		Singleton<FuncRunner>.Inst.Run( 0.6f, delegate() {
			if ( coinObj == null ) return;
			coinObj.GetComponentInChildren<MeshRenderer>().enabled = false;
			coinObj.GetComponent<ParticleSystem>().Play();
			// The delay of startLifetime plus duration lets the last emitted particles finish
			// before the object is removed.
			GameObject.Destroy( coinObj, coinObj.GetComponent<ParticleSystem>().startLifetime + coinObj.GetComponent<ParticleSystem>().duration ); 
		});

		return coinObj;
	}

	static public GameObject CreateStartArrow(Transform parent, Vector3 position)
	{
		var arrow = Utils.MakeResObj<GameObject> ("Floors/arrow");
		arrow.transform.SetParent (parent);
		arrow.transform.position = position;
		// The doubled scale is the starting size. DOScale(float) sets all three axes, so the steps
		// below make the scale uniform even if the prefab's was not.
		arrow.transform.localScale *= 2.0f;
		// The sequence has five 0.5 s steps, 2.5 s in all, and ends at scale zero before the
		// destroy.
		Utils.Make( DOTween.Sequence() , arrow.transform.DOScale (1.6f, 0.5f), arrow.transform.DOScale (2.0f, 0.5f), arrow.transform.DOScale (1.6f, 0.5f), arrow.transform.DOScale (2.2f, 0.5f), arrow.transform.DOScale (0.0f, 0.5f) ).OnComplete (delegate ()
		{
			GameObject.Destroy (arrow);
		});
		return arrow;
	}

	static public GameObject CreateCubicWave(Transform parent, Vector3 position)
	{
		var go = GameObject.Instantiate ( Singleton<ResKeeper>.Inst.BarWave );
		go.transform.SetParent (parent);
		go.transform.position = position;
		go.GetComponent<BarWave>().Animate ();
		return go;
	}

	static public void FlyIn( GameObject o, float duration, Vector2 deltaVec, Action done = null, Ease ease = Ease.Linear )
	{
		var t = o.GetComponent<RectTransform> ();
		// The resting position is captured before the offset is applied. For example, a resting
		// position of (0,0) with a delta of (0,-200) starts the element at (0,-200) and slides it
		// back to (0,0).
		var finalPos = t.anchoredPosition;
		t.anchoredPosition = finalPos + deltaVec;
		t.DOAnchorPos (finalPos, duration).SetEase (ease).OnComplete (delegate() {
			if ( done != null ) done();
		});
	}

	static public void FlyOut( GameObject o, float duration, Vector2 deltaVec, Action done = null, Ease ease = Ease.Linear )
	{
		var t = o.GetComponent<RectTransform> ();
		// The element moves by deltaVec from wherever it is now, and its original position is not
		// restored afterwards.
		t.DOAnchorPos (t.anchoredPosition + deltaVec, duration).SetEase (ease).OnComplete (delegate ()
		{
			if (done != null) done ();
		});
	}

	static public void ScaleIn( Transform t, float duration, Ease ease = Ease.Linear )
	{
		var finalScale = t.localScale;
		t.localScale = Vector3.zero;
		t.DOScale (finalScale, duration).SetEase (ease);
	}
}
