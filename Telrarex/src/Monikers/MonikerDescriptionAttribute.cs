using System;

namespace Telrarex.Monikers
{
    /// <summary>
    /// Describes a member of an entity or style contract.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class MonikerDescriptionAttribute : Attribute
    {
        private readonly string _description;

        public MonikerDescriptionAttribute(string description)
        {
            _description = description;
        }

        public string Description
        {
            get { return _description; }
        }
    }
}
