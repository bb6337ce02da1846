/*
 * Runs the machine-wide side of a pinball game: the volume, start and menu buttons, and the chain
 * of named events that carries a game from start through each ball to its end. Steps are linked by
 * game.callEvent names that the matching evt_ methods handle: game_starting raises game_started,
 * ball_starting raises ball_started, ball_drained raises ball_ending and ball_ending_EOB,
 * ball_ended either restarts a ball or raises game_ending, and highscore_ended, match_ended and
 * game_ended close the game. Timed follow-ups go through delaySystem under this mode's Name. The
 * start button does nothing until machine_boot_state, counted up by evt_machine_ready, equals
 * machine_boot_target.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class machineMode : Mode {

    public pinballController game;
    /// <summary>
    /// Set when start is pressed during a freeplay game and cleared on release; check_for_hold acts
    /// only while this is still true.
    /// </summary>
    public bool startheld;
    /// <summary>
    /// Name of the shooter lane switch; a state of 1 from getSwitchState is treated as a ball in
    /// the lane.
    /// </summary>
    public string shooterswitch;
    public double t0 = -1;
    public double last_time;
    public double next_time;
    public double time_const = 0.033;
    public bool restarted_during_match;
    /// <summary>
    /// Set by machine_update_starting; while true, the start button and the hold check return at
    /// once.
    /// </summary>
    public bool game_updating;
    public bool tilted;
    /// <summary>
    /// Counts evt_machine_ready calls; with the target of 3, the start button works only after the
    /// third call.
    /// </summary>
    public int machine_boot_state;
    public int machine_boot_target = 3;
    public bool gameActive;
    public bool gameended = true;
    public int random_number;
    public bool out_of_menu;
    /// <summary>
    /// Holds the volume from just before each button press.
    /// </summary>
    byte lastVolume;
    public bool delete_once;
    /// <summary>
    /// Set when a ball drains and checked before adding a player, so players can join only before
    /// the first drain.
    /// </summary>
    public bool playerAddSuppress;

    /// <summary>
    /// Registers the mode at priority 99999 under the name "machineMode".
    /// </summary>
    public machineMode(pinballController game, string shooterSwitch) : base(game, 99999, "machineMode", "system") {
        this.game = game;
        shooterswitch = shooterSwitch;
        tilted = false;
        machine_boot_state = 0;
        random_number = 0;
    }

    /// <summary>
    /// When the menu is open the press only shows a text and is swallowed. Otherwise the stored
    /// setting is lowered, cast to a byte, applied and saved 3 seconds later. With no game running,
    /// music plays briefly and fades out after 0.2 seconds so the new level can be heard.
    /// </summary>
    public bool sw_volumeDown_active() {
        if (game.menuActive) {
            game.display.Text("VOLUME- SUPPRESS");
            return true;
        }

        lastVolume = (byte)game.AV_settings.main_volume.value;
        game.AV_settings.main_volume.dec(false);
        game.volume = (byte)game.AV_settings.main_volume.value;
        game.setVolume(game.volume);
        delaySystem.delay("volumePauseA", Name, 3.0d, () => {
            saveVolume();
        });

        if (!game.gameStarted) {
            audioHelper.playMusicChannel("windyDoom",0.25f,1f);
            delaySystem.delay("vDownFade", Name, 0.2d, () => {
                audioHelper.fadeMusicChannelOut(2f);
            });
        }
        draw_volume();
        return true;
    }

    /// <summary>
    /// Same steps as sw_volumeDown_active, except that the setting is raised.
    /// </summary>
    public bool sw_volumeUp_active() {
        if (game.menuActive) {
            game.display.Text("VOLUME+ SUPPRESS");
            return true;
        }

        lastVolume = (byte)game.AV_settings.main_volume.value;
        game.AV_settings.main_volume.inc(false);
        game.volume = (byte)game.AV_settings.main_volume.value;
        game.setVolume(game.volume);
        delaySystem.delay("volumePauseA", Name, 3.0d, () => {
            saveVolume();
        });

        if (!game.gameStarted) {
            audioHelper.playMusicChannel("windyDoom",0.25f,1f);
            delaySystem.delay("vUpFade", Name, 0.2d, () => {
                audioHelper.fadeMusicChannelOut(2f);
            });
        }

        draw_volume();
        return true;
    }

    /// <summary>
    /// Writes the AV settings, including main volume, under "game_settings".
    /// </summary>
    public void saveVolume() {
        game.AV_settings.Save("", "game_settings");
    }

    /// <summary>
    /// Shows the level out of 20, e.g. volume 12 gives "VOLUME: 12/20", and clears it after 2
    /// seconds through clearInfoSplashes.
    /// </summary>
    void draw_volume() {
        game.coindropmode.clearInfoSplashes();
        System.Text.StringBuilder volumeText = new System.Text.StringBuilder("VOLUME: ");
        volumeText.Append(game.volume.ToString());
        volumeText.Append("/20");
        game.display.baseTextChunkyCredits("volume_level", 14, volumeText.ToString(), 640, 340, 0);
        game.display.baseImage("info_slice", "volume_info_slice", 640, 340, -50, 0f, 0, ushort.MaxValue, 0, 0f, true, true);
        delaySystem.delay("remove_volume_info", Name, 2.0f, () => {
            game.coindropmode.clearInfoSplashes();
        });
    }

    /// <summary>
    /// Removes the text and image by the names draw_volume gives them.
    /// </summary>
    public void clearVolumeInfo() {
        game.display.remove_chunky_text_by_name("volume_level", false);
        game.display.remove_image_by_name("volume_info_slice", false);
    }

    public bool sw_shooter_active() {
        return true;
    }

    /// <summary>
    /// Start presses are ignored during an update, before boot has finished, and while the boot
    /// ball search runs. After that, one press can arm the hold check, add a player or start a
    /// game.
    /// </summary>
    public bool sw_startButton_active() {
        if (game_updating) {
            return true;
        }
        if (machine_boot_state != machine_boot_target) {
            return true;
        }
        if (game.myballsearch.bootSearchActive) {
            return true;
        }

        // Arms the 5-second hold check, which only exists in freeplay during a game; releasing
        // start cancels it.
        if (game.gameStarted && game.coindropmode.freeplay) {
            startheld = true;
            delaySystem.delay("check_for_hold", Name, 5.0d, () => {
                check_for_hold();
            });
        }
        // Without freeplay and with no credits, nothing else happens; the no-credit notice shows
        // only when no game is running.
        if (!game.coindropmode.freeplay && game.coindropmode.credits == 0) {
            if (!game.gameStarted) {
                game.coindropmode.noMoneyNoStartBuddy();
            }
            return true;
        }
        //********* ADD NEW PLAYER *********
        if (game.gameStarted) {
            // Players can join only on ball 1, up to four in all.
            if (game.ball == 1) {
                if (game.players.Count == 4) {
                    return true;
                }
                if (playerAddSuppress) {
                    return true;
                }
                if (!game.coindropmode.freeplay) {
                    game.coindropmode.credits -= 1;
                }
                game.coindropmode.pulseCount = 0;
                game.coindropmode.clearInfoSplashes();
                gameended = false;
                gameActive = true;
                // The splash is numbered for the new player, e.g. with 2 players it plays
                // "playerAdd_3".
                System.Text.StringBuilder splashName = new System.Text.StringBuilder("playerAdd_");
                splashName.Append((game.players.Count + 1).ToString());
                game.display.videoSplash(splashName.ToString(), 100, 0.0d, false, true);
                audioHelper.playSFX("player_added", -1, false, 0.75f, 0.5f);
                // The player is added 0.5 seconds later, while the splash is showing.
                delaySystem.delay("addPlayerUnderSplash", "blah", 0.5d, () => {
                    evt_add_player();
                });
            }
        }
        //********* START NEW GAME *********
        else {
            // A game starts only if every ball is in the trough, or one is missing and the setting
            // allows it; otherwise balls_missing is called.
            if (game.trough.countTroughBalls() == game.num_balls_total) {
                game.ballsearch.returnBalls = false;
                checkStartConditions();
            }
            else {
                if (game.allowGameStartWith1BallMissing && game.trough.countTroughBalls() == game.num_balls_total - 1) {
                    checkStartConditions();
                }
                else {
                    game.balls_missing();
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Takes a credit unless in freeplay, clears splashes, plays the start effects, and after 0.2
    /// seconds hands over to startGameUp; it always returns true.
    /// </summary>
    public bool checkStartConditions() {
        if (!game.coindropmode.freeplay) {
            game.coindropmode.credits -= 1;
        }
        game.coindropmode.pulseCount = 0;
        game.coindropmode.clearInfoSplashes();
        gameended = false;
        gameActive = true;
        audioHelper.playSFX("flash", -1, false, 1f, 0.5f);
        game.display.videoSplash("playerAdd_1", 100, 0.0d, false, true);
        delaySystem.delay("gameStartTransistion1", Name, 0.2d, () => {
            startGameUp();
        });
        return true;
    }

    /// <summary>
    /// Raises init_game at once, then game_starting, add_player and setup_trough after 0.2 seconds,
    /// and ball_starting after 0.4 seconds, so each stage is set up before the next begins.
    /// </summary>
    public bool startGameUp() {
        gameended = false;
        gameActive = true;
        game.callEvent("init_game", 0.0d, null);
        delaySystem.delay("gameStartTransistion2", Name, 0.2d, () => {
            game.callEvent("game_starting", 0.0d, null);
            game.callEvent("add_player", 0.0d, null);
            game.callEvent("setup_trough", 0.0d, null);
        });
        delaySystem.delay("gameStartTransistion3", Name, 0.4d, () => {
            game.callEvent("ball_starting", 0.0d, null);
            // The integer Random.Range excludes its upper bound, so this picks one of two speech
            // sets with even odds.
            if (UnityEngine.Random.Range(0, 2) == 0) {
                audioHelper.speechRange("game_started_", 7, false, false);
            }
            else {
                audioHelper.speechRange("game_started_h_", 6, false, false);
            }   
        });
        return true;
    }

    /// <summary>
    /// Releasing start before the 5 seconds end cancels the pending hold check.
    /// </summary>
    public bool sw_startButton_inactive() {
        if (startheld) {
            startheld = false;
            delaySystem.cancel_delayed("check_for_hold", Name);
        }
        return true;
    }

    /// <summary>
    /// Start held for 5 seconds with a ball in the shooter lane and the skill shot active: holding
    /// the left flipper too ends the game. Otherwise, after ball 1 the game restarts. On ball 1 one
    /// player is removed; if it is the player who pressed, the game restarts, else a notice shows
    /// and a new 5-second check is set, so holding longer removes more players. A result of 0 from
    /// removePlayer does nothing.
    /// </summary>
    public void check_for_hold() {
        if (game_updating) {
            return;
        }
        if (startheld && game.getSwitchState(shooterswitch) == 1 && game.bbqMode.skillShotActive) {
            if (game.getSwitchState("leftFlipper") == 1) {
                gameended = true;
                gameActive = false;
                game.bbqMode.endSkillShotManual();
                game.callEvent("game_ended", 0.0d, null);
            }
            else {
                if (game.ball > 1) {
                    restartGame();
                    return;
                }
                if (game.ball == 1) {
                    int whoPressed = game.getCurrentPlayer();
                    int removed = game.removePlayer();
                    if (removed != 0) {
                        if (removed == whoPressed) {
                            restartGame();
                        }
                        else {
                            playerRemoveInfo(removed);
                            audioHelper.playSFX("wrong_path", -1, false, 1.0f, 0.5f);
                            delaySystem.delay("check_for_hold", Name, 5.0d, () => {
                                check_for_hold();
                            });
                            game.basegamemode.evt_update_display();
                        }
                    } 
                }
            }
        }
    }

    /// <summary>
    /// Resets the game and starts it again through startGameUp without taking a credit. The notice
    /// reuses the volume display's names, so clearInfoSplashes removes it after 2 seconds.
    /// </summary>
    public void restartGame() {
        game.display.Text("-----RESTARTING GAME----------------------------------");
        audioHelper.speechRange("restart_", 3, false, false);
        startheld = false;
        game.reset(false);
        game.coindropmode.clearInfoSplashes();
        game.display.baseTextChunkyCredits("volume_level", 12, "GAME RESTARTED", 640, 340, 0);
        game.display.baseImage("info_slice", "volume_info_slice", 640, 340, -50, 0f, 0, ushort.MaxValue, 0, 0f, true, true);
        delaySystem.delay("remove_player_info", Name, 2.0f, () => {
            game.coindropmode.clearInfoSplashes();
        });
        game.display.videoSplash("playerAdd_1", 100, 0.0d, false, true);
        // Marks the shooter as loaded for the restarted game.
        game.bbqMode.shooterIsLoaded = true;
        delaySystem.delay("gameStartTransistion1", Name, 0.2d, () => {
            startGameUp();
        });
    }

    /// <summary>
    /// Shows e.g. "PLAYER 3 REMOVED" for 2 seconds in the same place as the volume display.
    /// </summary>
    void playerRemoveInfo(int whichRemoved) {
        game.coindropmode.clearInfoSplashes();
        System.Text.StringBuilder removedText = new System.Text.StringBuilder("PLAYER ");
        removedText.Append(whichRemoved.ToString());
        removedText.Append(" REMOVED");
        game.display.baseTextChunkyCredits("volume_level", 12, removedText.ToString(), 640, 340, 0);
        game.display.baseImage("info_slice", "volume_info_slice", 640, 340, -50, 0f, 0, ushort.MaxValue, 0, 0f, true, true);
        delaySystem.delay("remove_player_info", Name, 2.0f, () => {
            game.coindropmode.clearInfoSplashes();
        });
    }

    /// <summary>
    /// Starts the update in updatemode and sets game_updating, which blocks the start button and
    /// the hold check.
    /// </summary>
    public void machine_update_starting() {
        game.updatemode.machine_start_update();
        game_updating = true;
    }

    /// <summary>
    /// Reapplies the volume and counts one more boot stage. The call that brings the count to the
    /// target starts the boot ball search, raises machine_state_3 and turns all LEDs off.
    /// </summary>
    public bool evt_machine_ready() {
        game.setVolume(game.volume);
        machine_boot_state++;
        if (machine_boot_state == machine_boot_target) {
            game.myballsearch.bootSearchStart();
            game.callEvent("machine_state_3", 0.0d, null);
            pinAPI.set_all_leds(0,0,0);
            return true;
        }
        return true;
    }

    /// <summary>
    /// Opens the menu only when it is not already active, clears overlays and pauses a running
    /// game.
    /// </summary>
    public bool sw_menuButton_active() {
        if (!game.menuActive) {
            game.display.murderOverlays();
            if (game.gameStarted) {
                game.gamePaused = true;
            }                
            menuSystem menu = new menuSystem(game, "menu_base");
            game.add_mode(menu, true, -1);
        }
        return true;
    }

    /// <summary>
    /// When the menu closes, a running game reloads its settings, turns flippers and ball search
    /// back on and resumes; with no game, the machine resets.
    /// </summary>
    public bool evt_menusystem_ended() {
        game.menuActive = false;
        if (game.gameStarted) {
            game.updateSettings();
            game.flippermode.enable_flippers();
            game.ballsearch.enableSearch();
            game.gamePaused = false;
            game.callEvent("resume_game", 0.0d, null);
        }
        else {
            game.reset(true);
        }
        return true;
    }

    /// <summary>
    /// Turns on the 48V coil power and switch counting before raising game_started.
    /// </summary>
    public bool evt_game_starting() {

        pinAPI.enable_48Vcoil();
        restarted_during_match = false;
        game.display.Text("CHANGE STATE > Game starting");
        
        pinAPI.setCountStatus(true);
        Game.callEvent("game_started", 0.0d, null);
            
        return true;
    }

    /// <summary>
    /// Marks the game as started, with ball 1 and the first player.
    /// </summary>
    public bool evt_game_started() {
        game.display.Text("_____________________GAME_STARTED_____________________");
        Game.gameStarted = true;
        game.ball = 1;
        game.current_player_index = 1;
        game.gameJustEnded = false;
        return true;
    }

    /// <summary>
    /// A null result from addPlayer means no player was added, so player_added is not raised.
    /// </summary>
    public bool evt_add_player() {
        if(game.addPlayer() == null) {
            return true;
        }

        game.callEvent("player_added", 0.0d, null);
        return true;
    }

    public bool evt_ball_locked() {
        return true;
    }

    /// <summary>
    /// Checks the trough for a stuck release and clears chaseBall before raising ball_started.
    /// </summary>
    public bool evt_ball_starting() {
        game.trough.checkStuckRelease();
        game.chaseBall = false;

        Game.callEvent("ball_started", 0.0d, null);

        return true;
    }

    /// <summary>
    /// Loads one ball into the shooter lane only when the lane switch reads empty.
    /// </summary>
    public bool evt_ball_started() {
        if(game.getSwitchState(shooterswitch) == 0) {
            game.trough.load_shooter_lane(1);
        }
        return true;
    }

    public bool evt_skillshot_started() {
        return true;
    }

    public bool evt_mb_started() {
        return true;
    }

    public bool evt_single_ball() {
        return true;
    }

    public bool evt_one_ball_remaining() {
        return true;
    }

    /// <summary>
    /// Stops the timer, marks the trough as drained, turns off ball search and raises both
    /// end-of-ball events in order.
    /// </summary>
    public bool evt_ball_drained() {
        game.display.Text("-----------BALL DRAINED---------");
        playerAddSuppress = true;
        game.stopStopWatch();
        game.trough.canDrain = false;
        game.trough.ballDrained = true;
        game.ballsearch.disableSearch();
        game.callEvent("ball_ending", 0.0d, null);
        game.callEvent("ball_ending_EOB", 0.0d, null);
        return true;
    }

    public bool evt_ball_ending_EOB() {
        game.eobmode.endOfBall();
        return true;
    }

    /// <summary>
    /// Adds one lit extra ball for the current player; players are indexed by getCurrentPlayer() -
    /// 1 because that number starts at 1. With standalone set, it also queues an "EXTRA BALL IS
    /// LIT" notice.
    /// </summary>
    public void lightExtraBall(bool standalone = false) {
        if (standalone) {
            System.Text.StringBuilder voiceClip = new System.Text.StringBuilder("EB_is_lit_");
            if (UnityEngine.Random.Range(0, 1) == 0) {
                voiceClip.Append("H_");
            }
            game.showTotalsMode.addNextLit("EXTRA BALL", "IS LIT", "EB_thumb", voiceClip.ToString(), 5);
        }
        
        game.game_audits.extra_balls_lit.which++;
        game.players[game.getCurrentPlayer()-1].extra_ball_lit += 1;
        game.logicMode.update_lamps();
    }

    /// <summary>
    /// Turns one lit extra ball into one earned extra ball for the current player, counts it in the
    /// audits and plays the award effects.
    /// </summary>
    public void getExtraBall(bool doVideo = true) {
        if (doVideo) {
            game.display.videoSplash("extra_ball_collected", 100, 0.0d, false, true);
        }
        game.game_audits.extra_balls_awarded.which++;
        audioHelper.playSFX("extra_ball_SFX", -1, false, 1f, 0.5f);
        delaySystem.delay("extraBallzVoice", Name, 1.0d, () => {
            audioHelper.speechRange("EB_get_H_", 2, false, false); 
        });
        game.lightShows.extra_ball_ls.play(2, false);
        game.players[game.getCurrentPlayer()-1].extra_ball_lit -= 1;
        game.players[game.getCurrentPlayer()-1].extra_balls += 1;
        game.logicMode.update_lamps();
        game.ballsavemode.update_lamps();
    }

    /// <summary>
    /// An earned extra ball is used up to shoot again with the same player. Otherwise the next
    /// player comes up. When the ball number then passes balls_per_game, e.g. 4 with 3 balls per
    /// game, the game ends; else the next ball starts.
    /// </summary>
    public bool evt_ball_ended() {
        if (tilted) {
            tilted = false;
        }
        if (game.players[game.getCurrentPlayer()-1].extra_balls > 0) {
            game.display.Text("SHOOT AGAIN");
            game.players[game.getCurrentPlayer()-1].extra_balls -= 1;
            game.shootAgain();
            game.callEvent("ball_starting", 0.0d, null);
        }
        else {
            game.display.Text("Cycling to next ball");
            Game.advancePlayer();
            if (game.ball > game.balls_per_game) {
                gameended = true;
                gameActive = false;
                Game.callEvent("game_ending", 0.0d, null);
            }
            else {
                // A chase still pending when the ball ends is recorded as a stuck ball.
                if (game.chaseBall) {
                    game.chaseBall = false;
                    game.stuckBall = true;
                }
                Game.callEvent("ball_starting", 0.0d, null);
            }  
        }
        return true;
    }

    /// <summary>
    /// Logs a stuck ball, stops switch counting, then updates the audit totals and the averages per
    /// game.
    /// </summary>
    public bool evt_game_ending() {
        game.display.Text("Machine Mode Game Ending");
        if (game.stuckBall) {
            game.errorLogger("Game ended with stuck ball", false);
        }
        pinAPI.setCountStatus(false);

        SwitchConfig.updateCounts();

        // Games played grows by the number of players, so each player counts as one game.
        game.game_audits.games_played.which += game.getPlayerCount();
        game.game_audits.total_seconds_played.which += game.secondsPerGame;
        int gamesPlayed = (int)game.game_audits.games_played.value;
        int totalPlayed = (int)game.game_audits.total_seconds_played.value;
        // Averages use integer division, e.g. 3600 seconds over 20 games gives 180.
        int avgPlayTime = totalPlayed / gamesPlayed;
        game.game_audits.average_game_length.value = avgPlayTime;

        game.game_audits.total_modes_started.which += game.modesStartedThisGame;
        int avgModes = (int)game.game_audits.total_modes_started.value / gamesPlayed;
        game.game_audits.average_modes_started.value = avgModes;

        game.game_audits.total_modes_completed.which += game.modesCompletedThisGame;
        avgModes = (int)game.game_audits.total_modes_completed.value / gamesPlayed;
        game.game_audits.average_modes_completed.value = avgModes;

        int avgHookStarted = (int)game.game_audits.total_hook_multiballs_started.value / gamesPlayed;
        game.game_audits.average_hook_multiballs_started.value = avgHookStarted;
        

        int avgHookCompleted = (int)game.game_audits.total_hook_multiballs_completed.value / gamesPlayed;
        game.game_audits.average_hook_multiballs_completed.value = avgHookCompleted;

        game.highscoremode.start_highscore_mode();
        return true;
    }

    /// <summary>
    /// Mirrors the flag into the stuck_ball setting as 1 or 0, and saves and reloads settings when
    /// saveIt is true.
    /// </summary>
    public void setStuckBallState(bool state, bool saveIt = true) {
        game.display.Text("Stuck ball state set to: " + state.ToString());
        game.stuckBall = state; 
        if (state) {
            game.gameplay_settings.stuck_ball.value = 1;
        }
        else {
            game.gameplay_settings.stuck_ball.value = 0;
        }
        if (saveIt) {
            game.gameplay_settings.Save("", "game_settings");
            game.updateSettings();
        }
    }

    /// <summary>
    /// After high scores the match starts; when the match ends, game_ended follows.
    /// </summary>
    public bool evt_highscore_ended() {
        Game.callEvent("match_started", 0.0d, null);
        return true;
    }

    public bool evt_match_ended() {
        game.callEvent("game_ended", 0.0d, null);
        return true;
    }

    /// <summary>
    /// Turns off slings, flippers and 48V coil power, saves end-of-game data, clears the lock count
    /// and balls in play, then resets the machine.
    /// </summary>
    public bool evt_game_ended() {

        game.display.Text("__GAME_ENDED__");

        game.slingmode.disable();

        game.flippermode.disable_flippers();
        pinAPI.disable_48Vcoil();

        saveEndOfGameData();
        game.gameJustEnded = true;
        tilted = false;
        game.trough.reset_lock_count();
        game.trough.num_balls_in_play = 0;
        game.reset(true);
        return true;
    }

    /// <summary>
    /// Saves audits, switch data, the stuck-ball setting and timer data. On Linux it then runs sync
    /// so the written files reach the disk.
    /// </summary>
    public void saveEndOfGameData() {
        game.game_audits.Save("", "audits");
        SwitchConfig.SaveSwitchData();
        setStuckBallState(game.stuckBall, true);

        SwitchConfig.SaveTimerData();
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) {
            game.Bash("sync");
        }
    }

}
