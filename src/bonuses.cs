/*
 * Runs the three star-bought power-ups in play and the rewarded-ads button. bonus wraps one HUD
 * button and its amount text. Each frame it decides whether the button is active and where it
 * slides, and on purchase it spends stars and acts on the game. bonuses keeps the instances as
 * statics; setup must run before reset or update, since both use them. update runs an input state
 * machine: it waits for the finger to lift; then, on a press, it picks the first hit and
 * affordable button, in the order earn-stars, box, rocket, umbrella, and acts on it unless the
 * game is in processMenu.
 */
using UnityEngine;

public class bonus : GUIItem
{

	public GUIItem gitem;
	public GUIItem costText;
	public bool active;
	
	public int cost;
	
	public int inTheAir = -1; // used for box bonus, so we know were to drop them on rocket bonus
	
	public bonus(GUIItem g, int c)
	{
	
		gitem = g;
		active = false;
	
		cost = c;
		
		// The last child whose name contains amount becomes costText.
		foreach (Transform child in gitem.go.transform)
		{
			if (child.gameObject.name.Contains("amount")) {
				costText = new GUIItem(child.gameObject);
			}
		}
		
		setCostText();
	
	}
	
	public bool canBuy()
	{
		
		if (!saveData.checkStarsIntegrity(0)) {
			return false;
		}
		
		// active is set only by update, so a button that update has not turned active can't be
		// bought, however many stars there are.
		if (active && stars.getStarCount() >= cost) {
			return true;
		}
	
		return false;
		
	}
	
	public void buy()
	{
		
		stars.buy(cost);
		
		if (this == bonuses.box) {
		
			stepBoxes.genStep(stepBoxes.lastColl, stepBoxes.lastBox, -100, stepBoxes.lastY);
		
		} else if (this == bonuses.rocket) {
			
			game.state = gameState.rocketBoost;
			game.subState = 0;
			beanboy.boy.trans.parent = null;
			
		}
		
	}
	
	public Vector3 hiddenPos()
	{
		Vector3 pos = gitem.origPosition;
		// The button keeps its original y and z, and only x moves to 0.2.
		pos.x = .2f;
		
		return pos;
	}

	public void setCostText()
	{
	
		BBProfiler.BeginSample("setCostText");		
		costText.guiText.text = "Á"+cost.ToString();
		BBProfiler.EndSample();
				
	}

	public void update()
	{
		
		// At 50 frames a second this is 0.2, so each frame covers a fifth of the remaining
		// distance to destPos.
		float speed = Time.deltaTime*10;
		
		int currentStars = stars.getStarCount();

		Vector3 destPos = gitem.origPosition;
		
		if (this == bonuses.box) {
				
			// The box shows only when stars suffice, the boy is not falling all the way down, no
			// rocket boost is on, and the last collision is not the one stored as rocketColl;
			// showing it clears rocketColl.
			if (currentStars >= cost && !collisions.IsFallingAllTheWayDown() && game.state != gameState.rocketBoost && stepBoxes.lastColl != bonuses.rocketColl) {
				
				bonuses.rocketColl = null;
				active = true;
				
			} else {
				destPos = hiddenPos();
				active = false;
			}
		
		} else if (this == bonuses.rocket) {

			
			// This relies on the order of gameState: up to beanboy_hopin, the rocket neither
			// changes nor moves.
			if (game.state <= gameState.beanboy_hopin) {
				return;
			}
			
			if (currentStars >= cost) {
				
				// During a boost the rocket slides out of view but stays active.
				if (game.state == gameState.rocketBoost) {
					destPos = hiddenPos();
				}
				
				// bounceInx restarts only on the frame the rocket turns active.
				if (!active) {
					gitem.bounceInx = 0;
				}
				
				active = true;
				
				gitem.guiTexture.color = new Color(255/255.0f, 175/255.0f, 50/255.0f, 175/255.0f);
				costText.guiText.color = costText.origTextColor;

			} else {
				
				gitem.guiTexture.color = new Color(90/255.0f, 90/255.0f, 90/255.0f, 150/255.0f);
				costText.guiText.color = Color.red;
				
				active = false;
			}
			
		} else if (this == bonuses.umbrella) {
			
			if (currentStars >= cost) {
				active = true;
			} else {
				destPos = hiddenPos();
				active = false;
			}
			
		} 
		
		// A hidden button and its children are shown again before they move.
		if (!gitem.guiTexture.enabled) {
			gitem.set(true);
			gitem.setChildren(true);
		}
		
		gitem.transform.localPosition = Vector3.Lerp(gitem.transform.localPosition, destPos, speed);
	
		gitem.bounce();
		
	}
	
}

public class bonuses : MonoBehaviour {

	static public GUIItem earnStars;
	static public bonus box;
	static public bonus rocket;
	static public bonus umbrella;
	
	static public bonusState state;
	
	static public int inTheAir;
	static public collider rocketColl;
	
	static public int rocketCost = 25;
	
	static public void setup()
	{
	
		box = new bonus(new GUIItem(GameObject.Find("_GUI_bonus_box")), 10);
		rocket = new bonus(new GUIItem(GameObject.Find("_GUI_bonus_rocket")), rocketCost);
		umbrella = new bonus(new GUIItem(GameObject.Find("_GUI_bonus_umbrella")),1000);
		
		box.gitem.go.SetActive(false);
		umbrella.gitem.go.SetActive(false);
		
		state = bonusState.waitForNoInput;
		
		earnStars = new GUIItem( GameObject.Find("_button_rewardAds") );
		earnStars.guiText = GameObject.Find("_button_rewardAds_text").guiText;
		earnStars.bounceInx = 0;
		
	}

	static public void reset()
	{

		// Only a cost above rocketCost restarts the bounce and sets the cost text's z to 5.
		if (rocket.cost > rocketCost) {
			
			rocket.gitem.bounceInx = 0;

			Vector3 pos = rocket.costText.transform.position;
			pos.z = 5;
			rocket.costText.transform.position = pos;
		}
		
		
		bool isNew = false;
		
		// The text is rebuilt only when the cost actually changes.
		if (rocket.cost != rocketCost) {
			isNew = true;
		}
		
		rocket.cost = rocketCost;

		if (isNew) {
			
			rocket.setCostText();
		}
		
	}
	
	static public void update()
	{
		
		// Once the timeout has passed since the last change, the star value rises by the penalty,
		// capped at the maximum; the time is reset only while the value is still below the
		// maximum.
		if (Time.time - ads.lastIncentiveValueChange > ads.incentivisedAdsTimeout){
		if (ads.incentivisedStarValue < ads.incentivisedAdsMax) {
		
			ads.lastIncentiveValueChange = Time.time;
			
			earnStars.bounceInx = 0;
			
			ads.incentivisedStarValue = Mathf.Min(ads.incentivisedAdsMax, ads.incentivisedStarValue + ads.incentivisedAdsPenalty);
					
		}}
		
		if (ads.incentivisedAdIsReady()) {

			earnStars.setAll(true);
			earnStars.bounce();
			
			// currentIncentivisedStarValue holds the value now shown, so the text is rebuilt only
			// when the value changes.
			if (ads.incentivisedStarValue != ads.currentIncentivisedStarValue) {
				earnStars.guiText.text = "EARN\n" + ads.incentivisedStarValue.ToString() + "\nSTARS!";
				ads.currentIncentivisedStarValue = ads.incentivisedStarValue;
			}
			
		} else {
		
			earnStars.set(false);
			earnStars.setChildren(false);
			earnStars.bounceInx = 0;
		}

		float speed = Time.deltaTime*10;
		
		BBProfiler.BeginSample("rocket");
		rocket.update();
		BBProfiler.EndSample();
		
		// A press that was already held must be released first, so it can't buy anything.
		if (state == bonusState.waitForNoInput) {
	
			if (!Input.GetMouseButton(0)) {
				state = bonusState.checkInput;
			}
		
		}
		
		BBProfiler.BeginSample("checkInpt");
		// A press that hits nothing affordable goes back to waiting, so the finger must lift
		// before the next try.
		if (state == bonusState.checkInput && Input.GetMouseButton(0)) {
		
			if (earnStars.clicked() && earnStars.isEnabled) {
			  	
				state = bonusState.earnStars;
					
			} else if (box.gitem.clicked() && box.canBuy()) {
				
				state = bonusState.clickBox;
				
			} else if (rocket.gitem.clicked() && rocket.canBuy()) {
				
				state = bonusState.clickRocket;
				
			} else if (umbrella.gitem.clicked() && umbrella.canBuy()) {
				
				state = bonusState.clickUmbrella;
				
			} else {
				
				state = bonusState.waitForNoInput;
				
			}
		
		} 
		BBProfiler.EndSample();
		
		// A chosen state stays pending through processMenu and is acted on once the game leaves
		// it.
		if (game.state == gameState.processMenu) {
			return;
		}
		
		if (state == bonusState.earnStars) {
							
			ads.showIncentivisedAd();
			
			earnStars.bounceInx = 0;
			state = bonusState.waitForNoInput;
			
		} else if (state == bonusState.clickBox) {
			
			box.buy();
			
			box.gitem.bounceInx = 0;

			state = bonusState.waitForNoInput;
			
		} else if (state == bonusState.clickRocket) {

			rocket.buy();
			rocket.gitem.bounceInx = 0;
			
			state = bonusState.waitForNoInput;
			
			// The box bonus takes the shared inTheAir value before the rocket clears all step
			// boxes.
			box.inTheAir = inTheAir;
			
			stepBoxes.removeAllBoxes();
			
		} else if (state == bonusState.clickUmbrella) {

			umbrella.buy();
			
			umbrella.gitem.bounceInx = 0;
			
			state = bonusState.waitForNoInput;
			
		}
		
		
	}
	
}
