/*
 * How Vectrosity line segments meet: filled, welded, or not joined.
 */
using UnityEngine;

namespace Vectrosity {
public enum Joins {Fill, Weld, None}
}
