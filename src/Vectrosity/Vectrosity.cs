/*
 * Declares the LineType and Visibility enums; the file contains no other code.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Vectrosity {
public enum LineType { Continuous, Discrete }
public enum Visibility { Dynamic, Static, Always, None }
}
