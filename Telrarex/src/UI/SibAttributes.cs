using System;

namespace Telrarex.UI
{
    /// <summary>
    /// Display text of an enum value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class SibLocDescriptionAttribute : Attribute
    {
        private readonly string _description;

        public SibLocDescriptionAttribute(string description)
        {
            _description = description;
        }

        public string Description
        {
            get { return _description; }
        }
    }

    /// <summary>
    /// Name of the icon shown for an enum value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class SibIconNameAttribute : Attribute
    {
        private readonly string _iconName;

        public SibIconNameAttribute(string iconName)
        {
            _iconName = iconName;
        }

        public string IconName
        {
            get { return _iconName; }
        }
    }

    /// <summary>
    /// Extra traits of an enum value; IsDoubled marks a value drawn on both sides.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class SibPropertiesAttribute : Attribute
    {
        public bool IsDoubled { get; set; }
    }
}
