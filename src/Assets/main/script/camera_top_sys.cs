/*
 * Holds only a public phase number and has no behaviour of its own.
 */
using UnityEngine;

public class camera_top_sys : MonoBehaviour {

	public int phase;

}
