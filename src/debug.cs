/*
 * Applies inspector values once per frame: positive addStars adds stars, positive addRocketTime
 * subtracts from game.time, each then reset.
 */
using UnityEngine;

public class debug : MonoBehaviour
{
	public int addStars;
	public float addRocketTime;
	
	private void Update()
	{
		if (addStars > 0)
		{
			saveData.data.starCount += addStars;
			stars.setStarText();
			addStars = 0;
		}
		if (addRocketTime > 0f)
		{
			game.time -= addRocketTime;
			addRocketTime = 0f;
		}
	}
}
