// The host's builders for the battle scenes (back01 online, mission offline) and the tutorial (help).
using UnityEngine;

public static partial class scenes
{
	static void battle()
	{
	}

	static void help()
	{
	}
}
