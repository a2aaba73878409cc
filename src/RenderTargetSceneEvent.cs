/*
 * Spawns a Resources prefab carrying a RenderTargetScene and has it render the game to a texture.
 * Stopping, or destroying this component, makes it render back to the screen, destroys the copy
 * and unloads unused assets. The scene reference is the shared state: StartEvent sets it, and
 * RevertToScreenAndDestroy both uses and clears it.
 */
using UnityEngine;

public class RenderTargetSceneEvent : DynamicEvent {
    [SerializeField, HideInInspector]
    private string prefabPath;

    [SerializeField]
    private Vector3 position;

    [SerializeField]
    private Vector3 eulerAngles;

    private RenderTargetScene sceneToRenderOnCopy;

    public string PrefabPath {
        get {
            return prefabPath;
        }
    }

    public override void StartEvent() {
        if( string.IsNullOrEmpty( prefabPath ) == false ) {
            GameObject prefab = Resources.Load( prefabPath ) as GameObject;

            if( prefab != null ) {
                // Instantiated in world space at the stored position and rotation, with no parent.
                GameObject myInstance = Instantiate( prefab, position, Quaternion.Euler( eulerAngles ) ) as GameObject;
                if( myInstance != null ) {
                    sceneToRenderOnCopy = myInstance.GetComponent<RenderTargetScene>();
                    if( sceneToRenderOnCopy != null ) {
                        sceneToRenderOnCopy.RenderGameToTexture( RepubliqueCameraParameterModifiers.GetParameterModifiersForCameras( true, true, true, true ) );
                    }
                }
            }
        }
    }

    public override void StopEvent() {
        // A null reference means no start succeeded or a revert has already run, so this only
        // logs.
        if( sceneToRenderOnCopy != null ) {
            RevertToScreenAndDestroy();
        }
        else {
            Debug.LogError( "[RenderTargetSceneEvent] StopEvent should not be called before StartEvent.", this );
        }
    }

    private void RevertToScreenAndDestroy() {
        sceneToRenderOnCopy.RenderGameToScreen();
        GameObject.Destroy( sceneToRenderOnCopy.gameObject );
        // Cleared so that OnDestroy after a stop does not revert a second time.
        sceneToRenderOnCopy = null;
        Resources.UnloadUnusedAssets();
    }

    private void OnDestroy() {
        if( sceneToRenderOnCopy != null ) {
            RevertToScreenAndDestroy();
        }

        sceneToRenderOnCopy = null;
    }
}
