/*
 * Drives a chase camera and the touch, keyboard and gamepad controls for one locally controlled
 * plane. findplayer and findplayer_notime choose which object tagged "Player" to follow and cache
 * its plane_sys and ai_sys, and Update and LateUpdate read those cached references whenever player
 * is set. Update turns left-half touches into a clamped virtual stick and right-half touches into
 * button presses or boost. It maps keys and gamepad buttons to the same actions, writes the
 * resulting steering, fire and boost state into plane_sys, and eases the field of view. LateUpdate
 * then places the camera behind the player, or in front of it in view-back mode, and eases it
 * toward that spot.
 */
using UnityEngine;
using System.Collections;
[System.Serializable]
public class cam_sys : MonoBehaviour
{
    public string playertag;
    public GameObject player;
    /// <summary>
    /// Refilled by each player search with every object tagged "Player", and used only to pick the
    /// followed one.
    /// </summary>
    public GameObject[] all_player;
    /// <summary>
    /// Target camera position, recomputed every LateUpdate; the camera only eases toward it.
    /// </summary>
    public Vector3 cam_pos;
    public Vector3 cam_look;
    /// <summary>
    /// Distance behind the player: its sphere collider radius squared plus 0.5, so a radius of 2
    /// gives 4.5.
    /// </summary>
    public float cam_dis;
    /// <summary>
    /// Height above the player: radius times 0.8 plus 0.2, so a radius of 2 gives 1.8.
    /// </summary>
    public float cam_height;
    /// <summary>
    /// Virtual stick centre in screen pixels, set where a left-half touch begins and then drifted
    /// toward the finger each frame.
    /// </summary>
    public Vector2 move_org;
    /// <summary>
    /// Finger offset from move_org, clamped to plus or minus touch_range on each axis and divided
    /// by touch_range before it reaches plane_sys.
    /// </summary>
    public Vector2 move_dir;
    /// <summary>
    /// True while boost is requested; cleared when the touch or key ends or when all input stops.
    /// </summary>
    public bool addspeed;
    public plane_sys plane_sys;
    public GameObject wind;
    public GameObject sniper_button;
    public GameObject sniper_cancel_button;
    public GameObject sniper_fire_button;
    public GameObject viewback_button;
    /// <summary>
    /// Set by the view-back button and cleared when that touch ends; LateUpdate reads it to look
    /// backward.
    /// </summary>
    public bool viewback;
    /// <summary>
    /// While true, the fire spot fires the sniper shot, steering is cut to a fifth and the field of
    /// view narrows toward 30.
    /// </summary>
    public bool sniper_mode;
    public GameObject fire_button;
    /// <summary>
    /// Held-fire flag; while it is set, Update refreshes plane_sys.machinegun_firetime every frame.
    /// </summary>
    public bool fire;
    public ai_sys ai_sys;
    /// <summary>
    /// Stick radius in pixels, chosen from the screen height in Start.
    /// </summary>
    public float touch_range;
    /// <summary>
    /// Time of the last empty-area tap or space/button 7 press; a new one within 0.3 seconds counts
    /// as a double tap.
    /// </summary>
    public float first_touch_time;
    public bool same_button;
    /// <summary>
    /// Camera follow rate for LateUpdate, eased toward 6 normally and toward 1 while
    /// plane_sys.yanjingshe_time is positive.
    /// </summary>
    public float follow_speed;
    public GameObject shootgun_button;
    public float look_dis;
    
    public virtual void Start()
    {
        AudioListener.volume = 0.35f;
        fire = false;
        sniper_mode = false;
        addspeed = false;
        move_org = Vector3.zero;
        move_dir = Vector3.zero;
        // Wind particles stay off until Update sees a boost.
        wind.particleEmitter.emit = false;
        same_button = false;
        follow_speed = 6;
        // The sniper fire and cancel buttons start hidden and appear only in sniper mode.
        sniper_fire_button.SetActive(false);
        sniper_cancel_button.SetActive(false);
        var size = 0.0f;
        // The nested ifs pair like this. On iPhone, heights under 700 get a quarter-height button
        // and a fifth-height stick, and taller screens get a seventh and a tenth. Elsewhere,
        // heights under 500 get a quarter and a fifth, and taller screens a sixth and an eighth.
        // Screen.height is an int, so each division truncates before becoming a float; an iPhone
        // height of 640 gives size 160 and touch_range 128.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            if (Screen.height < 700)
            {
                size = Screen.height / 4;
                touch_range = Screen.height / 5;
            }
            else
            {
                size = Screen.height / 7;
                touch_range = Screen.height / 10;
            }
                    else if (Screen.height < 500)
            {
                size = Screen.height / 4;
                touch_range = Screen.height / 5;
            }
        else
        {
            size = Screen.height / 6;
            touch_range = Screen.height / 8;
        }
        // The buttons form a two-by-two block in the bottom-right corner: fire in the corner,
        // sniper above it, shotgun left of fire and view-back above shotgun, with pixelInset
        // measured in pixels from the bottom-left.
        fire_button.guiTexture.pixelInset = new Rect(Screen.width - size,0,size,size);
        sniper_button.guiTexture.pixelInset = new Rect(Screen.width - size,size,size,size);
        shootgun_button.guiTexture.pixelInset = new Rect(Screen.width - size * 2,0,size,size);
        viewback_button.guiTexture.pixelInset = new Rect(Screen.width - size * 2,size,size,size);
        // Sniper fire and cancel reuse the fire and sniper rectangles, and Update hit-tests only
        // fire_button and sniper_button, so taps on the sniper-mode buttons resolve through those
        // same rectangles.
        sniper_fire_button.guiTexture.pixelInset = fire_button.guiTexture.pixelInset;
        sniper_cancel_button.guiTexture.pixelInset = sniper_button.guiTexture.pixelInset;
    }
    
    /// <summary>
    /// Picks the player to follow without waiting, using the same selection as findplayer, and does
    /// nothing when no object carries the Player tag.
    /// </summary>
    public virtual void findplayer_notime()
    {
        all_player = GameObject.FindGameObjectsWithTag("Player");
        if (all_player.Length > 0)
        {
            if (player)
            {
                ai_sys = player.GetComponent("ai_sys") as ai_sys;
                // The current target is kept only when its AI is off and this peer owns it;
                // otherwise a new one is chosen.
                if (ai_sys.enabled || !((uLink.NetworkView)player.GetComponent(typeof(uLink.NetworkView))).isMine)
                {
                    // A random pick is the fallback when no candidate passes the test below, so
                    // with no local plane the camera watches a random one.
                    player = all_player[Random.Range(0,all_player.Length)];
                    foreach (GameObject candidate in all_player)
                    {
                        ai_sys = candidate.GetComponent("ai_sys") as ai_sys;
                        // && binds before ||, so a candidate needs its AI off and then either a
                        // connected network with this peer owning it, or a mission or help game;
                        // the first match wins.
                        if (!ai_sys.enabled)
                            if (uLink.Network.peerType != uLink.NetworkPeerType.Disconnected && ((uLink.NetworkView)candidate.GetComponent(typeof(uLink.NetworkView))).isMine || user_data.game_type == "mission" || user_data.game_type == "help")
                            {
                                player = candidate;
                                break;
                            }
                    }
                }
            }
            else
            {
                // With no target yet, the same search runs: a random fallback, then the first
                // matching candidate.
                player = all_player[Random.Range(0,all_player.Length)];
                foreach (GameObject candidate in all_player)
                {
                    ai_sys = candidate.GetComponent("ai_sys") as ai_sys;
                    if (!ai_sys.enabled)
                        if (uLink.Network.peerType != uLink.NetworkPeerType.Disconnected && ((uLink.NetworkView)candidate.GetComponent(typeof(uLink.NetworkView))).isMine || user_data.game_type == "mission" || user_data.game_type == "help")
                        {
                            player = candidate;
                            break;
                        }
                }
            }
            // The chosen object must carry plane_sys; its sniper_sys and shootgun_sys decide which
            // weapon buttons show.
            plane_sys = player.GetComponent("plane_sys") as plane_sys;
            if (plane_sys.sniper_sys)
                sniper_button.SetActive(true);
            else
                sniper_button.SetActive(false);
            if (plane_sys.shootgun_sys)
                shootgun_button.SetActive(true);
            else
                shootgun_button.SetActive(false);
            // The player's collider is read as a SphereCollider to size the camera offset.
            SphereCollider collider = player.collider as SphereCollider;
            cam_dis = collider.radius * collider.radius + 0.5f;
            cam_height = collider.radius * 0.8f + 0.2f;
            // ai_sys is read again because the search loop leaves it pointing at the last
            // candidate it checked.
            ai_sys = player.GetComponent("ai_sys") as ai_sys;
        }
    }
    
    /// <summary>
    /// Runs the same selection as findplayer_notime after waiting time_in seconds, as a coroutine;
    /// the escape key in Update starts it with 0.
    /// </summary>
    public virtual IEnumerator findplayer(float time_in)
    {
        yield return new WaitForSeconds(time_in);
        all_player = GameObject.FindGameObjectsWithTag("Player");
        if (all_player.Length > 0)
        {
            if (player)
            {
                ai_sys = player.GetComponent("ai_sys") as ai_sys;
                if (ai_sys.enabled || !((uLink.NetworkView)player.GetComponent(typeof(uLink.NetworkView))).isMine)
                {
                    player = all_player[Random.Range(0,all_player.Length)];
                    foreach (GameObject candidate in all_player)
                    {
                        ai_sys = candidate.GetComponent("ai_sys") as ai_sys;
                        if (!ai_sys.enabled)
                            if (uLink.Network.peerType != uLink.NetworkPeerType.Disconnected && ((uLink.NetworkView)candidate.GetComponent(typeof(uLink.NetworkView))).isMine || user_data.game_type == "mission" || user_data.game_type == "help")
                            {
                                player = candidate;
                                break;
                            }
                    }
                }
            }
            else
            {
                player = all_player[Random.Range(0,all_player.Length)];
                foreach (GameObject candidate in all_player)
                {
                    ai_sys = candidate.GetComponent("ai_sys") as ai_sys;
                    if (!ai_sys.enabled)
                        if (uLink.Network.peerType != uLink.NetworkPeerType.Disconnected && ((uLink.NetworkView)candidate.GetComponent(typeof(uLink.NetworkView))).isMine || user_data.game_type == "mission" || user_data.game_type == "help")
                        {
                            player = candidate;
                            break;
                        }
                }
            }
            plane_sys = player.GetComponent("plane_sys") as plane_sys;
            if (plane_sys.sniper_sys)
                sniper_button.SetActive(true);
            else
                sniper_button.SetActive(false);
            if (plane_sys.shootgun_sys)
                shootgun_button.SetActive(true);
            else
                shootgun_button.SetActive(false);
            SphereCollider collider = player.collider as SphereCollider;
            cam_dis = collider.radius * collider.radius + 0.5f;
            cam_height = collider.radius * 0.8f + 0.2f;
            ai_sys = player.GetComponent("ai_sys") as ai_sys;
        }
    }
    
    public virtual void Update()
    {
        // Escape forces an immediate re-pick of the followed player.
        if (Input.GetKeyDown("escape"))
            StartCoroutine(findplayer(0));
        // Input is handled only for a plane this peer owns or, in mission and help games, for any
        // plane whose AI is off.
        if (player)
            if (((uLink.NetworkView)player.GetComponent(typeof(uLink.NetworkView))).isMine || !ai_sys.enabled && user_data.game_type == "mission"
                || !ai_sys.enabled && user_data.game_type == "help")
            {
                // A crashed or AI-driven plane takes no input here; the branches after this block
                // handle those cases.
                if (!plane_sys.crash && !ai_sys.enabled)
                {
                    // In help games, input waits until help_fight.wait_action is set.
                    if (user_data.game_type != "help" || help_fight.wait_action)
                    {
                        for (int i = 0; i < Input.touchCount; ++i)
                        {
                            // Each touch is routed by screen half: the left half drives the stick,
                            // and the right half handles buttons and boost.
                            if (Input.touches[i].position.x < Screen.width / 2)
                            {
                                if (Input.touches[i].phase == TouchPhase.Began)
                                    move_org = Input.touches[i].position;
                                // move_org follows the finger slowly, at half of deltaTime per
                                // frame, so a held offset shrinks over time and the stick
                                // recentres under a resting finger.
                                move_org = Vector2.Lerp(move_org,Input.touches[i].position,Time.deltaTime * 0.5f);
                                move_dir = Input.touches[i].position - move_org;
                                // Example: with touch_range 128, a finger 200 px right of move_org
                                // clamps x to 128, which later becomes a full steer of 1.
                                if (move_dir.x > touch_range)
                                    move_dir.x = touch_range;
                                else if (move_dir.x < - touch_range)
                                    move_dir.x = - touch_range;
                                if (move_dir.y > touch_range)
                                    move_dir.y = touch_range;
                                else if (move_dir.y < - touch_range)
                                    move_dir.y = - touch_range;
                                // Lifting the finger zeroes the stick; the tutorial flag below is
                                // set only when help_fight is on the matching step.
                                if (Input.touches[i].phase == TouchPhase.Ended)
                                {
                                    move_org = Vector2.zero;
                                    move_dir = Vector2.zero;
                                    if (user_data.game_type == "help" && help_fight.help_text_id == 4 && help_fight.action_done == false)
                                        help_fight.action_done = true;
                                }
                            }
                            else
                            {
                                // Buttons act only in the Began phase; every button returns to
                                // resting grey before the pressed one is darkened.
                                if (Input.touches[i].phase == TouchPhase.Began)
                                {
                                    fire_button.guiTexture.color = new Color(0.5f,0.5f,0.5f,0.5f);
                                    sniper_button.guiTexture.color = new Color(0.5f,0.5f,0.5f,0.5f);
                                    shootgun_button.guiTexture.color = new Color(0.5f,0.5f,0.5f,0.5f);
                                    sniper_fire_button.guiTexture.color = new Color(0.5f,0.5f,0.5f,0.5f);
                                    sniper_cancel_button.guiTexture.color = new Color(0.5f,0.5f,0.5f,0.5f);
                                    viewback_button.guiTexture.color = new Color(0.5f,0.5f,0.5f,0.5f);
                                    // Hit tests run in a fixed order and only the first match
                                    // acts; in sniper mode this rectangle is also where the sniper
                                    // fire button sits.
                                    if (fire_button.guiTexture.HitTest(Input.touches[i].position))
                                    {
                                        if (sniper_mode == false)
                                        {
                                            fire = true;
                                            fire_button.guiTexture.color = new Color(0.3f,0.3f,0.3f,0.5f);
                                            if (user_data.game_type == "help" && help_fight.help_text_id == 29 && help_fight.action_done == false)
                                                help_fight.action_done = true;
                                        }
                                        else
                                        {
                                            // In sniper mode this tap fires the sniper shot and
                                            // restores the normal buttons, showing the sniper and
                                            // shotgun buttons only if the plane has those systems.
                                            if (user_data.game_type == "help" && help_fight.help_text_id == 42 && help_fight.action_done == false)
                                                help_fight.action_done = true;
                                            plane_sys.sniper_fire();
                                            sniper_mode = false;
                                            sniper_cancel_button.SetActive(false);
                                            sniper_fire_button.SetActive(false);
                                            if (plane_sys.sniper_sys)
                                                sniper_button.SetActive(true);
                                            if (plane_sys.shootgun_sys)
                                                shootgun_button.SetActive(true);
                                            fire_button.SetActive(true);
                                            viewback_button.SetActive(true);
                                            sniper_fire_button.guiTexture.color = new Color(0.3f,0.3f,0.3f,0.5f);
                                        }
                                    }
                                    else if (sniper_button.guiTexture.HitTest(Input.touches[i].position))
                                    {
                                        // In sniper mode the sniper rectangle works as cancel.
                                        if (sniper_mode)
                                        {
                                            sniper_mode = false;
                                            sniper_cancel_button.SetActive(false);
                                            sniper_fire_button.SetActive(false);
                                            if (plane_sys.sniper_sys)
                                                sniper_button.SetActive(true);
                                            if (plane_sys.shootgun_sys)
                                                shootgun_button.SetActive(true);
                                            fire_button.SetActive(true);
                                            viewback_button.SetActive(true);
                                            sniper_cancel_button.guiTexture.color = new Color(0.3f,0.3f,0.3f,0.5f);
                                        }
                                        else
                                        {
                                            // Entering sniper mode needs a sniper system with
                                            // reload at or below 0 and the plane body's local X
                                            // angle at 80 degrees or more; otherwise the tap only
                                            // darkens the button.
                                            if (plane_sys.sniper_sys && plane_sys.sniper_sys.sniper_reload <= 0)
                                                if (plane_sys.plane_body.transform.localEulerAngles.x >= 80)
                                                {
                                                    sniper_mode = true;
                                                    sniper_button.SetActive(false);
                                                    shootgun_button.SetActive(false);
                                                    fire_button.SetActive(false);
                                                    viewback_button.SetActive(false);
                                                    sniper_cancel_button.SetActive(true);
                                                    sniper_fire_button.SetActive(true);
                                                    if (user_data.game_type == "help" && help_fight.help_text_id == 38 && help_fight.action_done == false)
                                                        help_fight.action_done = true;
                                                }
                                            sniper_button.guiTexture.color = new Color(0.3f,0.3f,0.3f,0.5f);
                                        }
                                        // Using the sniper button also ends any boost request.
                                        if (addspeed)
                                            addspeed = false;
                                    }
                                    else if (shootgun_button.guiTexture.HitTest(Input.touches[i].position))
                                    {
                                        // The shotgun fires only outside sniper mode, but the
                                        // button darkens either way.
                                        if (sniper_mode == false)
                                        {
                                            plane_sys.shootgun_fire();
                                            if (user_data.game_type == "help" && help_fight.help_text_id == 47 && help_fight.action_done == false)
                                                help_fight.action_done = true;
                                        }
                                        shootgun_button.guiTexture.color = new Color(0.3f,0.3f,0.3f,0.5f);
                                    }
                                    else if (viewback_button.guiTexture.HitTest(Input.touches[i].position))
                                    {
                                        if (sniper_mode == false)
                                            viewback = true;
                                        viewback_button.guiTexture.color = new Color(0.3f,0.3f,0.3f,0.5f);
                                    }
                                    else
                                    {
                                        // A tap outside every button within 0.3 seconds of the
                                        // last one calls do_yanjingshe(1) and leaves sniper mode;
                                        // a slower tap calls do_yanjingshe(0). Example: taps at
                                        // 5.0 and 5.2 s give 1, while taps at 5.0 and 5.5 s give
                                        // 0.
                                        if (Time.time - first_touch_time < 0.3f)
                                        {
                                            plane_sys.do_yanjingshe(1);
                                            if (sniper_mode)
                                            {
                                                sniper_mode = false;
                                                sniper_cancel_button.SetActive(false);
                                                sniper_fire_button.SetActive(false);
                                                if (plane_sys.sniper_sys)
                                                    sniper_button.SetActive(true);
                                                if (plane_sys.shootgun_sys)
                                                    shootgun_button.SetActive(true);
                                                fire_button.SetActive(true);
                                                viewback_button.SetActive(true);
                                            }
                                        }
                                        else
                                            plane_sys.do_yanjingshe(0);
                                        // Outside sniper mode the same tap also starts boost.
                                        first_touch_time = Time.time;
                                        if (sniper_mode == false)
                                        {
                                            addspeed = true;
                                            plane_sys.do_addspeed(0.2f);
                                        }
                                    }
                                }
                                // This runs in every phase, so a finger held on the right half
                                // away from all four buttons keeps boost requested each frame.
                                if (sniper_mode == false && viewback == false)
                                    if (!fire_button.guiTexture.HitTest(Input.touches[i].position) && 
                                        !sniper_button.guiTexture.HitTest(Input.touches[i].position) && 
                                        !shootgun_button.guiTexture.HitTest(Input.touches[i].position) && 
                                        !viewback_button.guiTexture.HitTest(Input.touches[i].position))
                                    {
                                        addspeed = true;
                                        plane_sys.do_addspeed(0.2f);
                                    }
                                // Lifting any right-half finger clears fire, boost and view-back
                                // for all touches and resets every button colour.
                                if (Input.touches[i].phase == TouchPhase.Ended)
                                {
                                    fire = false;
                                    addspeed = false;
                                    viewback = false;
                                    plane_sys.addspeed = false;
                                    fire_button.guiTexture.color = new Color(0.5f,0.5f,0.5f,0.5f);
                                    sniper_button.guiTexture.color = new Color(0.5f,0.5f,0.5f,0.5f);
                                    shootgun_button.guiTexture.color = new Color(0.5f,0.5f,0.5f,0.5f);
                                    sniper_fire_button.guiTexture.color = new Color(0.5f,0.5f,0.5f,0.5f);
                                    sniper_cancel_button.guiTexture.color = new Color(0.5f,0.5f,0.5f,0.5f);
                                    viewback_button.guiTexture.color = new Color(0.5f,0.5f,0.5f,0.5f);
                                    if (user_data.game_type == "help" && help_fight.help_text_id == 7 && help_fight.action_done == false)
                                        help_fight.action_done = true;
                                }
                            }
                        }
                    }
                    // With no touches and no keys held, firing, boost and the stick are cleared so
                    // nothing stays latched.
                    if (Input.touchCount == 0 && !Input.anyKey)
                    {
                        fire = false;
                        addspeed = false;
                        move_org = Vector2.zero;
                        move_dir = Vector2.zero;
                    }
                    // k or gamepad button 0 toggles sniper mode under the same reload and angle
                    // rules as the touch button, but leaves the on-screen buttons as they are.
                    if (Input.GetKeyDown(KeyCode.JoystickButton0) || Input.GetKeyDown("k"))
                    {
                        if (sniper_mode)
                            sniper_mode = false;
                        else if (plane_sys.sniper_sys)
                            if (plane_sys.sniper_sys.sniper_reload <= 0)
                                if (plane_sys.plane_body.transform.localEulerAngles.x >= 80)
                                    sniper_mode = true;
                        if (addspeed)
                            addspeed = false;
                    }
                    // l or button 3 fires the shotgun, or the sniper shot in sniper mode.
                    if (Input.GetKeyDown(KeyCode.JoystickButton3) || Input.GetKeyDown("l"))
                        if (sniper_mode == false)
                            plane_sys.shootgun_fire();
                        else
                        {
                            plane_sys.sniper_fire();
                            sniper_mode = false;
                        }
                    // j or button 1 holds the machine gun, or fires the sniper shot in sniper
                    // mode; releasing it clears fire.
                    if (Input.GetKeyDown(KeyCode.JoystickButton1) || Input.GetKeyDown("j"))
                        if (sniper_mode == false)
                            fire = true;
                        else
                        {
                            plane_sys.sniper_fire();
                            sniper_mode = false;
                        }
                    if (Input.GetKeyUp(KeyCode.JoystickButton1) || Input.GetKeyUp("j"))
                        fire = false;
                    // Space or button 7 repeats the empty-area tap logic and shares
                    // first_touch_time with touches, so a tap followed by a keypress within 0.3
                    // seconds also counts as a double.
                    if (Input.GetKeyDown(KeyCode.JoystickButton7) || Input.GetKeyDown("space"))
                    {
                        if (Time.time - first_touch_time < 0.3f)
                        {
                            plane_sys.do_yanjingshe(1);
                            if (sniper_mode)
                            {
                                sniper_mode = false;
                                sniper_cancel_button.SetActive(false);
                                sniper_fire_button.SetActive(false);
                                if (plane_sys.sniper_sys)
                                    sniper_button.SetActive(true);
                                if (plane_sys.shootgun_sys)
                                    shootgun_button.SetActive(true);
                                fire_button.SetActive(true);
                                viewback_button.SetActive(true);
                            }
                        }
                        else
                            plane_sys.do_yanjingshe(0);
                        first_touch_time = Time.time;
                        if (sniper_mode == false)
                        {
                            addspeed = true;
                            plane_sys.do_addspeed(0.2f);
                        }
                    }
                    // Holding the key keeps boost requested every frame; releasing it clears boost
                    // here and on plane_sys.
                    if (Input.GetKey(KeyCode.JoystickButton7) || Input.GetKey("space"))
                        if (sniper_mode == false)
                        {
                            addspeed = true;
                            plane_sys.do_addspeed(0.2f);
                        }
                    if (Input.GetKeyUp(KeyCode.JoystickButton7) || Input.GetKeyUp("space"))
                    {
                        addspeed = false;
                        plane_sys.addspeed = false;
                    }
                    if (sniper_mode == false)
                    {
                        // Setting machinegun_firetime to 0.2 on every frame that fire holds keeps
                        // it refreshed.
                        if (fire)
                            plane_sys.machinegun_firetime = 0.2f;
                        // Boost widens the view toward 90 and starts the wind only if
                        // plane_sys.yanjingshe_time is not positive and the plane still has
                        // energy.
                        if (addspeed && plane_sys.yanjingshe_time <= 0 && !plane_sys.plane_out_enegy)
                        {
                            camera.fieldOfView = Mathf.Lerp(camera.fieldOfView,90,Time.deltaTime * 2);
                            if (!wind.particleEmitter.emit)
                                wind.particleEmitter.emit = true;
                        }
                        else
                        {
                            // The view returns to 70 slowly while above 70.5, then at 15 times
                            // deltaTime once close, so it settles quickly at the end.
                            if (camera.fieldOfView > 70.5f)
                                camera.fieldOfView = Mathf.Lerp(camera.fieldOfView,70,Time.deltaTime);
                            else
                                camera.fieldOfView = Mathf.Lerp(camera.fieldOfView,70,Time.deltaTime * 15);
                            if (wind.particleEmitter.emit)
                                wind.particleEmitter.emit = false;
                        }
                        // Touch steering is divided by touch_range so each axis lies in -1 to 1;
                        // for example, move_dir (64, -128) with range 128 gives (0.5, -1). Without
                        // touches, the Horizontal and Vertical axes are used.
                        if (Input.touchCount > 0)
                            plane_sys.move_dir = move_dir / touch_range;
                        else
                            plane_sys.move_dir = new Vector2(Input.GetAxis("Horizontal"),Input.GetAxis("Vertical"));
                    }
                    else
                    {
                        if (wind.particleEmitter.emit)
                            wind.particleEmitter.emit = false;
                        // Sniper mode zooms toward 30 degrees and cuts steering to a fifth, so the
                        // same (64, -128) gives (0.1, -0.2).
                        camera.fieldOfView = Mathf.Lerp(camera.fieldOfView,30,Time.deltaTime * 5);
                        if (Input.touchCount > 0)
                            plane_sys.move_dir = move_dir * 0.2f / touch_range;
                        else
                            plane_sys.move_dir = new Vector2(Input.GetAxis("Horizontal"),Input.GetAxis("Vertical")) * 0.2f;
                    }
                    // While plane_sys.been_hit is positive, the camera is jolted at random by up
                    // to 27.1 units per second along its own up and right axes, and LateUpdate
                    // eases it back.
                    if (plane_sys.been_hit > 0)
                    {
                        transform.Translate(transform.up * Random.Range(-27.1f,27.1f) * Time.deltaTime, Space.World);
                        transform.Translate(transform.right * Random.Range(-27.1f,27.1f) * Time.deltaTime, Space.World);
                    }
                }
                else if (ai_sys.enabled)
                    camera.fieldOfView = Mathf.Lerp(camera.fieldOfView,70,Time.deltaTime);
                // A crash clears boost and sniper mode, stops the wind and eases the view back to
                // 70.
                if (plane_sys.crash)
                {
                    addspeed = false;
                    sniper_mode = false;
                    if (wind.particleEmitter.emit)
                        wind.particleEmitter.emit = false;
                    camera.fieldOfView = Mathf.Lerp(camera.fieldOfView,70,Time.deltaTime);
                }
            }
    }
    
    /// <summary>
    /// Runs after Update, so the camera follows the player's movement from this frame.
    /// </summary>
    public virtual void LateUpdate()
    {
        if (player)
        {
            // Holding o, or having the view-back flag set outside sniper mode, puts the camera in
            // front of the player by 1.1 times cam_dis plus 3 and aims it 300 units behind.
            // Otherwise it sits cam_dis behind and cam_height up, aiming 300 units ahead.
            if ((Input.GetKey("o") || viewback) && sniper_mode == false)
            {
                cam_pos = player.transform.position + player.transform.forward * cam_dis * 1.1f + player.transform.forward * 3 + player.transform.up * cam_height;
                transform.LookAt(player.transform.position - player.transform.forward * 300);
            }
            else
            {
                cam_pos = player.transform.position - player.transform.forward * cam_dis + player.transform.up * cam_height;
                transform.LookAt(player.transform.position + player.transform.forward * 300);
            }
            // While yanjingshe_time is positive, the follow rate drops toward 1, so the camera
            // lags and the plane pulls away; look_dis eases toward 15 then and toward 50
            // otherwise.
            if (plane_sys.yanjingshe_time <= 0)
            {
                follow_speed = Mathf.Lerp(follow_speed,6,Time.deltaTime * 3);
                look_dis = Mathf.Lerp(look_dis,50,Time.deltaTime * 0.3f);
            }
            else
            {
                follow_speed = Mathf.Lerp(follow_speed,1,Time.deltaTime * 3);
                look_dis = Mathf.Lerp(look_dis,15,Time.deltaTime * 7);
            }
            // Each frame the camera covers deltaTime times follow_speed of the gap; at 60 fps and
            // speed 6 that is a tenth. Its aim was already set from its current position above.
            transform.position = Vector3.Lerp(transform.position,cam_pos,Time.deltaTime * follow_speed);
        }
    }
    
    /// <summary>
    /// Schedules findplayer_notime to run every 3 seconds, starting 20 seconds after the call.
    /// </summary>
    public virtual void Main()
    {
        InvokeRepeating("findplayer_notime",20,3);
    }
    
}
