/*
 * Keeps the scoreboard as parallel per-slot arrays of player id, kills, deaths and team name, plus
 * two team counters and the remaining match time. The owner of the network view, or any instance
 * in a mission, edits the arrays through add_player, remove_player and update_score. send_data,
 * scheduled every half second by Main, packs them into one string and broadcasts it through the
 * recive_data RPC, which non-owners unpack into their own copies. On Start it finds the in-game UI
 * and player manager by object name and registers itself with both.
 */
using UnityEngine;
using System.Collections;

public class score_manager : MonoBehaviour {

	public string[] id_all;
       /// <summary>
       /// All four arrays are indexed together; a slot whose id is empty is free.
       /// </summary>
       public int[] kill_all;
	public int[] dead_all;
	public string[] grounp_name_all;
	public in_game_ui in_game_ui;
	/// <summary>
	/// Both counters start at 12 and drop by one for each death on that team, never below 0.
	/// </summary>
	public int team_green;
	public int team_red;
	public int time_left;
	
	public void Start () {
	 in_game_ui=GameObject.Find("in_game").GetComponent("in_game_ui") as in_game_ui;
		 in_game_ui.score_manager=this;
	 team_green=12;
	 team_red=12;
	 // Seconds left in a 250 second match: 100 seconds after load gives 150.
	 time_left=(int)(250-Time.timeSinceLevelLoad);
	 player_manager player_manager=GameObject.Find("player_manager").GetComponent("player_manager") as player_manager;
	 player_manager.new_score_manager=gameObject;
	}
	
	[RPC]
	public void update_info (string info_in) {
	if (in_game_ui) {
	in_game_ui.update_info_bar(info_in,9);
		}
	}
	
	
	
	public void add_player (string player_name_in,string grounp_name) {
		   if ((GetComponent(typeof(uLink.NetworkView))as uLink.NetworkView).isMine||user_data.game_type=="mission") {
		    for (var i = 0; i < id_all.Length; i++) {
	    	// Adds only names not already present, into the first empty slot; if no slot is free
	    	// nothing is added.
	    	if (System.Array.IndexOf(id_all,player_name_in)<0) {
		     print("start add player");
		   if (id_all[i]==string.Empty) {
             id_all[i]=player_name_in;
			  kill_all[i]=0;
			  dead_all[i]=0;
			  grounp_name_all[i]=grounp_name;
			  print("player add"+"  "+player_name_in);
		   break;
		   }
		  }
		 }  
		}
	}
	
	
	
	public void remove_player (string player_name_in) {
	if ((GetComponent(typeof(uLink.NetworkView))as uLink.NetworkView).isMine||user_data.game_type=="mission") {
	if (System.Array.IndexOf(id_all,player_name_in)>=0) {
	  // Every slot holding the name is cleared, not just the first.
	  for (var i = 0; i < id_all.Length; i++) {
	      if (id_all[i]==player_name_in) {
		    id_all[i]=string.Empty;
			 kill_all[i]=0;
			 dead_all[i]=0;
			 grounp_name_all[i]=string.Empty;
		   }
		 }
		}
	   }
	}
	
	public void update_score (string player_name_in,int kill_in,int dead_in) {
	if ((GetComponent(typeof(uLink.NetworkView))as uLink.NetworkView).isMine||user_data.game_type=="mission") {
      for (var i = 0; i < id_all.Length; i++) {
	      if (player_name_in==id_all[i]) {
		    kill_all[i]=kill_all[i]+kill_in;
		    dead_all[i]=dead_all[i]+dead_in;
		      // Deaths of "grounp00" members count against team_green, any other team against
		      // team_red.
		      if (grounp_name_all[i]=="grounp00") {
		           if (dead_in==1) {
		           if (team_green>0) { 
		            team_green=team_green-1;
		              }
		           }
		        }else{
		         if (dead_in==1) {
		         if (team_red>0) {
		          team_red=team_red-1;
		           }
		         }
		        }
		       break;
		   }
		  }
	  }
	}
	
	
	public void send_data () {
	 if ((GetComponent(typeof(uLink.NetworkView))as uLink.NetworkView).isMine) { 
      if (uLink.Network.peerType!=uLink.NetworkPeerType.Disconnected) {		       
	 // Packs the arrays as ids/kills/deaths/teams, each comma-separated, e.g.
	 // "a,b/3,1/0,2/grounp00,grounp01".
	 string data_send=string.Join(",",id_all)+"/"+string.Join(",",kill_all)+"/"+string.Join(",",dead_all)+"/"+string.Join(",",grounp_name_all);
        time_left=(int)(250-Time.timeSinceLevelLoad);
        (GetComponent(typeof(uLink.NetworkView))as uLink.NetworkView).RPC("recive_data",uLink.RPCMode.All,data_send,team_green,team_red,time_left);
        }
       }  	
	}

	[RPC]
	public void recive_data (string data_in,int team_green_in,int team_red_in,int time_left_in) {
	   // The owner ignores its own broadcast.
	   if (!(GetComponent(typeof(uLink.NetworkView))as uLink.NetworkView).isMine) {
	     string[] data_in_arry;
	     if (data_in==null) {
	       return;
	     }
	     data_in_arry=data_in.Split("/"[0]);
	     // Messages with fewer than four '/' fields are dropped unchanged.
	     if (data_in_arry.Length<4) {
	       return;
	     }
	     id_all=data_in_arry[0].Split(","[0]);
	      string[] kill_arry=data_in_arry[1].Split(","[0]);
	      // Kills and deaths are written into the existing arrays up to their length, and entries
	      // that do not parse keep their old value.
	      for (var i = 0; i < kill_arry.Length && i < kill_all.Length; i++) {
            int kill_value;
            if (int.TryParse(kill_arry[i],out kill_value)) {
              kill_all[i]=kill_value;
            }
	        }
	       string[] dead_arry=data_in_arry[2].Split(","[0]);
	      for (var j = 0; j < dead_arry.Length && j < dead_all.Length; j++) {
            int dead_value;
            if (int.TryParse(dead_arry[j],out dead_value)) {
              dead_all[j]=dead_value;
            }
	        }
	      // Ids and team names are replaced wholesale, so their length follows the sender's.
	      grounp_name_all=data_in_arry[3].Split(","[0]);
	      team_green=team_green_in;
	      team_red=team_red_in;
	      time_left=time_left_in;
	     }
	    }
	    
	 public void Main () {
	 // Broadcasts the scoreboard after 1 s and then every 0.5 s.
	 InvokeRepeating("send_data",1.0f,0.5f);
	 
	 }
}
