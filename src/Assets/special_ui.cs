/*
 * Shows a panel to players whose paid status, checked once at Start by check_paid, came back as
 * not paid; experience and a PlayerPrefs counter also gate the panel, and either of its buttons
 * hides it and zeroes that counter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



[System.Serializable]
public class special_ui : MonoBehaviour
{
	public string check_paid_url; 
	public GameObject special_panel;
	public player_ui player_ui;
	public GameObject confirm_button;
	public GameObject cancel_button;
	
	public void Start()
	{
         Color now_color = special_panel.renderer.material.color;
	     now_color.a = 0.75f;
	     special_panel.renderer.material.color = now_color;
	     
	     not_paid=false;
	     check_paid_url = user_data.server_url+check_paid_url;
	     
		StartCoroutine(check_paid());
	}

	public bool not_paid;
	public void check()
	{
		// The panel shows only when all three hold, e.g. user_exp 5, counter 5 and a "nopaid"
		// reply; each showing adds one to the counter.
		if(player_ui.user_exp>=5&&PlayerPrefs.GetInt("special")>=5 && not_paid)
		{
			special_panel.SetActive(true);
			PlayerPrefs.SetInt("special",PlayerPrefs.GetInt("special")+1);
		}
	}

	public iap_pay iap_pay;
	
	public IEnumerator check_paid()
	{
		WWWForm userForm = new WWWForm();
        userForm.AddField( "user_name", user_data.user_name);
		userForm.AddField( "user_hash", user_data.user_hash);
		WWW user_data_WWW = new WWW(check_paid_url, userForm);
		yield return user_data_WWW;
		print(user_data_WWW.text);
		if(string.IsNullOrEmpty(user_data_WWW.error))
		{
			// Any other reply or a failed request leaves not_paid false, so check never shows the
			// panel.
			if(user_data_WWW.text=="nopaid")
				not_paid=true;
		}
	}

	public void Update () 
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

		RaycastHit hit;
		
		if(Physics.Raycast(ray, out hit, 100)) 
		{
			if(Input.GetMouseButtonUp(0))
			{
				if(hit.collider.gameObject==confirm_button)
				{
					special_panel.SetActive(false);
					// Confirm and cancel act alike: each hides the panel and zeroes the counter
					// that check reads.
					PlayerPrefs.SetInt("special",0);
				}
				else if(hit.collider.gameObject==cancel_button)
				{
					special_panel.SetActive(false);
					PlayerPrefs.SetInt("special",0);
				}
				
			}
		}
	}

	public void Main()
	{
		// check runs 2 seconds after Main is called, then every 5 seconds.
		InvokeRepeating("check",2,5);
	}
}
