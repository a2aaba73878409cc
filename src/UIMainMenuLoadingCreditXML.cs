/*
 * Builds a credits layout at load time by parsing a credits XML asset and cloning label and sprite
 * prefabs under a new container inside the target panel. Each scarehead element's type attribute
 * picks a layout: title with names, one to three name columns, a logo, or the final logo.
 * SetLabelPosition and SetSpritePosition share a vertical cursor that only moves downward, so
 * element order in the XML is the on-screen order. The created labels, the final logo and the
 * total duration are exposed through public properties.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class UIMainMenuLoadingCreditXML : MonoBehaviour {

	//Member
	private 	List<UIMainMenuCreditLabel> creditLabels;
	//EditorVisible
	
	[UnityEngine.SerializeField]	private 	float 				_totalDuration = 240;
	/// <summary>
	/// Only this asset is parsed, and parsing happens in Awake, so it must be assigned before the
	/// object wakes.
	/// </summary>
	[UnityEngine.SerializeField]	private 	TextAsset 			creditXML = null;
	[UnityEngine.SerializeField]	private 	TextAsset 			creditXML_SOLROLIA = null;
	[UnityEngine.SerializeField]	private 	UIPanel 			targetPanel = null;
	[UnityEngine.SerializeField]	private 	Transform 			uiRoot = null;
	/// <summary>
	/// Label prefabs cloned by SetLabelPosition; each should carry UIMainMenuCreditLabel, otherwise
	/// an error is logged and the clone is not listed.
	/// </summary>
	[UnityEngine.SerializeField]	private 	Transform 			_labelScarehead = null;
	[UnityEngine.SerializeField]	private 	Transform 			_title = null;
	[UnityEngine.SerializeField]	private 	Transform 			_name = null;
	[UnityEngine.SerializeField]	private 	Transform 			_multiColumn = null;
	[UnityEngine.SerializeField]	private 	Transform 			_logos = null;
	[UnityEngine.SerializeField]	private 	Transform 			_logosMobile = null;
	[UnityEngine.SerializeField]	private 	Transform 			_spriteRepubliqueLogo = null;
	
	/// <summary>
	/// Base sizes in panel units; they are mutable fields because Awake shrinks them for Japanese.
	/// </summary>
	private int NAME_FONT_SIZE = 30;
   	private int TITLE_FONT_SIZE	= 34;
	private int TITLE_LINE_HEIGHT	= 40;
	private int NAME_LINE_HEIGHT_ONE_COLUMN = 36;
	private int NAME_LINE_HEIGHT_TWO_COLUMNS = 32;
	private int NAME_LINE_HEIGHT_THREE_COLUMNS = 30;

	/// <summary>
	/// Layout cursor in the container's local units; it starts at 0 and each placement lowers it.
	/// </summary>
	private int 			_positionY = 0;
	private Transform 		_uiParent;
	
	//Properties
	public float TotalDuration {
		get {return _totalDuration;}
	}
	
	//Unity Methods
	void Awake () {
		// Values are floored after scaling, e.g. names 30 × 0.65 = 19.5 → 19, titles 34 × 0.65 =
		// 22.1 → 22, two-column rows 32 × 0.85 = 27.2 → 27.
		if(LocalizationManager.GetCurrentLanguage() == LocalizationManager.Languages.Japanese)
		{
			NAME_FONT_SIZE = Mathf.FloorToInt(NAME_FONT_SIZE * 0.65f);
			TITLE_FONT_SIZE	= Mathf.FloorToInt(TITLE_FONT_SIZE * 0.65f);
			TITLE_LINE_HEIGHT = Mathf.FloorToInt(TITLE_LINE_HEIGHT * 0.85f);
			NAME_LINE_HEIGHT_ONE_COLUMN = Mathf.FloorToInt(NAME_LINE_HEIGHT_ONE_COLUMN * 0.85f);
			NAME_LINE_HEIGHT_TWO_COLUMNS = Mathf.FloorToInt(NAME_LINE_HEIGHT_TWO_COLUMNS * 0.85f);
			NAME_LINE_HEIGHT_THREE_COLUMNS = Mathf.FloorToInt(NAME_LINE_HEIGHT_THREE_COLUMNS * 0.85f);
		}
	
		creditLabels = new List<UIMainMenuCreditLabel>();
		// The container must exist before parsing because every clone is parented to it; the
		// identity local transform keeps child offsets in panel units.
		_uiParent = new GameObject("Credits Content").transform;
		_uiParent.parent = targetPanel.transform;
		
		_uiParent.localPosition = Vector3.zero;
		_uiParent.localRotation = Quaternion.identity;
		_uiParent.localScale = Vector3.one;
		GetXMLAndShowIt();
	}

	public Transform FinalLogo { get; private set; }
	public List<UIMainMenuCreditLabel> CreditLabels { get { return creditLabels; } }
	//Methods
	void GetXMLAndShowIt() {

		XmlDocument xmlDoc = new XmlDocument();
		// A null resolver keeps the parser from fetching external DTDs or entities referenced by
		// the asset.
		xmlDoc.XmlResolver = null;
		TextAsset textAsset = creditXML;
		xmlDoc.LoadXml(textAsset.text);
		
		XmlNodeList scareheads = xmlDoc.GetElementsByTagName("scarehead");
		
		for(int i=0; i < scareheads.Count; i++)
		{
			// Each scarehead needs a type attribute; unknown values only log a warning and place
			// nothing.
			if(scareheads[i].Attributes["type"].Value == "titleAndName")
			{
				SetLabelPosition(_labelScarehead, "scarehead", TITLE_FONT_SIZE, 0, scareheads[i].Attributes["name"].Value, TITLE_LINE_HEIGHT);
				// The header advances by the title line height plus this gap, and the same gap is
				// added after the block's last title.
				_positionY -= NAME_LINE_HEIGHT_TWO_COLUMNS;				
				
				for (int j=0;j<scareheads[i].ChildNodes.Count;j++)
				{
					if(scareheads[i].ChildNodes[j].Name == "title")
					{
						// Titles get a zero line height, so the first name under a title lands on
						// the same row, at x = 5 against the title's x = -10.
						SetLabelPosition(_title, "title", NAME_FONT_SIZE, -10, scareheads[i].ChildNodes[j].Attributes["name"].Value, 0);
						
						for (int k=0;k<scareheads[i].ChildNodes[j].ChildNodes.Count;k++)
						{
							// Name text comes from the first child node, so each name element must
							// contain text.
							SetLabelPosition(_name, "name", NAME_FONT_SIZE, 5, scareheads[i].ChildNodes[j].ChildNodes[k].FirstChild.Value, NAME_LINE_HEIGHT_ONE_COLUMN);
						}
					
						_positionY -=14;
					}
				}
				_positionY -= NAME_LINE_HEIGHT_TWO_COLUMNS;
			}
			else if ( scareheads[i].Attributes["type"].Value == "column1")
			{
				if(scareheads[i].Attributes["name"].Value != string.Empty){
					SetLabelPosition(_labelScarehead, "scarehead", TITLE_FONT_SIZE, 0, scareheads[i].Attributes["name"].Value, TITLE_LINE_HEIGHT);
				}
				
				
				for(int k=0;k<scareheads[i].ChildNodes.Count;k++)
				{
					// The cursor drops before each name, so the header's line height plus one row
					// height separates it from the first name.
					_positionY -= NAME_LINE_HEIGHT_TWO_COLUMNS;
					SetLabelPosition(_multiColumn, "name", NAME_FONT_SIZE, 0, scareheads[i].ChildNodes[k].FirstChild.Value, 0);
				}
				_positionY -=60;
			}
			else if ( scareheads[i].Attributes["type"].Value == "column2")
			{
				if(scareheads[i].Attributes["name"].Value != string.Empty){
					SetLabelPosition(_labelScarehead, "scarehead", TITLE_FONT_SIZE, 0, scareheads[i].Attributes["name"].Value, TITLE_LINE_HEIGHT);
				}
				
				
				for(int k=0;k<scareheads[i].ChildNodes.Count;k++)
				{
					// Even indices open a new row at x = -220 and odd ones share it at x = 220;
					// with five names the fifth sits alone on the left of a third row.
					if(k%2 == 0)
					{
						_positionY -= NAME_LINE_HEIGHT_TWO_COLUMNS;
						SetLabelPosition(_multiColumn, "name", NAME_FONT_SIZE, -220, scareheads[i].ChildNodes[k].FirstChild.Value, 0);
					}
					else {
						SetLabelPosition(_multiColumn, "name", NAME_FONT_SIZE, 220, scareheads[i].ChildNodes[k].FirstChild.Value, 0);
					}
				}
				_positionY -=60;
			}
			else if ( scareheads[i].Attributes["type"].Value == "column3")
			{	
				if(scareheads[i].Attributes["name"].Value != string.Empty){
					SetLabelPosition(_labelScarehead, "scarehead", TITLE_FONT_SIZE, 0, scareheads[i].Attributes["name"].Value, TITLE_LINE_HEIGHT);
				}
				
				
				for(int k=0;k<scareheads[i].ChildNodes.Count;k++)
				{
					// Three names per row at x = -280, 0 and 280, stepping down by the
					// three-column height once per row.
					if(k%3 == 0)
					{
						_positionY -= NAME_LINE_HEIGHT_THREE_COLUMNS;
						SetLabelPosition(_multiColumn, "name", NAME_FONT_SIZE, -280, scareheads[i].ChildNodes[k].FirstChild.Value, 0);
					}
					else if (k%3 == 1)
					{
						SetLabelPosition(_multiColumn, "name", NAME_FONT_SIZE, 0, scareheads[i].ChildNodes[k].FirstChild.Value, 0);
					}
					else
					{
						SetLabelPosition(_multiColumn, "name", NAME_FONT_SIZE, 280, scareheads[i].ChildNodes[k].FirstChild.Value, 0);
					}
					
				}
				_positionY -=60;
			}
			else if ( scareheads[i].Attributes["type"].Value == "logo") 
			{
				if(PlatformVersioningSystem.BuildPlatformUtil.IsMobilePlatform() && _logosMobile != null)
				{
					SetSpritePosition(_logosMobile, "logo", 200, 1100, false,false);
				}
				else
				{
					SetSpritePosition(_logos, "logo", 200, 1100, false,false);
				}
			}
			else if ( scareheads[i].Attributes["type"].Value == "republiqueLogo")
			{
				// Both final types set FinalLogo, so the last one placed wins; "end" also starts
				// its sprite fully transparent.
				SetSpritePosition(_spriteRepubliqueLogo, "final", 500, 0, true,false);
			}
			else if ( scareheads[i].Attributes["type"].Value == "end")
			{
				SetSpritePosition(_spriteRepubliqueLogo, "final", 500, 0, true,true);
			}
			else {
				Debug.LogWarning("scareheads-type value needs one of the following: column1 or column2, column3, logo");
			}
		}
	}

	/// <summary>
	/// Clones a label at the current cursor and x offset, sets text and font size when a UILabel is
	/// present, then lowers the cursor by lineheight; a zero lineheight keeps the next item on the
	/// same row.
	/// </summary>
	void SetLabelPosition(Transform label, string labelName, int fontsize, int xOffset, string txt, int lineheight){
		Transform labelGO = Instantiate(label) as Transform;
		
		UIMainMenuCreditLabel credit = labelGO.GetComponent<UIMainMenuCreditLabel> ();
		if(credit != null)
		{
			creditLabels.Add (credit);
		}
		else
		{
			Debug.LogError("[UIMainMenuLoadingCreditXML] Could not find UIMainMenuCreditLabel component on instantiated one.");
		}

		labelGO.gameObject.layer = targetPanel.gameObject.layer;
		labelGO.parent = _uiParent;
		
		labelGO.name = labelName;
		labelGO.localPosition = new Vector3(xOffset, _positionY, 0);
		labelGO.localScale = Vector3.one;
		
		UILabel label_uiLabel = labelGO.GetComponent<UILabel>();
		if (label_uiLabel != null)
		{
			label_uiLabel.fontSize = fontsize;
			label_uiLabel.text = txt;
		}
		
		_positionY -= lineheight;
	}

	/// <summary>
	/// Drops the cursor by positionOffsetTopY, places the sprite at x = 0, then drops by
	/// positionOffsetBottomY; from -1000 a logo lands at -1200 and leaves the cursor at -2300.
	/// </summary>
	void SetSpritePosition(Transform image, string spriteName, int positionOffsetTopY, int positionOffsetBottomY, bool isFinalLogo, bool invisible){
		_positionY -= positionOffsetTopY;
		
		Transform imageGO = Instantiate(image) as Transform;
		imageGO.gameObject.layer = targetPanel.gameObject.layer;
		imageGO.parent = _uiParent;
		imageGO.name = spriteName;
		imageGO.localPosition = new Vector3(0, _positionY ,0);
		imageGO.localScale = new Vector3(imageGO.localScale.x * uiRoot.transform.localScale.x,imageGO.localScale.y * uiRoot.transform.localScale.y,0);
		_positionY -= positionOffsetBottomY;
		
		if(invisible) {
			UISprite imagespriteSprite = imageGO.GetComponent<UISprite>();
			if (imagespriteSprite != null)
			{
				imagespriteSprite.alpha = 0;
			}
		}
		
		if(isFinalLogo){
			FinalLogo = imageGO;
		}
	}


}
