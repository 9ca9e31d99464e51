/*
 * Five seconds after start, spawns each cube resource listed in CubeSpec.table in turn. Each cube
 * rolls with TestRoll in place of its Cube component for five seconds and is then destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine; 

public class PlayAllCubeMovements : MonoBehaviour
{
	void Start ()
	{
		Invoke ("DelayStart", 5);
	}

	private void DelayStart() 
	{
		StartCoroutine (MakeSeq());
	}

	private IEnumerator MakeSeq()
	{
		foreach (var x in CubeSpec.table)
		{
			var lastCube = MakeCubeMove ( x.Value.resId );
			yield return new WaitForSeconds (5);
			Destroy (lastCube);
		}

		yield return null;
	}

	private GameObject MakeCubeMove(string resId)
	{
		var cubeObj = Utils.MakeResObj<GameObject> ( "Cubes/" + resId );
		cubeObj.transform.position = Vector3.zero;
		cubeObj.transform.forward = Vector3.back;
		// DestroyImmediate removes the Cube component at once, rather than at the end of the
		// frame, before TestRoll is added.
		DestroyImmediate (cubeObj.GetComponent<Cube>());
		cubeObj.AddComponent<TestRoll> ();
		return cubeObj;
	}
}
