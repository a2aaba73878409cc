/*
 * Shows censorship as an animated NGUI sprite placed on the network bar's UI panel and anchored on
 * screen to the censored object, without changing how that object renders. The constructor builds
 * the whole sprite hierarchy once, under a single parent object. The base class's begin, end,
 * visible and hidden hooks only switch that parent on or off, and the remove-refs hook destroys
 * it. If any prerequisite is missing at construction, no parent is created and every hook does
 * nothing.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class CensorAnimatedSprite : CensorBase {
    private const string SPRITE_ANIMATION_PREFIX = "CensorStatic";
    private const string SPRITE_NAME = "CensorStatic0";
    private const int MIN_SIZE = 24;
    private const int SPRITE_DEPTH = -3;
    private const int ANIMATION_FRAMERATE = 15;
    private const float SPHERE_MODEL_RADIUS = 0.5f;
    private GameObject spriteParent;

    // Constructor must only get called after VisibleState may have been
    // initialized.
    public CensorAnimatedSprite(VisibleState visibleState, Renderer censorRenderer) 
        : base(visibleState)
    {
        // When any of these is null, spriteParent stays null, so the later null checks turn every
        // hook into a no-op.
        if (UINetworkBar.Instance != null && 
            UINetworkBar.Instance.uiPanel != null &&
            visibleState != null &&
            censorRenderer != null)
        {
            // Doesn't matter if the sprite gets the lighting
            censorRenderer.shadowCastingMode = ShadowCastingMode.Off;
            censorRenderer.receiveShadows = false;
            censorRenderer.reflectionProbeUsage = ReflectionProbeUsage.Off;

            // This parent is the single object that the hooks toggle and destroy. The sprite is
            // reparented under it so that one SetActive call shows or hides the sprite and its
            // animation together.
            spriteParent = new GameObject("CensorSpriteParent");
            spriteParent.transform.parent = UINetworkBar.Instance.uiPanel.transform;

            UISprite uiSprite = NGUITools.AddSprite(UINetworkBar.Instance.gameObject, UINetworkBar.Instance.uiAtlas, SPRITE_NAME);
            uiSprite.transform.parent = spriteParent.transform;
            NGUITools.MakePixelPerfect(uiSprite.transform);
            uiSprite.name = "CensorSprite";
            uiSprite.depth = SPRITE_DEPTH;

            UISpriteAnimation anim = uiSprite.cachedGameObject.AddComponent<UISpriteAnimation>();
            anim.namePrefix = SPRITE_ANIMATION_PREFIX;
            anim.framesPerSecond = ANIMATION_FRAMERATE;

            UIAnchorToWorldObject anchorScript = spriteParent.AddComponent<UIAnchorToWorldObject>();
            anchorScript.TargetTransform = visibleState.transform;
            anchorScript.Widget = uiSprite;
            Vector3 lossyScale = censorRenderer.transform.lossyScale;
            // The renderer is assumed to be a sphere model of radius 0.5, so the largest world
            // scale axis gives an approximate half width. For example, a lossyScale of (2, 1, 3)
            // gives 3 * 0.5 = 1.5.
            float approxHalfWidth = Mathf.Max(lossyScale.x, lossyScale.y, lossyScale.z) * SPHERE_MODEL_RADIUS;
            anchorScript.ScaleWithDistance(MIN_SIZE, approxHalfWidth);
        }
    }
    
    protected override void BeginCensorship()
    {
        SetActiveStatus(true);
    }

    protected override void EndCensorship()
    {
        if (spriteParent != null)
        {
            SetActiveStatus(false);
        }
    }

    protected override void RespondToCensoredObjectVisible()
    {
        SetActiveStatus(true);
    }

    protected override void RespondToCensoredObjectHidden()
    {
        SetActiveStatus(false);
    }

    protected override void HandleRemoveRefs()
    {
        if (spriteParent != null)
        {
            // Destroying the parent also removes the sprite, its animation and the anchor, because
            // all of them live under it.
            UnityEngine.Object.Destroy(spriteParent);
        }
        spriteParent = null;
    }
    
	private void SetActiveStatus(bool shouldBeActive)
	{
		// SetActive is called only when the state actually differs, because the visible and hidden
		// hooks can fire repeatedly with the same result.
		if (spriteParent != null && spriteParent.activeSelf != shouldBeActive)
		{
			spriteParent.SetActive(shouldBeActive);
		}
	}
}
