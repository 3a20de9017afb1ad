/*
 * Base for submenus. baseUpdate runs an outer state machine in baseState around each subclass's
 * own update and state. On init it bounces the main menu's selected item. After the bounce it
 * shows the panel, or, for a menu without a panel, runs update once and clears menu.activeMenu.
 * While open it slides the title left and forwards to update; on close it slides the title back
 * and hides the panel.
 */
using UnityEngine;


public abstract class menuItem 
{
    /// <summary>
    /// Shared x offset that each submenu's init places its panel at.
    /// </summary>
    public static float startX = -1f;
    public menuState baseState;
    public menuState state = menuState.waitForInput;
    public GUIItem touchingItem;
    public _pressButton pressButton;
    public GameObject thisMenu = null;
    public gameState lastState = gameState.none;

    public virtual bool update() { return false; }
    public virtual void init() { }

    public bool baseUpdate()
    {
        if (baseState == menuState.init)
        {
            baseState = menuState.bounceButton;
            menu.touchingItem.bounceInx = 0;
            state = menuState.init;
        }
        else if (baseState == menuState.bounceButton)
        {
            menu.touchingItem.bounce();
            if (menu.touchingItem.bounceInx >= GUIItem.bounceVals.Length)
            {
                menu.touchingItem.bounceInx = 0;
                if (thisMenu != null)
                {
                    sound.playMenuOpen();
                    baseState = menuState.open;
                    thisMenu.SetActive(true);
                }
                else
                {
                    // Without a panel, a single update call runs the action and the menu is
                    // dropped at once.
                    update();
                    menu.activeMenu = null;
                }
            }
        }
        else if (baseState == menuState.open)
        {
            Vector3 pos = menu.titleRoot.origPos;
            pos.x = -1.5f;

            // Time.deltaTime*15 eases the title toward x -1.5, covering about a quarter of the gap
            // per frame at 60 frames per second.
            menu.titleRoot.trans.position = Vector3.Lerp(menu.titleRoot.trans.position, pos, Time.deltaTime * 15);

            return update();
        }
        else if (baseState == menuState.close)
        {
            Vector3 pos = menu.titleRoot.origPos;
            pos.x = 0;

            menu.titleRoot.trans.position = Vector3.Lerp(menu.titleRoot.trans.position, pos, Time.deltaTime * 15);
            // Closing completes only once the title is within 0.01 of x 0; until then the panel
            // stays active.
            if (Mathf.Abs(menu.titleRoot.trans.position.x) <= 0.01)
            {
                thisMenu.SetActive(false);
                menu.activeMenu = null;
            }
        }
        return false;
    }
}
