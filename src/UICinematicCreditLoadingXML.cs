/*
 * Plays credits read from an XML asset. Each "group" element has a "delay" attribute and one to
 * three children, and each child's first child holds one name. Start stores the names in three
 * parallel arrays, filling from the bottom label up, and schedules three tweens per group: a slide
 * whose start handler fills the labels, a fade-in, and a fade-out nameDisplayDuration later.
 * Pressing the cinematic skip button destroys the whole object.
 */
using UnityEngine;
using System.Globalization;
using System.Xml;

public class UICinematicCreditLoadingXML : MonoBehaviour {
	
	[SerializeField] private TextAsset creditXML;

	[SerializeField]
	private UILabel label1;
	[SerializeField]
	private UILabel label2;
	[SerializeField]
	private UILabel label3;
	[SerializeField]
	private UIPanel textPanel;
	
	[SerializeField]
	private float delaySeconds;
	[SerializeField]
	private float nameDisplayDuration = 2.50f;
	
	private string[] names1;
	private string[] names2;
	private string[] names3;
	
	private void Start ()
	{
		XmlDocument xmlDoc = new XmlDocument();
		// A null resolver keeps LoadXml from fetching any external resources the document refers
		// to.
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(creditXML.text);
		
		XmlNodeList groups = xmlDoc.GetElementsByTagName("group");
		
		names1 = new string[groups.Count];
		names2 = new string[groups.Count];
		names3 = new string[groups.Count];
		
		textPanel.alpha = 0;
		
		for (int i = 0; i < groups.Count; i++)
		{
			// Invariant culture makes a value such as "1.5" parse the same way in every locale; a
			// group with no delay attribute makes this line throw.
			float delay = float.Parse(groups[i].Attributes["delay"].Value, CultureInfo.InvariantCulture);
			// This counts child nodes, not only elements, so comment nodes inside a group change
			// the count.
			int count = groups[i].ChildNodes.Count;
			
			//yea a little hacky, for when xml file changed
			if(count == 1)
			{
				// A single name goes to the bottom label and the two labels above it stay blank.
				names1[i] = string.Empty;
				names2[i] = string.Empty;
				names3[i] = groups[i].ChildNodes[0].FirstChild.Value;
				
				// Worked example: a group delay of 2.0 with delaySeconds 1.0 starts the tweens at
				// 3.0 s; the fade-out then begins at 3.0 + 2.5 = 5.5 s and ends at 6.0 s, while
				// the slide runs until 6.5 s.
				ShowText(i, delay + delaySeconds);
			}
			else if(count == 2)
			{
				names1[i] = string.Empty;
				names2[i] = groups[i].ChildNodes[0].FirstChild.Value;
				names3[i] = groups[i].ChildNodes[1].FirstChild.Value;
				
				ShowText(i, delay + delaySeconds);
			}
			else if(count == 3)
			{
				names1[i] = groups[i].ChildNodes[0].FirstChild.Value;
				names2[i] = groups[i].ChildNodes[1].FirstChild.Value;
				names3[i] = groups[i].ChildNodes[2].FirstChild.Value;
				
				ShowText(i, delay + delaySeconds);
			}
			else
			{
				// Groups with zero or four or more children get no tweens, and their slots in the
				// arrays stay null.
				Debug.LogWarning("[UICinematicCreditLoadingXML] Cinematic Credit Xml node length is more than 2, exceeding limit.", this);
			}
		}

		// Subscribe to skip event.
		CinematicReader.RegisterCinematicSkipHandler(new CinematicReader.SkipCineBlockHandler(OnCinematicSkipButtonPressed));
	}
	
	/// <summary>
	/// A new delegate over the same method and instance compares equal to the one registered in
	/// Start, so it matches the handler that was added.
	/// </summary>
	private void OnDestroy()
	{
		// Unsubscribe from skip event.
		CinematicReader.UnregisterCinematicSkipHandler(new CinematicReader.SkipCineBlockHandler(OnCinematicSkipButtonPressed));
	}
	
	private void ShowText(int groupIndex, float delay)
	{
		iTween.MoveTo(textPanel.gameObject, 
							iTween.Hash(
							"x", 12f,
							"islocal", true,
					            "time", 3.50f,
					            "delay", delay,
					            "onstart", "StartHandler", 
					            "onstarttarget", gameObject,
	 							"onstartparams", groupIndex,
					            "easetype", iTween.EaseType.easeInSine));
		
		iTween.ValueTo(gameObject,
	 							iTween.Hash(
					            "from", 0.0f,
					            "to", 1.0f,
					            "time", 0.5f,
					            "delay", delay,
					            "onupdate", "UpdateHandler", 
					            "onupdatetarget", gameObject,
					            "easetype", iTween.EaseType.linear));
		
		iTween.ValueTo(gameObject,
	 							iTween.Hash(
					            "from", 1.0f,
					            "to", 0.0f,
					            "time", 0.5f,
					            "delay", delay + nameDisplayDuration,
					            "onupdate", "UpdateHandler", 
					            "onupdatetarget", gameObject,
					            "easetype", iTween.EaseType.linear));
	}
	
	void StartHandler(int nameIndex)
	{
		// Moving the panel back to x = -12 makes each group slide from -12 to 12, and the labels
		// change at that moment.
		textPanel.transform.localPosition = new Vector3(-12, 0, 0);
		
		if(nameIndex < names1.Length && nameIndex < names2.Length && nameIndex < names3.Length)
		{
			label1.text = names1[nameIndex];
			label2.text = names2[nameIndex];
			label3.text = names3[nameIndex];
		}
		else
		{
			Debug.LogWarning("[UICinematicCreditLoadingXML] Name Index given is out of bounds of names array.", this);
		}
	}
	
	void UpdateHandler(float val)
	{
		textPanel.alpha = val;
	}

	#region Button Callbacks
	public void OnCinematicSkipButtonPressed()
	{
		// A skip removes the whole credits object instead of fast-forwarding its tweens.
		Destroy(gameObject);
	}
	#endregion
}
