using System;

/// <summary>
/// Abstract base class for generic cue sheet requester.
/// Derived classes need to implement the RequestInternal and
/// ReleaseInternal functionality.
/// </summary>
public abstract class CueSheetRequester : IDisposable {

    private string sheet;
    /// <summary>
    /// True only while this instance holds a reference it must give back.
    /// </summary>
    private bool requested;
    /// <summary>
    /// Once set, Request does nothing. Release stays callable.
    /// </summary>
    private bool disposed;

    protected abstract bool RequestInternal();
    protected abstract bool ReleaseInternal();

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="cueSheet">Cue Sheet with which to be intialized.</param>
    /// <param name="requestNow">Options to request cue sheet right away. </param>
    public CueSheetRequester(string cueSheet, bool requestNow) {
      this.sheet = cueSheet;
      this.requested = false;
      this.disposed = false;
      // This calls RequestInternal before any derived constructor body runs. The derived classes
      // shown have empty bodies.
      if (requestNow) Request();
    }

    /// <summary>
    /// Gets name of the Cue Sheet.
    /// </summary>
    public string Sheet { get { return this.sheet; }}

    /// <summary>
    /// Disposes of this instance of the CueSheetRequester
    /// </summary>
    ~CueSheetRequester() {
      // An instance never disposed gives its reference back only when collected, at an
      // unpredictable time.
      this.Dispose(false);
    }
    
    /// <summary>
    /// Releases unmanaged resources and manages resources.
    /// </summary>
    public void Dispose() {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }
    
    /// <summary>
    /// Disposes of an instance of the CueSheetRequester
    /// </summary>
    /// <param name="disposing">disposing argument.</param>
    private void Dispose(bool disposing) {
      // Release runs before disposed is set, so the held reference is returned first.
      this.Release();
      this.disposed = true;
    }

    /// <summary>
    /// Request external CueSheet.
    /// </summary>
    public void Request() {
      if (!this.disposed && !this.requested && !string.IsNullOrEmpty(this.sheet))
      {
        this.requested = this.RequestInternal();
      }
    }

    /// <summary>
    /// Release external CueSheet.
    /// </summary>
    public void Release() {
      if (this.requested) {
        // If ReleaseInternal reports failure, requested stays true and a later Release tries
        // again.
        this.requested = !this.ReleaseInternal();
      }
    }

    /// <summary>
    /// Reassign external CueSheet.
    /// </summary>
    /// <param name="newSheet">New Cue Sheet.</param>
    public void Reassign(string newSheet) {
      // Ordinal string compare. The same name does nothing.
      if (this.sheet != newSheet) {
        bool wasAlreadyLoaded = this.requested;
        // Release runs before the name changes, so the old sheet is the one released.
        this.Release();
        this.sheet = newSheet;
        if (wasAlreadyLoaded) {
          // Only a sheet that was held gets reloaded under the new name. A disposed requester does
          // not reload.
          this.Request();
        }
      }
    }
}
