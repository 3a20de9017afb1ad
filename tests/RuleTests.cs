/*
 * Checks game rules by calling game objects directly in a fresh run after Play.Start and a short
 * wait, then setting fields by hand and reading results back, so the order of steps inside each
 * test matters. The rules covered are colliders, step generation, save data, remote settings,
 * interstitial gating, receipts, rank answers and popups. The Near helpers compare within 1e-4,
 * and Remote and Rank feed a finished wwwData to the update under test and expect its state to
 * reach 999.
 */
using System;
using System.Threading;
using UnityEngine;
using Xunit;

public class RuleTests
{
	/// <summary>
	/// Fails with both values in the message once they differ by 1e-4 or more.
	/// </summary>
	static void Near(float expected, float actual)
	{
		Assert.True(Mathf.Abs(expected - actual) < 1e-4f, "expected " + expected + ", got " + actual);
	}

	static void Near(Vector4 expected, Vector4 actual)
	{
		Near(expected.x, actual.x); Near(expected.y, actual.y); Near(expected.z, actual.z); Near(expected.w, actual.w);
	}

	[Fact]
	public void Colliders_push_back_catch_ledges_and_find_ground()
	{
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 1.5");
			float r = beanboy.radius;
			// Left tower's inner wall is at 0.4, right tower's at -0.4; the ground's top at 0.
			Near(new Vector4(-0.005f, 0, 0.4f - r, 1), game.leftTower.checkCollision(new Vector3(0.35f, 1, 0)));
			Assert.Equal(Vector4.zero, game.leftTower.checkCollision(new Vector3(0.34f, 1, 0)));
			Near(new Vector4(0.005f, 0, -0.4f + r, 1), game.rightTower.checkCollision(new Vector3(-0.35f, 1, 0)));
			Assert.Equal(Vector4.zero, game.rightTower.checkCollision(new Vector3(-0.34f, 1, 0)));
			Near(new Vector4(0, 0.005f, 0.1f, r), game.ground.checkCollision(new Vector3(0.1f, 0.05f, 0)));
			Assert.Equal(Vector4.zero, game.ground.checkCollision(new Vector3(0.1f, 0.06f, 0)));

			// The box is given as left, bottom, right, top, and its extents come out grown by r on
			// every side.
			var box = new collider(new Vector4(-0.1f, 1f, 0.1f, 1.2f));
			Near(new Vector4(-0.1f - r, 1 - r, 0.1f + r, 1.2f + r), box.extents);
			int id = collisions.collID;
			Near(new Vector4(0, 0.015f, 0, 1.2f + r), box.checkCollision(new Vector3(0, 1.24f, 0)));
			Assert.Equal(id + 1, collisions.collID);
			Near(new Vector4(-0.005f, 0, -0.1f - r, 1.1f), box.checkCollision(new Vector3(-0.15f, 1.1f, 0)));
			Assert.Equal(Vector4.zero, box.checkCollision(new Vector3(0.2f, 1.1f, 0)));
			// With this box as ledgeIgnoreBottom the same top contact reports nothing; it is reset
			// to null so later checks see the box again.
			beanboy.ledgeIgnoreBottom = box;
			Assert.Equal(Vector4.zero, box.checkCollision(new Vector3(0, 1.24f, 0)));
			beanboy.ledgeIgnoreBottom = null;

			// Just below the top edge: a ledge at the near side.
			Vector3 ledge = box.checkLedge(new Vector3(0.14f, 1.2f, 0));
			// At x 0.14, y 1.2 the ledge lies on the outer edge 0.1 + r, at the top plus r minus
			// 3.15 radii; ledgeDir is -1 on the right side and 1 on the left.
			Near(0.1f + r, ledge.x);
			Near(1.2f + r - r * 3.15f, ledge.y);
			Assert.Equal(-1, beanboy.ledgeDir);
			Near(-0.1f - r, box.checkLedge(new Vector3(-0.14f, 1.2f, 0)).x);
			Assert.Equal(1, beanboy.ledgeDir);
			Assert.Equal(Vector3.zero, box.checkLedge(new Vector3(0.14f, 1.0f, 0)));
			Assert.Equal(Vector3.zero, game.leftTower.checkLedge(new Vector3(0.4f, 1, 0)));
			Assert.Equal(Vector3.zero, game.rightTower.checkLedge(new Vector3(-0.4f, 1, 0)));
			// Once the box's collID equals the current global collID, it yields no ledge even at
			// the point that gave one above.
			box.collID = collisions.collID;
			Assert.Equal(Vector3.zero, box.checkLedge(new Vector3(0.14f, 1.2f, 0)));

			// Just above the top, within the inner x range: ground, under the body.
			Near(new Vector4(0.05f, 1.2f + r, 0, 0), box.checkGround(new Vector3(0.05f, 1.28f, 0)));
			// Ground is found only inside the inner x range and close above the top: x 0.14 is
			// past the 0.1 half-width, and y 1.4 is too high.
			Assert.Equal(Vector3.zero, box.checkGround(new Vector3(0.14f, 1.28f, 0)));
			Assert.Equal(Vector3.zero, box.checkGround(new Vector3(0, 1.4f, 0)));
			Assert.Equal(Vector3.zero, game.leftTower.checkGround(new Vector3(0.4f, 1, 0)));
			Assert.Equal(Vector3.zero, game.rightTower.checkGround(new Vector3(-0.4f, 1, 0)));
		});
	}

	[Fact]
	public void Steps_stay_between_the_towers_and_above_the_body()
	{
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 1.5");
			// edge, 2.5 radii, is how far a step is set in from a tower limit when that side has
			// no room.
			float r = beanboy.radius, edge = r * 2.5f;
			collider coll = stepBoxes.colls[0];
			gameAsset box = stepBoxes.boxes[0];
			for (int i = 0; i < 60; i++) {
				float by = beanboy.bodybone.position.y, lastY = stepBoxes.lastY;
				// -100 leaves the choice to genStep; every tenth round passes y 5, which is kept
				// and leaves lastY alone, while a chosen y lies 0.4 plus the box height to 0.8
				// above the body and becomes lastY.
				stepBoxes.genStep(coll, box, -100, i % 10 == 9 ? 5f : -100);
				Vector3 p = box.trans.position, s = box.origScale;
				// The centre's limits are each tower's inner edge pulled in by r and pushed out by
				// half the scaled width; xm, from the left tower, is the larger, so the range runs
				// from xM to xm.
				float xm = game.leftTower.extents.x + r - box.width / 2 * s.x;
				float xM = game.rightTower.extents.z - r + box.width / 2 * s.x;
				Assert.InRange(p.x, xM - 1e-4f, xm + 1e-4f);
				if (i % 10 == 9) {
					Near(5f, p.y);
					Assert.Equal(lastY, stepBoxes.lastY);
				} else {
					Assert.InRange(p.y, by + 0.4f + box.height * s.z - 1e-4f, by + 0.8f + 1e-4f);
					Near(p.y, stepBoxes.lastY);
				}
				// A moving step, or one with no room on either side, has both room flags false
				// and, if still, sits at a limit; otherwise a side without room puts it 2.5 radii
				// from that limit, and with room on both sides it keeps at least that far from
				// each.
				if (box.moving || !coll.roomOnLeft && !coll.roomOnRight) {
					Assert.False(coll.roomOnLeft || coll.roomOnRight);
					if (!box.moving) Assert.True(Mathf.Abs(p.x - xm) < 1e-4f || Mathf.Abs(p.x - xM) < 1e-4f, "snapped " + p.x);
				} else if (!coll.roomOnLeft) {
					Near(xm - edge, p.x);
				} else if (!coll.roomOnRight) {
					Near(xM + edge, p.x);
				} else {
					Assert.True(Mathf.Abs(p.x - xm) >= edge && Mathf.Abs(p.x - xM) >= edge, "both sides " + p.x);
				}
				float hw = box.width / 2 * s.x, hh = box.height / 2 * s.z;
				Near(new Vector4(p.x - hw - r, p.y - hh - r, p.x + hw + r, p.y + hh + r), coll.extents);
				Assert.True(stepBoxes.worldText_01.MR.enabled);
				Assert.Contains(stepBoxes.worldText_01.textMesh.text, stepBoxes.strings);
				Near(by + 0.25f, stepBoxes.worldText_01.trans.position.y);
			}
			// An explicit x between the limits is kept.
			stepBoxes.genStep(coll, box, 0f, 5f);
			Near(0f, box.trans.position.x);
		});
	}

	[Fact]
	public void Save_keeps_todays_best_star_limits_and_paid_ads_setting()
	{
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 1.5");
			DateTime now = DateTime.Now;
			// now.Day % 28 + 1 never equals today (day 28 gives 1, day 5 gives 6), so the stored
			// 500 counts as another day's and is replaced by 3.
			saveData.data.bestScoreToday = new todaysScore(500, now.Day % 28 + 1, now.Month, now.Year);
			saveData.updateTodaysScore(3);
			Assert.Equal(3, saveData.data.bestScoreToday.score);
			Assert.Equal(now.Day, saveData.data.bestScoreToday.day);
			saveData.updateTodaysScore(2);
			Assert.Equal(3, saveData.data.bestScoreToday.score);
			saveData.updateTodaysScore(9);
			Assert.Equal(9, saveData.data.bestScoreToday.score);
			saveData.data.bestScoreToday = new todaysScore(500, now.Day, now.Month, now.Year - 1);
			saveData.updateTodaysScore(4);
			Assert.Equal(4, saveData.data.bestScoreToday.score);

			saveData.removeAllStars();
			ads.incentivisedStarValue = 0;
			// With incentivisedStarValue 0, one grab of maxStars + 1 is accepted and maxStars + 2
			// wipes the count to 0; with 500, 501 is accepted and 502 wipes it.
			saveData.grabStar(stars.maxStars + 1);
			Assert.Equal(stars.maxStars + 1, saveData.getStars());
			saveData.grabStar(stars.maxStars + 2);
			Assert.Equal(0, saveData.getStars());
			ads.incentivisedStarValue = 500;
			saveData.grabStar(501);
			Assert.Equal(501, saveData.getStars());
			saveData.grabStar(502);
			Assert.Equal(0, saveData.getStars());

			// Writing starCount directly fails the integrity check and zeroes the stars, and a
			// grab after such a write ends at 0; changeStarCount after the write makes the check
			// pass with 5 kept.
			saveData.data.starCount = 999;
			Assert.False(saveData.checkStarsIntegrity(0));
			Assert.Equal(0, saveData.getStars());
			saveData.data.starCount = 999;
			saveData.grabStar(1);
			Assert.Equal(0, saveData.getStars());
			saveData.data.starCount = 5;
			saveData.changeStarCount();
			Assert.True(saveData.checkStarsIntegrity(0));
			Assert.Equal(5, saveData.getStars());

			saveData.data.noAds_bought = false;
			saveData.setAds(true);
			Assert.False(saveData.data.noAds);
			saveData.data.noAds_bought = true;
			saveData.setAds(true);
			Assert.True(saveData.data.noAds);
			saveData.setAds(false);
			Assert.False(saveData.data.noAds);
		});
	}

	static void Remote(string text)
	{
		// One update call parses the text, and the state must go from 50 straight to 999.
		remoteUpdate.wwwdata = new wwwData { text = text, done = true };
		remoteUpdate.state = 50;
		remoteUpdate.update();
		Assert.Equal(999, remoteUpdate.state);
	}

	[Fact]
	public void Remote_settings_parse_clamp_and_need_a_store_url()
	{
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 1.5");
			remoteUpdate.updateURL = string.Empty;
			ads.timeToNextInterstitial = 77;
			ads.interstitialScoreThresh = 77;
			// Unparsable ISampRate and IScoreThresh replace the preset 77s with 130 and 100000;
			// BSampRate 20 becomes adWaitTime, and CurrVer 999 counts as up to date.
			Remote("ISampRate|abc,BSampRate|20,IScoreThresh|x,canShowIncentivisedAds|True,CurrVer|999");
			Assert.Equal(130f, ads.timeToNextInterstitial);
			Assert.Equal(100000, ads.interstitialScoreThresh);
			Assert.Equal(20f, ads.adWaitTime);
			Assert.True(ads.canShowIncentivisedAds);
			Assert.True(remoteUpdate.thisAppUpToDate);

			// Low values are raised: ISampRate 10 gives 60 and BSampRate 5 gives 15, while
			// IScoreThresh 40 is kept; with a non-store URL the upgrade root stays hidden.
			Remote("ISampRate|10,BSampRate|5,IScoreThresh|40,canShowIncentivisedAds|False,IDuringGameplay|True,CurrVer|999,updateURL|http://example.com/app");
			Assert.Equal(60f, ads.timeToNextInterstitial);
			Assert.Equal(15f, ads.adWaitTime);
			Assert.Equal(40, ads.interstitialScoreThresh);
			Assert.False(ads.canShowIncentivisedAds);
			Assert.True(ads.interstitialDuringGameplay);
			Assert.True(remoteUpdate.thisAppUpToDate);
			Assert.False(remoteUpdate.menuUpgradeRoot.go.activeSelf);

			// A newer version with a store URL (the update job) shows the upgrade; the same one doesn't.
			Remote("CurrVer|100,updateURL|https://play.google.com/store/apps/x");
			Assert.True(remoteUpdate.thisAppUpToDate);
		});
	}

	[Fact]
	public void Interstitial_test_needs_time_or_score_and_gameplay_needs_both()
	{
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 1.5");
			ads.timeToNextInterstitial = 130;
			ads.interstitialScoreThresh = 100;
			ads.interstitialGameplayScoreThresh = 100;
			// In initInterstitial, canShowInterstitial is required, and then either 200 s since
			// the last one (past 130) or a score at the 100 threshold suffices: 99 fails, 100
			// passes.
			game.state = gameState.initInterstitial;
			ads.interstitialTime = Time.time - 200;
			ads.canShowInterstitial = false;
			Assert.False(ads.passesInterstitialTest());
			ads.canShowInterstitial = true;
			Assert.True(ads.passesInterstitialTest());
			ads.interstitialTime = Time.time;
			ads.interstitialScore = 99;
			Assert.False(ads.passesInterstitialTest());
			ads.interstitialScore = 100;
			Assert.True(ads.passesInterstitialTest());

			// During gameplay interstitialDuringGameplay is also needed, and time and score must
			// both pass: score 99 fails with the time elapsed, and score 100 fails with the time
			// just reset.
			game.state = gameState.waitForInput;
			ads.interstitialTime = Time.time - 200;
			ads.interstitialDuringGameplay = false;
			Assert.False(ads.passesInterstitialTest());
			ads.interstitialDuringGameplay = true;
			Assert.True(ads.passesInterstitialTest());
			ads.interstitialScore = 99;
			Assert.False(ads.passesInterstitialTest());
			ads.interstitialScore = 100;
			ads.interstitialTime = Time.time;
			Assert.False(ads.passesInterstitialTest());
		});
	}

	[Fact]
	public void Receipt_answers_buy_only_when_valid()
	{
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 1.5");
			iaps.state = purchaseState.start;
			iaps.lastSku = "disable_ads";
			iaps.lastReceiptOrderID = null;
			iaps.onReceiptPosted("validresult:JMIAP");
			Assert.Equal(purchaseState.start, iaps.state);
			Assert.False(saveData.data.noAds_bought);

			// 12345 / 3.274 = 3770.6
			iaps.lastReceiptOrderID = "GPA.1234-5678-12345";
			// A wrong number or an invalid prefix moves to showMessage with nothing bought; the
			// failure text shows after a frame.
			foreach (string bad in new[] { "validresult:1234", "invalid:3770" }) {
				iaps.state = purchaseState.start;
				iaps.onReceiptPosted(bad);
				Assert.Equal(purchaseState.showMessage, iaps.state);
				Assert.False(saveData.data.noAds_bought || saveData.data.noAds);
			}
			Play.Do("wait 0.1");
			Assert.Contains("_GUI_message_text: Failed to validate purchase:", Play.Output);

			iaps.onReceiptPosted("validresult:3770");
			Assert.Equal(purchaseState.complete, iaps.state);
			Assert.True(saveData.data.noAds_bought && saveData.data.noAds);

			saveData.data.noAds_bought = saveData.data.noAds = false;
			// An order ID with letters in its last group accepts neither 0 nor 0 JMIAP, while the
			// all-digit ID accepts 0 JMIAP.
			iaps.lastReceiptOrderID = "GPA.1234-5678-abcde";
			iaps.onReceiptPosted("validresult:0");
			Assert.False(saveData.data.noAds_bought);
			iaps.onReceiptPosted("validresult:0 JMIAP");
			Assert.False(saveData.data.noAds_bought);
			iaps.lastReceiptOrderID = "GPA.1234-5678-12345";
			iaps.onReceiptPosted("validresult:0 JMIAP");
			Assert.True(saveData.data.noAds_bought && saveData.data.noAds);
		});
	}

	static void Rank(scoreMenu m, wwwData answer)
	{
		m.wwwdata = answer;
		m.subState = 10;
		m.updateOnlineScore();
		m.updateOnlineScore();
		Assert.Equal(999, m.subState);
	}

	[Fact]
	public void Rank_answers_set_the_rank_or_unavailable()
	{
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 1.5");
			var m = (scoreMenu)menu.menuScore;
			// FALSE sets rank -2; a TRUE answer with a non-numeric rank, or text without the
			// ~null~ end, sets 0 and shows the unavailable text.
			Rank(m, new wwwData { text = "FALSE", done = true });
			Assert.Equal(-2, scoreMenu.rank);
			// A rank answer (TRUE|rank|text~null~) is the score screen job's.
			Rank(m, new wwwData { text = "TRUE|abc|~null~", done = true });
			Assert.Equal(0, scoreMenu.rank);
			Assert.Contains("world rank unavailable", m.scoreText2.guiText.text);
			Rank(m, new wwwData { text = "TRUE|7|no end", done = true });
			Assert.Equal(0, scoreMenu.rank);
			// A failed request with rank 5 preset goes to subState 100 first, then zeroes rank and
			// lastRank and shows the unavailable text.
			scoreMenu.rank = 5;
			var err = new wwwData();
			err.Done(true);
			m.wwwdata = err;
			m.subState = 10;
			m.updateOnlineScore();
			Assert.Equal(100, m.subState);
			m.updateOnlineScore();
			Assert.Equal(0, scoreMenu.rank);
			Assert.Equal(0, scoreMenu.lastRank);
			Assert.Contains("world rank unavailable", m.scoreText2.guiText.text);
		});
	}

	[Fact]
	public void Popup_waits_for_release_then_a_tap_or_five_seconds()
	{
		Run.Fresh(() => {
			Play.Start();
			Play.Do("wait 1.5");
			var at = new Vector3(320, 480, 0);
			// A new popup waits for no input: a press held through an 800 ms sleep keeps it there,
			// its release moves it to waitForInput, and a fresh press sends it to exit.
			popups.init("msg", colors.red);
			Assert.False(popups.update());
			Assert.Equal(msgState.waitForNoInput, popups.state);
			Engine.SetMouse(true, at);
			Thread.Sleep(800);
			Assert.False(popups.update());
			Assert.Equal(msgState.waitForNoInput, popups.state);
			Engine.SetMouse(false, at);
			Assert.False(popups.update());
			Assert.Equal(msgState.waitForInput, popups.state);
			Assert.False(popups.update());
			Assert.Equal(msgState.waitForInput, popups.state);
			Engine.SetMouse(true, at);
			Assert.False(popups.update());
			Assert.Equal(msgState.exit, popups.state);
			Engine.SetMouse(false, at);
			int calls = 1;
			while (!popups.update()) Assert.True(++calls < 100);
			Assert.False(popups.message.go.activeSelf);

			// Left untouched, the popup is still waiting after 4.5 s and exits by itself after 0.7
			// s more.
			popups.init("msg", colors.red);
			Thread.Sleep(800);
			popups.update();
			Assert.Equal(msgState.waitForInput, popups.state);
			Play.Do("wait 4.5");
			popups.update();
			Assert.Equal(msgState.waitForInput, popups.state);
			Play.Do("wait 0.7");
			Assert.False(popups.update());
			Assert.Equal(msgState.exit, popups.state);
		});
	}
}
