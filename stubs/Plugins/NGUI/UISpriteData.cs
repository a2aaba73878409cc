// Stand-in for NGUI's UISpriteData: one named image of an atlas and its size in pixels.
[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int width;
	public int height;
}
