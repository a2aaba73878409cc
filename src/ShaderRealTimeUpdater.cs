/*
 * Publishes a global shader float, _RealTime, built from unscaled frame time so it keeps advancing
 * when the time scale is zero. It resets to zero whenever the control state switches to Network.
 */
using UnityEngine;

/// <summary>
/// Updates the _RealTime value in all shaders using Shader.SetGlobalFloat();
/// </summary>
public class ShaderRealTimeUpdater : GlobalSingletonWrapper<ShaderRealTimeUpdater>
{
    private float _realTime = 0f;
    protected override string GetInstantiatedObjectName() => "ShaderRealTimeUpdater";
    protected override void Init() { }

    /// <summary>
    /// The subscription is tied to enable and disable, so a disabled instance does not receive the
    /// event.
    /// </summary>
    void OnEnable()
    {
        NetworkMode.OnChangeControlState += OnChangeControlState;
    }

    void OnDisable()
    {
        NetworkMode.OnChangeControlState -= OnChangeControlState;
    }



    private void Update()
    {
        _realTime += Time.unscaledDeltaTime;
        Shader.SetGlobalFloat("_RealTime", _realTime);
    }

    private void OnChangeControlState(NetworkMode.UserControlState state)
    {
        if(state == NetworkMode.UserControlState.Network)
        {
            _realTime = 0f;
        }
    }
}
