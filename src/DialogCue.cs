using UnityEngine;

/// <summary>
/// Wraps one cue's data and remembers the last variant given out, which the ordering modes depend
/// on.
/// </summary>
public class DialogCue
{
    #region Public Vars

    public DialogCueData Data { get; private set; }

    #endregion

    #region Private Vars

    int lastDialogIndex;

    #endregion

    #region Constructors

    public DialogCue(DialogCueData data) 
    {
        Data = data;
        // -1 means nothing has played yet, so sequential modes start at index 0.
        lastDialogIndex = -1;

        // Clear any disabled variants.
        // Do this in reverse order since we'll be removing things from the list.
        for (int i = Data.Varients.Count - 1; i >= 0; --i)
        {
            DialogVarientData varientData = Data.Varients[i];

            if (!varientData.Enabled)
            {
                // Removes items from the DialogCueData's own list, so any other holder of that
                // object also loses its disabled variants.
                Data.Varients.RemoveAt(i);
            }
        }
    }

    #endregion

    /// <summary>
    /// Get the next dialog varient.
    /// </summary>
    /// <returns>The dialog varient.</returns>
    public DialogVarientData GetNextVarientData()
    {
        DialogVarientData retVal;
        int newIndex;

        DialogCueData dialogData = Data;

        if (dialogData.Varients == null || dialogData.Varients.Count <= 0)
        {
            retVal = null;
            newIndex = 0;
            Debug.LogError(string.Format("[Dialog] No varients for dialog cue {0}.", dialogData.Name));
        }
        else
        {
            switch (dialogData.Order)
            {
                case DialogCueData.DialogsOrder.SequentialClamp:
                    // With 3 variants, this picks 0, 1, 2, 2, 2 and so on.
                    newIndex = (lastDialogIndex < dialogData.Varients.Count - 1) ? lastDialogIndex + 1 : lastDialogIndex;
                    retVal = dialogData.Varients[newIndex];
                    break;
                case DialogCueData.DialogsOrder.SequentialLoop:
                    // With 3 variants, this picks 0, 1, 2, 0, 1 and so on.
                    newIndex = (lastDialogIndex < dialogData.Varients.Count - 1) ? lastDialogIndex + 1 : 0;
                    retVal = dialogData.Varients[newIndex];
                    break;
                case DialogCueData.DialogsOrder.RandomOrder:
                    newIndex = RandomNoRepeat.GenerateIndex(lastDialogIndex, dialogData.Varients.Count);
                    retVal = dialogData.Varients[newIndex];
                    break;
                default:
                    retVal = null;
                    newIndex = 0;
                    Debug.LogError(string.Format("[Dialog] DialogsOrder in {0} is invalid.", Data.Name)); 
                    break;
            }
        }

        // Error paths store 0, so if variants appear later, a sequential cue resumes at index 1.
        lastDialogIndex = newIndex;

        return retVal;
    }

    /// <summary>
    /// Get the dialog varient data object by its index (mod into indices).
    /// </summary>
    /// <returns>The varient data by index.</returns>
    public DialogVarientData GetVarientDataByIndex(int dialogIndex)
    {
        DialogCueData dialogData = Data;

        if (dialogData.Varients != null && dialogData.Varients.Count > 0) {
            // Mod into indices.
            dialogIndex %= dialogData.Varients.Count;

            return dialogData.Varients[dialogIndex];
        }

        return null;
    }

    /// <summary>
    /// Get the dialog varient data object that has a matching AudioCueName.
    /// </summary>
    /// <returns>The varient data by name.</returns>
    public DialogVarientData GetVarientDataByAudioCueName(string audioCueName)
    {
        DialogCueData dialogData = Data;

        if (dialogData.Varients != null && dialogData.Varients.Count > 0) {
            foreach (var dialogVarientData in dialogData.Varients)
            {
                // Exact, case-sensitive match. The first match wins, and null is returned if none
                // matches.
                if (dialogVarientData.AudioCueName == audioCueName)
                {
                    return dialogVarientData;
                }
            }
        }

        return null;
    }
}
