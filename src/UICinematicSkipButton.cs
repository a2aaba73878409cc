/*
 * Adds nothing to UIGenericClickButton and only gives the cinematic skip button its own type.
 */
using UnityEngine;

public class UICinematicSkipButton : UIGenericClickButton
{

}
