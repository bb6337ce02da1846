/*
 * Runs a timed in-game store where the player spends cash on upgrades. The constructor pauses
 * tilt, ball search, scoop selection, base display updates and the seconds count, plays the entry
 * splash and audio, and after a 2-second delay draws the store and starts a 15-step countdown.
 * mode_tick drives the countdown and the bouncing arrows, the flippers move the selector, and the
 * select, action and launch buttons buy the selected item or leave. endStoreMode undoes the
 * constructor's changes, plays exit speech and asks the controller to terminate the mode; it runs
 * when the countdown runs out or the exit tile is chosen.
 */
using System.Text;
using System.Collections.Generic;

public class storeMode : Mode {
	
	// structure: each item has an Image, a Desc, and a Price
	// user controls selector and can only buy an item if they have enough money

	pinballController game;
	public bool modestarted;
	bool timerActive;
	int secondsTick;
	int secondsStart;
	int secondsCounter;

	int dir = 1;
	int animate;

	/// <summary>
	/// Horizontal tile positions, 206 pixels apart; an index here lines up with the same index in
	/// sold, itemPrice, maxAllowed, itemName and itemDesc, and index 5 is the exit tile.
	/// </summary>
	int[] itemLoc = {30, 236, 442, 648, 854, 1060};
	/// <summary>
	/// 0 means buyable and 99 means sold out, set by buyItem after a purchase or by update_display
	/// once the upgrade counter has reached maxAllowed.
	/// </summary>
	int[] sold = new int[6];
	int purchaseCount;
	double[] itemPrice = {3, 4, 5, 2, 15, 0};
	/// <summary>
	/// Caps on the logicMode upgrade counters; update_display checks them for indexes 0 to 4 only.
	/// </summary>
	int[] maxAllowed = {2, 3, 3, 3, 1, 0};
	string[] itemName = {"COMBO EXTENDER", "CLOCK TIMER", "SUPER CHAINSAW", "BALL SAVER", "SPEED BOOSTER", "EXIT STORE"};
	string[] itemDesc = {"Extends combo collect windows",
		"Extends timed modes",
		"More points for kills",
		"Extends multiball save time",
		"Catch & chase with fewer shots",
		" "};

	int selectorIndex;

	/// <summary>
	/// buyItem takes clips from this list in order and reshuffles it after all five have played.
	/// </summary>
	List<string> purchaseSpeech = new List<string>() {"purchase_0", "purchase_1", "purchase_2", "purchase_3", "purchase_4"};
	int purchaseSpeechIndex;

	public storeMode(pinballController game) : base(game, 100, "storeMode", "game") {

		game.tiltmode.setTiltSuppress(true);
		game.basegamemode.suppressBaseUpdate = true;
		this.game = game;
		modestarted = true;
			
		game.countSeconds = false;
		
		//disable stuff
		game.ballsearch.disableSearch();
		game.showTotalsMode.resetNextLit();
		game.combomode.endSlice(false);
		game.logicMode.actionCashInEnable = false;
		game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
		game.logicMode.scoopSelectionPaused = true;
		game.logicMode.update_lamps();
		
		pinAPI.led_color("shop_light", game.arrowColorModeActive, (byte)1, true);
		game.rolloverMode.repaintSuppressed = true;

		game.display.videoSplash("storeModeStart", 100, 0.3);
		
		for (int x = 0; x < 6; x++) {
			sold[x] = 0;
		}
		
		// timerActive stays false until this fires, so for the first 2 seconds mode_tick animates
		// the arrows but does not run the countdown.
		delaySystem.delay("storeOpen", Name, 2f, () => {
			update_display();
			timerActive = true;
		});

		secondsCounter = 15;
		// Starting at -50 means the first decrement needs 100 ticks, from -50 up to 50, so the
		// first value, 15, stays up twice as long as the others.
		secondsTick = -50;
		purchaseSpeech.Shuffle();
		purchaseSpeechIndex = 0;
		
		audioHelper.playSFX("store_enter", -1, false, 1f, .5f);
		
		delaySystem.delay("storeOpen2", Name, 0.75f, () => {
			audioHelper.speechRange("store_enter_", 4, false, false, false);
		});
		
		audioHelper.playMusicChannel("store_radio", 1f, .5f, true);		
	}

	public override void mode_tick() {

		if (timerActive) {
			secondsTick++;
			if (secondsTick == 50) {
				secondsTick = 0;
				secondsCounter--;
				// The check is for -1, not 0, so 0 is shown for a full period before the store
				// closes.
				if (secondsCounter == -1) {
					// out of time
					endStoreMode();
				} else {
					updateTimerText();
				}
			}
		}
		
		// animate rises to 9, then falls to 0, then rises again, giving each arrow a 0 to 9 pixel
		// bounce.
		if (dir == 1) {
			if (++animate > 8) {
				dir = 0;
			}
		} else {
			if (--animate < 1) {
				dir = 1;
			}
		}
		updateArrows();
	}
	
	public void buyItem(int whichItem) {
		// The sold-out check comes before the price check, and both reject with a buzzer without
		// changing anything.
		if (sold[whichItem] != 0) {
			audioHelper.playSFX("buzzer", -1, false, 1f, .5f);
			return;
		}
		if (game.logicMode.cashMoney < itemPrice[whichItem]) {
			audioHelper.playSFX("buzzer", -1, false, 1f, .5f);
			return;
		}
		
		purchaseCount++;
		
		// Marking the item sold allows at most one purchase per item in each visit, because sold
		// starts at zero each time the store opens.
		sold[whichItem] = 99;
		game.logicMode.cashMoney -= itemPrice[whichItem];
		game.display.update_flat_text("yourCash$", game.logicMode.cashMoney.ToString("0.00"));
		
		audioHelper.playSFX("cash_register", -1, false, 1f, .5f);
		// After the fifth purchase the index is 5, and the reshuffle below resets it to 0 before
		// the list is read again, so it never goes past the five entries.
		audioHelper.playVoice(purchaseSpeech[purchaseSpeechIndex++], false, false);
		
		if (purchaseSpeechIndex > 4) {
			purchaseSpeech.Shuffle();
			purchaseSpeechIndex = 0;
		}

		// Each index raises the matching logicMode counter; pushButtonFrank sends index 5 to
		// endStoreMode, so only 0 to 4 arrive here from the buttons.
		switch (whichItem) {
		case 0:
			game.logicMode.modComboWindow++;
			break;
		case 1:
			game.logicMode.modClockTimer++;
			break;
		case 2:
			game.logicMode.modSuperChainsaw++;
			break;
		case 3:
			game.logicMode.modBallSaver++;
			break;
		case 4:
			game.logicMode.modSpeedBooster++;
			break;
		}
		drawSolidOut(whichItem);
		
		game.display.update_flat_text("item_name", "SOLD OUT");
		game.display.update_flat_text("item_desc", "Come back later for new stock");
	}

	/// <summary>
	/// Draws the "owned_N" image over tile N, at the same position as the item image.
	/// </summary>
	public void drawSolidOut(int whichItem) {
		StringBuilder soldOutName = new StringBuilder("owned_");
		soldOutName.Append(whichItem);
		game.display.baseImage("itemSoldout", soldOutName.ToString(), itemLoc[whichItem], 30, -8, 0f, 0, 65535, 0, 0f, false, false, 100f);
	}
	
	public void updateArrows() {
		// The left arrow moves right and the right arrow moves left as animate grows, and the
		// select arrow moves down.
		game.display.update_image("store_left", 30+animate, 575, 0);
		game.display.update_image("store_select", 586, 605+animate, 0);
		game.display.update_image("store_right", 1182-animate, 575, 0);
	}
	
	public void updateSelector(int direction) {
		
		// The index wraps around, so -1 becomes 5 and 6 becomes 0; a direction of 0 only redraws
		// the current selection.
		selectorIndex += direction;
		if (selectorIndex < 0) {
			selectorIndex = 5;
		}
		if (selectorIndex > 5) {
			selectorIndex = 0;
		}
		
		game.display.update_image("item_selector", itemLoc[selectorIndex], 30, 0);

		StringBuilder itemText = new StringBuilder (itemName[selectorIndex]);
		
		int modValue = 0;
		switch (selectorIndex) {
		case 0:
			modValue = game.logicMode.modComboWindow;
			break;
		case 1:
			modValue = game.logicMode.modClockTimer;
			break;
		case 2:
			modValue = game.logicMode.modSuperChainsaw;
			break;
		case 3:
			modValue = game.logicMode.modBallSaver;
			break;
		case 4:
			modValue = game.logicMode.modSpeedBooster;
			break;
		}
		
		// For example, with modClockTimer at 2, the name shows "CLOCK TIMER +2".
		if (modValue > 0)
			itemText.Append(" +" + modValue);

		// A sold-out tile shows the sold-out text in place of the name and level built above.
		if (sold[selectorIndex] == 99) {
			game.display.update_flat_text("item_name", "SOLD OUT");
			game.display.update_flat_text("item_desc", "Come back later for new stock");
		} else {
			game.display.update_flat_text("item_name", itemText.ToString());
			game.display.update_flat_text("item_desc", itemDesc[selectorIndex]);
		}
	}

	// just posts the item image and price
	public void drawSmallIcons() {
			
		for (int x = 0; x < 6; x++) {
				
			StringBuilder itemImg = new StringBuilder ("item_");
			itemImg.Append(x);
			game.display.baseImage(itemImg.ToString(), itemLoc[x], 30, -5, 0f, 0, 65535, 0, 0f);
				
			// The exit tile, index 5, gets no price label.
			if (x < 5) {
				StringBuilder priceName = new StringBuilder ("price_");
				priceName.Append(x);
				game.display.baseTextFlat(priceName.ToString(), game.TCMoffwhite, -9, 0f, 7f, itemPrice[x].ToString("0.00"), itemLoc[x]+95, 245, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
			}
		}
	}
	
	public void updateTimerText() {
		game.display.update_flat_text("storeTimerL", secondsCounter.ToString());
		game.display.update_flat_text("storeTimerR", secondsCounter.ToString());
	}

	// kill the mode
	public void endStoreMode() {
				
		// Cancels every pending delay under this mode's name, including storeOpen if the store is
		// left before it fires; the exit delays are scheduled after this, so they still run.
		delaySystem.cancel_delayed_mode(Name);
		game.logicMode.scoopSelectionPaused = false;
		pinAPI.led_disable("shop_light", (byte)1, true);
		game.rolloverMode.repaintSuppressed = false;
		game.logicMode.actionCashInEnable = true;
		
		audioHelper.playSFX("store_enter", -1, false, 1, .5f);
		game.ballsearch.enableSearch();
		
		// The exit speech call passes 4 after a purchase and 0 otherwise, and uses a longer delay
		// after a purchase.
		if (purchaseCount > 0) {
			delaySystem.delay("storeExitVoice", Name, 1f, () => {
				audioHelper.speechRange("store_exit_", 4, false, false, false);
			});
		} else {
			delaySystem.delay("storeExitVoice", Name, .5f, () => {
				audioHelper.speechRange("store_exit_", 0, false, false, false);
			});
		}
		
		game.logicMode.updateStoreItems();
		game.logicMode.setMode0music("zero_0", 0.0);

		game.logicMode.combo_settings(true, true);
		
		game.basegamemode.LCDstate = basegameMode.gameStates.standard;
		game.display.videoSplash("storeModeEnd", 100, .5);
		game.basegamemode.suppressBaseUpdate = false;
		
		delaySystem.delay("storeClosedA", Name, 1, () => {
			game.basegamemode.evt_update_display();
		});
		
		game.logicMode.eject_front_scoop_warning(2f);
		// Clears the store lamp flag; the shown code does not relight it here.
		game.logicMode.storeIsLit = 0;
		
		game.countSeconds = true;
		game.tiltmode.setTiltSuppress(false);
		modestarted = false;
		
		// Removal is requested through the controller's list, not done directly in this method.
		game.addToTerminateList(Name);
	}
	
	public bool sw_leftFlipper_active() {
		updateSelector(-1);
		audioHelper.playSFX("char_select_left", -1, false, 1f, .5f);
		return true;
	}

	public bool sw_rightFlipper_active() {
		updateSelector(+1);
		audioHelper.playSFX("char_select_right", -1, false, 1f, .5f);
		return true;
	}
	
	public bool sw_right_select_active() {
		pushButtonFrank();
		return true;
	}

	public bool sw_actionButton_active() {
		pushButtonFrank();
		return true;
	}
	
	public bool sw_launchbutton_active() {
		pushButtonFrank();
		return true;
	}
	
	/// <summary>
	/// Three buttons share this handler: on the exit tile it closes the store, and on any other
	/// tile it tries to buy that item.
	/// </summary>
	public void pushButtonFrank() {
		if (selectorIndex == 5) {
			// we're exiting the store
			endStoreMode();
			return;
		}
		// if we got here, we must be trying to buy something
		buyItem(selectorIndex);		
	}

	/// <summary>
	/// Redraws the whole store; it is called when the storeOpen delay fires and from
	/// evt_resume_game.
	/// </summary>
	public void update_display() {
		
		game.display.videoBase("storeBG", -1);
		
		drawSmallIcons();
		
		// Upgrades carried over from earlier visits are marked sold out here once their counter
		// has reached its cap.
		if (game.logicMode.modComboWindow >= maxAllowed[0]) {
			sold[0] = 99;
			drawSolidOut(0);
		}
		if (game.logicMode.modClockTimer >= maxAllowed[1]) {
			sold[1] = 99;
			drawSolidOut(1);
		}
		if (game.logicMode.modSuperChainsaw >= maxAllowed[2]) {
			sold[2] = 99;
			drawSolidOut(2);
		}
		if (game.logicMode.modBallSaver >= maxAllowed[3]) {
			sold[3] = 99;
			drawSolidOut(3);
		}
		if (game.logicMode.modSpeedBooster >= maxAllowed[4]) {
			sold[4] = 99;
			drawSolidOut(4);
		}

		// The selector starts at tile 0; updateSelector(0) below moves it to the current
		// selectorIndex.
		game.display.baseImage("item_selector", itemLoc[0], 30, -6, 0f, 0, 65535, 0, 0f);
		
		game.display.baseTextFlat("storeTimerL", game.TCMblack, -5, 0f, 8f, secondsCounter.ToString(), 100, 504, 0, 0f, 1999f, "center", "TCM_1", false, "appendText_DH_flat");
		game.display.baseTextFlat("storeTimerR", game.TCMblack, -5, 0f, 8f, secondsCounter.ToString(), 1180, 504, 0, 0f, 1999f, "center", "TCM_1", false, "appendText_DH_flat");
		game.display.baseTextFlat("yourCash:", game.TCMblack, -5, 0f, 6f, "YOUR CASH: $", 568, 505, 0, 0f, 1999f, "center", "TCM_1", false, "appendText_DH_flat");
		game.display.baseTextFlat("yourCash$", game.TCMblack, -5, 0f, 8f, game.logicMode.cashMoney.ToString("0.00"), 762, 504, 0, 0f, 1999f, "left", "TCM_1", false, "appendText_DH_flat");
		
		// item_name and item_desc are created with a blank string before updateSelector(0) writes
		// their text.
		game.display.baseTextFlat("item_name", game.TCMblack, -5, 0f, 8f, " ", 640, 336, 0, 0f, 1999f, "center", "store_font", false, "appendText_DH_flat");
		game.display.baseTextFlat("item_desc", game.TCMblack, -5, 0f, 6f, " ", 640, 410, 0, 0f, 1999f, "center", "store_font", false, "appendText_DH_flat");
		
		updateSelector(0);
		
		game.display.baseImage("store_left", 30, 575, -7, 0f, 0, 65535, 0, 0f);
		game.display.baseImage("store_select", 586, 605, -7, 0f, 0, 65535, 0, 0f);
		game.display.baseImage("store_right", 1182, 575, -7, 0f, 0, 65535, 0, 0f);
	}
	
	/// <summary>
	/// endStoreMode sets modestarted to false, so a resume after the store has closed does not
	/// redraw it.
	/// </summary>
	public bool evt_resume_game() {
		if (modestarted)
			update_display();

		return true;
	}
	
	void acv() {
		update_display();
		timerActive = true;
	}
}
