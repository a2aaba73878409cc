using System;

namespace Quality
{
    /// <summary>
    /// Adds only EnumType; all value handling comes from ICategory.
    /// </summary>
    public interface IEnumCategory : ICategory
    {
        /// <summary>
        /// Gets the type of the enum.
        /// </summary>
        /// <value>The type of the enum.</value>
        Type EnumType { get; }
    }
}
