/*
 * Lists the names of the styles StyleManager offers for an entity type in a database, taken from a
 * wrapper or from an explicit database and type.
 */
using System;
using System.Collections.Generic;

using Telrarex.Entities;

using Telrarex.Styles;
using Autodesk.AutoCAD.DatabaseServices;

namespace Telrarex.Helpers
{
	public class COMProps
	{
		public static List<string> GetEntityStyleNames(EntityWrapper ew)
		{
			// A null wrapper yields null, not an empty list.
			if (ew == null)
				return null;
			return GetEntityStyleNames(ew.BaseEntity.Database, ew.GetType());
		}

		public static List<string> GetEntityStyleNames(Database db, System.Type EntityType)
		{
			var ret = new List<string>();
			foreach (Style st in StyleManager.Instance.GetAvailableStylesForEntity(db, EntityType))
			{
				ret.Add(st.Name);
			}
			return ret;
		}

	}
}
