/*
 * Story that leads the player back to the menu page UIPage names.
 */
using UnityEngine;

public class MainUIStoryReEntry : Story
{
	public MainUIStoryEvent.PageItem UIPage;
}
