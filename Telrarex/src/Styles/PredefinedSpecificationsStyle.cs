/*
 * Fixed SpecificationsStyle variant, marked ReadOnly and tagged with a PredefinedStyle identifier;
 * it changes no defaults.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;

namespace Telrarex.Styles
{
	[Serializable()]
	[ReadOnly(true)]
    [PredefinedStyle("C7D0656E-30FA-481f-A4BC-811B46ADDF40")]
	internal class PredefinedSpecificationsStyle : SpecificationsStyle
	{
		public PredefinedSpecificationsStyle()
		{
		}
	}
}
