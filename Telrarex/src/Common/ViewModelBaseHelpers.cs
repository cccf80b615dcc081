/*
 * Copies any sequence into a new BindingList, keeping enumeration order.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Xml.Serialization;

namespace Telrarex.Common
{
    public static class ViewModelBaseHelpers
    {
        public static BindingList<TSource> ToBindingList<TSource>(this IEnumerable<TSource> source)
        {
            BindingList<TSource> lst = new BindingList<TSource>();
            // The source is enumerated once, and a null source throws.
            foreach (TSource element in source)
                lst.Add(element);
            return lst;
        }
    }
}
