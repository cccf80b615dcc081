using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Telrarex.Entities;
using Telrarex.Common;

namespace Telrarex.Entities
{
	/// <summary>
	/// Μενού επί των Specification
	/// </summary>
	internal class SpecificationsMenuExtension : ContextMenuExtension
	{
		/// <summary>
		/// The same instance is passed to both add and remove, so Detach only works after Attach
		/// has stored it here.
		/// </summary>
		private static ContextMenuExtension cme;

		public SpecificationsMenuExtension () : base()
		{
			// The item opens the text editor on the picked text; for technical notes the command's
			// start shows the notebook beside it (SibCommands.EditSpecifications).
			MenuItem mi = new MenuItem( "Insert text from SPDS notebook...");
			mi.Click += (s, e) => Application.DocumentManager.MdiActiveDocument.SendStringToExecute( "_.MTEDIT ", true, false, false);
			MenuItems.Add( mi);
		}

		public static void Attach() 
		{
			// The menu is registered for every MText in the drawing, not only for technical-note
			// objects.
			RXClass b1 = RXObject.GetClass (typeof (MText));
			cme = new SpecificationsMenuExtension();
			Application.AddObjectContextMenuExtension( b1, cme);
		}

		public static void Detach() 
		{
			RXClass b1 = RXObject.GetClass (typeof (MText));
			Application.RemoveObjectContextMenuExtension( b1, cme);
		}	
	}
}
