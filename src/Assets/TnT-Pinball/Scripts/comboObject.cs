using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Michsky.UI.Heat;

/// <summary>
/// One combo: its arrows, the points each arrow offers and a countdown that ends it.
/// </summary>
public class comboObject
{
	private pinballController game;

	public bool active;
	public int timerStart = 300;
	public int timerCurrent;
	public List<int> comboArrowsIndex = new List<int>();
	public List<int> comboArrowsPoints = new List<int>();
	public List<int> comboArrowsValue = new List<int>();
	public int baseComboValue = 50000;
	public int comboScore;
	public int colorCode;
	public int numberArrows;
	public string comboName;
	public bool appearSFX;

	public comboObject(string theName, pinballController game)
	{
		this.game = game;
		comboName = theName;
	}

	public void comboTick()
	{
		if (active == false) return;

		if (timerCurrent > 0)
		{
			timerCurrent--;
			//boost the clock back to normal speed
			if (timerCurrent == timerStart / 2)
			{
				for (int i = 0; i < comboArrowsIndex.Count; i++)
				{
					game.arrows[comboArrowsIndex[i]].comboChangeSpeed(1);
				}
				game.callEvent("combo_halfway");
			}
			//end the combo, and make it dark
			if (timerCurrent == 0)
			{
				end(false);
			}
		}
	}

	public void start(bool thisJustCollected, int whichArrowStarted)
	{
		//get whether this is a new combo
		int activeCombos = game.logicMode.countCombos();

		active = true;
		timerCurrent = game.logicMode.comboTimerStart;
		for (int i = 0; i < comboArrowsIndex.Count; i++)
		{
			game.arrows[comboArrowsIndex[i]].comboOn(comboName, comboArrowsPoints[i], 4);
		}

		//remember where the combo chain started
		if (game.arrows[whichArrowStarted].modeUse == false && activeCombos == 0)
		{
			game.logicMode.comboChainStartedAt = whichArrowStarted;

			//only if not collected
			if (thisJustCollected == false && game.combomode.comboSFX == true)
			{
				audioHelper.playSFX("comboAppear", -1, false, 1.0f, 0.5f);
			}
		}

		game.callEvent("combo_ready");
	}

	//remove all phantom arrows currently in use
	public void clear()
	{
		comboArrowsIndex.Clear();
		comboArrowsPoints.Clear();
	}

	public bool check()
	{
		return active;
	}

	public void end(bool gotCombo = false)
	{
		// The guard stops a second end from sending arrow updates or comboEnded again.
		if (active == false) return;

		active = false;
		timerCurrent = 0;
		for (int i = 0; i < comboArrowsIndex.Count; i++)
		{
			//off to dim
			game.arrows[comboArrowsIndex[i]].comboOffNew(comboName);
		}

		//remove phantom arrowID's in use
		clear();

		if (gotCombo == false)
		{
			game.callEvent("comboEnded");
		}
	}

	public void addArrow(int whichArrow, float mux)
	{
		//adds the comboArrowsIndex value of the arrow
		comboArrowsIndex.Add(whichArrow);

		//add the ComboArrowPoints value of the arrow
		comboArrowsPoints.Add((int)(baseComboValue * mux));
	}
}
