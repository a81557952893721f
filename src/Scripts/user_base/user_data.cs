using UnityEngine;
using System;

// the signed-in user and the battle chosen in the menu, kept across scenes
public class user_data
{
	// the game's web server; points at this machine (GAME_SERVER_URL overrides)
	public static string server_url = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:18080/";
	public static string user_hash = "plane_battle";
	public static string user_version = "1.0";
	public static string update_url;

	public static string user_name;
	public static string user_pw;
	public static int user_id;
	public static string user_last_login;

	public static int user_exp;
	public static int user_zuanshi;
	public static int user_max_exp;
	public static int user_cur_plane;
	public static string user_cur_plane_data_str;
	public static string[] all_plane_data;

	public static string game_type;
	public static int back_id;
	public static bool friends_only;
	public static string[] master_server;

	public static int cur_mission_id;
	public static string[] cur_mission_enemy = new string[0];
	public static int cur_mission_jinbi;
	public static int cur_mission_exp;
	public static int cur_mission_star;
}
