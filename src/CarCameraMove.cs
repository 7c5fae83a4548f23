/*
 * Copies the car's local pose onto a follower transform and keeps two cameras' field of view in
 * step.
 */
using UnityEngine;

public class CarCameraMove : MonoBehaviour {

	public static CarCameraMove instance;

	public Transform tf_moveByCar;

	public Camera mapCamera;
	public Camera carCamera;

	void Awake()
	{
		instance = this;
	}

	public void moveByCar (Vector3 localPos, Quaternion localRot)
	{
		tf_moveByCar.localPosition = localPos;
		tf_moveByCar.localRotation = localRot;
	}

	public void CameraZoomAdd (float zoomAddValue)
	{
		// Clamped to 30–90 degrees, so 85 + 10 gives 90; the car camera then copies the map
		// camera's value.
		mapCamera.fieldOfView = Mathf.Clamp (mapCamera.fieldOfView + zoomAddValue, 30, 90);
		carCamera.fieldOfView = mapCamera.fieldOfView;
	}
}
