/// <summary>
/// Holds a reference to every mode created in load_modes, so other code can reach a specific mode
/// by field.
/// </summary>
public class modeConfig
{
    public firmware firmwaremode;            //all the specical button presses
    public tiltMode tiltmode;                   //looks for ball drains to change settings
    public knockerShakerMode knockershakermode; // Knocker and Shaker Control
    public updateMode updatemode;               // updater for the display
    public flipperMode flippermode;             // controls flippers
    public machineMode machinemode;             // cleanup various stuff for next ball
    public attractMode attractmode;             // attract mode
    public ballsaveMode ballsavemode;           // ballsave custom settings
    public troughMode trough;                   // trough modes for eject setting
    public ballsearchMode ballsearch;           // ball search settings
    public coinDropMode coindropmode;           // coindrop
    public statusMode statusmode;               // the game status, plyaers up adding credits
    public matchMode matchmode;                 // match mode
    public highscoreMode highscoremode;         // the high score announce and name entries
    public basegameMode basegamemode;           // basemode build the playfield info
    public slingMode slingmode;
    public launchbuttonMode launchbuttonmode;
    public comboMode combomode;
    public eobMode eobmode;
    public myAttractMode myattractmode;
    public myBallSearch myballsearch;
    public myTiltMode mytiltmode;
    public replayControlMode replaycontrolmode;
    public showTotalsMode showTotalsMode; 
    
    public rolloverMode rolloverMode;  
    public logicMode logicMode;
    public doorMode doorMode;
    public freezerMode freezerMode;
    public hookLock hookLockMode;
    public skillShot_BBQ bbqMode;


    /// <summary>
    /// The order of the Add calls sets the order in game._modes. Per the comments, firmware, update
    /// and tilt go first, and eob, knocker/shaker and machine go last, so new modes belong between
    /// them.
    /// </summary>
    public void load_modes(pinballController game)     // call the mode to insert into the game
    {
        // stop from going to attract mode
        game.menuActive = false;

        //FIRST
        game._modes.Add(firmwaremode = new firmware(game));
        game._modes.Add(updatemode = new updateMode(game));
        game._modes.Add(this.tiltmode = new tiltMode(game));
        
        // attract mode
        game._modes.Add(this.highscoremode = new highscoreMode(game));
        game._modes.Add(this.attractmode = new attractMode(game));
        
        game._modes.Add(this.coindropmode = new coinDropMode(game));
        
        game._modes.Add(this.replaycontrolmode = new replayControlMode(game));
        game._modes.Add(this.myattractmode = new myAttractMode(game));
        
        game._modes.Add(this.ballsearch = new ballsearchMode(game));        // HIGH priority mode
        game._modes.Add(this.ballsavemode = new ballsaveMode(game, 2, true, "trough7", "outlaneLeft", "outlaneRight"));
        game._modes.Add(this.trough = new troughMode(game,.75, "troughjam", new string[] { "trough1"}));
        game._modes.Add(this.flippermode = new flipperMode(game));
        game._modes.Add(this.matchmode = new matchMode(game));
        game._modes.Add(this.slingmode = new slingMode(game));
        game._modes.Add(this.basegamemode = new basegameMode(game));
        game._modes.Add(this.launchbuttonmode = new launchbuttonMode(game));
        game._modes.Add(this.myballsearch = new myBallSearch(game));
        game._modes.Add(this.combomode = new comboMode(game));
        game._modes.Add(this.mytiltmode = new myTiltMode(game));   
        game._modes.Add(this.logicMode = new logicMode(game));   
        //SECOND
        game._modes.Add(this.statusmode = new statusMode(game));
        game._modes.Add(this.rolloverMode = new rolloverMode(game));
        game._modes.Add(this.showTotalsMode = new showTotalsMode(game));
        game._modes.Add(this.doorMode = new doorMode(game));
        game._modes.Add(this.freezerMode = new freezerMode(game));
        game._modes.Add(this.hookLockMode = new hookLock(game));
        game._modes.Add(this.bbqMode = new skillShot_BBQ(game));

        // going to eob will set settings up so it is as far as possible from the other mode inits
        game._modes.Add(this.eobmode = new eobMode(game));
        game._modes.Add(this.knockershakermode = new knockerShakerMode(game));
        // going to cleanup after the modes are all ready to go
        game._modes.Add(this.machinemode = new machineMode(game,"shooter"));
    }
}
