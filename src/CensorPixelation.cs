/*
 * Shows censorship by registering the censored renderer's mesh with the CensorFX component on the
 * main BioCamManager camera, which pixelates the screen area that the mesh covers. The constructor
 * turns off shadows and reflection probes on the renderer, takes its shared mesh, and finds a
 * collider or adds one for measuring screen size. The begin and visible hooks register the mesh,
 * while the end and hidden hooks unregister it. The registeredMeshToCensor flag records whether
 * this instance's add succeeded.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class CensorPixelation : CensorBase {
    private Renderer censorRenderer;

    private Mesh censorEffectMesh;

    private Collider collider;

    private bool registeredMeshToCensor;

    public CensorPixelation(VisibleState visibleState, Renderer renderer) : base(visibleState)
    {
        censorRenderer = renderer;
        this.registeredMeshToCensor = false;
        if (censorRenderer != null)
        {
            // Doesn't matter if the sprite gets the lighting
            censorRenderer.shadowCastingMode = ShadowCastingMode.Off;
            censorRenderer.receiveShadows = false;
            censorRenderer.reflectionProbeUsage = ReflectionProbeUsage.Off;

            MeshFilter filter = censorRenderer.GetComponent<MeshFilter>();
            if (filter != null)
            {
                censorEffectMesh = filter.sharedMesh;
            }
            
            collider = censorRenderer.GetComponent<Collider>();
            if (collider == null)
            {
                // The sphere collider is added as a permanent component on the renderer's object,
                // and its bounds give CensorFX the screen-size estimate.
                collider = censorRenderer.gameObject.AddComponent<SphereCollider>();
            }
        }
    }

    // Implementations!
    protected override void BeginCensorship()
    {
        RegisterCensorMeshToDraw();
    }

    protected override void EndCensorship()
    {
        UnregisterCensorMeshToDraw();
    }

    protected override void RespondToCensoredObjectVisible()
    {
        RegisterCensorMeshToDraw();
    }

    protected override void RespondToCensoredObjectHidden()
    {
        UnregisterCensorMeshToDraw();
    }

    protected override void HandleRemoveRefs()
    {
        // The base class has already called DisableCensorship, which unregisters through
        // censorRenderer.transform, before this clears the renderer.
        censorRenderer = null;
        censorEffectMesh = null;
    }

    
    /**************************************************************
    * Register the meshes to get censored
    **************************************************************/
    
    private static CensorFX GetCensorFX()
    {
        CensorFX censorFXScript;
        // Returns null when the manager, its main camera or the component is missing. In that case
        // registering and unregistering do nothing and leave the flag unchanged.
        if(BioCamManager.Instance != null)
        {
            var bioCam = BioCamManager.Instance.MainCamera;
            if(bioCam != null)
            {
                censorFXScript = bioCam.GetComponent<CensorFX>();
            }
            else
            {
                censorFXScript = null;
            }
                
        }
        else
        {
            censorFXScript = null;
        }
        return censorFXScript;
    }

    private void RegisterCensorMeshToDraw()
    {
        var censorFXScript = GetCensorFX();
        
        if(censorFXScript != null)
        {
            if (!registeredMeshToCensor)
            {
                // AddCensorMeshToRender returns false when the mesh, transform or collider is
                // null, or when the transform is already listed. The flag then stays false and the
                // add is retried on the next begin or visible call.
                registeredMeshToCensor = censorFXScript.AddCensorMeshToRender(censorRenderer.transform, censorEffectMesh, collider);	// Collider to check screen distance and angle (if it gets within the mesh, etc.).
            }
        }
    }

    private void UnregisterCensorMeshToDraw()
    {
        var censorFXScript = GetCensorFX();
        if(censorFXScript != null && registeredMeshToCensor)
        {
            // Removal is keyed on the transform alone, and the flag is cleared whether or not an
            // entry was found.
            censorFXScript.RemoveCensorMeshToRender(censorRenderer.transform);
            registeredMeshToCensor = false;
        }
    }


}
