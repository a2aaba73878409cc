/*
 * A marker attribute carrying no data, so only its presence on a target can matter.
 */
using System;

public class HiddenAttribute : Attribute
{
}
