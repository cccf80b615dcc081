/*
 * Property grid attributes that treat their argument as a key into the project resources.
 * Category, display name and class name resolve that way, falling back to the key itself or, for
 * categories, to the framework's own lookup when no resource exists.
 */
using System;
using System.ComponentModel;

using Telrarex.Properties;

namespace Telrarex.UI
{
    /// <summary>
    /// Represents an attribute that is used to set the appearance of a sub-category in the Properties Grid
    /// </summary>
    internal class SibCategoryAttribute : CategoryAttribute
    {
        public SibCategoryAttribute(string category) : base(category)
        {  }

        protected override string GetLocalizedString(string value)
        {
            // Called by CategoryAttribute on first use of Category; a resource hit wins over the
            // framework's built-in category names.
            var localizedString = Resources.ResourceManager.GetString(value);
            if (localizedString == null)
                return base.GetLocalizedString(value);
            return localizedString;
        }
    }

    /// <summary>
    /// display name localized attribute
    /// </summary>
    internal class SibDisplayNameAttribute : DisplayNameAttribute
    {
        public SibDisplayNameAttribute(string key) : base(key)
        { }

        public override string DisplayName
        {
            get
            {
                // base.DisplayName is the key given to the constructor, not yet localized.
                var key = base.DisplayName;
                var localizedDisplayName = Properties.Resources.ResourceManager.GetString(key);
                if (localizedDisplayName == null)
                    return key;
                return localizedDisplayName;
            }
        }
    }

    /// <summary>
    /// display class name localized attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    internal class SibClassNameAttribute : System.Attribute
    {
        private string m_key;

        public SibClassNameAttribute(string key)
        {
            this.m_key = key;
        }

        public virtual string DisplayName
        {
            get
            {
                string localizedClassName = Resources.ResourceManager.GetString(m_key);
                return localizedClassName == null ? m_key : localizedClassName;
            }
        }
        /// <summary>
        /// The raw key, unlike DisplayName, which returns the localized text when a resource
        /// exists.
        /// </summary>
        public virtual string DisplayClassName { get {return m_key; }}
    }
}
