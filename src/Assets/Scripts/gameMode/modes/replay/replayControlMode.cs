/*
 * Tracks replay awards during a pinball game and adjusts the replay score between games. At game
 * start the replay score, losing streak and threshold are loaded from the machine pricing
 * settings, and the per-player flags are cleared. During play, checkReplayScore gives each player
 * at most one replay once their score reaches the target. At game end, the score drops after
 * enough games in a row with no replay, or rises after a game that had one. About half a second
 * later, save_replay_data writes replayScore and replayCurrentLosingStreak back to the settings.
 */
using UnityEngine;

public class replayControlMode : Mode {

    public pinballController game;

    /// <summary>
    /// Indexed by current_player_index minus one, so it holds up to four players.
    /// </summary>
    public bool[] playerReplayThisGame = new bool[4];
    public bool anyReplayThisGame = false;
    public int replayCurrentLosingStreak = 7;
    public long replayScore;
    public int replayLosingStreakThreshold;
    private int whichVid;
    
    public replayControlMode(pinballController game) 
        : base (game, 9999, "replayControlMode", "game")
    {
        this.game = game;
    }

    public bool evt_game_started () {
        anyReplayThisGame = false;

        playerReplayThisGame[0] = false;
        playerReplayThisGame[1] = false;
        playerReplayThisGame[2] = false;
        playerReplayThisGame[3] = false;
    
        replayScore = game.machine_pricing.replay_score.value;
        replayLosingStreakThreshold = (int)game.machine_pricing.replay_losing_streak_threshold.value;
        replayCurrentLosingStreak = (int)game.machine_pricing.replay_current_losing_streak.value;
        return true;
    }

    public bool evt_game_ended () {

        if (anyReplayThisGame == false) {
            replayCurrentLosingStreak++;
            // Example: with a threshold of 5 and the streak at 4, the increment reaches 5, so the
            // streak resets to 0 and a backdown is tried.
            if (replayCurrentLosingStreak >= replayLosingStreakThreshold) {
                replayCurrentLosingStreak = 0;
                if (game.machine_pricing.replay_type.value == "AUTO ADJUST") {
                    if (replayScore > game.machine_pricing.replay_minimum_score.value) {
                        replayScore -= game.machine_pricing.replay_backdown_amount.value;
                        game.game_audits.replayBackdowns.which++;

                        // Clamp example: score 1,000,000, backdown 200,000, minimum 900,000 gives
                        // 800,000, which is raised to 900,000.
                        if (replayScore < game.machine_pricing.replay_minimum_score.value) {
                            replayScore = game.machine_pricing.replay_minimum_score.value;
                        }
                    }
                }
            }
        }
        else {
            if (game.machine_pricing.replay_type.value == "AUTO ADJUST") {
                // The increase happens only while the score is below the maximum, then the result
                // is clamped to that maximum.
                if (replayScore < game.machine_pricing.replay_maximum_score.value) {
                    replayScore += game.machine_pricing.replay_increase_amount.value;
                    game.game_audits.replayIncreases.which++;

                    if (replayScore > game.machine_pricing.replay_maximum_score.value) {
                        replayScore = game.machine_pricing.replay_maximum_score.value;
                    }
                }
            }
        }

        // Saving is deferred 0.5 seconds through the delay system, keyed by this mode's name.
        delaySystem.delay("saveStuckData", Name, 0.5f, delegate () {save_replay_data();});
        return true;
    }
    
    public void checkReplayScore() {

        if (game.machine_pricing.replay_award.value == "NONE")
            return;

        // current_player_index is treated as one-based here.
        int playerIndex = game.current_player_index -1;

        // The per-player flag stops a second award for the same player in the same game.
        if (!playerReplayThisGame[playerIndex] && game.players[playerIndex].score >= replayScore) {
            playerReplayThisGame[playerIndex] = true;
            anyReplayThisGame = true;
            awardReplay();
        }


    }

    public void awardReplay() {

        game.game_audits.replaysAwarded.which++;
        game.knockershakermode.knockerCounts(1);

        switch (game.machine_pricing.replay_award.value) {
            case "CREDIT" :
                game.coindropmode.creditInc (1);
                break;
            case "EXTRA BALL" :
                if (game.trough.canDrain == true) {
                    game.machinemode.getExtraBall (false);
                }
                break;
        }

        // Any award resets the streak, so the next game end counts from zero.
        replayCurrentLosingStreak = 0;

        if (game.trough.canDrain == true) {
            game.display.videoSplash("replay_" + whichVid, 110);
            audioHelper.playSFX("replay_" + whichVid, -1, false, 0.5f, 0.5f);
        }

        // whichVid alternates between 0 and 1 to pick the "replay_" clip and sound, and it
        // advances even when the splash is skipped.
        whichVid++;
        if (whichVid > 1) {
            whichVid = 0;
        }
    }

    public void save_replay_data() {
        game.machine_pricing.replay_score._setValue(replayScore);
        game.machine_pricing.replay_current_losing_streak._setValue(replayCurrentLosingStreak);

        game.machine_pricing.Save("", "game_settings");
    }
}
