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
}
