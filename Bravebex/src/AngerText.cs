/*
 * Shows the sprite once the rate passes 0.99 and hides it below that; while the object is inactive
 * in the hierarchy the sprite is left as it was.
 */
using UnityEngine;

public class AngerText: MonoBehaviour 
{
	public UISprite sprite;
	
	public void SetAngleRate(float rate)
	{			
		if (gameObject.activeInHierarchy)
		{
			if (rate > 0.99f)
			{
				sprite.enabled = true;
			}
			else
			{
				sprite.enabled = false;
			}
		}
	}
}
