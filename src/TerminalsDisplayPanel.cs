/*
 * Drives one ability panel of the terminals screen, taking its data from the ability manager's
 * list at this panel's id. The panel switches between a list view and a zoom view. The list view
 * fades the panel in and plays the small video. The zoom view, shown only on the panel whose id
 * matches the current ability, plays the full video. When the application regains focus, the video
 * for whichever view is active is restarted.
 */
using UnityEngine;

public class TerminalsDisplayPanel : MonoBehaviour {


	[SerializeField]
	private Transform listView;
	[SerializeField]
	private Transform zoomView;

	[SerializeField]
	private Transform iconList;
	[SerializeField]
	private Transform iconZoom;
	[SerializeField]
	private Transform title;
	[SerializeField]
	private Transform button;

	[SerializeField]
	private Transform FMV;
	[SerializeField]
	private UILabel boughtTextListView;

	[SerializeField]
	private TerminalsAbilityManager terminalsAbilityManager;

	private UIPanel uiPanel;
    
    private string moviePath;
    private string smallMoviePath;

	private bool isFirstZoomOut;
	private bool isVisible = true;
	
	public int id { get; private set; }

	void Awake()
	{
		uiPanel = GetComponent<UIPanel> ();
	}

	void Start () {
        
        isFirstZoomOut = true;
        // The id is the last character of the object's name, e.g. "Panel3" gives 3, so only ids 0
        // to 9 work and a name ending in a non-digit makes int.Parse throw.
        id = int.Parse (gameObject.name.Substring(gameObject.name.Length - 1));

        //Init setting
        listView.gameObject.SetActive(false);
		zoomView.gameObject.SetActive(false);

        button.gameObject.SetActive (false);

        // The id also indexes AbilitysList, so the list needs at least id + 1 entries.
        if (terminalsAbilityManager.AbilitysList[id].Valid)
        {
            //Set display apperance by id
            iconList.GetComponent<UISprite>().spriteName = terminalsAbilityManager.AbilitysList[id].ImageName;
            iconZoom.GetComponent<UISprite>().spriteName = terminalsAbilityManager.AbilitysList[id].ImageName;
            title.GetComponent<UILabel>().text = terminalsAbilityManager.AbilitysList[id].FriendlyName;
            if(FMV != null)
            {
                FMV.gameObject.SetActive(false);
                moviePath = terminalsAbilityManager.AbilitysList[id].VideoName;
                smallMoviePath = terminalsAbilityManager.AbilitysList[id].SmallVideoName;
            }
            boughtTextListView.text = HardcodedLocalizedTextManager.getLocalizedString("TerminalsDisplayPanel99190568");
        }
        else
        {
            // An invalid ability leaves isVisible false, which keeps the button hidden in
            // ShowListView, and its video renderer stays off.
            isVisible = false;
            //Hide
            if(FMV != null)
            {
                FMV.GetComponent<Renderer> ().enabled = false;
            }
            iconList.gameObject.SetActive(false);
        }

	}

    /// <summary>
    /// Adds a CriManaPlayer if none exists, then stops it and drops its texture before each switch.
    /// A null or empty path leaves the player stopped.
    /// </summary>
    void PlayMovie( string moviePath )
    {
        if (FMV != null)
        {
            FMV.gameObject.SetActive(true);

            CriManaPlayer manaPlayer = FMV.GetComponent<CriManaPlayer>();
            if(manaPlayer == null)
            {
                manaPlayer = FMV.gameObject.AddComponent<CriManaPlayer>();
            }

            if (manaPlayer != null)
            {
                manaPlayer.Stop();
                manaPlayer.DestroyTexture();
                if (!string.IsNullOrEmpty(moviePath))
                {
                    manaPlayer.moviePath = moviePath;
                    manaPlayer.Play();
                }
            }
        }
    }

    void StopMovie()
    {
        if (FMV != null)
        {
            FMV.gameObject.SetActive(true);

            CriManaPlayer manaPlayer = FMV.GetComponent<CriManaPlayer>();
            if (manaPlayer != null)
            {
                manaPlayer.Stop();
            }
        }
    }
    
	void ShowListView()
	{
		listView.gameObject.SetActive(true);
		zoomView.gameObject.SetActive (false);
		// The panel starts transparent and the tween feeds 0 to 1 into Showing over one unscaled
		// second, then calls MoveDisplayComplete.
		uiPanel.alpha = 0;

		iTween.ValueTo(gameObject, iTween.Hash(
			"from" ,0f,
			"to", 1f,
			"time", 1f,
			"delay", 0f,
			"ignoretimescale",true,
			"onupdate", "Showing",
			"easetype", iTween.EaseType.easeInQuad,
			"oncomplete", "MoveDisplayComplete") );

		if (isVisible) {
			button.gameObject.SetActive(true);
		}
		// The bought label is shown only for abilities already unlocked.
		boughtTextListView.gameObject.SetActive (terminalsAbilityManager.AbilitysList [id].Unlocked);
        
        PlayMovie(smallMoviePath);
	}

    void Showing(float val)
    {
		uiPanel.alpha = val;
    }
    
	void MoveDisplayComplete()
	{
		// Because Start sets isFirstZoomOut, the voice line plays after this panel's first
		// list-view fade and not again.
		if(TerminalsStateController.Instance != null && isFirstZoomOut)
		{
			TerminalsStateController.Instance.PlayDataBrokerDialog("VO_CH1_Data_Broker_PlayerEnter6Screen");
			isFirstZoomOut = false;
		}
	}

	void HideOnZoomOut()
	{
        if(TerminalsAbilityManager.currentAbility != null && id == TerminalsAbilityManager.currentAbility.id)
        {
            StopMovie();	
        }
	}

	void HideOnZoom()
	{
		// Unlike HideOnZoomOut, this and ShowZoomView read currentAbility without a null check, so
		// it must be set before they run.
		if(id != TerminalsAbilityManager.currentAbility.id)
		{
            StopMovie();
        }
	}

	void ShowZoomView()
	{		
		// Only the selected panel swaps to its zoom view; the other panels keep their current
		// view.
		if(id == TerminalsAbilityManager.currentAbility.id )
		{
            listView.gameObject.SetActive(false);
            zoomView.gameObject.SetActive(true);			
			PlayMovie (moviePath);
		}
	}

    void OnApplicationFocus(bool focusStatus)
    {
        // Losing focus does nothing; only regaining it restarts the video that matches the active
        // view.
        if (listView.gameObject.activeSelf && focusStatus)
        {
            PlayMovie(smallMoviePath);
        }
        else if (zoomView.gameObject.activeSelf && focusStatus)
        {
            PlayMovie(moviePath);
        }
    }
}
