/*
 * Fades this object's material alpha toward 1 while player is outside x and z of ±400 or y of -20
 * to 400, and toward 0 inside.
 */
using UnityEngine;

public class bianjie : MonoBehaviour
{
	public GameObject player;
	public bool warning;
	public void Start ()
	{
		Color color = renderer.material.color;
		color.a = 0;
		renderer.material.color = color;
		warning = false;
	}
	
	public void Update ()
	{
		Color color = renderer.material.color;
		// Lerp by deltaTime gives a gradual fade of a few seconds rather than a jump.
		color.a = Mathf.Lerp(color.a,warning?1:0,Time.deltaTime);
		renderer.material.color = color;
		if(player)
		{
			if(player.transform.position.y < -20 || player.transform.position.y > 400
				||   player.transform.position.x >400 ||player.transform.position.x <-400
				||   player.transform.position.z >400 ||player.transform.position.z <-400)
			{
				if(!warning)
					warning = true;
			}
			else if(warning) warning =false;
		}
		
	}
}
