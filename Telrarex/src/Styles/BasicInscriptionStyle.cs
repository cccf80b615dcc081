/*
 * Marks a BasicInscription style that adds no members to CommonStyle and keeps every inherited
 * default.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;
using Telrarex.UI;

namespace Telrarex.Styles
{
	[Serializable()]
    [TypeConverter(typeof(PropertiesSubgroupConverter))]
    [SibClassName("BasicInscription")]
	internal class BasicInscriptionStyle : CommonStyle, IBasicInscriptionStyle
	{
		public BasicInscriptionStyle()
		{
		}
	}
}
