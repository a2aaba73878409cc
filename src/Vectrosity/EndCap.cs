/*
 * End cap placement for Vectrosity lines: front, back, both, mirrored, or none.
 */
using UnityEngine;

namespace Vectrosity {
public enum EndCap {Front, Both, Mirror, Back, None}
}
