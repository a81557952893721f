// The host's builder for the main menu scene (hangar, server list, shop).
using UnityEngine;

public static partial class scenes
{
	static void main()
	{
	}
}
