using UnityEngine;

/// <summary>
/// Puts one cone mesh under the actor's sensors transform. Its width and height follow the actor's
/// horizontal and vertical FOV, and it hides while sight distance is zero. Used only for actors
/// with the Iris ability.
/// </summary>
public class VisionConeFX : BaseNPCFX
{
    // Cone fx things
    private const float MODEL_CONE_CIRCLE_RADIUS = 0.5f;
    private const float MODEL_CONE_LENGTH = 1.0f;
    private const float WORLD_VISION_CONE_LENGTH = 0.75f;
    /// <summary>
    /// 0.75 / 1.0, so the cone's z scale is 0.75 and the 1 m mesh shows 0.75 m long.
    /// </summary>
    private const float MODEL_TO_WORLD_SCALE_LENGTH = WORLD_VISION_CONE_LENGTH / MODEL_CONE_LENGTH; // The length of the cone mesh is 1 m.
    private const float MODEL_TAN_THETA = 0.6666667f;
    private const int CONE_CIRCLE_VERT_COUNT = 20;

    // This is how the object should be horizontally oriented on the head of the player.
    private const float CONE_LOCAL_Y_OFFSET = 0.05064283f;
    private const float CONE_LOCAL_Z_OFFSET = 0.05788613f;


    // Cone fx fields
    private Material visionConeMaterial;
    private Material materialCopy;
    private GameObject visionCone;

    #region Monobehaviour Methods
    protected override void Awake()
    {
        // This "fx" requires the NPC to have a certain ability.
        base.Awake();
        // Set after base.Awake so the base setup cannot overwrite it.
        requiredAbility = AbilityType.Iris;

        // Load independent resources.  Anything that requries references to outside the hierarchy of this object needs to go in OnSpawned, otherwise this would get called at build time.
        if(WorldProperties.Instance.mat_Iris != null)
        {
            visionConeMaterial = WorldProperties.Instance.mat_Iris;
        }

        // Init to Defaults
        materialCopy = null;
        visionCone = null;
    }

    protected override void OnDestroy()
    {
        // The cone and its material copy go first. Then the handlers leave the actor so no later
        // FOV or sight event reaches a destroyed object.
        DeleteVisionCone();

        if (Actor != null)
        {
            Actor.HorizontalFOVChanged -= UpdateScaleForHorizontalFOV;
            Actor.VerticalFOVChanged -= UpdateScaleForVerticalFOV;
            Actor.SightDistanceChanged -= SetActiveBasedOnSightDistance;
        }

        visionConeMaterial = null;

        base.OnDestroy();
    }
    #endregion



    #region Private Methods
    /// <summary>
    /// Moves the three subscriptions from the old actor to the new one, so the handlers only ever
    /// follow the current actor. Either actor may be null.
    /// </summary>
    protected override void HandleNewActorSet(Actor newActor, Actor oldActor)
    {
        if (oldActor != null)
        {
            oldActor.HorizontalFOVChanged -= UpdateScaleForHorizontalFOV;
            oldActor.VerticalFOVChanged -= UpdateScaleForVerticalFOV;
            oldActor.SightDistanceChanged -= SetActiveBasedOnSightDistance;
        }

        if (newActor != null)
        {
            newActor.HorizontalFOVChanged += UpdateScaleForHorizontalFOV;
            newActor.VerticalFOVChanged += UpdateScaleForVerticalFOV;
            newActor.SightDistanceChanged += SetActiveBasedOnSightDistance;
        }
    }

    protected override void TurnOnFX()
    {
        InitVisionCone();

        if (Actor != null)
        {
            // Applies the current sight distance at once instead of waiting for the next change
            // event.
            SetActiveBasedOnSightDistance(Actor.CurrentSightDistance);
        }
    }

    protected override void TurnOffFX()
    {
        DeleteVisionCone();
    }
    #endregion


    #region Static Methods
    /// <summary>
    /// Every cone shares one mesh stored on WorldProperties, built on first request. Per-cone shape
    /// therefore comes only from the transform scale, never from editing the mesh. Returns null
    /// without WorldProperties.
    /// </summary>
    private static Mesh RetrieveOrCreateVisionConeMesh()
    {
        // Get object from the world props since there is only 1 ever and they are all the same.  Create it if required.
        // This reduces load time since we won't have 100 of these objects being generated.
        if (WorldProperties.Instance != null)
        {
            if(WorldProperties.Instance.VisionConeMesh == null)
            {                
                WorldProperties.Instance.VisionConeMesh = CreateConeMesh(MODEL_CONE_LENGTH, MODEL_CONE_CIRCLE_RADIUS, CONE_CIRCLE_VERT_COUNT);
            }

            return WorldProperties.Instance.VisionConeMesh;
        }

        return null;
    }

    /// <summary>
    /// Calling this repeatedly is harmless. It does nothing while a cone exists or no actor is set.
    /// </summary>
    private void InitVisionCone()
    {
        // Only create the object if it doesn't exist and we are part of the scenegraph
        if (visionCone == null && Actor != null)
        {
            visionCone = new GameObject(Actor.name + "_VisionCone");

            MeshFilter meshFilter = visionCone.AddComponent<MeshFilter>();
            MeshRenderer meshRenderer = visionCone.AddComponent<MeshRenderer>();


            // Yay!  Render queues!  Make dynamic material copy
            materialCopy = new Material(visionConeMaterial);

            // This has to be sharedMaterial instead of material because if we are running in editor, directly accessing
            // the material will force it to duplicate.  This material is being destroyed during playmode.
            meshRenderer.sharedMaterial = materialCopy;
            meshFilter.sharedMesh = RetrieveOrCreateVisionConeMesh();

            // Parented first so the position, rotation and scale below are local to the sensors
            // transform.
            visionCone.transform.parent = Actor.SensorsTransform;
            visionCone.transform.localPosition = new Vector3(0.0f, CONE_LOCAL_Y_OFFSET, CONE_LOCAL_Z_OFFSET);
            visionCone.transform.localRotation = Quaternion.identity;
            visionCone.transform.localScale = new Vector3(1.0f, 1.0f, MODEL_TO_WORLD_SCALE_LENGTH);

            // Runs after localScale is set, because both handlers keep the z scale they read and
            // only replace x or y.
            UpdateScaleForHorizontalFOV(Actor.CurrentHorizontalFOV);
            UpdateScaleForVerticalFOV(Actor.CurrentVerticalFOV);

            visionCone.layer = LayerMask.NameToLayer("Visible");

            effectMaterialsToChangeColorWithActor.Add(materialCopy);
        }
    }

    /// <summary>
    /// The material leaves the colour list before it is destroyed. The fields are cleared even when
    /// no cone exists, so repeated calls are harmless.
    /// </summary>
    private void DeleteVisionCone()
    {
        // Delete object
        if (visionCone != null)
        {
            if (materialCopy != null)
            {
                effectMaterialsToChangeColorWithActor.Remove(materialCopy);
                Object.Destroy(materialCopy);
            }

            materialCopy = null;

            Object.Destroy(visionCone);
        }

        visionCone = null;
    }


    private void UpdateScaleForHorizontalFOV(float newFOV)
    {
        if (visionCone != null)
        {
            // Convert the field of view (in degrees) into
            // something that will map to offsets to the model's vertices.
            float halfAngleOfFOV = newFOV / 2.0f;

            // Modify the x,y for the object vertex scale to create the vision cone starting at the center.
            Vector3 localScale = visionCone.transform.localScale;

            // Example: 90° FOV gives tan 45° = 1, so x = 1 / 0.6666667 = 1.5. The FOV must stay
            // below 180°, where the tangent blows up.
            localScale.x = Mathf.Tan(halfAngleOfFOV * Mathf.Deg2Rad) / MODEL_TAN_THETA;

            visionCone.transform.localScale = localScale;
        }
    }

    private void UpdateScaleForVerticalFOV(float newFOV)
    {
        if (visionCone != null)
        {
            // Convert the field of view (in degrees) into
            // something that will map to offsets to the model's vertices.
            float halfAngleOfFOV = newFOV / 2.0f;

            // Modify the x,y for the object vertex scale to create the vision cone starting at the center.
            Vector3 localScale = visionCone.transform.localScale;

            // Same mapping as the horizontal case, applied to y only.
            localScale.y = Mathf.Tan(halfAngleOfFOV * Mathf.Deg2Rad) / MODEL_TAN_THETA;

            visionCone.transform.localScale = localScale;
        }
    }

    private void SetActiveBasedOnSightDistance(float newSightDistance)
    {
        if (visionCone != null)
        {
            // Approximately lets values within float tolerance of zero count as zero.
            if(Mathf.Approximately(newSightDistance, 0.0f))
            {
                visionCone.SetActive(false);
            }
            else
            {
                visionCone.SetActive(true);
            }
        }
    }



    /* This requires the model to conform to what is described below for the cone shape.
     * 
     * createSphere modified to create a pyramid shape.
     * It also is parameterized by the dimensions for your cone / pyramid.
     * The pyramid is rotated about the y axis (Y-up)
     * The origin is at the top point of the cone from which the vertices of the circle are spaced out (for additively calculating the world positions.)
     */
    static Mesh CreateConeMesh(float length, float radius, int circleVertCount)
    {
        Mesh mesh = new Mesh();

        //Calculate Vertices
        Vector3[] VertArray = new Vector3[2 + circleVertCount];


        VertArray[0] = Vector3.zero;
        VertArray[1] = new Vector3(0.0f, 0.0f, length);

        // circleVertCount must be positive. 20 gives 18° between ring vertices.
        float angleIncrement = (2.0f * Mathf.PI) / circleVertCount;
        {
            int uaa;
            for (uaa = 0; uaa < circleVertCount; ++uaa)
            {
                float angle = angleIncrement * uaa;

                float x = radius * Mathf.Cos(angle);
                float y = radius * Mathf.Sin(angle);

                VertArray[2 + uaa] = new Vector3(x, y, length);
            }
        }


        //Calculate Triangle indices
        int numTris = circleVertCount * 2;
        int[] TriArray = new int[numTris * 3];

        for (int i = 0; i < circleVertCount; ++i)
        {
            int wtf = 2 + i;
            // The modulo wraps the last ring vertex back to the first, e.g. i = 19 pairs index 21
            // with index 2.
            int wtf2 = 2 + (i + 1) % circleVertCount;

            int globalIndex = i * 6;

            TriArray[globalIndex] = wtf2;
            TriArray[globalIndex + 1] = wtf;
            TriArray[globalIndex + 2] = 0;

            // The cap triangle lists the ring pair in the reverse order of the side triangle,
            // since it faces the other way.
            TriArray[globalIndex + 3] = wtf;
            TriArray[globalIndex + 4] = wtf2;
            TriArray[globalIndex + 5] = 1;
        } 

        //Calculate U V
        Vector2[] uvArray = new Vector2[VertArray.Length];
        // Only V varies: 1 at the apex and 0 on the base, giving a gradient along the cone's
        // length.
        uvArray[0] = new Vector2(0.0f, 1.0f);
        for (int i = 1; i < uvArray.Length; ++i)
        {
            uvArray[i] = new Vector2(0.0f, 0.0f);
        }

        mesh.vertices = VertArray;
        mesh.triangles = TriArray;
        mesh.uv = uvArray;
        mesh.RecalculateBounds();

        return mesh;
    }

    #endregion
}
