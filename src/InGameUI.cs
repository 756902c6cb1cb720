/*
 * Shows the in-game UI and fills its content bar from the level's config, or empties the bar when
 * the level has no config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class InGameUI : MonoBehaviour
{
    public ContentBar ContentBar;

    public void Init(Level level)
    {
        gameObject.SetActive(true);

        if (level.Config != null)
        {
            // IndexOf finds the first match, so a config listed twice uses the EnableItem flag of
            // its first entry.
            List<ItemConfig> enabledItems = level.Config.NavigationBar.Select(x => x).Where(
                y => level.Config.EnableItem[level.Config.NavigationBar.IndexOf(y)]).ToList();

            ContentBar.CreateItems(enabledItems);
        }
        else
        {
            ContentBar.CreateItems(null);
        }
    }
}
