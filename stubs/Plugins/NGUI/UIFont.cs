// Stand-in for NGUI's UIFont: a bitmap font asset that labels can use; it holds no glyphs here.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
