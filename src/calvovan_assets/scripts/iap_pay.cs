/*
 * Buys a product through app_store.store and, only when that succeeds, posts it with the user's
 * credentials to pay_url, which gets the server url prefixed in Start, then prints the reply.
 */
using UnityEngine;
using System.Collections;

public class iap_pay : MonoBehaviour
{
	public string pay_url;

	public void Start()
	{
		pay_url = user_data.server_url + pay_url;
	}

	public IEnumerator pay(string product)
	{
		if (!app_store.store.buy(product))
		{
			print("not paid: " + product);
			yield break;
		}
		WWWForm userForm = new WWWForm();
		userForm.AddField("user_name", user_data.user_name);
		userForm.AddField("user_pw", user_data.user_pw);
		userForm.AddField("user_hash", user_data.user_hash);
		userForm.AddField("user_id", user_data.user_id);
		userForm.AddField("product", product);
		WWW pay_www = new WWW(pay_url, userForm);
		yield return pay_www;
		print(pay_www.text);
	}
}
