using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using System.Runtime.InteropServices;

//-------------------------------------------------------------------------
// Globals Variables - basic resolution 1280x720
//-------------------------------------------------------------------------
public class vplayer : MonoBehaviour {
    //---------v1.1 COPIED FROM WEBM-------------------------
    private int setFrame;
    //this should keep different texts from overwriting one another
    private string input;
    private string last_base_layer;
    public string animationname;

    //-------------------------------------------
    //---- World/Screen positioning -------------
    //-------------------------------------------

    //for placing things in pixel coordinates
    public GameObject video_screen;
    public GameObject base_layer_video;
    public GameObject textPartPrefab;
    public GameObject blinkPreFab;

	public bool removeVideo;
	
	 private float minX;
    private float maxY;
    private float pixelHeight;
    private float pixelWidth;
    private float worldHeight;
    private float worldWidth;
    private Vector2 edgeVector;
    //to convert memes to pixels per unit when they're screenshots of the same size
    private float pixPerUnitWindow;

    //-------------------
    //done with screen space globals
    //-------------------

    public GameObject base_layer_B;
    public VideoPlayer base_layer_B_vid;
    public GameObject base_layer_A;
    public VideoPlayer base_layer_A_vid;
    public GameObject splash_layer_A;
    public VideoPlayer splash_layer_A_vid;
    public GameObject splash_layer_B;
    public VideoPlayer splash_layer_B_vid;
    public bool ignoreMove;
	
	public Camera MainCamera;
	public Camera Camera3D;


    //---v1.1 NEW STUFF OR MODIFIED -------------
    //---variables created/copied from WEBM gameMode project
    //------------------------------------------
    //---NOT pinballmc specific variables -------
    //------------------------------------------
    public pinballController pinball;

    //---------------------------------------------
    //-----------MISC GLOBAL VARS------------------
    //---------------------------------------------
    public ushort current_splash_layer;
    public int which_overlay_current; //for base video control

    public int splashPriority;
    //---loading?---
    public bool splash_B_loading;
    public bool splash_A_loading;

    //--- playing ---
    public bool splash_B_playing;
    public bool splash_A_playing;

    public bool splashPlaying; //this is true when A or B overlay is playing/loading
    public double splash_A_length;
    public double splash_B_length;

    public bool base_video_paused;
    public ushort current_base_layer;

    public bool base_B_loading;
    public bool base_A_loading;
    public bool base_B_prepared;
    public bool base_A_prepared;

    //time intervals
    public bool splashOverlap;
    public double splashOverlapTime;

    public bool updateUnderA;
    public bool updateUnderB;
	
	//---------------------------
	//----EXTRAS-----------------
	//---------------------------
	public logoutput logLink;

    //-------------------------------------------------------
    // START
    //-------------------------------------------------------

    private int splashCount;
    private int baseCount;
    void Start() {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

        EnableTargetCamera(MainCamera);

        //---V1.9 checking if linux
        if (System.Runtime.InteropServices.RuntimeInformation
              .IsOSPlatform(OSPlatform.Linux)) {
            sendTCPdebug = false;
        }
        //--- make sure fps is 30
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 30;

        //--- get current dimensions in pixels
        edgeVector = Camera.main.ViewportToWorldPoint(new Vector2(1, 1));

        worldWidth = Math.Abs(edgeVector.x) * 2;
        worldHeight = Math.Abs(edgeVector.y) * 2;
        pixelWidth = Camera.main.pixelWidth;
        pixelHeight = Camera.main.pixelHeight;

        Debug.Log("___________(world units)___WORLD EDGE X: " + edgeVector.x + " WORLD EDGE Y: " + edgeVector.y);
        Debug.Log("___________(world units)___WORLD WIDTH: " + worldWidth + " WORLD HEIGHT: " + worldHeight);
        Debug.Log("___________(pixels)________CAMERA WIDTH: " + pixelWidth + " CAMERA HEIGHT: " + pixelHeight + " " + "pixels");

        minX = edgeVector.x - worldWidth;
        maxY = edgeVector.y;

        pixPerUnitWindow = 	pixelHeight / worldHeight;

        Debug.Log("___________________PIXELS PER UNIT GLOBAL: " + pixPerUnitWindow );

        //--- for handling 4k, etc
        if (pixelWidth != 1280) {
            xScale = pixelWidth / 1280;
            yScale = pixelHeight / 720;
            Debug.Log("___________________SCREEN IS NOT 1280x720, CHANGING SCALE FACTOR TO: xScale = " + xScale + " yScale = " + yScale);
        }

        //------------------------------
        //---Setup global video players 
        //------------------------------

        base_layer_A = GameObject.Find("base_layer_A");
        base_layer_B = GameObject.Find("base_layer_B");
        splash_layer_A = GameObject.Find("splash_layer_A");
        splash_layer_B = GameObject.Find("splash_layer_B");

        base_layer_A_vid = base_layer_A.GetComponent<VideoPlayer>();
        base_layer_B_vid = base_layer_B.GetComponent<VideoPlayer>();
        splash_layer_A_vid = splash_layer_A.GetComponent<VideoPlayer>();
        splash_layer_B_vid = splash_layer_B.GetComponent<VideoPlayer>();

        //------------------------------
        //---initialize pinball stuff 
        //------------------------------

        pinball = new pinballController();

       if(pinball.hardware_connected) {
            pinball.display.baseText("base_layer_B", 640, 360, 0, 0f, -100, 8f, "boot_statusA", "center", pinball.TCMoffwhite, "LOADING AUDIO", "TCM_1", 0, ushort.MaxValue, false, false, false, 0, "appendText_DH_flat");
            pinball.display.baseText("base_layer_B", 440, 460, 0, 0f, -100, 5f, "sfx_text", "center", pinball.TCMoffwhite, "SFX:", "TCM_1", 0, ushort.MaxValue, false, false, false, 0, "appendText_DH_flat");
            pinball.display.baseText("base_layer_B", 440, 530, 0, 0f, -100, 5f, "sfx_count", "center", pinball.TCMoffwhite, " ", "TCM_1", 0, ushort.MaxValue, false, false, false, 0, "appendText_DH_flat");
            pinball.display.baseText("base_layer_B", 640, 460, 0, 0f, -100, 5f, "voice_text", "center", pinball.TCMoffwhite, "VOICE:", "TCM_1", 0, ushort.MaxValue, false, false, false, 0, "appendText_DH_flat");
            pinball.display.baseText("base_layer_B", 640, 530, 0, 0f, -100, 5f, "voice_count", "center", pinball.TCMoffwhite, " ", "TCM_1", 0, ushort.MaxValue, false, false, false, 0, "appendText_DH_flat");
            pinball.display.baseText("base_layer_B", 840, 460, 0, 0f, -100, 5f, "music_text", "center", pinball.TCMoffwhite, "MUSIC:", "TCM_1", 0, ushort.MaxValue, false, false, false, 0, "appendText_DH_flat");
            pinball.display.baseText("base_layer_B", 840, 530, 0, 0f, -100, 5f, "music_count", "center", pinball.TCMoffwhite, " ", "TCM_1", 0, ushort.MaxValue, false, false, false, 0, "appendText_DH_flat");
        } else {
            pinball.display.baseText("base_layer_B", 640, 360, 0, 0f, -100, 8f, "boot_statusA", "center", pinball.TCMoffwhite, "HARDWARE CONNECTION ISSUE", "TCM_1", 0, ushort.MaxValue, false, false, false, 5, "appendText_DH_flat");
            pinball.display.baseText("base_layer_B", 640, 460, 0, 0f, -100, 6f, "boot_statusB", "center", pinball.TCMoffwhite, "CHECK WARDEN POWER", "TCM_1", 0, ushort.MaxValue, false, false, false, 0, "appendText_DH_flat");
            pinball.display.baseText("base_layer_B", 640, 530, 0, 0f, -100, 6f, "boot_statusC", "center", pinball.TCMoffwhite, "CHECK COMPUTER->USB CABLE->WARDEN", "TCM_1", 0, ushort.MaxValue, false, false, false, 0, "appendText_DH_flat");
            pinball.display.baseText("base_layer_B", 640, 630, 0, 0f, -100, 4f, "boot_statusD", "center", pinball.TCMoffwhite, "LOADING A/V ASSETS, PLEASE WAIT", "TCM_1", 0, ushort.MaxValue, false, false, false, 0, "appendText_DH_flat");
            pinball.display.baseText("base_layer_B", 640, 670, 0, 0f, -100, 4f, "boot_statusE", "center", pinball.TCMoffwhite, " ", "TCM_1", 0, ushort.MaxValue, false, false, false, 0, "appendText_DH_flat");
        }

		GameObject loger = GameObject.Find("loggerX");
		logLink = loger.GetComponent<logoutput>();
    }

	
    private void Update() {
        //--------------------------------
        //-----input--v1.1 keyboard mapped to switches ------
        //--------------------------------
		//V1.1 playfield specific
        if(Input.GetKeyDown(KeyCode.LeftArrow)) {
			pinball.key2Switch("leftFlipper","_active");
        }
        if(Input.GetKeyUp(KeyCode.LeftArrow)) {
			pinball.key2Switch("leftFlipper","_inactive");
        }
        if(Input.GetKeyDown(KeyCode.UpArrow)) {
			pinball.key2Switch("leftFlipper","_active");
        }
        if(Input.GetKeyUp(KeyCode.UpArrow)) {
			pinball.key2Switch("leftFlipper","_inactive");
        }
        if(Input.GetKeyDown(KeyCode.RightArrow)) {
			pinball.key2Switch("rightFlipper","_active");
        }
        if(Input.GetKeyUp(KeyCode.RightArrow)) {
			pinball.key2Switch("rightFlipper","_inactive");
        }
        if(Input.GetKeyDown(KeyCode.DownArrow)) {
			pinball.key2Switch("rightFlipper","_active");
        }
        if(Input.GetKeyUp(KeyCode.DownArrow)) {
			pinball.key2Switch("rightFlipper","_inactive");
        }

        if(Input.GetKeyDown(KeyCode.Return)) {
            pinball.key2Switch("menuButton","_active");
        }
        if(Input.GetKeyUp(KeyCode.Return)) {
            pinball.key2Switch("menuButton","_inactive");
        }
        if(Input.GetKeyDown(KeyCode.KeypadEnter)) {
            pinball.key2Switch("menuButton","_active");
        }
        if(Input.GetKeyUp(KeyCode.KeypadEnter)) {
            pinball.key2Switch("menuButton","_inactive");
        }
        if(Input.GetKeyDown(KeyCode.Escape)) {
            pinball.key2Switch("backButton","_active");
        }
        if(Input.GetKeyUp(KeyCode.Escape)) {
            pinball.key2Switch("backButton","_inactive");
        }
        if(Input.GetKeyDown(KeyCode.S)) {
            pinball.key2Switch("startButton","_active");
        }
        if(Input.GetKeyUp(KeyCode.S)) {
            pinball.key2Switch("startButton","_inactive");
        }
        if(Input.GetKeyDown(KeyCode.UpArrow)) {
            pinball.key2Switch("launchbutton","_active");
        }
        if(Input.GetKeyUp(KeyCode.UpArrow)) {
            pinball.key2Switch("launchbutton","_inactive");
        }

        testKeys();

        //camera stuff
        if(Input.GetKeyDown(KeyCode.Keypad1)) {
			EnableTargetCamera(MainCamera);
        }
        if(Input.GetKeyDown(KeyCode.Keypad2)) {
			EnableTargetCamera(Camera3D);
        }
    }

    //--- v1.1 test keys for manually firing events
    public void testKeys() {
        //pinball specific key activation
        if(Input.GetKeyUp(KeyCode.B)) {
            pinball.showTotalsMode.breakit();
        }

        if(Input.GetKeyDown(KeyCode.Q)) {
            Application.Quit();
        }

        if(Input.GetKeyUp(KeyCode.A)) {
            pinball.key2Switch("actionButton","_active");
        }

        if(Input.GetKeyUp(KeyCode.T)) {
            pinball.basegamemode.evt_update_display();
            pinball.basegamemode.evt_update_display();
        }

        //combo bar test
        if(Input.GetKeyUp(KeyCode.Y)) {
            pinball.logicMode.showComboBarSplash(true,100);
            pinball.logicMode.showComboBarSplash(true,100);
        }

        //reset the restart counters
        if(Input.GetKeyUp(KeyCode.U)) {
            splashCount = 0;
            baseCount = 0;
        }
    }

	
    //- -------------------------
    //--- FIXED UPDATE --------
    //--------------------------

    //this is the only overt Video control that possibly remains outside the pinballController class istance
    private void FixedUpdate() {
        //----CONTINUOUS HIGH SPEED LOOP-----
        //---------------------------------------

        try {
            pinball.gameLoop(); //hopefully handling replay buttons outside what pinball.logicMode handles
            serviceVideo();
            serviceTextAnimate();
        } catch(Exception e) {
            if(abortOnError) {
                //----kill schematic
                if(RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) {
                    try { pinAPI.game.Bash("sync"); } catch { }
                }
                pinAPI.disable_48Vcoil();
                Debug.Log(e.ToString());
                logLink.guiState(1);
            }else {
                pinball.errorLogger(e.ToString(),true);
            }
        }
    }

    //--- to be able to change guistate from other classes
	public void changeGUIstate(int theState) {
		logLink.guiState(theState);
	}

	private void EnableTargetCamera(Camera targetCamera) {
        Debug.Log("Enabling camera: " + targetCamera.name);
       
        Camera secondaryCamera = targetCamera == MainCamera ? Camera3D : MainCamera;

        if(secondaryCamera != null) {
            Debug.Log("Disabling camera: " + secondaryCamera.name);
            secondaryCamera.enabled = false;
        }
        targetCamera.enabled = true;
    }

    private void OnDisable() {
		//safety to disable any servos
        //disabling any other potential active servos
        for(Byte z =0; z < 6; z++) {
            pinAPI.disableServo(z);
        }
        pinAPI.disconnect();
		
        UnityEngine.Debug.Log("ENDING_PROGRAM");
    }

    //when app quits/game closes (v1.3)
    public void OnApplicationQuit() {
        messageTCP.disconnectTCP();
    }
    //------------------------------------
    //-----v1.1 USEFUL DEBUG METHODS------
    //------------------------------------
    //for troubleshooting only
    public void printLists() {
        foreach(GameObject gameObj in base_trashList_A) {
            if(gameObj != null) {
                Text("Trashlist A: " + gameObj.name);
            }
        }
        foreach(GameObject gameObj in base_trashList_B) {
            if(gameObj != null) {
                Text("Trashlist B: " + gameObj.name);
            }
        }
    }
    //------------------------------------
    //this prints to Unity console and optionally to the tcp debug link
    public void Text(string whatToPrint) {
        print(whatToPrint);
        if(sendTCPdebug) {
            messageTCP.sendTCP(whatToPrint);
        }
    }

    //returns the path for the key
    //this is no longer used to switch url - it's useful for getting path for video playback though
    public string getURL(string key) {
        return staticVars.getVideoURL(key);
    }

    public dynamic Animations(string key) {
        return staticVars.Animations(key);
    }
    //+1.9 copied from widescreen
    public void connection_animation() {
        packet.video = "connecting";
        packet.layer = "base_layer_B";
        packet.depth = -100;
        packet.x = 10;
        packet.y = 360;
        packet.size = 2f;
        packet.name = "gameversion";
        packet.justify = "left";
        packet.red = 1f;
        packet.green = 1f;
        packet.blue = 1f;
        packet.font = "spooky";
        packet.text = " ";

        //already set variables don't need to be again
        packet.layer = "base_layer_B";
        packet.depth = -100;
        packet.x = 10;
        packet.y = 375;
        packet.size = 2f;
        packet.name = "loadingassets";
        packet.justify = "left";
        packet.red = 1f;
        packet.green = 1f;
        packet.blue = 1f;
        packet.font = "spooky";
        packet.text = " ";
    }

    //--------------------------------------------------
    //----------------v1.1 ADDED FUNCTIONS/METHODS------
    //--------------------------------------------------

    //add generic unity animated objects in 3D space including 2D (not actual images)
    //used by many of the other methods
    public GameObject append_unity_animation(GameObject which, int x, int y, int z, string layer = "base_layer_B") {
        GameObject where;
        GameObject inObject = GameObject.Instantiate(which);
        if(layer != "none") {
            if(layer == "base_layer_B") {
                GameObject container = GameObject.Find("base_layer_B");
                where = GameObject.Find("baseAnchor");
                base_trashList_A.Add(inObject);
            } else {
                GameObject container = GameObject.Find("splash_layer_B");
                where = GameObject.Find("vidAnchor"); //intentionally putting all base assets in this anchor - traceability
                splash_trashList_B.Add(inObject); //<--- different trash bins are so that base assets and overlay assets don't kill each other at wrong time
            }
            inObject.transform.SetParent(where.transform, true);
        }
        //convert x&y to world space
        Vector3 xyz;
        xyz = new Vector3();

        (float newX, float newY) = screenToWorld(x, y);

        xyz.x = newX;
        xyz.y = newY;
        xyz.z = z;

        inObject.transform.position = xyz;

        return inObject;
    }
	
    //v1.9 convert to seconds using 12 as our FPS
    public void set_unity_animation_frame(GameObject go, string animation_name, int frame, int maxFrames = 0) {
        Animator anim = go.GetComponent<Animator>();
        if(anim != null) {
            //this is wa likely the wrong way to go about it
            AnimatorClipInfo[] animationClipInfo = anim.GetCurrentAnimatorClipInfo(0);

            //attempt to assign maxframes automatically
            if(maxFrames == 0) {
                //should work if it's set to 12 fps in unity
                maxFrames = (int)(animationClipInfo[0].clip.length * 12); //changed from 30 to 12
            }
            anim.speed = 0f;
            float newTime = (float)frame / (float)maxFrames;
            anim.Play(animation_name,0,newTime);
        }
    }

    //v1.7 to make them re-animate w/o moving positions
    public void set_unity_animation_speed(GameObject go, string animation_name, float speed = 1f) {
        Animator anim = go.GetComponent<Animator>();
        if(anim != null) {
            anim.speed = speed;
        }
    }

    //Kill all objects on specified layer and empty that trash list
    //must be used in anim script responsible for spawning the object
    public void kill_all_objects() {
        while(base_trashList_A.Count() > 0) {
            GameObject obj = base_trashList_A[0];
            base_trashList_A.RemoveAt(0);
            Destroy(obj);
        }
        while(splash_trashList_B.Count() > 0) {
            GameObject obj = splash_trashList_B[0];
            splash_trashList_B.RemoveAt(0);
            Destroy(obj);
        }
    }

    //--- v.19 method of adding an animation to the update list ----
    public textAnimate addAnimatedText(textAnimate animatedTextObject,string whichLayer) {
        //store movement data for animation
        switch(whichLayer) {
            case "base":
            if(currentBaseParentObject == "base_layer_B") {
                textMove_base_B.Add(animatedTextObject);
            } else {
                textMove_base_A.Add(animatedTextObject);
            }
            break;
            case "splash":
            if(currentSplashParentObject == "splash_layer_B") {
                textMove_splash_B.Add(animatedTextObject);
            } else {
                textMove_splash_A.Add(animatedTextObject);
            }
            break;
            default:
            break;
        }

        return animatedTextObject;
    }
	
    //Starts base video loading (can't play though until FULL load is true)
    //note v1.1 - this also trashes base object stuff/ some rewrites 
    //(checks which layer is loaded invisibly underneath and video's which one as default?)
    public void video_base(string video, double seekRepeat = -1) {
        //make sure none are in loading state before setting another video url
        //-v1.1 check backup to be certain that you want to load something anyway - flipping rapidly could cause issue
        //v1.1 does this first
        switch(current_base_layer) {
            case 0:
            if(base_B_loading) {
                current_base_layer = 0;
                baseCount++;
                Text("---------------------RESTARTING VIDEO LOAD on BASE LAYER B count: " + baseCount);
            } else {
                current_base_layer = 1;
            }break;
            case 1:
            if(base_A_loading) {
                current_base_layer = 1;
                baseCount++;
                Text("---------------------RESTARTING VIDEO LOAD on BASE LAYER A count: " + baseCount);
            } else {
                current_base_layer = 0;
            }break;
        }

        //this one has to flip flop for double buffering reasons (look pretty and allow quick overlay playback
        //-- VID IS 1280x720------------------
        switch(current_base_layer) {
            case 0:  //this is base_B
            //---set parent object for stuff like text
            currentBaseParentObject = "base_layer_B";
            base_layer_B.transform.position = new Vector3(0,0,42);
            base_layer_B_vid.Stop();
            textMove_base_B.Clear();
			empty_base_trash_B();
            base_layer_B_vid.EnableAudioTrack(0,false);
            base_layer_B_vid.url = getURL(video);
            base_layer_B_vid.isLooping = true;
            base_B_loading = true;
            base_B_prepared = false;
            base_layer_B_vid.prepareCompleted += (VideoPlayer source) => {
                base_B_prepared = true;
            };
            break;
            case 1://this is base_A             
            currentBaseParentObject = "base_layer_A";
            //---getting stuff ready for new layers---
            base_layer_A.transform.position = new Vector3(0,0,40);
            base_layer_A_vid.Stop();
            textMove_base_A.Clear();
			empty_base_trash_A();
            //---- V1.1 change -------------
            base_layer_A_vid.EnableAudioTrack(0,false);
            base_layer_A_vid.url = getURL(video);
            base_layer_A_vid.isLooping = true;
            base_A_loading = true;
            base_A_prepared = false;
            base_layer_A_vid.prepareCompleted += (VideoPlayer source) => {
                base_A_prepared = true;
            };
            break;
        }
    }

    //to grab secs for base layer vid
    public double get_video_base_length() {
        GameObject containerLayer = GameObject.Find(currentBaseParentObject);
        VideoPlayer myVidPlayer = containerLayer.GetComponent<VideoPlayer>();
       //NOTE: DON'T ASSUME IT IS LOADED YET (it still might be and cause an error
        if(myVidPlayer != null) {
            return myVidPlayer.length;
        } else {
            return 0;
        }
    }

    //--v1.3
    //since there's no equivelant from the original, duplicating what was done earlier on in
    //the base video control 
    public void resetBaseVideo() {
        baseVideoControl("play",ushort.MaxValue);
        pinball.displaylist.resetTimer();
    }


    //----v1.9 MAJOR ADDITIONS UPDATE------------------- 
    //--- V1.9 NEW METHODS STOLEN FROM POKER TO WORK AS-IS ---
    //---- score changes update all under ------------------
    public void add_score_under(int theScore) {
    }

    //----new video_splash for v1.1 specific to video control by pinballController
    //---- PRIORITY VERSION ---
	
   public bool video_splash(string video, int priority = 0, double overlapTime = 0, bool loop = false, bool pauseBase = true) {
	   //upping priority check (so less important overlays don't interrupt more important ones
        if(priority < splashPriority) {
            return false;
        }
        splashPriority = priority;
        switch(current_splash_layer) {
            case 0:
            if(splash_B_loading) {
                current_splash_layer = 0;
                splashCount++;
                Text("---------------------RESTARTING VIDEO LOAD on SPLASH LAYER B count: " + splashCount);
            } else { current_splash_layer = 1; }
            break;
            case 1:
            if(splash_A_loading) {
                current_splash_layer = 1;
                splashCount++;
                Text("---------------------RESTARTING VIDEO LOAD on SPLASH LAYER A count: " + splashCount); 
           } else { current_splash_layer = 0; }
            break;
        }

        //---v1.1 basic difference, removed setting of quickVideo and tied in to seek repeat
        switch(current_splash_layer) {
            case 0:  //this is splash_B
            //---set parent object for stuff like text
            currentSplashParentObject = "splash_layer_B";
            //---getting stuff ready for new layers---
            splash_layer_B.transform.position = new Vector3(0,0,22);
            splash_layer_B_vid.Stop();
            textMove_splash_B.Clear();
			empty_splash_trash_B();
            splash_B_pauses_base = pauseBase;
            //---- V1.1 change -------------
            splash_layer_B_vid.url = getURL(video);
            splash_B_loading = true;
            splash_layer_B_vid.loopPointReached -= EndReached_Splash_B;
            if(loop == true) {
                splash_layer_B_vid.isLooping = true;
            } else {
                splash_layer_B_vid.loopPointReached += EndReached_Splash_B;
                splash_layer_B_vid.isLooping = false;
            }
            //debuging only, add Metadata info to array/diagnostics helper
            whatSplashVideoPlaying[1] = video;
           
           //v1.3 just in case a previous killer is still active for this layer - cancel it
            delaySystem.cancel_delayed("splashKillerB","vplayer");

            break;
            case 1://this is splash_A             
            currentSplashParentObject = "splash_layer_A";
            //---getting stuff ready for new layers---
            splash_layer_A.transform.position = new Vector3(0,0,20);
            splash_layer_A_vid.Stop();
            textMove_splash_A.Clear();
			empty_splash_trash_A();
            splash_A_pauses_base = pauseBase;
            //---- V1.1 change -------------
            splash_layer_A_vid.url = getURL(video);
            splash_A_loading = true;
            splash_layer_A_vid.loopPointReached -= EndReached_Splash_A;
            if(loop == true) {
                splash_layer_A_vid.isLooping = true;
            } else {
                splash_layer_A_vid.loopPointReached += EndReached_Splash_A;
                splash_layer_A_vid.isLooping = false;
            }
            whatSplashVideoPlaying[0] = video;
            
            //v1.3 just in case a previous killer is still active for this layer - cancel it
            delaySystem.cancel_delayed("splashKillerA","vplayer");
            break;
        }

        //setting variables for more delayed killings of videos
        if(overlapTime > 0) {
            splashOverlap = true;
            splashOverlapTime = overlapTime;
        } else {
            splashOverlap = false;
        }
       return true;
    }

    //headshot for orphans
    public void killAllZeBabies(string parent) {
        foreach(Transform child in GameObject.Find(parent).transform) {
            Destroy(child.gameObject);
        }
    }

    //-V1.1 
    //depending on which video is playing, returns true or flase to is overlay playing (for takeover pausing)
    public bool isSplashPlaying() {
        return splashPlaying; //switching to a tracking mechanism to prevent multiple 
                              //layers from firing bases resume from that event
    }
	
	
	//V1.1
    //get the name that was used to select the active link from the filename dictionary using key
    //related to Load Hardware Keyboard (games will use the less complicated method
    public string video_splash_get_current() {
        if(currentSplashParentObject == "splash_layer_A") {
            return whatSplashVideoPlaying[0];
        } else if(currentSplashParentObject == "splash_layer_B") {
            return whatSplashVideoPlaying[1];
        }else {
            return "off";
        }
    }


    //---v1.1 services both base and splash layers, including horizontal scrolling/under/overlays
    //-------- FULLY UPDATED AND MODIFIED ------
    public void serviceVideo() {
        if(base_A_loading) {
            if(base_layer_A_vid.frame > -1) {
                //---overTime
                //pauseOnLoad set for layer A
                if(base_video_paused) {
                    baseVideoControl("pause",0);
                }
                base_A_loading = false;
                stop_base_layer_B();
                base_layer_A.transform.position = new Vector3(0,0,0);
            }
        }
        if(base_B_loading) {
            if(base_layer_B_vid.frame > -1) {
                //---overTime
                //pauseOnLoad set for layer B
                if(base_video_paused) {
                    baseVideoControl("pause",0);
                }
                base_B_loading = false;
                stop_base_layer_A();
                base_layer_B.transform.position = new Vector3(0,0,0);
            }
        }
        if(splash_A_loading) {
            if(splash_layer_A_vid.frame > -1) {
                //---addition to widescreen, previously they didn't pause the base video if you did a normal splash
                if(splash_A_pauses_base) { //if splash (normal) play video
                    baseVideoControl("pause",0);
                }
                splash_A_pauses_base = true; //resets to default;

                splash_A_length = splash_layer_A_vid.length;
                splash_A_loading = false;
                splash_A_playing = true;
                //---OLD STUFF (Should still work)
                //---giving overlay to ability to overlap two overlays
                if(splashOverlap == true) {
                    splashOverlap = false; //reset to default 
                    splash_layer_A.transform.position = new Vector3(0,0,-40);
                    delaySystem.delay("splashKillerB","vplayer",splashOverlapTime,() => {
                        splash_layer_A.transform.position = new Vector3(0,0,-20);
                        stop_overlay_layer_B();
                    });
                } else { //non-overlapping splash normal
                    splash_layer_A.transform.position = new Vector3(0,0,-20);
                    stop_overlay_layer_B();
                }
                splashPlaying = true; //globalized to prevent more than one non-overlay overlay taking priority and unpausing the 
                                      //base layer on exit
            }
        }
        if(splash_B_loading) {
            if(splash_layer_B_vid.frame > -1) {
                //---addition to widescreen, previously they didn't pause the base video if you did a normal splash
                if(splash_B_pauses_base) { //if splash (normal) play video
                    baseVideoControl("pause",0);
                }
                splash_B_pauses_base = true; //resets to default;

                splash_B_length = splash_layer_B_vid.length;
                splash_B_loading = false;
                splash_B_playing = true;
                //---OLD STUFF (Should still work)
                //---giving overlay to ability to overlap two overlays
                if(splashOverlap == true) {
                    splashOverlap = false; //reset to default 
                    splash_layer_B.transform.position = new Vector3(0,0,-40);
                    delaySystem.delay("splashKillerA","vplayer",splashOverlapTime,() => {
                        splash_layer_B.transform.position = new Vector3(0,0,-20);
                        stop_overlay_layer_A();
                    });
                } else { //non-overlapping splash normal
                    splash_layer_B.transform.position = new Vector3(0,0,-20);
                    stop_overlay_layer_A();
                }
                splashPlaying = true; //globalized to prevent more than one non-overlay overlay taking priority and unpausing the 
            }
        }
    }

    public void serviceTextAnimate() {
        for(int i = 0; i < textMove_base_A.Count(); i++) {
            //update animation each frame
            textMove_base_A[i].textTick();
        }
        for(int i = 0; i < textMove_base_B.Count(); i++) {
            //update animation each frame
            textMove_base_B[i].textTick();
        }
        for(int i = 0; i < textMove_splash_A.Count(); i++) {
            //update animation each frame
            if(textMove_splash_A[i].textTick()) { //rewriting base for only linear progressions
                if(textMove_splash_A[i].chain && (i+1) < textMove_splash_A.Count()) {
                    textMove_splash_A[i+1].active = true;
                }
                textMove_splash_A.RemoveAt(i);
            }
        }
        for(int i = 0; i < textMove_splash_B.Count(); i++) {
            //update animation each frame
            if(textMove_splash_B[i].textTick()) { //rewriting base for only linear progressions
                if(textMove_splash_B[i].chain && (i + 1) < textMove_splash_B.Count()) {
                    textMove_splash_B[i + 1].active = true;
				}
                textMove_splash_B.RemoveAt(i);
            }
        }
    }

    
    //---NOTE we 'QUICK PLAY' for is_quick_video_playing and is_main_video_playing because for pinball we can't
    //---assume players are proofing up/down for queuings.
    //widescreen version
    public bool is_quick_video_playing(string name) {
        GameObject containerLayer = GameObject.Find("splash_layer_B");
        if(containerLayer != null) {
            VideoPlayer myVidPlayer = containerLayer.GetComponent<VideoPlayer>();
            if(myVidPlayer != null) {
                //Check if the file name of the lookup key is the one loaded on this layer
                if(myVidPlayer.url.Contains(Animations(name).filename)) { //Animations list Key is the same as webm list key
                    return true;
                } else {
                    return false;
                }
            } else {
                return false;
            }
        } else {
            return false;
        }
    }

    //fullscreen base anim
    //widescreen version
    public bool is_main_video_playing(string name) {
        GameObject containerLayer = GameObject.Find("base_layer_B");
        if(containerLayer != null) {
            VideoPlayer myVidPlayer = containerLayer.GetComponent<VideoPlayer>();
            if(myVidPlayer != null) {
                if(myVidPlayer.url.Contains(Animations(name).filename)) {
                    return true;
                    } else {
                    return false;
                }
            } else {
                return false;
            }
        } else {
            return false;
        }
    }


    //VIDEO Control functions (primarily used on the base layer)
    //-sets base video play/pause status
    //this one does play scrubbing as well
    //--- widescreen version
    public void baseVideoControl(string action, int atWhichFrame = ushort.MaxValue) {
        if(currentBaseParentObject == "base_layer_A") {
            if(action == "pause") {
                base_video_paused = true;
                base_layer_A_vid.Pause();
                if(atWhichFrame != ushort.MaxValue) {
                    base_layer_A_vid.frame = atWhichFrame;
                }
            } else {
                base_video_paused = false;
                base_layer_A_vid.Play();
            }
        } else {
            if(action == "pause") {
                base_video_paused = true;
                base_layer_B_vid.Pause();
                if(atWhichFrame != ushort.MaxValue) {
                    base_layer_B_vid.frame = atWhichFrame;
                }
            } else {
                base_video_paused = false;
                base_layer_B_vid.Play();
            }
        }
    }

    //-returns base video pause status
    //--- widescreen version
    public bool getBasePauseState() {
        return base_video_paused;
    }

    private void EndReached_Base_A(UnityEngine.Video.VideoPlayer vp) {
        stop_base_layer_A();
    }

    private void EndReached_Base_B(UnityEngine.Video.VideoPlayer vp) {
        stop_base_layer_B();
    }


    //------v1.1 videos and textAnimation trashing -------v1.1 Tweaks----
    public void stop_base_layer_A() {
        base_layer_A.transform.position = new Vector3(0,0,40);
        base_layer_A_vid.Stop();
        textMove_base_A.Clear();
		empty_base_trash_A();

        //--- v1.1
        //resumes animation that fires events in pinballController
        pinball.callEvent("bases_loaded",0,null);
        //reset standard time
        pinball.displaylist.startFrameCounter(); //should track this and eventually fix it
    }
    public void stop_base_layer_B() {
        base_layer_B.transform.position = new Vector3(0,0,42);
        base_layer_B_vid.Stop();
        textMove_base_B.Clear();
		empty_base_trash_B();
        //--- v1.1
        //resumes animation that fires events in pinballController
        pinball.callEvent("bases_loaded",0,null);

        //reset standard time
        pinball.displaylist.startFrameCounter(); //should track this and eventually fix it
    }

    private void EndReached_Splash_A(UnityEngine.Video.VideoPlayer vp) {
        //we have to kill here first otherwise overlaping will result in the wrong overlay being killed (assuming overlap being used)
        stop_overlay_layer_A();
		
		if(pinball.showTotalsMode.runNextLitAfterVideo && !splash_B_playing) {
			pinball.showTotalsMode.runNextLitAfterVideo = false;
			pinball.showTotalsMode.runNextLit();
		}
		
        pinball.callEvent("splashVideoEnded",0,null);
    }

    private void EndReached_Splash_B(UnityEngine.Video.VideoPlayer vp) {
        //stop playing this layer
        stop_overlay_layer_B();
		
		if(pinball.showTotalsMode.runNextLitAfterVideo && !splash_A_playing) {
			pinball.showTotalsMode.runNextLitAfterVideo = false;
			pinball.showTotalsMode.runNextLit();
		}
		pinball.callEvent("splashVideoEnded",0,null);
    }

	
	//split up to kill all text on all splash/both layers    v1.1 tweaks
    public void killAnimatedTextBase() {
        textMove_base_B.Clear();
        textMove_base_A.Clear();
    }
    public void killAnimatedTextSplash() {
        textMove_splash_B.Clear();
        textMove_splash_A.Clear();
    }

    public void stop_overlay_layer_B() {
        splash_B_playing=false;
        whatSplashVideoPlaying[1] = "off"; //+=1 debugging diagnostics
       if(splash_A_playing == false) {
            splashPriority = 0;
            splashPlaying = false;
            resetBaseVideo();
        }
        splash_layer_B.transform.position = new Vector3(0,0,22);
        splash_layer_B_vid.Stop();
        textMove_splash_B.Clear();
		empty_splash_trash_B();
    }

    public void stop_overlay_layer_A() {
        splash_A_playing=false;
        whatSplashVideoPlaying[0] = "off"; //+=1 for debugging diagnostics
        if(splash_B_playing == false) {
            splashPriority = 0;
            splashPlaying = false;
            resetBaseVideo();           
		}
        splash_layer_A.transform.position = new Vector3(0,0,20);
        splash_layer_A_vid.Stop();
        textMove_splash_A.Clear();
		empty_splash_trash_A();
    }
    
   public void stopBothSplashes() {
        stop_overlay_layer_A();
        stop_overlay_layer_B();
    }

    //stops overlay base on something else
    public void stopSplashVideo() {
        if(splashPlaying) {
            switch(currentSplashParentObject) {
                case "splash_layer_B":
                if(splash_B_playing) {
                    stop_overlay_layer_B();
                }
                splash_B_loading = false;
                break;
                case "splash_layer_A":
                if(splash_A_playing) {
                    stop_overlay_layer_A();
                }
                splash_A_loading = false;
                break;
            }
        }
    }


    //v1.7 fixing bug where an overlay needs to take over for a differing one and interrupted finishing one forces base game play
    //prematurely
    public void murderOverlays() {
		//-this will sort of flush out stale overlays that just won't die for one reason or another
		//FORCE END ANY ACTIVE VIDEOS----
        stop_overlay_layer_B();
        stop_overlay_layer_A();
    }

  
    public bool overlaysActive() {
        if(splash_B_playing || splash_A_playing) {
            return true;
        } else {
            return false;
        }        
    }
    //-------------WS copity copy objects below-------------------
    public void empty_base_trash_B() {
        
        foreach(GameObject gameObj in base_trashList_B) {
            
            Destroy(gameObj);
        }
        base_trashList_B.Clear();
    }

    public void empty_base_trash_A() {

        foreach(GameObject gameObj in base_trashList_A) {
           
            Destroy(gameObj);
        }
        base_trashList_A.Clear();
    }
    public void empty_slice_trash() {

        foreach(GameObject gameObj in slice_trashList) {
            
            Destroy(gameObj);
        }
        slice_trashList.Clear();
    }

    public void empty_splash_trash_B() {

        foreach(GameObject gameObj in splash_trashList_B) {
            
            Destroy(gameObj);
        }
        splash_trashList_B.Clear();
    }
    public void empty_splash_trash_A() {

        foreach(GameObject gameObj in splash_trashList_A) {
           
            Destroy(gameObj);
        }
        splash_trashList_A.Clear();
    }

    //--- v1.1 remove images by stated name
    //--- added dot filter for alpha etc switches
    public void remove_image_by_name(string name,bool layerMustMatch = true) {
        //sets up name with a unity specific prefix like json objects
        GameObject[] manyText = findImageObject(name,layerMustMatch);
        foreach(GameObject entry in manyText) {
            //determine which layer to remove search
            switch(entry.GetComponent<appendImage>().imageWhichLayer) {
                case ("base_layer_A"):
                int baseAIndex = base_trashList_A.IndexOf(entry);
                if(baseAIndex > -1) {
                    base_trashList_A.RemoveAt(baseAIndex);
                }
                break;
                case ("base_layer_B"):
                int baseBIndex = base_trashList_B.IndexOf(entry);
                if(baseBIndex > -1) {
                    base_trashList_B.RemoveAt(baseBIndex);
                }
                break;
                case ("splash_layer_A"):
                int splashAIndex = splash_trashList_A.IndexOf(entry);
                if(splashAIndex > -1) {
                    splash_trashList_A.RemoveAt(splashAIndex);
                }
                break;
                case ("splash_layer_B"):
                //NOTE - bug - also checking the other layer - there is something wrong with its parentage sometimes so the defaults need rewriting
                //but until then, seems to be a bandaid
                int fallbackIndex = splash_trashList_A.IndexOf(entry);
                if(fallbackIndex > -1) {
                    splash_trashList_A.RemoveAt(fallbackIndex);
                }
                break;
                default:
                int defaultIndex = splash_trashList_A.IndexOf(entry);
                if(defaultIndex > -1) {
                    splash_trashList_A.RemoveAt(defaultIndex);
                }
                break;
            }
            Destroy(entry);
        }
    }




    //------------v1.1 text functions copy and tweaks/otherwise from WEBM -----
    //---variable flips for layers already in pvind in regards to text----
    //simply moved here


    //-- linked up with text_animateX which spawns and does animations ----

    public GameObject baseText(TCPChat.MyPacket p,bool isBlinking = false, bool isPermanent = false, bool standalone = false, int blinkSpeed = 2,string prefab = "appendText_DH_flat") {
        //keeping from making more than one of the same thing
        remove_duplicate_text("text_" + p.name + "_" + p.layer);
        GameObject textObj;

        //instantiate into proper canvas as clone
        GameObject inObject = (GameObject)GameObject.Instantiate(Resources.Load("text_prefabs/" + prefab));
        appendTextX meshappend = inObject.GetComponent<appendTextX>();
        meshappend.isPermanent = isPermanent;
        //and make child of main canvas
        if(p.layer == "base_layer_B") { //getting obsessed with flip flopping layer systems which doesn't always really make sense much less acccount for ANY overlays in general
            textObj = GameObject.Find("textBaseAnchor_B");
            if(!isPermanent) {
                base_trashList_B.Add(inObject);
            }
        } else {
            textObj = GameObject.Find("textBaseAnchor_A");
            if(!isPermanent) {
                base_trashList_A.Add(inObject);
            }
        }
        if(standalone == false){
            inObject.transform.SetParent(textObj.transform, true);
        }
 
        //do offset calc here
        if(p.offset > 0) {
            (p.offsetX, p.offsetY) = pixelsToWorld(p.offset);
            p.offsetEnable = true;
        } else {
            p.offsetX = 0;
            p.offsetY = 0;
            p.offsetEnable = false;
        }
        Vector3 xyz;
        xyz = new Vector3();

        (float newX, float newY) = screenToWorld(p.x, p.y);
        xyz.x = newX;
        xyz.y = newY;
        xyz.z = textObj.transform.position.z + p.depth;


        //ROTATION
        Quaternion rotate;
        Vector3 theseAngles;
        theseAngles = new Vector3(0f,0f,p.rotation);
        rotate = Quaternion.Euler(theseAngles);
        inObject.transform.rotation = rotate;
        
        //this is the good text ratio
        meshappend.append_text_spawn(p,blinkSpeed,isBlinking,isPermanent,xyz,0);
        return inObject;
    }
    //this is an add for splashes where we pixelToworld manually and manually determine size, color, etc


    //copy of above with just different Parent Layer GameObject
    public GameObject splashText_DH(TCPChat.MyPacket p,bool isBlinking = false, bool isPermanent = false, bool standalone = false, int blinkSpeed = 2,string prefab = "appendText_DH_flat") {
        //keeping from making more than one of the same thing
        remove_duplicate_text("text_" + p.name + "_" + p.layer);
        GameObject textObj;

        //instantiate into proper canvas as clone
        GameObject inObject = (GameObject)GameObject.Instantiate(Resources.Load("text_prefabs/" + prefab));
        appendTextX meshappend = inObject.GetComponent<appendTextX>();
        meshappend.isPermanent = isPermanent;
        //and make child of main canvas
        if(p.layer == "splash_layer_B") { //getting obsessed with flip flopping layer systems which doesn't always really make sense much less acccount for ANY overlays in general
            textObj = GameObject.Find("textSplashAnchor_B");
            splash_trashList_B.Add(inObject);
        } else {
            textObj = GameObject.Find("textSplashAnchor_A");
            splash_trashList_A.Add(inObject);
        }
        if(standalone == false) {
            inObject.transform.SetParent(textObj.transform,true);
        }

        //do offset calc here
        if(p.offset > 0) {
            (p.offsetX,p.offsetY) = pixelsToWorld(p.offset);
            p.offsetEnable = true;
        } else {
            p.offsetX = 0;
            p.offsetY = 0;
            p.offsetEnable = false;
        }
        Vector3 xyz;
        xyz = new Vector3();
        (float newX,float newY) = screenToWorld(p.x,p.y);
        xyz.x = newX;
        xyz.y = newY;
        xyz.z = textObj.transform.position.z + p.depth;


        //ROTATION
        Quaternion rotate;
        Vector3 theseAngles;
        theseAngles = new Vector3(0f,0f,p.rotation);
        rotate = Quaternion.Euler(theseAngles);
        inObject.transform.rotation = rotate;

        //this is the good text ratio
        meshappend.append_text_spawn(p,blinkSpeed,isBlinking,isPermanent,xyz,0);
        return inObject;

    }
    //---------------ws added for handling composite counter images (need image parant up one layer
    public bool baseTextSaw(GameObject parentObject,TCPChat.MyPacket p,bool isBlinking = false,bool isPermanent = false,bool standalone = false, int blinkSpeed = 2) {
        //checking to avoid error
        if(parentObject == null) {
            return false;
        }

        //instantiate into proper canvas as clone
        GameObject inObject = (GameObject)GameObject.Instantiate(Resources.Load("text_prefabs/appendText_DH_flat"));
        appendTextX meshappend = inObject.GetComponent<appendTextX>();
        meshappend.isPermanent = isPermanent;

        //needed for check system
        if(p.layer == "base_layer_B") { //getting obsessed with flip flopping layer systems which doesn't always really make sense much less acccount for ANY overlays in general
            base_trashList_B.Add(inObject);
        } else {
            base_trashList_A.Add(inObject);
        }

        //child to specific image we are on top of
        inObject.transform.SetParent(parentObject.transform,false);

        //do offset calc here
        if(p.offset > 0) {
            (p.offsetX,p.offsetY) = pixelsToWorld(p.offset);
            p.offsetEnable = true;
        } else {
            p.offsetX = 0;
            p.offsetY = 0;
            p.offsetEnable = false;
        }
        Vector3 xyz;
        xyz = new Vector3();
        (float newX,float newY) = screenToWorld(p.x,p.y);
        xyz.x = newX;
        xyz.y = newY;
        xyz.z = parentObject.transform.position.z + p.depth;


        //ROTATION
        Quaternion rotate;
        Vector3 theseAngles;
        theseAngles = new Vector3(0f,0f,p.rotation);
        rotate = Quaternion.Euler(theseAngles);
        inObject.transform.rotation = rotate;

        //this is the good text ratio
        meshappend.append_text_spawn(p,blinkSpeed,isBlinking,isPermanent,xyz,-35.0f);
        return true;
    }

    public GameObject sliceText(TCPChat.MyPacket p,bool isBlinking = false,bool isPermanent = false,bool standalone = false,int blinkSpeed = 2) {
        GameObject textObj = GameObject.Find("sliceAnchor");

        //instantiate into proper canvas as clone
        GameObject inObject = (GameObject)GameObject.Instantiate(Resources.Load("text_prefabs/appendText_DH_flat"));
        appendTextX meshappend = inObject.GetComponent<appendTextX>();
        slice_trashList.Add(inObject);
        //and make child of main canvas
        inObject.transform.SetParent(textObj.transform,true);

        Vector3 xyz;
        xyz = new Vector3();
        (float newX, float newY) = screenToWorld(p.x, p.y);
        xyz.x = newX;
        xyz.y = newY;
        xyz.z = textObj.transform.position.z + p.depth;

        //ROTATION
        Quaternion rotate;
        Vector3 theseAngles;
        theseAngles = new Vector3(0f,0f,p.rotation);
        rotate = Quaternion.Euler(theseAngles);
        inObject.transform.rotation = rotate;

        //this is the good text ratio
        meshappend.append_text_spawn(p,blinkSpeed,isBlinking,isPermanent,xyz,0);
        return inObject;
    }
    //------------------------------------------------------------
    //------------for handling displaying json errors ------------
    //------------------------------------------------------------
    public GameObject debugText(TCPChat.MyPacket p) {
        //instantiate into proper canvas as clone
        GameObject inObject = (GameObject)GameObject.Instantiate(Resources.Load("text_prefabs/appendText_DH_flat"));
        appendTextX meshappend = inObject.GetComponent<appendTextX>();
        slice_trashList.Add(inObject);

        Vector3 xyz;
        xyz = new Vector3();
        (float newX, float newY) = screenToWorld(p.x, p.y);
        xyz.x = newX;
        xyz.y = newY;
        xyz.z = -100f;

        //ROTATION
        Quaternion rotate;
        Vector3 theseAngles;
        theseAngles = new Vector3(0f,0f,p.rotation);
        rotate = Quaternion.Euler(theseAngles);
        inObject.transform.rotation = rotate;

        //this is the good text ratio
        meshappend.append_text_spawn(p,0,false,true,xyz,0);
        return inObject;
    }

    //finds a text object by name, optionally only on the active layers
    public GameObject findTextObject(string name, bool layerMustMatch = true) {
        string startsWith = "text_" + name;

        GameObject[] candidates = FindObjectsOfType<GameObject>()
            .Where(go => go.name.StartsWith(startsWith) && (layerMustMatch?(go.name.EndsWith(currentBaseParentObject) || go.name.EndsWith(currentSplashParentObject)):true)).ToArray();

        switch(candidates.Length) {
            case 0: {
                    return null;
                }
            case 1:
            return candidates[0];
            default: {
                    if(candidates[0] == null)
						Text("Could not find text object: " + name + " active base layer: " + currentBaseParentObject);

                    return candidates[0]; // Matching old behavior of returning first match
                }
        }
    }


    public void remove_duplicate_text(string name) {
        Destroy(GameObject.Find(name));
    }

    //removes a text object by name
    public void remove_text_by_name(string name,bool layerMustMatch = true) {
        GameObject target = findTextObject(name,layerMustMatch);
        if(target == null) {
            return;
        }
        Destroy(target);
    }

    //changes the string in existing object instance named
    public void update_text(string name,string newText,bool layersMustMatch = true) {
        GameObject target = findTextObject(name,layersMustMatch);
        if(target == null) {
            return;
        }
        target.GetComponent<appendTextX>().update_(newText);
    }

    //patch to let blinking update on an instant
    public void update_text_blink(string name,bool isBlinking, int blinkSpeed) {
        GameObject target = findTextObject(name);
        if(target == null) {
            return;
        }
        target.GetComponent<appendTextX>().update_blink(isBlinking, blinkSpeed);
    }
	
	
	public void text_temp_blink(string name, int blinkSpeed, int blinkTime) {
        GameObject target = findTextObject(name);
        if(target == null) {
            return;
        }
        target.GetComponent<appendTextX>().temp_blink(blinkSpeed, blinkTime);
    }
	

    //allows text color/style and numeric text size to be changed for an existing gameObject instance
    public void update_textAndSize(TCPChat.MyPacket p) {
        GameObject target = findTextObject(p.name);
        if(target == null) {
            return;
        }
        target.GetComponent<appendTextX>().update_textAndSize(p);
    }

    //allow scale to be changed to simulate zoomed text or marquee animations (maybe) in unity
    public void update_textScale(string name,float newScale) {
        GameObject target = findTextObject(name);
        if(target != null) {
            target.GetComponent<appendTextX>().update_scale(newScale);
        }
    }

    //----for ball saver marquee (to move xy already set on display)
    public void update_text_XY(TCPChat.MyPacket p,string whichLayer) {
        GameObject target = findTextObject(p.name);
        if(target == null) {
            return;
        }
        //NOTE motion is in re for an anchor in the corner of the display - needs to be standard regardless of resolution/unity pixel size
        (float newX,float newY) = screenToWorld(p.x,p.y);
        Vector3 xyz;
        xyz = new Vector3();
        xyz.x = newX;
        xyz.y = newY;
        xyz.z = target.transform.position.z;
        target.transform.position = xyz;
    }

    //--- for scrolling dots in the middle of the playfield/overlay video---
    public void update_text_XY(string name,int x,int y) {
        GameObject target = findTextObject(name);
        if(target == null) {
            return;
        }
        //NOTE motion is in re for an anchor in the corner of the display - needs to be standard regardless of resolution/unity pixel size
        Vector3 xyz;
        xyz = new Vector3();
        (float newX,float newY) = screenToWorld(x,y);
        xyz.x = newX;
        xyz.y = newY;
        xyz.z = target.transform.position.z;
        target.GetComponent<appendTextX>().setPosition(xyz);
    }
    //----for allowing jukebox to make text positions variable so they can match the horizontal screen width instead of creating an extra mode just for that--
    public void update_text_XYsize(TCPChat.MyPacket p) {
        GameObject target = findTextObject(p.name);
        if(target == null) {
            return;
        }

        //NOTE motion is in re for an anchor in the corner of the display - needs to be standard regardless of resolution/unity pixel size
        (float newX,float newY) = screenToWorld(p.x,p.y);

        Vector3 xyz;
        xyz = new Vector3();
        xyz.x = newX;
        xyz.y = newY;
        xyz.z = target.transform.position.z;
        target.transform.position = xyz;
    }

    public bool check_text(string name) {
        if(findTextObject(name) == null) {
            return false;
        } else{
        return true;
        }
    }

    public GameObject get_font_gameobject(string name) {
        return findTextObject(name);
    }

    public void set_color(string textObject, Color32 newColor) {
        GameObject target = findTextObject(textObject);
        if(target == null) {
            return;
        }
        target.GetComponent<appendTextX>().set_color(newColor);
    }

    //most images just need dualing send/receipt functions but text might require special handling in terms of interactivity levels
    public void update_text_slice(string name,string newText) {
        GameObject gameObj = GameObject.Find("text_" + name + "_slice");
        if(gameObj == null) {
            return; //does not exist yet
        }
        gameObj.GetComponent<appendTextX>().update_(newText);
    }



    //----------WS image stuff --------
    //-----DELETE IMAGE


    //-----THIS IS NO LONGER USED BECAUSE WIDESCREEN CHANGED IMAGE STUFF TO THE PLAYSTATION GAME SLIDE STUFF
    public void destroy_image(string name) {
        GameObject image = GameObject.Find(name);
        if(image != null) {
            Destroy(image);
        }
    }
    //sets destroy time on the main image platform object
    public void timed_image(TCPChat.MyPacket p) {
        GameObject image = GameObject.Find(p.image);
        if(image != null) {
            Destroy(image);
        }
        //--- load image by string key (jpg,png, etc)
        Sprite returnSprite = LoadNewSprite(p.image,pixPerUnitWindow,0.5f,0.5f);

        //---instantiate bar
        GameObject inObject = (GameObject)GameObject.Instantiate(Resources.Load("fadeImage"));
        inObject.name = p.image;
        //--parent to proper bank of layer images GO
        GameObject container = GameObject.Find("imageBaseAnchor_A");
        inObject.transform.parent = container.transform;

        fadeImage img_script = inObject.GetComponent<fadeImage>();

        if(Animations(p.image).x_loc > 0) {
            p.x = Animations(p.image).x_loc;
        }
        if(Animations(p.image).y_loc > 0) {
            p.y = Animations(p.image).y_loc;
        }

        //---spawn sprite ---
        //just assuming two things here - pass time and image
        (float newX,float newY) = screenToWorld(p.x,p.y);

        Vector3 scaleVector;
        scaleVector = new Vector3();
        scaleVector.x = xScale;
        scaleVector.y = yScale;
        scaleVector.z = 1;
        inObject.transform.localScale = scaleVector;

        img_script.spawnTime_(returnSprite,newX,newY,p.duration,p.fadeType,p.z);
    }
    public void fade_image(TCPChat.MyPacket p) {
        GameObject image = GameObject.Find(p.image);
        if(image != null) {
            Destroy(image);
        } 

        Sprite returnSprite = LoadNewSprite(p.image,pixPerUnitWindow,0.5f,0.5f);

        //---instantiate bar
        GameObject inObject = (GameObject)GameObject.Instantiate(Resources.Load("fadeImage"));
        inObject.name = p.image;
        //--parent to proper bank of layer images GO
        GameObject container = GameObject.Find("imageBaseAnchor_A");
        inObject.transform.parent = container.transform;

        fadeImage img_script = inObject.GetComponent<fadeImage>();

        if(Animations(p.image).x_loc > 0) {
            p.x = Animations(p.image).x_loc;
        }
        if(Animations(p.image).y_loc > 0) {
            p.y = Animations(p.image).y_loc;
        }

        //---spawn sprite ---
        //just assuming two things here - pass time and image
       // convert to worldspace
        (float newX,float newY) = screenToWorld(p.x,p.y);

        Vector3 scaleVector;
        scaleVector = new Vector3();
        scaleVector.x = xScale;
        scaleVector.y = yScale;
        scaleVector.z = 1;
        inObject.transform.localScale = scaleVector;

        img_script.spawn_(returnSprite,newX,newY,p.duration,p.z);
    }

    //add an image to base layer
    //simplified to all the basic options
    public GameObject append_image(TCPChat.MyPacket p) {
        //--- load image by string key (jpg,png, etc)
        remove_image_by_name(p.name);

        Sprite returnSprite;
        //---ws check for PNG sequence
        if(Animations(p.image).persistant == true) {
            returnSprite = Animations(p.image).sprite_;
        } else {
            returnSprite = LoadNewSprite(p.image,pixPerUnitWindow,0.5f,0.5f);
        }
        GameObject container;
        GameObject where;

        //---instantiate bar
        GameObject inObject = (GameObject)GameObject.Instantiate(Resources.Load("appendImage"));
        if(p.layer == "base_layer_B") {
            container = GameObject.Find("base_layer_B");
            where = GameObject.Find("imageAnchor_B");
            base_trashList_B.Add(inObject);
        } else {
            container = GameObject.Find("base_layer_A");
            where = GameObject.Find("imageAnchor_A");
            base_trashList_A.Add(inObject);
        }
        inObject.transform.SetParent(where.transform,true);
        //Get instantiated bitch
        appendImage addImg_script = inObject.GetComponent<appendImage>();
        //our sprites are currently pegged to the upper right unless a center loc is set
        //all images are updated with a lookup table when no position was given
        if(Animations(p.image).x_loc > 0 && p.x == 0) {
            p.x = Animations(p.image).x_loc;
        }
        if(Animations(p.image).y_loc > 0 && p.y == 0) {
            p.y = Animations(p.image).y_loc;
        }


        //--set image up
        (float newX,float newY) = screenToWorld(p.x,p.y);

        Vector3 newVect;
        newVect = new Vector3();
        newVect.x = newX;
        newVect.y = newY;
        newVect.z = container.transform.position.z + p.depth;
        inObject.transform.position = newVect;

        Vector3 scaleVector;
        scaleVector = new Vector3();
        scaleVector.x = xScale;
        scaleVector.y = yScale;
        scaleVector.z = 1;
        inObject.transform.localScale = scaleVector;

        //p.image is used as the name because that's the structure that is used in accessing image data and this priority overrides what's actually
        //stored in p.name which could be whatever
        addImg_script.spawn_(returnSprite,false,p.frames,p.image,p.hold);
        return inObject;
    }
    //--- move the image anchor object in the top level synchronously with the image (most useful for slice scripts, etc
    public void slicePosition(int px, int py, int pz) {
        (float cleanX,float cleanY) = screenToWorld(px, py);
        //might decouple move of anchor from image source file name for finer movement control (seperate slicePosition function)
        GameObject anchor;
        anchor = GameObject.Find("sliceAnchor");
        Vector3 newVect;
        newVect = new Vector3();
        newVect.x = cleanX;
        newVect.y = cleanY;
        newVect.z = pz;
        anchor.transform.position = newVect;
    }

    //----------WS handale sliced images (seperation enables scaling, persistance, quickliy fading, etc)
    public GameObject sliceImage(TCPChat.MyPacket p) { //this does not handle flipping back and forth between 2 base layers, it creates everything on a local slice level
        Sprite returnSprite;
        //---ws check for PNG sequence
        if(Animations(p.image).persistant == true) {
            returnSprite = Animations(p.image).sprite_;
        } else {

            returnSprite = LoadNewSprite(p.image,pixPerUnitWindow,0.5f,0.5f);
        }
        //---transfer slice position setting to a function for separated movement of anchor vs images
        //sliceImage is now ONLY spawning images that comprise slice layers
        string sliceName;
        if(p.name == null) {
            sliceName = p.image;
        } else {
            sliceName = p.name;
        }

        //reduce minimum lag every bit counts
        //---instantiate bar
        GameObject inObject = (GameObject)GameObject.Instantiate(Resources.Load("appendImage"));
        GameObject where = GameObject.Find("sliceAnchor");
        slice_trashList.Add(inObject);

        inObject.transform.SetParent(where.transform,true);
        //Get instantiated bitch
        appendImage addImg_script = inObject.GetComponent<appendImage>();

        //--set image up
		(float newX,float newY) = screenToWorld(p.x,p.y);
		
		Vector3 newVect;
        newVect = new Vector3();
        newVect.x = newX;
        newVect.y = newY;
        newVect.z = where.transform.position.z + p.depth;
        
        //WS ROTATION!
        Quaternion rotate;
        Vector3 theseAngles;
        theseAngles = new Vector3(0f,0f,p.rotation);
        rotate = Quaternion.Euler(theseAngles);

        inObject.transform.rotation = rotate;

        inObject.transform.position = newVect;

        Vector3 scaleVector;
        scaleVector = new Vector3();
        scaleVector.x = xScale;
        scaleVector.y = yScale;
        scaleVector.z = 1;
        inObject.transform.localScale = scaleVector;
        
        //scaling will have to be handled by cupping this with a slice to scale the WHOLE slice object
        addImg_script.spawn_X(p,returnSprite,sliceName);
        return inObject;
    }
    //---------- same as sliceImage but configured to set images on splash layers
    public GameObject splashImage(TCPChat.MyPacket p) { //this does not handle flipping back and forth between 2 base layers, it creates everything on a local slice level
        Sprite returnSprite;
        //---ws check for PNG sequence
        if(Animations(p.image).persistant == true) {
            returnSprite = Animations(p.image).sprite_;
        } else {
            returnSprite = LoadNewSprite(p.image,pixPerUnitWindow,0.5f,0.5f);
        }
        //---transfer slice position setting to a function for separated movement of anchor vs images
        //sliceImage is now ONLY spawning images that comprise slice layers
        string sliceName;
        if(p.name == null) {
            sliceName = p.image;
        } else {
            sliceName = p.name;
        }

        //reduce minimum lag every bit counts
        //---instantiate bar
        GameObject inObject = (GameObject)GameObject.Instantiate(Resources.Load("appendImage"));

        //the a/b layer flip flops are handled here by picking the anchor for the layer
        GameObject container;
        switch(p.layer) {
            case ("splash_layer_B"):
            container = GameObject.Find("imageSplashAnchor_B");
            splash_trashList_B.Add(inObject);
            break;
            case ("splash_layer_A"):
            container = GameObject.Find("imageSplashAnchor_A");
            splash_trashList_A.Add(inObject);
            break;
            default:
            container = GameObject.Find("imageSplashAnchor_A");
            splash_trashList_A.Add(inObject);
            break;
        }
        inObject.transform.SetParent(container.transform,true);
       
        //Get instantiated bitch
        appendImage addImg_script = inObject.GetComponent<appendImage>();
        //our sprites are currently pegged to the upper right unless a center loc is set
        //all images are updated with a lookup table when no position was given
        if(Animations(p.image).x_loc > 0 && p.x == 0) {
            p.x = Animations(p.image).x_loc;
        }
        if(Animations(p.image).y_loc > 0 && p.y == 0) {
            p.y = Animations(p.image).y_loc;
        }


        //--set image up
        Vector3 newVect;
        newVect = new Vector3();
        (float cleanX,float cleanY) = screenToWorld(p.x, p.y);
        //--NO CENTER Pegging Allowed
        newVect.x = cleanX;
        newVect.y = cleanY;
        newVect.z = p.depth;
        newVect.z = container.transform.position.z + p.depth;

        
     
        Quaternion rotate;
        Vector3 theseAngles;
        theseAngles = new Vector3(0f,0f,p.rotation);
        rotate = Quaternion.Euler(theseAngles);

        inObject.transform.rotation = rotate;

        inObject.transform.position = newVect;

        Vector3 scaleVector;
        scaleVector = new Vector3();
        scaleVector.x = xScale;
        scaleVector.y = yScale;
        scaleVector.z = 1;
        inObject.transform.localScale = scaleVector;

        isPNGSequence(p.image);
        addImg_script.spawn_X(p,returnSprite,sliceName);
        return inObject;
    }


    //--------------------BASE IMAGES ---------------
    //--- imports image at center anchor of layer - from overlay, a2j, etc---
    //----from old v1.1 -----------ws updated version for more logic and handling
    public GameObject baseImage(TCPChat.MyPacket p, bool isPermanent = false, bool standalone = false,float customScale = 100.0f) {
        //--- load image by string key (jpg,png, etc)

        Sprite returnSprite;
        //i added CUSTOM IMPLMENTATION for a2j player clones
        if(Animations(p.image).persistant == true) {
            returnSprite = Animations(p.image).sprite_;
        } else {
            returnSprite = LoadNewSprite(p.image,pixPerUnitWindow,0.5f,0.5f);
        }
        GameObject container;

        //---instantiate bar
        GameObject inObject = (GameObject)GameObject.Instantiate(Resources.Load("appendImage"));
        if(p.layer == "base_layer_B") {
            container = GameObject.Find("imageBaseAnchor_B");
            if(!isPermanent) {
                base_trashList_B.Add(inObject);
            }
        } else {
            container = GameObject.Find("imageBaseAnchor_A");
            if(!isPermanent) {
                base_trashList_A.Add(inObject);
            }
        }
        if(standalone == false) {
            inObject.transform.SetParent(container.transform,true);
        }
        //Get instantiated bitch
        appendImage addImg_script = inObject.GetComponent<appendImage>();
        //this allows instantiated images to be reloaded or adjusted (like for dynamic slideshows) as long as it lives in trashlist_image
        addImg_script.imageWhichLayer = p.layer;
        //our sprites are currently pegged to the upper right unless a center loc is set
        //all images are updated with a lookup table when no position was given
        if(Animations(p.image).x_loc > 0 && p.x == 0) {
            p.x = Animations(p.image).x_loc;
        }
        if(Animations(p.image).y_loc > 0 && p.y == 0) {
            p.y = Animations(p.image).y_loc;
        }


        //--set image up
        Vector3 newVect;
        newVect = new Vector3();
        (float cleanX,float cleanY) = screenToWorld(p.x, p.y);

        newVect.x = cleanX;
        newVect.y = cleanY;
        newVect.z = container.transform.position.z + p.depth;

        Quaternion rotate;
        Vector3 theseAngles;
        theseAngles = new Vector3(0f,0f,p.rotation);
        rotate = Quaternion.Euler(theseAngles);

        inObject.transform.rotation = rotate;

        inObject.transform.position = newVect;

        Vector3 scaleVector;
        scaleVector = new Vector3();
        customScale = customScale/100;
        scaleVector.x = xScale * customScale;
        scaleVector.y = yScale * customScale;
        scaleVector.z = 1;
        inObject.transform.localScale = scaleVector;

        isPNGSequence(p.image);
        addImg_script.spawn_X(p,returnSprite,p.name);
        return inObject;
    }




    //---------------V1.1 image from webm-----------
    //------CONVERSION BELOW IS FOR 4:3/16:9 MONITORS BEING BASED ON FOURYA--------
    public GameObject[] findImageObject(string name, bool layerMustMatch = true) {
        string startsWith = "image_" + name;

        char delimiter = ':';

        GameObject[] candidates;
        if(layerMustMatch)
            candidates = FindObjectsOfType<GameObject>()
            .Where(go => {
                string[] parts = go.name.Split(delimiter);

                return parts.Length == 2 && parts[0] == startsWith && (parts[1] == currentBaseParentObject || parts[1] == currentSplashParentObject);
            }).ToArray();
        else
            candidates = FindObjectsOfType<GameObject>()
            .Where(go => {
                string[] parts = go.name.Split(delimiter);

                return parts.Length == 2 && parts[0] == startsWith;
            }).ToArray();

        return candidates;
    }

    public void update_image(TCPChat.MyPacket p) {
		//update all if more than one was substantiated
        GameObject[] candidates = findImageObject(p.name);
        foreach(GameObject target in candidates) {
            if(target != null) {
                (float cleanX,float cleanY) = screenToWorld(p.x,p.y);

                Vector3 newVect;
                newVect = new Vector3();
                newVect.x = cleanX;
                newVect.y = cleanY;
                newVect.z = target.transform.position.z;

                target.transform.position = newVect;

                Quaternion rotate;
                Vector3 theseAngles;
                theseAngles = new Vector3(0f,0f,p.rotation);
                rotate = Quaternion.Euler(theseAngles);

                target.transform.rotation = rotate;
            }
        }
    }
    //------------------v1.1 More New methods for handling backglass images as well as base images asynchronously-------
    public float getPixelsPerUnit() {
        return pixPerUnitWindow;
    }
    //--- Function for loading new sprites by string url (link or local device path) ---
    //--- default image value is 100 pixPerUnit and center pivot
    //loads sprite using this script instead of using a texture mapping
    public Sprite LoadNewSprite(string key, float PixelsPerUnit = 1.0f, float x = 0.5f,float y = 0.5f) {
        //handling PNG assets (for fmv overlay stacking w/ background and transparency)

        //(old statement) -----(V1.1  - initializes from 'star list') -----
        string FilePath = Animations(key).filename;

        //---backgrounds use default 100 pixelsPerUnit
        // --- x = xPivot  to center bg graphic displayed in world, etc
        // default for top left corner = 0.0, 1.0 for upper right, etc
        float xPivot = Animations(key).xPivot;

        float yPivot = Animations(key).yPivot;

        //--- png sequence: load the first frame
        if(FilePath.Contains("%")) {
            FilePath = FilePath.Substring(0, FilePath.IndexOf('%')) + "00000.png";
        }
        PixelsPerUnit = pixPerUnitWindow;

        Texture2D SpriteTexture = LoadTexture(FilePath);

        return Sprite.Create(SpriteTexture, new Rect(0, 0, SpriteTexture.width, SpriteTexture.height), new Vector2(xPivot, yPivot), PixelsPerUnit);
    }
    //load a Texture2D using file path
    public Texture2D LoadTexture(string FilePath) {

        // Load a PNG or JPG file from disk to a Texture2D
        // Returns null if load fails

        if(File.Exists(FilePath)) {
            var FileData = File.ReadAllBytes(FilePath);
            var Tex2D = new Texture2D(2, 2);
            
            if(Tex2D.LoadImage(FileData))   // Load the imagedata into the texture (size is set automatically)
            {
                return Tex2D;                   // If data = readable -> return texture
            }                     
        }         
        return null;                     // Return null if load failed
    }
    //WS version - checks for XX%05d sequence setup
    public bool isPNGSequence(string key) {
        //(V1.1  - initializes from 'star list')
        string FilePath = Animations(key).filename;

        //a "%" in the file name marks a numbered png sequence
        if(FilePath.Contains("%")) {
            return true;
        } else {
            return false;
        }
    }
    //----WS added world/screen calc tools---------
    public (float worldX, float worldY) worldToScreen(float x, float y) {
        float halfWorldWidth = (worldWidth / 2.0f);
        float WorldX = ((x + halfWorldWidth) / (worldWidth));
        float screenX = (pixelWidth * WorldX);
        float halfWorldHeight = (worldHeight / 2.0f);
        float WorldY = ((y + halfWorldHeight) / (worldHeight));
        float screenY = (pixelHeight * WorldY);
        return (screenX, screenY);
    }

    //converts pixels to units - this one is simple unlike the other scale type
    public (float worldX, float worldY) screenToWorld(int x, int y) {
		
        //using virtual resolution 1280x720 as anchor --------
        x = (int)(x*xScale);
        y = (int)(y*yScale);
        float newX;
        if(x != 0) {
            newX = minX + worldWidth*(x / pixelWidth);
        } else {
            newX = minX;
        }
        float newY;
        if(y != 0) {
            newY = maxY - worldHeight* (y / pixelHeight);
        } else {
            newY = maxY;
        }
        
        return (newX, newY);
    }

    public (float worldX, float worldY) pixelsToWorld(int pixels) {
        //same equation in reverse
        return (worldWidth * (pixels / pixelWidth),worldHeight * (pixels / pixelHeight));
    }

	public TCPChat.MyPacket packet = new TCPChat.MyPacket();
    private float xScale = 1.0f;
    private float yScale = 1.0f;

    //structured with base layer A and base layer B
    //for generic text objects
    public List<textObject> textObjects = new List<textObject>();

    public List<GameObject> slice_trashList = new List<GameObject>();

    //replacing actual overlay video with slice images (still plan on including the lower overlay later in dev
    public List<GameObject> base_trashList_A = new List<GameObject>();
    public List<GameObject> base_trashList_B = new List<GameObject>();

    //base layer only
    //movement (either orbit anim, paced scrolling, etc
    public List<textAnimate> textMove_base_A = new List<textAnimate>();
    public List<textAnimate> textMove_base_B = new List<textAnimate>();

    public List<GameObject> splash_trashList_A = new List<GameObject>();

    public List<GameObject> splash_trashList_B = new List<GameObject>();

    //splash layers only
    //movement (either orbit anim, paced scrolling, etc
    public List<textAnimate> textMove_splash_A = new List<textAnimate>();
    public List<textAnimate> textMove_splash_B = new List<textAnimate>();

    //--v1.9 added globals
    public string currentSplashParentObject = "splash_layer_B";

    public bool splash_B_pauses_base = true;
    public bool splash_A_pauses_base = true;
    private string[] whatSplashVideoPlaying = { "off","off" };

    //for text parentage stuff  V1.9
    public string currentBaseParentObject = "base_layer_B";

    //v1.1 videoloop flags
    public double seekRepeatA = -1;
    public double seekRepeatB = -1;

    //v1.5
    public bool sendTCPdebug = true;

    //v1.7 flipping false here
    private bool abortOnError = true;
}
