/*
 * Fixed DeadJointStyle variant, marked ReadOnly and tagged with a PredefinedStyle identifier; all
 * defaults come from DeadJointStyle.
 */
using System;
using System.ComponentModel;

using Telrarex.Entities;

using Autodesk.AutoCAD.DatabaseServices;

namespace Telrarex.Styles
{
	[Serializable()]
	[ReadOnly(true)]
    [PredefinedStyle("658702D2-43DB-410a-BDFF-88B0BCF5EE26")]
	internal class PredefinedDeadJointStyle : DeadJointStyle
	{
		public PredefinedDeadJointStyle()
		{
		}
	}
}
