/// <summary>
/// Takes a single request from an IRequestable on demand. 
/// This request is removable where it matched our game's common paradigms regarding requesting.
/// </summary>
public class SafeRequester
{
    private bool _hasRequested;
    private readonly IRequestable _requestable;
    public bool HasRequested
    {
        get { return _hasRequested; }
    }

    public SafeRequester( IRequestable requestable )
    {
        _hasRequested = false;
        _requestable = requestable;
    }

    /// <summary>
    /// Request from the IRequestable if we haven't requested already and its not null.
    /// We should only request once.
    /// </summary>
    public void Request()
    {
        // Both guards keep at most one outstanding request per instance; a null requestable makes
        // every call do nothing.
        if ( !_hasRequested && null != _requestable )
        {
            // Takes the result, so a refused request leaves HasRequested false and a later call
            // retries.
            _hasRequested = _requestable.Request();
        }
    }

    /// <summary>
    /// Release our single request to unblock the IRequestable if we haven't yet released a request.
    /// </summary>
    public void Release()
    {
        if ( _hasRequested && null != _requestable )
        {
            // A false result from Release keeps HasRequested true so the release can be tried
            // again.
            _hasRequested = !_requestable.Release();
        }
    }

    /// <summary>
    /// Calls our Request() method if the parameter is true. Otherwise we'll call our Release() method.
    /// </summary>
    public void Request( bool request )
    {
        if ( request )
        {
            this.Request();
        }
        else
        {
            this.Release();
        }
    }

    /// <summary>
    /// Toggles whether we've requested or released a request. Useful for hotkeys and double-pressed requesters.
    /// </summary>
    public void Toggle()
    {
        // Reads HasRequested, so it requests when idle and releases when holding.
        this.Request( !_hasRequested );
    }
    
    public static void Request(SafeRequester instance)
    {
      if(instance != null)
      {
        instance.Request();
      }
    }
    
    public static void Request(params SafeRequester[] args)
    {
      // A null array and null entries are skipped.
      if(args != null)
      {
        for(int i = 0; i < args.Length; i++)
        {
          if(args[i] != null)
          {
            Request(args[i]);
          }
        }
      }
    }
    
    public static void Release(SafeRequester instance)
    {
      if(instance != null)
      {
        instance.Release();
      }
    }
    
    public static void Release(params SafeRequester[] args)
    {
      if(args != null)
      {
        for(int i = 0; i < args.Length; i++)
        {
          if(args[i] != null)
          {
            Release(args[i]);
          }
        }
      }
    }
}
