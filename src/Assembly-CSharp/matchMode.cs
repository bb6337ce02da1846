/*
 * Runs the end-of-game match sequence. evt_match_started turns off scoring, picks a two-digit
 * match number, draws each player's score with its tens digit split out, and schedules timed steps
 * under this mode's name. match_Reveal plays the video for the chosen number and redraws the
 * scores, keeping the tens-digit text objects in blinkTens. checkForMatchNumber then compares each
 * player's digits with the winning number, blinks the winners, fires the knocker and adds credits.
 * match_finished ends the sequence through game.match_global_finished; a start press during the
 * match ends it through matchSkip instead.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class matchMode : Mode
{
    private pinballController game;
    public bool modeStarted;
    public bool rightIn;
    public bool leftIn;
    public bool terminateOverlay;
    /// <summary>
    /// Gets one entry per player on each drawMatchPlayerScores call, so after both draws it holds
    /// twice the player count; checkForMatchNumber reads only the first playerCount entries, which
    /// come from the first draw.
    /// </summary>
    private List<string> playerNumbers = new List<string>();
    /// <summary>
    /// Filled only by the reveal draw, so entry i belongs to player i+1 and lines up with
    /// playerNumbers[i].
    /// </summary>
    private List<GameObject> blinkTens = new List<GameObject>();
    private string winningMatchNumber = "00";
    public matchMode(pinballController game) : base(game, 99999, "matchmode", "system")
	{
		this.game = game;
		modeStarted = false;
		leftIn = false;
		rightIn = false;
	}
    /// <summary>
    /// Timeline from this call: at 0.4 s the splash video stops (only when terminateOverlay is
    /// set), at 1.0 s the shaker runs, and at 1.9 s match_Reveal runs. The reveal then checks at
    /// 3.1 s and finishes at 7.4 s.
    /// </summary>
    public bool evt_match_started()
    {
        playerNumbers.Clear();
        blinkTens.Clear();
        // Every draw appends to both lists, so without this clear, entries from an earlier match
        // would be compared.
        game.removeAllEvents();
        modeStarted = true;
        audioHelper.stopSFX(9);
        audioHelper.stopMusic();
        game.scoring_enabled = false;
        winningMatchNumber = get_false_number();
        game.display.videoBase("matchStart", -1.0);
        audioHelper.playSFX("match_start", -1, false);
        drawMatchPlayerScores(false);
        if (terminateOverlay)
        {
            terminateOverlay = false;
            delaySystem.delay("matchA", Name, 0.4, delegate
            {
                game.display.stopSplashVideo();
            }, null);
        }
        delaySystem.delay("matchB", Name, 1.9, delegate
        {
            this.match_Reveal();
        }, null);
        delaySystem.delay("matchC", Name, 1.0, delegate
        {
            game.knockershakermode.shakeItBaby(1000, 16);
        }, null);
        // Cleared here; sw_startButton_active sets it to true when a start press skips the match.
        game.machinemode.restarted_during_match = false;
        return true;
    }
    /// <summary>
    /// Needs winningMatchNumber from evt_match_started, because the video name is "match" plus that
    /// number, e.g. "match30".
    /// </summary>
    public void match_Reveal()
    {
        StringBuilder videoName = new StringBuilder("match");
        videoName.Append(this.winningMatchNumber);
        game.display.videoBase(videoName.ToString(), -1.0);
        audioHelper.playSFX("match_number", -1, false);
        // Passing true makes each drawMatchScore keep its tens-digit text object, which
        // checkForMatchNumber needs.
        drawMatchPlayerScores(true);
        delaySystem.delay("matchD", Name, 1.2, delegate
        {
            this.checkForMatchNumber();
        }, null);
        // Both delays are scheduled from this call, so the check at 1.2 s always runs before the
        // finish at 5.5 s.
        delaySystem.delay("matchE", Name, 5.5, delegate
        {
            game.display.baseVideoControl("pause", 65535);
            game.display.baseVideoReleasePause();
            this.match_finished();
        }, null);
    }
    /// <summary>
    /// Compares the two-character strings with Contains. Player digits "30" against a winning "30"
    /// is a match: that player's tens text blinks in off-white. Texts that don't match are made
    /// steady. Each match adds one knocker hit, and one credit when game.freeplay is false.
    /// </summary>
    public void checkForMatchNumber()
    {
        int matches = 0;
        int playerCount = game.getPlayerCount();
        for (int i = 0; i < playerCount; i++)
        {
            appendTextX component = blinkTens[i].GetComponent<appendTextX>();
            if (playerNumbers[i].Contains(winningMatchNumber))
            {
                matches++;
                component.blink_speed = 1;
                component.set_color(game.TCMoffwhite);
            }
            else
            {
                component.textOn();
                component.blink_speed = 0;
                component.isBlinking = false;
            }
        }
        if (matches > 0)
        {
            game.knockershakermode.knockerCounts(matches);
        }
        if (!game.freeplay)
        {
            game.coindropmode.credits += matches;
        }
    }
    /// <summary>
    /// Cancelling every delay under Name stops any pending reveal, check or finish. match_finished
    /// and its speech therefore never run, and the global finish is called directly.
    /// </summary>
    public void matchSkip()
    {
        modeStarted = false;
        delaySystem.cancel_delayed_mode(Name);
        game.match_global_finished();
    }
    public void match_finished()
    {
        modeStarted = false;
        // Random.Range with int bounds excludes the upper bound, so this is an even 50/50 choice
        // between the two speech sets.
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            audioHelper.speechRange("gameOverH_", 10, false, false, false);
        }
        else
        {
            audioHelper.speechRange("gameOverN_", 9, false, false, false);
        }
        game.match_global_finished();
    }
    /// <summary>
    /// Builds the ten strings "00" through "90" and returns one of the remaining entries at an
    /// index from System.Random. The result becomes the winning number that checkForMatchNumber
    /// compares against.
    /// </summary>
    public string get_false_number()
    {
        System.Random random = new System.Random();
        bool matchAPlayer = false;
        int playerCount = game.getPlayerCount();
        int boost = (int)game.machine_pricing.match_boost.value / 10;
        bool avoidPlayers = false;
        if (random.Next(0, 9) >= boost)
        {
            boost = (int)game.machine_pricing.match_boost.value / 10;
            if (random.Next(0, 9) >= boost)
            {
                avoidPlayers = false;
            }
        }
        ArrayList numbers = new ArrayList();
        for (int i = 0; i < 10; i++)
        {
            numbers.Add(i + "0");
        }
        for (int j = 0; j < playerCount; j++)
        {
            long playerScore = game.getPlayerScore(j + 1);
            string score = (playerScore != 0) ? playerScore.ToString() : "00";
            string tens = score[score.Length - 2].ToString();
            if (matchAPlayer)
            {
                return tens;
            }
            if (avoidPlayers && numbers.Contains(tens))
            {
                numbers.Remove(tens);
            }
        }
        int index = random.Next(0, numbers.Count);
        return numbers[index].ToString();
    }
    public void drawMatchPlayerScores(bool getReference)
    {
        int playerCount = game.getPlayerCount();
        // Screen positions for up to four players: players 1 and 2 on the upper row, players 3 and
        // 4 on the lower row, in left and right columns.
        int[,] positions = new int[4, 2]
        {
            { 100, 550 },
            { 720, 550 },
            { 100, 635 },
            { 720, 635 }
        };
        for (int i = 0; i < playerCount; i++)
        {
            drawMatchScore(i + 1, positions[i, 0], positions[i, 1], getReference);
        }
    }
    /// <summary>
    /// Draws three texts per player: the "P" label, the score without its last two characters, and
    /// the tens digit plus "0" at x+500. Example: formatted text "12340" (length 5) loses its last
    /// character to become "1234"; index 3 gives "40"; removing index 3 leaves "123". A zero score
    /// uses "00", which gives digits "00" and an empty score text.
    /// </summary>
    public void drawMatchScore(int playerNumber, int x, int y, bool getReference)
    {
        StringBuilder name = new StringBuilder("P");
        name.Append(playerNumber.ToString());
        game.display.baseTextChunky(name.ToString(), game.TCMyellow, game.TCMblack, -5, 0f, 7, name.ToString(), x, y, 0, "TCM_1", "center");
        name.Append("_score");
        StringBuilder score = new StringBuilder((game.getPlayerScore(playerNumber) != 0) ? game.convertScore(game.getPlayerScore(playerNumber)) : "00");
        int length = score.Length;
        score.Remove(length - 1, 1);
        StringBuilder digits = new StringBuilder("");
        digits.Append(score[length - 2]);
        digits.Append("0");
        // Recorded on every call, whether or not getReference is set.
        playerNumbers.Add(digits.ToString());
        score.Remove(length - 2, 1);
        game.display.baseTextChunky(name.ToString(), game.TCMyellow, game.TCMblack, -5, 0f, 7, score.ToString(), x + 428, y, 0, "TCM_1", "right");
        name.Append("_digits");
        GameObject digitsText = game.display.baseTextChunky(name.ToString(), game.TCMyellow, game.TCMblack, -5, 0f, 7, digits.ToString(), x + 500, y, 5, "TCM_1", "right");
        if (getReference)
        {
            blinkTens.Add(digitsText);
        }
    }
    /// <summary>
    /// Outside the match, start presses pass through unchanged. During the match, a press with
    /// freeplay or at least one credit skips the rest of the sequence and marks the machine as
    /// restarted during the match.
    /// </summary>
    public bool sw_startButton_active()
    {
        if (!modeStarted)
        {
            return true;
        }
        if (game.coindropmode.freeplay)
        {
            game.machinemode.restarted_during_match = true;
            matchSkip();
        }
        else if (game.coindropmode.credits > 0)
        {
            game.machinemode.restarted_during_match = true;
            matchSkip();
        }
        return true;
    }
}
