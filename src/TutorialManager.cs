/*
 * Remembers which help panels have been shown and counts requests per help id. ShowHelpIfUnseen
 * displays a help through the panel manager only the first time and marks it seen. The list
 * variant stops after the first help it shows, and ShowHelpAfterCount shows a help once it has
 * been requested count times.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[Serializable]
public class TutorialManager
{
    Dictionary<string, bool> seenHelps = new Dictionary<string, bool>();

    Dictionary<string, int> tutorialCounters = new Dictionary<string, int>();

    public void Orchestrate(float deltaTime)
    {
    }

    public bool ShowHelpIfUnseen(string helpId)
    {
        if (seenHelps.ContainsKey(helpId))
            return false;

        GameManager.Instance.PanelManager.DisplayHelp(EntityTypeGetter<HelpType>.GetEntityType(helpId));
        MarkTutorialRead(helpId);
        return true;
    }

    public bool ShowUnseenHelpFromList(IEnumerable<string> helpIds)
    {
        foreach (var helpId in helpIds)
        {
            if (ShowHelpIfUnseen(helpId))
                return true;
        }
        return false;
    }

    public bool ShowHelpAfterCount(int count, string helpId)
    {
        if (!tutorialCounters.ContainsKey(helpId))
            tutorialCounters[helpId] = 0;
        // The counter keeps rising after the help is shown; only MarkAllUnread resets it.
        if (++tutorialCounters[helpId] >= count)
            return ShowHelpIfUnseen(helpId);

        return false;
    }

    public void MarkTutorialRead(string helpId)
    {
        seenHelps[helpId] = true;
    }

    public void MarkAllRead()
    {
        foreach (var help in HelpType.AllTypes)
        {
            MarkTutorialRead(help);
        }
    }

    public void MarkAllUnread()
    {
        tutorialCounters.Clear();
        seenHelps.Clear();
    }
}
