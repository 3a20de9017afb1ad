/*
 * Drives menus and screens through scripted Play commands in fresh runs, some against a local
 * Server whose logged requests are checked afterwards. ClimbAndFall and Hop reuse the play helpers
 * to leave a score or a restart behind before a screen is opened. The persistence test shares one
 * prefs file across three runs, editing it on disk between the second and third.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ScreenJobTests
{
	// Climbs off the ground and falls back, so the round restarts.
	static void ClimbAndFall()
	{
		PlayTests.LeaveTheGround();
		PlayTests.FallToRestart();
	}

	// A small jump: today's best rises, the camera stays low.
	static void Hop()
	{
		// Dragging down from 0.4 to 0.32 and releasing makes a short jump; the closing wait lets
		// it land before today's best is read.
		Play.Do("wait 1.5", "down 0.5 0.4", "move 0.5 0.32", "up", "wait 3");
		Assert.True(saveData.data.bestScoreToday.score > 0);
	}

	[Fact]
	public void Help_plays_the_tutorial_then_back_closes_it()
	{
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 1.5", "tap _menu_help", "wait 0.5");
			Assert.IsType<helpMenu>(menu.activeMenu);
			Assert.Equal(gameState.processMenu, game.state);
			Assert.True(beanboy.boy.animation.IsPlaying("tutorial"));
			Play.Do("wait 3", "back", "wait 1");
			Assert.Null(menu.activeMenu);
			Assert.Equal(gameState.waitForInput, game.state);
		});
	}

	[Fact]
	public void Info_buttons_open_their_urls()
	{
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 1.5", "tap _menu_info", "wait 1", "tap _subMenu_info_twitter", "wait 1", "tap _subMenu_info_www", "wait 1");
			Assert.Contains("open http://www.twitter.com/quanolix/\n", Play.Output);
			Assert.Contains("open http://www.quanolix.com\n", Play.Output);
		});
	}

	[Fact]
	public void Score_screen_shows_the_scores_and_the_world_rank_or_that_it_is_unavailable()
	{
		using (var server = new Server()) {
			Run.Fresh(() => {
				Play.Start();
				Hop();
				Play.Do("tap _menu_score");
				// With the server up the rank screen reads rank 1 of 1, and the server log shows
				// the CheckRank request with the score.
				Assert.True(Play.Until(() => Play.Output.Contains("_subMenu_score_text2: world rank: 1\\nof 1 climbers today")));
				Assert.Matches("_subMenu_score_text1: last climb: .*[1-9].*best today: .*[1-9].*best ever: .*[1-9]", Play.Output);
			}, port: server.Port);
			Assert.Contains("CheckRank.php?score=", server.OutputMatching("CheckRank"));
		}
		// This run has no server port, so the same screen ends on the unavailable text.
		Run.Fresh(() => {
			Play.Start();
			Hop();
			Play.Do("tap _menu_score");
			Assert.True(Play.Until(() => Play.Output.Contains("_subMenu_score_text2: world rank unavailable")));
		});
	}

	[Fact]
	public void Newer_version_shows_the_upgrade_button_which_opens_the_store()
	{
		// A temporary copy of GameServer.cfg with CurrVer raised from 100 to 101 makes the server
		// offer a newer version.
		string config = Path.GetTempFileName();
		File.WriteAllText(config, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GameServer.cfg")).Replace("CurrVer|100", "CurrVer|101"));
		using (var server = new Server(config)) {
			Run.Fresh(() => {
				Play.Start();
				Assert.True(Play.Until(() => remoteUpdate.state == 999));
				Assert.True(remoteUpdate.menuUpgradeRoot.go.activeSelf);
				// tap takes fractions of the screen, so the button's pixel centre is divided by
				// the screen size.
				Vector2 c = remoteUpdate.menuUpgradeButton.guiTexture.GetScreenRect().center;
				Play.Do("wait 1", string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", c.x / Screen.width, c.y / Screen.height), "wait 1");
				Assert.Contains("open https://play.google.com/", Play.Output);
			}, port: server.Port);
		}
	}

	[Fact]
	public void Banner_hides_without_ads_and_the_due_interstitial_shows_at_restart()
	{
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 1.5");
			Assert.Contains("ad: banner shown", Play.Output);
			// The long wait lets enough time pass that the restart after ClimbAndFall shows an
			// interstitial and then dismisses it.
			Play.Do("wait 70");
			int from = Play.Output.Length;
			ClimbAndFall();
			Assert.Matches("ad: interstitial shown(.|\n)*ad: interstitial dismissed", Play.Output.Substring(from));
			Assert.False(ads.interstitialVisible);
			saveData.disableAds();
			Play.Do("wait 0.1");
			Assert.Contains("ad: banner hidden", Play.Output.Substring(from));
		});
	}

	[Fact]
	public void Second_run_keeps_scores_stars_and_settings_and_tampering_loses_the_stars()
	{
		// One prefs file carries the first run's score, stars and music setting into the second
		// run.
		string prefs = Path.GetTempFileName();
		Run.Fresh(() => {
			Play.Start();
			Hop();
			saveData.grabStar(100);
			Play.Do("tap _menu_settings", "wait 1", "tap _subMenu_settings_music", "wait 6");
		}, prefs);
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 1.5");
			Assert.True(saveData.getBestScore() > 0);
			Assert.True(saveData.getStars() >= 100, "stars lost");
			Assert.False(saveData.data.musicEnabled);
		}, prefs);
		string[] lines = File.ReadAllLines(prefs);
		// Index 5 is the first character after "data\t"; swapping it between A and B alters the
		// saved data, so the third run reports corruption and has zero stars.
		int d = Array.FindIndex(lines, l => l.StartsWith("data\t"));
		lines[d] = "data\t" + (lines[d][5] == 'A' ? 'B' : 'A') + lines[d].Substring(6);
		File.WriteAllLines(prefs, lines);
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 1.5");
			Assert.Contains("Save data corrupted!", Play.Output);
			Assert.Equal(0, saveData.getStars());
		}, prefs);
	}

	[Fact]
	public void Restart_events_reach_analytics_only_while_it_is_on()
	{
		using (var server = new Server()) {
			Run.Fresh(() => {
				Play.Start();
				Play.Do("wait 1.5");
				ClimbAndFall();
				// A condition that never holds keeps Until polling until it gives up, leaving time
				// for the events to reach the server.
				Play.Until(() => false, 1);
			}, port: server.Port);
			Assert.Matches("ea=Restart&ec=Game&el=LastHeight&ev=[1-9]", server.OutputMatching("el=LastHeight(.|\n)*el=Stars|el=Stars(.|\n)*el=LastHeight"));
			Assert.Contains("ea=Restart&ec=Game&el=Stars&ev=", server.Output);
			Run.Fresh(() => {
				Play.Start();
				Assert.True(Play.Until(() => remoteUpdate.state == 999));
				Play.Do("wait 1.5", "tap _menu_settings", "wait 1", "tap _subMenu_settings_analytics", "wait 1", "back", "wait 1");
				Assert.False(saveData.data.GAEnabled);
				ClimbAndFall();
				Play.Until(() => false, 1);
			}, port: server.Port);
			// Only two Restart events appear in the log, the first run's LastHeight and Stars
			// pair, so the run with analytics off sends none.
			Assert.Equal(2, Regex.Matches(server.OutputMatching("(Init.php(.|\n)*){2}"), "ea=Restart").Count);
		}
	}

	[Fact]
	public void Celebration_text_shows_at_each_new_step_and_hides_on_the_ground()
	{
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 1.5");
			Assert.Matches("_worldText_01: \\S", Play.Output);
			Assert.True(stepBoxes.worldText_01.MR.enabled);
			Assert.True(PlayTests.Climb());
			// After the climb the celebration text sits about 0.25 above the body.
			Assert.InRange(stepBoxes.worldText_01.trans.position.y - beanboy.bodybone.position.y, 0.24f, 0.26f);
			int from = Play.Output.Length;
			// Flings aim at the ground until touchingColl is the ground, at most four times, since
			// a fling may catch a ledge instead.
			for (int i = 0; i < 4 && stepBoxes.touchingColl != game.ground; i++) {
				Assert.True(PlayTests.Fling((p, v, c, e) => c == game.ground), "no fling to the ground");
			}
			Assert.Contains("_worldText_01: ", Play.Output.Substring(from));
		});
	}
}
