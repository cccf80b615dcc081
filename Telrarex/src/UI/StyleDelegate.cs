/*
 * Declares a callback signature that takes a Style and returns a bool.
 */
namespace Telrarex.UI
{
	using System.Xml.Serialization;

	using Telrarex.Styles;

	internal delegate bool StyleDelegate(Style style);
}
