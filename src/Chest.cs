/*
 * Swings the child named top about its local x axis over half a second: -120 degrees to open, -150
 * to open big, back to identity to close. ResetTop snaps it shut instantly.
 */
using UnityEngine;
using DG.Tweening;

public class Chest : MonoBehaviour
{
	public void Open ()
	{
		transform.FindChild ("top").DOLocalRotate (Quaternion.AngleAxis (-120, Vector3.right).eulerAngles, 0.5f);
	}

	public void OpenBig ()
	{
		transform.FindChild ("top").DOLocalRotateQuaternion (Quaternion.AngleAxis (-150, Vector3.right), 0.5f);
	}

	public void Close ()
	{
		transform.FindChild ("top").DOLocalRotateQuaternion (Quaternion.identity, 0.5f);
	}

	public void ResetTop ()
	{
		transform.FindChild ("top").localRotation = Quaternion.identity;
	}
}
