/*
 * Marks a property, at most once and inherited by overrides, with a short type code and an
 * optional default value.
 */
using System;

namespace Telrarex
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    internal sealed class XPropertyAttribute : System.Attribute
    {

        short _typeCode;
        object _defValue;

        public XPropertyAttribute(short typeCode, object defValue)
        {
            this._typeCode = typeCode;
            this._defValue = defValue;
        }

        public XPropertyAttribute(short typeCode)
        {
            this._typeCode = typeCode;

            this._defValue = null;
        }

        public short TypeCode
        {
            get { return _typeCode; }
        }

        /// <summary>
        /// False for the one-argument constructor and also when null is passed as the default, so
        /// those two cases look the same.
        /// </summary>
        public bool HasDefValue
        {
            get { return _defValue != null; }
        }

        public object DefaultValue
        {
            get { return _defValue; }
        }
    }


}
