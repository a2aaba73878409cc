/*
 * Runs the intro screen as a four-step state machine: a triangle panel fades in, the network panel
 * appears after a timed delay, a network button call starts the logo animation, and a tap then
 * fades the logos out and asks IntroSpawner to build the main menu. ChangeContent is the single
 * place that sets the state and toggles panels. Fades are iTween value tweens whose callbacks are
 * given by method name, so those private methods must keep their names.
 */
using UnityEngine;

public class UIRepubliqueScreenIntro : MonoBehaviour
{
    /// <summary>
    /// Steps in display order: Update leaves TriangleIntro, NetworkButtonTapped enters
    /// RequestLogoTap, and a tap in RequestLogoTap enters TransitionToMainMenu.
    /// </summary>
    public enum Content
    {
        TriangleIntro,
        RequestNetworkTap,
        RequestLogoTap,
        TransitionToMainMenu
    }

    /// <summary>
    /// Durations in seconds for the final fade-out and the opening fade-in; both tweens ignore time
    /// scale.
    /// </summary>
    private const float fadeOutToMainMenuTime = 2.0f;
    private const float fadeInInitialScreen = 3.0f;

    //Time until triangle intro exits
    [SerializeField] private float timeToDisplayTriangleIntro = 2.5f;

    //Local variables
    private float timerOnTriangleIntro = 0;


    //Handled references 
    [SerializeField] private UIPanel networkPanel = null;
	[SerializeField] private UIPanel trianglePanel = null;
    [SerializeField] private GameObject handAnchorObj = null;
    [SerializeField] private UIAnchor animationAnchor;
    [SerializeField] private UIMainMenuIntroBackground uiMainMenuIntroBackground;
    [SerializeField] private UIPanel handTap = null;
    [SerializeField] private UIPanel logoPyramid = null;
    [SerializeField] private UIPanel logoPyramidFixed = null;
    [SerializeField] private UIPanel logoRepublique = null;
    [SerializeField] private ParticleSystem ringParticle = null;

    private Content current = Content.TriangleIntro;

    /// <summary>
    /// The tap handler is attached only while enabled and removed in OnDisable, so a disabled
    /// screen receives no taps.
    /// </summary>
    private void OnEnable()
    {
        FingerGestures.OnTap += this.OnTap;
    }

    private void OnDisable()
    {
        FingerGestures.OnTap -= this.OnTap;
    }

    private void Start()
    {
        timerOnTriangleIntro = 0;
        ChangeContent(Content.TriangleIntro);
    }

    /// <summary>
    /// Counts scaled deltaTime, unlike the fades, so a zero time scale holds the triangle screen;
    /// past timeToDisplayTriangleIntro (2.5 s by default) the network panel appears.
    /// </summary>
    private void Update()
    {
        if(current == Content.TriangleIntro)
        {
            timerOnTriangleIntro += Time.deltaTime;

            if(timerOnTriangleIntro > timeToDisplayTriangleIntro)
            {
                ChangeContent(Content.RequestNetworkTap);
            }
        }
    }
    
    /// <summary>
    /// Public entry that starts the logo step from any current state.
    /// </summary>
    public void NetworkButtonTapped()
    {
        ChangeContent(Content.RequestLogoTap);
        
    }

    /// <summary>
    /// The tap position is ignored; only the first tap in RequestLogoTap acts, since the state then
    /// changes.
    /// </summary>
    private void OnTap(Vector2 fingerPos)
    {
        if (current == Content.RequestLogoTap) {
            ChangeContent(Content.TransitionToMainMenu);
        }
    }

    /// <summary>
    /// Sets the state first, then applies its panel setup; TransitionToMainMenu changes no
    /// activation and only starts the fade-out.
    /// </summary>
    private void ChangeContent(Content next)
    {
        current = next;
        if (current == Content.TriangleIntro)
        {
            trianglePanel.gameObject.SetActive(true);
            networkPanel.gameObject.SetActive(false);
            animationAnchor.gameObject.SetActive(false);
            handAnchorObj.gameObject.SetActive(false);

            FadeInInitialScreen();
            
        }
        else if (current == Content.RequestNetworkTap)
        {
            trianglePanel.gameObject.SetActive(true);
            networkPanel.gameObject.SetActive(true);
            animationAnchor.gameObject.SetActive(false);
            handAnchorObj.SetActive(false);
        }
        else if (current == Content.RequestLogoTap)
        {
            trianglePanel.gameObject.SetActive(false);
            networkPanel.gameObject.SetActive(true);
            animationAnchor.gameObject.SetActive(true);
            handAnchorObj.SetActive(false);
            PlayLogoAnimation();
        }
        else if (current == Content.TransitionToMainMenu) {
            FadeOutPanels();
        }
    }


    #region animation

    private void FadeInInitialScreen()
    {
        trianglePanel.alpha = 0;
        // Removes an iTween already on this object before starting another, so two tweens do not
        // write the same alphas; tweens on other objects stay.
        iTween oldItween = GetComponent<iTween>();
        if (oldItween != null)
        {
            Destroy(oldItween);
        }
        // Runs 0 to 1 over three seconds, feeding each value to ChangingAlpha.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, 
                                                "to", 1, 
                                                "time", fadeInInitialScreen, 
                                                "delay", 0, 
                                                "onupdate", "ChangingAlpha", 
                                                "ignoretimescale", true, 
                                                "easetype", iTween.EaseType.easeOutQuad));
    }


    private void FadeOutPanels()
    {
        iTween oldItween = GetComponent<iTween>();
        if (oldItween != null)
        {
            Destroy(oldItween);
        }
        // On completion, OnComplete hands over to the main menu; the fade covers the fixed
        // pyramid, the logo text and the network panel.
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, 
                                                "to", 0, 
                                                "time", fadeOutToMainMenuTime, 
                                                "delay", 0, 
                                                "onupdate", "ChangingAlphaFinalFade", 
                                                "oncomplete", "OnComplete", 
                                                "ignoretimescale", true, 
                                                "easetype", iTween.EaseType.easeOutQuad));
    }


    private void ChangingAlpha(float val)
    {
        trianglePanel.alpha = val;
		networkPanel.alpha = val;
    }

    private void ChangingAlphaFinalFade(float val)
    {
        logoPyramidFixed.alpha = val;
		logoRepublique.alpha = val;
        networkPanel.alpha = val;
    }

    /// <summary>
    /// Over 0.2 s the pyramid moves up to local y 60 and the text down to -90; after 0.5 s, three
    /// 0.5 s tweens fade the hand in and swap the moving pyramid for the fixed one by 1.0 s. The
    /// tweens live on the animated objects, but onupdatetarget routes their callbacks here.
    /// </summary>
    private void PlayLogoAnimation()
    {
        iTween.MoveTo(logoPyramid.gameObject,
                      iTween.Hash("y", 60, "islocal", true, "time", 0.2,"easetype", iTween.EaseType.easeOutBack));

        iTween.MoveTo(logoRepublique.gameObject,
          iTween.Hash("y", -90, "islocal", true, "time", 0.2, "easetype", iTween.EaseType.easeOutBack));

        //Hand tap fade-in
        handTap.alpha = 0;
        iTween.ValueTo(handTap.gameObject,
                       iTween.Hash("from", 0, 
                                   "to", 1,
                                   "time", 0.5f,
                                   "delay", 0.5f,
                                   "onupdate", "RequestTapMotionUpdate",
                                   "onupdatetarget", this.gameObject,
                                   "oncomplete", "OnRequestTapComplete",
                                   "oncompletetarget", this.gameObject,
                                   "easetype", iTween.EaseType.linear));

        //Pyramid logo fadeout
        iTween.ValueTo(logoPyramid.gameObject,
                       iTween.Hash("from", 1, 
                                   "to", 0,
                                   "time", 0.5f,
                                   "delay", 0.5f,
                                   "onupdate", "LogoPyramidUpdate",
                                   "onupdatetarget" , this.gameObject,
                                   "easetype", iTween.EaseType.linear));

        iTween.ValueTo(logoPyramidFixed.gameObject,
          iTween.Hash("from", 0,
                      "to", 1,
                      "time", 0.5f,
                      "delay", 0.5f,
                      "onupdate", "LogoFixedPyramidUpdate",
                      "onupdatetarget", this.gameObject,
                      "easetype", iTween.EaseType.linear));

        //Background animation
        uiMainMenuIntroBackground.Play();
    }

    private void RequestTapMotionUpdate(float val)
    {
        handTap.alpha = val;
    }

    /// <summary>
    /// Runs when the hand fade-in ends, about one second after the logo animation starts.
    /// </summary>
    private void OnRequestTapComplete()
    {
        //Start ring particle system here
        ringParticle.gameObject.SetActive(true);
        ringParticle.Play();

    }

    /// <summary>
    /// Without an IntroSpawner instance, the finished fade leaves the screen at zero alpha and
    /// nothing follows.
    /// </summary>
    private void OnComplete()
    {
        //Start main menu (INIT) here
        if(IntroSpawner.Instance != null)
        {
            IntroSpawner.Instance.InitializeMainMenu();
        }
    }

    private void LogoPyramidUpdate(float val)
    {
        logoPyramid.alpha = val;
    }

    private void LogoFixedPyramidUpdate(float val)
    {
        logoPyramidFixed.alpha = val;
    }
    #endregion
}
