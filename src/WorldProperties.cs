/*
 * Holds, in one scene-wide component, references set in the Inspector (UI objects, a particle
 * system, materials, textures, colours and distances) and loads UI prefabs from Resources by
 * configurable name. Other code reaches it through the static Instance, which Awake sets and
 * OnDestroy clears; when nothing has registered yet, Instance falls back to a scene search. Start
 * pushes the network textures and the tether distance into global shader properties once. Each
 * LoadUI… method passes one serialized name to LoadUiPrefab (folder "Prefabs/UI") or
 * LoadPoiUiPrefab (folder "Prefabs/UI/POI"). Only the inventory loader keeps its result.
 */
using UnityEngine;

public class WorldProperties : MonoBehaviour
{
	/// <summary>
	/// Scene UI objects assigned in the Inspector. Each is returned unchanged through a read-only
	/// property below, and stays null if it is never assigned.
	/// </summary>
	[SerializeField] private GameObject uiNetworkBar = null;
	[SerializeField] private GameObject uiNetworkMode = null;
	[SerializeField] private GameObject uiMapMode = null;
	[SerializeField] private GameObject uiPhoneCall = null;
	[SerializeField] private GameObject uiSubtitles = null;
	[SerializeField] private GameObject uiStatus = null;
	[SerializeField] private GameObject uiImageSubwindow = null;
	[SerializeField] private GameObject uiPickedUpItemWindow = null;
	[SerializeField] private GameObject uiPickedUpItemToast = null;
	[SerializeField] private GameObject uiSaveTriggeredToast = null;
	[SerializeField] private GameObject uiCinematicSkip = null;
	[SerializeField] private GameObject uiPOIAcquired = null;
	[SerializeField] private GameObject uiPCPauseMenu = null;
	[SerializeField] private GameObject uiPhoneView = null;
	[SerializeField] private ParticleSystem patrolPointPulse = null;

	//material props
	public Material mat_BioObject = null;
	public Material mat_tracedConnection = null;
	public Material mat_CameraFader = null;
	public Material mat_Predictor = null;
	public Material mat_widgetLine = null;
	public Material mat_Iris = null;
	public Material mat_PortalMode = null;
	public GameObject BMIMarker = null;
	[HideInInspector] public Mesh VisionConeMesh = null;

	/// <summary>
	/// ApplyGlobalShaderProps publishes these seven textures as global shader textures. The colours
	/// below are only stored here for other code to read.
	/// </summary>
	public Texture2D networkRamp = null;
	public Texture2D networkFov = null;
	public Texture2D tex_noisea = null;
	public Texture2D netBodyScanTex = null;
	public Texture2D netWorldScanTex = null;
	public Texture2D netPulseTex = null;
	public Texture2D netPatternTex = null;

	public Color colorBioObjectDefault;
	public Color colorBioObjectAccess;
	public Color colorAccessWidget;
	public Color colorBioObjectNoAccess;
	public Color colorNoAccessWidget;
	public Color colorCamera;
	public Color colorCameraAI;
	public Color colorCameraWidget;
	public Color colorDistraction;
	public Color colorThreatPoster;
	public Color colorBodyscanWidget;
	public Color colorBatterySiphonWidget;
	public Color colorPOICameraModeDefault;
	public Color colorPOICameraModeScanned;

	/// <summary>
	/// Inspector-tunable distances, exposed as read-only ints. A value saved in the scene overrides
	/// the 15/15/10 initializers. _HopeTetherDistance is also sent to shaders at Start.
	/// </summary>
	[SerializeField] private int _HopeTetherDistance = 15;
	[SerializeField] private int _GuardDetectDistance = 15;
	[SerializeField] private int _HackWidgetLabelRange = 10;

	/// <summary>
	/// Cached singleton reference. Awake assigns it, and OnDestroy clears it only while it still
	/// points at the component being destroyed.
	/// </summary>
	static private WorldProperties instance = null;
	static public WorldProperties Instance
	{ get
		{
			// Reached before any Awake has registered a component, or after the registered one was
			// destroyed. The scene search finds active objects only, and if none is found null is
			// returned and the search runs again on the next access.
			if (instance == null)
			{
                instance = (WorldProperties)FindObjectOfType(typeof(WorldProperties));
			}
			return instance;
		}
	}

	public int HopeTetherDistance
	{
		get { return _HopeTetherDistance; }
	}

	public int GuardDetectDistance
	{
		get { return _GuardDetectDistance; }
	}

	public int HackWidgetLabelRange
	{
		get { return _HackWidgetLabelRange; }
	}

    public GameObject UINetworkBar
    {
        get { return uiNetworkBar; }
    }

    public GameObject UINetworkMode
    {
        get { return uiNetworkMode; }
    }

    public GameObject UIMapMode
    {
        get { return uiMapMode; }
    }

    public GameObject UIPhoneCall
    {
        get { return uiPhoneCall; }
    }

    public GameObject UISubtitles
    {
        get { return uiSubtitles; }
    }

    public GameObject UIStatus
    {
        get { return uiStatus; }
    }

    public GameObject UIImageSubwindow
    {
        get { return uiImageSubwindow; }
    }

    public GameObject UIPickedUpItemWindow
    {
        get { return uiPickedUpItemWindow; }
    }

    public GameObject UIPickedUpItemToast
    {
        get { return uiPickedUpItemToast; }
    }

    public GameObject UISaveTriggeredToast
    {
        get { return uiSaveTriggeredToast; }
    }

    public GameObject UICinematicSkip
    {
        get { return uiCinematicSkip; }
    }

    /// <summary>
    /// Returns the object assigned to the uiPOIAcquired field.
    /// </summary>
    public GameObject UIRestrictionsDisplay
    {
        get { return uiPOIAcquired; }
    }

    public GameObject UiPCPauseMenu
    {
        get { return uiPCPauseMenu; }
    }

    public ParticleSystem PatrolPointPulse
    {
        get { return patrolPointPulse; }
    }

	public GameObject UIPhoneView
	{
		get { return uiPhoneView; }
	}

	/// <summary>
	/// Loads from "Prefabs/UI" on every call. The result is the prefab asset itself, so callers
	/// must instantiate it to show anything. Null means no GameObject was found at that path.
	/// </summary>
	public GameObject LoadUITutorial()
	{
		return LoadUiPrefab(uiTutorial);
	}

	public GameObject LoadUICinematicCredits()
	{
		return LoadUiPrefab(uiCinematicCredits);
	}
	
	/// <summary>
	/// Keeps the inventory prefab after the first successful load, so later calls skip
	/// Resources.Load. A failed load leaves it null, so the next call tries again.
	/// </summary>
	private GameObject uiInventoryPrefab;
	public GameObject LoadUIInventory()
	{
		if (uiInventoryPrefab == null)
		{
			uiInventoryPrefab = LoadUiPrefab(uiInventory);
		}
		return uiInventoryPrefab;
	}

	public GameObject LoadUIPincodePanel()
	{
		return LoadUiPrefab(uiPincodePanel);
	}

	public GameObject LoadUIDyingBatter()
	{
		return LoadUiPrefab(uiDyingBatter);
	}

	/// <summary>
	/// Folder and file names passed to Resources.Load. They are serialized, so values saved in the
	/// scene replace these defaults. For example, uiDyingBatter is loaded from
	/// "Prefabs/UI/UIDyingBattery".
	/// </summary>
	[SerializeField] private string loadUiPrefabPath = "Prefabs/UI";
	[SerializeField] private string uiTutorial = "UITutorial";
	[SerializeField] private string uiCinematicCredits = "CinematicCredits";
	[SerializeField] private string uiInventory = "Inventory";
	[SerializeField] private string uiPincodePanel = "UIPincodePanel";
	[SerializeField] private string uiDyingBatter = "UIDyingBattery";
	
	/// <summary>
	/// Folder used by every LoadPoiUiPrefab call, with the name appended; uiNewspaper3, for
	/// example, gives "Prefabs/UI/POI/UINewspaper3".
	/// </summary>
	[SerializeField] private string scannablePoiPath = "Prefabs/UI/POI";
	[SerializeField] private string uiEmail = "UIEmail";
	
	[SerializeField] private string uiNewspaper = "UINewspaper1";
	[SerializeField] private string uiNewspaper2 = "UINewspaper2";
	[SerializeField] private string uiNewspaper3 = "UINewspaper3";
	[SerializeField] private string uiNewspaper4 = "UINewspaper4";
	[SerializeField] private string uiNewspaper5 = "UINewspaper5";
	[SerializeField] private string uiNewspaper6 = "UINewspaper6";
	[SerializeField] private string uiNewspaper7 = "UINewspaper7";
	[SerializeField] private string uiNewspaper8 = "UINewspaper8";
	[SerializeField] private string uiNewspaper9 = "UINewspaper9";
	[SerializeField] private string uiNewspaper10 = "UINewspaper10";
	[SerializeField] private string uiNewspaper11 = "UINewspaper11";
	[SerializeField] private string uiNewspaper12 = "UINewspaper12";
	[SerializeField] private string uiNewspaper13 = "UINewspaper13";

	[SerializeField] private string uiLetter = "UILetter";
	[SerializeField] private string uiEnhance = "UIEnhance";
	[SerializeField] private string uiImageMonitor = "UIImageMonitor";
	[SerializeField] private string uiHoustonDataMonitor = "UIHoustonDataMonitor";
	[SerializeField] private string uiNewsClipping1 = "UINewspaperClipping1";
	[SerializeField] private string uiNewsClipping2 = "UINewspaperClipping2";
	[SerializeField] private string uiNewsClipping3 = "UINewspaperClipping3";
	[SerializeField] private string uiNewsClipping4 = "UINewspaperClipping4";
	[SerializeField] private string uiTSAMonitor = "UITSAMonitor";
	[SerializeField] private string uiEvilCamMonitor = "UIEvilCamera";
	[SerializeField] private string uiPassportMonitor = "UIPassportMonitor";
	[SerializeField] private string uiTutPoster = "UITutorialPoster";
	[SerializeField] private string uiDevCommentary = "UIDevCom";
	[SerializeField] private string uiGeneral_4x3 = "UIGeneral_4x3";
	[SerializeField] private string uiVacancyNotice = "UIVacancyNotice";
	[SerializeField] private string uiStickyNote = "UIStickyNote";
	[SerializeField] private string uiVoicemail = "UIVoicemail";
	[SerializeField] private string uiMBOnline_Part_1 = "UIMorningBellOnline_part_1";
	[SerializeField] private string uiMBOnline_Part_2_criticism = "UIMorningBellOnline_part_2_criticism";
	[SerializeField] private string uiMBOnline_Part_2_contraband = "UIMorningBellOnline_part_2_contraband";
	[SerializeField] private string uiMBOnline_Part_2_contagion = "UIMorningBellOnline_part_2_contagion";
	[SerializeField] private string uiMBOnline_Part_3_criticism = "UIMorningBellOnline_part_3_criticism";
	[SerializeField] private string uiMBOnline_Part_3_contraband = "UIMorningBellOnline_part_3_contraband";
	[SerializeField] private string uiMBOnline_Part_3_contagion = "UIMorningBellOnline_part_3_contagion";
	[SerializeField] private string uiMBOnline_Part_4 = "UIMorningBellOnline_part_4";
	/// <summary>
	/// Defaults to the same name as uiEnhance, so LoadUIPhoto and LoadUIEnhance load the same
	/// prefab unless one of them is changed in the Inspector.
	/// </summary>
	[SerializeField] private string uiPhoto = "UIEnhance";

	[SerializeField] private string uiDevComUpsell = "UIDevComUpsell";


	/// <summary>
	/// The POI loaders differ only in the name field they pass. As with LoadUiPrefab, nothing is
	/// cached, and a missing prefab gives null.
	/// </summary>
	public GameObject LoadUIEmail()
	{
		return LoadPoiUiPrefab(uiEmail);
	}

	public GameObject LoadUINewspaper()
	{
		return LoadPoiUiPrefab(uiNewspaper);
	}

	public GameObject LoadUINewspaper2()
	{
		return LoadPoiUiPrefab(uiNewspaper2);
	}

	public GameObject LoadUINewspaper3()
	{
		return LoadPoiUiPrefab(uiNewspaper3);
	}

	public GameObject LoadUINewspaper4()
	{
		return LoadPoiUiPrefab(uiNewspaper4);
	}

	public GameObject LoadUINewspaper5()
	{
		return LoadPoiUiPrefab(uiNewspaper5);
	}

	public GameObject LoadUINewspaper6()
	{
		return LoadPoiUiPrefab(uiNewspaper6);
	}

	public GameObject LoadUINewspaper7()
	{
		return LoadPoiUiPrefab(uiNewspaper7);
	}

	public GameObject LoadUINewspaper8()
	{
		return LoadPoiUiPrefab(uiNewspaper8);
	}

	public GameObject LoadUINewspaper9()
	{
		return LoadPoiUiPrefab(uiNewspaper9);
	}

	public GameObject LoadUINewspaper10()
	{
		return LoadPoiUiPrefab(uiNewspaper10);
	}

	public GameObject LoadUINewspaper11()
	{
		return LoadPoiUiPrefab(uiNewspaper11);
	}

	public GameObject LoadUINewspaper12()
	{
		return LoadPoiUiPrefab(uiNewspaper12);
	}

	public GameObject LoadUINewspaper13()
	{
		return LoadPoiUiPrefab(uiNewspaper13);
	}

	public GameObject LoadUILetter()
	{
		return LoadPoiUiPrefab(uiLetter);
	}

	public GameObject LoadUIEnhance()
	{
		return LoadPoiUiPrefab(uiEnhance);
	}

	public GameObject LoadUIImageMonitor()
	{
		return LoadPoiUiPrefab(uiImageMonitor);
	}
	public GameObject LoadUIHoustonDataMonitor()
	{
		return LoadPoiUiPrefab(uiHoustonDataMonitor);
	}


	public GameObject LoadUINewsClipping1()
	{
		return LoadPoiUiPrefab(uiNewsClipping1);
	}

	public GameObject LoadUINewsClipping2()
	{
		return LoadPoiUiPrefab(uiNewsClipping2);
	}

	public GameObject LoadUINewsClipping3()
	{
		return LoadPoiUiPrefab(uiNewsClipping3);
	}

	public GameObject LoadUINewsClipping4()
	{
		return LoadPoiUiPrefab(uiNewsClipping4);
	}

	public GameObject LoadUITsaMonitor()
	{
		return LoadPoiUiPrefab(uiTSAMonitor);
	}

	public GameObject LoadUIEvilCameraMonitor()
	{
		return LoadPoiUiPrefab(uiEvilCamMonitor);
	}

	public GameObject LoadUIPassportMonitor()
	{
		return LoadPoiUiPrefab(uiPassportMonitor);
	}

	public GameObject LoadUITutorialPoster()
	{
		return LoadPoiUiPrefab(uiTutPoster);
	}

	public GameObject LoadUIDevCommentary()
	{
		return LoadPoiUiPrefab(uiDevCommentary);
	}

	public GameObject LoadUIGeneral_4x3()
	{
		return LoadPoiUiPrefab(uiGeneral_4x3);
	}

	public GameObject LoadUIVacancyNotice()
	{
		return LoadPoiUiPrefab(uiVacancyNotice);
	}

	public GameObject LoadUIStickyNote()
	{
		return LoadPoiUiPrefab(uiStickyNote);
	}

	public GameObject LoadUIVoicemail()
	{
		return LoadPoiUiPrefab(uiVoicemail);
	}

	public GameObject LoadUIMBOnline_Part_1()
	{
		return LoadPoiUiPrefab(uiMBOnline_Part_1);
	}

	public GameObject LoadUIMBOnline_Part_2_criticism()
	{
		return LoadPoiUiPrefab(uiMBOnline_Part_2_criticism);
	}

	public GameObject LoadUIMBOnline_Part_2_contraband()
	{
		return LoadPoiUiPrefab(uiMBOnline_Part_2_contraband);
	}

	public GameObject LoadUIMBOnline_Part_2_contagion()
	{
		return LoadPoiUiPrefab(uiMBOnline_Part_2_contagion);
	}

	public GameObject LoadUIMBOnline_Part_3_criticism()
	{
		return LoadPoiUiPrefab(uiMBOnline_Part_3_criticism);
	}

	public GameObject LoadUIMBOnline_Part_3_contraband()
	{
		return LoadPoiUiPrefab(uiMBOnline_Part_3_contraband);
	}

	public GameObject LoadUIMBOnline_Part_3_contagion()
	{
		return LoadPoiUiPrefab(uiMBOnline_Part_3_contagion);
	}

	public GameObject LoadUIMBOnline_Part_4()
	{
		return LoadPoiUiPrefab(uiMBOnline_Part_4);
	}

	public GameObject LoadUIPhoto()
	{
		return LoadPoiUiPrefab(uiPhoto);
	}

	public GameObject LoadUIDevComUpsell()
	{
		return LoadPoiUiPrefab(uiDevComUpsell);
	}

	/// <summary>
	/// Registers this component as the singleton when it wakes, so later Instance calls skip the
	/// scene search. If a second WorldProperties wakes later, it replaces the reference.
	/// </summary>
	protected void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// The shader globals are written only here. Changing the textures or _HopeTetherDistance
	/// afterwards does not reach shaders unless ApplyGlobalShaderProps runs again.
	/// </summary>
	protected void Start()
	{
		ApplyGlobalShaderProps();
	}

	protected void OnDestroy()
	{
		// Only the registered component clears the reference, so destroying a duplicate does not
		// drop a singleton that is still live.
		if (instance != null && instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Global values set this way are visible to every shader that reads these property names as
	/// globals, so they do not need to be assigned material by material.
	/// </summary>
	void ApplyGlobalShaderProps()
	{
		Shader.SetGlobalTexture("_NetRampTex", networkRamp);
		Shader.SetGlobalTexture("_NetFovTex", networkFov);
		Shader.SetGlobalTexture("_NetBodyScanTex", netBodyScanTex);
		Shader.SetGlobalTexture("_NetWorldScanTex", netWorldScanTex);
		Shader.SetGlobalTexture("_NetPulseTex", netPulseTex);
		Shader.SetGlobalTexture("_NoiseTex", tex_noisea);
		Shader.SetGlobalTexture("_NetPattern", netPatternTex);
		// The int distance is passed as a float, so the default 15 reaches shaders as 15.0.
		Shader.SetGlobalFloat("_HopeTetherDistance", _HopeTetherDistance);
	}

	public GameObject LoadPoiUiPrefab(string poiPrefabName) 
	{
	    // Builds "<folder>/<name>" without a file extension, which is the form Resources.Load
	    // takes.
	    UnityEngine.Object poiPrefab = Resources.Load(string.Format("{0}/{1}", scannablePoiPath, poiPrefabName));
		// The `as GameObject` cast also turns an asset of another type into null. A null result
		// therefore means either no asset exists at that path or the asset there is not a
		// GameObject.
		if (poiPrefab != null)
		{
			return poiPrefab as GameObject;
		}
		else
		{
		    return null;
		}
	}

	/// <summary>
	/// Same lookup as LoadPoiUiPrefab, but rooted at loadUiPrefabPath. The tutorial, credits,
	/// inventory, pincode and dying-battery loaders use it.
	/// </summary>
	public GameObject LoadUiPrefab(string prefabName) 
	{
	    UnityEngine.Object uiPrefab = Resources.Load(string.Format("{0}/{1}", loadUiPrefabPath, prefabName));
		if (uiPrefab != null)
		{
			return uiPrefab as GameObject;
		}
		else
		{
		    return null;
		}
	}
}
