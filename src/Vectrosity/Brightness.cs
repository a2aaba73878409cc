/*
 * Brightness modes for Vectrosity lines: fog-based or none at all.
 */
using UnityEngine;

namespace Vectrosity {
public enum Brightness {Fog, None}
}
