/*
 * Supplies fixed version numbers and short identifier strings through static read-only members,
 * with no computation and no changing state.
 */
namespace Autodesk.Aec.Internal
{
	using System;

	internal static class VersionInformation
	{
		/// <summary>
		/// Being static readonly, each Version is built once when the type initializes, and its
		/// getter returns that same shared instance on every call.
		/// </summary>
		private static readonly Version _desktop = new Version(7, 8, 79, 0);

		private static readonly Version _desktopObject = new Version(7, 0);

		private static readonly Version _acad = new Version(20, 1, 49, 0);

		/// <summary>
		/// As a const, this is copied into calling code at compile time; it matches the major
		/// number of _acad.
		/// </summary>
		public const string AcadMajorString = "20";

		public static Version Desktop
		{
			get
			{
				return _desktop;
			}
		}

		public static Version DesktopObject
		{
			get
			{
				return _desktopObject;
			}
		}

		public static string GuidAec
		{
			get
			{
				return "E8C2";
			}
		}

		public static string GuidAecb
		{
			get
			{
				return "4B07";
			}
		}

		public static Version Acad
		{
			get
			{
				return _acad;
			}
		}

		public static string Release
		{
			get
			{
				return "2016";
			}
		}

		public static string ReleasePre
		{
			get
			{
				return "2016";
			}
		}
	}
}
