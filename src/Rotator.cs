/*
 * Each frame, rotates the transform about the chosen world axis by speed times frame delta; at 90
 * degrees per second and 60 frames per second, each frame turns 1.5 degrees.
 */
using UnityEngine;

/// <summary>
/// Constantly rotates this gameobject's transform about a particular world axis.
/// </summary>
public class Rotator : MonoBehaviour 
{
  public enum RotationAxis
  {
    X,
    Y,
    Z
  };

  [SerializeField]
  private RotationAxis _axis;
  
  /// <summary>
  /// Degrees / second
  /// </summary>
  [SerializeField]
  [Tooltip( "Degrees / second" )]
  private float _angularSpeed;
  
  void Update () 
  {
    Vector3 axis;
    switch( _axis )
    {
      case RotationAxis.X:
        axis = Vector3.right;
        break;
      case RotationAxis.Y:
        axis = Vector3.up;
        break;
      case RotationAxis.Z:
        axis = Vector3.forward;
        break;
      // Unrecognized enum values fall back to the world up axis.
      default:
        axis = Vector3.up;
        Debug.LogError( "[Rotator] Unknown rotation axis. Defaulting to up.", this );
        break;
    }
    
    transform.Rotate( axis, _angularSpeed * Time.deltaTime, Space.World );
  }
}
