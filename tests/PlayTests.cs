using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
	// Flings the character by a drag, held first until the steps have popped in and started to
	// slide (stepBoxes.update runs from the drag on). The fling is found by replaying the game's
	// flight (game.cs, flickBoy: move by half the velocity, damp, bounce off the towers, gravity,
	// fall capped) and the steps' sliding, up to the first step, ledge or ground met, with a small
	// margin; the first fling for which hit(point, velocity, what was met, its extents then) holds
	// is made and its flight waited out. False if there is none.
	internal static bool Fling(Func<Vector3, Vector3, collider, Vector4, bool> hit)
	{
		Play.Do("down 0.5 0.6", "wait 0.4");
		Vector3 b = beanboy.boy.trans.position + new Vector3(0, beanboy.radius, 0);
		var boxes = stepBoxes.boxes;
		for (float vy = 0.03f; vy <= 0.225f; vy += 0.003f)
			for (float vx = -0.2f; vx <= 0.2f; vx += 0.003f) {
				if (vx * vx + vy * vy > 0.05f) continue;
				Vector3 p = b, v = new Vector3(vx, vy, 0);
				float[] dx = new float[boxes.Count];
				int[] dir = boxes.ConvertAll(k => k.moveDirection).ToArray();
				for (int f = -2; f < 200; f++) {
					for (int i = 0; i < boxes.Count; i++) {
						gameAsset k = boxes[i];
						float x = k.trans.parent.position.x + dx[i];
						if (!k.moving) continue;
						x += dir[i] == -1 ? k.moveSpeed : -k.moveSpeed;
						if (dir[i] == -1 ? x > k.xMin : x < k.xMax) { x = dir[i] == -1 ? k.xMin : k.xMax; dir[i] = -dir[i]; }
						dx[i] = x - k.trans.parent.position.x;
					}
					if (f < 0) continue;
					p += v * 0.5f;
					if (Mathf.Abs(p.x) > 0.345f) { p.x = p.x > 0 ? 0.345f : -0.345f; v.x = -v.x; }
					collider c = p.y < 0.055f ? game.ground : null;
					Vector4 e = Vector4.zero;
					for (int i = 0; i < boxes.Count && c == null; i++) {
						e = stepBoxes.colls[i].extents + new Vector4(dx[i], 0, dx[i], 0);
						if (p.x > e.x - 0.04f && p.x < e.z + 0.04f && p.y < e.w + 0.01f && p.y > (p.x > e.x - 0.01f && p.x < e.z + 0.01f ? e.y - 0.01f : e.w - 0.14f)) c = stepBoxes.colls[i];
					}
					if (c != null) {
						if (!hit(p, v, c, e)) break;
						Play.Do(string.Format(CultureInfo.InvariantCulture, "move {0} {1}", 0.5f + vx, 0.6f - vy / 1.5f), "up");
						for (int i = 0; i < 400 && game.state == gameState.flickBoy; i++) Play.Do("wait 0.02");
						return true;
					}
					v = Fall(v * 0.975f + beanboy.gravity);
				}
			}
		Play.Do("up");
		return false;
	}

	static Vector3 Fall(Vector3 v)
	{
		return v.y < 0 ? new Vector3(Vector3.ClampMagnitude(v, 0.1f).x, Mathf.Max(-0.1f, v.y), 0) : v;
	}

	// Lands on the newest step from above and comes to rest well inside its top (it slides on
	// after landing, bouncing as in flickBoy). A landing on the collider's margin catches the
	// ledge (bodybone lies a little below the centre): once it hangs, a short flick pulls it up.
	internal static bool Climb()
	{
		collider s = stepBoxes.lastColl;
		bool landed = Fling((p, v, c, e) => {
			if (c != s || p.y - v.y / 2 < e.w) return false;
			for (int i = 0; i < 60; i++, v = Fall(v + beanboy.gravity), p += v / 2) {
				v *= 0.975f;
				if (p.y < e.w) { p.y = e.w; v.y = -v.y; v *= 0.5f; }
			}
			return Mathf.Abs(p.x - (e.x + e.z) / 2) < (e.z - e.x) / 2 - 0.09f;
		});
		if (landed && game.state == gameState.hangLedge) {
			Play.Do("wait 0.5", "down 0.5 0.6", "wait 0.2", "move 0.5 0.58", "up");
			for (int i = 0; i < 200 && game.state == gameState.flickBoy; i++) Play.Do("wait 0.02");
		}
		return landed;
	}

	// Climbs until the character has left the ground (a score past 25).
	internal static void LeaveTheGround()
	{
		for (int i = 0; i < 8 && !game.hasGottenOffGround; i++) Assert.True(Climb(), "no fling lands on step " + i);
		Assert.True(game.hasGottenOffGround, "never off the ground");
	}

	// Flings back to the ground until the round restarts (only the restart clears
	// hasGottenOffGround); a fling aimed at the ground may yet catch a ledge on the way: then another.
	internal static void FallToRestart()
	{
		for (int n = 0; n < 4 && game.hasGottenOffGround; n++) {
			Assert.True(Fling((p, v, c, e) => c == game.ground), "no fling to the ground");
			for (int i = 0; i < 500 && game.state != gameState.waitForInput && game.state != gameState.hangLedge; i++) Play.Do("wait 0.02");
		}
		Assert.False(game.hasGottenOffGround, "no restart, state " + game.state);
		Assert.Equal(gameState.waitForInput, game.state);
	}

	[Fact]
	public void Climb_lands_on_the_step_raises_a_new_one_and_scores()
	{
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 1.5");
			float top = stepBoxes.lastColl.extents.w;
			Assert.True(Climb(), "no fling lands on the step");
			Assert.Equal(gameState.waitForInput, game.state);
			Assert.InRange(beanboy.bodybone.position.y, top - 0.01f, top + 0.01f);
			Assert.True(stepBoxes.lastColl.extents.y > top, "no new step above");
			Assert.True(saveData.getBestScore() > 0, "no best score");
			Assert.Matches("_GUI_score: [1-9]", Play.Output);
		});
	}

	// At rest on a step's outer corner, inside the collider's margin of one radius but outside the
	// box itself, the character is on no ground: it must catch the ledge, not fly on for ever.
	[Fact]
	public void Resting_on_a_steps_corner_catches_the_ledge()
	{
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 1.5");
			Vector4 e = stepBoxes.lastColl.extents;
			// The corner towards the middle: the step may stand against a tower.
			float x = e.x + e.z > 0 ? e.x + beanboy.radius * 0.3f : e.z - beanboy.radius * 0.3f;
			beanboy.SetPos(new Vector3(x, e.w - beanboy.radius, beanboy.boy.trans.position.z));
			beanboy.velocity = Vector3.zero;
			game.subState = 0;
			game.state = gameState.flickBoy;
			Play.Do("wait 1");
			Assert.Equal(gameState.hangLedge, game.state);
		});
	}

	[Fact]
	public void Tap_on_the_character_pokes_it_without_a_jump()
	{
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 1.5", "tap 0.5 0.4");
			Assert.StartsWith("poke_0", game.animString);
			Assert.True(beanboy.boy.animation.IsPlaying(game.animString), "poke not playing");
			Play.Do("wait 0.5");
			Assert.Equal(gameState.waitForInput, game.state);
			Assert.Equal(0, beanboy.boy.trans.position.y);
		});
	}

	[Fact]
	public void Back_on_the_ground_after_leaving_it_restarts_the_round()
	{
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 1.5");
			LeaveTheGround();
			int from = Play.Output.Length;
			FallToRestart();
			Assert.Equal(0, game.score);
			Assert.InRange(stepBoxes.lastColl.extents.w, 0.4f, 1.2f);
			Assert.Contains("_GUI_score: 0", Play.Output.Substring(from));
		});
	}

	[Fact]
	public void Stars_grabbed_in_play_count_on_screen_and_in_the_save()
	{
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 1.5");
			for (int i = 0; i < 8 && saveData.getStars() == 0; i++) Assert.True(Climb(), "no fling lands on step " + i);
			int n = saveData.getStars();
			Assert.True(n > 0, "no star grabbed");
			Assert.Contains("_GUI_stars: " + n + "\n", Play.Output);
			Play.Do("wait 6");
			Engine.PrefsFile = Engine.PrefsFile;
			saveData.load();
			Assert.Equal(n, saveData.getStars());
		});
	}

	[Fact]
	public void Rocket_spends_its_cost_flies_up_and_costs_more_next_time()
	{
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 1.5");
			saveData.grabStar(100);
			Play.Do("wait 0.5", "tap _GUI_bonus_rocket");
			Assert.Equal(gameState.rocketBoost, game.state);
			Assert.Contains("_GUI_stars: 75\n", Play.Output);
			Play.Do("wait 2.5");
			Assert.True(beanboy.boy.trans.position.y > 2, "no flight up");
			Assert.Equal(50, bonuses.rocket.cost);
			Assert.Contains("_GUI_bonus_rocket_amount: Á50", Play.Output);
		});
	}

	[Fact]
	public void Earn_stars_button_shows_when_the_server_allows_and_adds_the_offer()
	{
		using (var server = new Server()) {
			Run.Fresh(() => {
				Play.Start();
				Assert.True(Play.Until(() => ads.canShowIncentivisedAds));
				Play.Do("wait 1.5");
				Assert.Contains("_button_rewardAds_text: EARN\\n500\\nSTARS!", Play.Output);
				Play.Do("tap _button_rewardAds");
				Assert.Equal(500, saveData.getStars());
				Assert.Contains("_GUI_stars: 500", Play.Output);
			}, port: server.Port);
		}
	}

	[Fact]
	public void Settings_toggles_are_saved_and_BUY_fails_unpaid()
	{
		using (var server = new Server()) {
			Run.Fresh(() => {
				Play.Start();
				Play.Do("wait 1.5", "tap _menu_settings", "wait 1");
				int from = Play.Output.Length;
				Assert.Contains("_subMenu_circleCheck: ¹", Play.Output);
				Play.Do("tap _subMenu_settings_music", "wait 0.5", "tap _subMenu_settings_sound", "wait 0.5", "tap _subMenu_settings_analytics", "wait 0.5");
				Assert.Equal(3, Play.Output.Substring(from).Split(new[] { "_subMenu_circleCheck: ¸" }, StringSplitOptions.None).Length - 1);
				Engine.PrefsFile = Engine.PrefsFile;
				saveData.load();
				Assert.False(saveData.data.musicEnabled || saveData.data.soundEnabled || saveData.data.GAEnabled);

				from = Play.Output.Length;
				Play.Do("tap _subMenu_settings_ads");
				Assert.True(Play.Until(() => Play.Output.Contains("_GUI_message_text: Purchase failed")));
				Assert.True(Play.Until(() => !popups.message.go.activeSelf));
				Play.Do("wait 0.5");
				Assert.Contains("_subMenu_circleCheck: BUY", Play.Output.Substring(from));
				Assert.Equal("BUY", ((settingsMenu)menu.menuSettings).adsButton.guiText.text);
				Assert.Equal(gameState.waitForInput, game.state);
				Assert.False(saveData.data.noAds);
			}, port: server.Port);
			Assert.Contains("Alive.php", server.OutputMatching("Alive.php"));
		}
	}
}
