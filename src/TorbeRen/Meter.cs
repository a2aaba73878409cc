/*
 * One bar of a level meter, coloured by its index, or deadColor when isFill is true.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TorbeRen{
	// レベルメーター
	[RequireComponent(typeof(Image))]
	public class Meter : MonoBehaviour {
		public Color color0;
		public Color color1;
		public Color color2;
		public Color color3;
		public Color color4;
		public Color deadColor;

		public void SetColor(bool isFill,int num){
			if (isFill == true) {
				GetComponent<Image> ().color = deadColor;
			} else {
				// Indices 0–4 get color0, 5–8 color1, 9–12 color2, 13–16 color3 and 17 or more
				// color4, so the first band is five wide and the others four.
				if (num < 5) {
					GetComponent<Image> ().color = color0;
				} else if (num < 9) {
					GetComponent<Image> ().color = color1;
				} else if (num < 13) {
					GetComponent<Image> ().color = color2;
				} else if (num < 17) {
					GetComponent<Image> ().color = color3;
				} else {
					GetComponent<Image> ().color = color4;
				}
			}
		}
	}
}
