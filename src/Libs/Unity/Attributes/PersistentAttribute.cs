using System;

namespace Libs.Unity.Attributes
{
    /// <summary>
    /// Marks a member whose value is saved.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class PersistentAttribute : Attribute
    {
    }
}
