/*
 * Writes trace output, either a plain message or an object's descriptor properties listed under a
 * header made from the object's ToString.
 */
using System.Diagnostics;
using System.ComponentModel;

namespace Telrarex.Diagnostics
{
    public static class TraceHelper
    {
        public static void WriteProperties(object obj)
        {
            if (obj == null) return;
            Trace.WriteLine(string.Format("< {0} >", obj));
            // Properties come from TypeDescriptor, so each is written on its own indented line as
            // "name = value", after the header.
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(obj))
            {
                // get property name
                string name = descriptor.Name;
                // get property value
                object value = descriptor.GetValue(obj);
                Trace.WriteLine(string.Format("    {0} = {1}", name, value));
            }
        }

        public static void WriteLine(string msg)
        {
            Trace.WriteLine(msg);
        }
    }
}
