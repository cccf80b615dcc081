/*
 * Declares a callback shape taking an AutoCAD Document and a StylesDictionary.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Telrarex.Styles;

namespace Telrarex.UI
{
	internal delegate void 
		StylesDelegate( Document doc, StylesDictionary styles );
}
