/*
 * Builds an arrowhead at HeadPoint pointing away from TailPoint, plus the shaft line from the
 * head's back to TailPoint. The head is either a scaled, rotated reference to an arrow block or,
 * when no block id is set, a computed polygon. ArrowType and ArrowId keep each other in step:
 * choosing a type looks up its block in the database, and assigning a block id maps the block's
 * name back to a type. A static pair of maps, filled once by reflection over ArrowHeadAttribute,
 * backs both lookups and the scale factors. GenerateGeo produces the shapes, which CommonDraw
 * renders and Explode turns into entities.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Telrarex.Entities;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

using Telrarex;
using System.Reflection;

namespace Telrarex.Helpers
{
	public class ArrowHelper
	{
		private Entity _Owner;
		private Database _db;

		/// <summary>
		/// Length of the head along the shaft, in the units of the points; zero or negative
		/// suppresses the head in GenerateGeo.
		/// </summary>
		private double _arrowSize = 1.0;

		private Point3d _headPoint;
		private Point3d _tailPoint;

		private ObjectId _arrowId = ObjectId.Null;

		private ArrowHeadType _arrowType = ArrowHeadType.ViewType1;

		/// <summary>
		/// Shared by all instances and built lazily by initArrowMaps, so both stay null until the
		/// first type, id or scale lookup.
		/// </summary>
		private static Dictionary<ArrowHeadType, ArrowData> _arrowDataByType = null;
		private static Dictionary<string, ArrowHeadType> _arrowTypeByName = null;

		private bool _hideWhenClipped = true;
		private Plane _plane = new Plane();

		private class ArrowData
		{
			public string _blockName;
			public double _scale = 1.0;
		}

		public Entity Owner
		{
			get
			{
				return _Owner;
			}
			set
			{
				_Owner = value;
				// Only fills a missing database, so a Database assigned earlier wins over the
				// owner's.
				if (value != null && _db == null)
				{
					_db = value.Database;
				}
			}
		}

		public Database Database
		{
			get
			{
				return _db;
			}
			set
			{
				_db = value;
			}
		}

		public double ArrowSize
		{
			get
			{
				return _arrowSize;
			}
			set
			{
				_arrowSize = value;
			}
		}

		public Point3d HeadPoint
		{
			get
			{
				return _headPoint;
			}
			set
			{
				_headPoint = value;
			}
		}

		public Point3d TailPoint
		{
			get
			{
				return _tailPoint;
			}
			set
			{
				_tailPoint = value;
			}
		}

		public ObjectId ArrowId
		{
			get
			{
				return _arrowId;
			}
			set
			{
				if (value == _arrowId)
					return;

				// Clearing the block falls back to the computed ViewType1 polygon.
				if (value == ObjectId.Null)
				{
					_arrowType = ArrowHeadType.ViewType1;
					_arrowId = ObjectId.Null;
					return;
				}

				string name = UpgradeHelper.globalArrowName(value);
				
				// The type is set directly rather than through ArrowType, whose setter would
				// discard this id; a block name with no matching attribute becomes Custom.
				_arrowId = value;
				initArrowMaps();
				ArrowHeadType arrowHeadType;
				if (_arrowTypeByName.TryGetValue(name, out arrowHeadType))
				{
					_arrowType = arrowHeadType;
				}
				else
				{
					_arrowType = ArrowHeadType.Custom;
				}
			
			}
		}

		public ArrowHeadType ArrowType
		{
			get
			{
				return _arrowType;
			}
			set
			{
				if (value == _arrowType)
					return;

				_arrowType = value;
				// Cleared first so that a type with no block, or one not found in _db, draws a
				// computed polygon instead of a stale block.
				_arrowId = ObjectId.Null;

				initArrowMaps();
				ArrowData arrowData;
				ObjectId arrowId;
				if (_arrowDataByType.TryGetValue(value, out arrowData) && arrowData._blockName != null && AcDmUtils.getArrowId(arrowData._blockName, out arrowId, _db))
				{
					_arrowId = arrowId;
				}
				
			}
		}

		internal static double GetScaleFactor(ArrowHeadType AT)
		{
			initArrowMaps();
			
			ArrowData arrowData;
			if (_arrowDataByType.TryGetValue(AT, out arrowData))
			{
				return arrowData._scale;
			}
			
			// Types without an ArrowHeadAttribute scale by 1.
			return 1.0;
		}

		internal static void SetArrowHeadTypeImpl(MLeader BaseEntity, ref ArrowHeadType _arrowType, ArrowHeadType value)
		{
			if (_arrowType != value)
			{
				// A temporary helper resolves the block id; Owner is set before ArrowType so the
				// lookup has the entity's database.
				ArrowHelper ah = new ArrowHelper();
				ah.Owner = BaseEntity;
				ah.ArrowType = value;
				if (BaseEntity.ArrowSymbolId != ah.ArrowId && BaseEntity.IsWriteEnabled)
				{
					BaseEntity.ArrowSymbolId = ah.ArrowId;
				}

			}
			// The caller's field is updated even when the entity is read-only or already has the
			// matching id.
			_arrowType = value;
		}

		public bool HideWhenClipped
		{
			get
			{
				return _hideWhenClipped;
			}
			set
			{
				_hideWhenClipped = value;
			}
		}
		
		public Plane Plane
		{
			get
			{
				return _plane;
			}
			set
			{
				_plane = value;
			}
		}

		public virtual void CommonDraw(CommonDraw cd)
		{
			Point3d ptLineHead;
			BlockReference br;
			Point3d[] aPolygon;
			GenerateGeo(out ptLineHead, out br, out aPolygon);

			// ptLineHead equals TailPoint when the head covers the whole shaft or the points
			// coincide, so no zero-length line is drawn.
			if (!ptLineHead.IsEqualTo(TailPoint))
			{
				cd.RawGeometry.Polyline(new Point3dCollection(new Point3d[] { ptLineHead, TailPoint }), Plane.Normal, new IntPtr(-1));
			}
			if (br != null)
			{
				DrawHelper.DrawDisposeAction(cd)(br);
				br = null;
			}
			if (aPolygon != null)
			{
				DrawArrowPoly(cd, aPolygon);
			}
		}

		private void DrawArrowPoly(CommonDraw cd, Point3d[] poly)
		{
			// The current fill mode is saved and restored so later geometry on the same CommonDraw
			// is unaffected.
			FillType ft = cd.SubEntityTraits.FillType;
			cd.SubEntityTraits.FillType = ArrowFillType;

			ArrowHeadType type = ArrowType;
			if (type == ArrowHeadType.ViewType2)
			{
				// ViewType2 draws only its two sides as an open polyline; the other types draw a
				// closed polygon.
				if (poly.Length == 3)
				{
					cd.RawGeometry.Polyline(new Point3dCollection(poly), Plane.Normal, new IntPtr(-1));
				}
			}
			else
			{
				cd.RawGeometry.Polygon(new Point3dCollection(poly));
			}
			cd.SubEntityTraits.FillType = ft;
		}

		private FillType ArrowFillType
		{
			get
			{
				var type = ArrowType;
				if (type == ArrowHeadType.HalfArrow || type == ArrowHeadType.Cut || type == ArrowHeadType.ViewType1)
				{
					return FillType.FillAlways;
				}
				return FillType.FillNever;
			}
		}

		public virtual void Explode(DBObjectCollection entitySet)
		{
			Point3d ptLineHead;
			BlockReference br;
			Point3d[] aPolygon;
			GenerateGeo(out ptLineHead, out br, out aPolygon);

			if (!ptLineHead.IsEqualTo(TailPoint))
			{
				Line line = new Line(ptLineHead, TailPoint);
				if (Owner != null)
				{
					line.SetPropertiesFrom(Owner);
				}

				entitySet.Add(line);
			}

			if (br != null)
			{
				entitySet.Add(br);
				br = null;
			}

			// A filled head explodes into a Solid, which keeps its fill. An unfilled one becomes
			// the lines it is drawn with, without the closing edge for ViewType2.
			if (aPolygon != null && ArrowFillType == FillType.FillAlways)
			{
				Solid solid = DrawHelper.CreateSolid(aPolygon);
				if (Owner != null)
				{
					solid.SetPropertiesFrom(Owner);
				}
				entitySet.Add(solid);
			}
			else if (aPolygon != null)
			{
				// For example, a 3-point ViewType2 head gives edges 0-1 and 1-2, while other types
				// get 3 edges, the modulo supplying the closing edge 2-0.
				int edges = ArrowType == ArrowHeadType.ViewType2 ? aPolygon.Length - 1 : aPolygon.Length;
				for (int i = 0; i < edges; i++)
				{
					Line edge = new Line(aPolygon[i], aPolygon[(i + 1) % aPolygon.Length]);
					if (Owner != null)
					{
						edge.SetPropertiesFrom(Owner);
					}
					entitySet.Add(edge);
				}
			}
		}

		private static void initArrowMaps()
		{
			if (_arrowDataByType != null && _arrowTypeByName != null)
			{
				return;
			}
			
			// Rebuilt only when either map is missing; block names must be distinct, as Add throws
			// on a repeated key.
			_arrowDataByType = new Dictionary<ArrowHeadType, ArrowData>();
			_arrowTypeByName = new Dictionary<string, ArrowHeadType>();

			FieldInfo[] fields = typeof(ArrowHeadType).GetFields();
			foreach (FieldInfo field in fields)
			{
				object[] attrs = field.GetCustomAttributes(typeof(ArrowHeadAttribute), false);
				if (attrs.Length != 0)
				{
					ArrowHeadType arrowHeadType = (ArrowHeadType)field.GetRawConstantValue();
					ArrowHeadAttribute arrowHeadAttribute = (ArrowHeadAttribute)attrs[0];
					_arrowDataByType.Add(arrowHeadType, new ArrowData()
					{
						_blockName = arrowHeadAttribute.PredefinedBlockName,
						_scale = arrowHeadAttribute.ScaleFactor
					});
					
					// A type whose attribute has no block name gets a scale entry but cannot be
					// reached from a block name.
					if (arrowHeadAttribute.PredefinedBlockName != null)
					{
						_arrowTypeByName.Add(arrowHeadAttribute.PredefinedBlockName, arrowHeadType);
					}
				}
			}
		}

		private bool GenerateGeo(out Point3d ptLineHead, out BlockReference br, out Point3d[] aPolygon)
		{
			ptLineHead = HeadPoint;
			br = null;
			aPolygon = null;
			ArrowHeadType type = ArrowType;
			double num = ArrowSize;
			Vector3d v1 = HeadPoint - TailPoint;
			// No head when it would not fit, the direction is undefined, the size is not positive
			// or the type is None; ptLineHead stays at HeadPoint, so the full shaft is still
			// drawn. E.g. size 2.5 with points 2 apart and HideWhenClipped gives only the line.
			if ((HideWhenClipped && v1.Length < num) || v1.IsZeroLength() || num <= 0.0 || type == ArrowHeadType.None)
			{
				return true;
			}
			v1 = v1.GetNormal();

			if (!ArrowId.IsNull)
			{
				if (type != ArrowHeadType.None)
				{
					br = new BlockReference(Point3d.Origin, ArrowId);
					CoordinateSystem3d coordinateSystem3d = Plane.GetCoordinateSystem();
					// A block id takes precedence over computed shapes: the block is aligned to
					// Plane, scaled by ArrowSize and rotated to the shaft's angle in the plane,
					// then Position moves it to the head.
					Matrix3d matrix3d1 = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, coordinateSystem3d.Origin, coordinateSystem3d.Xaxis, coordinateSystem3d.Yaxis, Plane.Normal);
					Matrix3d matrix3d2 = Matrix3d.Scaling(num, Point3d.Origin);
					Matrix3d matrix3d3 = Matrix3d.Rotation(v1.AngleOnPlane(Plane), Vector3d.ZAxis, Point3d.Origin);
					br.BlockTransform = matrix3d1.PostMultiplyBy(matrix3d2).PostMultiplyBy(matrix3d3);
					br.Position = ptLineHead;
					if (Owner != null)
					{
						br.SetPropertiesFrom(Owner);
					}
					if (type != ArrowHeadType.Cut)
					{
						// The shaft stops at the head's back, e.g. head (10,0,0), tail (0,0,0),
						// size 2 gives ptLineHead (8,0,0); Cut keeps the full shaft.
						ptLineHead = ptLineHead - v1 * num;
					}
				}
			}
			else
			{
				// The shaft direction turned a quarter turn about the plane normal, giving the
				// sideways offset for the shapes below.
				Vector3d v2 = v1.RotateBy(1.5707963267948966, Plane.Normal);
				switch (type)
				{
					case ArrowHeadType.HalfArrow:
						{
							ptLineHead = ptLineHead - v1 * num;
							// Tip at HeadPoint and base one size back, with a single side offset
							// by size/6, so only one half of an arrow appears.
							aPolygon = new Point3d[]
							{
								HeadPoint,
								ptLineHead,
								ptLineHead - v2 * (num / 6.0)
							};
							break;
						}
					case ArrowHeadType.Cut:
						{
							Vector3d v3 = v1.RotateBy(2.356194490192345, Plane.Normal);
							Vector3d v4 = v3.RotateBy(1.5707963267948966, Plane.Normal);
							v3 *= 0.05 * num;
							v4 *= 0.5 * num;
							aPolygon = new Point3d[]
							{
								ptLineHead - v3 - v4,
								ptLineHead + v3 - v4,
								ptLineHead + v3 + v4,
								ptLineHead - v3 + v4
							};
							break;
						}

					case ArrowHeadType.ViewType1:
					case ArrowHeadType.ViewType2:
					case ArrowHeadType.ViewType3:
						{
							Point3d ptToConnectSides = ptLineHead - v1 * num;
							// Half-width is size × tan(10°), so the sides meet at 20 degrees at
							// the tip; size 2 puts the base corners about 0.353 either side of the
							// shaft.
							Vector3d normalized = v2 * (num * Math.Tan(0.17453292519943295));
							aPolygon = new Point3d[]
							{
								ptToConnectSides + normalized,
								HeadPoint,
								ptToConnectSides - normalized
							};
							break;
						}

					default:
						// Other types, Custom among them, get no head, and the shaft runs to
						// HeadPoint.
						return false;
				}
			}
			return true;
		}

	}
}
