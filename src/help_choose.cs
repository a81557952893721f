/*
 * Handles the screen that asks whether to view the help. A left-click press that hits a collider
 * plays a click, and shrinks the button from scale 10 to 9 if that collider is one of the two
 * buttons. The release decides: confirm opens the help scene through "loading", and cancel stores
 * "help" as 1 so check_version skips this screen next time, then goes to login. Every release
 * restores both buttons to scale 10.
 */
using UnityEngine;

[System.Serializable]
public class help_choose : MonoBehaviour {
		public GameObject confirm_button;

		public GameObject cancel_button;

		public AudioClip button_sound;

		public void Start ()
	 {
	}



		public void Update ()
	 {
			Ray ray = this.camera.ScreenPointToRay(Input.mousePosition);  
			RaycastHit hit = new RaycastHit();  
			
			//判断鼠标左键是否点击图片  
			if(Input.GetMouseButtonDown(0)&&Physics.Raycast(ray,out hit,100)){  
					if(hit.collider == confirm_button.collider) 
							hit.transform.localScale = new Vector3(9,9,9);
					else if(hit.collider == cancel_button.collider) 
							hit.transform.localScale = new Vector3(9,9,9);
					AudioSource.PlayClipAtPoint (button_sound, this.transform.position);  
			}  
			
			//判断鼠标左键是否放开  
			if(Input.GetMouseButtonUp(0)){  
					if(Physics.Raycast(ray,out hit,100))
							if(hit.collider == confirm_button.collider) {
									loading.levelname = "help";
									Application.LoadLevel ("loading");
							}else if(hit.collider == cancel_button.collider) {
									PlayerPrefs.SetInt("help", 1);
									loading.levelname = "login";  
									Application.LoadLevel ("loading");  
							}
					confirm_button.transform.localScale = new Vector3(10,10,10);
					cancel_button.transform.localScale = new Vector3(10,10,10);
			}
	}



		public void Main ()
	 {
	}
}
