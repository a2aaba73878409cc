using System;

/// <summary>
/// Requester and requestee for multiple request counting.
/// </summary>
public class RequestCounter : IRequestable
{
  private int _requestCount;

  public int RequestCount
  {
    get
    {
      return _requestCount;
    }
  }

  /// <summary>
  /// Triggered when this request counter receives its first request.
  /// </summary>
  public event Action OnReceiveFirstRequest;

  /// <summary>
  /// Triggered when this request counter releases its last request.
  /// </summary>
  public event Action OnReleaseLastRequest;

  public RequestCounter()
  {
    _requestCount = 0;
  }

  /// <summary>
  /// Request from this IRequestCounter.
  /// </summary>
  /// <returns>True if the request was successfully added.</returns>
  public bool Request()
  {
    ++_requestCount;
    // Fires only on the change from 0 to 1; later requests just raise the count.
    if ( _requestCount == 1 && OnReceiveFirstRequest != null )
    {
      OnReceiveFirstRequest();
    }
    return true;
  }

  public bool Request( bool request )
  {
    return ( request ? Request() : Release() );
  }

  /// <summary>
  /// OnReleaseRequest will be invoked if the request count goes to zero.
  /// </summary>
  public bool Release()
  {
    // A release at zero is ignored, so the count never goes negative; true is returned anyway.
    if ( _requestCount > 0 )
    {
      --_requestCount;
      if ( _requestCount == 0 && OnReleaseLastRequest != null )
      {
        OnReleaseLastRequest();
      }
    }
    return true;
  }

  /// <summary>
  /// Does this IRequestable have any requests.
  /// </summary>
  public bool HasRequests()
  {
    return _requestCount > 0;
  }
}
