/*
 * Vectrosity line visibility modes: dynamic, static, always, or none at all.
 */
using UnityEngine;

namespace Vectrosity {
public enum Visibility {Dynamic, Static, Always, None}
}
