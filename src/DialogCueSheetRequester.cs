/// <summary>
/// Dialog cue sheet requester.
/// </summary>
public sealed class DialogCueSheetRequester : CueSheetRequester {
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="sheet">Cue Sheet with which to be intialized.</param>
    public DialogCueSheetRequester(string sheet) : base(sheet, false) {}

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="sheet">Cue Sheet with which to be intialized.</param>
    /// <param name="requestNow">Options to request cue sheet right away. </param>
    public DialogCueSheetRequester(string sheet, bool requestNow) : base(sheet, requestNow) {}

    /// <summary>
    /// Request an internally handled Cue Sheet.
    /// </summary>
    protected override bool RequestInternal() {
      // A non-null result from DialogManager counts as loaded.
      return (DialogManager.RequestCueSheet(Sheet) != null);
    }

    /// <summary>
    /// Releases an internally handled Cue Sheet.
    /// </summary>
    protected override bool ReleaseInternal() {
      DialogManager.ReleaseCueSheet(Sheet);
      // Returning true clears the base requested flag, so this requester releases its sheet at
      // most once per request.
      return true;
    }
}
