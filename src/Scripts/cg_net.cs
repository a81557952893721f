/*
 * Runs the start screen's server check. After a 3-second pause it posts this build's hash, version
 * and platform to the version endpoint. It then either waits for a tap to continue, sends the
 * player to an update scene, or goes to a busy scene after two failed requests. ready links the
 * steps: checkversion sets it, shake blinks the prompt while it is set, and the first tap clears
 * it before go_login.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[Serializable]
public class cg_net : MonoBehaviour {
  public String check_version_url;
  public int check_time;
  public bool ready;
  public GameObject info;
  public TextMesh info_text;
  public mask_effect mask_effect;
  
  public virtual IEnumerator Start () {
    // The field holds a path on entry and becomes the full address here, so Start must run before
    // checkversion.
    check_version_url = user_data.server_url+check_version_url;
    ready = false;
    check_time = 0;
    user_data.user_name = null;
    user_data.user_pw = null;
    user_data.user_last_login = null;
    info.SetActive(false);
     
    yield return new WaitForSeconds(3);
     
    info.SetActive(true);
    info_text.text = "CONNECTING SERVER...";
    StartCoroutine(checkversion());
  }
  
  public virtual void Update () {
    if (ready && Input.GetMouseButtonDown(0)) {
      // Cleared first so that more taps during the fade do not start go_login again.
      ready = false;
      StartCoroutine(go_login());
    }
     
     
  }
  
  public virtual IEnumerator go_login () {
    this.mask_effect.dark();
    info.SetActive(false);
     
    yield return new WaitForSeconds (1.5f);
    // GetInt returns 0 for a key never stored, so first-time players go to help_choose.
    if (PlayerPrefs.GetInt("help")==0) {
      loading.levelname = "help_choose";
      Application.LoadLevel("loading");
    }else {
      loading.levelname = "login";
      Application.LoadLevel("loading");
    }
  }
  
  public virtual IEnumerator checkversion () {
    yield return new WaitForSeconds(1);
    WWWForm userForm = new WWWForm();
    userForm.AddField("user_hash", user_data.user_hash);
    userForm.AddField("user_version", user_data.user_version);
    if (Application.platform == RuntimePlatform.IPhonePlayer) {
      userForm.AddField("user_platform", "ios");
    }else if (Application.platform == RuntimePlatform.Android) {
      userForm.AddField("user_platform", "android");
    }else {
      userForm.AddField("user_platform", "other");
    }
    
    WWW user_data_WWW = new WWW(this.check_version_url, userForm);
    yield return user_data_WWW;
    if (String.IsNullOrEmpty(user_data_WWW.error)) {
      check_time = 0;
      if (user_data_WWW.text == "ok") {
        ready = true;
      }else {
        // Any reply other than "ok" is taken as the update address.
        user_data.update_url = user_data_WWW.text;
        Application.LoadLevel("update");
      }
      print(user_data_WWW.text);
    }else {
      // check_time resets on success, so two consecutive failures, three seconds apart, lead to
      // the busy scene.
      check_time++;
      if (check_time >= 2) {
        Application.LoadLevel("busy");
      }else {
        yield return new WaitForSeconds(3);
        recheck_version();
      }
      print("server is busy");
    }
  }
  
  public virtual void recheck_version () {
    StartCoroutine(checkversion());
  }
  
  public virtual void shake () {
    if (ready) {
      if (info_text.text == String.Empty) {
        info_text.text = "TOUCH SCREEN TO SKIP";
      }else {
        info_text.text = String.Empty;
      }   
    
    }
     
  }
  
  public virtual void Main () {
    InvokeRepeating("shake", 3, 0.5f);
  }
}
