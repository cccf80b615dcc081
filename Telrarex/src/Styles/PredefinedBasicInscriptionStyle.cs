/*
 * Fixed variant of BasicInscriptionStyle, marked ReadOnly for component-model consumers and tagged
 * with a PredefinedStyle identifier.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;

namespace Telrarex.Styles
{
	[Serializable()]
	[ReadOnly(true)]
    [PredefinedStyle("F3980F83-CA26-465d-94D0-C8D3EC192221")]
	internal class PredefinedBasicInscriptionStyle : BasicInscriptionStyle
	{
		public PredefinedBasicInscriptionStyle()
		{
		}
	}
}
