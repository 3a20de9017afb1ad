/*
 * Opens the remote update link and marks this menu item for closing.
 */
using UnityEngine;

public class updateMenu : menuItem
{
    public override bool update()
    {
        Application.OpenURL(remoteUpdate.updateURL);
        baseState = menuState.close;
        return false;
    }
}
