/*
 * Turns this object about world y at 2 degrees per second.
 */
using UnityEngine;

public class earth_cloud : MonoBehaviour
{
	public void Start ()
	{
	}
	
	public void Update ()
	{      // 云的旋转
		Vector3 angles = transform.eulerAngles;
		angles.y += Time.deltaTime*2;
		transform.eulerAngles = angles;
		
	}
}
