/*
 * Serialized playback settings, read through IAnimationPlaybackData. The three name fields are
 * stored as strings and hashed with Animator.StringToHash on every read, so no hash is cached and
 * edits to the strings take effect at once.
 */
using AI;
using System;
using UnityEngine;

/// <summary>
/// Playback settings of one interaction animation, kept in an InteractAnimSO asset.
/// </summary>
[Serializable]
public class AnimationPlaybackData : IAnimationPlaybackData
{
    [SerializeField] private AnimParameterType playType;
    [SerializeField] private AnimConfirmationType confirmationType;
    [SerializeField] private float crossfadeTime;
    [SerializeField] private string parameterName;
    [SerializeField] private int paramIntValue = 1;
    [SerializeField] private string tagName;
    [SerializeField] private string stateName;
    [SerializeField] private bool loops;

    public AnimParameterType PlayType => playType;
    public AnimConfirmationType ConfirmationType => confirmationType;
    public float CrossfadeTime => crossfadeTime;
    /// <summary>
    /// Recomputed on each call, so a caller that reads this every frame hashes the string every
    /// frame.
    /// </summary>
    public int ParameterHash => Animator.StringToHash(parameterName);
    public int ParamIntValue => paramIntValue;
    public int TagHash => Animator.StringToHash(tagName);
    public int NameHash => Animator.StringToHash(stateName);
    public bool Loops => loops;
}
