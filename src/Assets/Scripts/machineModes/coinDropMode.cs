/*
 * Tracks coin insertions and credits, turning coin switch hits into credits by either a coin count
 * or a pulse count read from the pricing settings. It also drives the attract-mode credit text,
 * the on-screen coin splash and the start button lamp. sw_coin_active re-reads pricing, then
 * routes to byCoinsPerCredit or byPulsesPerCredit. Those bank the leftover coins or pulses, call
 * creditInc once a threshold is reached, show a splash that a delayed callback clears, and redraw
 * the attract text. creditInc feeds startLightUpdate, which picks blink, steady or off, and
 * mode_tick advances the blink.
 */
using UnityEngine;
using System.Text;
using System.Linq;

public class coinDropMode : Mode
{
	public pinballController game;

	public bool freeplay;
	/// <summary>
	/// Coins banked toward the next credit in COIN COUNT mode; the remainder carries over after
	/// each credit.
	/// </summary>
	public byte coinCount;
	public byte coinsPerCredit;
	public byte pulsesPerCoinEdge;
	/// <summary>
	/// Pulses banked toward the next credit in PULSE COUNT mode, carried over the same way as
	/// coinCount.
	/// </summary>
	public byte pulseCount;
	public byte pulsesPerCredit;
	public byte totalCredits;

	public byte coinsIn;
	public byte bonusCreditStreak;
	public byte bonusCreditAfter;

	public bool creditDisplayOn;
	public int creditUpAmt;
	/// <summary>
	/// Credits available to start games; in this class they are raised only through creditInc.
	/// </summary>
	public int credits;

	public GameObject replayText;
	public GameObject freeplayText;
	public GameObject coinUpText;

	public GameObject creditup_go;
	public GameObject coinin_go;

	bool pulseCoinSFX;

	bool startLightActive;
	int startLightTimer;
	/// <summary>
	/// Holds the value the next lamp write will send, not the lamp's current state.
	/// </summary>
	bool startLightState = true;

	/// <summary>
	/// Loads pricing at once so the first coin is counted with the current settings.
	/// </summary>
	public coinDropMode(pinballController game) : base(game, 9999, "coindropmode", "system")
	{
		this.game = game;
		refreshVariables();
	}
			
	/// <summary>
	/// While blinking, the counter resets only after passing 20, so the lamp toggles once every 21
	/// ticks.
	/// </summary>
	public override void mode_tick()
	{
		if (startLightActive) {
			startLightTimer++;
			if (startLightTimer > 20) {
				startLightTimer = 0;
				pinAPI.startLight (startLightState);
				startLightState = !startLightState;
			}
		} 
	}

	/// <summary>
	/// Turns the lamp on immediately and flips the stored state, so the first toggle from mode_tick
	/// turns it off.
	/// </summary>
	public void startLightBlink(){
		startLightActive = true;
		startLightTimer = 0;
		startLightState = true;
		pinAPI.startLight (startLightState);
		startLightState = !startLightState;
	}
	public void startLightOn(){
		startLightActive = false;
		startLightTimer = 0;
		startLightState = true;
		pinAPI.startLight (startLightState);
	}
	public void startLightOff(){
		startLightActive = false;
		startLightTimer = 0;
		startLightState = false;
		pinAPI.startLight (startLightState);
	}


	/// <summary>
	/// Reloads free play and coins per credit and clears display flags; credits, coinCount and
	/// pulseCount are left untouched.
	/// </summary>
	public override void reset()
	{
		freeplay = game.machine_pricing.free_play.value;
		coinsPerCredit = game.machine_pricing.coins_per_credit.value;
		totalCredits = 0;
		creditUpAmt = 0;
		bonusCreditStreak = 0;
		creditDisplayOn = false;
		base.reset();
	}

	public bool evt_start_attract(){
		creditDisplayOn = true;
		startLightUpdate ();
		return true;
	}

	public bool evt_init_game(){
		creditDisplayOn = false;
		update_display ();
		update_lamps ();
		return true;
	}

	/// <summary>
	/// Clears the flag and then removes the replay, credit and not-enough texts by name.
	/// </summary>
	public void disable_coin_display()
	{
		creditDisplayOn = false;
		if (!creditDisplayOn) {
			game.display.remove_text_by_name("replaytext", true);
			game.display.remove_text_by_name("credittext", true);
			game.display.remove_text_by_name("notenough", true);
		}
	}

	public void enable_coin_display()
	{
		creditDisplayOn = true;
		update_display();
	}

	/// <summary>
	/// In free play, coins are not counted and false is returned. A credit type matching neither
	/// case counts nothing but still returns true. Pricing is re-read first so a settings change
	/// applies from the next coin.
	/// </summary>
	public bool sw_coin_active(){
		if (freeplay == true) {
			return false;
		}
		refreshVariables();
		switch (game.machine_pricing.credit_type.value) {
		case "COIN COUNT":
			byCoinsPerCredit();
			break;
		case "PULSE COUNT":
			byPulsesPerCredit();
			break;
		}

		return true;
	}

	public bool sw_exit_active(){
		return true;
	}

	/// <summary>
	/// Does nothing until attract mode has started. The old texts are removed by name before
	/// redrawing, so repeated calls do not stack copies.
	/// </summary>
	public void update_display(){
		if (!game.attractmode.modestarted) {
			return;
		}
		game.display.remove_chunky_text_by_name ("insertCoinOrPressStart", true);
		game.display.remove_chunky_text_by_name ("creditText", true);
		if (credits > 0 || freeplay){
			game.display.baseTextChunkyAttract ("insertCoinOrPressStart", game.TCMyellow, game.TCMblack, -5, 0f, 4, "PRESS START", "left", 50, 650, 4);
		} else {
			game.display.baseTextChunkyAttract ("insertCoinOrPressStart", game.TCMyellow, game.TCMblack, -5, 0f, 4, "INSERT COINS", "left", 50, 650, 4);
		}

		game.display.baseTextChunkyAttract ("creditText", game.TCMyellow, game.TCMblack, -5, 0f, 4, showCredits(), "right", 1230, 650, 0);
	}

	/// <summary>
	/// For example, with 3 credits and both dot flags true, this returns "CREDITS 3.".
	/// </summary>
	public string showCredits()
	{
		System.Text.StringBuilder creditText = new System.Text.StringBuilder ();
		if (freeplay == true) {
			creditText.Append("FREE PLAY");
		} else {
			creditText.Append("CREDITS ");
			creditText.Append(credits.ToString());
		}
		if (game.creditDotFlag == true && game.showTheCreditDot == true) {
			creditText.Append(".");
		}
		return creditText.ToString();
	}
		
	public void remove_coin_text(){
		game.display.remove_text_by_name("replaytext", true);
		game.display.remove_text_by_name("credittext", true);
		game.display.remove_text_by_name("notenough", true);
	}

	public void refreshVariables(){
		freeplay = game.machine_pricing.free_play.value;
		coinsPerCredit = game.machine_pricing.coins_per_credit.value;
		pulsesPerCoinEdge = game.machine_pricing.pulses_per_coin.value;
		pulsesPerCredit = game.machine_pricing.pulses_per_credit.value;
		pulseCoinSFX = game.machine_pricing.sound_FX_per_pulse_group.value;
	}

	public  bool evt_ball_started(){
		return true;
	}

	/// <summary>
	/// With now false, credits_up is removed 2.5 seconds later by a delay named remove_credits_up;
	/// credits_in and notenough go immediately in both cases.
	/// </summary>
	public void removeCreditsUp(bool now = false){
		game.display.remove_text_by_name("credits_in", true);
		game.display.remove_text_by_name("notenough", true);
		if (now == true) {
			game.display.remove_text_by_name ("credits_up", true);
		} else {
			delaySystem.delay ("remove_credits_up", Name, 2.5f, delegate() {
				game.display.remove_text_by_name ("credits_up", true);
			});
		}
	}

	public int coinShowReplay(){
		int infoPosition = 340;
		if (game.machine_pricing.replay_award.value != "NONE" && game.machine_pricing.free_play.value == false) {
			infoPosition = 300;
			System.Text.StringBuilder replay = new System.Text.StringBuilder("REPLAY AT ");
			replay.Append(game.convertScore(game.machine_pricing.replay_score.value));
			game.display.baseTextFlat ("replay_at", game.TCMblack, -55, 0f, 5.0f, replay.ToString(), 640, 455, 0);
		} 
		return infoPosition;
	}

	/// <summary>
	/// Example with coinsPerCredit 2: the first coin makes coinCount 1 and shows "CREDITS: 0" over
	/// "COINS:  1/2". The second coin makes it 2, which reaches the limit, drops it to 0 and adds
	/// one credit.
	/// </summary>
	public void byCoinsPerCredit(){
		clearInfoSplashes ();
		int infoPosition = coinShowReplay ();
		coinCount++;
		game.game_audits.coins_inserted.which++;
		if (coinCount >= coinsPerCredit) {
			coinCount -= coinsPerCredit;
			audioHelper.playSFX ("coin_in_credit");
			creditInc (1);
			System.Text.StringBuilder creditText = new System.Text.StringBuilder ("CREDITS: ");
			creditText.Append(credits);
			// A remainder can be left if coinsPerCredit was lowered while coins were banked. For
			// example, 2 banked, the setting changed to 1, and the next coin gives 3 minus 1, so
			// 2, shown as " 2/1".
			if (coinCount != 0) {
				creditText.Append(" " + coinCount + "/" + coinsPerCredit);
			}
			if (game.gameStarted == true) {
				if (game.ball == 1 && game.getPlayerCount() < 4) {
					game.display.baseTextChunkyCredits ("credits_in", 9, creditText.ToString(), 640, infoPosition - 50, 0);
					game.display.baseTextChunkyCredits ("coins_in", 10, "START ADDS PLAYERS", 640, infoPosition + 50, 4);
				} else {
					game.display.baseTextChunkyCredits ("credits_in", 9, creditText.ToString(), 640, infoPosition - 50, 0);
				}
			} else {
				game.display.baseTextChunkyCredits ("credits_in", 9, creditText.ToString(), 640, infoPosition - 50, 0);
				game.display.baseTextChunkyCredits ("coins_in", 9, "PRESS START", 640, infoPosition + 50, 4);
			}

			// Shows the splash background, then clears it 3 seconds later. clearInfoSplashes at
			// the top of the next coin also removes it early.
			game.display.baseImage ("info_slice", "coin_info_slice", 640, 340, -50, 0f, 0, 0xFFFF, 0, 0f, true, true, 100F);
			delaySystem.delay ("remove_coin_info", Name, 3,
				delegate() {
				clearInfoSplashes ();
			});
			update_display ();
		} else {
			audioHelper.playSFX ("coin_in");
			System.Text.StringBuilder creditText = new System.Text.StringBuilder ("CREDITS: ");
			creditText.Append(credits);
			game.display.baseTextChunkyCredits ("credits_in", 10, creditText.ToString(), 640, infoPosition - 50, 0);
			System.Text.StringBuilder coinText = new System.Text.StringBuilder ("COINS: ");
			coinText.Append(getCreditDivisor ());
			game.display.baseTextChunkyCredits ("coins_in", 10, coinText.ToString(), 640, infoPosition + 50, 0);
			game.display.baseImage ("info_slice", "coin_info_slice", 640, 340, -50, 0f, 0, 0xFFFF, 0, 0f, true, true, 100F);
			delaySystem.delay ("remove_coin_info", Name, 2,
				delegate() {
				clearInfoSplashes ();
			});
			update_display ();
		}
	}

	/// <summary>
	/// Each coin adds pulsesPerCoinEdge pulses. Example with 2 pulses per coin and 4 per credit:
	/// the first coin reaches 2, and the second reaches 4, gives one credit and leaves 0.
	/// </summary>
	public void byPulsesPerCredit(){
		clearInfoSplashes ();
		int infoPosition = coinShowReplay();
		pulseCount += pulsesPerCoinEdge;
		if (pulseCount >= pulsesPerCredit) {
			pulseCount -= pulsesPerCredit;
			audioHelper.playSFX ("coin_in_credit");
			creditInc (1);
			System.Text.StringBuilder creditText = new System.Text.StringBuilder ("CREDITS: ");
			creditText.Append(credits);
			if (game.gameStarted == true) {
				if (game.ball == 1 && game.getPlayerCount() < 4) {
					game.display.baseTextChunkyCredits ("credits_in", 10, creditText.ToString(), 640, infoPosition - 50, 0);
					game.display.baseTextChunkyCredits ("coins_in", 10, "START ADDS PLAYERS", 640, infoPosition + 50, 4);
				} else {
					game.display.baseTextChunkyCredits ("credits_in", 10, creditText.ToString(), 640, infoPosition - 50, 0);
				}
			} else {
				game.display.baseTextChunkyCredits ("credits_in", 10, creditText.ToString(), 640, infoPosition - 50, 0);
				game.display.baseTextChunkyCredits ("coins_in", 10, "PRESS START", 640, infoPosition + 50, 4);
			}
			game.display.baseImage ("info_slice", "coin_info_slice", 640, 340, -50, 0f, 0, 0xFFFF, 0, 0f, true, true, 100F);
			delaySystem.delay ("remove_coin_info", Name, 3,
				delegate() {
				clearInfoSplashes ();
			});
			update_display ();
		} else {
			audioHelper.playSFX ("coin_in");
			System.Text.StringBuilder creditText = new System.Text.StringBuilder ("CREDITS: ");
			creditText.Append(credits);
			// The pulse path shows no partial progress, so the single line sits at the centre
			// position.
			game.display.baseTextChunkyCredits ("credits_in", 10, creditText.ToString(), 640, infoPosition, 0);
			game.display.baseImage ("info_slice", "coin_info_slice", 640, 340, -50, 0f, 0, 0xFFFF, 0, 0f, true, true, 100F);
			delaySystem.delay ("remove_coin_info", Name, 2,
				delegate() {
				clearInfoSplashes ();
			});
			update_display ();
		}
	}

	/// <summary>
	/// Adds one credit without touching coinCount, pulseCount or the coin audit.
	/// </summary>
	public void serviceCredit(){

			creditInc (1);
			audioHelper.playSFX ("coin_in_credit");
			game.display.baseTextChunkyCredits ("credits_in", 9, "SERVICE CREDIT", 640, 290, 0);
			game.display.baseTextChunkyCredits ("coins_in", 9, "ADDED", 640, 390, 4);
			game.display.baseImage ("info_slice", "coin_info_slice", 640, 340, -50, 0f, 0, 0xFFFF, 0, 0f, true, true, 100F);
			delaySystem.delay ("remove_coin_info", Name, 3,
				delegate() {
				clearInfoSplashes ();
			});
			update_display ();

	}


	/// <summary>
	/// Shows an INSERT COINS splash without adding anything. In COIN COUNT mode with coins banked,
	/// it adds a line giving the fraction toward the next credit.
	/// </summary>
	public void noMoneyNoStartBuddy(){
		clearInfoSplashes ();
		int infoPosition = coinShowReplay ();

		switch (game.machine_pricing.credit_type.value) {
		case "COIN COUNT":
			string coinText = getCreditDivisor ();
			// The text is empty when no coins are banked, so only the centred prompt is drawn.
			if (coinText != ""){
				game.display.baseTextChunkyCredits ("credits_in", 10, "INSERT COINS", 640, infoPosition - 50, 5);
				System.Text.StringBuilder coinsLine = new System.Text.StringBuilder ("COINS: ");
				coinsLine.Append(coinText);
				game.display.baseTextChunkyCredits ("coins_in", 10, coinsLine.ToString(), 640, infoPosition + 50, 0);
			} else {
				game.display.baseTextChunkyCredits ("credits_in", 10, "INSERT COINS", 640, infoPosition, 5);
			}
			break;
		case "PULSE COUNT":
			game.display.baseTextChunkyCredits ("credits_in", 10, "INSERT COINS", 640, infoPosition, 5);
			break;
		}

		game.display.baseImage ("info_slice", "coin_info_slice", 640, 340, -50, 0f, 0, 0xFFFF, 0, 0f, true, true, 100F);
		delaySystem.delay ("remove_coin_info", Name, 2,
			delegate() {
			clearInfoSplashes ();
		});
	}

	/// <summary>
	/// Also clears volume info held by machinemode along with the coin splash items.
	/// </summary>
	public void clearInfoSplashes(){
		clearCoinInfo ();
		game.machinemode.clearVolumeInfo ();
	}

	public void clearCoinInfo(){
		game.display.remove_image_by_name ("coin_info_slice");
		game.display.remove_chunky_text_by_name ("coins_in");
		game.display.remove_chunky_text_by_name ("credits_in");
		game.display.remove_text_by_name ("replay_at");
	}

	/// <summary>
	/// Refreshes the start lamp after every change. During a game, it also asks the base game mode
	/// to redraw its display.
	/// </summary>
	public void creditInc(int creditsin = 1){
		credits += creditsin;
		startLightUpdate ();
		if (game.gameStarted == true) {
			game.basegamemode.evt_update_display ();
		}
	}	

	/// <summary>
	/// Re-reads pricing, then returns text with a leading space, such as " 1/2". It returns empty
	/// outside COIN COUNT mode or with nothing banked, so "COINS: " plus this text has two spaces.
	/// </summary>
	public string getCreditDivisor(){
		refreshVariables();
		System.Text.StringBuilder divisorText = new System.Text.StringBuilder ("");
		if (game.machine_pricing.credit_type.value == "COIN COUNT" && coinCount > 0) {
			divisorText.Append(" "); 
			divisorText.Append(coinCount); 
			divisorText.Append("/"); 
			divisorText.Append(coinsPerCredit);
		}
		return divisorText.ToString();
	}

	public void resetBonusCreditStreak()
	{
		bonusCreditStreak = 0;
	}

	public bool evt_player_added(){
		startLightUpdate ();
		return true;
	}

	public override bool update_lamps(){
		return true;
	}

	/// <summary>
	/// Blinks when a player can still be added: there are credits or free play, and either no game
	/// is running or the game is on ball 1 with fewer than 4 players. The lamp stays steady once
	/// ball 1 has passed or 4 players are in. It goes off with no credits and no free play.
	/// </summary>
	public void startLightUpdate(){
		if (freeplay || (credits > 0)) {
			if (game.gameStarted == false) {
				startLightBlink ();
			} else {
				if (game.getPlayerCount() < 4) {
					if (game.ball == 1) {
						startLightBlink ();
					} else { 
						startLightOn ();
					}
				} else {
					startLightOn ();
				}
			}
		} else {
			startLightOff ();
		}
	}
}
