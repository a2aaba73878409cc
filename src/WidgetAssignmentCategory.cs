using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One kind of hack widget in gamepad mode (cameras, doors, others, level ups) with the buttons
/// kept for it. Each frame the widgets nearest the screen's centre get the buttons, handed out in
/// their left-to-right order so the buttons read the way the widgets stand.
/// </summary>
public class WidgetAssignmentCategory
{
    public readonly List<WidgetButtonAssignment> orderedWidgets = new List<WidgetButtonAssignment>();
    public List<string> allButtons = new List<string>();
    public WidgetButtonAssignment lastMostCentered;

    private readonly List<WidgetButtonAssignment> mostCentered = new List<WidgetButtonAssignment>();

    /// <summary>
    /// Starts over with no widgets and these buttons.
    /// </summary>
    public void Reset(List<string> buttons)
    {
        orderedWidgets.Clear();
        mostCentered.Clear();
        allButtons = new List<string>(buttons);
    }

    public void Clear()
    {
        mostCentered.Clear();
    }

    /// <summary>
    /// Keeps the widgets nearest the centre, as many as there are buttons, nearest first.
    /// </summary>
    public void InsertIntoMostCentered(WidgetButtonAssignment assignment)
    {
        int index = 0;
        while (index < mostCentered.Count && mostCentered[index].sqrDistance <= assignment.sqrDistance)
        {
            ++index;
        }

        if (index < allButtons.Count)
        {
            mostCentered.Insert(index, assignment);
            if (mostCentered.Count > allButtons.Count)
            {
                mostCentered.RemoveAt(mostCentered.Count - 1);
            }
        }
    }

    /// <summary>
    /// Gives the centred widgets their buttons in left-to-right order; the others lose theirs.
    /// </summary>
    public void Assign(Transform active)
    {
        lastMostCentered = mostCentered.Count > 0 ? mostCentered[0] : null;

        List<WidgetButtonAssignment> assigned = new List<WidgetButtonAssignment>(mostCentered);
        assigned.Sort((a, b) => WidgetButtonAssignment.Compare(a, b, active));

        for (int i = 0; i < orderedWidgets.Count; ++i)
        {
            int index = assigned.IndexOf(orderedWidgets[i]);
            if (orderedWidgets[i].buttonIndex != index)
            {
                orderedWidgets[i].buttonIndex = index;
                orderedWidgets[i].widget.ShowHackButtonPrompt(index >= 0 ? allButtons[index] : null);
            }
        }
    }
}
