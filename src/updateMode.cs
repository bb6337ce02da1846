/*
 * Runs a machine software update. machine_start_update ends attract mode, pulses a light, and 2
 * seconds later creates an updateprocess component that receives this mode. done shows the restart
 * prompt and sets game.gameupdated. get_log_files archives and clears the game logs.
 */
using UnityEngine;
using System;
using System.Text;
using System.Linq;

public class updateMode : Mode
{

    public pinballController game;
    public bool modestarted;
    public GameObject up;
    public updateprocess up_script;
    public LightShow redFlash;

    public updateMode(pinballController game): base(game,99999,"updatemode","system")
    {
        this.game=game;
    }

    public void done()
    {
        game.display.show_update_messages(
            "LOAD COMPLETE",
            "RESTART GAME TO UPDATE");
            pinAPI.pulseLight(0, 0, 255,0,1,76,true);

         game.gameupdated=true;
    }

    public bool machine_start_update()
    {
        game.attractmode.attractModeEnd();


        pinAPI.pulseLight(0, 255, 0,0,1,76,true);
        
        delaySystem.delay("start_update",Name,2,()=>{start_update();});
        return true;
        

    }

    public void start_update()
    {
        up = new GameObject("updateprocess");
        up_script = up.AddComponent<updateprocess>();
        up_script.start_update(this);
    }

    public void get_log_files()
    {

        DateTime myDateTime = System.DateTime.Now;

        string sqlFormattedDate = myDateTime.ToString("MMddyyyyHHmmss");

        // The archive name carries a MMddyyyyHHmmss timestamp. The log folder is emptied only
        // after the tar step, with sync between steps so each write is on disk before the mount is
        // removed.
        StringBuilder build = new StringBuilder("tar -czvf /media/logs-");
        build.Append(sqlFormattedDate);
        build.Append(".tar.gz /game/logs");

        game.Bash("sync");
        game.Bash(build.ToString());
        game.Bash("sync");
        game.Bash("rm -rf /game/logs/*");
        game.Bash("sync");
        game.Bash("umount /media");
        game.Bash("sync");


        delaySystem.delay("update_done",Name,2,()=>{game.machinemode.game_updating=true;});

    }

}
