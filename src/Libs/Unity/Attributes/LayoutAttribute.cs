using System;

namespace Libs.Unity.Attributes
{
    /// <summary>
    /// Marks a member as part of a component's layout.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LayoutAttribute : Attribute
    {
    }
}
