/// <summary>
/// Audio cue sheet requester.
/// </summary>
public sealed class AudioCueSheetRequester : CueSheetRequester
{
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="sheet">Cue Sheet with which to be intialized.</param>
    public AudioCueSheetRequester(string sheet) : base(sheet, false) {}

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="sheet">Cue Sheet with which to be intialized.</param>
    /// <param name="requestNow">Options to request cue sheet right away. </param>
    public AudioCueSheetRequester(string sheet, bool requestNow) : base(sheet, requestNow) {}
    
    /// <summary>
    /// Request an internally handled Cue Sheet.
    /// </summary>
    protected override bool RequestInternal()
    {
      // The result becomes the base class's requested flag. False means no release will follow.
      return CueSheetManager.RequestCueSheet(Sheet);
    }

    /// <summary>
    /// Releases an internally handled Cue Sheet.
    /// </summary>
    protected override bool ReleaseInternal()
    {
      CueSheetManager.ReleaseCueSheet(Sheet);
      // Returning true clears the base requested flag, so repeated Release calls decrement only
      // once.
      return true;
    }
}
