/*
 * Lists game hosts from a uLink master server on pages of buttons and joins the host the player
 * clicks. Start waits, then get_master_server posts the user hash to master_url and splits the
 * reply into master server addresses, and set_master_server points uLink at a random one. Update
 * keeps hostdata in step with the polled host list and redraws it through refresh_page, while
 * refresh_server picks a master again and asks it for a new list. A click counts only when press
 * and release both land on the same button, which the button's scale records.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class server_ui : MonoBehaviour
{
	/// <summary>
	/// Holds a relative path; Start prefixes it with user_data.server_url, so Start must run once
	/// before any request.
	/// </summary>
	public string master_url;
	public string[] master_server;
	
	public GameObject[] button_server;
	public TextMesh[] button_server_text;
	
	public GameObject loading_text;
	public GameObject button_refresh;
	public GameObject button_next;
	public GameObject button_preves;
	
	public int server_count;
	
	/// <summary>
	/// Index into hostdata of the host shown on the first button; paging moves it in steps of 4.
	/// </summary>
	public int server_view_num;
	
	public uLink.HostData[] hostdata;

	public IEnumerator Start()
	{
		master_url = user_data.server_url+master_url;
	
		next_refresh=0;
		uLink.MasterServer.ClearHostList();
		hostdata = uLink.MasterServer.PollHostList();
		yield return new WaitForSeconds(2.5f);
		StartCoroutine(get_master_server());
	}

	/// <summary>
	/// On a failed request the first failure retries after 3 seconds and the second loads the
	/// "busy" level, since get_master_time only counts up here.
	/// </summary>
	public IEnumerator get_master_server()
	{
		WWWForm userForm = new WWWForm();
		userForm.AddField( "user_hash", user_data.user_hash);
		WWW user_data_WWW = new WWW(master_url, userForm);
		yield return user_data_WWW;
		print(user_data_WWW.text);
		if(string.IsNullOrEmpty(user_data_WWW.error))
		{
			// The reply is split on '/', so "a/b" gives two addresses; Split always returns at
			// least one element, so the random pick below has a valid range.
			user_data.master_server = user_data_WWW.text.Split("/"[0]);
			master_server = user_data.master_server;
			StartCoroutine(set_master_server());
		}
		else
		{
			get_master_time++;
			if(get_master_time>=2)
				Application.LoadLevel("busy");
			else
			{
				yield return new WaitForSeconds(3);
				reget_master_server();
			}
		}
	}

	public mainbar_ui mainbar_ui;
	public airfield_plane_manager airfield_plane_manager;
	public network_manager network_manager;
	public void reget_master_server()
	{
		StartCoroutine(get_master_server());
	}
	
	public IEnumerator set_master_server()
	{
		uLink.MasterServer.UnregisterHost();
		uLink.Network.Disconnect(1000);
	
		yield return new WaitForSeconds(0.5f);
		// The int overload of Random.Range excludes its maximum, so the index stays inside the
		// array.
		int master_server_num = Random.Range(0,user_data.master_server.Length);
		uLink.MasterServer.ipAddress = user_data.master_server[master_server_num];
		uLink.MasterServer.port = 23466;
		print("set master = "+user_data.master_server[master_server_num]);
	}
    
	public int get_master_time;
	public mask_effect mask_effect;
	/// <summary>
	/// Seconds left before the refresh button reappears; refresh_server sets it to 10.
	/// </summary>
	public float next_refresh;

	/// <summary>
	/// Lists are equal when they are the same array, or equal in length with each pair of elements
	/// equal under object.Equals; a null on only one side counts as different.
	/// </summary>
	static bool same_host_list(System.Array list_a, System.Array list_b)
	{
		if(list_a==list_b)
			return true;
		if(list_a==null || list_b==null)
			return false;
		if(list_a.Length!=list_b.Length)
			return false;
		for(int i = 0;i<list_a.Length;i++)
		{
			if(!object.Equals(list_a.GetValue(i), list_b.GetValue(i)))
				return false;
		}
		return true;
	}

	public void Update () 
	{
		if(next_refresh>0)
		{
			next_refresh-=Time.deltaTime;
		}
		else
		{
			if(!button_refresh.activeSelf)
			{
				button_refresh.SetActive(true);
				loading_text.SetActive(false);
			}
		}
		
		// Any change in the polled list replaces the cache and redraws the buttons, and loading
		// text is hidden once at least one host exists.
		if(!same_host_list(uLink.MasterServer.PollHostList(), hostdata))
		{
			hostdata=uLink.MasterServer.PollHostList();
			server_count = hostdata.Length;
			refresh_page();
			if(server_count!=0)
				loading_text.SetActive(false);
		}
		
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

		RaycastHit hit;

		if(Physics.Raycast(ray, out hit, 100)) 
		{
			if(Input.GetMouseButtonDown(0))
			{
				if(System.Array.IndexOf(button_server, hit.collider.gameObject)>=0)
					hit.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
				else if(hit.collider.gameObject==button_refresh)
					hit.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
				else if(hit.collider.gameObject==button_next)
					hit.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
				else if(hit.collider.gameObject==button_preves)
					hit.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			}
			// The press above set the scale to 0.9 only on the button that was hit, so releasing
			// over a different button finds scale 1 and does nothing.
			if(Input.GetMouseButtonUp(0))
			{
				if(System.Array.IndexOf(button_server, hit.collider.gameObject)>=0)
				{
					if(hit.transform.localScale.x==0.9f)
					{
						mainbar_ui.player_ready=false;
						this.mainbar_ui.close_all();
						this.mainbar_ui.player_close=true;
						this.airfield_plane_manager.plane_go();
						this.mask_effect.dark();
						for(int i =0;i<button_server.Length;i++)
						{
							if(hit.collider.gameObject==button_server[i])
							{
								// The button index is offset by the page start, e.g. button 2 with
								// server_view_num 4 joins host 6.
								this.network_manager.StartCoroutine(this.network_manager.connect_game(i+server_view_num));
								user_data.back_id = int.Parse(uLink.MasterServer.PollHostList()[i+server_view_num].comment);
								break;
							}
						}
					}
				}
				else if(hit.collider.gameObject==button_refresh)
				{
					if(hit.transform.localScale.x==0.9f)
						StartCoroutine(refresh_server());
				}
				else if(hit.collider.gameObject==button_next)
				{
					if(hit.transform.localScale.x==0.9f)
					{
						// With 10 hosts the start moves 0 to 4 to 8, and stops at 8 because 8 is
						// not below 6.
						if(server_view_num<server_count-4)
							server_view_num += 4;
						refresh_page();
					}
				}
				else if(hit.collider.gameObject==button_preves)
				{
					
					if(hit.transform.localScale.x==0.9f)
					{
						if(server_view_num>=4)
							server_view_num -= 4;
						refresh_page();
					}
				}
			}
		}
		
		// Runs after the release handling above, so every button returns to full size only once
		// its click has been checked.
		if(Input.GetMouseButtonUp(0))
			reset_button();
	}
	
	public void reset_button()
	{
		foreach(GameObject obj in button_server)
        	obj.transform.localScale = new Vector3(1, 1, 1);
        button_refresh.transform.localScale = new Vector3(1, 1, 1);
         button_next.transform.localScale = new Vector3(1, 1, 1);
         button_preves.transform.localScale = new Vector3(1, 1, 1);
	}
	
	public IEnumerator refresh_server()
	{
		next_refresh=10;
		uLink.MasterServer.ClearHostList();
		hostdata = uLink.MasterServer.PollHostList();
		server_view_num=0;
		server_count=0;
		refresh_page();
		loading_text.SetActive(true);
		button_refresh.SetActive(false);
		// Waits for the new master server to be set before the host list is cleared and requested
		// again.
		yield return StartCoroutine(set_master_server());
		yield return new WaitForSeconds(0.3f);
		uLink.MasterServer.ClearHostList();
		yield return new WaitForSeconds(0.2f);
		hostdata=uLink.MasterServer.PollHostList();
		server_count = hostdata.Length;
		server_view_num=0;
		refresh_page();
		yield return new WaitForSeconds(0.4f);
		uLink.MasterServer.RequestHostList(user_data.game_type);
		
		print("refresh server!");
	}
	
	public void refresh_page()
	{
		for(int i = 0;i<button_server.Length;i++)
        {
        	// Shows only as many buttons as hosts remain from the page start, e.g. 6 hosts from
        	// start 4 show buttons 0 and 1.
        	if(i<server_count-server_view_num)
        	{
        		
        		button_server[i].SetActive(true);
        		button_server_text[i].text = hostdata[i+server_view_num].gameName+"   "+hostdata[i+server_view_num].connectedPlayers+"/"+hostdata[i+server_view_num].playerLimit;
        	}
        	else
        	{
        		button_server[i].SetActive(false);
        	}
        }
	}

	/// <summary>
	/// A failed master connection triggers the same full refresh as the refresh button.
	/// </summary>
	public void uLink_OnFailedToConnectToMasterServer(uLink.NetworkConnectionError info)
	{ 
			StartCoroutine(refresh_server());
	}
}
