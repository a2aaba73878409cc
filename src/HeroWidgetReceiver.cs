/*
 * Forwards InitializationComplete to the static OnInitializationComplete event, and does nothing
 * when no handler is subscribed.
 */
using System;
using UnityEngine;

public class HeroWidgetReceiver : MonoBehaviour
{
  private void InitializationComplete()
  {
    if (HeroWidgetReceiver.OnInitializationComplete == null)
      return;
    HeroWidgetReceiver.OnInitializationComplete();
  }

  public static event Action OnInitializationComplete;
}
