using UnityEngine;

public class updateprocess : MonoBehaviour {
	
	// keep track of the progress
	private int progress = 0;
	public updateMode mode;

	public bool updateprogress = false;

	/// <summary>
	/// Proceeds only once start_update has set progress to 50; it waits until no process named test
	/// exists, then finishes once by moving progress to 100.
	/// </summary>
	void Update(){
        if(progress == 50)
        {
            if(System.Diagnostics.Process.GetProcessesByName("test").Length == 0)
            {
                mode.done();
                delaySystem.delay("update_done","updateprocess",2,
                delegate(){
                    mode.game.machinemode.game_updating = true;
                }, null);
                progress = 100;
            }
        }
	}

	static string ShellQuote(string value)
	{
		// Each embedded quote becomes '\'' so the shell reads the value literally, e.g. a'b
		// becomes 'a'\''b'.
		return "'" + value.Replace("'", "'\\''") + "'";
	}

	public void start_update(updateMode updater)
	{
	mode = updater;
    string updateFileName = mode.game.updateFileName;   

        if(System.IO.File.Exists("/game/media/" + updateFileName))
        {
            #region update_steps
            //proceed w/ update steps
            mode.game.Bash("unlock-root");
            mode.game.Bash("rm -rf /game/logs/*");
            mode.game.Bash("mkdir -p /game/tmp"); //tmp folder
            mode.game.Bash("rm -rf /game/tmp/*"); //full clear
            // The copy is then checked by comparing md5sum output for source and copy; cut keeps
            // only the hash field so the two paths do not affect the comparison.
            mode.game.Bash("cp " + ShellQuote("/game/media/" + updateFileName) + " /game/tmp/"); //copy from the external media drive
            mode.game.Bash("sync");

            //check to see if the file transfer was synced successfully
                if(System.IO.File.Exists("/game/tmp/" + updateFileName))
                {
                    //check the file hashes
                    if(mode.game.Bash("md5sum " + ShellQuote("/game/media/" + updateFileName) + " | cut -d ' ' -f1") == mode.game.Bash("md5sum " + ShellQuote("/game/tmp/" + updateFileName) + " | cut -d ' ' -f1"))
                    {
                        //confirmed -- extract the newly transfer package w/ tar
                        mode.game.Bash("mkdir -p /game/update"); //ensure it exists
                        mode.game.Bash("rm -rf /game/update/*"); //full clear
                        mode.game.Bash("tar -zxf " + ShellQuote("/game/tmp/" + updateFileName) + " -C /game/update/"); //untar to the update folder
                        mode.game.Bash("sync");

                        //check to see if the main file was extracted succesfully
                        if(System.IO.File.Exists("/game/update/uptest/main.x86_64"))
                        {
                            // Reached only when the copy matched by hash and the main executable
                            // was extracted.
                            mode.game.Bash("rm /game/code/uptest/.update_file"); //remove the marker that enables the updater
                        }
                        else
                        {
                            Debug.Log("Invalid game package");
                        }
                    }
                    else Debug.Log("Package was not copied correctly: hash mismatch");
                }
                else Debug.Log("Could not transfer package from external drive");

            //cleanup
            mode.game.Bash("rm -rf /game/tmp");
            mode.game.Bash("sync");
            mode.game.Bash("history -c");
            mode.game.Bash("lock-root");  
            #endregion
            
            // Set even when copy, hash or extraction failed; only a missing package leaves
            // progress at 0, so Update never finishes.
            progress = 50; //false state so we can handle it in the update mode
        }
        else
        {
            Debug.Log("Could not find package /game/media/" + updateFileName);
        }

	    //display the end of process screen & power off
	    gameObject.SetActive(true);
	}
}
