/*
 * Changes the camera_top_sys phase on the "ui" object; Start must find that component before
 * findplayer runs, and findplayer sets phase 4, then phase 1 two seconds later.
 */
using UnityEngine;
using System.Collections;

public class camera : MonoBehaviour {
	
	public plane_info player_info;
	
	public plane_sys player_sys;
	
	public GameObject player_plane;
	
	public string playername;
	
	public GameObject ui_master;
	
	public camera_top_sys camera_top_sys;
	
	void Start () {
		
		ui_master=GameObject.Find("ui");
		
		camera_top_sys=(camera_top_sys)ui_master.gameObject.GetComponent( "camera_top_sys" ); 
		
	}
	
	public IEnumerator findplayer(float time_in){
		
		yield return new WaitForSeconds(time_in);
		
		camera_top_sys.phase = 4;
		
		yield return new WaitForSeconds(2);
		
		camera_top_sys.phase = 1;
				
	}
	
	void Main () {
	}
}
