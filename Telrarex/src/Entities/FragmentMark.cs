/*
 * Draws a curly brace between the first vertices of the first two leader lines of a wrapped
 * MLeader. A name label either sits at the MText location, joined to the brace tip by an underline
 * and a leader, or lies along the brace beyond its tip. RegenGeoCache derives every brace and
 * label point into a cached GeoCache, and GenerateBraceGeo and GenerateTextBlock turn that into
 * temporary entities for drawing, exploding, grips and snaps. Edits such as grip moves, mirroring
 * and the UseLeader_Smart toggle force a regeneration, rewrite leader vertices or the text
 * location, and use CalculateUseLeader to decide whether the label can keep a leader. Validate
 * keeps the MLeader in the shape all this relies on: MText content and two leader lines.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Telrarex.Common;
using Telrarex.GripPoints;
using Telrarex.Helpers;
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Telrarex.Properties;

namespace Telrarex.Entities
{
	public class FragmentMark : MLeaderWrapper, IFragmentMark, IMoniker
	{
		/// <summary>
		/// Leader-line indexes found by FindLeaderIndexes, filled on first use; a slot stays -1
		/// when the MLeader has fewer than two leader lines.
		/// </summary>
		private int[] _leaders;
		/// <summary>
		/// Last geometry built by RegenGeoCache; ResetGeoCache clears it after grip edits, and a
		/// forced regeneration replaces it.
		/// </summary>
		private FragmentMark.GeoCache _cache;
		private bool _useLeader = true;
		public FragmentMark(Entity acadEnt) : base(acadEnt)
		{

		}

		internal FragmentMark(Entity acadEnt, Overrule overrule) : base(acadEnt, overrule)
		{
		}

		/// <summary>
		/// Reads and writes the first of the two text parts; the setter passes null for the second.
		/// </summary>
		public string FragmentName
		{
			get
			{
				return this.Get2TextParts()[0];
			}
			set
			{
				this.Set2TextParts(value, null);
			}
		}

		/// <summary>
		/// First vertex of the start leader line, which is the brace's start end.
		/// </summary>
		public Point3d StartPoint
		{
			get
			{
				return this.BaseEntity.GetFirstVertex(this.StartLeaderIndex);
			}
			set
			{
				this.BaseEntity.SetFirstVertex(this.StartLeaderIndex, value);
			}
		}

		public Point3d EndPoint
		{
			get
			{
				return this.BaseEntity.GetFirstVertex(this.EndLeaderIndex);
			}
			set
			{
				this.BaseEntity.SetFirstVertex(this.EndLeaderIndex, value);
			}
		}

		/// <summary>
		/// Tip of the brace, read from the cache without forcing regeneration, so it reflects the
		/// last build until the cache is reset or rebuilt.
		/// </summary>
		public Point3d BraceMiddlePoint
		{
			get
			{
				FragmentMark.GeoCache geoCache = this.RegenGeoCache(false);
				return geoCache.ptBraceMiddle;
			}
		}

		/// <summary>
		/// Falls back to the brace tip when the MLeader holds no MText; in that case the setter
		/// does nothing, so a position is stored only for MText content.
		/// </summary>
		public Point3d ContentsPosition
		{
			get
			{
				if (this.BaseEntity.ContentType == ContentType.MTextContent)
				{
					return this.BaseEntity.TextLocation;
				}
				return this.BraceMiddlePoint;
			}
			set
			{
				if (this.BaseEntity.ContentType == ContentType.MTextContent)
				{
					this.BaseEntity.TextLocation = value;
				}
			}
		}

		[XProperty(1071, false)]
		public bool UseLeader
		{
			get
			{
				this.OnProperty();
				return this._useLeader;
			}
			set
			{
				this.OnProperty();
				this._useLeader = value;
			}
		}

		/// <summary>
		/// Changing the flag forces a regeneration, which uses the new value. Turning the leader
		/// off moves the text to the spot RegenGeoCache computes beyond the tip. Turning it on
		/// keeps the current text position if CalculateUseLeader finds the padded box clears the
		/// tip. Otherwise the text is pushed past the tip, away from the chord, by 1.1 times half
		/// the text height plus the vertical offset and the minimal leader offset, all scaled.
		/// </summary>
		public bool UseLeader_Smart
		{
			get
			{
				return this.UseLeader;
			}
			set
			{
				if (this.UseLeader != value)
				{
					this.UseLeader = value;
					FragmentMark.GeoCache geoCache = this.RegenGeoCache(true);
					if (geoCache == null)
					{
						return;
					}
					if (!value)
					{
						this.ContentsPosition = geoCache.ptText;
						return;
					}
					if (!this.CalculateUseLeader(geoCache.ptText, geoCache.ptBraceMiddle, geoCache.vDir))
					{
						IFragmentMarkStyle fragmentMarkStyle = this.Style as IFragmentMarkStyle;
						Vector3d for90 = geoCache.vDir.RotateBy(1.5707963267948966, this.BaseEntity.GetPlane().Normal);
						this.ContentsPosition = geoCache.ptBraceMiddle - for90 * 1.1 * (this.ScaledTextHeight / 2.0 + (fragmentMarkStyle.VerticalTextOffset + fragmentMarkStyle.MinimalLeaderOffset) * this.CurrentScale);
					}
				}
			}
		}

		/// <summary>
		/// Scale applied to style distances: the overall scale times the length of the plane's X
		/// axis taken as a 3D vector.
		/// </summary>
		private double CurrentScale
		{
			get
			{
				double length = new Vector3d(this.BaseEntity.GetPlane(), Vector2d.XAxis).Length;
				return this.OverallScale * length;
			}
		}

		/// <summary>
		/// Index of the first leader line found, or -1 when there is none.
		/// </summary>
		internal int StartLeaderIndex
		{
			get
			{
				if (!this.FindLeaderIndexes())
				{
					return -1;
				}
				return this._leaders[0];
			}
		}

		/// <summary>
		/// Index of the second leader line found, or -1 when there is none.
		/// </summary>
		internal int EndLeaderIndex
		{
			get
			{
				if (!this.FindLeaderIndexes())
				{
					return -1;
				}
				return this._leaders[1];
			}
		}

		internal int EndLeaderIndex1
		{
			get
			{
				if (!this.FindLeaderIndexes())
				{
					return -1;
				}
				return this._leaders[2];
			}
		}

		/// <summary>
		/// Walks the leaders in order and records the first two leader-line indexes across all of
		/// them, stopping once two are found. The array is then kept in _leaders, and later calls
		/// return it without walking again. Every path returns true, so a -1 index comes from an
		/// unfilled slot.
		/// </summary>
		private bool FindLeaderIndexes()
		{
			if (this._leaders != null)
			{
				return true;
			}
			int[] array = new int[]
			{
				-1,
				-1
			};
			int num = 0;
			foreach (int leaderIndex in this.BaseEntity.GetLeaderIndexes())
			{
				foreach (int leaderLineIndex in this.BaseEntity.GetLeaderLineIndexes(leaderIndex))
				{
					array[num++] = leaderLineIndex;
					if (num >= 2)
					{
						this._leaders = array;
						return true;
					}
				}
			}
			this._leaders = array;
			return true;
		}

		/// <summary>
		/// Sweep angle in radians of the arcs on one half of the brace, where dR is the arc radius
		/// and dL the half-chord. A zero radius or length gives 0, which GenerateBraceGeo draws as
		/// a straight line. At dL &gt;= 2·dR the arcs are full quarter turns. In between, alpha =
		/// π/2 − 2·atan(1 − dL/(2·dR)). For example, dR = 1 and dL = 1 give atan(0.5) ≈ 0.464 and
		/// alpha ≈ 0.644. The angle rises to π/2 as dL reaches 2·dR and falls toward 0 as dL nears
		/// 0.
		/// </summary>
		private static double GetBraceAlpha(double dR, double dL)
		{
			if (dR < double.Epsilon || dL < double.Epsilon)
			{
				return 0.0;
			}
			if (dL >= 2.0 * dR * 1.0)
			{
				return 1.5707963267948966;
			}
			double num = 1.0 - dL / (2.0 * dR);
			double num2 = 1.5707963267948966 - 2.0 * Math.Atan(num);
			if (num2 < 0.0)
			{
				num2 = 0.0;
			}
			return num2;
		}

		private void ResetGeoCache()
		{
			this._cache = null;
		}

		/// <summary>
		/// Returns the cached geometry unless bForceRegen is set. The brace ends are the first
		/// vertices of the start and end leader lines. A missing end takes the other end's vertex;
		/// with neither, it takes a point one unit along plane Y from the MText location, or the
		/// plane's own point when there is no MText. It is then pushed 2·dR outward along the
		/// brace. The tip sits at the chord midpoint, 2·dR to the clockwise side of the
		/// start-to-end direction.
		/// </summary>
		private FragmentMark.GeoCache RegenGeoCache(bool bForceRegen)
		{
			if (this._cache != null && !bForceRegen)
			{
				return this._cache;
			}
			this._cache = null;
			Plane plane = this.BaseEntity.GetPlane();
			int startLeaderIndex = this.StartLeaderIndex;
			int endLeaderIndex = this.EndLeaderIndex;
			Point3d pointOnPlane = plane.PointOnPlane;
			if (startLeaderIndex >= 0)
			{
				pointOnPlane = this.BaseEntity.GetFirstVertex(startLeaderIndex);
			}
			else if (endLeaderIndex >= 0)
			{
				pointOnPlane = this.BaseEntity.GetFirstVertex(endLeaderIndex);
			}
			Point3d ptText = pointOnPlane;
			MText mText = this.BaseEntity.MText;
			if (mText != null)
			{
				ptText = mText.Location;
				// The MText obtained from the MLeader is disposed once its location has been read.
				mText.Dispose();
				if (startLeaderIndex < 0 && endLeaderIndex < 0)
				{
					pointOnPlane = ptText + new Vector3d(plane, Vector2d.YAxis).GetNormal();
				}
			}
			IFragmentMarkStyle fragmentMarkStyle = this.Style as IFragmentMarkStyle;
			FragmentMark.GeoCache geoCache = new FragmentMark.GeoCache
			{
				dR = fragmentMarkStyle.BraceRadius * this.CurrentScale,
				ptStart = ((startLeaderIndex >= 0) ? this.BaseEntity.GetFirstVertex(startLeaderIndex) : pointOnPlane),
				ptEnd = ((endLeaderIndex >= 0) ? this.BaseEntity.GetFirstVertex(endLeaderIndex) : pointOnPlane),
				ptText = ptText
			};
			// With both ends at one point, the direction falls back to the plane X axis, so vDir
			// and the perpendicular stay defined.
			Vector3d vec = geoCache.ptEnd - geoCache.ptStart;
			if (vec.IsZeroLength())
			{
				vec = new Vector3d(plane, Vector2d.XAxis);
			}
			// The half-lengths use the distance between the ends measured before the outward push
			// for a missing end.
			double length = vec.Length;
			geoCache.vDir = (vec = vec.GetNormal());
			if (startLeaderIndex < 0)
			{
				geoCache.ptStart -= vec * (2.0 * geoCache.dR);
			}
			if (endLeaderIndex < 0)
			{
				geoCache.ptEnd += vec * (2.0 * geoCache.dR);
			}
			// Perpendicular rotated +90° about the plane normal; the tip is placed on its negative
			// side.
			Vector3d for2 = vec.RotateBy(1.5707963267948966, plane.Normal);
			double num = length / 2.0;
			double num2 = length - num;
			geoCache.ptBraceMiddle = geoCache.ptStart + vec * num - for2 * (2.0 * geoCache.dR);
			geoCache.dStartAlpha = FragmentMark.GetBraceAlpha(geoCache.dR, num);
			geoCache.dEndAlpha = FragmentMark.GetBraceAlpha(geoCache.dR, num2);
			// Without a leader, ptText becomes the centre of the label area beyond the tip: half
			// the text height plus the scaled vertical offset past it.
			if (!this.UseLeader)
			{
				geoCache.ptText = geoCache.ptBraceMiddle - for2 * (this.ScaledTextHeight / 2.0 + fragmentMarkStyle.VerticalTextOffset * this.CurrentScale);
			}
			this._cache = geoCache;
			return this._cache;
		}

		/// <summary>
		/// Builds the brace from at most six entities. For each half it uses two arcs of radius dR
		/// joined by a line when their ends differ, or a straight line from the end to the tip when
		/// the sweep is zero. The frames given to Geo.CSToWorld centre the outer arc dR in from the
		/// brace end and the inner arc dR along the chord from the tip. With full quarter arcs, the
		/// joining lines run parallel to the chord, dR toward the tip. The caller owns the returned
		/// entities.
		/// </summary>
		private List<Entity> GenerateBraceGeo()
		{
			FragmentMark.GeoCache geoCache = this.RegenGeoCache(false);
			if (geoCache == null)
			{
				return new List<Entity>();
			}
			List<Entity> list = new List<Entity>(6);
			Vector3d inDir = this.BaseEntity.GetPlane().Normal.GetNormal();
			Vector3d vec = geoCache.vDir.RotateBy(1.5707963267948966, inDir);
			if (geoCache.dStartAlpha > 0.0)
			{
				Arc arc = new Arc(Point3d.Origin, geoCache.dR, 0.0, geoCache.dStartAlpha);
				Arc arc2 = (Arc)arc.Clone();
				arc.TransformBy(Geo.CSToWorld(geoCache.ptStart + geoCache.vDir * geoCache.dR, -geoCache.vDir, -vec, inDir));
				arc2.TransformBy(Geo.CSToWorld(geoCache.ptBraceMiddle - geoCache.vDir * geoCache.dR, geoCache.vDir, vec, inDir));
				list.Add(arc);
				list.Add(arc2);
				// Exact point comparison: when the half-chord is exactly 2·dR, the two quarter
				// arcs meet and no joining line is added.
				if (arc.EndPoint != arc2.EndPoint)
				{
					list.Add(new Line(arc.EndPoint, arc2.EndPoint));
				}
			}
			else
			{
				list.Add(new Line(geoCache.ptStart, geoCache.ptBraceMiddle));
			}
			if (geoCache.dEndAlpha > 0.0)
			{
				Arc arc3 = new Arc(Point3d.Origin, geoCache.dR, -geoCache.dEndAlpha, 0.0);
				Arc arc4 = (Arc)arc3.Clone();
				arc3.TransformBy(Geo.CSToWorld(geoCache.ptEnd - geoCache.vDir * geoCache.dR, geoCache.vDir, vec, inDir));
				arc4.TransformBy(Geo.CSToWorld(geoCache.ptBraceMiddle + geoCache.vDir * geoCache.dR, -geoCache.vDir, -vec, inDir));
				list.Add(arc3);
				list.Add(arc4);
				if (arc3.StartPoint != arc4.StartPoint)
				{
					list.Add(new Line(arc3.StartPoint, arc4.StartPoint));
				}
			}
			else
			{
				list.Add(new Line(geoCache.ptEnd, geoCache.ptBraceMiddle));
			}
			foreach (Entity entity in list)
			{
				// Each brace piece takes its entity properties, such as layer and colour, from the
				// MLeader.
				entity.SetPropertiesFrom(this.BaseEntity);
			}
			return list;
		}

		/// <summary>
		/// Decides whether a label centred at ptText can be joined to the tip by a leader. It
		/// builds the text box along the plane axes, padded by twice the scaled horizontal and
		/// vertical offsets. The width is measured from a temporary DBText using the style's width
		/// factor and obliquing angle, and an empty name gives zero width. The result is false if
		/// any box edge comes nearer the tip than the scaled minimal leader offset, or if any
		/// corner lies on the chord side of the tip along the brace perpendicular.
		/// </summary>
		private bool CalculateUseLeader(Point3d ptText, Point3d ptBraceMiddle, Vector3d vBraceDir)
		{
			bool result = true;
			double num = 0.0;
			if (!string.IsNullOrEmpty(this.FragmentName))
			{
				double num2 = 1.0;
				double obliquingAngle = 0.0;
				using (OpenCloseTransaction openCloseTransaction = new OpenCloseTransaction())
				{
					try
					{
						TextStyleTableRecord textStyleTableRecord = openCloseTransaction.GetObject(this.TextStyle, OpenMode.ForRead) as TextStyleTableRecord;
						num2 = textStyleTableRecord.XScale;
						obliquingAngle = textStyleTableRecord.ObliquingAngle;
					}
					finally
					{
						// Committed in finally so the transaction is closed even when reading the
						// style record throws.
						openCloseTransaction.Commit();
					}
				}
				DBText dBText = new DBText
				{
					TextStyleId = this.TextStyle,
					Height = this.ScaledTextHeight,
					TextString = this.FragmentName,
					WidthFactor = num2,
					Oblique = obliquingAngle
				};
				// The DBText keeps its default placement, so the X of its extents' upper corner
				// serves as the text width.
				num = dBText.GeometricExtents.MaxPoint.X;
				dBText.Dispose();
			}
			IFragmentMarkStyle fragmentMarkStyle = this.Style as IFragmentMarkStyle;
			double currentScale = this.CurrentScale;
			Plane plane = this.BaseEntity.GetPlane();
			Vector3d vec = new Vector3d(plane, Vector2d.XAxis).GetNormal();
			Vector3d for2 = vec.RotateBy(1.5707963267948966, plane.Normal);
			double num3 = 2.0 * fragmentMarkStyle.HorizontalTextOffset * currentScale + num;
			double num4 = 2.0 * fragmentMarkStyle.VerticalTextOffset * currentScale + this.ScaledTextHeight;
			Point3d point3d = ptText - vec * (num3 / 2.0) - for2 * (num4 / 2.0);
			Point3d[] array = new Point3d[]
			{
				point3d,
				point3d + num3 * vec,
				point3d + num3 * vec + num4 * for2,
				point3d + num4 * for2
			};
			Vector3d vector3d = vBraceDir.RotateBy(1.5707963267948966, plane.Normal).GetNormal();
			double num5 = fragmentMarkStyle.MinimalLeaderOffset * currentScale;
			for (int i = 0; i < array.Length; i++)
			{
				// Edges wrap from the last corner back to the first.
				LineSegment3d lineSegment3d = new LineSegment3d(array[i], array[(i + 1) % array.Length]);
				if (lineSegment3d.GetDistanceTo(ptBraceMiddle) < num5 - Tolerance.Global.EqualPoint)
				{
					result = false;
					break;
				}
				if ((ptBraceMiddle - array[i]).DotProduct(vector3d) < -Tolerance.Global.EqualPoint)
				{
					result = false;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Clears, then refills, whichever outputs are not null. Ents receives the label DBText
		/// and, with a leader, its underline and leader line; BBox receives the four corners of the
		/// padded text box used for masking. With a leader, the box is centred at ptText along the
		/// plane axes. Without one, the text follows the brace direction and sits beyond the tip.
		/// Both text axes are negated when that direction has negative plane X, or points straight
		/// down.
		/// </summary>
		private void GenerateTextBlock(List<Entity> Ents, Point3dCollection BBox)
		{
			if (Ents != null)
			{
				Ents.Clear();
			}
			if (BBox != null)
			{
				BBox.Clear();
			}
			FragmentMark.GeoCache geoCache = this.RegenGeoCache(false);
			if (geoCache == null)
			{
				return;
			}
			DBText dBText = null;
			try
			{
				double num = 0.0;
				double scaledTextHeight = this.ScaledTextHeight;
				if (!string.IsNullOrEmpty(this.FragmentName))
				{
					double num2 = 1.0;
					double obliquingAngle = 0.0;
					using (OpenCloseTransaction openCloseTransaction = new OpenCloseTransaction())
					{
						try
						{
							TextStyleTableRecord textStyleTableRecord = openCloseTransaction.GetObject(this.TextStyle, OpenMode.ForRead) as TextStyleTableRecord;
							num2 = textStyleTableRecord.XScale;
							obliquingAngle = textStyleTableRecord.ObliquingAngle;
						}
						finally
						{
							openCloseTransaction.Commit();
						}
					}
					dBText = new DBText
					{
						TextStyleId = this.TextStyle,
						Height = scaledTextHeight,
						TextString = this.FragmentName,
						Position = Point3d.Origin,
						Normal = Vector3d.ZAxis,
						Rotation = 0.0,
						WidthFactor = num2,
						Oblique = obliquingAngle
					};
					num = dBText.GeometricExtents.MaxPoint.X;
				}
				double num3 = 0.0;
				double num4 = 0.0;
				IFragmentMarkStyle fragmentMarkStyle = (IFragmentMarkStyle)this.Style;
				num3 = this.CurrentScale * fragmentMarkStyle.HorizontalTextOffset;
				num4 = this.CurrentScale * fragmentMarkStyle.VerticalTextOffset;
				Plane plane = this.BaseEntity.GetPlane();
				Vector3d vector3d = geoCache.vDir.RotateBy(1.5707963267948966, plane.Normal);
				if (this.UseLeader)
				{
					Vector3d vec = new Vector3d(plane, Vector2d.XAxis).GetNormal();
					Vector3d for2 = vec.RotateBy(1.5707963267948966, plane.Normal);
					double num5 = 2.0 * num3 + num;
					double num6 = 2.0 * num4 + scaledTextHeight;
					Point3d point3d = geoCache.ptText - vec * (num5 / 2.0) - for2 * (num6 / 2.0);
					Point3d point3d2 = point3d + vec * num5;
					// Corners are added only when there is text, so an empty name leaves BBox
					// empty and WorldDraw draws no mask.
					if (BBox != null && dBText != null)
					{
						BBox.Add(point3d);
						BBox.Add(point3d2);
						BBox.Add(point3d2 + for2 * num6);
						BBox.Add(point3d + for2 * num6);
					}
					if (dBText != null && Ents != null)
					{
						// Shifts the origin back by half the text width and height, so the
						// unpadded text is centred on ptText.
						dBText.TransformBy(Geo.CSToWorld(geoCache.ptText - vec * (num / 2.0) - for2 * (scaledTextHeight / 2.0), vec, for2));
						Ents.Add(dBText);
						// Set to null once handed to Ents, which then owns it; a DBText that was
						// not handed over is disposed in the finally block.
						dBText = null;
					}
					if (Ents != null)
					{
						Ents.Add(new Line(point3d, point3d2));
						// The leader starts from whichever end of the bottom edge is nearer the
						// tip.
						Point3d startPoint = (point3d.DistanceTo(geoCache.ptBraceMiddle) <= point3d2.DistanceTo(geoCache.ptBraceMiddle)) ? point3d : point3d2;
						Ents.Add(new Line(startPoint, geoCache.ptBraceMiddle));
					}
				}
				else
				{
					Vector3d for3 = geoCache.vDir;
					Vector3d for4 = vector3d;
					// Text origin: centred along the brace, with its baseline one text height plus
					// the vertical offset beyond the tip, so its top edge sits one vertical offset
					// past the tip.
					Point3d point3d3 = geoCache.ptBraceMiddle - for3 * (num / 2.0) - for4 * (scaledTextHeight + num4);
					bool flag = false;
					Vector2d vector2d = for3.Convert2d(plane);
					// The tolerance check keeps a direction whose plane X is about zero from
					// counting as leftward; such a direction is flipped only when it points down.
					if (vector2d.X < -Tolerance.Global.EqualPoint)
					{
						flag = true;
					}
					else if (Math.Abs(vector2d.X) < Tolerance.Global.EqualPoint && vector2d.Y < 0.0)
					{
						flag = true;
					}
					if (flag)
					{
						for3 = for3.Negate();
						for4 = for4.Negate();
						// After flipping, the text's Y axis points away from the tip, so the
						// baseline moves to one vertical offset past the tip and the text grows
						// outward from there.
						point3d3 = geoCache.ptBraceMiddle - for3 * (num / 2.0) + for4 * num4;
					}
					if (BBox != null && dBText != null)
					{
						// Corner of the padded box, offset from the text origin by the scaled
						// horizontal and vertical margins.
						Point3d point3d4 = point3d3 - for4 * num4 - for3 * num3;
						double num7 = scaledTextHeight + 2.0 * num4;
						double num8 = num + 2.0 * num3;
						BBox.Add(point3d4);
						BBox.Add(point3d4 + for3 * num8);
						BBox.Add(point3d4 + for3 * num8 + for4 * num7);
						BBox.Add(point3d4 + for4 * num7);
					}
					if (dBText != null && Ents != null)
					{
						dBText.TransformBy(Geo.CSToWorld(point3d3, for3, for4));
						Ents.Add(dBText);
						dBText = null;
					}
				}
				if (Ents != null)
				{
					foreach (Entity entity in Ents)
					{
						entity.SetPropertiesFrom(this.BaseEntity);
					}
				}
			}
			finally
			{
				if (dBText != null)
				{
					dBText.Dispose();
				}
			}
		}

		public override string EntityName
		{
			get
			{
				return this.FragmentName;
			}
		}

		public override Guid GetClassID()
		{
			return new Guid(List_of_Guids.FragmentKeyGuid);
		}

		/// <summary>
		/// Draws the label and optional mask under selection marker 15001, and the brace under
		/// 15002. The mask is a filled polygon in the background colour. It is built only when
		/// MaskBackground is on, the entity is not being dragged and proxy graphics are not being
		/// saved; the fill type and colour are restored afterwards. Temporary entities are disposed
		/// straight after drawing.
		/// </summary>
		public override bool WorldDraw(WorldDraw cd)
		{
			cd.SubEntityTraits.SetSelectionMarker((IntPtr)15001);
			if (this.BaseEntity.ContentType == ContentType.MTextContent)
			{
				List<Entity> list = new List<Entity>();
				Point3dCollection point3dCollection = null;
				if (this.MaskBackground && !cd.IsDragging)
				{
					if (cd.RegenType != RegenType.SaveWorldDrawForProxy)
					{
						point3dCollection = new Point3dCollection();
					}
				}
				this.GenerateTextBlock(list, point3dCollection);
				if (point3dCollection != null && point3dCollection.Count >= 3)
				{
					FillType fillType = cd.SubEntityTraits.FillType;
					EntityColor trueColor = cd.SubEntityTraits.TrueColor;
					cd.SubEntityTraits.FillType = FillType.FillAlways;
					cd.SubEntityTraits.TrueColor = BackgroundHelper.GetBgColor(cd);
					cd.RawGeometry.Polygon(point3dCollection);
					cd.SubEntityTraits.FillType = fillType;
					cd.SubEntityTraits.TrueColor = trueColor;
				}
				if (list != null)
				{
					foreach (Entity entity in list)
					{
						entity.WorldDraw(cd);
						entity.Dispose();
					}
				}
			}
			cd.SubEntityTraits.SetSelectionMarker((IntPtr)15002);
			foreach (Entity entity2 in this.GenerateBraceGeo())
			{
				entity2.WorldDraw(cd);
				entity2.Dispose();
			}
			return true;
		}

		/// <summary>
		/// Produces the same label and brace entities that WorldDraw draws, without a mask, and
		/// hands them to entitySet undisposed.
		/// </summary>
		public override void Explode(DBObjectCollection entitySet)
		{
			List<Entity> list = new List<Entity>();
			this.GenerateTextBlock(list, null);
			foreach (Entity entity in list)
			{
				entitySet.Add(entity);
			}
			foreach (Entity entity2 in this.GenerateBraceGeo())
			{
				entitySet.Add(entity2);
			}
		}

		/// <summary>
		/// Grip 0 is the label, skipped when it coincides with an end. Grip 1 is the start, and
		/// grip 2 the end, skipped when it equals the start. Grip 3 is a mirror grip 8
		/// overall-scale units from the end with smaller world X, on the tip side. Grip 4 is an
		/// alignment grip 4 units from the tip along the brace toward larger world X.
		/// MoveGripPointsAt handles ids 0 to 2, while 3 and 4 act through their OnHotGrip
		/// overrides.
		/// </summary>
		public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
		{
			Plane plane = this.BaseEntity.GetPlane();
			Vector3d normal = plane.Normal;
			FragmentMark.GeoCache geoCache = this.RegenGeoCache(false);
			if (geoCache == null)
			{
				return;
			}
			if (geoCache.ptText != geoCache.ptStart && geoCache.ptText != geoCache.ptEnd)
			{
				grips.Add(new TelrarexGripData
				{
					Id = 0,
					GripPoint = geoCache.ptText
				});
			}
			grips.Add(new TelrarexGripData
			{
				Id = 1,
				GripPoint = geoCache.ptStart
			});
			if (geoCache.ptEnd != geoCache.ptStart)
			{
				grips.Add(new TelrarexGripData
				{
					Id = 2,
					GripPoint = geoCache.ptEnd
				});
			}
			Vector3d vec = geoCache.vDir.RotateBy(-1.5707963267948966, normal);
			Point3d point3d;
			if (geoCache.ptEnd.X < geoCache.ptStart.X)
			{
				point3d = geoCache.ptEnd + vec * 8.0 * this.OverallScale;
			}
			else
			{
				point3d = geoCache.ptStart + vec * 8.0 * this.OverallScale;
			}
			grips.Add(new FragmentMark.LeaderMirrorMoveGripData
			{
				Id = 3,
				GripPoint = point3d
			});
			Point3d gripPoint;
			if (geoCache.ptEnd.X < geoCache.ptStart.X)
			{
				gripPoint = geoCache.ptBraceMiddle - 4.0 * geoCache.vDir * this.OverallScale;
			}
			else
			{
				gripPoint = geoCache.ptBraceMiddle + 4.0 * geoCache.vDir * this.OverallScale;
			}
			grips.Add(new FragmentMark.LeaderTextAlignGripData
			{
				Id = 4,
				GripPoint = gripPoint
			});
		}

		/// <summary>
		/// Moves the label to ptNew and chooses the leader mode. If ptNew lies beyond the chord on
		/// the side away from the tip, the start and end are swapped so the tip turns toward it,
		/// using ends read before the swap. If the text box at ptNew would not clear the tip, ptNew
		/// is replaced by the spot beyond the tip. UseLeader is then set to that outcome.
		/// </summary>
		public void MoveContentsSmart(Point3d ptNew)
		{
			FragmentMark.GeoCache geoCache = this.RegenGeoCache(true);
			if (geoCache != null)
			{
				Plane plane = this.BaseEntity.GetPlane();
				if (geoCache.vDir.RotateBy(1.5707963267948966, plane.Normal).DotProduct(geoCache.ptStart - ptNew) < -double.Epsilon)
				{
					this.StartPoint = geoCache.ptEnd;
					this.EndPoint = geoCache.ptStart;
					geoCache = this.RegenGeoCache(true);
				}
				bool flag = this.CalculateUseLeader(ptNew, geoCache.ptBraceMiddle, geoCache.vDir);
				if (!flag)
				{
					Vector3d vec = geoCache.vDir.RotateBy(1.5707963267948966, plane.Normal);
					IFragmentMarkStyle fragmentMarkStyle = this.Style as IFragmentMarkStyle;
					ptNew = geoCache.ptBraceMiddle - vec * (this.ScaledTextHeight / 2.0 + fragmentMarkStyle.VerticalTextOffset * this.CurrentScale);
				}
				this.UseLeader = flag;
			}
			this.ContentsPosition = ptNew;
		}

		/// <summary>
		/// Swaps the two ends so the brace bulges to the other side, then regenerates and centres
		/// the label beyond the new tip; UseLeader is left unchanged.
		/// </summary>
		public void MirrorSmart()
		{
			FragmentMark.GeoCache geoCache = this.RegenGeoCache(true);
			if (geoCache != null)
			{
				this.StartPoint = geoCache.ptEnd;
				this.EndPoint = geoCache.ptStart;
				geoCache = this.RegenGeoCache(true);
				Plane plane = this.BaseEntity.GetPlane();
				Vector3d vec = geoCache.vDir.RotateBy(1.5707963267948966, plane.Normal);
				IFragmentMarkStyle fragmentMarkStyle = this.Style as IFragmentMarkStyle;
				this.ContentsPosition = geoCache.ptBraceMiddle - vec * (this.ScaledTextHeight / 2.0 + fragmentMarkStyle.VerticalTextOffset * this.CurrentScale);
			}
		}

		/// <summary>
		/// Each grip is cast to TelrarexGripData. Id 0 moves the label through MoveContentsSmart,
		/// starting from AlternateBasePoint when it is set. Ids 1 and 2 ignore zero offsets. When
		/// their end has no leader line, they add one at the new point; otherwise they move the end
		/// and rerun MoveContentsSmart at the current label position, so the side and leader choice
		/// follow the new brace. The cache is reset after each grip, and SaveXProp runs once at the
		/// end.
		/// </summary>
		public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
		{
			foreach (TelrarexGripData telrarexGripData in grips)
			{
				switch (telrarexGripData.Id)
				{
				case 0:
				{
					Point3d? alternateBasePoint = telrarexGripData.AlternateBasePoint;
					Point3d ptNew = ((alternateBasePoint != null) ? alternateBasePoint.GetValueOrDefault() : telrarexGripData.GripPoint) + offset;
					this.MoveContentsSmart(ptNew);
					break;
				}
				case 1:
					if (!offset.IsZeroLength())
					{
						Point3d ptNew = telrarexGripData.GripPoint + offset;
						if (this.StartLeaderIndex < 0)
						{
							this.BaseEntity.AddLeaderLine(ptNew);
						}
						else
						{
							this.StartPoint = ptNew;
							this.MoveContentsSmart(this.ContentsPosition);
						}
					}
					break;
				case 2:
					if (!offset.IsZeroLength())
					{
						Point3d ptNew = telrarexGripData.GripPoint + offset;
						if (this.EndLeaderIndex < 0)
						{
							this.BaseEntity.AddLeaderLine(ptNew);
						}
						else
						{
							this.EndPoint = ptNew;
							this.MoveContentsSmart(this.ContentsPosition);
						}
					}
					break;
				}
				this.ResetGeoCache();
			}
			this.SaveXProp();
		}

		/// <summary>
		/// End snap offers both brace ends and the tip, insertion snap offers the label position,
		/// and other modes add nothing.
		/// </summary>
		public override void GetObjectSnapPoints(ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds)
		{
			FragmentMark.GeoCache geoCache = this.RegenGeoCache(false);
			switch (snapMode)
			{
			case ObjectSnapModes.ModeEnd:
				if (geoCache == null)
				{
					return;
				}
				snapPoints.Add(geoCache.ptStart);
				snapPoints.Add(geoCache.ptEnd);
				snapPoints.Add(geoCache.ptBraceMiddle);
				return;
			case ObjectSnapModes.ModeIns:
				break;
			default:
				return;
			}
			snapPoints.Add(this.ContentsPosition);
		}

		/// <summary>
		/// A negative determinant means a reflection, which reverses which side of the start-to-end
		/// direction the tip is built on. Swapping the first vertices of the two leader lines puts
		/// the tip where the mirror image places it.
		/// </summary>
		public override void TransformBy(Matrix3d transform)
		{
			base.TransformBy(transform);
			if (transform.GetDeterminant() < 0.0)
			{
				int startLeaderIndex = this.StartLeaderIndex;
				int endLeaderIndex = this.EndLeaderIndex;
				if (startLeaderIndex >= 0 && endLeaderIndex >= 0 && startLeaderIndex != endLeaderIndex)
				{
					Point3d vertex = this.BaseEntity.GetVertex(startLeaderIndex, 0);
					Point3d vertex2 = this.BaseEntity.GetVertex(endLeaderIndex, 0);
					this.BaseEntity.SetVertex(startLeaderIndex, 0, vertex2);
					this.BaseEntity.SetVertex(endLeaderIndex, 0, vertex);
				}
			}
		}

		/// <summary>
		/// Normalises the MLeader: MText content, a text height of 1.0 when it is not positive,
		/// horizontal attachment with top-of-top on both sides, and no dogleg or landing. It keeps
		/// the first two leader lines that have at least two vertices and removes the rest. Any
		/// shortfall is added: with one line left, a second is placed 4 units along plane X from
		/// its first vertex. With none, two are placed 4 units apart, centred one unit along plane
		/// Y from the text location.
		/// </summary>
		public override bool Validate()
		{
			if (!base.Validate())
			{
				return false;
			}
			MLeader baseEntity = this.BaseEntity;
			if (baseEntity.ContentType != ContentType.MTextContent)
			{
				baseEntity.ContentType = ContentType.MTextContent;
				using (MText value = new MText())
				{
					baseEntity.MText = value;
				}
			}
			else
			{
				MText mText = null;
				try
				{
					// If reading the MText throws, a fresh MText is installed instead; either way
					// the local object is disposed.
					mText = baseEntity.MText;
				}
				catch (System.Exception)
				{
					mText = new MText();
					baseEntity.MText = mText;
				}
				finally
				{
					if (mText != null)
					{
						mText.Dispose();
					}
				}
			}
			if (baseEntity.TextHeight <= 0.0)
			{
				baseEntity.TextHeight = 1.0;
			}
			baseEntity.TextAttachmentDirection = TextAttachmentDirection.AttachmentHorizontal;
			baseEntity.EnableDogleg = false;
			baseEntity.EnableLanding = false;
			baseEntity.SetTextAttachmentType(TextAttachmentType.AttachmentTopOfTop, LeaderDirectionType.LeftLeader);
			baseEntity.SetTextAttachmentType(TextAttachmentType.AttachmentTopOfTop, LeaderDirectionType.RightLeader);
			List<int> list = new List<int>(2);
			foreach (int num in baseEntity.GetLeaderIndexes())
			{
				foreach (int num2 in baseEntity.GetLeaderLineIndexes(num))
				{
					if (list.Count >= 2 || baseEntity.VerticesCount(num2) < 2)
					{
						baseEntity.RemoveLeaderLine(num2);
					}
					else
					{
						list.Add(num2);
					}
				}
			}
			if (list.Count < 2)
			{
				Plane plane = baseEntity.GetPlane();
				Vector3d vec = new Vector3d(plane, Vector2d.XAxis).GetNormal();
				Vector3d for2 = new Vector3d(plane, Vector2d.YAxis).GetNormal();
				double k = 1.0;
				if (list.Count == 1)
				{
					Point3d firstVertex = baseEntity.GetFirstVertex(list[0]);
					list.Add(baseEntity.AddLeaderLine(firstVertex + 4.0 * k * vec));
				}
				else if (list.Count == 0)
				{
					Point3d point3d = baseEntity.TextLocation + k * for2;
					list.Add(baseEntity.AddLeaderLine(point3d - 2.0 * k * vec));
					list.Add(baseEntity.AddLeaderLine(point3d + 2.0 * k * vec));
				}
			}
			return true;
		}

		/// <summary>
		/// Geometry derived by RegenGeoCache: the brace ends, label point, tip, unit start-to-end
		/// direction, scaled arc radius and the sweep angle for each half.
		/// </summary>
		private class GeoCache
		{
			public Point3d ptStart;

			public Point3d ptEnd;

			public Point3d ptText;

			public Point3d ptBraceMiddle;

			public Vector3d vDir;

			public double dR;

			public double dStartAlpha;

			public double dEndAlpha;
		}

		/// <summary>
		/// Grip 4 prompts for Left, Center or Right and sets the MLeader text alignment. A
		/// cancelled prompt changes nothing, but SaveXProp still runs. Returning GetNewGripPoints
		/// makes AutoCAD request the grips again.
		/// </summary>
		private class LeaderTextAlignGripData : TelrarexTextAlignGripData
		{
			public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
			{
				Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
				Autodesk.AutoCAD.EditorInput.Editor editor = mdiActiveDocument.Editor;
				Autodesk.AutoCAD.DatabaseServices.TransactionManager transactionManager = mdiActiveDocument.Database.TransactionManager;
				using (Transaction transaction = transactionManager.StartTransaction())
				{
					// The entity is opened for write in its own transaction, with LoadXProp before
					// the change and SaveXProp after it.
					DBObject @object = transaction.GetObject(entityId, OpenMode.ForWrite);
					EntityWrapper wrapper = EntityWrapper.GetWrapper((Entity)@object);
					if (wrapper != null && wrapper is FragmentMark)
					{
						FragmentMark fragmentMark = (FragmentMark)wrapper;
						fragmentMark.LoadXProp();
						PromptKeywordOptions promptKeywordOptions = new PromptKeywordOptions(Resources.ChooseTextAlignment, "Left Center Right");
						PromptResult keywords = editor.GetKeywords(promptKeywordOptions);
						if (keywords.Status == PromptStatus.OK)
						{
							string stringResult = keywords.StringResult;
							if (stringResult != null)
							{
								if (!(stringResult == "Left"))
								{
									if (!(stringResult == "Center"))
									{
										if (stringResult == "Right")
										{
											fragmentMark.BaseEntity.TextAlignmentType = TextAlignmentType.RightAlignment;
										}
									}
									else
									{
										fragmentMark.BaseEntity.TextAlignmentType = TextAlignmentType.CenterAlignment;
									}
								}
								else
								{
									fragmentMark.BaseEntity.TextAlignmentType = TextAlignmentType.LeftAlignment;
								}
							}
						}
						fragmentMark.SaveXProp();
					}
					transaction.Commit();
				}
				return GripData.ReturnValue.GetNewGripPoints;
			}
		}

		/// <summary>
		/// Grip 3 mirrors the brace to the other side of its chord through MirrorSmart inside a
		/// write transaction, then asks for new grips.
		/// </summary>
		private class LeaderMirrorMoveGripData : TelrarexMirrorMoveGripData
		{
			public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
			{
				Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
				Autodesk.AutoCAD.DatabaseServices.TransactionManager transactionManager = mdiActiveDocument.Database.TransactionManager;
				using (Transaction transaction = transactionManager.StartTransaction())
				{
					DBObject @object = transaction.GetObject(entityId, OpenMode.ForWrite);
					EntityWrapper wrapper = EntityWrapper.GetWrapper((Entity)@object);
					if (wrapper != null && wrapper is FragmentMark)
					{
						FragmentMark fragmentMark = (FragmentMark)wrapper;
						fragmentMark.LoadXProp();
						fragmentMark.MirrorSmart();
						fragmentMark.SaveXProp();
					}
					transaction.Commit();
				}
				return GripData.ReturnValue.GetNewGripPoints;
			}
		}
	}
}
