/*
 * Runs the main menu as static state polled once per frame. setup must run first: it finds the
 * scene objects, wraps the four buttons and creates one menuItem per screen. update then pulses
 * the help hint, slides the menu bar and title, and turns a fresh touch into the active screen,
 * whose own baseUpdate runs on later frames. Raising the camera above minCamY forces the score
 * screen open, and startTutorial opens the help screen without a touch.
 */
using Vectrosity;
using UnityEngine;

public class menu : MonoBehaviour
{
    /// <summary>
    /// Starts at waitForNoInput, so a press still held when the menu appears is ignored until it is
    /// released.
    /// </summary>
    public static menuState state = menuState.waitForNoInput;
    public static Transform menuLocation;
    public static gameAsset menuRoot;
    public static gameAsset titleRoot;
    public static GUIItem menu_settings, menu_help, menu_info, menu_score, menu_help_circle;
    public static menuItem menuSettings, menuHelp, menuInfo, menuUpdate, menuScore;
    /// <summary>
    /// Null while the main buttons are shown; otherwise it is the screen whose baseUpdate runs each
    /// frame.
    /// </summary>
    public static menuItem activeMenu;
    public static float minCamY = 1f;
    /// <summary>
    /// The button hit by the last touch, or null; it is set to menu_score or menu_help when those
    /// screens open without a touch.
    /// </summary>
    public static GUIItem touchingItem;


    public static void buttonSound()
    {
        sound.playSound(sound.thisScript.squishSteps[0], 0.25f, 2f);
        sound.playSound(sound.thisScript.bubblePop, 0.5f, 1.5f);
    }

    public static void setup()
    {
        menuLocation = GameObject.Find("_menuLocation").transform;
        menuRoot = new gameAsset(GameObject.Find("__menu"));
        titleRoot = new gameAsset(GameObject.Find("_BeanBoy_title"));
        menu_settings = new GUIItem(GameObject.Find("_menu_settings"));
        menu_help = new GUIItem(GameObject.Find("_menu_help"));
        menu_info = new GUIItem(GameObject.Find("_menu_info"));
        menu_score = new GUIItem(GameObject.Find("_menu_score"));

        // The hint circle is a child of the help button, so it is found through that button's
        // transform.
        menu_help_circle = new GUIItem(GameObject.Find("_menu_help").transform.Find("_menu_circle").gameObject);
        menu_help_circle.set(true);
        menu_help_circle.guiTexture = menu_help_circle.transform.Find("_menu_circle_tube").guiTexture;
        menu_help_circle.guiTexture.enabled = true;

        menu_settings.set(true);
        menu_settings.setChildren(true);

        menu_help.set(true);
        menu_help.setChildren(true);

        menu_info.set(true);
        menu_info.setChildren(true);

        menu_score.set(true);
        menu_score.setChildren(true);

        menuSettings = new settingsMenu();
        menuInfo = new infoMenu();
        menuHelp = new helpMenu();
        menuScore = new scoreMenu();
        menuUpdate = new updateMenu();
    }

    public static void updateMenuPos()
    {
        Vector3 newPos = menuRoot.trans.position;
        // Only y changes: it takes the anchor's viewport height, so the bar follows menuLocation
        // as the camera moves.
        newPos.y = game.cam.WorldToViewportPoint(menuLocation.position).y;
        menuRoot.trans.position = newPos;
    }

    /// <summary>
    /// Returns true on a frame where the open screen reports done or a button was just hit, and
    /// false otherwise; every return first ends the profiler sample.
    /// </summary>
    public static bool update()
    {
        if (game.needsHelpHint)
        {
            // The target scale swings between zero and the original scale by (sin(10t)+1)/2, and
            // the 6.5% lerp smooths the pulse; at sin = 0 the target is half size.
            menu_help_circle.transform.localScale = Vector3.Lerp(menu_help_circle.origScale, (menu_help_circle.origScale * (Mathf.Sin(Time.time * 10f) + 1f) / 2f), 0.065f);
        }
        else
        {
            menu_help_circle.transform.localScale = menu_help_circle.origScale;
            menu_help_circle.set(false);
            menu_help_circle.guiTexture.enabled = false;
        }

        BBProfiler.BeginSample("menu");

        if (game.cam.transform.position.y > minCamY)
        {
            game.needsHelpHint = false;

            // The new-best flags are cleared once, on the first frame this branch sees resetBest
            // set.
            if (resetBest)
            {
                scoreMenu.todayBestIsNew = false;
                scoreMenu.bestIsNew = false;
                resetBest = false;
            }

            // Swaps to the score screen only once; later frames above minCamY just keep forcing
            // its loop state.
            if (activeMenu != menuScore)
            {
                if (activeMenu != null)
                {
                    activeMenu.thisMenu.SetActive(false);
                }
                activeMenu = menuScore;
                touchingItem = menu_score;
                state = menuState.waitForNoInput;
                activeMenu.thisMenu.SetActive(true);
                activeMenu.baseState = menuState.open;
            }

            ((scoreMenu)activeMenu).state = menuState.loop;
            ((scoreMenu)activeMenu).subState = 0;
        }

        Vector3 newPos = menuRoot.trans.position;

        if (activeMenu != null)
        {
            if (activeMenu.baseState == menuState.open)
            {
                // An open screen pushes the bar toward x = 1.5, otherwise it returns to 0.5;
                // deltaTime*15 closes about a quarter of the gap per frame at 60 fps.
                menuRoot.trans.position = Vector3.Lerp(newPos, new Vector3(1.5f, newPos.y, newPos.z), Time.deltaTime * 15);
            }
            else
            {
                menuRoot.trans.position = Vector3.Lerp(newPos, new Vector3(0.5f, newPos.y, newPos.z), Time.deltaTime * 15);
            }

            // If the open screen reports done, update returns at once and skips the title and
            // input handling below.
            bool done = activeMenu.baseUpdate();

            if (done)
            {
                BBProfiler.EndSample();
                return true;
            }
        }
        else
        {
            menuRoot.trans.position = Vector3.Lerp(newPos, new Vector3(0.5f, newPos.y, newPos.z), Time.deltaTime * 15);

            Vector3 newerPos = titleRoot.origPos;
            newerPos.x = 0;
            titleRoot.trans.position = Vector3.Lerp(titleRoot.trans.position, newerPos, Time.deltaTime * 15);


            if (state == menuState.waitForNoInput)
            {
                if (!Input.GetMouseButton(0))
                {
                    state = menuState.waitForInput;
                }
            }
            else if (state == menuState.waitForInput)
            {
                if (Input.GetMouseButton(0))
                {
                    // The candidate list is rebuilt on each press, so the upgrade button is only
                    // hit-tested while the app is out of date.
                    GUIItem.touchingItems.Clear();
                    GUIItem.touchingItems.Add(menu_settings);
                    GUIItem.touchingItems.Add(menu_help);
                    GUIItem.touchingItems.Add(menu_info);
                    GUIItem.touchingItems.Add(menu_score);
                    if (!remoteUpdate.thisAppUpToDate)
                    {
                        GUIItem.touchingItems.Add(remoteUpdate.menuUpgradeButton);
                    }
                    touchingItem = GUIItem.touchingItem();
                    if (touchingItem != null)
                    {
                        buttonSound();
                    }

                    if (touchingItem == menu_settings)
                    {
                        activeMenu = menuSettings;
                    }
                    else if (touchingItem == menu_help)
                    {
                        activeMenu = menuHelp;
                    }
                    else if (touchingItem == menu_info)
                    {
                        activeMenu = menuInfo;
                    }
                    else if (touchingItem == menu_score)
                    {
                        activeMenu = menuScore;
                    }
                    else if (touchingItem == remoteUpdate.menuUpgradeButton)
                    {
                        activeMenu = menuUpdate;
                    }
                    // Set even on a miss, so a press on no button must be released before the next
                    // one counts.
                    state = menuState.waitForNoInput;

                    if (touchingItem != null)
                    {
                        // init hands control to the chosen screen; from the next frame activeMenu
                        // is non-null and its baseUpdate runs.
                        activeMenu.baseState = menuState.init;
                        BBProfiler.EndSample();
                        return true;
                    }
                }
            }
        }

        BBProfiler.EndSample();
        return false;
    }

    public static bool resetBest;

    public static void startTutorial()
    {
        activeMenu = menuHelp;
        state = menuState.waitForNoInput;
        activeMenu.baseState = menuState.init;
        touchingItem = menu_help;
    }

}
