/// <summary>
/// Names the states of five state machines, for bonus, game, menu, message and purchase; each value
/// is one step and takes its default integer in declaration order, starting at zero.
/// </summary>
public enum bonusState {
	waitForNoInput,
	checkInput,
	clickBox,
	clickRocket,
	clickUmbrella,
	earnStars
}

public enum gameState {
	none,
	setup,
	processMenu,
	restart	,
	initInterstitial,
	showInterstitial,
	restart_over,
	beanboy_hopin,
	waitForNoInput,
	waitForInput,
	dragInput,
	flickBoy,
	hangLedge,
	gamePlayAd,
	rocketBoost
}

public enum menuState {
	init,
	iap,
	loop,
	bounceButton,
	open,
	processMenu,
	waitForNoInput,
	waitForInput,
	close
}

public enum msgState {
	waitForNoInput,
	waitForInput,
	exit
}

public enum purchaseState {
	start,
	waitForResponse,
	waitForHello,
	noHello,
	showMessage,
	complete
}
