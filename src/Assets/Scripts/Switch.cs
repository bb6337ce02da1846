/*
 * Wraps one named pinballController switch, turning its raw 0 or 1 state into closed or open by
 * its no flag.
 */
using UnityEngine;

public class Switch {
	public string name;
	public byte num;
	public bool no;
	public pinballController game;

	public Switch(pinballController Game, string Name, byte Number, bool NO)
	{
		this.name = Name;
		this.num = Number;
		this.no = NO;
		this.game = Game;
	}

	public bool is_closed() {
		// With no true a raw 1 means closed; with no false a raw 0 does. Other raw values make
		// both checks false.
		if((this.game.getSwitchState(this.name) == 1 && this.no == true) || (this.game.getSwitchState(this.name) == 0 && this.no == false)) 
		{
			return true;
		}
		return false;
	}

	public bool is_open() {
		if((this.game.getSwitchState(this.name) == 0 && this.no == true) || (this.game.getSwitchState(this.name) == 1 && this.no == false)) 
		{
			return true;
		}
		return false;
	}

	public void set_NO(bool NO) 
	{
		this.no = NO;
	}
}
