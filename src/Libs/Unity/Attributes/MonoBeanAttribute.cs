using System;

namespace Libs.Unity.Attributes
{
    /// <summary>
    /// Marks a member that YcBehaviour.Awake fills with the scene's component of its type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class MonoBeanAttribute : Attribute
    {
    }
}
