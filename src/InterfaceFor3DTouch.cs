/*
 * Force-touch hook that ignores registered callbacks and reports a capability of 0.
 */
using UnityEngine;
using System;
public class InterfaceFor3DTouch : MonoBehaviour
{
  static Action<float, float> touchEventCallback;
  delegate void touch_event_callback_delegate(float force, float maximumPossibleForce);

	public static void RegistTouchEventCallback(Action<float, float> func) {
	}
  public static int CheckForceTouchCapability() {
    return 0;
  }
}
