using System;
using System.ComponentModel;

namespace Telrarex.UI
{
	// a class to display member properties of a captured type as part of the object type
  class PropertiesSubgroupConverter : TypeConverter
  {
    public override bool GetPropertiesSupported(ITypeDescriptorContext context)
    {
      // Lets a property grid show the value as expandable.
      return true;
    }

    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context,  object value, Attribute[] attributes)
    {
      //if we have no mapped value there can be no sub props, so defer to the base
      if (value == null)
          return base.GetProperties(context, value, attributes);
 
      // The runtime type is used, so properties of a derived type are listed too, filtered by the
      // given attributes.
      return TypeDescriptor.GetProperties(value.GetType(), attributes);    
    }
   
  }
}
