/*
 * Drives the attract phase between games by reacting to machine events. evt_machine_state_3 clears
 * the boot status texts, marks the machine ready and raises start_attract. evt_start_attract then
 * turns on the apron and GI, marks the mode started and blanks all LEDs unless the game is
 * updating. While the mode is started, the flipper switches track leftIn and rightIn unless the
 * menu system is open, and evt_game_started ends the mode and its voice timer. The other event
 * handlers each draw one attract screen over a video and refresh the coin display, and the eject
 * methods each pulse a single coil.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
public class myAttractMode : Mode

{

	public pinballController game;
	public byte flash_count;
	public bool modeStarted;
	public bool rightIn;
	public bool leftIn;
	public bool okToPlayVoice;
	public int checkWhich;
	public int checkTimer;
	public bool in_menu_system;
    /// <summary>
    /// The next mode-score entry that evt_mode_top_scores shows; it persists between calls, so each
    /// screen continues where the last one stopped.
    /// </summary>
    int modeScoreIndex;
    /// <summary>
    /// The highest valid mode-score index, set once in the constructor as the handler's count minus
    /// one.
    /// </summary>
    int modeScoreTop;
    /// <summary>
    /// Ten voice clips that play_the_voice works through, one clip per call.
    /// </summary>
    public List<string> attractvoice = new List<string>(new string[]{
		"attract_1",
		"attract_2",
		"attract_3",
		"attract_4",
		"attract_5",
		"attract_6",
		"attract_7",
		"attract_8",
		"attract_9",
		"attract_10"
	});
	/// <summary>
	/// Position of the next clip in attractvoice; it wraps to 0 after the last clip.
	/// </summary>
	public int attractvoice_index;
	public myAttractMode(pinballController game) : base(game, 1, "myattractmode", "system")
	{

		this.game = game;
		modeStarted = false;
		rightIn = false;
		leftIn = false;
		okToPlayVoice = true;
        modeScoreTop = highscoreHandler.getModeScoreCount() - 1;
		checkWhich = 0;

	}
	/// <summary>
	/// These two events set in_menu_system, and the flipper handlers return early while it is true.
	/// </summary>
	public bool evt_menusystem_started()
	{
		in_menu_system = true;
		return true;
	}
	public bool evt_menusystem_ended()
	{
		in_menu_system = false;
		return true;
	}
	public void turn_off_coils_ballsearch()
	{
		pinAPI.disable_48Vcoil();
	}
	public void eject_scoop_middle()
	{
		coilControl.coils["left_middle_scoop"].pulse(-1);
	}
	public void eject_scoop_rear()
	{
		coilControl.coils["rear_door_scoop"].pulse(-1);
	}
	public void eject_scoop_front()
	{
		coilControl.coils["left_front_scoop"].pulse(-1);
	}
	public void eject_shooter_lane()
	{
		// The only eject that passes coilControl.launchLowest to pulse; the others pass -1.
		coilControl.coils["autofire"].pulse(coilControl.launchLowest);
	}
	public void eject_post_ball()
	{
		coilControl.coils["right_stop_post"].pulse(-1);
	}
	public void eject_VUK_ball()
	{
		coilControl.coils["upper_PF_VUK"].pulse(-1);
	}
	public void playAttractVoice()
	{
		if (!game.machine_ready)
		{
			return;
		}
		_ = okToPlayVoice;
	}
	/// <summary>
	/// Shuffle runs only when the index is back at 0, which is once per pass, and each clip plays
	/// once per pass. okToPlayVoice stays false from here until the 25 s attract_voice delay sets
	/// it back. evt_game_started cancels that delay, so the flag cannot come back on during a game.
	/// </summary>
	public void play_the_voice()
	{
		okToPlayVoice = false;
		if (attractvoice_index == 0)
		{
			attractvoice.Shuffle();
		}
		audioHelper.playVoice_noduck(attractvoice[attractvoice_index]);
		attractvoice_index++;
		if (attractvoice_index >= attractvoice.Count)
		{
			attractvoice_index = 0;
		}
		delaySystem.delay("attract_voice", Name, 25, delegate ()
		{
			okToPlayVoice = true;
		}, null);
	}
	/// <summary>
	/// Acts only while modeStarted is true. Because of the early return, leftIn is not set while
	/// the menu is open.
	/// </summary>
	public bool sw_leftFlipper_active()
	{
		if (modeStarted)
		{
			if (in_menu_system)
			{
				return true;
			}
			if (okToPlayVoice)
			{
				playAttractVoice();
			}
			leftIn = true;
		}
		return true;
	}
	public bool sw_leftFlipper_inactive()
	{
		if (modeStarted)
		{
			leftIn = false;
		}
		return true;
	}
	public bool sw_rightFlipper_active()
	{
		if (modeStarted)
		{
			if (in_menu_system)
			{
				return true;
			}
			if (okToPlayVoice)
			{
				playAttractVoice();
			}
			rightIn = true;
		}
		return true;
	}
	public bool sw_rightFlipper_inactive()
	{
		if (modeStarted)
		{
			rightIn = false;
		}
		return true;
	}
	/// <summary>
	/// Cancelling attract_voice keeps okToPlayVoice false until evt_start_attract sets it again.
	/// </summary>
	public bool evt_game_started()
	{
		okToPlayVoice = false;
		modeStarted = false;
		delaySystem.cancel_delayed("attract_voice", Name);
		return true;
	}

	/// <summary>
	/// Without hardware, machine_ready stays false, so the evt_start_attract guard stops it from
	/// doing anything.
	/// </summary>
	public bool evt_machine_state_3()
	{

		if (!game.hardware_connected)
		{
			return true;
		}
		game.display.remove_text_by_name("boot_statusA", true);
		game.display.remove_text_by_name("boot_statusB", true);
		game.display.remove_text_by_name("boot_statusC", true);
		game.display.remove_text_by_name("boot_statusD", true);
		game.display.remove_text_by_name("boot_statusE", true);
		// Set before raising start_attract, because evt_start_attract returns early unless
		// machine_ready is true.
		game.machine_ready = true;
		game.callEvent("start_attract");
		
		return true;
	}
	public bool evt_ball_starting()
	{

		// Cancels any pending kill_coils delay registered under this mode's name.
		delaySystem.cancel_delayed("kill_coils", Name);
		return true;
	}
	public bool evt_start_attract()
	{
		if (!game.machine_ready)
		{
			return true;
		}
		game.display.Text("_______________Starting MYATTRACT MODE (TCM)");
        game.logicMode.apronControl(true);
        game.logicMode.giBinaryControl(true);
        modeStarted = true;
		okToPlayVoice = true;
		// LEDs are blanked only when no game update is in progress.
		if (!game.machinemode.game_updating)
		{
			pinAPI.set_all_leds(0, 0, 0, true);
		}
		return true;
	}
	/// <summary>
	/// With sw_diverter_active, the diverter coil follows the switch: pulsed when the switch closes
	/// and disabled when it opens.
	/// </summary>
	public bool sw_diverter_inactive()
	{
		coilControl.coils["diverter"].disable();
		return true;
	}
	public bool sw_diverter_active()
	{
		coilControl.coils["diverter"].pulse(-1);
		return true;
	}
	public bool evt_last_scores_clear()
	{
		return true;
	}
	public void collision(Collider2D collision, GameObject go)
	{
	}
	public bool evt_TESTINGM(string msg)
	{
		return true;
	}
	public bool evt_fangclub()
	{
		game.display.videoBase("fangclub");
		game.coindropmode.update_display();
		return true;
	}
    public bool evt_grand_champion()
    {
        game.display.videoBase("attract_grand");
        game.display.baseTextChunkyAttract("grand_champ", game.TCMoffwhite, game.TCMblack, -5, 0f, 14, "GRAND CHAMPION", "center", 640, 160, 0, 0.5, 6.5);
        (string nameScore, long numberScore) = highscoreHandler.getScore(0);
        // A name that is empty or made of one to three spaces is replaced with a fixed fallback,
        // so the champion line is never blank.
        if (nameScore == " " || nameScore == "  " || nameScore == "   " || nameScore == "")
        {
            nameScore = "ZEPHYR";
        }
        game.display.baseTextChunkyAttract("grand_champ_left", game.TCMoffwhite, game.TCMblack, -5, 0f, 20, nameScore, "center", 640, 340, 0, 0.5, 6.5);
        // Convert.ToDecimal with "#,##0" adds group separators; for example, 1234567 becomes
        // "1,234,567" in a comma-grouping culture.
        game.display.baseTextChunkyAttract("grand_champ_right", game.TCMoffwhite, game.TCMblack, -5, 0f, 14, Convert.ToDecimal(numberScore).ToString("#,##0"), "center", 640, 530, 0, 0.5, 6.5);
        
        game.coindropmode.update_display();
        return true;

    }
    /// <summary>
    /// Score index 0 belongs to evt_grand_champion, so this screen covers indices 1 to 5, with rows
    /// at 160 + i*80, from 240 to 560.
    /// </summary>
    public bool evt_top5_scores()
	{
		game.display.videoBase("attract_top5");
		game.display.baseTextChunkyAttract("_top5_score", game.TCMoffwhite, game.TCMblack, -5, 0f, 14, "TOP SCORES", "center", 640, 105, 0, 0.5, 8.5);
		for (int i = 1; i < 6; i++)
		{
            (string nameScore, long numberScore) = highscoreHandler.getScore(i);
            // Object names use i+1, so their suffixes run from 2 to 6, not 1 to 5.
            int j = i + 1;
			StringBuilder placeName = new StringBuilder("_last_place");
			placeName.Append(j.ToString());
			StringBuilder playerName = new StringBuilder("_last_player");
			playerName.Append(j.ToString());
			StringBuilder scoreName = new StringBuilder("_last_p_score");
			scoreName.Append(j.ToString());
			StringBuilder place = new StringBuilder("");
			switch (i)
			{
				case 1:
					{
						place.Append("1ST");
						break;
					}
				case 2:
					{
						place.Append("2ND");
						break;
					}
				case 3:
					{
						place.Append("3RD");
						break;
					}
				case 4:
					{
						place.Append("4TH");
						break;
					}
				case 5:
					{
						place.Append("5TH");
						break;
					}
			}
			game.display.baseTextChunkyAttract(placeName.ToString(), game.TCMoffwhite, game.TCMblack, -5, 0f, 7, place.ToString(), "right", 190, 160 + (i * 80), 0, 0.5, 8.5);
			game.display.baseTextChunkyAttract(playerName.ToString(), game.TCMoffwhite, game.TCMblack, -5, 0f, 7, nameScore, "left", 230, 160 + (i * 80), 0, 0.5, 8.5);
            
            game.display.baseTextChunkyAttract(scoreName.ToString(), game.TCMoffwhite, game.TCMblack, -5, 0f, 7, Convert.ToDecimal(numberScore).ToString("#,##0"), "right", 1200, 160 + (i * 80), 0, 0.5, 8.5);
		}
		game.coindropmode.update_display();
		return true;
	}
    /// <summary>
    /// Shows three mode scores per call, with titles at heights 85, 265 and 445 and the player and
    /// score 80 below each title. Example with five entries (modeScoreTop 4): the first call shows
    /// 0, 1, 2 and the next shows 3, 4, 0.
    /// </summary>
    public bool evt_mode_top_scores()
    {
        game.display.videoBase("attract_top5");
        int height = 85;
        for (int i = 0; i < 3; i++)
        {

            (string modeName, string player, long score) = highscoreHandler.getModeNamePlayerAndScore(modeScoreIndex);
            // Object names include modeName, so each mode's texts are separate display objects.
            game.display.baseTextChunkyAttract("modeText" + modeName, game.TCMoffwhite, game.TCMblack, -5, 0f, 7, "TOP " + modeName, "center", 640, height, 0, 0.5, 1999);
            game.display.baseTextChunkyAttract("modePlayer" + modeName, game.TCMoffwhite, game.TCMblack, -5, 0f, 7, player, "left", 80, height + 80, 0, 0.5, 1999);
            game.display.baseTextChunkyAttract("modeScore" + modeName, game.TCMoffwhite, game.TCMblack, -5, 0f, 7, game.convertScore(score), "right", 1200, height + 80, 0, 0.5, 1999);
            height += 180;
            modeScoreIndex++;
            if (modeScoreIndex > modeScoreTop)
            {
                modeScoreIndex = 0;
            }
        }
        game.coindropmode.update_display();
        return true;
    }
    /// <summary>
    /// Only players with a score above zero get rows. The row position uses the list index, so a
    /// skipped player leaves a gap at 260 + i*100.
    /// </summary>
    public bool evt_last_scores_short()
	{
		game.display.videoBase("attract_lastgame_short");
		game.display.baseTextChunkyAttract("_last_scores", game.TCMoffwhite, game.TCMblack, -5, 0f, 14, "LAST GAME", "center", 640, 105, 0, 0.5, 6.5);
		for (int i = 0; i < highscoreHandler.last_scores.Count; i++)
		{
			if (highscoreHandler.last_scores[i] > 0L)
			{
				int playerNumber = i + 1;
				StringBuilder playerName = new StringBuilder("_last_player");
				playerName.Append(playerNumber.ToString());
				StringBuilder scoreName = new StringBuilder("_last_p_score");
				scoreName.Append(playerNumber.ToString());
				StringBuilder playerLabel = new StringBuilder("PLAYER ");
				playerLabel.Append(playerNumber.ToString());
				game.display.baseTextChunkyAttract(playerName.ToString(), game.TCMoffwhite, game.TCMblack, -5, 0f, 8, playerLabel.ToString(), "left", 120, 260 + (i * 100), 0, 0.5, 6.5);
				game.display.baseTextChunkyAttract(scoreName.ToString(), game.TCMoffwhite, game.TCMblack, -5, 0f, 8, Convert.ToDecimal(highscoreHandler.last_scores[i]).ToString("#,##0"), "right", 1200, 260 + (i * 100), 0, 0.5, 6.5);
			}
		}
		game.coindropmode.update_display();
		return true;
	}
	/// <summary>
	/// Same layout as evt_last_scores_short, but with the long video and 14.5 instead of 6.5 as the
	/// last argument of each text.
	/// </summary>
	public bool evt_last_scores_long()
	{
		game.display.videoBase("attract_lastgame_long");
		game.display.baseTextChunkyAttract("_last_scores", game.TCMoffwhite, game.TCMblack, -5, 0f, 14, "LAST GAME", "center", 640, 105, 0, 0.5, 14.5);
		for (int i = 0; i < highscoreHandler.last_scores.Count; i++)
		{
			if (highscoreHandler.last_scores[i] > 0L)
			{
				int playerNumber = i + 1;
				StringBuilder playerName = new StringBuilder("_last_player");
				playerName.Append(playerNumber.ToString());
				StringBuilder scoreName = new StringBuilder("_last_p_score");
				scoreName.Append(playerNumber.ToString());
				StringBuilder playerLabel = new StringBuilder("PLAYER ");
				playerLabel.Append(playerNumber.ToString());
				game.display.baseTextChunkyAttract(playerName.ToString(), game.TCMoffwhite, game.TCMblack, -5, 0f, 8, playerLabel.ToString(), "left", 120, 260 + (i * 100), 0, 0.5, 14.5);
				game.display.baseTextChunkyAttract(scoreName.ToString(), game.TCMoffwhite, game.TCMblack, -5, 0f, 8, Convert.ToDecimal(highscoreHandler.last_scores[i]).ToString("#,##0"), "right", 1200, 260 + (i * 100), 0, 0.5, 14.5);
			}
		}
		game.coindropmode.update_display();
		return true;
	}
	public bool evt_byte_read_error()
	{
		return true;
	}
	/// <summary>
	/// Logs the received message through game.Debug with a fixed prefix.
	/// </summary>
	public bool evt_error_msg(string s)
	{
		StringBuilder builder = new StringBuilder("prinodex_error_msg_received__");
		builder.Append(s);
		game.Debug(builder.ToString());
		return true;
	}
}
