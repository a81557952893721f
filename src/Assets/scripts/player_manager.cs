/*
 * Spawns the local player's plane and, in mission games, waves of AI enemy planes, after fetching
 * the player's account data from the server. Start builds both URLs, runs get_user_data (once more
 * if nothing came back), then on a uLink server or in a mission creates the score manager and
 * schedules the matching spawn coroutine, while a plain network client spawns from Update once it
 * is connected, its data is ready and a score manager exists. Every spawned plane is given
 * references back to the in-game UI and this manager. Twelve seconds after setup a fuel charge is
 * requested, and check_net and check_enemy are polled through InvokeRepeating to quit on a stalled
 * connection and to release the remaining enemies.
 */
using UnityEngine;
using System.Collections;

public class player_manager : MonoBehaviour {

	/// <summary>
	/// Start prepends user_data.server_url, so this holds only the part after the server address.
	/// </summary>
	public string download_url;
	public string cost_oil_url;
	/// <summary>
	/// Each spawn, player or enemy, picks one of these uniformly at random.
	/// </summary>
	public Transform[] born_pos;
	/// <summary>
	/// Team parents: index 0 is the team the server player and mission player join, index 1 holds
	/// mission AI planes, and child counts are read as team sizes.
	/// </summary>
	public Transform[] grounp;
	public GameObject[] plane_prefab;
	public GameObject score_manager;
	
	public string plane_data_str;
	/// <summary>
	/// Set together with ready_time in get_user_data, which makes it the start of the 20 second
	/// window check_net measures.
	/// </summary>
	public bool user_data_ready;
	public bool client_born;
	public string grounp_name;
	public cam_sys cam_sys;
	public in_game_ui in_game_ui;
	public plane_info plane_info;
	public plane_manager plane_manager;
	public GameObject new_score_manager;
	public GameObject plane_clone;
	public float ready_time;
	public bianjie bianjie;
	
	public GameObject[] enemy_all;
	/// <summary>
	/// Size of the opening enemy wave, at least 1; the rest of enemy_all is spawned by
	/// born_enemy_last.
	/// </summary>
	public int first_born_count;
	/// <summary>
	/// Keeps check_enemy from starting the second wave more than once.
	/// </summary>
	public bool last_born;
	
	public int born_enemy_id;
	public string[] enemy_all_id;
	

	public IEnumerator Start () {
	    download_url=user_data.server_url+download_url;
		cost_oil_url=user_data.server_url+cost_oil_url;
		last_born=false;
		client_born=false;
		user_data_ready=false;
		yield return StartCoroutine(get_user_data());
		yield return new WaitForSeconds(1.0f);
        // A single retry; if it also fails, plane_data_str stays empty and the branch below quits.
        if(string.IsNullOrEmpty(plane_data_str)){  
          yield return StartCoroutine(get_user_data());
        }

		if (plane_data_str!=string.Empty) {
			// A network client matches neither branch and spawns later from Update.
			if (uLink.Network.isServer) {
			born_score_manager();
		   StartCoroutine(born_player(1.1f));	
		     }else if(user_data.game_type=="mission"){
		     born_score_manager_mission();
		   StartCoroutine(born_player_mission(0.3f));		
		     }
		}else{
		  in_game_ui.update_info_bar("FAILED TO DOWNLOAD DATA!",9);
			in_game_ui.StartCoroutine(in_game_ui.quit());
		 }
		 
		 
		 print("done start");
		 // Fuel is only charged after the session has run twelve seconds.
		 yield return new WaitForSeconds(12.0f);
		StartCoroutine(cost_oil());	
	}
	
	public void Update () {
	 if (uLink.Network.isClient) {
	 if (uLink.Network.status == uLink.NetworkStatus.Connected) {
	 if (user_data_ready) {
	if (client_born==false) { 
			// Spawning waits for at least one plane under grounp[0] and for a score manager to
			// exist.
			if (grounp[0].childCount>0) {
			 if (new_score_manager) {
			// client_born is set in the same frame, so the delayed spawn is scheduled only once.
			StartCoroutine(born_player(2.5f));
		        client_born=true;			
			       }
		        }
		       }
		      }
		    }
		  }
	}
	
	public void check_net () {
	  if (user_data_ready) {
	   // Quits if, 20 seconds after the data arrived, nothing has spawned and there is no score
	   // manager or plane.
	   if (Time.time-ready_time>20) {
	     if (client_born==false) {
	    if (!new_score_manager) {
	    if (!plane_clone) {
		      in_game_ui.update_info_bar("CONNECTION ERROR!",9);
		      in_game_ui.StartCoroutine(in_game_ui.quit());
			        }
			      }
			     } 
			    }
		      } 
	}
	
	public void born_score_manager () {
	new_score_manager=uLink.Network.Instantiate(score_manager,transform.position,transform.rotation,0);
	}
	
	public void born_score_manager_mission () {
	new_score_manager=(GameObject)Instantiate(score_manager,transform.position,transform.rotation);
	}
	
	public IEnumerator born_player_mission (float time_in) {
	yield return new WaitForSeconds(time_in);
		Transform born=born_pos[Random.Range(0,born_pos.Length)];
		plane_clone=(GameObject)Instantiate(plane_prefab[user_data.user_cur_plane],born.position,born.rotation);
		bianjie.player=plane_clone;
		grounp_name=grounp[0].name;
		in_game_ui.plane_sys=plane_clone.GetComponent("plane_sys") as plane_sys;
		plane_info=plane_clone.GetComponent("plane_info") as plane_info;
          in_game_ui.plane_info=plane_info;
		plane_info.in_game_ui=in_game_ui;
		plane_info.player_manager=this;
		
		yield return new WaitForSeconds(0.3f);
		plane_manager=plane_clone.GetComponent("plane_manager") as plane_manager;
		plane_manager.StartCoroutine(plane_manager.setup_player(grounp_name,plane_data_str));
		yield return null;
		cam_sys.StartCoroutine(cam_sys.findplayer(2.0f));
		
		born_enemy_mission();
		
		in_game_ui.mission_start=true;
	}
	
	
	public void born_enemy_mission () {
	enemy_all=new GameObject[user_data.cur_mission_enemy.Length];
	// Opening wave is 40% of the enemies rounded down: 5 enemies give 2, while 2 enemies give 0,
	// which the next line raises to 1.
	first_born_count=(int)(user_data.cur_mission_enemy.Length*0.4f);
	if (first_born_count<1) { first_born_count=1;}
	StartCoroutine(born_enemy_first());
	}
	
	
	public IEnumerator born_enemy_first () {
		for (var i = 0; i < first_born_count; i++) {
				yield return new WaitForSeconds(2.0f);
				Transform born=born_pos[Random.Range(0,born_pos.Length)];
				// Each cur_mission_enemy entry is a numeric string used both as the prefab index
				// and as the index into all_plane_data.
				enemy_all[i]=(GameObject)Instantiate(plane_prefab[int.Parse(user_data.cur_mission_enemy[i])],born.position,born.rotation);
				grounp_name=grounp[1].name;
				plane_info=enemy_all[i].GetComponent("plane_info") as plane_info;
				plane_info.in_game_ui=in_game_ui;
				plane_info.player_manager=this;
				plane_manager=enemy_all[i].GetComponent("plane_manager") as plane_manager;
				plane_manager.StartCoroutine(plane_manager.setup_ai(grounp_name,user_data.all_plane_data[int.Parse(user_data.cur_mission_enemy[i])]));
		    }
	}
	
	public IEnumerator born_enemy_last () {
	// Continues from first_born_count and records the last spawned index in born_enemy_id.
	for (var i = first_born_count; i < enemy_all.Length; i++){
				yield return new WaitForSeconds(2.0f);
				Transform born=born_pos[Random.Range(0,born_pos.Length)];
				enemy_all[i]=(GameObject)Instantiate(plane_prefab[int.Parse(user_data.cur_mission_enemy[i])],born.position,born.rotation);
				grounp_name=grounp[1].name;
				plane_info=enemy_all[i].GetComponent("plane_info") as plane_info;
				plane_info.in_game_ui=in_game_ui;
				plane_info.player_manager=this;
				plane_manager=enemy_all[i].GetComponent("plane_manager") as plane_manager;
				plane_manager.StartCoroutine(plane_manager.setup_ai(grounp_name,user_data.all_plane_data[int.Parse(user_data.cur_mission_enemy[i])]));
			    born_enemy_id=i;
		     }
	}
	
	
	public void check_enemy () {
	enemy_all_id=user_data.cur_mission_enemy;
	int count=0;
	// Destroyed or not yet spawned entries test false, so count reaches 0 only when the whole
	// opening wave is gone.
	for (int x=0;x<enemy_all.Length;x++) {
	if (enemy_all[x]) { count=count+1; }
	}
	
	if (count==0) {
	if (!last_born) {
		StartCoroutine(born_enemy_last());
		last_born=true;
		}
	}
	
	}
	
	
	public IEnumerator born_player (float time_in) {
        yield return new WaitForSeconds(time_in);
	    Transform born=born_pos[Random.Range(0,born_pos.Length)];
		plane_clone=uLink.Network.Instantiate(plane_prefab[user_data.user_cur_plane],born.position,born.rotation,0);
		bianjie.player=plane_clone;
		if (uLink.Network.isServer) {
		grounp_name=grounp[0].name;
		}else{
		
		if (user_data.game_type=="teamfight") {
		    // Teamfight joins the smaller of the two teams, and on a tie Random.Range(0,2) picks
		    // index 0 or 1.
		    if (grounp[0].childCount==grounp[1].childCount) {
		       grounp_name=grounp[UnityEngine.Random.Range(0,2)].name;
		            }else if (grounp[0].childCount>grounp[1].childCount) {
		             grounp_name=grounp[1].name;
		             }else{
		             grounp_name=grounp[0].name;
		             }
		}else{
		   // Other modes take the first empty team other than grounp[0]; if none is empty,
		   // grounp_name keeps its previous value.
		   foreach (Transform t in grounp) {
		       if (t.childCount==0) {
		          if (t!=grounp[0]) {
		            grounp_name=t.name;
		            break;
		                }
		            }
		        }
		       }
		     }
		in_game_ui.plane_sys=plane_clone.GetComponent("plane_sys") as plane_sys;
		plane_info=plane_clone.GetComponent("plane_info") as plane_info;
          in_game_ui.plane_info=plane_info;
		plane_info.in_game_ui=in_game_ui;
		plane_info.player_manager=this;
		
		// setup_player goes out buffered, so peers joining later also receive it.
		yield return new WaitForSeconds(0.3f);
		(plane_clone.GetComponent(typeof(uLink.NetworkView))as uLink.NetworkView).RPC("setup_player",uLink.RPCMode.AllBuffered,new object[] {grounp_name,plane_data_str});
		yield return null;
		
		cam_sys.StartCoroutine(cam_sys.findplayer(0.5f));
		
		  // The announcement uses the first '/'-separated field of the downloaded data as the
		  // player's name.
		  if (new_score_manager) {
		(new_score_manager.GetComponent(typeof(uLink.NetworkView))as uLink.NetworkView).RPC("update_info",uLink.RPCMode.All,plane_data_str.Split("/"[0])[0]+" ENTERED GAME.");
		}
		 // After one more second setup_player is sent again, this time unbuffered to everyone
		 // present.
		 yield return new WaitForSeconds(1.0f);
		
		(plane_clone.GetComponent(typeof(uLink.NetworkView))as uLink.NetworkView).RPC("setup_player",uLink.RPCMode.All,new object[] {grounp_name,plane_data_str});
		
	}
	
	
	
	
	public IEnumerator get_user_data () {
	    WWWForm userForm = new WWWForm();
		userForm.AddField("user_name",user_data.user_name);
		userForm.AddField("user_pw",user_data.user_pw);
        userForm.AddField("user_hash",user_data.user_hash);
        userForm.AddField("user_id",user_data.user_id);
		WWW user_data_WWW=new WWW(download_url,userForm);
		yield return user_data_WWW;
		print(user_data_WWW.text);
		if (string.IsNullOrEmpty(user_data_WWW.error)) {
            plane_data_str=user_data_WWW.text;
		    // The reply is a '/'-separated record; fields 2, 4, 5 and 9 are parsed as integers and
		    // field 8 holds per-plane data separated by '?'.
		    string[] user_info=user_data_WWW.text.Split("/"[0]);
		    user_data.user_exp=int.Parse(user_info[2]);
		    user_data.user_zuanshi=int.Parse(user_info[4]);
		    user_data.user_cur_plane=int.Parse(user_info[5]);
		    string[] user_all_plane_data_str=user_info[8].Split("?"[0]);
	        // The current plane number selects its entry: with user_cur_plane 1, the second
	        // '?'-separated part is kept.
	        user_data.user_cur_plane_data_str=user_all_plane_data_str[user_data.user_cur_plane];
		    user_data.user_max_exp=int.Parse(user_info[9]);
		    user_data_ready=true;
		    ready_time=Time.time;
		    }
       }
       
    public IEnumerator cost_oil () {
    
       // Charges only when connected as server or client or in a mission; any reply other than
       // "done", or a request error, ends the session.
       if (uLink.Network.peerType==uLink.NetworkPeerType.Server||uLink.Network.peerType==uLink.NetworkPeerType.Client||user_data.game_type=="mission") {
       print("start cost oil!");
       WWWForm oilForm=new WWWForm();
       oilForm.AddField("user_name",user_data.user_name);
	   oilForm.AddField("user_pw",user_data.user_pw);
       oilForm.AddField("user_hash",user_data.user_hash);
       oilForm.AddField("user_id",user_data.user_id);
       WWW oil_WWW=new WWW(cost_oil_url,oilForm);
       yield return oil_WWW;
       print(oil_WWW.text);
		if (string.IsNullOrEmpty(oil_WWW.error)) {
              if (oil_WWW.text!="done") {
              in_game_ui.update_info_bar("NO FUEL!",9);
		      in_game_ui.StartCoroutine(in_game_ui.quit());
              }else{
              print("cost 2 oil!");
              }
		    }else{
		      in_game_ui.update_info_bar("NO FUEL!",9);
		      in_game_ui.StartCoroutine(in_game_ui.quit());
		    }
		 }
	     
	      
	    }
	    
	
	/// <summary>
	/// check_net first runs after 5 s and then every 3 s; check_enemy first runs after 10 s and
	/// then every 2 s.
	/// </summary>
	public void Main () {
	InvokeRepeating("check_net",5.0f,3.0f);
	InvokeRepeating("check_enemy",10.0f,2.0f);
	}
}
