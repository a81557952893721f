/*
 * Fades this renderer's material alpha toward a target: dark sets opaque, bright transparent.
 * Update moves alpha 1.5 per second, so a full fade takes about two thirds of a second. Start
 * begins opaque.
 */
using UnityEngine;

[System.Serializable]
public class mask_effect : MonoBehaviour {
		public float mask_alpha;

		public void Start ()
	 {
			this.renderer.enabled = true;
			mask_alpha = 1;
			Color temp = this.renderer.material.color;  
			temp.a = mask_alpha;  
			this.renderer.material.color = temp;
	}



		public void Update ()
	 {
			if(this.renderer.material.color.a!=mask_alpha){
				float alpha = Mathf.MoveTowards(this.renderer.material.color.a, mask_alpha, Time.deltaTime*1.5f);

				Color temp = this.renderer.material.color;
				temp.a = alpha;  
				this.renderer.material.color = temp;
			}
	}



		public void dark ()
	 {
			mask_alpha = 1;
	}



		public void bright ()
	 {
			mask_alpha = 0;
	}



		public void Main ()
	 {
	}
}
