/*
 * Keeps one networking object alive across scene loads while it joins or hosts a uLink game, then
 * destroys it. Start builds the coin URL and picks a listen port. connect_game and host_game do
 * nothing unless disconnected; otherwise they start cost_coin, switch to the match scene and
 * destroy the object 30 seconds later. go_mission loads the mission without any network or coin
 * step.
 */
using UnityEngine;
using System.Collections;

public class network_manager : MonoBehaviour {
	
	public int listenPort;
	
	public string player_server_ip;
	
	public int player_server_port;

	public string local_ip;

	public string cost_coin_url;

	// Use this for initialization
	void Start () {
		
		// The field's inspector value is appended to user_data.server_url here, so Start must run
		// before cost_coin posts to it.
		cost_coin_url = user_data.server_url + cost_coin_url;
		
		DontDestroyOnLoad(gameObject);
		
		// Integer Random.Range excludes its upper bound, so the port is 9000 to 24999.
		listenPort = Random.Range(9000, 25000);

		local_ip = Network.player.ipAddress;
		
	}

	public IEnumerator connect_game ( int server_id  ){
		
		if ( uLink.Network.peerType == uLink.NetworkPeerType.Disconnected ){
		
			StartCoroutine(cost_coin());

			yield return new WaitForSeconds(1.5f);

			Application.LoadLevel("loading");

			yield return new WaitForSeconds(1);

			Application.LoadLevel("back01");

			yield return null;

			yield return new WaitForSeconds(1);
			
			// server_id must be a valid index into the list PollHostList returns, and the same
			// index is read again for the stored IP and port.
			uLink.Network.Connect(uLink.MasterServer.PollHostList()[server_id] );
			
			player_server_ip = uLink.MasterServer.PollHostList()[server_id].ip[0];
			
			player_server_port = uLink.MasterServer.PollHostList()[server_id].port;
			
			yield return new WaitForSeconds(30);
			Destroy(gameObject);
			
		}
	}
	
	public IEnumerator host_game ( ){
		
		if ( uLink.Network.peerType == uLink.NetworkPeerType.Disconnected ){
			
			StartCoroutine(cost_coin());

			bool useNAT = !uLink.Network.HavePublicAddress();

			// onevone allows one incoming connection, while deathmatch and teamfight allow seven;
			// any other game type initializes no server but still registers a host.
			if ( user_data.game_type == "onevone") uLink.Network.InitializeServer(1, listenPort, useNAT);
			
			else if ( user_data.game_type == "deathmatch" || user_data.game_type == "teamfight" )  uLink.Network.InitializeServer(7, listenPort, useNAT);
			
			if ( user_data.friends_only == true ) uLink.MasterServer.RegisterHost(user_data.game_type, user_data.user_name, user_data.back_id.ToString() );
			else uLink.MasterServer.RegisterHost(user_data.game_type, user_data.user_name, user_data.back_id.ToString() );
			
			yield return new WaitForSeconds(1.5f);

			loading.levelname = "back01";

			Application.LoadLevel("loading");

			yield return null;

			yield return new WaitForSeconds(30);
			
			Destroy(gameObject);
			
		}
		
	}

	public IEnumerator go_mission(  ){
		
		yield return new WaitForSeconds(1.5f);
		
		loading.levelname = "mission";
		
		Application.LoadLevel("loading");
		
		yield return null;
		
		yield return new WaitForSeconds(1);

		Destroy(gameObject);
	}

	public void destroy_self(){
		
		Destroy(gameObject);
		
	}

	public IEnumerator cost_coin(  ){

		yield return new WaitForSeconds(20);

		// Coins are charged only if this peer is still a server or client after the 20-second
		// wait.
		if ( uLink.Network.peerType == uLink.NetworkPeerType.Server || uLink.Network.peerType == uLink.NetworkPeerType.Client ){

			// The charge grows with experience. user_exp 0 gives -40, and user_exp 100 gives -40 *
			// 120.1 / 20.1, about -239.0, truncated to -239.
			int cost_coin = (int)(-40 * (user_data.user_exp + 20.1f) / 20.1f);
			
			WWWForm userForm = new WWWForm();
			
			userForm.AddField("user_name", user_data.user_name);
			
			userForm.AddField("user_pw", user_data.user_pw);
			
			userForm.AddField("user_jinbi", cost_coin);
			
			userForm.AddField("user_exp", 0);
			
			userForm.AddField("user_hash", user_data.user_hash);
			
			userForm.AddField("user_id", user_data.user_id);


			WWW user_data_WWW = new WWW (cost_coin_url, userForm);
			yield return user_data_WWW;
			
			if(string.IsNullOrEmpty(user_data_WWW.error)) print("cost!"+cost_coin+"!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");

		}
	}

	void Main () {
		
	}
}
