/*
 * Holds one coil's index and its pulse and hold settings, and passes each action, with that index,
 * to pinAPI or Warden.
 */
using UnityEngine;

public class coil
{
	public byte index;
	public byte mainPulse;
	public byte mainDuty;
	public int holdTime;
	public byte holdDuty;
	public bool showInSettings = true;
	public coil(byte index)
	{
		this.index = index;
	}

	public void configureCoil(byte coilStartPulse, byte coilStartDuty = 100, int coilHoldTime = 0, byte coilHoldDuty = 0)
	{
		mainPulse = coilStartPulse;
		mainDuty = coilStartDuty;
		holdTime = coilHoldTime;
		holdDuty = coilHoldDuty;
		
		// Every setting is sent together, so the hardware and these fields stay in step.
		pinAPI.setCoilPulseTime(index, mainPulse, mainDuty, holdTime, holdDuty);
	}

	public void configureCoilHold(int coilHoldTime = 0, byte coilHoldDuty = 0)
	{
		holdTime = coilHoldTime;
		holdDuty = coilHoldDuty;
		// This reuses mainPulse and mainDuty from configureCoil; if that was never called, both
		// are 0.
		pinAPI.setCoilPulseTime(index, mainPulse, mainDuty, holdTime, holdDuty);
	}

	public void disableCoilHold()
	{
		// The hardware call gets the main settings before the hold fields are cleared.
		pinAPI.disableCoilHold(index, mainPulse, mainDuty);
		holdTime = 0;
		holdDuty = 0;
	}

	public void pulse(int pulse_ms = -1)
	{
		// A length of 0 sends nothing, while the default of -1 is passed on.
		if (pulse_ms == 0) return;
		pinAPI.pulseCoil(index, pulse_ms, this.holdTime, this.holdDuty);
	}

	public void pulseAndHoldIndef(int pulse_ms = -1)
	{
		pinAPI.pulseAndHoldIndef(index);
    }

	public void manualPWM(byte pwmPercentage)
	{
		// For 0 to 100 percent this scales to 0 to 255, truncating: 50 gives 127.5, which becomes
		// 127.
		byte pwmValue = (byte)((pwmPercentage / 100.0) * 255);
		pinAPI.setPWMmanual(index, pwmValue);
	}

	public void disable()
	{
		pinAPI.disableCoil(this.index);
	}

	public void pulse_for_ms_pwm(byte overridePulse, byte overridePWM)
	{
		Warden.pulse_for_ms_pwm(this.index, overridePulse, overridePWM);
	}

	public int getIndex(){
		return index;
	}
}
