/*
 * Drives the game through scripted Play commands in a fresh run each time, checking the intro hop
 * into waitForInput with the first step shown, and that the debug command adds stars and rewinds
 * game.time.
 */
using UnityEngine;
using Xunit;

public class JobTests
{
	[Fact]
	public void Start_hops_the_character_in_and_shows_the_first_step()
	{
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 0.4");
			Assert.Equal(gameState.beanboy_hopin, game.state);
			Play.Do("wait 1");
			Assert.Equal(gameState.waitForInput, game.state);
			Assert.True(stepBoxes.lastBox.go.activeSelf);
			Assert.True(stepBoxes.lastColl.extents.y > 0.3f);
		});
	}

	[Fact]
	public void Debug_command_sets_the_debug_fields_and_its_update_adds_the_stars_and_rocket_time()
	{
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 1.5");
			int before = saveData.getStars();
			float time = game.time;
			Play.Do("debug 40 3", "wait 0.1");
			Assert.Equal(before + 40, saveData.getStars());
			Assert.Contains("_GUI_stars: " + (before + 40) + "\n", Play.Output);
			// game.time falls by exactly the 3 passed to debug, compared to three decimal places.
			Assert.Equal(time - 3, game.time, 3);
		});
	}
}
