/*
 * Positions the game camera at a fixed offset and angle from the leader cube and eases it toward a
 * target each physics step. The target follows one of four tracking styles. Shake moves the child
 * camera's local position, so it does not clash with the follow movement on this object.
 */
using UnityEngine;
using DG.Tweening;

public class GameCamera : Singleton<GameCamera>
{
    public new Camera camera;
    private Vector3 offset;
    /// <summary>
    /// Defaults to TrackMoveDirection, the enum's zero value.
    /// </summary>
    private CameraTrackingStyle trackingStyle;

    public void Init()
    {
        // Init must run before any focus or follow, since the offset starts at zero.
        offset = new Vector3(3.6f, 12f, -11.13f);
        transform.rotation = Quaternion.Euler(40f, 343f, 0);
    }

    public void FocusOnPlayer()
    {
        Vector3 pos = Singleton<CubeController>.Inst.leaderCube.transform.position.withY(0);
        this.FocusOnPosition(pos);
    }

    public void FocusOnPosition(Vector3 pos)
    {
        // Snaps at once with no easing, for example on level start.
        Vector3 destination = offset + pos;

        transform.position = destination;
    }

    private void FixedUpdate()
    {
        float deltaTime = Time.fixedDeltaTime;
        Cube leaderCube = Singleton<CubeController>.Inst.leaderCube;
        if (leaderCube != null)
        {
            if (trackingStyle == CameraTrackingStyle.TrackMoveDirection)
            {
                // track with move dir
                Vector3 moveDir = leaderCube.moveDir;

                // Each style keeps the base height at 0.5 instead of the cube's y, then adds a
                // lead along the move direction, the flattened camera up, or world forward.
                Vector3 cameraPos = offset + new Vector3(leaderCube.transform.position.x, 0.5f, leaderCube.transform.position.z) + moveDir*2f;

                // Moves a rate times delta-time share of the remaining gap: with a 0.02 fixed
                // step, 3 times 0.02 closes 6% per step.
                transform.position = Vector3.Lerp(transform.position, cameraPos, 3f*deltaTime);
            }
            else if (trackingStyle == CameraTrackingStyle.TrackCameraUp)
            {
                // track with camera up
                Vector3 cameraUp = new Vector3(transform.up.x, 0, transform.up.z);

                Vector3 cameraPos = offset + new Vector3(leaderCube.transform.position.x, 0.5f, leaderCube.transform.position.z) + cameraUp*5f;

                transform.position = Vector3.Lerp(transform.position, cameraPos, 6f*deltaTime);
            }
            else if (trackingStyle == CameraTrackingStyle.TrackZ)
            {
                // track Z tracking
                Vector3 trackDir = Vector3.forward;

                Vector3 cameraPos = offset + new Vector3(leaderCube.transform.position.x, 0.5f, leaderCube.transform.position.z) + trackDir * 2f;

                transform.position = Vector3.Lerp(transform.position, cameraPos, 6f * deltaTime);
            }
            else if (trackingStyle == CameraTrackingStyle.TrackPlayer)
            {
                Vector3 cameraPos = offset + new Vector3(leaderCube.transform.position.x, 0.5f, leaderCube.transform.position.z);

                transform.position = Vector3.Lerp(transform.position, cameraPos, 4f*deltaTime);

            }
        }
        
    }

    public void Shake()
    {
        // Shakes for 0.2s with a strength of 0.8.
        DOTween.Shake(
            () => camera.transform.localPosition,
            v => camera.transform.localPosition = v,
            0.2f, 0.8f);
    }

	private enum CameraTrackingStyle
	{ 
		TrackMoveDirection,
		TrackZ,
		TrackCameraUp,
		TrackPlayer
	}
}
