/*
 * Runs the end-of-game screen where players type six-character names for new high scores.
 * start_highscore_mode merges the six stored classic scores with each player's score, sorts them,
 * and queues one entry per player who lands in the top six, then one per new mode top score.
 * highscore_entry_single sets up the front entry; flipper switches move current_position through
 * letter_list, the button handlers confirm, erase, space or end, and a delayed nameTimeOut submits
 * whatever is there. enterName filters the name, records it, removes the front entry, and either
 * schedules the next entry or writes the table back and calls game.highscore_finished. Every step
 * shares initials, whichInitialChanging, current_position, readyToEnd and canTypeName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Text;

using static delaySystem;
/// <summary>
/// A system mode whose switch handlers only act while modeStarted is true; the rest of the time
/// they return true and do nothing.
/// </summary>
public class highscoreMode : Mode {
	pinballController game;


    public bool modeStarted = false;
    /// <summary>
    /// Cursor index into letter_list, kept in 0..28 by the flipper handlers: 0..25 are letters, 26
    /// is back, 27 is space and 28 is end.
    /// </summary>
    public int current_position;
    public string player_entering;
    public int player_entering_index;
    public long score_entering;
    /// <summary>
    /// Index 0..5 into the sorted temp_high_score_table where the current player's score landed; 0
    /// is shown as grand champion.
    /// </summary>
    public int place_entering;
    public int mode_index_entering;
    public ArrayList score_table;

	public List<(string, long, int)> high_score_table;
	public List<highScoreEntry> high_score_entries;

	/// <summary>
	/// Which of the six name slots (0..5) is being edited.
	/// </summary>
	public int whichInitialChanging;

	/// <summary>
	/// Indexed by player number 0..3; once a player has entered a name, later entries for the same
	/// player reuse the six initials stored in playerNames instead of asking again.
	/// </summary>
	bool[] playerNameEntered = new bool[4];
	string[,] playerNames = new string[4,6];
	/// <summary>
	/// One single-character string per slot, shown through init_texts at the same index.
	/// </summary>
	string[] initials = new string[6];
	/// <summary>
	/// init_objects and init_texts are parallel lists: element i is the text object for slot i,
	/// rebuilt on each start.
	/// </summary>
	List<GameObject> init_objects = new List<GameObject>();
	List<appendTextX> init_texts = new List<appendTextX>();

	/// <summary>
	/// Only the first 26 characters are ever written into a slot; positions 26 to 28 are handled as
	/// control icons in update_char.
	/// </summary>
	public string letter_list;

	/// <summary>
	/// Slot i is drawn at initialsXpos + i * initialsXspacing, so slot 3 sits at 580 + 240 = 820
	/// and its underline at 577 + 240 = 817.
	/// </summary>
	int initialsXpos = 580;
	int initialsXpos_line = 577;
	int initialsXspacing = 80;
	/// <summary>
	/// Set when the last slot is confirmed; the next update_char then calls nameComplete.
	/// </summary>
	bool readyToEnd;
	/// <summary>
	/// False during auto-fill and after the last slot is confirmed, so buttonPress ignores further
	/// presses.
	/// </summary>
	bool canTypeName;

    string[] charNames = {"init_0", "init_1", "init_2", "init_3", "init_4", "init_5"};

	/// <summary>
	/// Holds the six stored scores plus one PLAYER_n row per player; after sorting, its first six
	/// rows become the new classic table.
	/// </summary>
	public List<(string, long)>  temp_high_score_table  = new List<(string, long)>();
    public List<(string, string, long)> temp_mode_score_table;
	/// <summary>
	/// Fallback names, each padded to exactly six characters so names[0][i] is valid for i from 0
	/// to 5.
	/// </summary>
	public List<string> names = new List<string>()
	{
		"FRANK ",
		"SALLY ",
		"PAM   ",
		"JERRY ",
		"KIRK  ",
	};

	/// <summary>
	/// Delay handed to delaySystem for the "nameTimeOut" job, which every input schedules again
	/// under the same name.
	/// </summary>
	public double nameTimeoutPer = 5;
	/// <summary>
	/// Copied from pricing settings on each start; checkForTop awards a credit only when it is set.
	/// </summary>
	public bool creditForTop4 = false;
	public bool nameAlreadyEntered = false;

	/// <summary>
	/// Uppercase substrings; a name containing any of them is rejected by enterName.
	/// </summary>
	List<string> invalidWords = new List<string>();
	/// <summary>
	/// The letter list and word filter are built once here; per-session state is reset in
	/// start_highscore_mode.
	/// </summary>
	public highscoreMode(pinballController game)  : base(game, 99999, "highscoreMode", "system"){
        this.game = game;

        this.letter_list = "ABCDEFGHIJKLMNOPQRSTUVWXYZ<_!";

        modeStarted = false;

		listOfWordsWeDontAllow();

        temp_high_score_table = new List<(string, long)>();

		high_score_entries = new List<highScoreEntry>();

    }

    public void start_highscore_mode()
    {
        this.player_entering = "";
        this.score_entering = 0;
        this.place_entering = 0;
        this.current_position = 0;
        this.whichInitialChanging = 0;
		this.nameTimeoutPer = game.highScoreEntryTimeout;

		// Pending game events are cleared before the mode sets up its own delays.
		game.removeAllEvents();

		playerNameEntered[0] = false;
		playerNameEntered[1] = false;
		playerNameEntered[2] = false;
		playerNameEntered[3] = false;

        this.creditForTop4 = game.machine_pricing.bonus_highscore.value;

        var player_count = game.getPlayerCount();

		high_score_entries.Clear();
		temp_high_score_table.Clear();

		// Pulls stored classic scores 0 to 5 as (name, score) pairs.
		for(int i = 0; i < 6; i++)
		{
			temp_high_score_table.Add(highscoreHandler.getScore(i));
		}

		// Player scores are labelled PLAYER_1, PLAYER_2 and so on, so after the sort a row can be
		// traced back to the player who made it.
		for (int i = 0; i < player_count; ++i)
        {
			StringBuilder playerLabel = new StringBuilder("PLAYER_");
			playerLabel.Append((i  + 1).ToString());
            temp_high_score_table.Add( (playerLabel.ToString(), game.getPlayerScore(i+1))); //push the player scores in to find where they'll go
        }

        // Sorts descending by score. With stored scores 500, 400, 300, 200, 100 and 50, a player 2
        // score of 350 ends up at index 2.
        this.temp_high_score_table.Sort((e1, e2) => e2.Item2.CompareTo(e1.Item2));

        // Only the top six rows count. A PLAYER_ label there marks a qualifying player and its
        // index becomes the place. Stored names never carry that label, because enterName rejects
        // anything containing PLAYER. Entries are queued in place order, so the best-placed player
        // enters first.
        for (int i = 0; i < 6; i++){
			(string, long) entry = temp_high_score_table[i];
			string playerName = entry.Item1;
			long playerScore = entry.Item2;
            if(playerName.Contains("PLAYER_"))
            {
				high_score_entries.Add(new highScoreEntry(playerName,playerScore, true,  i, false,  " ", 0));
			}
		}

		{
			// Mode top scores are appended after all classic entries, and only for player indexes
			// 0 to 3, because playerNameEntered and playerNames hold four players.
			int modeCount = highscoreHandler.getModeScoreCount();
			for (int i = 0; i < modeCount; i++)
			{
				var modeScore = highscoreHandler.getModeScoreObject(i);

				if(modeScore.newTopScoreSet)
				{
					int pIndex = modeScore.playerIndex;

					if(pIndex > -1 && pIndex <4)//top score only works for 4 players for right now
					{
						game.display.Text("PLAYER_" + (pIndex+1).ToString() + " GOT A HIGH SCORE IN " + modeScore.modeName);
                        StringBuilder playerLabel = new StringBuilder("PLAYER_");
                        playerLabel.Append((pIndex+1).ToString());
                        high_score_entries.Add(new highScoreEntry(playerLabel.ToString(), modeScore.modeTopScore.theScore, false, 0, true, modeScore.modeName, i));
					}
				}
			}
		}

		audioHelper.stopMusic();

		// With no qualifying entries, the last scores are saved and match_started fires straight
		// away, and no entry screen is built.
		if(high_score_entries.Count == 0)
		{
			update_last_scores();

			modeStarted = false;
			game.callEvent("match_started");
			return;
		}
		else
		{
			modeStarted = true;

			// From here the display is built once per session; highscore_entry_single only updates
			// these named texts for each entry.
			game.display.videoBase("highscore_BG", -1);

			init_objects.Clear();
			init_texts.Clear();

			game.display.baseTextChunkyHighScore("newHighScore", game.TCMoffwhite, game.TCMblack, -5, 0, 15, " ", 640, 140, 0, "TCM_DB", "center");
			 game.display.addAnimatedText(new textAnimate(game, "newHighScore", "chunky", 640, 140, 3, 3, "shake", "single"), "base");

       	    game.display.baseTextChunky("_place_entering", game.TCMoffwhite, game.TCMblack, -5, 0, 8, " ", 50, 342, 0, "TCM_1", "left");
 		   	game.display.baseTextFlat("_score_entering", game.TCMoffwhite, -5, 0, 10, " ", 1230, 342, 0, .5f, text_justify: "right", layout: "TCM_1", appendTextBool: false, text_behavior: "appendText_DH_flat");
       	    game.display.baseTextChunky("_player_entering", game.TCMoffwhite, game.TCMblack, -5, 0, 7, player_entering.Replace("_", " "), 50, 545, 0, "TCM_1", "left");

			//make a text for the underscore of the initial
			game.display.baseTextFlat("init_0a", game.TCMoffwhite, -5, 0, 8, "_", initialsXpos_line, 555, 0, text_justify: "center", layout: "TCM_DB", appendTextBool: false, text_behavior: "appendText_DH_flat");
			game.display.baseTextFlat("init_1a", game.TCMoffwhite, -5, 0, 8, "_", initialsXpos_line + initialsXspacing, 555, 0,  text_justify: "center", layout: "TCM_DB", appendTextBool: false, text_behavior: "appendText_DH_flat");
			game.display.baseTextFlat("init_2a", game.TCMoffwhite, -5, 0, 8, "_", initialsXpos_line + initialsXspacing * 2, 555, 0, text_justify: "center", layout: "TCM_DB", appendTextBool: false, text_behavior: "appendText_DH_flat");
			game.display.baseTextFlat("init_3a", game.TCMoffwhite, -5, 0, 8, "_", initialsXpos_line + initialsXspacing * 3, 555, 0, text_justify: "center", layout: "TCM_DB", appendTextBool: false, text_behavior: "appendText_DH_flat");
			game.display.baseTextFlat("init_4a", game.TCMoffwhite, -5, 0, 8, "_", initialsXpos_line + initialsXspacing * 4, 555, 0, text_justify: "center", layout: "TCM_DB", appendTextBool: false, text_behavior: "appendText_DH_flat");
			game.display.baseTextFlat("init_5a", game.TCMoffwhite, -5, 0, 8, "_", initialsXpos_line + initialsXspacing * 5, 555, 0, text_justify: "center", layout: "TCM_DB", appendTextBool: false, text_behavior: "appendText_DH_flat");

			//make texts for the initials
            init_objects.Add(game.display.baseTextFlat("init_0", game.TCMoffwhite, -5, 0, 12, initials[0], initialsXpos, 545, 3, text_justify: "center", layout: "TCM_DB", appendTextBool: false, text_behavior: "appendText_DB_flat"));
			init_objects.Add(game.display.baseTextFlat("init_1", game.TCMoffwhite, -5, 0, 12, initials[1], initialsXpos + initialsXspacing, 545, 3,  text_justify: "center", layout: "TCM_DB", appendTextBool: false, text_behavior: "appendText_DB_flat"));
			init_objects.Add(game.display.baseTextFlat("init_2", game.TCMoffwhite, -5, 0, 12, initials[2], initialsXpos + initialsXspacing * 2, 545, 3, text_justify: "center", layout: "TCM_DB", appendTextBool: false, text_behavior: "appendText_DB_flat"));
			init_objects.Add(game.display.baseTextFlat("init_3", game.TCMoffwhite, -5, 0, 12, initials[3], initialsXpos + initialsXspacing * 3, 545, 3, text_justify: "center", layout: "TCM_DB", appendTextBool: false, text_behavior: "appendText_DB_flat"));
			init_objects.Add(game.display.baseTextFlat("init_4", game.TCMoffwhite, -5, 0, 12, initials[4], initialsXpos + initialsXspacing * 4, 545, 3, text_justify: "center", layout: "TCM_DB", appendTextBool: false, text_behavior: "appendText_DB_flat"));
			init_objects.Add(game.display.baseTextFlat("init_5", game.TCMoffwhite, -5, 0, 12, initials[5], initialsXpos + initialsXspacing * 5, 545, 3, text_justify: "center", layout: "TCM_DB", appendTextBool: false, text_behavior: "appendText_DB_flat"));

			foreach(GameObject go in init_objects)
			{
                appendTextX appInit = go.GetComponent<appendTextX>();
				init_texts.Add(appInit);
			}

			// The three control icons start at x -200, the same position update_char moves them
			// back to before placing one on the current slot.
			game.display.baseImage("end_icon", -200, 545, -5, 0, 0, 65535, 3);
			game.display.baseImage("back_icon", -200, 545, -5, 0, 0, 65535, 3);
			game.display.baseImage("space_icon", -200, 545, -5, 0, 0, 65535, 3);

			this.highscore_entry_single();
		}
	}

    public bool highscore_entry_single()
    {
		// Everything per entry is reset here, because enterName schedules this method again for
		// each remaining entry.
		nameAlreadyEntered = false;
		clearInitials();

		this.whichInitialChanging = 0;
        this.current_position = 0;

		// Always works on the front of high_score_entries; enterName removes that entry when the
		// name is accepted.
		player_entering_index = high_score_entries[0].playerIndex;
        this.player_entering = high_score_entries[0].playerName;
        this.score_entering = high_score_entries[0].score;



		// A player who already named an earlier entry gets the stored initials copied in and skips
		// typing.
		if(playerNameEntered[player_entering_index])
		{
			for(int i = 0; i < 6; ++i)
			{
				initials[i] = playerNames[player_entering_index, i];
			}
			nameAlreadyEntered = true;
		}

		    // convert_place also plays the place speech and may award a credit, so it runs once
		    // for each high score entry.
		    if(high_score_entries[0].isHighScore)
			{
			   this.place_entering = high_score_entries[0].place;
               if (this.place_entering == 0)
               {
                   game.display.update_chunky_text("newHighScore", "NEW GRAND CHAMPION");
               }
               else
               {
                   game.display.update_chunky_text("newHighScore", "NEW HIGH SCORE");
               }
               game.display.update_chunky_text("_place_entering", convert_place(this.place_entering));
			}

		    // Runs after the high score block, so for a mode score its titles are the ones left on
		    // screen.
		    if(high_score_entries[0].isModeScore)
			{
			   mode_index_entering = high_score_entries[0].modeIndex;
			   game.display.update_chunky_text("newHighScore", high_score_entries[0].modeName);
               game.display.update_chunky_text("_place_entering", "TOP SCORE");
               audioHelper.speechRange("new_highscore_", 2, true, true, true);
			}


        game.display.update_flat_text("_score_entering", game.convertScore(this.score_entering));
        game.display.update_chunky_text("_player_entering", this.player_entering.Replace("_", " "));

		this.readyToEnd = false;
		// Auto-fill path: the typing timeout is cancelled, the stored initials appear after 1 and
		// are submitted after 1.5.
		if(nameAlreadyEntered == true) //the name has already been entered. Show the initials are here already
		{
			canTypeName = false;
			delaySystem.cancel_delayed("nameTimeOut", Name);
			delaySystem.delay(Name: "IknowYourNameA", modeName: Name, Delay: 1, new AnonDelayedHandler(() => writeNameAuto()));
			delaySystem.delay(Name: "IknowYourNameB", modeName: Name, Delay: 1.5, new AnonDelayedHandler(() => nameAutoFill()));

		}
		else
		{
			// Typing path: update_char shows the letter at position 0 in slot 0, the timeout is
			// armed, and a voice line named after the label plays, for example
			// PLAYER_2_state_name.
			canTypeName = true;
			this.update_char();
			delaySystem.delay("nameTimeOut", Name, nameTimeoutPer, new AnonDelayedHandler(() => nameTimeOut()));
			StringBuilder stateNameVoice = new StringBuilder(this.player_entering);
			stateNameVoice.Append("_state_name");
			audioHelper.playVoice(stateNameVoice.ToString(), false);
			// Random.Range with integers excludes the maximum, giving 0..98, so this plays on 10
			// of 99 values.
			if(UnityEngine.Random.Range(0, 99) < 10)
			{
				audioHelper.playVoice("hitch_high_0", false);
			}
		}

        return true;
    }

	public void clearInitials()
	{
		for(int i = 0; i < 6; i++)
		{
			initials[i] = " ";
			init_texts[i].update_(" ");
		}
	}

    /// <summary>
    /// Plays the grand champion or high score speech, then maps the place to its label; places 0 to
    /// 3 also go through checkForTop, and any value outside 0 to 5 gives ERROR.
    /// </summary>
    public string convert_place(int place)
    {
        if (place == 0)
        {
            audioHelper.speechRange("new_grand_", 2, false, true, true);
        }
        else
        {
            audioHelper.speechRange("new_highscore_", 2, false, true, true);
        }

        switch (place)
        {
            case 0:
                checkForTop();
                return "GRAND CHAMPION";
            case 1:
                checkForTop();

                return "1ST PLACE";
            case 2:
                checkForTop();

                return "2ND PLACE";
            case 3:
                checkForTop();
                return "3RD PLACE";

            case 4:
                return "4TH PLACE";

            case 5:
                return "5TH PLACE";
            default:
                return "ERROR";
        }
    }

	/// <summary>
	/// Adds one earned credit, fires the knocker once and counts it in the audits, unless the bonus
	/// setting is off or the game is on free play.
	/// </summary>
	public void checkForTop()
	{
		if(creditForTop4 && !game.freeplay)
		{
			game.addEarnedCredits(1);
			game.knockershakermode.knockerCounts(1);
			game.game_audits.highscore_credits_awards.which += 1;
		}
	}

    /// <summary>
    /// Redraws the cursor. The edited slot blinks, except slot 5 once readyToEnd is set; all other
    /// slots show steadily. Letters are written into the slot; for 26 to 28 the slot is blanked and
    /// the matching icon is drawn there. For example, slot 2 with position 27 puts the space icon
    /// at x 740.
    /// </summary>
    public void update_char()
    {
        string the_letter = letter_list[this.current_position].ToString();

		for(int i = 0; i < 6; i++)
		{
			if(i == whichInitialChanging)
			{
				if(whichInitialChanging == 5 && readyToEnd == true)
				{
					init_texts[i].isBlinking = false;
					init_texts[i].textOn();
				}
				else
				{
					init_texts[i].isBlinking = true;
				}


			}
			else
			{
				init_texts[i].isBlinking = false;
				init_texts[i].textOn();
			}

		}

		game.display.update_image("end_icon", -200, 545, 0);
		game.display.update_image("back_icon", -200, 545, 0);
		game.display.update_image("space_icon", -200, 545, 0);

        if (current_position < 26)
        {
            initials[whichInitialChanging] = the_letter;
            init_texts[whichInitialChanging].update_(the_letter);
		}
		else
		{
			initials[whichInitialChanging] = " ";
			init_texts[whichInitialChanging].update_(" ");
			switch (current_position)
			{
				case (26):
					game.display.update_image("back_icon", initialsXpos + (initialsXspacing * whichInitialChanging), 545, 0);
					break;
				case (27):
					game.display.update_image("space_icon", initialsXpos + (initialsXspacing * whichInitialChanging), 545, 0);
					break;
				case (28):
					game.display.update_image("end_icon", initialsXpos + (initialsXspacing * whichInitialChanging), 545, 0);
					break;
			}

		}
		// This is how confirming the last slot finishes the name: buttonPress sets readyToEnd
		// before calling update_char.
		if(whichInitialChanging == 5 && readyToEnd == true)
		{
            nameComplete();
		}
    }

	/// <summary>
	/// Clears the stored last scores, then records each player's score by zero-based index and
	/// saves. It runs both when nobody qualifies and after the last entry.
	/// </summary>
	public void update_last_scores()
	{
		highscoreHandler.reset_last_scores();

		var total_players = game.getPlayerCount();
		    for (int j = 0; j < total_players; j++)
        {
            var lastScore = game.getPlayerScore(j+1);
			highscoreHandler.update_last_score(j, lastScore);
        }
		highscoreHandler.save_scores();
	}


    /// <summary>
    /// If no slot was confirmed yet, a shuffled fallback name fills all six slots; otherwise the
    /// slots are submitted as they stand, untouched slots as spaces.
    /// </summary>
    public void nameTimeOut()
    {
		//Generate a random name
		if(whichInitialChanging == 0)
		{
			names.Shuffle();
			for(int i = 0; i < 6; i++)
			{
				initials[i] = names[0][i].ToString();
			}
		}


		StringBuilder allInitials = new StringBuilder(initials[0]);
		allInitials.Append(initials[1]);
		allInitials.Append(initials[2]);
		allInitials.Append(initials[3]);
		allInitials.Append(initials[4]);
		allInitials.Append(initials[5]);
		enterName(allInitials.ToString());
    }

	/// <summary>
	/// First step of auto-fill: shows the copied initials steadily with a sound, before
	/// nameAutoFill submits them.
	/// </summary>
	public void writeNameAuto()
	{
		for(int i = 0; i < 6; i++)
		{
			init_texts[i].update_(initials[i]);
			init_texts[i].isBlinking = false;
			init_texts[i].textOn();
		}
		audioHelper.playSFX("comboX1", loops: false, volume_multiplier: .5f);
	}

	public void nameAutoFill()
	{
		StringBuilder allInitials = new StringBuilder(initials[0]);
		allInitials.Append(initials[1]);
		allInitials.Append(initials[2]);
		allInitials.Append(initials[3]);
		allInitials.Append(initials[4]);
		allInitials.Append(initials[5]);
		enterName(allInitials.ToString());

	}

	public void rareVoice()
	{
		if(UnityEngine.Random.Range(0, 99) < 10)
		{
			audioHelper.playVoice("hitch_high_1", false);
		}
	}

	/// <summary>
	/// Moves the cursor back one position, wrapping from 0 to 28. It returns false only when the
	/// press was used to move the cursor.
	/// </summary>
	public bool sw_leftFlipper_active()
	{
		if(modeStarted == true)
		{
			if(nameAlreadyEntered == true)
			{
				//Just let the player see the initials
				return true;
			}
			else
			{
				audioHelper.playSFX("select_letter_left", loops: false, volume_multiplier: .5f);
				readyToEnd = false;
				// Any cursor move cancels a pending end, so the player must confirm the last slot
				// again.
				this.current_position--;
				if (this.current_position < 0)
				{
					this.current_position = 28;
				}
				this.update_char();
				delaySystem.delay("nameTimeOut", Name, nameTimeoutPer, new AnonDelayedHandler(() => nameTimeOut()));
				return false;
			}


		}
		return true;
	}
	/// <summary>
	/// Mirror of the left flipper: moves forward and wraps from 28 to 0.
	/// </summary>
	public bool sw_rightFlipper_active()
	{
		if(modeStarted == true)
		{
			if(nameAlreadyEntered == true)
			{
				//Just let the player see the initials
				return true;
			}
			else
			{
				audioHelper.playSFX("select_letter_right", loops: false, volume_multiplier: .5f);
				readyToEnd = false;
				this.current_position++;
				if (this.current_position > 28)
				{
					this.current_position = 0;
				}
				this.update_char();
				delaySystem.delay("nameTimeOut", Name, nameTimeoutPer, new AnonDelayedHandler(() => nameTimeOut()));
				return false;
			}


		}
		return true;
	}

	/// <summary>
	/// Handles confirm for the current cursor value. A letter advances the slot, or on slot 5
	/// finishes the name. Back blanks the current slot and steps back one. Space blanks the slot
	/// and advances. End blanks the slot and finishes the name.
	/// </summary>
	public void buttonPress()//name enter!!!!!
	{
		if(nameAlreadyEntered == true || canTypeName == false)
		{
			//Just let the player see the initials...
			return;
		}

        if (current_position < 26)
        {

			// readyToEnd must be set before update_char, because update_char writes the letter
			// into slot 5 and then calls nameComplete.
			if(whichInitialChanging == 5)
			{
				readyToEnd = true;
				canTypeName = false;
			}
			else
			{
				audioHelper.playSFX("select_letter", loops: false, volume_multiplier: .5f);
				whichInitialChanging += 1;
			}
			this.update_char();
			delaySystem.delay("nameTimeOut", Name, nameTimeoutPer, new AnonDelayedHandler(() => nameTimeOut()));

			// Reaching slot 3 schedules a chance of an extra voice line halfway through the
			// timeout.
			if(whichInitialChanging == 3)
			{
				delaySystem.delay("rareVoice", Name, nameTimeoutPer/2, new AnonDelayedHandler(() => rareVoice()));
			}

            return;
        }
        else
        {
            if (current_position == 26)
            {
                initials[whichInitialChanging] = " ";
                init_texts[whichInitialChanging].update_(" ");
                // On slot 0 back only blanks the slot and does not move.
                if (whichInitialChanging > 0)
                {
                    this.whichInitialChanging--;
					this.update_char();
					audioHelper.playSFX("select_letter_back", loops: false, volume_multiplier: .5f);
					delaySystem.delay("nameTimeOut", Name, nameTimeoutPer, new AnonDelayedHandler(() => nameTimeOut()));
				}
                return;
            }
            else
            {
                if (current_position == 27)
                {
					// A space in the last slot is treated as finishing the name: the cursor jumps
					// to end and update_char completes it.
					if(whichInitialChanging == 5)
					{
						initials[whichInitialChanging] = " ";
						init_texts[whichInitialChanging].update_(" ");
						this.current_position = 28;
						readyToEnd = true;
						canTypeName = false;
						this.update_char();
					}
					else
					{
						initials[whichInitialChanging] = " ";
						init_texts[whichInitialChanging].update_(" ");
						whichInitialChanging++;
						audioHelper.playSFX("select_letter", loops: false, volume_multiplier: .5f);
						this.update_char();
						delaySystem.delay("nameTimeOut", Name, nameTimeoutPer, new AnonDelayedHandler(() => nameTimeOut()));
					}
                    return;
                }
                else
                {
                    initials[whichInitialChanging] = " ";
                    init_texts[whichInitialChanging].update_(" ");
                    this.nameComplete();
                }
            }
        }

    }

    /// <summary>
    /// Ending before any slot was confirmed submits a shuffled fallback name instead of blank
    /// initials; otherwise the icons are hidden and the six slots are joined.
    /// </summary>
    public void nameComplete()
    {
		if(whichInitialChanging == 0)
		{
			names.Shuffle();
			this.enterName(names[0]);
			return;
		}

		game.display.update_image("end_icon", -200, 545, 0);
		game.display.update_image("back_icon", -200, 545, 0);
		game.display.update_image("space_icon", -200, 545, 0);

		StringBuilder allInitials = new StringBuilder(initials[0]);
		allInitials.Append(initials[1]);
		allInitials.Append(initials[2]);
		allInitials.Append(initials[3]);
		allInitials.Append(initials[4]);
		allInitials.Append(initials[5]);
        enterName(allInitials.ToString());
    }

	/// <summary>
	/// Checks the name by substring, so any six-character name containing a listed word anywhere is
	/// rejected and typing restarts from slot 0.
	/// </summary>
	public void enterName(string theName)
	{
		bool invalidName = false;

		foreach(string word in invalidWords)
		{
			if(theName.Contains(word))
			{
				invalidName = true;
			}
		}

		if(invalidName == true)
		{
			badNameReset();
			return;
		}
		audioHelper.playSFX("select_letter_final", loops: false, volume_multiplier: .5f);
		if(high_score_entries[0].isHighScore)
		{
			// Overwrites the PLAYER_n placeholder row at this entry's place with the typed name.
			temp_high_score_table[place_entering] = (theName, score_entering);
		}

        if (high_score_entries[0].isModeScore)
		{
			// Mode top scores are stored at once through highscoreHandler; classic scores wait
			// until all entries are done.
			highscoreHandler.setModeScore(mode_index_entering, theName, score_entering);
		}

		int playerIndex = high_score_entries[0].playerIndex;
		for(int i = 0; i < 6; i++)
		{
			// Stores the initials array rather than theName, and it is this copy that later
			// entries for the same player reuse.
			playerNames[playerIndex, i] = initials[i];
		}
		playerNameEntered[playerIndex] = true;
		//Move up to the next if necessary
		high_score_entries.RemoveAt(0);
		// After the last entry the top six rows are written back, last scores are saved, and the
		// mode ends after a delay of 2.
		if(high_score_entries.Count == 0)
		{
			game.display.Text("No more entries, exiting...");
			for(int i = 0; i < 6; i++)
			{
				(string, long) entry = temp_high_score_table[i];
				string playerName = entry.Item1;
				long playerScore = entry.Item2;
				highscoreHandler.classic_score_replace(i, playerName, playerScore);
			}
			modeStarted = false;

			//Save to file
			update_last_scores();
			delaySystem.cancel_delayed("exitHighScore", Name);
		    delaySystem.delay(Name: "highscore_ovah", modeName: Name, Delay: 2, new AnonDelayedHandler(() => highscore_delayed_end()));
		}
		else
		{
			game.display.Text("Moving to next entry...");
			//Pause between next entry
			delaySystem.delay(Name: "pauseNextEntry", modeName: Name, Delay: 2, new AnonDelayedHandler(() => highscore_entry_single()));
		}


	}


	/// <summary>
	/// Cancels every delay owned by this mode, including a pending timeout, before handing control
	/// back to the game.
	/// </summary>
	public void highscore_delayed_end()
	{
		delaySystem.cancel_delayed_mode(Name);

		modeStarted = false;
		game.highscore_finished();
	}

	/// <summary>
	/// Clears all slots and restarts typing at slot 0, letter A, with a wrong-path sound.
	/// </summary>
	public void badNameReset()
	{
		for(int i = 0; i < 6; i++)
		{
			initials[i] = " ";
			init_texts[i].update_(" ");
		}
		whichInitialChanging = 0;
		readyToEnd = false;
		current_position = 0;
		canTypeName = true;
		this.update_char();
		audioHelper.playSFX("wrong_path", loops: false, volume_multiplier: .5f);
	}



	public bool sw_launchbutton_active()
	{
		if(modeStarted == false)
		{
			return true;
		}
		buttonPress();
		return true;
	}
	/// <summary>
	/// Unlike the other buttons, this one also requires game.gameStarted before it confirms.
	/// </summary>
	public bool sw_right_select_active()
	{
		if(modeStarted == false || game.gameStarted == false)
		{
			return true;
		}
		buttonPress();
		return true;
	}

	public bool sw_startButton_active()
	{
		if(modeStarted == false)
		{
			return true;
		}
		buttonPress();
		return true;
	}

	public bool sw_actionButton_active()
	{
		if(modeStarted == false)
		{
			return true;
		}
		buttonPress();
		return true;
	}

	/// <summary>
	/// Filled once from the constructor. PLAYER keeps the PLAYER_n placeholders from being stored
	/// as names. Entries ending in a space match only when a space follows that word inside the
	/// six-character name.
	/// </summary>
	public void listOfWordsWeDontAllow()
	{
		invalidWords.Add("PLAYER");
		invalidWords.Add("FUCK");
		invalidWords.Add("CUNT");
		invalidWords.Add("BITCH");
		invalidWords.Add("SHIT");
		invalidWords.Add("PUSSY");
		invalidWords.Add("TIT ");
		invalidWords.Add("BOOB");
		invalidWords.Add("NOOB");
		invalidWords.Add("SLUT");
		invalidWords.Add("FAG ");
		invalidWords.Add("FAGGOT");
		invalidWords.Add("DYKE");
		invalidWords.Add("CHINK");
		invalidWords.Add("GOOK");
		invalidWords.Add("NIGGER");
		invalidWords.Add("WIGGER");
		invalidWords.Add("NAZI");
		invalidWords.Add("RETARD");
		invalidWords.Add("QUEEF");

	}
}
