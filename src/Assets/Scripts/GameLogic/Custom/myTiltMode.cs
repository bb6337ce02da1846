/*
 * Reacts to tilt events. On a tilt it silences all audio, shows the tilt video and "TILT" text,
 * plays a tilt speech line after 1 s, and keeps ejecting any ball sitting in the shooter lane. On
 * a warning it shows a count/limit readout whose shake grows with the count, and adds a "DANGER!"
 * line when the count reaches the limit.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Text;

public class myTiltMode : Mode {

	public pinballController game;

	public myTiltMode (pinballController game) : base(game, 100, "myTiltMode", "game") {
		this.game = game;
	}

	public bool evt_ball_ended(){

		return true;
	}

	public bool evt_tilt(){

		audioHelper.stopMusic();
		audioHelper.stopAmbience();
		audioHelper.stopAllSFX();

		game.display.videoSplash("tilted", 100, 0.0f, true, true);

		game.display.splashTextChunky("tilt_ed_kilt", game.TCMoffwhite, game.TCMblack, 0.0f, 24, "TILT", 640, 360, 0, 0.0f, 1999.0f, "center", -5);
		audioHelper.playSFX("tilted", -1, false, 1, 0.5f);

		delaySystem.delay("tiltedSpeech", this.Name, 1.0f, delegate() {
			audioHelper.speechRange("tilt_", 4, true, true, true);
		});

		check_shooter();

		return true;
	}

	/// <summary>
	/// Re-checks every 2 s while the shooter switch stays closed, pulsing autofire and disabling
	/// ball save each time; it stops rescheduling once the switch reads open.
	/// </summary>
	public void check_shooter(){

		if(game.getSwitchState("shooter") == 1){

			coilControl.coils["autofire"].pulse(-1);

			game.ballsavemode.disable_save();

			delaySystem.delay("check_shooter", this.Name, 2.0f, delegate() {
				check_shooter();
			});
		}

	}

	public bool evt_tilt_warning(){

		game.display.videoSplash("tiltWarning", 100, 0.0f, false, true);

		audioHelper.playSFX("tiltWarning", -1, false, 1, 0.5f);

		delaySystem.delay("tilt_warning_", this.Name, 1.0f, delegate() {
			audioHelper.speechRange("tilt_warning_", 9, true, true, true);
		});
		
		// Builds text such as "2/3" from tiltWarningCount and tilt_warnings.
		StringBuilder warnings = new StringBuilder(game.tiltmode.tiltWarningCount.ToString());
		warnings.Append("/");
		warnings.Append(game.tilt_warnings.ToString());
					
		// Shake amount is the count plus one, so a count of 2 shakes at 3.
		var use_warninng_count = game.tiltmode.tiltWarningCount + 1;

		game.display.splashTextChunky("tilt_warningA", game.TCMoffwhite, game.TCMblack, 0.0f, 8, "TILT WARNING", 933, 111, 4, 0.0f, 1999.0f, "center", -5);
		game.display.splashTextChunky("tilt_warningB", game.TCMoffwhite, game.TCMblack, 0.0f, 18, warnings.ToString(), 933, 280, 0, 0.0f, 1999.0f, "center", -5);
		game.display.addAnimatedText(new textAnimate(game, "tilt_warningB", "chunky", 933, 280, use_warninng_count, use_warninng_count, "shake", "single"), "splash");

		// Reaching the configured limit marks this as the last warning.
		if(game.tiltmode.tiltWarningCount == game.tilt_warnings){
			game.display.splashTextChunky("tilt_warningC", game.TCMoffwhite, game.TCMblack, 0.0f, 6, "DANGER!", 933, 460, 4, 0.0f, 1999.0f, "center", -5);
			game.display.addAnimatedText(new textAnimate(game, "tilt_warningC", "chunky", 933, 460, 2, 2, "shake", "single"), "splash");
		}

		update_lamps();

		return true;
	}


	
	public override bool update_lamps(){

		return true;
	}



}
