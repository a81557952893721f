/*
 * Turns a serialized stat string into a configured plane and respawns it. setup_player, an RPC,
 * takes a slash-separated player record and picks out the current plane's comma-separated stats.
 * setup_ai takes those stats directly and names the plane COM. Both copy hit points, movement,
 * energy and weapon values onto plane_info, plane_sys and its weapons, and parent the object under
 * a group. After half a second they add human planes to score_manager or reset the AI action.
 * reborn moves the plane to a spawn point, waits, then restores its live state.
 */
using UnityEngine;
using System.Collections;

public class plane_manager : MonoBehaviour {
	
	public plane_sys plane_sys;
	
	public plane_info plane_info;

	public ai_sys ai_sys;
	
	public string grounp_name;
	
	public string plane_data;
	
	public score_manager score_manager ;
	
	public player_manager player_manager ;
	
	// Use this for initialization
	void Start () {

		plane_sys=(plane_sys)gameObject.GetComponent( "plane_sys" );

		plane_info=(plane_info)gameObject.GetComponent( "plane_info" );

		ai_sys=(ai_sys)gameObject.GetComponent( "ai_sys" );
		
	}
	
	[RPC]
	public IEnumerator setup_player( string grounp_name_in , string plane_data_in ){


		// Components are fetched again here rather than relying on Start, so setup also works if
		// it runs before Start.
		plane_sys=(plane_sys)gameObject.GetComponent( "plane_sys" );

		plane_info=(plane_info)gameObject.GetComponent( "plane_info" );


		grounp_name = grounp_name_in;
		
		// A GameObject with this group name must exist; otherwise Find returns null and reading
		// transform throws.
		transform.parent = GameObject.Find(grounp_name).transform;
		
		plane_data = plane_data_in;

		// Index 0 is the name, 5 the current plane id and 8 every plane's stats joined by '?'. If
		// index 8 is "300,…?250,…" and id is 1, then "250,…" is used.
		string[] user_info = plane_data_in.Split("/"[0]);

		print(user_info[0]);

		int cur_plane_id = int.Parse(user_info[5]);

		print(cur_plane_id);

		string[] user_all_plane_data_str = user_info[8].Split("?"[0]);

		string[] user_plane_data = user_all_plane_data_str[cur_plane_id].Split(","[0]);

		print(user_all_plane_data_str[cur_plane_id]);

		plane_info.player_name = user_info[0];
		plane_sys.machinegun_sys.playername = user_info[0];

		// Stat layout: 0 hit points, 4 speed, 5 rotation, 6 and 7 energy max and rate, 8 and 9
		// machine gun, 10 and 11 shotgun, 12 and 13 sniper. Hit points and damage are parsed as
		// float and truncated, so "250.7" gives 250.
		plane_info.max_hp = (int)float.Parse(user_plane_data[0]);

		// In a mission, a plane whose ai_sys is enabled keeps 30% of its listed hit points, so 250
		// becomes 75.
		if ( user_data.game_type == "mission" ){

			if ( ai_sys.enabled == false ) plane_info.max_hp = (int)float.Parse(user_plane_data[0]);
			else plane_info.max_hp = (int)(float.Parse(user_plane_data[0]) * 0.3f);

		}
		
		plane_info.plane_hp = plane_info.max_hp;
		plane_sys.plane_speed = float.Parse(user_plane_data[4]);
		plane_sys.plane_rot = float.Parse(user_plane_data[5]);
		plane_sys.plane_enegy_max = float.Parse(user_plane_data[6]);
		plane_sys.plane_enegy_speed = float.Parse(user_plane_data[7]);

		plane_sys.machinegun_sys.machinegun_damage = (int)float.Parse(user_plane_data[8]);
		plane_sys.machinegun_sys.machinegun_coolspeed = float.Parse(user_plane_data[9]);
		
		// Shotgun and sniper entries are read only when the plane carries that weapon, so a plane
		// with neither needs just ten stat entries.
		if ( plane_sys.shootgun_sys ) {
			
			plane_sys.shootgun_sys.playername = user_info[0];
			
			plane_sys.shootgun_sys.shootgun_damage = (int)float.Parse(user_plane_data[10]);
			plane_sys.shootgun_sys.shootgun_reload_max = float.Parse(user_plane_data[11]);
			
		}
		
		if ( plane_sys.sniper_sys ) {
			
			plane_sys.sniper_sys.playername = user_info[0];
			
			plane_sys.sniper_sys.sniper_damage = (int)float.Parse(user_plane_data[12]);
			plane_sys.sniper_sys.sniper_reload_max = float.Parse(user_plane_data[13]);
			
		}
		
		
		score_manager = (score_manager)GameObject.FindWithTag("score_manager").GetComponent( "score_manager" );
		
		
		//--------------------- start protect ---------------------		
				
		yield return new WaitForSeconds(0.5f);

		// Only a plane whose ai_sys is disabled is added to the scoreboard; an AI plane has its
		// action reset to 0 instead.
		if ( score_manager && ai_sys.enabled == false ) {
			
			score_manager.add_player(user_info[0] , grounp_name);
			
		}

		if ( ai_sys && ai_sys.enabled == true ) {
			
			ai_sys.action = 0;

		}
		
		//--------------------- end protect ---------------------		
		
	}

	public IEnumerator setup_ai( string grounp_name_in , string plane_data_in ){

		ai_sys=(ai_sys)gameObject.GetComponent( "ai_sys" );

		ai_sys.enabled = true;

		plane_sys=(plane_sys)gameObject.GetComponent( "plane_sys" );

		plane_info=(plane_info)gameObject.GetComponent( "plane_info" );


		grounp_name = grounp_name_in;
		
		transform.parent = GameObject.Find(grounp_name).transform;
		
		plane_data = plane_data_in;
		
		// Here plane_data is one plane's comma-separated stats, using the same index layout as
		// setup_player.
		string[] user_plane_data = plane_data.Split(","[0]);

		plane_info.player_name = "COM";
		plane_sys.machinegun_sys.playername = "COM";
		
		plane_info.max_hp = (int)float.Parse(user_plane_data[0]);

		if ( user_data.game_type == "mission" ) {

			// Mission AI set up here keeps 35% of its hit points, so 200 becomes 70.
			plane_info.max_hp = (int)(float.Parse(user_plane_data[0]) * 0.35f);

		}

		plane_info.plane_hp = plane_info.max_hp;
		plane_sys.plane_speed = float.Parse(user_plane_data[4]);
		plane_sys.plane_rot = float.Parse(user_plane_data[5]);
		plane_sys.plane_enegy_max = float.Parse(user_plane_data[6]);
		plane_sys.plane_enegy_speed = float.Parse(user_plane_data[7]);
		
		plane_sys.machinegun_sys.machinegun_damage = (int)float.Parse(user_plane_data[8]);
		plane_sys.machinegun_sys.machinegun_coolspeed = float.Parse(user_plane_data[9]);
		
		if ( plane_sys.shootgun_sys ) {

			plane_sys.shootgun_sys.playername = "COM";
			
			plane_sys.shootgun_sys.shootgun_damage = (int)float.Parse(user_plane_data[10]);
			plane_sys.shootgun_sys.shootgun_reload_max = float.Parse(user_plane_data[11]);
			
		}
		
		if ( plane_sys.sniper_sys ) {
			
			plane_sys.sniper_sys.playername = "COM";
			
			plane_sys.sniper_sys.sniper_damage = (int)float.Parse(user_plane_data[12]);
			plane_sys.sniper_sys.sniper_reload_max = float.Parse(user_plane_data[13]);
			
		}
		
		
		score_manager = (score_manager)GameObject.FindWithTag("score_manager").GetComponent( "score_manager" );
		
		
		//--------------------- start protect ---------------------		
				
		yield return new WaitForSeconds(0.5f);

		if ( score_manager && ai_sys.enabled == false ) {
			
			score_manager.add_player("COM" , grounp_name);
			
		}

		if ( ai_sys && ai_sys.enabled == true ) {
			
			ai_sys.action = 0;

		}
		
		//--------------------- end protect ---------------------		
		
	}
	
	public IEnumerator reborn( float time_in , int pos_id ){
		
		// pos_id must index born_pos. The plane moves at once, but its dead flags and hit points
		// are restored only after time_in seconds.
		Transform rand_pos = plane_info.player_manager.born_pos[ pos_id ];
		

		transform.position=rand_pos.position;

		transform.rotation=rand_pos.rotation;

		yield return new WaitForSeconds(time_in);
		
		plane_info.dead = false ;
		
		plane_info.client_dead = false ;

		plane_info.plane_hp = plane_info.max_hp ;
		
		// The coroutine runs on cam_sys, so phase 4 begins one second after revival.
		plane_info.cam_sys.StartCoroutine_Auto(plane_info.cam_sys.findplayer(1));
		
		plane_sys.machinegun_sys.machinegun_overheat_count = 0 ;
		
		if ( plane_sys.sniper_sys ) plane_sys.sniper_sys.sniper_reload = 0 ;
		
		if ( plane_sys.shootgun_sys ) plane_sys.shootgun_sys.shootgun_reload = 0 ;
		
		plane_sys.plane_enegy = 0 ;
		
		//---------- protect  -------------
		if ( ai_sys && ai_sys.enabled == true ) {
			
			ai_sys.action = 0;

		}
		//---------- protect  -------------
		print("reborn!");
		

	}
	
	void Main () {
		
	}
	
}
