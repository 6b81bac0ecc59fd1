/*
 * Each time the object is enabled, sets its world yaw to a random angle between minRotation and
 * maxRotation and keeps its pitch and roll.
 */
using UnityEngine;

public class PropRangedRandomRotationY : MonoBehaviour
{
	[SerializeField]
	private float maxRotation = 0;
	[SerializeField]
	private float minRotation = 0;

	void OnEnable()
	{
		Vector3 euler = transform.rotation.eulerAngles;
		euler.y = Random.Range( minRotation, maxRotation );
		transform.rotation = Quaternion.Euler( euler );
	}
}
