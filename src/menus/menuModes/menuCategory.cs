/*
 * Holds a titled list of menu entries for a game controller; addItem wraps each setting_options in
 * a new menuItem and appends it in call order, allowing duplicates.
 */
using System;
using System.Collections.Generic;

public class menuCategory
{
	public pinballController game;
	public string title;
	public List<menuItem> items;
	public Delegate handler; // function called upon activation
	public object settingclass;
	public System.Type _type;


	public menuCategory(pinballController game, string title, Delegate handler = null)
	{
		this.game = game;
		this.title = title;
		// Starts empty, so addItem can append before any other setup.
		items = new List<menuItem>();
		this.handler = handler;
	}

	public void addItem(setting_options so)
	{
		// convert into a menuItem
		var item = new menuItem(so);
		items.Add(item);
	}

}
