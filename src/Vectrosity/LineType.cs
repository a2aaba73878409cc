/*
 * Vectrosity line drawing: one continuous line or separate discrete segments.
 */
using UnityEngine;

namespace Vectrosity {
public enum LineType {Continuous, Discrete}
}
