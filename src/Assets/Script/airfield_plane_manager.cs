/*
 * Keeps one hangar plane visible: change_plane shows only the chosen index, and after plane_go,
 * Update flies that plane forward and up every frame.
 */
using UnityEngine;

public class airfield_plane_manager : MonoBehaviour {

	public GameObject[] planes;
	public int cur_plane_id;
	public bool go;

	public void change_plane(int id) {
		cur_plane_id = id;
		for (int i = 0; i < planes.Length; i++)
			planes[i].SetActive(i == id);
	}

	public void plane_go() {
		go = true;
	}

	public void Update() {
		if (go) {
			Transform plane = planes[cur_plane_id].transform;
			plane.Translate((plane.forward * 30 + plane.up * 5) * Time.deltaTime, Space.World);
		}
	}
}
