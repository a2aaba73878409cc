namespace ShaderVersioningSystem
{
    /// <summary>
    /// i shader version action.
    /// </summary>
    public interface IShaderVersionAction
    {
        /// <summary>
        /// IsPrefab is get-only, so implementations set it and callers cannot.
        /// </summary>
        bool      IsPrefab    { get; }

        void BuildExecute(ShaderVersion forVersion);
    }
}
