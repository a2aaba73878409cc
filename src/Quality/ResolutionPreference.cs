/*
 * Resolution preference levels on a 0 to 500 scale: lowest, medium, highest.
 */
using UnityEngine;

namespace Quality
{
public enum ResolutionPreference
{
    Lowest = 0,
    Medium = 300,
    Highest = 500
}
}
