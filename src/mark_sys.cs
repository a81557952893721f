/*
 * Draws screen markers over other planes. Start creates fifteen copies each of an enemy and a
 * player marker prefab as children of this object. find_enemy and find_player, repeated every half
 * second from Main, fill the enemy and player arrays and write each plane's plane_info.player_name
 * into its marker's TextMesh. Update projects each listed plane through this object's camera and
 * either places its marker over the plane or parks it at the parent's origin.
 */
using UnityEngine;

[System.Serializable]
public class mark_sys : MonoBehaviour {
		public cam_sys cam_sys;

		public GameObject target_point;

		public GameObject player_target_point;

		public GameObject[] enemy;

		public Vector3[] view_position;

		public GameObject[] target_point_all;

		public string[] enemy_name_all;

		public TextMesh[] enemy_name_textmesh;

		public GameObject[] player;

		public Vector3[] player_view_position;

		public GameObject[] player_target_point_all;

		public string[] player_name_all;

		public TextMesh[] player_name_textmesh;

		public plane_info plane_info;




		public void Start ()
	 {
			// All arrays share fifteen slots, and slot i of each describes the same marker.
			target_point_all = new GameObject[15];
			player_target_point_all = new GameObject[15];
			view_position = new Vector3[15];
			player_view_position = new Vector3[15];
			player_name_all = new string[15];
			enemy_name_all = new string[15];
			enemy_name_textmesh = new TextMesh[15];
			player_name_textmesh = new TextMesh[15];
			for (int i = 0; i < target_point_all.Length; i++) {
					target_point_all [i] = (GameObject)Instantiate (target_point, this.transform.position, target_point.transform.rotation);
					target_point_all [i].transform.parent = this.transform;
			}
			for (int i = 0; i < player_target_point_all.Length; i++) {
					player_target_point_all [i] = (GameObject)Instantiate (player_target_point, this.transform.position, player_target_point.transform.rotation);
					player_target_point_all [i].transform.parent = this.transform;
			}
	}




		public void find_enemy ()
	 {
			if (cam_sys.player) {

					// Every "Player"-tagged object is found, and the name text is written before
					// entries under the local player's root are nulled, so Update skips those.
					enemy = GameObject.FindGameObjectsWithTag ("Player");

					for (int i = 0; i<enemy.Length; i++) {
							plane_info = (plane_info)enemy [i].GetComponent ("plane_info");

							enemy_name_all [i] = plane_info.player_name;
							enemy_name_textmesh [i] = (TextMesh)target_point_all [i].GetComponentInChildren (typeof(TextMesh));
							enemy_name_textmesh [i].text = enemy_name_all [i];

							if (enemy [i].transform.root == cam_sys.player.transform.root)//防止自己找到自己对小雷达产生干扰
									enemy [i] = null;
					}
			}
	}



		public void find_player ()
	 {
			if (cam_sys.player) {
					// i advances for every child, tagged or not, so each tagged child takes its
					// child index as slot: children [untagged, tagged B] put B in slot 1 and leave
					// slot 0 null.
					player = new GameObject[cam_sys.player.transform.root.childCount];

					int i = 0;
					foreach(Transform go in cam_sys.player.transform.root) {//将没有tag的排除在外，防止只数player的子物体产生遍历错误的查找
						if (go.tag == "Player") {
							player[i] = go.gameObject;//将tag为“player”的子物体一位一位的储存到数组player中
							plane_info = (plane_info)player [i].GetComponent ("plane_info");
							player_name_all[i] = plane_info.player_name;
							player_name_textmesh [i] = (TextMesh)player_target_point_all [i].GetComponentInChildren (typeof(TextMesh));
							player_name_textmesh [i].text = player_name_all [i];
						}
						i++;
					}
			}
	}



		public void Update ()
	 {
			for (int i =0; i<view_position.Length; i++) {

					// The slot needs an index inside the found list, a non-null entry and a local
					// player.
					if (i<enemy.Length && enemy [i] && cam_sys.player) {
							view_position [i] = this.camera.WorldToViewportPoint (enemy [i].transform.position);

							// z is the distance ahead of the camera; a plane at viewport (0.5,
							// 0.5, 120) puts its marker at screen centre, 0.4 units in front of
							// the camera.
							if (view_position [i].z > 1) 
									target_point_all [i].transform.position = this.camera.ViewportToWorldPoint (new Vector3 (view_position [i].x, view_position [i].y, 0.4f));
							else {
									// Markers for planes behind the camera or within 1 unit go
									// back to local origin, onto this object, rather than being
									// hidden.
									if (target_point_all [i].transform.localPosition != Vector3.zero)
											target_point_all [i].transform.localPosition = Vector3.zero;
							}
					} else {
							// A zero view_position marks a slot already reset, so the reset is
							// written once.
							if (view_position [i] != Vector3.zero) {
									view_position [i] = Vector3.zero;
									target_point_all [i].transform.localPosition = Vector3.zero;
							}
					}

			}


			for (int i =0; i<player_view_position.Length; i++) {
					
					// The last test keeps the local player from getting its own marker.
					if (i<player.Length && player [i] && cam_sys.player && player [i] != cam_sys.player) {
							player_view_position [i] = this.camera.WorldToViewportPoint (player [i].transform.position);
							
							if (player_view_position [i].z > 1) 
									player_target_point_all [i].transform.position = this.camera.ViewportToWorldPoint (new Vector3 (player_view_position [i].x, player_view_position [i].y, 0.4f));
							else {
									if (player_target_point_all [i].transform.localPosition != Vector3.zero)
											player_target_point_all [i].transform.localPosition = Vector3.zero;
							}
					} else {
							if (player_view_position [i] != Vector3.zero) {
									player_view_position [i] = Vector3.zero;
									player_target_point_all [i].transform.localPosition = Vector3.zero;
							}
					}
					
			}
	}



		public void Main ()
	 {
			// Both lookups run at once and then twice a second, so markers catch joining or
			// leaving planes within half a second.
			InvokeRepeating ("find_enemy", 0, 0.5f);
			InvokeRepeating ("find_player", 0, 0.5f);
	}
}
