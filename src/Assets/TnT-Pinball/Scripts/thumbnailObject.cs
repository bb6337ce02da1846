/*
 * Bobs a thumbnail group (image, bar, bar background and text) around its attached position; each
 * tick call counts, and every fifth call moves it one unit.
 */
using UnityEngine;
using TMPro;
using Michsky.UI.Heat;

public class thumbnailObject
{
	private pinballController game;
	private string imageName, textName, barName, barBGName;
	private int xPos, yPos, yPosStart;
	private bool direction;
	private bool isActive;
	private int timer;

	public thumbnailObject(pinballController gamelink)
	{
		game = gamelink;
		isActive = false;
	}

	public void enableThumbnail(bool enable)
	{
		isActive = enable;
	}
	public void attach(string image, string text, string bar, string barBG, int x, int y, bool directionStart)
	{
		imageName = image;
		textName = text;
		barName = bar;
		barBGName = barBG;
		xPos = x;
		yPos = y;
		yPosStart = y;
		direction = directionStart;
		timer = 0;
		isActive = true;
	}
	public void tick()
	{
		if (isActive == false) return;

		timer++;
		if (timer < 5) return;
		timer = 0;

		updatePosition();
		// yPos turns around after passing 5 either side, so it swings between start - 6 and start
		// + 6; updatePosition draws the position from before this step.
		if (direction)
		{
			yPos--;
			if (yPos < (yPosStart - 5))
			{
				direction = false;
			}
		}
		else
		{
			yPos++;
			if (yPos > (yPosStart + 5))
			{
				direction = true;
			}
		}
	}
	public void updatePosition()
	{
		// The image is drawn 160 units off the bar's y, while the bar, its background and the text
		// share one position.
		game.display.update_image(imageName, xPos, yPos-160);
		game.display.update_image(barName, xPos, yPos);
		game.display.update_image(barBGName, xPos, yPos);
		game.display.update_base_text_pos(textName, xPos, yPos);
	}
}
