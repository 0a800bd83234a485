using UnityEngine;

/// <summary>
/// Turns the model with the phone: each frame applies the rotation that the gyroscope measured over it.
/// </summary>
public class GSensorContoller : MonoBehaviour
{
	private void OnEnable()
	{
		Input.gyro.enabled = true;
	}

	private void Update()
	{
		// The rate is in radians a second.
		transform.Rotate(Input.gyro.rotationRate*(Mathf.Rad2Deg*Time.deltaTime));
	}
}
