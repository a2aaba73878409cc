/*
 * Displays one stat row: ShowItem activates it, sets the title and result labels at font size 24
 * and picks a background by row parity.
 */
using UnityEngine;

public class UINetworkDataStatsItem : MonoBehaviour {

	public UILabel title;
	public UILabel result;

	[SerializeField] private UISprite background;

	public int id;

	public void ShowItem(string tit, string res) 
	{
		gameObject.SetActive(true);
		title.text = tit;
		title.fontSize = 24;
		result.text = res;
		result.fontSize =  24;
		if (background != null)
		{
			// Even ids get the dark sprite and odd ids the light one, so rows alternate; id must
			// be set before ShowItem.
			if (id % 2 == 0)
			{
				background.spriteName = "statItemDark";
			}
			else
			{
				background.spriteName = "statItemLight";
			}
		}
	}

	public void HideItem() {
		gameObject.SetActive(false);
	}
}
