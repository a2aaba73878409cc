/*
 * Shows a 3D marker just in front of the actor while the BMI ability effect is on. TurnOnFX takes
 * the marker template from WorldProperties on first use and spawns a copy; TurnOffFX and OnDestroy
 * remove that copy through SafeDestroy.
 */
using UnityEngine;

public class BMIAbilityFX : BaseNPCFX
{
    private GameObject pointIndicator3DTemplate ;
    private GameObject pointIndicatorCopy ;
    
    public BMIAbilityFX()
        : base() {}

    protected override void Awake ()
    {
        //  Call the base Awake
        base.Awake() ;

        //  Initialize our stuff
        requiredAbility = AbilityType.BMI ;
        pointIndicator3DTemplate = null ;
        pointIndicatorCopy = null ;
    }
    
    protected override void OnDestroy ()
    {
        pointIndicator3DTemplate = null ;
        SafeDestroy(ref pointIndicatorCopy) ;

        base.OnDestroy() ;
    }

    protected override void TurnOnFX ()
    {
        if (Actor != null)
        {
            LazyInitIndicatorTemplate() ;
            // The copy is placed 0.2 units along the actor's facing direction, with no rotation.
            pointIndicatorCopy = Instantiate(pointIndicator3DTemplate, Actor.transform.position + Actor.transform.forward * 0.2f, Quaternion.identity) as GameObject ; 
        }
    }

    protected override void TurnOffFX ()
    {
        SafeDestroy(ref pointIndicatorCopy) ;
    }

    private void LazyInitIndicatorTemplate()
    {
        // The template is looked up only while it is still unset, so once found it is reused.
        if (pointIndicator3DTemplate == null && WorldProperties.Instance != null && WorldProperties.Instance.BMIMarker != null)
        {
            pointIndicator3DTemplate = WorldProperties.Instance.BMIMarker ;
        }
    }

    /// <summary>
    /// Taking the field by ref lets this clear the caller's reference, so it no longer points at a
    /// destroyed object.
    /// </summary>
    private static void SafeDestroy(ref GameObject gameObjectRef)
    {
        if (gameObjectRef != null)
        {
            Destroy(gameObjectRef) ;
        }
        
        gameObjectRef = null ;
    }
}
