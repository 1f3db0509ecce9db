using System;

namespace TalviRix.Client
{
    /// <summary>
    /// Names the material model a material view model shows.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ForModelAttribute : Attribute
    {
        public ForModelAttribute(Type modelType)
        {
            ModelType = modelType;
        }

        public Type ModelType { get; }
    }
}
