/*
 * Launches a smoke piece with random drag, trail widths and trail time, pushes it with a random
 * force whose upward part is never negative, and destroys it after endWidth plus two seconds, e.g.
 * width 4 gives 6 seconds.
 */
using UnityEngine;

[System.Serializable]
public class smork_trail : MonoBehaviour {
		public float force;

		public TrailRenderer trailRenderer;

		public void Start ()
	 {
			rigidbody.drag = Random.Range (0f, 1f);
			trailRenderer.endWidth = 1 + Random.value * 6;
			trailRenderer.startWidth = .1f + Random.value * .5f;
			trailRenderer.time = .3f + Random.value * 4;
			
			rigidbody.useGravity = true;
			trailRenderer.enabled = true;
			
			
			rigidbody.AddForce (new Vector3 (Random.Range (-force, force), Random.Range (0, force), Random.Range (-force, force)) * (.5f + Random.value));
			Destroy (this.gameObject, trailRenderer.endWidth + 2);
	}



		public void Main ()
	 {
	}
}
