/*
 * Implements an orthogonal grid plan entity: a block reference whose block MapToBlock fills with
 * one separate axis entity per vertical and horizontal axis, followed by rotated dimensions. The
 * axis data lives in a binary buffer wrapped by OrthogonalGridPlanData. Grip drags
 * (MoveGripPointsAt), transforms and the display-flag setters all edit Data first. Normalize,
 * RecalculateDimTextPoints and MapToBlock then rebuild the block entities, and SaveXProp persists
 * the state. The four MarkersDimensions values record on which ends markers and dimensions appear,
 * and the Data getter copies them into the data object each time it is read. Older stored layouts
 * (versions 0, 256 and 512) are decoded by the nested AxisProps record classes and converted by
 * rebuilding the block, while WorldDraw draws a preview from the same data during dragging.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;

using AppException = Autodesk.AutoCAD.Runtime.Exception;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Telrarex.Common;
using Telrarex.Styles;
using Telrarex.GripPoints;

namespace Telrarex.Entities
{
    /// <summary>
    /// The grid has two perpendicular families of axes. Vertical axes sit at their Position along
    /// the plane's rotated X direction and span SecondPositionStart..SecondPositionEnd along Y.
    /// Horizontal axes sit at their Position along Y and span FirstPositionStart..FirstPositionEnd
    /// along X. WorldDraw, MapToBlock and the grip code all build geometry this way.
    /// </summary>
    public class OrthogonalGridPlan : GridPlan
    {
	/// <summary>
	/// Combined marker and dimension placement for vertical axes. ShowMarkersV and ShowDimensionsV
	/// are both views over this one value, so the default FirstFirst means markers and dimensions
	/// both on the start side.
	/// </summary>
	MarkersDimensionsType _markersDimensionsV = MarkersDimensionsType.FirstFirst;
	/// <summary>
	/// Persisted through DimensionsTypeV with the same default as the markers value; the version
	/// 512 conversion resets it to FirstFirst.
	/// </summary>
	MarkersDimensionsType _dimTypesV = MarkersDimensionsType.FirstFirst;
	/// <summary>
	/// Horizontal counterpart of _markersDimensionsV, read by ShowMarkersH and ShowDimensionsH.
	/// </summary>
	MarkersDimensionsType _markersDimensionsH = MarkersDimensionsType.FirstFirst;
	/// <summary>
	/// Persisted through DimensionsTypeH; reset to FirstFirst by the version 512 conversion.
	/// </summary>
	MarkersDimensionsType _dimTypesH = MarkersDimensionsType.FirstFirst;

	/// <summary>
	/// Wraps an existing entity. MapToBlock builds a temporary instance this way only to reach the
	/// style of a block reference.
	/// </summary>
	public OrthogonalGridPlan(Entity acadEnt) : base(acadEnt)
	{
	}

	/// <summary>
	/// Same wrapper, also passing the overrule on to the base class.
	/// </summary>
	public OrthogonalGridPlan(Entity acadEnt, Overrule overrule) :
	    base(acadEnt, overrule)
	{
	}

	public override void TransformBy(Matrix3d transform)
	{
	    // перехватываем TransformBy:
		//	базовая сущность никогда не должна масштабироваться
		//	масштабирование происходит на уровне ratio
	    base.TransformBy(transform);
	    // Setting ScaleFactors back to 1 removes any scale the base TransformBy put on the block
	    // reference. Size changes are carried by the axis positions instead, so the marker
	    // geometry is not stretched.
	    BaseEntity.ScaleFactors = new Scale3d(1, 1, 1);
	    // The absolute value keeps positions from changing sign when the matrix reports a negative
	    // scale, as a mirror does. Example: scaling by 2 gives curScale 2, so an axis at Position
	    // 6000 moves to 12000 and its dimension text point doubles too.
	    double curScale = Math.Abs(transform.GetScale());
	    IOrthogonalGridPlanStyle style = Style as IOrthogonalGridPlanStyle;
	    // Scales only each axis Position and its two dimension text coordinates. It has to run
	    // before the recalculation and block mapping so that both work from the scaled values.
	    Data.Scale(curScale);
	    // Text points of dimensions not moved by hand are recomputed against the new positions.
	    // OverallScale itself is not changed here.
	    Data.RecalculateDimTextPoints(style, OverallScale);
	    // Rebuilds the separate axes and dimensions inside the block from the updated data.
	    Data.MapToBlock(this.BaseEntity, OverallScale);
	    // Persists the new state; this class's SaveXProp recalculates the text points once more
	    // before the base save.
	    SaveXProp();
	}

	/// <summary>
	/// Stored as a 16-bit integer XData field with default FirstFirst through the XProperty
	/// attribute. Assigning it directly moves the marker side and the dimension side together.
	/// ShowMarkersV and ShowDimensionsV translate single-side requests into this value.
	/// </summary>
	[XPropertyAttribute((short)DxfCode.ExtendedDataInteger16, MarkersDimensionsType.FirstFirst)]
	public MarkersDimensionsType MarkersDimensionsV
	{
	    get
	    {
		// Each accessor of the persisted properties calls OnProperty before touching its field, as
		// the Data getter also does.
		OnProperty();
		return _markersDimensionsV;
	    }
	    set
	    {
		OnProperty();
		_markersDimensionsV = value;
	    }
	}

	/// <summary>
	/// Persisted with the same XData encoding and default as MarkersDimensionsV.
	/// </summary>
	[XPropertyAttribute((short)DxfCode.ExtendedDataInteger16, MarkersDimensionsType.FirstFirst)]
	public MarkersDimensionsType DimensionsTypeV
	{
	    get
	    {
		OnProperty();
		return _dimTypesV;
	    }
	    set
	    {
		OnProperty();
		_dimTypesV = value;
	    }
	}

	/// <summary>
	/// Horizontal counterpart of MarkersDimensionsV, read by ShowMarkersH and ShowDimensionsH.
	/// </summary>
	[XPropertyAttribute((short)DxfCode.ExtendedDataInteger16, MarkersDimensionsType.FirstFirst)]
	public MarkersDimensionsType MarkersDimensionsH
	{
	    get
	    {
		OnProperty();
		return _markersDimensionsH;
	    }
	    set
	    {
		OnProperty();
		_markersDimensionsH = value;
	    }
	}

	/// <summary>
	/// Horizontal counterpart of DimensionsTypeV, persisted the same way.
	/// </summary>
	[XPropertyAttribute((short)DxfCode.ExtendedDataInteger16, MarkersDimensionsType.FirstFirst)]
	public MarkersDimensionsType DimensionsTypeH
	{
	    get
	    {
		OnProperty();
		return _dimTypesH;
	    }
	    set
	    {
		OnProperty();
		_dimTypesH = value;
	    }
	}

	/// <summary>
	/// Derives marker visibility from MarkersDimensionsV. BothFirst and BothSecond map to Both,
	/// FirstFirst to Start and SecondSecond to End, and any other stored value falls back to Start.
	/// </summary>
	public GridShowMarkersType ShowMarkersV
	{
	    get
	    {
		switch (MarkersDimensionsV)
		{
		    case MarkersDimensionsType.BothFirst:
			return GridShowMarkersType.Both;
		    case MarkersDimensionsType.BothSecond:
			return GridShowMarkersType.Both;
		    case MarkersDimensionsType.FirstFirst:
			return GridShowMarkersType.Start;
		    case MarkersDimensionsType.SecondSecond:
			return GridShowMarkersType.End;
		}
		return GridShowMarkersType.Start;
	    }
	    set
	    {
		// Setting Start or End also moves the dimensions to that side, because FirstFirst and
		// SecondSecond put markers and dimensions on the same side. Example: starting from
		// BothSecond, setting Start gives FirstFirst, so ShowDimensionsV turns from End to Start.
		switch (value)
		{
		    case GridShowMarkersType.Both:
			// Choosing Both keeps the current dimension side: FirstFirst becomes BothFirst and
			// SecondSecond becomes BothSecond. A value already of the Both kind is left as it is.
			if (MarkersDimensionsV == MarkersDimensionsType.FirstFirst)
			    MarkersDimensionsV = MarkersDimensionsType.BothFirst;
			else if (MarkersDimensionsV == MarkersDimensionsType.SecondSecond)
			    MarkersDimensionsV = MarkersDimensionsType.BothSecond;
			break;
		    case GridShowMarkersType.Start:
			MarkersDimensionsV = MarkersDimensionsType.FirstFirst;
			break;
		    case GridShowMarkersType.End:
			MarkersDimensionsV = MarkersDimensionsType.SecondSecond;
			break;
		    default:
			break;
		}
		// Pushes the new flags into the data object and refreshes the unmodified dimension text
		// points. The block entities are not rebuilt here, so they change only on a later
		// MapToBlock.
		UpdateMarkersDimensionsData();
		Data.RecalculateDimTextPoints((IOrthogonalGridPlanStyle)Style,
		    OverallScale);
	    }
	}

	/// <summary>
	/// Horizontal counterpart of ShowMarkersV, reading and writing MarkersDimensionsH with the same
	/// mapping.
	/// </summary>
	public GridShowMarkersType ShowMarkersH
	{
	    get
	    {
		switch (MarkersDimensionsH)
		{
		    case MarkersDimensionsType.BothFirst:
			return GridShowMarkersType.Both;
		    case MarkersDimensionsType.BothSecond:
			return GridShowMarkersType.Both;
		    case MarkersDimensionsType.FirstFirst:
			return GridShowMarkersType.Start;
		    case MarkersDimensionsType.SecondSecond:
			return GridShowMarkersType.End;
		}
		return GridShowMarkersType.Start;
	    }
	    set
	    {
		switch (value)
		{
		    // From FirstFirst or SecondSecond this becomes the matching Both value; Both values
		    // stay unchanged.
		    case GridShowMarkersType.Both:
			if (MarkersDimensionsH == MarkersDimensionsType.FirstFirst)
			    MarkersDimensionsH = MarkersDimensionsType.BothFirst;
			else if (MarkersDimensionsH == MarkersDimensionsType.SecondSecond)
			    MarkersDimensionsH = MarkersDimensionsType.BothSecond;
			break;
		    case GridShowMarkersType.Start:
			MarkersDimensionsH = MarkersDimensionsType.FirstFirst;
			break;
		    case GridShowMarkersType.End:
			MarkersDimensionsH = MarkersDimensionsType.SecondSecond;
			break;
		    default:
			break;
		}
		// Same follow-up as the vertical setter: sync the data flags, then refresh the unmodified
		// dimension text points.
		UpdateMarkersDimensionsData();
		Data.RecalculateDimTextPoints((IOrthogonalGridPlanStyle)Style,
		    OverallScale);
	    }
	}

	/// <summary>
	/// Derives the dimension side from MarkersDimensionsV. BothFirst and FirstFirst give Start,
	/// BothSecond and SecondSecond give End, and unknown values give Start.
	/// </summary>
	public GridShowDimensionsType ShowDimensionsV
	{
	    get
	    {
		switch (MarkersDimensionsV)
		{
		    case MarkersDimensionsType.BothFirst:
			return GridShowDimensionsType.Start;
		    case MarkersDimensionsType.BothSecond:
			return GridShowDimensionsType.End;
		    case MarkersDimensionsType.FirstFirst:
			return GridShowDimensionsType.Start;
		    case MarkersDimensionsType.SecondSecond:
			return GridShowDimensionsType.End;
		}
		return GridShowDimensionsType.Start;
	    }
	    set
	    {
		// Only a value of the Both kind can change its dimension side. With FirstFirst or
		// SecondSecond the request is ignored, since those values tie the dimensions to the single
		// marker side. Example: BothFirst with End becomes BothSecond, while FirstFirst with End
		// stays FirstFirst.
		switch (value)
		{
		    case GridShowDimensionsType.End:
			if (MarkersDimensionsV == MarkersDimensionsType.BothFirst)
			    MarkersDimensionsV = MarkersDimensionsType.BothSecond;
			break;
		    case GridShowDimensionsType.Start:
			if (MarkersDimensionsV == MarkersDimensionsType.BothSecond)
			    MarkersDimensionsV = MarkersDimensionsType.BothFirst;
			break;
		    default:
			break;
		}
		// Even when nothing changed, the flags are re-synced and the text points recomputed.
		UpdateMarkersDimensionsData();
		Data.RecalculateDimTextPoints((IOrthogonalGridPlanStyle)Style,
		    OverallScale);
	    }
	}

	/// <summary>
	/// Horizontal counterpart of ShowDimensionsV over MarkersDimensionsH.
	/// </summary>
	public GridShowDimensionsType ShowDimensionsH
	{
	    get
	    {
		switch (MarkersDimensionsH)
		{
		    case MarkersDimensionsType.BothFirst:
			return GridShowDimensionsType.Start;
		    case MarkersDimensionsType.BothSecond:
			return GridShowDimensionsType.End;
		    case MarkersDimensionsType.FirstFirst:
			return GridShowDimensionsType.Start;
		    case MarkersDimensionsType.SecondSecond:
			return GridShowDimensionsType.End;
		}
		return GridShowDimensionsType.Start;
	    }
	    set
	    {
		// Same rule as the vertical setter: only BothFirst and BothSecond switch between each
		// other.
		switch (value)
		{
		    case GridShowDimensionsType.End:
			if (MarkersDimensionsH == MarkersDimensionsType.BothFirst)
			    MarkersDimensionsH = MarkersDimensionsType.BothSecond;
			break;
		    case GridShowDimensionsType.Start:
			if (MarkersDimensionsH == MarkersDimensionsType.BothSecond)
			    MarkersDimensionsH = MarkersDimensionsType.BothFirst;
			break;
		    default:
			break;
		}
		UpdateMarkersDimensionsData();
		Data.RecalculateDimTextPoints((IOrthogonalGridPlanStyle)Style,
		    OverallScale);
	    }
	}

	/// <summary>
	/// Decodes the version 0 per-axis binary record. Each record is 87 bytes: offset, two
	/// elevations, marker offset, marker count, nine 4-byte text fields, a modified flag and the
	/// dimension text point. ConvertFromVersion0 reads one record per axis after a 4-byte count
	/// header.
	/// </summary>
	public class AxisPropsv0
	{
	    public double Offset = 0;

	    public double StartElevation = 0;

	    public double EndElevation = 0;

	    public double MarkerOffset = 0;

	    /// <summary>
	    /// Defaults to one marker; the record stores the count as an unsigned 16-bit value.
	    /// </summary>
	    public ushort NumOfMarkers = 1;

	    /// <summary>
	    /// Each prefix, name and suffix takes exactly this many bytes in the record, so longer
	    /// texts are cut and shorter ones are zero-padded.
	    /// </summary>
	    const int MAXNAMECHARS = 4;
	    public string Prefix1;

	    public string Name1;

	    public string Suffix1;

	    public string Prefix2;

	    public string Name2;

	    public string Suffix2;

	    public string Prefix3;

	    public string Name3;

	    public string Suffix3;

	    /// <summary>
	    /// Copied into the new axis data during conversion. When it is true,
	    /// RecalculateDimTextPoints keeps the stored text point instead of recomputing it.
	    /// </summary>
	    public bool DimIsModified = false;

	    public double DimXTextMarker;

	    public double DimYTextMarker;

	    /// <summary>
	    /// Every text field starts as an empty string, so a fresh instance can be saved without
	    /// null texts.
	    /// </summary>
	    public AxisPropsv0() : base()
	    {
		NumOfMarkers = 1;
		Name1 = Name2 = Name3 = String.Empty;
		Prefix1 = Prefix2 = Prefix3 = String.Empty;
		Suffix1 = Suffix2 = Suffix3 = String.Empty;
	    }

	    /// <summary>
	    /// Fixed record length: 4 doubles (32) + UInt16 (2) + 9 texts of 4 bytes (36) + flag byte
	    /// (1) + 2 doubles (16) = 87 bytes.
	    /// </summary>
	    public static int GetSize()
	    {
		return 87;
	    }

	    /// <summary>
	    /// Encodes a text in code page 1251 into a fixed 4-byte field. Null is treated as empty,
	    /// longer byte sequences keep only their first 4 bytes, and shorter ones leave trailing
	    /// zero bytes. Example: "A1" yields the bytes for A and 1 followed by 0, 0.
	    /// </summary>
	    byte[] CodeString(string s)
	    {
		if (s == null)
		{
		    s = String.Empty;
		}
		byte[] bytes = System.Text.Encoding.GetEncoding(1251).GetBytes(s);
		byte[] result = new byte[MAXNAMECHARS];
		if (bytes.Length >= MAXNAMECHARS)
		{
		    Array.Copy(bytes, 0, result, 0, MAXNAMECHARS);
		}
		else
		{
		    Array.Copy(bytes, 0, result, 0, bytes.Length);
		}
		return result;
	    }

	    /// <summary>
	    /// Rebuilds a string from a decoded 4-char field by dropping every NUL char, wherever it
	    /// sits. A field A, 1, NUL, NUL gives "A1", which undoes the zero padding from CodeString.
	    /// </summary>
	    string EncodeString(char[] s)
	    {
		string result = String.Empty;
		for (int i = 0; i < s.Length; i++)
		{
		    if (s[i] != 0)
		    {
			result += s[i].ToString();
		    }
		}
		return result;
	    }

	    /// <summary>
	    /// Writes the 87-byte layout at startIndex. The array needs at least startIndex + 87 bytes,
	    /// otherwise Array.Copy throws.
	    /// </summary>
	    public void SaveToByteArray(byte[] arr, int startIndex)
	    {
		Array.Copy(BitConverter.GetBytes(Offset), 0, arr, startIndex, 8);
		Array.Copy(BitConverter.GetBytes(StartElevation), 0, arr, startIndex + 8, 8);
		Array.Copy(BitConverter.GetBytes(EndElevation), 0, arr, startIndex + 16, 8);
		Array.Copy(BitConverter.GetBytes(MarkerOffset), 0, arr, startIndex + 24, 8);
		// The marker count takes bytes 32 and 33 of the record, so the texts start at byte 34.
		Array.Copy(BitConverter.GetBytes(NumOfMarkers), 0, arr, startIndex + 32, 2);
		byte[] tmpArr = CodeString(Prefix1);
		// Texts are laid out as Prefix, Name, Suffix for each of the three names, at 34 + k * 4
		// for k = 0..8.
		Array.Copy(tmpArr, 0, arr, startIndex + 2 + 32, MAXNAMECHARS);
		tmpArr = CodeString(Name1);
		Array.Copy(tmpArr, 0, arr, startIndex + 2 + 32 + 1 * MAXNAMECHARS, MAXNAMECHARS);
		tmpArr = CodeString(Suffix1);
		Array.Copy(tmpArr, 0, arr, startIndex + 2 + 32 + 2 * MAXNAMECHARS, MAXNAMECHARS);
		tmpArr = CodeString(Prefix2);
		Array.Copy(tmpArr, 0, arr, startIndex + 2 + 32 + 3 * MAXNAMECHARS, MAXNAMECHARS);
		tmpArr = CodeString(Name2);
		Array.Copy(tmpArr, 0, arr, startIndex + 2 + 32 + 4 * MAXNAMECHARS, MAXNAMECHARS);
		tmpArr = CodeString(Suffix2);
		Array.Copy(tmpArr, 0, arr, startIndex + 2 + 32 + 5 * MAXNAMECHARS, MAXNAMECHARS);
		tmpArr = CodeString(Prefix3);
		Array.Copy(tmpArr, 0, arr, startIndex + 2 + 32 + 6 * MAXNAMECHARS, MAXNAMECHARS);
		tmpArr = CodeString(Name3);
		Array.Copy(tmpArr, 0, arr, startIndex + 2 + 32 + 7 * MAXNAMECHARS, MAXNAMECHARS);
		tmpArr = CodeString(Suffix3);
		Array.Copy(tmpArr, 0, arr, startIndex + 2 + 32 + 8 * MAXNAMECHARS, MAXNAMECHARS);
		// The flag byte sits 34 + 36 = 70 bytes after startIndex, and the two text point doubles
		// follow at 71 and 79.
		int curPos = startIndex + 32 + 2 + 9 * MAXNAMECHARS;
		// curPos  - позиция начала флага
		if (DimIsModified)
		{
		    arr[curPos] = 1;
		}
		else
		{
		    arr[curPos] = 0;
		}
		Array.Copy(BitConverter.GetBytes(DimXTextMarker),
		    0, arr, curPos + 1, 8);
		Array.Copy(BitConverter.GetBytes(DimYTextMarker), 0,
		    arr, curPos + 1 + 8, 8);
	    }

	    /// <summary>
	    /// Mirror of SaveToByteArray that reads the same offsets, so the two methods must change
	    /// together.
	    /// </summary>
	    public void LoadFromByteArray(byte[] arr, int startIndex)
	    {
		Offset = BitConverter.ToDouble(arr, startIndex);
		StartElevation = BitConverter.ToDouble(arr, startIndex + 8);
		EndElevation = BitConverter.ToDouble(arr, startIndex + 16);
		MarkerOffset = BitConverter.ToDouble(arr, startIndex + 24);
		// Offsets 0, 8, 16 and 24 hold the four doubles and offset 32 holds the marker count,
		// matching the writer.
		NumOfMarkers = BitConverter.ToUInt16(arr, startIndex + 32);
		int curpos = startIndex + 32 + 2;

		// Each text is decoded from its 4-byte slot and stripped of NUL chars; curpos then
		// advances by 4.
		char[] charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Prefix1 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Name1 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Suffix1 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Prefix2 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Name2 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Suffix2 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Prefix3 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Name3 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Suffix3 = EncodeString(charr);
		curpos += MAXNAMECHARS;

		// Any non-zero byte counts as modified, although SaveToByteArray only ever writes 0 or 1.
		if (arr[curpos] == 0)
		{
		    DimIsModified = false;
		}
		else
		{
		    DimIsModified = true;
		}
		// The text point doubles sit right after the flag byte, at flag + 1 and flag + 9.
		DimXTextMarker = BitConverter.ToDouble(arr, curpos + 1);
		DimYTextMarker = BitConverter.ToDouble(arr, curpos + 1 + 8);
	    }
	}

	/// <summary>
	/// Decodes the version 512 per-axis record of 143 bytes. Unlike the version 0 and 256 records
	/// it already holds overhang and additional fracture offsets, so ConvertFromVersion512 copies
	/// them instead of deriving them from elevations.
	/// </summary>
	public class AxisPropsv512
	{
	    public double Position;

	    public double FirstMarkerSkew;

	    public double SecondMarkerSkew;

	    /// <summary>
	    /// Written as an unsigned 16-bit count between the skews and the orientation marker
	    /// offsets.
	    /// </summary>
	    public ushort NumberOfMarkers;

	    public double OrientationMarkerOffsetFirst;

	    public double OrientationMarkerOffsetSecond;

	    public double Overhang;

	    public double AdditionalFractureOffsetFirst;

	    public double AdditionalFractureOffsetSecond;

	    const int MAXNAMECHARS = 4;
	    public string Prefix1;

	    public string Name1;

	    public string Suffix1;

	    public string Prefix2;

	    public string Name2;

	    public string Suffix2;

	    public string Prefix3;

	    public string Name3;

	    public string Suffix3;

	    public string OrientationMarkerPrefixFirst;

	    public string OrientationMarkerNameFirst;

	    public string OrientationMarkerSuffixFirst;

	    public string OrientationMarkerPrefixSecond;

	    public string OrientationMarkerNameSecond;

	    public string OrientationMarkerSuffixSecond;

	    public bool DimIsModified;

	    public double DimXTextMarker;

	    public double DimYTextMarker;

	    /// <summary>
	    /// Every numeric field starts at 0 except the marker count, which starts at 1, and every
	    /// text starts empty.
	    /// </summary>
	    public AxisPropsv512() : base()
	    {
		Position = 0;
		FirstMarkerSkew = 0;
		SecondMarkerSkew = 0;
		NumberOfMarkers = 1;
		Name1 = Name2 = Name3 = String.Empty;
		Prefix1 = Prefix2 = Prefix3 = String.Empty;
		Suffix1 = Suffix2 = Suffix3 = String.Empty;
		OrientationMarkerPrefixFirst =
		    OrientationMarkerNameFirst =
		    OrientationMarkerSuffixFirst = String.Empty;
		OrientationMarkerPrefixSecond =
		    OrientationMarkerNameSecond =
		    OrientationMarkerSuffixSecond = String.Empty;
		OrientationMarkerOffsetFirst = 0;
		OrientationMarkerOffsetSecond = 0;
		Overhang = 0;
		AdditionalFractureOffsetFirst = 0;
		AdditionalFractureOffsetSecond = 0;
	    }

	    /// <summary>
	    /// Fixed record length: 3 doubles (24) + UInt16 (2) + 5 doubles (40) + 15 texts of 4 bytes
	    /// (60) + flag (1) + 2 doubles (16) = 143 bytes.
	    /// </summary>
	    public static int GetSize()
	    {
		return 143;
	    }

	    /// <summary>
	    /// Uses the same fixed 4-byte code page 1251 encoding as the other record classes:
	    /// truncated when too long, zero-padded when short.
	    /// </summary>
	    byte[] CodeString(string s)
	    {
		if (s == null)
		{
		    s = String.Empty;
		}
		byte[] bytes = System.Text.Encoding.GetEncoding(1251).GetBytes(s);
		byte[] result = new byte[MAXNAMECHARS];
		if (bytes.Length >= MAXNAMECHARS)
		{
		    Array.Copy(bytes, 0, result, 0, MAXNAMECHARS);
		}
		else
		{
		    Array.Copy(bytes, 0, result, 0, bytes.Length);
		}
		return result;
	    }

	    /// <summary>
	    /// Drops NUL chars so that zero-padded fields come back as their short texts.
	    /// </summary>
	    string EncodeString(char[] s)
	    {
		string result = String.Empty;
		for (int i = 0; i < s.Length; i++)
		{
		    if (s[i] != 0)
		    {
			result += s[i].ToString();
		    }
		}
		return result;
	    }

	    /// <summary>
	    /// Writes Position, the skews, the marker count, the orientation marker offsets, overhang
	    /// and the fracture offsets, then nine name texts, six orientation marker texts, the flag
	    /// and the text point. curPos walks the record, so a new field needs the same insertion in
	    /// LoadFromByteArray.
	    /// </summary>
	    public void SaveToByteArray(byte[] arr, int startIndex)
	    {
		int curPos = startIndex;
		Array.Copy(BitConverter.GetBytes(Position), 0, arr, curPos, 8);
		curPos += 8; // sizeof(Double);
		Array.Copy(BitConverter.GetBytes(FirstMarkerSkew), 0, arr, curPos, 8);
		curPos += 8; // sizeof(Double);
		Array.Copy(BitConverter.GetBytes(SecondMarkerSkew), 0, arr, curPos, 8);
		curPos += 8; // sizeof(Double);
		Array.Copy(BitConverter.GetBytes(NumberOfMarkers), 0, arr,
		    curPos, 2); // 2 = sizeof(UInt16);

		// Add the new properties
		curPos += 2;
		Array.Copy(BitConverter.GetBytes(OrientationMarkerOffsetFirst),
		    0, arr, curPos, 8); // 8 = sizeof(Double);
		curPos += 8;
		Array.Copy(BitConverter.GetBytes(OrientationMarkerOffsetSecond), 0, arr, curPos, 8);

		curPos += 8;
		Array.Copy(BitConverter.GetBytes(Overhang), 0, arr, curPos, 8);

		curPos += 8;
		Array.Copy(BitConverter.GetBytes(AdditionalFractureOffsetFirst), 0, arr, curPos, 8);
		curPos += 8;
		Array.Copy(
		    BitConverter.GetBytes(
			AdditionalFractureOffsetSecond), 0, arr, curPos, 8);

		// Here curPos is startIndex + 66, and the fifteen texts that follow end at startIndex +
		// 126.
		curPos += 8;
		byte[] tmpArr = CodeString(Prefix1);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(Name1);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(Suffix1);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(Prefix2);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(Name2);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(Suffix2);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(Prefix3);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(Name3);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(Suffix3);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;

		// Add the new properties
		tmpArr = CodeString(OrientationMarkerPrefixFirst);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(OrientationMarkerNameFirst);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(OrientationMarkerSuffixFirst);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;

		// Add the new properties
		tmpArr = CodeString(OrientationMarkerPrefixSecond);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(OrientationMarkerNameSecond);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(OrientationMarkerSuffixSecond);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;

		// The flag byte is at startIndex + 126, with the text point doubles at 127 and 135.
		if (DimIsModified)
		{
		    arr[curPos] = 1;
		}
		else
		{
		    arr[curPos] = 0;
		}

		curPos += 1; // sizeof(bool);
		Array.Copy(BitConverter.GetBytes(DimXTextMarker), 0, arr, curPos, 8);
		curPos += 8; // sizeof(Double);
		Array.Copy(BitConverter.GetBytes(DimYTextMarker), 0, arr, curPos, 8);
		// The final curPos is startIndex + 143, the value GetSize returns.
		curPos += 8; // sizeof(Double);
	    }

	    /// <summary>
	    /// Reads fields in exactly the order SaveToByteArray writes them; the caller advances by
	    /// GetSize between records.
	    /// </summary>
	    public void LoadFromByteArray(byte[] arr, int startIndex)
	    {
		int curpos = startIndex;
		Position = BitConverter.ToDouble(arr, curpos);
		curpos += 8 /* sizeof(Double) */;
		FirstMarkerSkew = BitConverter.ToDouble(arr, curpos);
		curpos += 8 /* sizeof(Double) */;
		SecondMarkerSkew = BitConverter.ToDouble(arr, curpos);
		curpos += 8 /* sizeof(Double) */;
		NumberOfMarkers = BitConverter.ToUInt16(arr, curpos);
		curpos += 2 /* sizeof(UInt16) */;

		// Add the new properties
		OrientationMarkerOffsetFirst = BitConverter.ToDouble(arr,
		    curpos);
		curpos += 8 /* sizeof(Double) */;
		OrientationMarkerOffsetSecond = BitConverter.ToDouble(arr,
		    curpos);
		curpos += 8 /* sizeof(Double) */;

		Overhang = BitConverter.ToDouble(
		    arr, curpos);
		curpos += 8;

		AdditionalFractureOffsetFirst =
		    BitConverter.ToDouble(arr, curpos);
		curpos += 8;
		AdditionalFractureOffsetSecond =
		    BitConverter.ToDouble(arr, curpos);
		curpos += 8;

		// The texts start 66 bytes into the record, right after the five extra doubles.
		char[] charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Prefix1 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Name1 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Suffix1 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Prefix2 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Name2 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Suffix2 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Prefix3 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Name3 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Suffix3 = EncodeString(charr);
		curpos += MAXNAMECHARS;

		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		OrientationMarkerPrefixFirst = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		OrientationMarkerNameFirst = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		OrientationMarkerSuffixFirst = EncodeString(charr);
		curpos += MAXNAMECHARS;

		// New properties
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		OrientationMarkerPrefixSecond = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		OrientationMarkerNameSecond = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		OrientationMarkerSuffixSecond = EncodeString(charr);
		curpos += MAXNAMECHARS;

		// Any non-zero flag byte reads as modified.
		if (arr[curpos] == 0)
		{
		    DimIsModified = false;
		}
		else
		{
		    DimIsModified = true;
		}
		curpos += 1; // sizeof(bool);

		DimXTextMarker = BitConverter.ToDouble(arr, curpos);
		curpos += 8 /* sizeof(Double) */;
		DimYTextMarker = BitConverter.ToDouble(arr, curpos);
		curpos += 8 /* sizeof(Double) */;
	    }
	}

	/// <summary>
	/// Decodes the version 256 per-axis record. It holds offset, two elevations, marker count, two
	/// skews and two orientation marker offsets, then fifteen 4-byte texts, the flag and the text
	/// point. It has no overhang or fracture offsets, so ConvertFromVersion256 derives those from
	/// the elevations.
	/// </summary>
	public class AxisPropsv256
	{
	    public double Offset = 0;

	    public double StartElevation = 0;

	    public double EndElevation = 0;

	    public double FirstMarkerSkew = 0;

	    public double SecondMarkerSkew = 0;

	    public double OrientationMarkerOffsetFirst = 0;

	    public double OrientationMarkerOffsetSecond = 0;

	    public string OrientationMarkerPrefixFirst; // Новые

	    public string OrientationMarkerNameFirst; // Новые

	    public string OrientationMarkerSuffixFirst; // Новые

	    public string OrientationMarkerPrefixSecond; // Новые

	    public string OrientationMarkerNameSecond; // Новые

	    public string OrientationMarkerSuffixSecond; // Новые

	    /// <summary>
	    /// Defaults to one marker, as in the other record classes.
	    /// </summary>
	    public ushort NumOfMarkers = 1;

	    const int MAXNAMECHARS = 4;
	    // Названия
	    public string Prefix1;

	    public string Name1;

	    public string Suffix1;

	    public string Prefix2;

	    public string Name2;

	    public string Suffix2;

	    public string Prefix3;

	    public string Name3;

	    public string Suffix3;

	    public bool DimIsModified = false;

	    public double DimXTextMarker;

	    public double DimYTextMarker;

	    /// <summary>
	    /// Cached record length, filled by the first SaveToByteArray call and shared by all
	    /// instances.
	    /// </summary>
	    static int _binSize = 0;

	    public AxisPropsv256() : base()
	    {
		NumOfMarkers = 1;
		Name1 = Name2 = Name3 = String.Empty;
		Prefix1 = Prefix2 = Prefix3 = String.Empty;
		Suffix1 = Suffix2 = Suffix3 = String.Empty;
		FirstMarkerSkew = 0;
		SecondMarkerSkew = 0;
		OrientationMarkerOffsetFirst = 0;
		OrientationMarkerOffsetSecond = 0;
		OrientationMarkerPrefixFirst =
		    OrientationMarkerNameFirst =
		    OrientationMarkerSuffixFirst = String.Empty;
		OrientationMarkerPrefixSecond =
		    OrientationMarkerNameSecond =
		    OrientationMarkerSuffixSecond = String.Empty;
	    }

	    /// <summary>
	    /// Computes the length lazily by serialising a default instance into a 2048-byte scratch
	    /// array. SaveToByteArray stores curPos - startIndex, which comes to 24 + 2 + 32 + 60 + 1 +
	    /// 16 = 135.
	    /// </summary>
	    public static int GetSize()
	    {
		if (_binSize == 0)
		{
		    byte[] ba = new byte[2048];
		    AxisPropsv256 ap = new AxisPropsv256();
		    ap.SaveToByteArray(ba, 0);
		}
		return _binSize;
	    }

	    /// <summary>
	    /// Same 4-byte code page 1251 field encoding as the other record classes.
	    /// </summary>
	    byte[] CodeString(string s)
	    {
		if (s == null)
		{
		    s = string.Empty;
		}
		byte[] bytes = System.Text.Encoding.GetEncoding(1251).GetBytes(s);
		byte[] result = new byte[MAXNAMECHARS];
		if (bytes.Length >= MAXNAMECHARS)
		{
		    Array.Copy(bytes, 0, result, 0, MAXNAMECHARS);
		}
		else
		{
		    Array.Copy(bytes, 0, result, 0, bytes.Length);
		}
		return result;
	    }

	    /// <summary>
	    /// Drops NUL chars to recover the text from a padded field.
	    /// </summary>
	    string EncodeString(char[] s)
	    {
		string result = String.Empty;
		for (int i = 0; i < s.Length; i++)
		{
		    if (s[i] != 0)
		    {
			result += s[i].ToString();
		    }
		}
		return result;
	    }

	    /// <summary>
	    /// The field order differs from version 512: the elevations come right after Offset, and
	    /// the skews follow the marker count.
	    /// </summary>
	    public void SaveToByteArray(byte[] arr, int startIndex)
	    {
		int curPos = startIndex;
		Array.Copy(BitConverter.GetBytes(Offset), 0, arr, curPos, 8);
		curPos += 8; // sizeof(Double);
		Array.Copy(BitConverter.GetBytes(StartElevation), 0, arr, curPos, 8);
		curPos += 8; // sizeof(Double);
		Array.Copy(BitConverter.GetBytes(EndElevation), 0, arr, curPos, 8);
		curPos += 8; // sizeof(Double);
		Array.Copy(BitConverter.GetBytes(NumOfMarkers), 0, arr,
		    curPos, 2); // 2 = sizeof(UInt16);

		// After the three doubles and the count, curPos is startIndex + 26; the four extra doubles
		// bring it to 58 before the texts.
		curPos += 2;

		// Add the new properties
		Array.Copy(BitConverter.GetBytes(FirstMarkerSkew), 0, arr,
		    curPos, 8); // 8 = sizeof(Double);

		curPos += 8;
		Array.Copy(BitConverter.GetBytes(SecondMarkerSkew), 0, arr,
		    curPos, 8);

		curPos += 8;
		Array.Copy(BitConverter.GetBytes(OrientationMarkerOffsetFirst),
		    0, arr, curPos, 8);
		curPos += 8;
		Array.Copy(BitConverter.GetBytes(OrientationMarkerOffsetSecond),
		    0, arr, curPos, 8);
		curPos += 8;

		byte[] tmpArr = CodeString(Prefix1);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(Name1);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(Suffix1);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(Prefix2);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(Name2);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(Suffix2);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(Prefix3);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(Name3);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(Suffix3);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;

		// Add the new properties
		tmpArr = CodeString(OrientationMarkerPrefixFirst);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(OrientationMarkerNameFirst);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(OrientationMarkerSuffixFirst);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;

		// Add the new properties
		tmpArr = CodeString(OrientationMarkerPrefixSecond);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(OrientationMarkerNameSecond);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;
		tmpArr = CodeString(OrientationMarkerSuffixSecond);
		Array.Copy(tmpArr, 0, arr, curPos, MAXNAMECHARS);
		curPos += MAXNAMECHARS;

		if (DimIsModified)
		{
		    arr[curPos] = 1;
		}
		else
		{
		    arr[curPos] = 0;
		}

		curPos += 1; // sizeof(bool);
		Array.Copy(BitConverter.GetBytes(DimXTextMarker), 0, arr, curPos, 8);
		curPos += 8; // sizeof(Double);
		Array.Copy(BitConverter.GetBytes(DimYTextMarker), 0, arr, curPos, 8);
		curPos += 8; // sizeof(Double);
		// Records the written length for GetSize. Every call stores the same value, because the
		// layout is fixed.
		_binSize = curPos - startIndex;
	    }

	    /// <summary>
	    /// Reads in the order SaveToByteArray writes, starting with Offset and the two elevations
	    /// that the conversion keeps for its bound calculations.
	    /// </summary>
	    public void LoadFromByteArray(byte[] arr, int startIndex)
	    {
		int curpos = startIndex;
		Offset = BitConverter.ToDouble(arr, curpos);
		curpos += 8 /* sizeof(Double) */;
		StartElevation = BitConverter.ToDouble(arr, curpos);
		curpos += 8 /* sizeof(Double) */;
		EndElevation = BitConverter.ToDouble(arr, curpos);
		curpos += 8 /* sizeof(Double) */;
		NumOfMarkers = BitConverter.ToUInt16(arr, curpos);
		curpos += 2 /* sizeof(UInt16) */;

		FirstMarkerSkew = BitConverter.ToDouble(
		    arr, curpos);
		curpos += 8;

		SecondMarkerSkew = BitConverter.ToDouble(arr, curpos);
		curpos += 8;
		// Add the new properties
		OrientationMarkerOffsetFirst = BitConverter.ToDouble(
		    arr, curpos);
		curpos += 8;

		OrientationMarkerOffsetSecond = BitConverter.ToDouble(
		    arr, curpos);
		curpos += 8;

		char[] charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Prefix1 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Name1 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Suffix1 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Prefix2 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Name2 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Suffix2 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Prefix3 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Name3 = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		Suffix3 = EncodeString(charr);
		curpos += MAXNAMECHARS;

		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		OrientationMarkerPrefixFirst = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		OrientationMarkerNameFirst = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		OrientationMarkerSuffixFirst = EncodeString(charr);
		curpos += MAXNAMECHARS;

		// New properties
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		OrientationMarkerPrefixSecond = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		OrientationMarkerNameSecond = EncodeString(charr);
		curpos += MAXNAMECHARS;
		charr = System.Text.Encoding.GetEncoding(1251).GetChars(arr,
		    curpos, MAXNAMECHARS);
		OrientationMarkerSuffixSecond = EncodeString(charr);
		curpos += MAXNAMECHARS;

		// Any non-zero flag byte reads as modified.
		if (arr[curpos] == 0)
		{
		    DimIsModified = false;
		}
		else
		{
		    DimIsModified = true;
		}

		curpos += 1; // sizeof(bool);
		DimXTextMarker = BitConverter.ToDouble(arr, curpos);
		curpos += 8 /* sizeof(Double) */;
		DimYTextMarker = BitConverter.ToDouble(arr, curpos);
		curpos += 8 /* sizeof(Double) */;
	    }
	}

	/// <summary>
	/// Grip record for this entity; only OnHotGrip is specialised, and everything else comes from
	/// GridPlanGripData.
	/// </summary>
	class OrthogonalGridPlanGripData : GridPlan.GridPlanGripData
	{
	    /// <summary>
	    /// Edit grips and orientation marker edit grips do not drag. Clicking one queues a command
	    /// instead, and every other grip keeps the base behaviour.
	    /// </summary>
	    public override GripData.ReturnValue OnHotGrip(ObjectId entityId, GripData.Context contextFlags)
	    {
		Autodesk.AutoCAD.ApplicationServices.Document doc = AcadApp.DocumentManager.MdiActiveDocument;
		string axisType;
		// Orientation and tip become command tokens: _H or _V for horizontal or vertical, and _S
		// or _E for start or end.
		if (Orientation == GridPlan.AxisOrientation.Horizontal)
		{
		    axisType = "_H";
		}
		else
		{
		    axisType = "_V";
		}
		string tipType;
		if (tip == AxisTip.Start)
		{
		    tipType = "_S";
		}
		else
		{
		    tipType = "_E";
		}
		if (gripType == GridPlanGripData.GripType.Axis &&
		    axisGripType == GridPlanGripData.AxisGripType.Edit)
		{
		    // The command line is the command name, the two tokens and the axis index, ending with
		    // a space so the last argument is submitted. Example: horizontal axis 2 at its start
		    // tip gives "_.SIBOGPEDIT _H _S 2 ". It is queued with the document activated and
		    // without echo.
		    doc.SendStringToExecute("_.SIBOGPEDIT " +
			axisType + " " +
			tipType + " " + Id.ToString() + " ", true, false, false);
		    // Returning GripHotToWarm ends the hot state at once, so no drag starts while the
		    // queued command runs.
		    return GripData.ReturnValue.GripHotToWarm;
		}
		else if (gripType == GridPlanGripData.GripType.Axis &&
		    axisGripType == GridPlanGripData.AxisGripType.OrientationMarkerEdit)
		{
		    // Same pattern for the orientation marker editor, with the same argument order.
		    doc.SendStringToExecute("_.SIBOGPORIENTATIONMARKEREDIT " +
			axisType + " " +
			tipType + " " + Id.ToString() + " ", true, false, false);
		    return GripData.ReturnValue.GripHotToWarm;
		}
		else
		{
		    return base.OnHotGrip(entityId, contextFlags);
		}
	    }
	}

	/// <summary>
	/// Axis storage over the entity's binary buffer, plus the four display flags the entity copies
	/// in. Its methods turn axis positions into dimension text points and into the entities inside
	/// the block.
	/// </summary>
	public class OrthogonalGridPlanData : GridPlan.GridPlanData
	{
	    /// <summary>
	    /// Mirror of the entity's ShowMarkersV, refreshed by UpdateMarkersDimensionsData.
	    /// RecalculateDimTextPoints and MapToBlock read these fields rather than the entity.
	    /// </summary>
	    public GridShowMarkersType ShowMarkersV;

	    public GridShowDimensionsType ShowDimensionsV;

	    public GridShowMarkersType ShowMarkersH;

	    public GridShowDimensionsType ShowDimensionsH;

	    /// <summary>
	    /// The data is read from the given buffer by the base class.
	    /// </summary>
	    public OrthogonalGridPlanData(byte[] buffer) : base(buffer)
	    {
	    }

	    /// <summary>
	    /// Appends the empty rotated dimensions that MapToBlock later fills. More than two axes get
	    /// one dimension per axis (one overall plus one per span), exactly two axes get a single
	    /// dimension, and zero or one get none. Example: 3 vertical and 2 horizontal axes give 3 +
	    /// 1 = 4 dimensions.
	    /// </summary>
	    static public void InitBlockWithDimensions(Transaction tr,
		BlockTableRecord btr, int fAxesCount, int sAxesCount, Plane plane)
	    {
		// Counts are capped at 50, so at most 50 dimensions are created per family.
		if (fAxesCount > 50)
		    fAxesCount = 50;
		if (sAxesCount > 50)
		    sAxesCount = 50;
		Point3d zero = Point3d.Origin;
		RotatedDimension dim;
		// First-family dimensions use rotation 0 and measure along X, as the vertical branch of
		// MapToBlock expects.
		if (fAxesCount > 2)
		    for (int i = 0; i < fAxesCount; i++)
		    {
			dim = new RotatedDimension(0.0, zero, zero, zero, "", ObjectId.Null);
			dim.SetDatabaseDefaults();
			dim.Normal = plane.Normal;
			btr.AppendEntity(dim);
			tr.AddNewlyCreatedDBObject(dim, true);
		    }
		else if (fAxesCount == 2)
		{
		    dim = new RotatedDimension(0.0, zero, zero, zero, "", ObjectId.Null);
		    dim.SetDatabaseDefaults();
		    dim.Normal = plane.Normal;
		    btr.AppendEntity(dim);
		    tr.AddNewlyCreatedDBObject(dim, true);
		}
		// Second-family dimensions use rotation PI/2 and measure along Y, as the horizontal branch
		// of MapToBlock expects.
		if (sAxesCount > 2)
		    for (int i = 0; i < sAxesCount; i++)
		    {
			dim = new RotatedDimension(Math.PI / 2, zero, zero, zero, "", ObjectId.Null);
			dim.SetDatabaseDefaults();
			btr.AppendEntity(dim);
			tr.AddNewlyCreatedDBObject(dim, true);
		    }
		else if (sAxesCount == 2)
		{
		    dim = new RotatedDimension(Math.PI / 2, zero, zero, zero, "", ObjectId.Null);
		    dim.SetDatabaseDefaults();
		    dim.Normal = plane.Normal;
		    btr.AppendEntity(dim);
		    tr.AddNewlyCreatedDBObject(dim, true);
		}
	    }

	    /// <summary>
	    /// Multiplies each axis Position and its dimension text point by s. The start and end
	    /// bounds and per-axis offsets such as Overhang are left as they are.
	    /// </summary>
	    public void Scale(double s)
	    {
		for (int i = 0; i < GetAxisCount(AxisOrientation.Horizontal); i++)
		{
		    AxisProps prop = GetAxis(AxisOrientation.Horizontal, i);
		    prop.Position *= s;
		    prop.DimXTextMarker *= s;
		    prop.DimYTextMarker *= s;
		    // SetAxis writes the edited record back for each axis.
		    SetAxis(AxisOrientation.Horizontal, i, prop);
		}
		for (int i = 0; i < GetAxisCount(AxisOrientation.Vertical); i++)
		{
		    AxisProps prop = GetAxis(AxisOrientation.Vertical, i);
		    prop.Position *= s;
		    prop.DimXTextMarker *= s;
		    prop.DimYTextMarker *= s;
		    SetAxis(AxisOrientation.Vertical, i, prop);
		}
	    }

	    /// <summary>
	    /// Places the text of every dimension whose DimIsModified is false; text moved by hand
	    /// keeps its stored point. A family is only processed when it has at least two axes, since
	    /// fewer produce no dimensions.
	    /// </summary>
	    public void RecalculateDimTextPoints(
		IOrthogonalGridPlanStyle style, double curScale)
	    {
		double secStart = SecondPositionStart;
		double secEnd = SecondPositionEnd;
		double firstStart = FirstPositionStart;
		double firstEnd = FirstPositionEnd;
		// The overall dimension row sits one DimensionStep further out than the span row. Example:
		// DimensionOffset 10, DimensionStep 8 and curScale 100 put the overall row 1800 beyond the
		// bound and the spans 1000 beyond it.
		double mainDimDist = (style.DimensionOffset + style.DimensionStep) * curScale;

		if (GetAxisCount(AxisOrientation.Vertical) > 1)
		{
		    for (int i = 0; i < GetAxisCount(AxisOrientation.Vertical); i++)
		    {
			AxisProps prop = GetAxis(AxisOrientation.Vertical, i);
			if (prop.DimIsModified == false)
			{
			    AxisProps prev;
			    // Axis 0 carries the overall dimension, so its partner is the last axis and its
			    // text goes on the outer row. Every other axis pairs with the previous axis on the
			    // inner row.
			    if (i == 0)
			    {
				prev = GetAxis(AxisOrientation.Vertical,
				    GetAxisCount(AxisOrientation.Vertical) - 1);
				// The start side lies below SecondPositionStart and the end side above
				// SecondPositionEnd.
				if (ShowDimensionsV == GridShowDimensionsType.Start)
				    prop.DimYTextMarker = secStart - mainDimDist;
				else
				    prop.DimYTextMarker = secEnd + mainDimDist;
			    }
			    else
			    {
				prev = GetAxis(AxisOrientation.Vertical, i - 1);
				if (ShowDimensionsV == GridShowDimensionsType.Start)
				    prop.DimYTextMarker = secStart -
					style.DimensionOffset * curScale;
				else
				    prop.DimYTextMarker = secEnd + style.DimensionOffset * curScale;
			    }
			    // Text is centred between the two axes. Example: positions 0, 6000 and 12000 put
			    // axis 0's text at X 6000 (the whole grid) and axis 2's text at X 9000.
			    prop.DimXTextMarker = (prop.Position + prev.Position) / 2;
			    SetAxis(AxisOrientation.Vertical, i, prop);
			}
		    }
		}
		// Horizontal axes use the same scheme with X and Y swapped: the row offset applies along X
		// beyond the first-position bounds, and the text is centred in Y.
		if (GetAxisCount(AxisOrientation.Horizontal) > 1)
		{
		    for (int i = 0; i < GetAxisCount(AxisOrientation.Horizontal); i++)
		    {
			AxisProps prop = GetAxis(AxisOrientation.Horizontal, i);
			if (prop.DimIsModified == false)
			{
			    AxisProps prev;
			    if (i == 0)
			    {
				prev = GetAxis(AxisOrientation.Horizontal,
				    GetAxisCount(AxisOrientation.Horizontal) - 1);
				if (ShowDimensionsH == GridShowDimensionsType.Start)
				    prop.DimXTextMarker = firstStart - mainDimDist;
				else
				    prop.DimXTextMarker = firstEnd + mainDimDist;
			    }
			    else
			    {
				prev = GetAxis(AxisOrientation.Horizontal, i - 1);
				if (ShowDimensionsH == GridShowDimensionsType.Start)
				    prop.DimXTextMarker = firstStart -
					style.DimensionOffset * curScale;
				else
				    prop.DimXTextMarker = firstEnd + style.DimensionOffset * curScale;
			    }
			    prop.DimYTextMarker = (prop.Position + prev.Position) / 2;
			    SetAxis(AxisOrientation.Horizontal, i, prop);
			}
		    }
		}
	    }

	    /// <summary>
	    /// Rewrites the block's entities from the data. The first vCount + hCount entities are
	    /// taken as separate axes, vertical first, and the rest as rotated dimensions in the order
	    /// InitBlockWithDimensions appends them. The block must hold its entities in that layout,
	    /// because each one is cast to the expected type.
	    /// </summary>
	    public void MapToBlock(BlockReference br, double currentScale)
	    {
		// 1) Оси сепарейт 2) Размерные линии главные
		OrthogonalGridPlan gp = new OrthogonalGridPlan(br);
		// A temporary wrapper around the block reference supplies the style, since the data object
		// holds no link to its entity.
		IOrthogonalGridPlanStyle style = gp.Style as IOrthogonalGridPlanStyle;
		// Text points are refreshed first, so the TextPosition values written below are current.
		RecalculateDimTextPoints(style, currentScale);
		short vCount = this.GetAxisCount(AxisOrientation.Vertical);
		short hCount = this.GetAxisCount(AxisOrientation.Horizontal);
		Database db = br.BlockTableRecord.Database;
		// An OpenCloseTransaction opens objects without the transaction manager. If the block
		// record cannot be opened, the method returns without changing anything.
		using (OpenCloseTransaction tr = new OpenCloseTransaction())
		{
		    BlockTableRecord btr = null;
		    try
		    {
			btr = (BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForRead);
		    }
		    catch (System.Exception)
		    {
			return;
		    }
		    int pos = 0;
		    double secStart = SecondPositionStart;
		    double secEnd = SecondPositionEnd;
		    double firstStart = FirstPositionStart;
		    double firstEnd = FirstPositionEnd;
		    double mainDimDist = (style.DimensionOffset + style.DimensionStep) * currentScale;
		    // The overall dimensions use mainDimDist and the span dimensions use allDimDist,
		    // matching the rows used by RecalculateDimTextPoints.
		    double allDimDist = style.DimensionOffset * currentScale;
		    foreach (ObjectId id in btr)
		    {
			// Entities after the axes are dimensions, and curPos numbers them from 0.
			if (pos >= vCount + hCount)
			{
			    int curPos = pos - (vCount + hCount);
			    // With one or two vertical axes, InitBlockWithDimensions created no vertical
			    // dimension or just one, and shifting curPos by one keeps the mapping aligned.
			    // Example: with vCount 1 the first dimension gets curPos 1, equal to vCount, and
			    // becomes the horizontal overall one. With vCount 2, curPos 1 is the single
			    // vertical overall dimension and the next one becomes horizontal.
			    if (vCount == 1 || vCount == 2) ++curPos;
			    Entity e = (Entity)tr.GetObject(id, OpenMode.ForWrite);
			    RotatedDimension dim = (RotatedDimension)e;
			    // Only non-annotative dimensions take the grid scale as their dimscale.
			    if (dim.Annotative != AnnotativeStates.True)
				dim.Dimscale = currentScale;
			    if (curPos < vCount)
			    {
				dim.Rotation = 0.0;
				AxisProps propPos, propPrev; // Prop and Previous Prop
				// Overall dimension between the first and last axis on the outer row; with two
				// axes it is the only vertical dimension.
				if (curPos == 0 || vCount == 2)
				{
				    propPos = GetAxis(AxisOrientation.Vertical, 0);
				    propPrev = GetAxis(AxisOrientation.Vertical, vCount - 1);
				    if (ShowDimensionsV == GridShowDimensionsType.Start)
				    {
					dim.XLine1Point = new Point3d(propPos.Position, secStart - mainDimDist, 0);
					dim.XLine2Point = new Point3d(propPrev.Position, secStart - mainDimDist, 0);
					dim.DimLinePoint = new Point3d(propPos.Position, secStart - mainDimDist, 0);
				    }
				    else
				    {
					dim.XLine1Point = new Point3d(propPos.Position, secEnd + mainDimDist, 0);
					dim.XLine2Point = new Point3d(propPrev.Position, secEnd + mainDimDist, 0);
					dim.DimLinePoint = new Point3d(propPos.Position, secEnd + mainDimDist, 0);
				    }
				}
				else
				{
				    // Span dimension between axis curPos - 1 and axis curPos on the inner row.
				    propPos = GetAxis(AxisOrientation.Vertical, curPos);
				    propPrev = GetAxis(AxisOrientation.Vertical, curPos - 1);
				    if (ShowDimensionsV == GridShowDimensionsType.Start)
				    {
					dim.XLine1Point = new Point3d(propPos.Position, secStart - allDimDist, 0);
					dim.XLine2Point = new Point3d(propPrev.Position, secStart - allDimDist, 0);
					dim.DimLinePoint = new Point3d(propPos.Position, secStart - allDimDist, 0);
				    }
				    else
				    {
					dim.XLine1Point = new Point3d(propPos.Position, secEnd + allDimDist, 0);
					dim.XLine2Point = new Point3d(propPrev.Position, secEnd + allDimDist, 0);
					dim.DimLinePoint = new Point3d(propPos.Position, secEnd + allDimDist, 0);
				    }
				}
				// The text goes to the point stored on the axis, whether it was computed or moved
				// by hand.
				dim.TextPosition = new Point3d(propPos.DimXTextMarker, propPos.DimYTextMarker, 0);
				// Regenerates the dimension's graphics after its points change.
				dim.RecomputeDimensionBlock(true);
			    }
			    else
			    {
				dim.Rotation = Math.PI / 2;
				AxisProps prop = GetAxis(AxisOrientation.Horizontal, curPos - vCount);
				AxisProps propPrev;
				// curPos equal to vCount is the first horizontal dimension, the overall one
				// between axis 0 and the last horizontal axis.
				if (curPos == vCount)
				{
				    propPrev = GetAxis(AxisOrientation.Horizontal, hCount - 1);
				    if (ShowDimensionsH == GridShowDimensionsType.Start)
				    {
					dim.XLine1Point = new Point3d(firstStart - mainDimDist, prop.Position, 0);
					dim.XLine2Point = new Point3d(firstStart - mainDimDist, propPrev.Position, 0);
					dim.DimLinePoint = new Point3d(firstStart - mainDimDist, prop.Position, 0);
				    }
				    else
				    {
					dim.XLine1Point = new Point3d(firstEnd + mainDimDist, prop.Position, 0);
					dim.XLine2Point = new Point3d(firstEnd + mainDimDist, propPrev.Position, 0);
					dim.DimLinePoint = new Point3d(firstEnd + mainDimDist, prop.Position, 0);
				    }
				}
				else
				{
				    // The previous axis index is curPos - 1 - vCount, the axis just before the one
				    // this span ends at.
				    propPrev = GetAxis(AxisOrientation.Horizontal, curPos - 1 - vCount);
				    if (ShowDimensionsH == GridShowDimensionsType.Start)
				    {
					dim.XLine1Point = new Point3d(firstStart - allDimDist, prop.Position, 0);
					dim.XLine2Point = new Point3d(firstStart - allDimDist, propPrev.Position, 0);
					dim.DimLinePoint = new Point3d(firstStart - allDimDist, prop.Position, 0);
				    }
				    else
				    {
					dim.XLine1Point = new Point3d(firstEnd + allDimDist, prop.Position, 0);
					dim.XLine2Point = new Point3d(firstEnd + allDimDist, propPrev.Position, 0);
					dim.DimLinePoint = new Point3d(firstEnd + allDimDist, prop.Position, 0);
				    }
				}
				dim.TextPosition = new Point3d(prop.DimXTextMarker, prop.DimYTextMarker, 0);
				dim.RecomputeDimensionBlock(true);
			    }
			    // Common entity properties such as layer are copied from the block reference.
			    dim.SetPropertiesFrom(br);
			}
			else
			{
			    // Wraps the axis entity to set its geometry, markers and texts from the record;
			    // SaveXProp at the end stores them on the entity.
			    Entity e = (Entity)tr.GetObject(id, OpenMode.ForWrite);
			    SeparateAxis sa = new SeparateAxis(e);
			    sa.OverallScale = currentScale;
			    e.SetPropertiesFrom(br);
			    ISeparateAxisStyle sepStyle = sa.Style as ISeparateAxisStyle;
			    // Falls back to the default separate axis style when the axis has none.
			    if (sepStyle == null)
				sepStyle = StyleManager.GetDefaultStyle(
				    typeof(SeparateAxis)) as ISeparateAxisStyle;

			    AxisProps prop;
			    if (pos < vCount)
			    {
				// вертикальные оси
				prop = GetAxis(AxisOrientation.Vertical, pos);
				double endTip = 0, endOver = 0;
				endTip = secStart;
				endOver = secEnd;
				// Vertical axes run from SecondPositionStart to SecondPositionEnd at their X
				// position.
				sa.FirstPoint = new Point3d(prop.Position, endTip, 0);
				sa.SecondPoint = new Point3d(prop.Position, endOver, 0);
				// Skews are passed negated for vertical axes and unchanged for horizontal ones.
				sa.MarkerSecondSkew = -prop.SecondMarkerSkew;
				sa.MarkerFirstSkew = -prop.FirstMarkerSkew;

				sa.OrientationMarkerOffsetFirst = prop.OrientationMarkerOffsetFirst;
				sa.OrientationMarkerPrefixFirst = prop.OrientationMarkerPrefixFirst;
				sa.OrientationMarkerNameFirst = prop.OrientationMarkerNameFirst;
				sa.OrientationMarkerSuffixFirst = prop.OrientationMarkerSuffixFirst;

				sa.OrientationMarkerOffsetSecond = prop.OrientationMarkerOffsetSecond;
				sa.OrientationMarkerPrefixSecond = prop.OrientationMarkerPrefixSecond;
				sa.OrientationMarkerNameSecond = prop.OrientationMarkerNameSecond;
				sa.OrientationMarkerSuffixSecond = prop.OrientationMarkerSuffixSecond;
				sa.Overhang = prop.Overhang;

				// The tip on the dimension side is pushed out by DimensionStep + DimensionOffset,
				// so the marker clears both dimension rows. The other tip gets only FractureOffset
				// plus its own additional offset. These are unscaled style values; the scale is
				// carried by the OverallScale set above.
				switch (this.ShowDimensionsV)
				{
				    case GridShowDimensionsType.Start:
					sa.FirstFractureOffset = style.FractureOffset +
					    style.DimensionStep + style.DimensionOffset +
					    prop.AdditionalFractureOffsetFirst;
					sa.SecondFractureOffset = style.FractureOffset + prop.AdditionalFractureOffsetSecond;
					break;
				    case GridShowDimensionsType.End:
					sa.SecondFractureOffset = style.FractureOffset +
					    style.DimensionStep + style.DimensionOffset +
					    prop.AdditionalFractureOffsetSecond;
					sa.FirstFractureOffset = style.FractureOffset + prop.AdditionalFractureOffsetFirst;
					break;
				}
				// Grid marker visibility maps one to one onto the separate axis enum.
				switch (this.ShowMarkersV)
				{
				    case GridShowMarkersType.Both:
					sa.ShowMarkers = SAShowMarkersType.Both;
					break;
				    case GridShowMarkersType.End:
					sa.ShowMarkers = SAShowMarkersType.End;
					break;
				    case GridShowMarkersType.Start:
					sa.ShowMarkers = SAShowMarkersType.Start;
					break;
				}
				// Marker count and decorations are copied as stored in the axis record.
				sa.NumberOfMarkers = prop.NumberOfMarkers;
				sa.MarkerDecoration1 = prop.MarkerType1;
				sa.MarkerDecoration2 = prop.MarkerType2;
				sa.MarkerDecoration3 = prop.MarkerType3;
				sa.MarkerDecorationOrientation1 = prop.MarkerTypeOrientation1;
				sa.MarkerDecorationOrientation2 = prop.MarkerTypeOrientation2;
				sa.AxisPrefix1 = prop.Prefix1;
				// Any exception from the name setter is swallowed, so the remaining properties are
				// still copied.
				try
				{
				    sa.AxisName1 = prop.Name1;
				}
				catch { }

				sa.AxisSuffix1 = prop.Suffix1;
				sa.AxisPrefix2 = prop.Prefix2;
				try
				{
				    sa.AxisName2 = prop.Name2;
				}
				catch { }

				sa.AxisSuffix2 = prop.Suffix2;
				sa.AxisPrefix3 = prop.Prefix3;
				try
				{
				    sa.AxisName3 = prop.Name3;
				}
				catch { }

				sa.AxisSuffix3 = prop.Suffix3;
			    }
			    else
			    {
				// горизонтальные оси
				prop = GetAxis(AxisOrientation.Horizontal, pos - vCount);
				double endTip = 0, endOver = 0;
				endTip = firstStart;
				endOver = firstEnd;
				sa.FirstPoint = new Point3d(endTip, prop.Position, 0);
				sa.SecondPoint = new Point3d(endOver, prop.Position, 0);
				sa.MarkerSecondSkew = prop.SecondMarkerSkew;
				sa.MarkerFirstSkew = prop.FirstMarkerSkew;

				sa.OrientationMarkerOffsetFirst = prop.OrientationMarkerOffsetFirst;
				sa.OrientationMarkerPrefixFirst = prop.OrientationMarkerPrefixFirst;
				sa.OrientationMarkerNameFirst = prop.OrientationMarkerNameFirst;
				sa.OrientationMarkerSuffixFirst = prop.OrientationMarkerSuffixFirst;

				sa.OrientationMarkerOffsetSecond = prop.OrientationMarkerOffsetSecond;
				sa.OrientationMarkerPrefixSecond = prop.OrientationMarkerPrefixSecond;
				sa.OrientationMarkerNameSecond = prop.OrientationMarkerNameSecond;
				sa.OrientationMarkerSuffixSecond = prop.OrientationMarkerSuffixSecond;
				sa.Overhang = prop.Overhang;

				// Same fracture offset rule as for vertical axes, driven by ShowDimensionsH.
				switch (this.ShowDimensionsH)
				{
				    case GridShowDimensionsType.Start:
					sa.FirstFractureOffset = style.FractureOffset +
					    style.DimensionStep + style.DimensionOffset +
					    prop.AdditionalFractureOffsetFirst;
					sa.SecondFractureOffset = style.FractureOffset + prop.AdditionalFractureOffsetSecond;
					break;
				    case GridShowDimensionsType.End:
					sa.SecondFractureOffset = style.FractureOffset +
					    style.DimensionStep + style.DimensionOffset +
					    prop.AdditionalFractureOffsetSecond;
					sa.FirstFractureOffset = style.FractureOffset + prop.AdditionalFractureOffsetFirst;
					break;
				}
				switch (this.ShowMarkersH)
				{
				    case GridShowMarkersType.Both:
					sa.ShowMarkers = SAShowMarkersType.Both;
					break;
				    case GridShowMarkersType.End:
					sa.ShowMarkers = SAShowMarkersType.End;
					break;
				    case GridShowMarkersType.Start:
					sa.ShowMarkers = SAShowMarkersType.Start;
					break;
				}
				sa.NumberOfMarkers = prop.NumberOfMarkers;
				sa.MarkerDecoration1 = prop.MarkerType1;
				sa.MarkerDecoration2 = prop.MarkerType2;
				sa.MarkerDecoration3 = prop.MarkerType3;
				sa.MarkerDecorationOrientation1 = prop.MarkerTypeOrientation1;
				sa.MarkerDecorationOrientation2 = prop.MarkerTypeOrientation2;
				sa.AxisPrefix1 = prop.Prefix1;
				try
				{
				    sa.AxisName1 = prop.Name1;
				}
				catch { }

				sa.AxisSuffix1 = prop.Suffix1;
				sa.AxisPrefix2 = prop.Prefix2;
				try
				{
				    sa.AxisName2 = prop.Name2;
				}
				catch { }

				sa.AxisSuffix2 = prop.Suffix2;
				sa.AxisPrefix3 = prop.Prefix3;
				try
				{
				    sa.AxisName3 = prop.Name3;
				}
				catch { }
				sa.AxisSuffix3 = prop.Suffix3;
			    }
			    // Marks the axis as part of a grid before saving its properties.
			    sa.IsInGrid = true;
			    sa.SaveXProp();
			}
			// pos advances for every entity in the block, axes and dimensions alike.
			++pos;
		    }
		    // Nothing is written if an exception escapes before this commit.
		    tr.Commit();
		}
	    }
	}

	/// <summary>
	/// Replaces the binary buffer with a fresh BUFFERSIZE array and wraps it, dropping all existing
	/// axes. The conversions call it after rebuilding the block and before appending the decoded
	/// axes.
	/// </summary>
	public void CreateNewData()
	{
	    _binaryBuffer = new byte[BUFFERSIZE];
	    _dt = new OrthogonalGridPlanData(BinaryBuffer);
	}

	OrthogonalGridPlanData _dt = null;

	/// <summary>
	/// Creates the data wrapper over BinaryBuffer on first use. On every read it copies the four
	/// show flags into the wrapper, so methods called through Data see the entity's current
	/// MarkersDimensions values.
	/// </summary>
	public OrthogonalGridPlanData Data
	{
	    get
	    {
		if (_dt == null)
		{
		    _dt = new OrthogonalGridPlanData(BinaryBuffer);
		}
		OnProperty();
		UpdateMarkersDimensionsData();
		return _dt;
	    }
	}

	/// <summary>
	/// Does nothing before the data object exists; the Data getter creates it before calling here.
	/// </summary>
	void UpdateMarkersDimensionsData()
	{
	    if (_dt != null)
	    {
		_dt.ShowDimensionsH = this.ShowDimensionsH;
		_dt.ShowMarkersH = this.ShowMarkersH;
		_dt.ShowDimensionsV = this.ShowDimensionsV;
		_dt.ShowMarkersV = this.ShowMarkersV;
	    }
	}
	/// <summary>
	/// Rebuilds a version 256 grid. It reads the XData header and binary chunks, records the
	/// dimension and text styles from the old block, then clears and repopulates the block. It
	/// decodes each axis record and derives bounds, overhangs and fracture offsets from the stored
	/// elevations. A second transaction reapplies the styles and text height.
	/// </summary>
	void ConvertFromVersion256(Database db)
	{
	    // When the entity has no XData for the application, nothing is converted.
	    ResultBuffer rb = _acadEnt.GetXDataForApplication(TelrarexApp.AppName);

	    double textHeight;
	    Int16 markAxesOrientationX;
	    Int16 markAxesOrientationY;
	    byte[] binArray = new byte[BUFFERSIZE];
	    Style style = null;
	    ObjectId dimStyle = ObjectId.Null;
	    ObjectId textStyle = ObjectId.Null;
	    if (rb != null)
	    {
		double currentTextHeight;
		ResultBufferEnumerator rbe = rb.GetEnumerator();

		// The first item is skipped and the second must hold this class's name. A mismatch or
		// missing item throws MissingDxfField.
		if (!rbe.MoveNext() || !rbe.MoveNext())
		    throw new AppException(ErrorStatus.MissingDxfField);

		if ((rbe.Current.Value as string) != GetType().Name)
		{
		    throw new AppException(ErrorStatus.MissingDxfField);
		}

		if (!rbe.MoveNext() || rbe.Current.TypeCode != (int)DxfCode.ExtendedDataInteger32)
		    throw new AppException(ErrorStatus.MissingDxfField);
		int intArray = (int)rbe.Current.Value;

		if (!rbe.MoveNext() || rbe.Current.TypeCode != (int)DxfCode.ExtendedDataAsciiString)
		    throw new AppException(ErrorStatus.MissingDxfField);
		// Style GUID text, parsed later with new Guid, which throws on a malformed string.
		string styleGuid = rbe.Current.Value as string;

		if (!rbe.MoveNext() || rbe.Current.TypeCode != (int)DxfCode.ExtendedDataInteger16) // Old = offsetX50!
		    throw new AppException(ErrorStatus.MissingDxfField);
		// Two Int16 fields give the horizontal and then the vertical MarkersDimensions values.
		markAxesOrientationX = (Int16)(rbe.Current.Value);

		if (!rbe.MoveNext() || rbe.Current.TypeCode != (int)DxfCode.ExtendedDataInteger16) // Old = offsetY50
		    throw new AppException(ErrorStatus.MissingDxfField);
		markAxesOrientationY = (Int16)(rbe.Current.Value);

		if (!rbe.MoveNext() || rbe.Current.TypeCode != (int)DxfCode.ExtendedDataReal) // Old = offsetAngle50
		    throw new AppException(ErrorStatus.MissingDxfField);
		// This real is later assigned to OverallScale.
		textHeight = (double)(rbe.Current.Value);

		int currentIndex = 0;
		Transaction tr;
		while (rbe.MoveNext()) // main grid class
		{
		    if (rbe.Current.TypeCode == (int)DxfCode.ExtendedDataBinaryChunk)
		    {
			byte[] data = (byte[])(rbe.Current.Value);
			// Binary chunks are concatenated at a 127-byte stride into binArray in XData order;
			// non-binary items after the header are skipped.
			Array.Copy(data, 0, binArray, currentIndex * 127 /* 127 = MAXCHUNKSIZE*/, 127);

			++currentIndex;
		    }
		}
		tr = db.TransactionManager.StartTransaction();
		using (tr)
		{
		    // Get old offsets and elevation
		    BlockReference br = (BlockReference)tr.GetObject(_acadEnt.Id, OpenMode.ForWrite);
		    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForWrite);
		    // Simple and Advenced dims
		    foreach (ObjectId id in btr)
		    {
			// The first rotated dimension in the old block supplies the dimension style to keep.
			Entity e = (Entity)tr.GetObject(id, OpenMode.ForRead);
			if (e is RotatedDimension)
			{
			    RotatedDimension d = (RotatedDimension)e;
			    dimStyle = d.DimensionStyle;
			    break;
			}
		    }
		    // Text height
		    currentTextHeight = TextHeight;
		    foreach (ObjectId id in btr)
		    {
			Entity e = (Entity)tr.GetObject(id, OpenMode.ForRead);
			// The first multileader in the old block supplies the text style.
			if (e is MLeader)
			{
			    MLeader ml = (MLeader)e;
			    textStyle = ml.TextStyleId;
			    break;
			}
		    }
		    // Clear the block

		    SetToDefault();

		    // Scale and marker settings are assigned after SetToDefault, so the reset does not
		    // overwrite them.
		    OverallScale = textHeight;
		    MarkersDimensionsH = (MarkersDimensionsType)markAxesOrientationX;
		    MarkersDimensionsV = (MarkersDimensionsType)markAxesOrientationY;

		    // Clear entities
		    foreach (ObjectId id in btr)
		    {
			// Every old entity is erased before new axes and dimensions are appended.
			DBObject e = tr.GetObject(id, OpenMode.ForWrite);
			e.Erase(true);
		    }

		    int curPos = 0;
		    // Binary header: the vertical count, then the horizontal count, as Int16 (4 bytes in
		    // total). Axis records follow at 4 + i * 135.
		    Int16 arraySX50 = BitConverter.ToInt16(binArray, curPos);
		    curPos += 2; // sizeof(Int16);
		    Int16 arraySY50 = BitConverter.ToInt16(binArray, curPos);
		    curPos += 2; // sizeof(Int16);
		    // Axes are appended before dimensions, which is the order MapToBlock relies on.
		    GridPlanData.InitBlockWithAxes(tr, btr, arraySX50, arraySY50, new Plane(new Point3d(0, 0, 0), new Vector3d(0, 0, 1)));
		    OrthogonalGridPlanData.InitBlockWithDimensions(tr, btr, arraySX50, arraySY50, new Plane(new Point3d(0, 0, 0), new Vector3d(0, 0, 1)));
		    this.CreateNewData();
		    // импорт размеров и осей
		    // для плана
		    AxisProps prop = new AxisProps();
		    // One decoder instance is reused for every record; LoadFromByteArray overwrites all of
		    // its fields each time.
		    AxisPropsv256 loadProp = new AxisPropsv256();

		    // Get elevations
		    List<double> listElStart = new List<double>();
		    // Elevations have no place in the new format, so they are kept per axis only to derive
		    // bounds and offsets.
		    List<double> listElEnd = new List<double>();
		    List<double> listElStart1 = new List<double>();
		    List<double> listElEnd1 = new List<double>();

		    for (int i = 0; i < arraySX50; i++)
		    {
			loadProp.LoadFromByteArray(binArray, curPos);
			curPos += AxisPropsv256.GetSize();

			prop.DimIsModified = loadProp.DimIsModified;
			prop.DimXTextMarker = loadProp.DimXTextMarker;
			prop.DimYTextMarker = loadProp.DimYTextMarker;
			// First and second marker skews are swapped between the old and new records, as are
			// the orientation marker offsets and texts below.
			prop.FirstMarkerSkew = loadProp.SecondMarkerSkew;
			prop.Name1 = loadProp.Name1;
			prop.Name2 = loadProp.Name2;
			prop.Name3 = loadProp.Name3;
			prop.NumberOfMarkers = loadProp.NumOfMarkers;
			// Marker decorations do not exist in this record and are set to Simple.
			prop.MarkerType1 = SAMarkerDecoration.Simple;
			prop.MarkerType2 = SAMarkerDecoration.Simple;
			prop.MarkerType3 = SAMarkerDecoration.Simple;
			prop.MarkerTypeOrientation1 = SAMarkerDecoration.Simple;
			prop.MarkerTypeOrientation2 = SAMarkerDecoration.Simple;
			prop.Position = loadProp.Offset;
			prop.Prefix1 = loadProp.Prefix1;
			prop.Prefix2 = loadProp.Prefix2;
			prop.Prefix3 = loadProp.Prefix3;
			prop.SecondMarkerSkew = loadProp.FirstMarkerSkew;
			prop.Suffix1 = loadProp.Suffix1;
			prop.Suffix2 = loadProp.Suffix2;
			prop.Suffix3 = loadProp.Suffix3;
			prop.OrientationMarkerNameFirst = loadProp.OrientationMarkerNameSecond;
			prop.OrientationMarkerNameSecond = loadProp.OrientationMarkerNameFirst;
			prop.OrientationMarkerOffsetFirst = loadProp.OrientationMarkerOffsetSecond;
			prop.OrientationMarkerOffsetSecond = loadProp.OrientationMarkerOffsetFirst;
			prop.OrientationMarkerPrefixFirst = loadProp.OrientationMarkerPrefixSecond;
			prop.OrientationMarkerPrefixSecond = loadProp.OrientationMarkerPrefixFirst;
			prop.OrientationMarkerSuffixFirst = loadProp.OrientationMarkerSuffixSecond;
			prop.OrientationMarkerSuffixSecond = loadProp.OrientationMarkerSuffixFirst;
			// Start and end elevations of vertical axes are collected for the bound and offset
			// calculations.
			listElStart.Add(loadProp.StartElevation);
			listElEnd.Add(loadProp.EndElevation);
			// переносим во внутренний класс данные
			Data.AppendAxis(AxisOrientation.Vertical, prop);
		    }
		    // The horizontal records follow the vertical ones directly in the buffer.
		    for (int i = 0; i < arraySY50; i++)
		    {
			loadProp.LoadFromByteArray(binArray, curPos);
			curPos += AxisPropsv256.GetSize();
			// На случай, если немодифицированные
			prop.DimIsModified = loadProp.DimIsModified;
			prop.DimXTextMarker = loadProp.DimXTextMarker;
			prop.DimYTextMarker = loadProp.DimYTextMarker;
			prop.FirstMarkerSkew = loadProp.SecondMarkerSkew;
			prop.Name1 = loadProp.Name1;
			prop.Name2 = loadProp.Name2;
			prop.Name3 = loadProp.Name3;
			prop.NumberOfMarkers = loadProp.NumOfMarkers;
			prop.MarkerType1 = SAMarkerDecoration.Simple;
			prop.MarkerType2 = SAMarkerDecoration.Simple;
			prop.MarkerType3 = SAMarkerDecoration.Simple;
			prop.MarkerTypeOrientation1 = SAMarkerDecoration.Simple;
			prop.MarkerTypeOrientation2 = SAMarkerDecoration.Simple;
			prop.Position = loadProp.Offset;
			prop.Prefix1 = loadProp.Prefix1;
			prop.Prefix2 = loadProp.Prefix2;
			prop.Prefix3 = loadProp.Prefix3;
			prop.SecondMarkerSkew = loadProp.FirstMarkerSkew;
			prop.Suffix1 = loadProp.Suffix1;
			prop.Suffix2 = loadProp.Suffix2;
			prop.Suffix3 = loadProp.Suffix3;
			prop.OrientationMarkerNameFirst = loadProp.OrientationMarkerNameSecond;
			prop.OrientationMarkerNameSecond = loadProp.OrientationMarkerNameFirst;
			prop.OrientationMarkerOffsetFirst = loadProp.OrientationMarkerOffsetSecond;
			prop.OrientationMarkerOffsetSecond = loadProp.OrientationMarkerOffsetFirst;
			prop.OrientationMarkerPrefixFirst = loadProp.OrientationMarkerPrefixSecond;
			prop.OrientationMarkerPrefixSecond = loadProp.OrientationMarkerPrefixFirst;
			prop.OrientationMarkerSuffixFirst = loadProp.OrientationMarkerSuffixSecond;
			prop.OrientationMarkerSuffixSecond = loadProp.OrientationMarkerSuffixFirst;
			listElStart1.Add(loadProp.StartElevation);
			listElEnd1.Add(loadProp.EndElevation);
			Data.AppendAxis(AxisOrientation.Horizontal, prop);
		    }

		    // контроллерный стиль
		    Guid styleG = new Guid(styleGuid);
		    // An empty GUID, or an entity outside a database, leaves style null, which selects the
		    // fallback values below.
		    if (styleG != Guid.Empty && BaseEntity.Database != null)
		    {
			style = StyleManager.Instance.UseStyle(BaseEntity.Database, styleG);
		    }

		    // gpStyle stays null when the resolved style is not an OrthogonalGridPlanStyle.
		    IOrthogonalGridPlanStyle gpStyle = style as OrthogonalGridPlanStyle;

		    // Minimum start elevation for each family. It stays double.MaxValue for an empty
		    // family, but it is only used when that family has axes.
		    double minStartZ = double.MaxValue, minEndZ = double.MaxValue;
		    for (int i = 0; i < arraySX50; i++)
		    {
			if (listElStart[i] < minStartZ)
			    minStartZ = listElStart[i];
		    }
		    for (int i = 0; i < arraySY50; i++)
		    {
			if (listElStart1[i] < minEndZ)
			    minEndZ = listElStart1[i];
		    }
		    // Cog defaults to 5 when there is no grid plan style.
		    double cog = gpStyle == null ? 5 : gpStyle.Cog;
		    // With at most one vertical axis, the horizontal axes' length cannot come from axis
		    // positions. It runs from 0 to the lowest horizontal start elevation minus cog, or to
		    // cog when there are no horizontal axes.
		    if (arraySX50 <= 1)
		    {
			Data.FirstPositionStart = 0; // offSetAY70;
			if (arraySY50 >= 1)
			{
			    Data.FirstPositionEnd = minEndZ - cog;
			}
			else
			{
			    Data.FirstPositionEnd = cog; // Старое значение
			}
		    }
		    // With two or more vertical axes, the bounds are the first and last positions.
		    // Example: positions 0 and 12000 give FirstPositionStart 0 and FirstPositionEnd 12000.
		    if (arraySX50 >= 2)
		    {
			// FirstPositionX & FirstPositionEnd
			Data.FirstPositionStart = Data.GetAxis(AxisOrientation.Vertical, 0).Position;
			Data.FirstPositionEnd = Data.GetAxis(AxisOrientation.Vertical, (int)arraySX50 - 1).Position;
		    }
		    // Same rule for the vertical axes' extent, using the lowest vertical start elevation.
		    if (arraySY50 <= 1)
		    {
			Data.SecondPositionStart = 0; // offSetAX70;
			if (arraySX50 >= 1)
			{
			    Data.SecondPositionEnd = minStartZ - cog;
			}
			else
			{
			    Data.SecondPositionEnd = cog; // Старое значение
			}
		    }
		    if (arraySY50 >= 2)
		    {
			// FirstPositionX & FirstPositionEnd
			Data.SecondPositionStart = Data.GetAxis(AxisOrientation.Horizontal, 0).Position;
			Data.SecondPositionEnd = Data.GetAxis(AxisOrientation.Horizontal, (int)arraySY50 - 1).Position;
		    }
		    // Смещения стрелок
		    for (int i = 0; i < arraySX50; i++)
		    {
			prop = Data.GetAxis(AxisOrientation.Vertical, i);
			// Overhang starts at 5, or at the style's Cog. Single-side marker layouts replace it
			// with the distance from the far bound to the stored elevation. Example: FirstFirst,
			// start elevation 15000 and SecondPositionEnd 12000 give 3000.
			prop.Overhang = 5;
			if (style != null)
			{
			    prop.Overhang = ((style as IOrthogonalGridPlanStyle)).Cog;
			}
			if (MarkersDimensionsV == MarkersDimensionsType.FirstFirst)
			{
			    prop.Overhang = listElStart[i] - Data.SecondPositionEnd;
			}
			if (MarkersDimensionsV == MarkersDimensionsType.SecondSecond)
			{
			    prop.Overhang = Data.SecondPositionStart - listElEnd[i];
			}
			prop.AdditionalFractureOffsetFirst = 0;
			prop.AdditionalFractureOffsetSecond = 0;
			// Additional fracture offsets keep the old marker position: the gap between bound and
			// elevation minus what the style already provides. Example: FirstFirst with
			// DimensionOffset 10, DimensionStep 8 and FractureOffset 5 gives 23. With
			// SecondPositionStart 0 and an end elevation of -40, AdditionalFractureOffsetFirst = 0
			// - 23 + 40 = 17.
			if (style != null)
			{
			    gpStyle = style as OrthogonalGridPlanStyle;

			    double secondMarkerOffset = 0; // For vertical axis - right

			    if (MarkersDimensionsV == MarkersDimensionsType.FirstFirst ||
				MarkersDimensionsV == MarkersDimensionsType.BothFirst)
			    {
				secondMarkerOffset = gpStyle.DimensionOffset + gpStyle.DimensionStep +
				    gpStyle.FractureOffset;

				prop.AdditionalFractureOffsetFirst =
				    Data.SecondPositionStart - secondMarkerOffset - listElEnd[i];
			    }
			    // With BothSecond the first tip has no dimensions beside it, so only
			    // FractureOffset is subtracted.
			    if (MarkersDimensionsV == MarkersDimensionsType.BothSecond)
			    {
				secondMarkerOffset = gpStyle.FractureOffset;
				prop.AdditionalFractureOffsetFirst =
				    Data.SecondPositionStart - secondMarkerOffset - listElEnd[i];
			    }
			    // For SecondSecond and BothSecond the second tip is on the dimension side and
			    // subtracts the full sum.
			    if (MarkersDimensionsV == MarkersDimensionsType.SecondSecond ||
				MarkersDimensionsV == MarkersDimensionsType.BothSecond)
			    {
				secondMarkerOffset = gpStyle.DimensionOffset + gpStyle.DimensionStep + gpStyle.FractureOffset;
				prop.AdditionalFractureOffsetSecond =
				    listElStart[i] - (Data.SecondPositionEnd + secondMarkerOffset);
			    }
			    // With BothFirst the second tip is away from the dimensions and subtracts only
			    // FractureOffset.
			    if (MarkersDimensionsV == MarkersDimensionsType.BothFirst)
			    {
				secondMarkerOffset = gpStyle.FractureOffset;
				prop.AdditionalFractureOffsetSecond =
				    listElStart[i] - (Data.SecondPositionEnd + secondMarkerOffset);
			    }
			}
			Data.SetAxis(AxisOrientation.Vertical, i, prop);
		    }

		    for (int i = 0; i < arraySY50; i++)
		    {
			// Horizontal axes follow the same rules against the first-position bounds and their
			// own elevation lists.
			prop = Data.GetAxis(AxisOrientation.Horizontal, i);
			prop.Overhang = 5;
			if (style != null)
			{
			    prop.Overhang = ((style as IOrthogonalGridPlanStyle)).Cog;
			}
			if (MarkersDimensionsH == MarkersDimensionsType.FirstFirst)
			{
			    prop.Overhang = listElStart1[i] - Data.FirstPositionEnd;
			}
			if (MarkersDimensionsH == MarkersDimensionsType.SecondSecond)
			{
			    prop.Overhang = Data.FirstPositionStart - listElEnd1[i];
			}
			prop.AdditionalFractureOffsetFirst = 0;
			prop.AdditionalFractureOffsetSecond = 0;
			if (style != null)
			{
			    gpStyle = style as OrthogonalGridPlanStyle;

			    double firstMarkerOffset = 0;

			    if (MarkersDimensionsH == MarkersDimensionsType.FirstFirst ||
				MarkersDimensionsH == MarkersDimensionsType.BothFirst)
			    {
				firstMarkerOffset = gpStyle.DimensionOffset + gpStyle.DimensionStep +
				    gpStyle.FractureOffset;

				prop.AdditionalFractureOffsetFirst =
				    Data.FirstPositionStart - firstMarkerOffset - listElEnd1[i];
			    }
			    if (MarkersDimensionsH == MarkersDimensionsType.BothSecond)
			    {
				firstMarkerOffset = gpStyle.FractureOffset;
				prop.AdditionalFractureOffsetFirst =
				    Data.FirstPositionStart - firstMarkerOffset - listElEnd1[i];
			    }
			    if (MarkersDimensionsH == MarkersDimensionsType.SecondSecond ||
				MarkersDimensionsH == MarkersDimensionsType.BothSecond)
			    {
				firstMarkerOffset = gpStyle.DimensionOffset + gpStyle.DimensionStep +
				    gpStyle.FractureOffset;
				prop.AdditionalFractureOffsetSecond =
				    listElStart1[i] - (Data.FirstPositionEnd + firstMarkerOffset);
			    }
			    if (MarkersDimensionsH == MarkersDimensionsType.BothFirst)
			    {
				firstMarkerOffset = gpStyle.FractureOffset;
				prop.AdditionalFractureOffsetSecond =
				    listElStart1[i] - (Data.FirstPositionEnd + firstMarkerOffset);
			    }
			}
			Data.SetAxis(AxisOrientation.Horizontal, i, prop);
		    }
		    // разделение осей
		    if (style != null)
		    {
			// The grid style's separate axis style is resolved and applied to all axes through
			// SetSeparateAxesStyle, falling back to the default style when the GUID cannot be
			// resolved. An empty GUID leaves sepStyle null.
			Style sepStyle = null;
			Guid sepStyleG = (style as OrthogonalGridPlanStyle).SeparateAxisStyleId;
			if (sepStyleG != Guid.Empty)
			{
			    if (BaseEntity.Database != null)
			    {
				sepStyle = StyleManager.Instance.UseStyle(BaseEntity.Database, sepStyleG);
			    }
			    if (sepStyle != null)
				Data.SetSeparateAxesStyle(BaseEntity, sepStyle);
			    else
				Data.SetSeparateAxesStyle(BaseEntity,
				    StyleManager.GetDefaultStyle(typeof(SeparateAxis)));
			}
			int curEntityCount = 0;
			// The loop stops after arraySX50 + arraySY50 entities and gives each one sepStyle
			// before saving it.
			foreach (ObjectId id in btr)
			{
			    if (curEntityCount >= arraySX50 + arraySY50)
				break;
			    Entity e = (Entity)tr.GetObject(id, OpenMode.ForWrite);
			    SeparateAxis sa = new SeparateAxis(e);
			    sa.Style = sepStyle;
			    sa.SaveXProp();
			    ++curEntityCount;
			}
		    }
		    // Saving here also runs RecalculateDimTextPoints through this class's SaveXProp.
		    SaveXProp();
		    tr.Commit();
		}
		// A second transaction applies the grid style and the captured dimension style, text
		// height and text style after the rebuilt entities are committed.
		tr = db.TransactionManager.StartTransaction();
		using (tr)
		{
		    BlockReference br = (BlockReference)tr.GetObject(_acadEnt.Id, OpenMode.ForWrite);
		    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForWrite);
		    if (style != null)
			Style = style;
		    DimensionStyle = dimStyle;
		    // Abs keeps a negative captured height from being restored as negative.
		    TextHeight = Math.Abs(currentTextHeight);
		    TextStyle = textStyle;
		    SaveXProp();
		    tr.Commit();
		}
	    }
	}

	/// <summary>
	/// Same rebuild as ConvertFromVersion256 for the oldest layout. The header has no marker
	/// orientation fields, chunks are 255 bytes copied into a 15810-byte buffer, and each axis
	/// record is 87 bytes with a single marker offset.
	/// </summary>
	void ConvertFromVersion0(Database db)
	{
	    ResultBuffer rb = _acadEnt.GetXDataForApplication(TelrarexApp.AppName);

	    double textHeight;
	    byte[] binArray = new byte[15810]; // OLD BUFFER!
	    Style style = null;
	    ObjectId dimStyle = ObjectId.Null;
	    ObjectId textStyle = ObjectId.Null;
	    if (rb != null)
	    {
		double currentTextHeight;
		ResultBufferEnumerator rbe = rb.GetEnumerator();

		if (!rbe.MoveNext() || !rbe.MoveNext())
		    throw new AppException(ErrorStatus.MissingDxfField);

		if ((rbe.Current.Value as string) != GetType().Name)
		{
		    throw new AppException(ErrorStatus.MissingDxfField);
		}

		if (!rbe.MoveNext() || rbe.Current.TypeCode != (int)DxfCode.ExtendedDataInteger32)
		    throw new AppException(ErrorStatus.MissingDxfField);
		int intArray = (int)rbe.Current.Value;

		if (!rbe.MoveNext() || rbe.Current.TypeCode != (int)DxfCode.ExtendedDataAsciiString)
		    throw new AppException(ErrorStatus.MissingDxfField);
		string styleGuid = rbe.Current.Value as string;

		// There are no orientation fields in this header: the text-height real follows the style
		// GUID directly.
		if (!rbe.MoveNext() || rbe.Current.TypeCode != (int)DxfCode.ExtendedDataReal)
		    throw new AppException(ErrorStatus.MissingDxfField);
		textHeight = (double)(rbe.Current.Value);

		int currentIndex = 0;
		Transaction tr;
		while (rbe.MoveNext()) // main grid class
		{
		    if (rbe.Current.TypeCode == (int)DxfCode.ExtendedDataBinaryChunk)
		    {
			byte[] data = (byte[])(rbe.Current.Value);
			// Chunks are placed at a 255-byte stride, twice the stride of the later versions.
			Array.Copy(data, 0, binArray, currentIndex * 255, 255);
			++currentIndex;
		    }
		}
		tr = db.TransactionManager.StartTransaction();
		using (tr)
		{
		    // Get old offsets and elevation
		    BlockReference br = (BlockReference)tr.GetObject(_acadEnt.Id, OpenMode.ForWrite);
		    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForWrite);
		    // Simple and Advenced dims
		    foreach (ObjectId id in btr)
		    {
			Entity e = (Entity)tr.GetObject(id, OpenMode.ForRead);
			if (e is RotatedDimension)
			{
			    RotatedDimension d = (RotatedDimension)e;
			    dimStyle = d.DimensionStyle;
			    break;
			}
		    }
		    // Text height
		    currentTextHeight = TextHeight;
		    foreach (ObjectId id in btr)
		    {
			Entity e = (Entity)tr.GetObject(id, OpenMode.ForRead);
			if (e is MLeader)
			{
			    MLeader ml = (MLeader)e;
			    textStyle = ml.TextStyleId;
			    break;
			}
		    }
		    // Clear the block

		    SetToDefault();

		    OverallScale = textHeight;
		    // Version 0 stores no marker placement, so both families get FirstFirst.
		    MarkersDimensionsH = MarkersDimensionsType.FirstFirst;
		    MarkersDimensionsV = MarkersDimensionsType.FirstFirst;

		    foreach (ObjectId id in btr)
		    {
			DBObject e = tr.GetObject(id, OpenMode.ForWrite);
			e.Erase(true);
		    }

		    int curPos = 0;
		    // Same 4-byte count header; the records follow at 4 + i * 87.
		    Int16 arraySX50 = BitConverter.ToInt16(binArray, curPos);
		    curPos += 2; // sizeof(Int16);
		    Int16 arraySY50 = BitConverter.ToInt16(binArray, curPos);
		    curPos += 2; // sizeof(Int16);
		    GridPlanData.InitBlockWithAxes(tr, btr, arraySX50, arraySY50, new Plane(new Point3d(0, 0, 0), new Vector3d(0, 0, 1)));
		    OrthogonalGridPlanData.InitBlockWithDimensions(tr, btr, arraySX50, arraySY50, new Plane(new Point3d(0, 0, 0), new Vector3d(0, 0, 1)));
		    this.CreateNewData();
		    // импорт размеров и осей
		    // для плана
		    AxisProps prop = new AxisProps();
		    AxisPropsv0 loadProp = new AxisPropsv0();

		    // Get elevations
		    List<double> listElStart = new List<double>();
		    List<double> listElEnd = new List<double>();
		    List<double> listElStart1 = new List<double>();
		    List<double> listElEnd1 = new List<double>();

		    for (int i = 0; i < arraySX50; i++)
		    {
			loadProp.LoadFromByteArray(binArray, curPos);
			curPos += AxisPropsv0.GetSize();

			prop.DimIsModified = loadProp.DimIsModified;
			prop.DimXTextMarker = loadProp.DimXTextMarker;
			prop.DimYTextMarker = loadProp.DimYTextMarker;
			// The single old marker offset becomes the first marker skew. The second skew is 0 and
			// orientation markers stay empty.
			prop.FirstMarkerSkew = loadProp.MarkerOffset;
			prop.Name1 = loadProp.Name1;
			prop.Name2 = loadProp.Name2;
			prop.Name3 = loadProp.Name3;
			prop.NumberOfMarkers = loadProp.NumOfMarkers;
			prop.MarkerType1 = SAMarkerDecoration.Simple;
			prop.MarkerType2 = SAMarkerDecoration.Simple;
			prop.MarkerType3 = SAMarkerDecoration.Simple;
			prop.MarkerTypeOrientation1 = SAMarkerDecoration.Simple;
			prop.MarkerTypeOrientation2 = SAMarkerDecoration.Simple;
			prop.Position = loadProp.Offset;
			prop.Prefix1 = loadProp.Prefix1;
			prop.Prefix2 = loadProp.Prefix2;
			prop.Prefix3 = loadProp.Prefix3;
			prop.SecondMarkerSkew = 0;
			prop.Suffix1 = loadProp.Suffix1;
			prop.Suffix2 = loadProp.Suffix2;
			prop.Suffix3 = loadProp.Suffix3;
			prop.OrientationMarkerNameFirst = String.Empty;
			prop.OrientationMarkerNameSecond = String.Empty;
			prop.OrientationMarkerOffsetFirst = 0;
			prop.OrientationMarkerOffsetSecond = 0;
			prop.OrientationMarkerPrefixFirst = String.Empty;
			prop.OrientationMarkerPrefixSecond = String.Empty;
			prop.OrientationMarkerSuffixFirst = String.Empty;
			prop.OrientationMarkerSuffixSecond = String.Empty;
			listElStart.Add(loadProp.StartElevation);
			listElEnd.Add(loadProp.EndElevation);
			// переносим во внутренний класс данные
			Data.AppendAxis(AxisOrientation.Vertical, prop);
		    }
		    for (int i = 0; i < arraySY50; i++)
		    {
			loadProp.LoadFromByteArray(binArray, curPos);
			curPos += AxisPropsv0.GetSize();
			// На случай, если немодифицированные
			prop.DimIsModified = loadProp.DimIsModified;
			prop.DimXTextMarker = loadProp.DimXTextMarker;
			prop.DimYTextMarker = loadProp.DimYTextMarker;
			prop.FirstMarkerSkew = loadProp.MarkerOffset;
			prop.Name1 = loadProp.Name1;
			prop.Name2 = loadProp.Name2;
			prop.Name3 = loadProp.Name3;
			prop.NumberOfMarkers = loadProp.NumOfMarkers;
			prop.MarkerType1 = SAMarkerDecoration.Simple;
			prop.MarkerType2 = SAMarkerDecoration.Simple;
			prop.MarkerType3 = SAMarkerDecoration.Simple;
			prop.MarkerTypeOrientation1 = SAMarkerDecoration.Simple;
			prop.MarkerTypeOrientation2 = SAMarkerDecoration.Simple;
			prop.Position = loadProp.Offset;
			prop.Prefix1 = loadProp.Prefix1;
			prop.Prefix2 = loadProp.Prefix2;
			prop.Prefix3 = loadProp.Prefix3;
			prop.SecondMarkerSkew = 0;
			prop.Suffix1 = loadProp.Suffix1;
			prop.Suffix2 = loadProp.Suffix2;
			prop.Suffix3 = loadProp.Suffix3;
			prop.OrientationMarkerNameFirst = String.Empty;
			prop.OrientationMarkerNameSecond = String.Empty;
			prop.OrientationMarkerOffsetFirst = 0;
			prop.OrientationMarkerOffsetSecond = 0;
			prop.OrientationMarkerPrefixFirst = String.Empty;
			prop.OrientationMarkerPrefixSecond = String.Empty;
			prop.OrientationMarkerSuffixFirst = String.Empty;
			prop.OrientationMarkerSuffixSecond = String.Empty;
			listElStart1.Add(loadProp.StartElevation);
			listElEnd1.Add(loadProp.EndElevation);
			Data.AppendAxis(AxisOrientation.Horizontal, prop);
		    }

		    // контроллерный стиль
		    Guid styleG = new Guid(styleGuid);
		    if (styleG != Guid.Empty && BaseEntity.Database != null)
		    {
			style = StyleManager.Instance.UseStyle(BaseEntity.Database, styleG);
		    }

		    IOrthogonalGridPlanStyle gpStyle = style as OrthogonalGridPlanStyle;

		    // Bounds, overhangs, fracture offsets and separate axis styles are derived exactly as
		    // in the version 256 conversion.
		    double minStartZ = double.MaxValue, minEndZ = double.MaxValue;
		    for (int i = 0; i < arraySX50; i++)
		    {
			if (listElStart[i] < minStartZ)
			    minStartZ = listElStart[i];
		    }
		    for (int i = 0; i < arraySY50; i++)
		    {
			if (listElStart1[i] < minEndZ)
			    minEndZ = listElStart1[i];
		    }
		    double cog = gpStyle == null ? 5 : gpStyle.Cog;
		    if (arraySX50 <= 1)
		    {
			Data.FirstPositionStart = 0; // offSetAY70;
			if (arraySY50 >= 1)
			{
			    Data.FirstPositionEnd = minEndZ - cog;
			}
			else
			{
			    Data.FirstPositionEnd = cog; // Старое значение
			}
		    }
		    if (arraySX50 >= 2)
		    {
			// FirstPositionX & FirstPositionEnd
			Data.FirstPositionStart = Data.GetAxis(AxisOrientation.Vertical, 0).Position;
			Data.FirstPositionEnd = Data.GetAxis(AxisOrientation.Vertical, (int)arraySX50 - 1).Position;
		    }
		    if (arraySY50 <= 1)
		    {
			Data.SecondPositionStart = 0; // offSetAX70;
			if (arraySX50 >= 1)
			{
			    Data.SecondPositionEnd = minStartZ - cog;
			}
			else
			{
			    Data.SecondPositionEnd = cog; // Старое значение
			}
		    }
		    if (arraySY50 >= 2)
		    {
			// FirstPositionX & FirstPositionEnd
			Data.SecondPositionStart = Data.GetAxis(AxisOrientation.Horizontal, 0).Position;
			Data.SecondPositionEnd = Data.GetAxis(AxisOrientation.Horizontal, (int)arraySY50 - 1).Position;
		    }
		    // Смещения стрелок
		    for (int i = 0; i < arraySX50; i++)
		    {
			prop = Data.GetAxis(AxisOrientation.Vertical, i);
			prop.Overhang = 5;
			if (style != null)
			{
			    prop.Overhang = ((style as IOrthogonalGridPlanStyle)).Cog;
			}
			if (MarkersDimensionsV == MarkersDimensionsType.FirstFirst)
			{
			    prop.Overhang = listElStart[i] - Data.SecondPositionEnd;
			}
			if (MarkersDimensionsV == MarkersDimensionsType.SecondSecond)
			{
			    prop.Overhang = Data.SecondPositionStart - listElEnd[i];
			}
			prop.AdditionalFractureOffsetFirst = 0;
			prop.AdditionalFractureOffsetSecond = 0;
			if (style != null)
			{
			    gpStyle = style as OrthogonalGridPlanStyle;

			    double secondMarkerOffset = 0; // For vertical axis - right

			    if (MarkersDimensionsV == MarkersDimensionsType.FirstFirst ||
				MarkersDimensionsV == MarkersDimensionsType.BothFirst)
			    {
				secondMarkerOffset = gpStyle.DimensionOffset + gpStyle.DimensionStep +
				    gpStyle.FractureOffset;

				prop.AdditionalFractureOffsetFirst =
				    Data.SecondPositionStart - secondMarkerOffset - listElEnd[i];
			    }
			    if (MarkersDimensionsV == MarkersDimensionsType.BothSecond)
			    {
				secondMarkerOffset = gpStyle.FractureOffset;
				prop.AdditionalFractureOffsetFirst =
				    Data.SecondPositionStart - secondMarkerOffset - listElEnd[i];
			    }
			    if (MarkersDimensionsV == MarkersDimensionsType.SecondSecond ||
				MarkersDimensionsV == MarkersDimensionsType.BothSecond)
			    {
				secondMarkerOffset = gpStyle.DimensionOffset + gpStyle.DimensionStep + gpStyle.FractureOffset;
				prop.AdditionalFractureOffsetSecond =
				    listElStart[i] - (Data.SecondPositionEnd + secondMarkerOffset);
			    }
			    if (MarkersDimensionsV == MarkersDimensionsType.BothFirst)
			    {
				secondMarkerOffset = gpStyle.FractureOffset;
				prop.AdditionalFractureOffsetSecond =
				    listElStart[i] - (Data.SecondPositionEnd + secondMarkerOffset);
			    }
			}
			Data.SetAxis(AxisOrientation.Vertical, i, prop);
		    }

		    for (int i = 0; i < arraySY50; i++)
		    {
			prop = Data.GetAxis(AxisOrientation.Horizontal, i);
			prop.Overhang = 5;
			if (style != null)
			{
			    prop.Overhang = ((style as IOrthogonalGridPlanStyle)).Cog;
			}
			if (MarkersDimensionsH == MarkersDimensionsType.FirstFirst)
			{
			    prop.Overhang = listElStart1[i] - Data.FirstPositionEnd;
			}
			if (MarkersDimensionsH == MarkersDimensionsType.SecondSecond)
			{
			    prop.Overhang = Data.FirstPositionStart - listElEnd1[i];
			}
			prop.AdditionalFractureOffsetFirst = 0;
			prop.AdditionalFractureOffsetSecond = 0;
			if (style != null)
			{
			    gpStyle = style as OrthogonalGridPlanStyle;

			    double firstMarkerOffset = 0;

			    if (MarkersDimensionsH == MarkersDimensionsType.FirstFirst ||
				MarkersDimensionsH == MarkersDimensionsType.BothFirst)
			    {
				firstMarkerOffset = gpStyle.DimensionOffset + gpStyle.DimensionStep +
				    gpStyle.FractureOffset;

				prop.AdditionalFractureOffsetFirst =
				    Data.FirstPositionStart - firstMarkerOffset - listElEnd1[i];
			    }
			    if (MarkersDimensionsH == MarkersDimensionsType.BothSecond)
			    {
				firstMarkerOffset = gpStyle.FractureOffset;
				prop.AdditionalFractureOffsetFirst =
				    Data.FirstPositionStart - firstMarkerOffset - listElEnd1[i];
			    }
			    if (MarkersDimensionsH == MarkersDimensionsType.SecondSecond ||
				MarkersDimensionsH == MarkersDimensionsType.BothSecond)
			    {
				firstMarkerOffset = gpStyle.DimensionOffset + gpStyle.DimensionStep +
				    gpStyle.FractureOffset;
				prop.AdditionalFractureOffsetSecond =
				    listElStart1[i] - (Data.FirstPositionEnd + firstMarkerOffset);
			    }
			    if (MarkersDimensionsH == MarkersDimensionsType.BothFirst)
			    {
				firstMarkerOffset = gpStyle.FractureOffset;
				prop.AdditionalFractureOffsetSecond =
				    listElStart1[i] - (Data.FirstPositionEnd + firstMarkerOffset);
			    }
			}
			Data.SetAxis(AxisOrientation.Horizontal, i, prop);
		    }
		    // разделение осей
		    if (style != null)
		    {
			Style sepStyle = null;
			Guid sepStyleG = (style as OrthogonalGridPlanStyle).SeparateAxisStyleId;
			if (sepStyleG != Guid.Empty)
			{
			    if (BaseEntity.Database != null)
			    {
				sepStyle = StyleManager.Instance.UseStyle(BaseEntity.Database, sepStyleG);
			    }
			    if (sepStyle != null)
				Data.SetSeparateAxesStyle(BaseEntity, sepStyle);
			    else
				Data.SetSeparateAxesStyle(BaseEntity,
				    StyleManager.GetDefaultStyle(typeof(SeparateAxis)));
			}
			int curEntityCount = 0;
			foreach (ObjectId id in btr)
			{
			    if (curEntityCount >= arraySX50 + arraySY50)
				break;
			    Entity e = (Entity)tr.GetObject(id, OpenMode.ForWrite);
			    SeparateAxis sa = new SeparateAxis(e);
			    sa.Style = sepStyle;
			    sa.SaveXProp();
			    ++curEntityCount;
			}
		    }
		    SaveXProp();
		    tr.Commit();
		}
		tr = db.TransactionManager.StartTransaction();
		using (tr)
		{
		    BlockReference br = (BlockReference)tr.GetObject(_acadEnt.Id, OpenMode.ForWrite);
		    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForWrite);
		    if (style != null)
			Style = style;
		    DimensionStyle = dimStyle;
		    TextHeight = Math.Abs(currentTextHeight);
		    TextStyle = textStyle;
		    SaveXProp();
		    tr.Commit();
		}
	    }
	}

	/// <summary>
	/// Rebuilds a version 512 grid. Its binary data already holds the bounds, the main dimension
	/// state and per-axis overhangs and fracture offsets, so those values are copied rather than
	/// derived.
	/// </summary>
	void ConvertFromVersion512(Database db)
	{
	    ResultBuffer rb = _acadEnt.GetXDataForApplication(TelrarexApp.AppName);

	    double textHeight;
	    Int16 markerDimOrientationX;
	    Int16 markerDimOrientationY;
	    byte[] binArray = new byte[BUFFERSIZE];
	    Style style = null;
	    ObjectId dimStyle = ObjectId.Null;
	    ObjectId textStyle = ObjectId.Null;
	    if (rb != null)
	    {
		double currentTextHeight;
		ResultBufferEnumerator rbe = rb.GetEnumerator();

		if (!rbe.MoveNext() || !rbe.MoveNext())
		    throw new AppException(ErrorStatus.MissingDxfField);

		if ((rbe.Current.Value as string) != GetType().Name)
		{
		    throw new AppException(ErrorStatus.MissingDxfField);
		}

		if (!rbe.MoveNext() || rbe.Current.TypeCode != (int)DxfCode.ExtendedDataInteger32)
		    throw new AppException(ErrorStatus.MissingDxfField);
		int intArray = (int)rbe.Current.Value;

		if (!rbe.MoveNext() || rbe.Current.TypeCode != (int)DxfCode.ExtendedDataAsciiString)
		    throw new AppException(ErrorStatus.MissingDxfField);
		string styleGuid = rbe.Current.Value as string;

		// Two Int16 fields come before the marker orientations; they are read here only to reach
		// the following fields in order.
		if (!rbe.MoveNext() || rbe.Current.TypeCode != (int)DxfCode.ExtendedDataInteger16)
		    throw new AppException(ErrorStatus.MissingDxfField);

		if (!rbe.MoveNext() || rbe.Current.TypeCode != (int)DxfCode.ExtendedDataInteger16)
		    throw new AppException(ErrorStatus.MissingDxfField);

		if (!rbe.MoveNext() || rbe.Current.TypeCode != (int)DxfCode.ExtendedDataInteger16)
		    throw new AppException(ErrorStatus.MissingDxfField);
		// The third and fourth Int16 give the horizontal and vertical MarkersDimensions values.
		markerDimOrientationX = (Int16)(rbe.Current.Value);

		if (!rbe.MoveNext() || rbe.Current.TypeCode != (int)DxfCode.ExtendedDataInteger16)
		    throw new AppException(ErrorStatus.MissingDxfField);
		markerDimOrientationY = (Int16)(rbe.Current.Value);

		if (!rbe.MoveNext() || rbe.Current.TypeCode != (int)DxfCode.ExtendedDataReal)
		    throw new AppException(ErrorStatus.MissingDxfField);
		textHeight = (double)(rbe.Current.Value);

		int currentIndex = 0;
		Transaction tr;
		while (rbe.MoveNext()) // main grid class
		{
		    if (rbe.Current.TypeCode == (int)DxfCode.ExtendedDataBinaryChunk)
		    {
			byte[] data = (byte[])(rbe.Current.Value);
			Array.Copy(data, 0, binArray, currentIndex * 127 /* 127 = MAXCHUNKSIZE*/, 127);

			++currentIndex;
		    }
		}
		tr = db.TransactionManager.StartTransaction();
		using (tr)
		{
		    // Get old offsets and elevation
		    BlockReference br = (BlockReference)tr.GetObject(_acadEnt.Id, OpenMode.ForWrite);
		    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForWrite);
		    // Simple and Advenced dims
		    foreach (ObjectId id in btr)
		    {
			Entity e = (Entity)tr.GetObject(id, OpenMode.ForRead);
			if (e is RotatedDimension)
			{
			    RotatedDimension d = (RotatedDimension)e;
			    dimStyle = d.DimensionStyle;
			    break;
			}
		    }
		    // Text height
		    currentTextHeight = TextHeight;
		    foreach (ObjectId id in btr)
		    {
			Entity e = (Entity)tr.GetObject(id, OpenMode.ForRead);
			if (e is MLeader)
			{
			    MLeader ml = (MLeader)e;
			    textStyle = ml.TextStyleId;
			    break;
			}
		    }
		    // Clear the block

		    SetToDefault();

		    // Clear entities
		    foreach (ObjectId id in btr)
		    {
			DBObject e = tr.GetObject(id, OpenMode.ForWrite);
			e.Erase(true);
		    }

		    // Assigned after the erase and SetToDefault; DimensionsTypeH and DimensionsTypeV are
		    // reset to FirstFirst.
		    OverallScale = textHeight;
		    this.MarkersDimensionsH = (MarkersDimensionsType)markerDimOrientationX;
		    this.MarkersDimensionsV = (MarkersDimensionsType)markerDimOrientationY;
		    DimensionsTypeH = MarkersDimensionsType.FirstFirst;
		    DimensionsTypeV = MarkersDimensionsType.FirstFirst;

		    int curPos = 0;
		    // Binary header: two Int16 counts (4 bytes), a bool (1), two doubles for the main
		    // dimension text point (16) and four bound doubles (32), so axis records start at byte
		    // 53. Example: the third record starts at 53 + 2 * 143 = 339.
		    Int16 arraySX50 = BitConverter.ToInt16(binArray, curPos);
		    curPos += 2; // sizeof(Int16);
		    Int16 arraySY50 = BitConverter.ToInt16(binArray, curPos);
		    curPos += 2; // sizeof(Int16);
		    bool isMainDimensionModified =
			BitConverter.ToBoolean(binArray, curPos);
		    curPos += 1; // sizeof(Boolean);
		    double mainDimTextPointX = BitConverter.ToDouble(binArray, curPos);
		    curPos += 8; // sizeof(Double);
		    double mainDimTextPointY = BitConverter.ToDouble(binArray, curPos);
		    curPos += 8; // sizeof(Double);
		    double firstPosStart = BitConverter.ToDouble(binArray, curPos);
		    curPos += 8; // sizeof(Double);
		    double firstPosEnd = BitConverter.ToDouble(binArray, curPos);
		    curPos += 8; // sizeof(Double);
		    double secondPosStart = BitConverter.ToDouble(binArray, curPos);
		    curPos += 8; // sizeof(Double);
		    double secondPosEnd = BitConverter.ToDouble(binArray, curPos);
		    curPos += 8; // sizeof(Double);
		    GridPlanData.InitBlockWithAxes(tr, btr, arraySX50, arraySY50, new Plane(new Point3d(0, 0, 0), new Vector3d(0, 0, 1)));
		    OrthogonalGridPlanData.InitBlockWithDimensions(tr, btr, arraySX50, arraySY50, new Plane(new Point3d(0, 0, 0), new Vector3d(0, 0, 1)));
		    this.CreateNewData();
		    // импорт размеров и осей
		    // для плана
		    AxisProps prop = new AxisProps();
		    AxisPropsv512 loadProp = new AxisPropsv512();
		    // Records are contiguous with vertical axes first: an index below arraySX50 goes to
		    // the vertical family, the rest to the horizontal one.
		    for (int i = 0; i < arraySX50 + arraySY50; i++)
		    {
			loadProp.LoadFromByteArray(binArray, curPos);
			curPos += AxisPropsv512.GetSize();
			prop.DimIsModified = loadProp.DimIsModified;
			prop.DimXTextMarker = loadProp.DimXTextMarker;
			prop.DimYTextMarker = loadProp.DimYTextMarker;
			prop.Name1 = loadProp.Name1;
			prop.Name2 = loadProp.Name2;
			prop.Name3 = loadProp.Name3;
			prop.NumberOfMarkers = loadProp.NumberOfMarkers;
			prop.MarkerType1 = SAMarkerDecoration.Simple;
			prop.MarkerType2 = SAMarkerDecoration.Simple;
			prop.MarkerType3 = SAMarkerDecoration.Simple;
			prop.MarkerTypeOrientation1 = SAMarkerDecoration.Simple;
			prop.MarkerTypeOrientation2 = SAMarkerDecoration.Simple;
			prop.Position = loadProp.Position;
			prop.Prefix1 = loadProp.Prefix1;
			prop.Prefix2 = loadProp.Prefix2;
			prop.Prefix3 = loadProp.Prefix3;
			prop.FirstMarkerSkew = loadProp.FirstMarkerSkew;
			prop.SecondMarkerSkew = loadProp.SecondMarkerSkew;
			prop.Overhang = loadProp.Overhang;
			prop.Suffix1 = loadProp.Suffix1;
			prop.Suffix2 = loadProp.Suffix2;
			prop.Suffix3 = loadProp.Suffix3;
			prop.AdditionalFractureOffsetFirst = loadProp.AdditionalFractureOffsetFirst;
			prop.AdditionalFractureOffsetSecond = loadProp.AdditionalFractureOffsetSecond;
			prop.OrientationMarkerNameFirst = loadProp.OrientationMarkerNameFirst;
			prop.OrientationMarkerNameSecond = loadProp.OrientationMarkerNameSecond;
			prop.OrientationMarkerOffsetFirst = loadProp.OrientationMarkerOffsetFirst;
			prop.OrientationMarkerOffsetSecond = loadProp.OrientationMarkerOffsetSecond;
			prop.OrientationMarkerPrefixFirst = loadProp.OrientationMarkerPrefixFirst;
			prop.OrientationMarkerPrefixSecond = loadProp.OrientationMarkerPrefixSecond;
			prop.OrientationMarkerSuffixFirst = loadProp.OrientationMarkerSuffixFirst;
			prop.OrientationMarkerSuffixSecond = loadProp.OrientationMarkerSuffixSecond;

			if (i < arraySX50)
			    Data.AppendAxis(AxisOrientation.Vertical, prop);
			else
			    Data.AppendAxis(AxisOrientation.Horizontal, prop);
		    }

		    // восстановление главных осей
		    Data.isMainDimensionModified = isMainDimensionModified;
		    // The main dimension state and the four bounds are restored from the header instead of
		    // being computed.
		    Data.MainDimensionTextPoint = new Point3d(mainDimTextPointX, mainDimTextPointY, 0);
		    Data.FirstPositionStart = firstPosStart;
		    Data.FirstPositionEnd = firstPosEnd;
		    Data.SecondPositionStart = secondPosStart;
		    Data.SecondPositionEnd = secondPosEnd;
		    Guid styleG = new Guid(styleGuid);
		    if (styleG != Guid.Empty && BaseEntity.Database != null)
		    {
			style = StyleManager.Instance.UseStyle(BaseEntity.Database, styleG);
		    }
		    // Separate axis style handling is the same as in the other conversions.
		    if (style != null)
		    {
			Style sepStyle = null;
			Guid sepStyleG = (style as OrthogonalGridPlanStyle).SeparateAxisStyleId;
			if (sepStyleG != Guid.Empty)
			{
			    if (BaseEntity.Database != null)
			    {
				sepStyle = StyleManager.Instance.UseStyle(BaseEntity.Database, sepStyleG);
			    }
			    if (sepStyle != null)
				Data.SetSeparateAxesStyle(BaseEntity, sepStyle);
			    else
				Data.SetSeparateAxesStyle(BaseEntity,
				    StyleManager.GetDefaultStyle(typeof(SeparateAxis)));
			}
			int curEntityCount = 0;
			foreach (ObjectId id in btr)
			{
			    if (curEntityCount >= arraySX50 + arraySY50)
				break;
			    Entity e = (Entity)tr.GetObject(id, OpenMode.ForWrite);
			    SeparateAxis sa = new SeparateAxis(e);
			    sa.Style = sepStyle;
			    sa.SaveXProp();
			    ++curEntityCount;
			}
		    }
		    SaveXProp();
		    tr.Commit();
		}
		tr = db.TransactionManager.StartTransaction();
		using (tr)
		{
		    BlockReference br = (BlockReference)tr.GetObject(_acadEnt.Id, OpenMode.ForWrite);
		    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForWrite);
		    if (style != null)
			Style = style;
		    DimensionStyle = dimStyle;
		    TextHeight = Math.Abs(currentTextHeight);
		    TextStyle = textStyle;
		    SaveXProp();
		    tr.Commit();
		}
	    }
	}

	/// <summary>
	/// Dispatches on the stored version: 0, 256 and 512 have converters, and any other value
	/// returns without changes.
	/// </summary>
	protected override void ConvertOldVersion(int oldVersion, Database db)
	{
	    if (oldVersion == 0)
	    {
		ConvertFromVersion0(db);
	    }
	    if (oldVersion == 256)
	    {
		ConvertFromVersion256(db);
	    }
	    if (oldVersion == 512)
	    {
		ConvertFromVersion512(db);
	    }
	}

	/// <summary>
	/// Version number reported for the current layout; stored versions 0, 256 and 512 are handled
	/// by ConvertOldVersion.
	/// </summary>
	public override int CurrentVersion
	{
	    get { return 768; }
	}

	/// <summary>
	/// The class identifier comes from the shared GUID list.
	/// </summary>
	public override Guid GetClassID()
	{
	    return new Guid(List_of_Guids.OrthogonalGridPlanGuid);
	}

	public override string EntityName
	{
	    get { return Telrarex.Properties.Resources.OrthogonalGridPlan; }
	}

	/// <summary>
	/// Adds interior axis intersections as endpoint snaps on top of the base snaps, but only when
	/// each family has more than two axes.
	/// </summary>
	public override void GetObjectSnapPoints(ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds)
	{
	    Vector3d planeDir = BaseEntity.GetPlane().Normal;
	    // The local axes are the plane's X and Y rotated by the block rotation; grid positions are
	    // measured along them from InsertionPoint.
	    Vector3d xAxis = BaseEntity.GetPlane().GetCoordinateSystem().Xaxis.RotateBy(BaseEntity.Rotation, planeDir);
	    Vector3d yAxis = BaseEntity.GetPlane().GetCoordinateSystem().Yaxis.RotateBy(BaseEntity.Rotation, planeDir);

	    Point3d filterpoint = InsertionPoint;
	    double vertexOffset;
	    double horOffset;
	    Point3d snapPoint = Point3d.Origin;
	    base.GetObjectSnapPoints(snapMode, gsSelectionMark, pickPoint, lastPoint, viewTransform,
				 snapPoints, geometryIds);
	    if (snapMode == ObjectSnapModes.ModeEnd
	    && Data.GetAxisCount(AxisOrientation.Vertical) > 2 && Data.GetAxisCount(AxisOrientation.Horizontal) > 2)
	    {
		// The loops skip the first and last axis of each family, so only interior crossings are
		// added. Example: 4 vertical and 3 horizontal axes add 2 × 1 = 2 points.
		for (int i = 1; i < Data.GetAxisCount(AxisOrientation.Vertical) - 1; i++)
		    for (int j = 1; j < Data.GetAxisCount(AxisOrientation.Horizontal) - 1; j++)
		    {
			vertexOffset = Data.GetAxis(AxisOrientation.Vertical, i).Position;
			horOffset = Data.GetAxis(AxisOrientation.Horizontal, j).Position;
			snapPoint = filterpoint + xAxis * vertexOffset + yAxis * horOffset;
			snapPoints.Add(snapPoint);
		    }
	    }
	}

	/// <summary>
	/// Outside dragging, the base class draws. While dragging, a preview is built from lines and
	/// circles computed from the data, without touching the block entities.
	/// </summary>
	public override bool WorldDraw(WorldDraw wd)
	{
	    if (!wd.IsDragging)
		return base.WorldDraw(wd);
	    IOrthogonalGridPlanStyle curStyle = Style as IOrthogonalGridPlanStyle;
	    // A missing separate axis style falls back to the predefined one, so the preview still has
	    // marker sizes.
	    ISeparateAxisStyle curSepStyle = GetSAStyle();
	    if (curSepStyle == null)
	    {
		curSepStyle = StyleManager.GetPredefinedStyle(typeof(SeparateAxis)) as ISeparateAxisStyle;
	    }

	    Vector3d planeDir = BaseEntity.GetPlane().Normal;
	    Vector3d xAxis = BaseEntity.GetPlane().GetCoordinateSystem().Xaxis.RotateBy(BaseEntity.Rotation, planeDir);
	    Vector3d yAxis = BaseEntity.GetPlane().GetCoordinateSystem().Yaxis.RotateBy(BaseEntity.Rotation, planeDir);
	    for (int i = 0; i < Data.GetAxisCount(AxisOrientation.Vertical); i++)
	    {
		AxisProps prop = Data.GetAxis(AxisOrientation.Vertical, i);
		// Vertical axis geometry takes X from Position and Y from the second-position bounds,
		// relative to the block position.
		Point3d start = BaseEntity.Position + xAxis * prop.Position + yAxis * Data.SecondPositionStart;
		Point3d end = BaseEntity.Position + xAxis * prop.Position + yAxis * Data.SecondPositionEnd;

		// Рисуем ось
		Line axisLine = new Line(start, end);
		axisLine.WorldDraw(wd);

		// Each temporary Line or Circle is disposed right after drawing, since it is never added
		// to a database.
		axisLine.Dispose();

		if (ShowMarkersV == GridShowMarkersType.Start || ShowMarkersV == GridShowMarkersType.Both)
		{
		    Point3d tipEnd;
		    // The leader from the axis end is longer by DimensionStep + DimensionOffset when
		    // dimensions sit on the same side. All offsets are unscaled style values multiplied by
		    // OverallScale.
		    if (ShowDimensionsV == GridShowDimensionsType.Start)
			tipEnd = start - yAxis *
			    (curStyle.FractureOffset + curStyle.DimensionStep +
			    curStyle.DimensionOffset + prop.AdditionalFractureOffsetFirst) * OverallScale;
		    else
			tipEnd = start - yAxis * (curStyle.FractureOffset + prop.AdditionalFractureOffsetFirst) * OverallScale;
		    axisLine = new Line(start, tipEnd);
		    axisLine.WorldDraw(wd);
		    axisLine.Dispose();
		    // Marker centre: shifted across by FirstMarkerSkew and further out by MarkerOffset +
		    // MarkerRadius.
		    Point3d tipCircleCenter = tipEnd + (xAxis * prop.FirstMarkerSkew - yAxis * (curSepStyle.MarkerOffset + curSepStyle.MarkerRadius)) * OverallScale;
		    // The connecting line stops at the circle's edge, one radius back from the centre
		    // toward tipEnd.
		    axisLine = new Line(tipEnd, tipCircleCenter + tipCircleCenter.GetVectorTo(tipEnd).GetNormal() * curSepStyle.MarkerRadius * OverallScale);
		    axisLine.WorldDraw(wd);
		    axisLine.Dispose();
		    Circle tipCircle = new Circle(tipCircleCenter, planeDir, curSepStyle.MarkerRadius * OverallScale);
		    tipCircle.WorldDraw(wd);
		    tipCircle.Dispose();
		    // Extra markers are stacked outward, with centres 2R and 4R beyond the first. Example:
		    // radius 4 at scale 100 places them 800 and 1600 units further out.
		    if (prop.NumberOfMarkers >= 2)
		    {
			tipCircle = new Circle(tipCircleCenter - yAxis * curSepStyle.MarkerRadius * OverallScale * 2, planeDir, curSepStyle.MarkerRadius * OverallScale);
			tipCircle.WorldDraw(wd);
			tipCircle.Dispose();
		    }
		    if (prop.NumberOfMarkers == 3)
		    {
			tipCircle = new Circle(tipCircleCenter - yAxis * curSepStyle.MarkerRadius * OverallScale * 4, planeDir, curSepStyle.MarkerRadius * OverallScale);
			tipCircle.WorldDraw(wd);
			tipCircle.Dispose();
		    }

		    // Orietation marker
		    if (prop.OrientationMarkerOffsetFirst != 0)
		    {
			// После 0-го элемента
			Point3d point0 = tipCircleCenter + xAxis * Math.Sign(prop.OrientationMarkerOffsetFirst) * (curSepStyle.MarkerRadius * OverallScale);
			// Orientation marker: a line starting one radius sideways from the first marker's
			// centre and as long as the stored offset, then a circle centred one radius beyond it.
			// The sign of the offset chooses the side.
			Point3d point1 = point0 + xAxis * prop.OrientationMarkerOffsetFirst * OverallScale;
			// Центр окружности 2
			Point3d point2 = point1 + xAxis * Math.Sign(prop.OrientationMarkerOffsetFirst) * curSepStyle.MarkerRadius * OverallScale;

			Line l = new Line(point0, point1);
			l.WorldDraw(wd);
			l.Dispose();
			Circle c = new Circle(point2, planeDir, curSepStyle.MarkerRadius * OverallScale);
			c.WorldDraw(wd);
			c.Dispose();
		    }
		}

		// End-side markers mirror the start side: directions along the axis are reversed and
		// SecondMarkerSkew is subtracted.
		if (ShowMarkersV == GridShowMarkersType.End || ShowMarkersV == GridShowMarkersType.Both)
		{
		    Point3d tipEnd;
		    if (ShowDimensionsV == GridShowDimensionsType.End)
			tipEnd = end + yAxis *
			    (curStyle.FractureOffset + curStyle.DimensionStep +
			    curStyle.DimensionOffset + prop.AdditionalFractureOffsetSecond) * OverallScale;
		    else
			tipEnd = end + yAxis * (curStyle.FractureOffset + prop.AdditionalFractureOffsetSecond) * OverallScale;
		    axisLine = new Line(end, tipEnd);
		    axisLine.WorldDraw(wd);
		    axisLine.Dispose();
		    Point3d tipCircleCenter = tipEnd - (xAxis * prop.SecondMarkerSkew - yAxis * (curSepStyle.MarkerOffset + curSepStyle.MarkerRadius)) * OverallScale;
		    axisLine = new Line(tipEnd, tipCircleCenter + tipCircleCenter.GetVectorTo(tipEnd).GetNormal() * curSepStyle.MarkerRadius * OverallScale);
		    axisLine.WorldDraw(wd);
		    axisLine.Dispose();
		    Circle tipCircle = new Circle(tipCircleCenter, planeDir, curSepStyle.MarkerRadius * OverallScale);
		    tipCircle.WorldDraw(wd);
		    tipCircle.Dispose();
		    if (prop.NumberOfMarkers >= 2)
		    {
			tipCircle = new Circle(tipCircleCenter + yAxis * curSepStyle.MarkerRadius * OverallScale * 2, planeDir, curSepStyle.MarkerRadius * OverallScale);
			tipCircle.WorldDraw(wd);
			tipCircle.Dispose();
		    }
		    if (prop.NumberOfMarkers == 3)
		    {
			tipCircle = new Circle(tipCircleCenter + yAxis * curSepStyle.MarkerRadius * OverallScale * 4, planeDir, curSepStyle.MarkerRadius * OverallScale);
			tipCircle.WorldDraw(wd);
			tipCircle.Dispose();
		    }
		    // Orietation marker
		    if (prop.OrientationMarkerOffsetSecond != 0)
		    {
			// После 0-го элемента
			Point3d point0 = tipCircleCenter - xAxis * Math.Sign(prop.OrientationMarkerOffsetSecond) * (curSepStyle.MarkerRadius * OverallScale);
			Point3d point1 = point0 - xAxis * prop.OrientationMarkerOffsetSecond * OverallScale;
			// Центр окружности 2
			Point3d point2 = point1 - xAxis * Math.Sign(prop.OrientationMarkerOffsetSecond) * curSepStyle.MarkerRadius * OverallScale;

			Line l = new Line(point0, point1);
			l.WorldDraw(wd);
			l.Dispose();
			Circle c = new Circle(point2, planeDir, curSepStyle.MarkerRadius * OverallScale);
			c.WorldDraw(wd);
			c.Dispose();
		    }
		}

		// Overhangs
		if (ShowMarkersV == GridShowMarkersType.Start)
		{
		    // With markers only at the start, the far end shows a plain overhang line of length
		    // Overhang × OverallScale. End markers put it at the start, and Both shows none.
		    Point3d uhang = end + yAxis * prop.Overhang * OverallScale;
		    Line l = new Line(end, uhang);
		    l.WorldDraw(wd);
		    l.Dispose();
		}
		if (ShowMarkersV == GridShowMarkersType.End)
		{
		    Point3d uhang = start - yAxis * prop.Overhang * OverallScale;
		    Line l = new Line(start, uhang);
		    l.WorldDraw(wd);
		    l.Dispose();
		}
	    }
	    /*
	     *	Здесь расчерчиваем горизонтальную ось.
	     *	Суть та же, что и с вертикальной, только меняется оси X и Y местами, 
	     *	а также немного меняется геометрия линий
	     */
	    for (int i = 0; i < Data.GetAxisCount(AxisOrientation.Horizontal); i++)
	    {
		AxisProps prop = Data.GetAxis(AxisOrientation.Horizontal, i);
		// Horizontal axis geometry takes Y from Position and X from the first-position bounds.
		Point3d start = BaseEntity.Position + yAxis * prop.Position + xAxis * Data.FirstPositionStart;
		Point3d end = BaseEntity.Position + yAxis * prop.Position + xAxis * Data.FirstPositionEnd;

		// Рисуем ось
		Line axisLine = new Line(start, end);
		axisLine.WorldDraw(wd);

		axisLine.Dispose();

		if (ShowMarkersH == GridShowMarkersType.Start || ShowMarkersH == GridShowMarkersType.Both)
		{
		    Point3d tipEnd;
		    if (ShowDimensionsH == GridShowDimensionsType.Start)
			tipEnd = start - xAxis *
			    (curStyle.FractureOffset + curStyle.DimensionStep +
			    curStyle.DimensionOffset + prop.AdditionalFractureOffsetFirst) * OverallScale;
		    else
			tipEnd = start - xAxis * (curStyle.FractureOffset + prop.AdditionalFractureOffsetFirst) * OverallScale;
		    axisLine = new Line(start, tipEnd);
		    axisLine.WorldDraw(wd);
		    axisLine.Dispose();
		    // For horizontal axes the skew acts along Y and the marker moves out along -X.
		    Point3d tipCircleCenter = tipEnd + (yAxis * prop.FirstMarkerSkew - xAxis * (curSepStyle.MarkerOffset + curSepStyle.MarkerRadius)) * OverallScale;
		    axisLine = new Line(tipEnd, tipCircleCenter + tipCircleCenter.GetVectorTo(tipEnd).GetNormal() * curSepStyle.MarkerRadius * OverallScale);
		    axisLine.WorldDraw(wd);
		    axisLine.Dispose();
		    Circle tipCircle = new Circle(tipCircleCenter, planeDir, curSepStyle.MarkerRadius * OverallScale);
		    tipCircle.WorldDraw(wd);
		    tipCircle.Dispose();
		    if (prop.NumberOfMarkers >= 2)
		    {
			tipCircle = new Circle(tipCircleCenter - xAxis * curSepStyle.MarkerRadius * OverallScale * 2, planeDir, curSepStyle.MarkerRadius * OverallScale);
			tipCircle.WorldDraw(wd);
			tipCircle.Dispose();
		    }
		    if (prop.NumberOfMarkers == 3)
		    {
			tipCircle = new Circle(tipCircleCenter - xAxis * curSepStyle.MarkerRadius * OverallScale * 4, planeDir, curSepStyle.MarkerRadius * OverallScale);
			tipCircle.WorldDraw(wd);
			tipCircle.Dispose();
		    }
		    if (prop.OrientationMarkerOffsetFirst != 0)
		    {
			// The start-side orientation marker goes toward -yAxis for a positive offset, while
			// the vertical start side uses +xAxis.
			Point3d point0 = tipCircleCenter - yAxis * Math.Sign(prop.OrientationMarkerOffsetFirst) * (curSepStyle.MarkerRadius * OverallScale);
			Point3d point1 = point0 - yAxis * prop.OrientationMarkerOffsetFirst * OverallScale;
			// Центр окружности 2
			Point3d point2 = point1 - yAxis * Math.Sign(prop.OrientationMarkerOffsetFirst) * curSepStyle.MarkerRadius * OverallScale;

			Line l = new Line(point0, point1);
			l.WorldDraw(wd);
			l.Dispose();
			Circle c = new Circle(point2, planeDir, curSepStyle.MarkerRadius * OverallScale);
			c.WorldDraw(wd);
			c.Dispose();
		    }
		}

		if (ShowMarkersH == GridShowMarkersType.End || ShowMarkersH == GridShowMarkersType.Both)
		{
		    Point3d tipEnd;
		    if (ShowDimensionsH == GridShowDimensionsType.End)
			tipEnd = end + xAxis *
			    (curStyle.FractureOffset + curStyle.DimensionStep +
			    curStyle.DimensionOffset + prop.AdditionalFractureOffsetSecond) * OverallScale;
		    else
			tipEnd = end + xAxis * (curStyle.FractureOffset + prop.AdditionalFractureOffsetSecond) * OverallScale;

		    axisLine = new Line(end, tipEnd);
		    axisLine.WorldDraw(wd);
		    axisLine.Dispose();

		    // The end marker subtracts SecondMarkerSkew along Y and moves out along +X.
		    Point3d tipCircleCenter = tipEnd - (yAxis * prop.SecondMarkerSkew - xAxis * (curSepStyle.MarkerOffset + curSepStyle.MarkerRadius)) * OverallScale;

		    axisLine = new Line(tipEnd, tipCircleCenter + tipCircleCenter.GetVectorTo(tipEnd).GetNormal() * curSepStyle.MarkerRadius * OverallScale);
		    axisLine.WorldDraw(wd);
		    axisLine.Dispose();
		    Circle tipCircle = new Circle(tipCircleCenter, planeDir, curSepStyle.MarkerRadius * OverallScale);
		    tipCircle.WorldDraw(wd);
		    tipCircle.Dispose();
		    if (prop.NumberOfMarkers >= 2)
		    {
			tipCircle = new Circle(tipCircleCenter + xAxis * curSepStyle.MarkerRadius * OverallScale * 2, planeDir, curSepStyle.MarkerRadius * OverallScale);
			tipCircle.WorldDraw(wd);
			tipCircle.Dispose();
		    }
		    if (prop.NumberOfMarkers == 3)
		    {
			tipCircle = new Circle(tipCircleCenter + xAxis * curSepStyle.MarkerRadius * OverallScale * 4, planeDir, curSepStyle.MarkerRadius * OverallScale);
			tipCircle.WorldDraw(wd);
			tipCircle.Dispose();
		    }

		    if (prop.OrientationMarkerOffsetSecond != 0)
		    {
			Point3d point0 = tipCircleCenter + yAxis * Math.Sign(prop.OrientationMarkerOffsetSecond) * (curSepStyle.MarkerRadius * OverallScale);
			Point3d point1 = point0 + yAxis * prop.OrientationMarkerOffsetSecond * OverallScale;
			// Центр окружности 2
			Point3d point2 = point1 + yAxis * Math.Sign(prop.OrientationMarkerOffsetSecond) * curSepStyle.MarkerRadius * OverallScale;

			Line l = new Line(point0, point1);
			l.WorldDraw(wd);
			l.Dispose();
			Circle c = new Circle(point2, planeDir, curSepStyle.MarkerRadius * OverallScale);
			c.WorldDraw(wd);
			c.Dispose();
		    }
		}
		// Overhang
		if (ShowMarkersH == GridShowMarkersType.Start)
		{
		    // Overhang lines follow the same rule as for vertical axes, drawn along X.
		    Point3d uhang = end + xAxis * prop.Overhang * OverallScale;
		    Line l = new Line(end, uhang);
		    l.WorldDraw(wd);
		    l.Dispose();
		}
		else if (ShowMarkersH == GridShowMarkersType.End)
		{
		    Point3d uhang = start - xAxis * prop.Overhang * OverallScale;
		    Line l = new Line(start, uhang);
		    l.WorldDraw(wd);
		    l.Dispose();
		}
	    }
	    // Returning true reports the drawing as complete, so no viewport-dependent drawing is
	    // requested.
	    return true;
	}

	/// <summary>
	/// Recomputes dimension text points before the base save, so the stored text points match the
	/// current positions and style whenever the entity is saved.
	/// </summary>
	public override void SaveXProp()
	{
	    IOrthogonalGridPlanStyle style = (IOrthogonalGridPlanStyle)this.Style;
	    Data.RecalculateDimTextPoints((IOrthogonalGridPlanStyle)style, OverallScale);
	    base.SaveXProp();
	}

	/// <summary>
	/// Builds grips in local coordinates. There is one insertion grip, then per axis the overhang,
	/// marker, orientation marker, move, fracture, edit and dimension grips, each added only when
	/// its feature is shown. Bound grips come last, for families with at most one axis. Id holds
	/// the axis index that MoveGripPointsAt and OnHotGrip use.
	/// </summary>
	public override void GetGripPoints(GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
	{
	    OrthogonalGridPlanGripData gd = new OrthogonalGridPlanGripData();
	    gd.GripPoint = InsertionPoint;
	    gd.Id = 0;
	    gd.gripType = GridPlanGripData.GripType.InsertionPoint;
	    grips.Add(gd);

	    IOrthogonalGridPlanStyle style = Style as IOrthogonalGridPlanStyle;
	    ISeparateAxisStyle curSepStyle = GetSAStyle();
	    if (curSepStyle == null)
	    {
		curSepStyle = StyleManager.GetDefaultStyle(typeof(SeparateAxis)) as ISeparateAxisStyle;
	    }

	    // Find middle point of grid
	    AxisProps prop = Data.GetAxis(AxisOrientation.Vertical, 0);
	    // The midpoint between the first two axes of each family positions the move grips. It
	    // stays 0 when GetAxis returns null for index 1.
	    AxisProps prop2 = Data.GetAxis(AxisOrientation.Vertical, 1);
	    double xMiddle = 0, yMiddle = 0;
	    if (prop2 != null)
	    {
		xMiddle = (prop.Position + prop2.Position) / 2;
	    }
	    prop = Data.GetAxis(AxisOrientation.Horizontal, 0);
	    prop2 = Data.GetAxis(AxisOrientation.Horizontal, 1);
	    if (prop2 != null)
	    {
		yMiddle = (prop.Position + prop2.Position) / 2;
	    }

	    Vector3d planeDir = BaseEntity.GetPlane().Normal;
	    Vector3d xAxis = BaseEntity.GetPlane().GetCoordinateSystem().Xaxis.RotateBy(BaseEntity.Rotation, planeDir);
	    Vector3d yAxis = BaseEntity.GetPlane().GetCoordinateSystem().Yaxis.RotateBy(BaseEntity.Rotation, planeDir);
	    double startSecondPosition = Data.SecondPositionStart;
	    double endSecondPosition = Data.SecondPositionEnd;
	    double startFirstPosition = Data.FirstPositionStart;
	    double endFirstPosition = Data.FirstPositionEnd;
	    // Extra distance for tips on the dimension side, the same unscaled sum MapToBlock uses.
	    double additionalOffsetDim = style.DimensionOffset + style.DimensionStep;

	    // Вертикальные оси
	    for (int i = 0; i < Data.GetAxisCount(AxisOrientation.Vertical); i++)
	    {
		prop = Data.GetAxis(AxisOrientation.Vertical, i);

		// Per-axis tip lengths and distances to the first marker centre, in unscaled units that
		// are multiplied by OverallScale below.
		double starttip = style.FractureOffset + prop.AdditionalFractureOffsetFirst;
		double endtip = style.FractureOffset + prop.AdditionalFractureOffsetSecond;
		double offsetAxisToCircleSquareFirst = starttip + curSepStyle.MarkerOffset + curSepStyle.MarkerRadius;
		double offsetAxisToCircleSquareSecond = endtip + curSepStyle.MarkerOffset + curSepStyle.MarkerRadius;

		gd = new OrthogonalGridPlanGripData();
		// Overhang first
		gd.GripPoint =
		    BaseEntity.Position + xAxis * prop.Position + yAxis * (startSecondPosition - prop.Overhang * OverallScale);
		gd.tip = GridPlanGripData.AxisTip.Start;
		gd.Orientation = AxisOrientation.Vertical;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.Overhang;
		gd.Id = i;
		// The start overhang grip exists only when markers and dimensions are both at the end
		// (SecondSecond); the end overhang grip exists only for FirstFirst.
		if (ShowDimensionsV == GridShowDimensionsType.End
		&& ShowMarkersV == GridShowMarkersType.End)
		    grips.Add(gd);
		// Overhang second
		gd = new OrthogonalGridPlanGripData();
		gd.GripPoint =
		    BaseEntity.Position + xAxis * prop.Position + yAxis * (endSecondPosition + prop.Overhang * OverallScale);
		gd.tip = GridPlanGripData.AxisTip.End;
		gd.Orientation = AxisOrientation.Vertical;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.Overhang;
		gd.Id = i;
		if (ShowDimensionsV == GridShowDimensionsType.Start
		&& ShowMarkersV == GridShowMarkersType.Start)
		    grips.Add(gd);

		// Markers Skew First
		gd = new OrthogonalGridPlanGripData();
		if (ShowDimensionsV == GridShowDimensionsType.Start)
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (prop.Position + prop.FirstMarkerSkew * OverallScale) +
			yAxis * (startSecondPosition - (offsetAxisToCircleSquareFirst + additionalOffsetDim) * OverallScale);
		else
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (prop.Position + prop.FirstMarkerSkew * OverallScale) +
			yAxis * (startSecondPosition - offsetAxisToCircleSquareFirst * OverallScale);
		// Moves the grip to the far edge of the last marker, (2n - 1) radii beyond the first
		// centre. Example: n = 1 gives one radius, the outer edge; n = 3 gives five radii, past
		// centres at 0, 2R and 4R.
		gd.GripPoint -= yAxis * curSepStyle.MarkerRadius * OverallScale * (2 * prop.NumberOfMarkers - 1);
		gd.tip = GridPlanGripData.AxisTip.Start;
		gd.Orientation = AxisOrientation.Vertical;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.Marker;
		gd.Id = i;
		if (ShowMarkersV == GridShowMarkersType.Start || ShowMarkersV == GridShowMarkersType.Both)
		    grips.Add(gd);

		// Markers Skew Second
		gd = new OrthogonalGridPlanGripData();
		if (ShowDimensionsV == GridShowDimensionsType.End)
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (prop.Position - prop.SecondMarkerSkew * OverallScale) +
			yAxis * (endSecondPosition + (offsetAxisToCircleSquareSecond + additionalOffsetDim) * OverallScale);
		else
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (prop.Position - prop.SecondMarkerSkew * OverallScale) +
			yAxis * (endSecondPosition + offsetAxisToCircleSquareSecond * OverallScale);
		gd.GripPoint += yAxis * curSepStyle.MarkerRadius * OverallScale * (2 * prop.NumberOfMarkers - 1);
		gd.tip = GridPlanGripData.AxisTip.End;
		gd.Orientation = AxisOrientation.Vertical;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.Marker;
		gd.Id = i;
		if (ShowMarkersV == GridShowMarkersType.End || ShowMarkersV == GridShowMarkersType.Both)
		    grips.Add(gd);

		// Orientation marker offset first
		gd = new OrthogonalGridPlanGripData();
		if (ShowDimensionsV == GridShowDimensionsType.Start)
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (prop.Position + prop.FirstMarkerSkew * OverallScale) +
			yAxis * (startSecondPosition - (offsetAxisToCircleSquareFirst + additionalOffsetDim) * OverallScale);
		else
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (prop.Position + prop.FirstMarkerSkew * OverallScale) +
			yAxis * (startSecondPosition - offsetAxisToCircleSquareFirst * OverallScale);
		// Offset grip: the orientation marker circle's centre shifted one radius along the axis.
		// That centre lies sign × (|offset| + 2R) sideways from the marker, as WorldDraw draws it.
		gd.GripPoint -= yAxis * curSepStyle.MarkerRadius * OverallScale;
		// Отступаем на максимально растянутую метку во избежание слипания
		gd.GripPoint += xAxis * Math.Sign(prop.OrientationMarkerOffsetFirst) *
		    (Math.Abs(prop.OrientationMarkerOffsetFirst) + curSepStyle.MarkerRadius * 2) * OverallScale;
		gd.tip = GridPlanGripData.AxisTip.Start;
		gd.Orientation = AxisOrientation.Vertical;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.OrientationMarker;
		gd.Id = i;
		// Orientation grips appear only when an orientation marker exists (non-zero offset) and
		// markers are shown on that side.
		if (prop.OrientationMarkerOffsetFirst != 0)
		    if (ShowMarkersV == GridShowMarkersType.Start || ShowMarkersV == GridShowMarkersType.Both)
			grips.Add(gd);

		// Orientation marker edit first
		gd = new OrthogonalGridPlanGripData();
		if (ShowDimensionsV == GridShowDimensionsType.Start)
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (prop.Position + prop.FirstMarkerSkew * OverallScale) +
			yAxis * (startSecondPosition - (offsetAxisToCircleSquareFirst + additionalOffsetDim) * OverallScale);
		else
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (prop.Position + prop.FirstMarkerSkew * OverallScale) +
			yAxis * (startSecondPosition - offsetAxisToCircleSquareFirst * OverallScale);
		// The edit grip for the orientation marker uses the same circle, shifted one radius
		// sideways instead.
		gd.GripPoint += xAxis * curSepStyle.MarkerRadius * OverallScale;
		// Отступаем на максимально растянутую метку во избежание слипания
		gd.GripPoint += xAxis * Math.Sign(prop.OrientationMarkerOffsetFirst) *
		    (Math.Abs(prop.OrientationMarkerOffsetFirst) + curSepStyle.MarkerRadius * 2) * OverallScale;
		gd.tip = GridPlanGripData.AxisTip.Start;
		gd.Orientation = AxisOrientation.Vertical;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.OrientationMarkerEdit;
		gd.Id = i;
		if (prop.OrientationMarkerOffsetFirst != 0)
		    if (ShowMarkersV == GridShowMarkersType.Start || ShowMarkersV == GridShowMarkersType.Both)
			grips.Add(gd);

		// Orientation marker offset second
		gd = new OrthogonalGridPlanGripData();
		if (ShowDimensionsV == GridShowDimensionsType.End)
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (prop.Position - prop.SecondMarkerSkew * OverallScale) +
			yAxis * (endSecondPosition + (offsetAxisToCircleSquareSecond + additionalOffsetDim) * OverallScale);
		else
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (prop.Position - prop.SecondMarkerSkew * OverallScale) +
			yAxis * (endSecondPosition + offsetAxisToCircleSquareSecond * OverallScale);

		// Same construction on the end side, shifted along +yAxis and sideways in the opposite
		// direction.
		gd.GripPoint += yAxis * curSepStyle.MarkerRadius * OverallScale;
		// Отступаем на максимально растянутую метку во избежание слипания
		gd.GripPoint -= xAxis * Math.Sign(prop.OrientationMarkerOffsetSecond) *
		    (Math.Abs(prop.OrientationMarkerOffsetSecond) + curSepStyle.MarkerRadius * 2) * OverallScale;
		gd.tip = GridPlanGripData.AxisTip.End;
		gd.Orientation = AxisOrientation.Vertical;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.OrientationMarker;
		gd.Id = i;
		if (prop.OrientationMarkerOffsetSecond != 0)
		    if (ShowMarkersV == GridShowMarkersType.End || ShowMarkersV == GridShowMarkersType.Both)
			grips.Add(gd);

		// Orientation marker edit second
		gd = new OrthogonalGridPlanGripData();
		if (ShowDimensionsV == GridShowDimensionsType.End)
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (prop.Position - prop.SecondMarkerSkew * OverallScale) +
			yAxis * (endSecondPosition + (offsetAxisToCircleSquareSecond + additionalOffsetDim) * OverallScale);
		else
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (prop.Position - prop.SecondMarkerSkew * OverallScale) +
			yAxis * (endSecondPosition + offsetAxisToCircleSquareSecond * OverallScale);

		gd.GripPoint -= xAxis * curSepStyle.MarkerRadius * OverallScale;
		// Отступаем на максимально растянутую метку во избежание слипания
		gd.GripPoint -= xAxis * Math.Sign(prop.OrientationMarkerOffsetSecond) *
		    (Math.Abs(prop.OrientationMarkerOffsetSecond) + curSepStyle.MarkerRadius * 2) * OverallScale;
		gd.tip = GridPlanGripData.AxisTip.End;
		gd.Orientation = AxisOrientation.Vertical;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.OrientationMarkerEdit;
		gd.Id = i;
		if (prop.OrientationMarkerOffsetSecond != 0)
		    if (ShowMarkersV == GridShowMarkersType.End || ShowMarkersV == GridShowMarkersType.Both)
			grips.Add(gd);

		// На вертикальных осях
		gd = new OrthogonalGridPlanGripData();
		// The move grip sits on the axis at the midpoint of the first two crossing axes, or at the
		// middle of the axis span when the other family has at most one axis.
		if (this.Data.GetAxisCount(AxisOrientation.Horizontal) > 1)
		    gd.GripPoint = BaseEntity.Position + xAxis * prop.Position + yAxis * yMiddle;
		else
		    gd.GripPoint = BaseEntity.Position + xAxis * prop.Position + yAxis * (startSecondPosition + endSecondPosition) / 2;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.Move;
		gd.Orientation = AxisOrientation.Vertical;
		gd.Id = i;
		grips.Add(gd);

		// Fracture Offset First
		gd = new OrthogonalGridPlanGripData();
		// The fracture grip is at the tip end, where the leader turns toward the marker.
		if (ShowDimensionsV == GridShowDimensionsType.Start)
		    gd.GripPoint =
			BaseEntity.Position + xAxis * prop.Position +
			yAxis * (startSecondPosition - (starttip + additionalOffsetDim) * OverallScale);
		else
		    gd.GripPoint =
			BaseEntity.Position + xAxis * prop.Position +
			yAxis * (startSecondPosition - starttip * OverallScale);
		gd.tip = GridPlanGripData.AxisTip.Start;
		gd.Orientation = AxisOrientation.Vertical;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.Fracture;
		gd.Id = i;
		if (ShowMarkersV == GridShowMarkersType.Start || ShowMarkersV == GridShowMarkersType.Both)
		    grips.Add(gd);

		// Fracture Offset Second
		gd = new OrthogonalGridPlanGripData();
		if (ShowDimensionsV == GridShowDimensionsType.End)
		    gd.GripPoint =
			BaseEntity.Position + xAxis * prop.Position +
			yAxis * (endSecondPosition + (endtip + additionalOffsetDim) * OverallScale);
		else
		    gd.GripPoint =
			BaseEntity.Position + xAxis * prop.Position +
			yAxis * (endSecondPosition + endtip * OverallScale);
		gd.tip = GridPlanGripData.AxisTip.End;
		gd.Orientation = AxisOrientation.Vertical;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.Fracture;
		gd.Id = i;
		if (ShowMarkersV == GridShowMarkersType.End || ShowMarkersV == GridShowMarkersType.Both)
		    grips.Add(gd);

		// Edit Axis First
		gd = new OrthogonalGridPlanGripData();
		if (ShowDimensionsV == GridShowDimensionsType.Start)
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (prop.Position + prop.FirstMarkerSkew * OverallScale) +
			yAxis * (startSecondPosition - (offsetAxisToCircleSquareFirst + additionalOffsetDim) * OverallScale);
		else
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (prop.Position + prop.FirstMarkerSkew * OverallScale) +
			yAxis * (startSecondPosition - offsetAxisToCircleSquareFirst * OverallScale);

		// Axis edit grip: one radius beside the first marker, then 2R × (n - 1) further out along
		// the axis.
		gd.GripPoint += xAxis * curSepStyle.MarkerRadius * OverallScale;
		gd.GripPoint -= yAxis * (2 * curSepStyle.MarkerRadius * OverallScale * (prop.NumberOfMarkers - 1));
		gd.tip = GridPlanGripData.AxisTip.Start;
		gd.Orientation = AxisOrientation.Vertical;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.Edit;
		gd.Id = i;
		if (ShowMarkersV == GridShowMarkersType.Start || ShowMarkersV == GridShowMarkersType.Both)
		    grips.Add(gd);


		// Edit Axis Second
		gd = new OrthogonalGridPlanGripData();
		if (ShowDimensionsV == GridShowDimensionsType.End)
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (prop.Position - prop.SecondMarkerSkew * OverallScale) +
			yAxis * (endSecondPosition + (offsetAxisToCircleSquareSecond + additionalOffsetDim) * OverallScale);
		else
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (prop.Position - prop.SecondMarkerSkew * OverallScale) +
			yAxis * (endSecondPosition + offsetAxisToCircleSquareSecond * OverallScale);

		gd.GripPoint -= xAxis * curSepStyle.MarkerRadius * OverallScale;
		gd.GripPoint += yAxis * (2 * curSepStyle.MarkerRadius * OverallScale * (prop.NumberOfMarkers - 1));
		gd.tip = GridPlanGripData.AxisTip.End;
		gd.Orientation = AxisOrientation.Vertical;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.Edit;
		gd.Id = i;
		if (ShowMarkersV == GridShowMarkersType.End || ShowMarkersV == GridShowMarkersType.Both)
		    grips.Add(gd);

		// Dim
		if (Data.GetAxisCount(AxisOrientation.Vertical) > 1)
		{
		    // With two axes only axis 0 owns a dimension, matching the single dimension
		    // InitBlockWithDimensions creates; with more axes every axis has one.
		    if (Data.GetAxisCount(AxisOrientation.Vertical) > 2 || i == 0)
		    {
			gd = new OrthogonalGridPlanGripData();
			gd.gripType = GridPlanGripData.GripType.Dimension;
			gd.Orientation = AxisOrientation.Vertical;
			gd.GripPoint = BaseEntity.Position + xAxis * prop.DimXTextMarker + yAxis * prop.DimYTextMarker;
			gd.Id = i;
			grips.Add(gd);
		    }
		}
	    }

	    // Horizontal axes repeat the vertical grip scheme with X and Y swapped.
	    for (int i = 0; i < Data.GetAxisCount(AxisOrientation.Horizontal); i++)
	    {
		prop = Data.GetAxis(AxisOrientation.Horizontal, i);

		double starttip = style.FractureOffset + prop.AdditionalFractureOffsetFirst;
		double endtip = style.FractureOffset + prop.AdditionalFractureOffsetSecond;
		double offsetAxisToCircleSquareFirst = starttip + curSepStyle.MarkerOffset + curSepStyle.MarkerRadius;
		double offsetAxisToCircleSquareSecond = endtip + curSepStyle.MarkerOffset + curSepStyle.MarkerRadius;
		// Horiz overhang first
		gd = new OrthogonalGridPlanGripData();

		// Overhang grips sit at the bound minus or plus the scaled overhang along X.
		gd.GripPoint = BaseEntity.Position + yAxis * prop.Position + xAxis * (startFirstPosition - prop.Overhang * OverallScale);
		gd.tip = GridPlanGripData.AxisTip.Start;
		gd.Orientation = AxisOrientation.Horizontal;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.Overhang;
		gd.Id = i;
		if (ShowDimensionsH == GridShowDimensionsType.End
		&& ShowMarkersH == GridShowMarkersType.End)
		    grips.Add(gd);

		// Horiz overhang second
		gd = new OrthogonalGridPlanGripData();

		gd.GripPoint = BaseEntity.Position + yAxis * prop.Position + xAxis * (endFirstPosition + prop.Overhang * OverallScale);
		gd.tip = GridPlanGripData.AxisTip.End;
		gd.Orientation = AxisOrientation.Horizontal;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.Overhang;
		gd.Id = i;
		if (ShowDimensionsH == GridShowDimensionsType.Start
		&& ShowMarkersH == GridShowMarkersType.Start)
		    grips.Add(gd);

		// Markers skew first
		gd = new OrthogonalGridPlanGripData();
		if (ShowDimensionsH == GridShowDimensionsType.Start)
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (startFirstPosition - (offsetAxisToCircleSquareFirst + additionalOffsetDim) * OverallScale) +
			yAxis * (prop.Position + prop.FirstMarkerSkew * OverallScale);
		else
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (startFirstPosition - offsetAxisToCircleSquareFirst * OverallScale) +
			yAxis * (prop.Position + prop.FirstMarkerSkew * OverallScale);

		gd.GripPoint -= xAxis * (curSepStyle.MarkerRadius * OverallScale * (2 * prop.NumberOfMarkers - 1));
		gd.tip = GridPlanGripData.AxisTip.Start;
		gd.Orientation = AxisOrientation.Horizontal;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.Marker;
		gd.Id = i;

		if (ShowMarkersH == GridShowMarkersType.Start || ShowMarkersH == GridShowMarkersType.Both)
		    grips.Add(gd);

		// Markers skew second
		gd = new OrthogonalGridPlanGripData();
		if (ShowDimensionsH == GridShowDimensionsType.End)
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (endFirstPosition + (offsetAxisToCircleSquareSecond + additionalOffsetDim) * OverallScale) +
			yAxis * (prop.Position - prop.SecondMarkerSkew * OverallScale);
		else
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (endFirstPosition + offsetAxisToCircleSquareSecond * OverallScale) +
			yAxis * (prop.Position - prop.SecondMarkerSkew * OverallScale);

		gd.GripPoint += xAxis * (curSepStyle.MarkerRadius * OverallScale * (2 * prop.NumberOfMarkers - 1));
		gd.tip = GridPlanGripData.AxisTip.End;
		gd.Orientation = AxisOrientation.Horizontal;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.Marker;
		gd.Id = i;
		if (ShowMarkersH == GridShowMarkersType.End || ShowMarkersH == GridShowMarkersType.Both)
		    grips.Add(gd);

		// Orientation marker offset first
		gd = new OrthogonalGridPlanGripData();
		if (ShowDimensionsH == GridShowDimensionsType.Start)
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (startFirstPosition - (offsetAxisToCircleSquareFirst + additionalOffsetDim) * OverallScale) +
			yAxis * (prop.Position + prop.FirstMarkerSkew * OverallScale);
		else
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (startFirstPosition - offsetAxisToCircleSquareFirst * OverallScale) +
			yAxis * (prop.Position + prop.FirstMarkerSkew * OverallScale);
		gd.GripPoint -= xAxis * curSepStyle.MarkerRadius * OverallScale;
		// Отступаем на максимально растянутую метку во избежание слипания
		gd.GripPoint -= yAxis * Math.Sign(prop.OrientationMarkerOffsetFirst) *
		    (Math.Abs(prop.OrientationMarkerOffsetFirst) + curSepStyle.MarkerRadius * 2) * OverallScale;
		gd.tip = GridPlanGripData.AxisTip.Start;
		gd.Orientation = AxisOrientation.Horizontal;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.OrientationMarker;
		gd.Id = i;
		if (prop.OrientationMarkerOffsetFirst != 0)
		    if (ShowMarkersH == GridShowMarkersType.Start || ShowMarkersH == GridShowMarkersType.Both)
			grips.Add(gd);

		// Orientation marker edit first
		gd = new OrthogonalGridPlanGripData();
		if (ShowDimensionsH == GridShowDimensionsType.Start)
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (startFirstPosition - (offsetAxisToCircleSquareFirst + additionalOffsetDim) * OverallScale) +
			yAxis * (prop.Position + prop.FirstMarkerSkew * OverallScale);
		else
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (startFirstPosition - offsetAxisToCircleSquareFirst * OverallScale) +
			yAxis * (prop.Position + prop.FirstMarkerSkew * OverallScale);
		gd.GripPoint += yAxis * curSepStyle.MarkerRadius * OverallScale;
		// Отступаем на максимально растянутую метку во избежание слипания
		gd.GripPoint -= yAxis * Math.Sign(prop.OrientationMarkerOffsetFirst) *
		    (Math.Abs(prop.OrientationMarkerOffsetFirst) + curSepStyle.MarkerRadius * 2) * OverallScale;
		gd.tip = GridPlanGripData.AxisTip.Start;
		gd.Orientation = AxisOrientation.Horizontal;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.OrientationMarkerEdit;
		gd.Id = i;
		if (prop.OrientationMarkerOffsetFirst != 0)
		    if (ShowMarkersH == GridShowMarkersType.Start || ShowMarkersH == GridShowMarkersType.Both)
			grips.Add(gd);

		// Orientation marker offset second
		gd = new OrthogonalGridPlanGripData();
		if (ShowDimensionsH == GridShowDimensionsType.End)
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (endFirstPosition + (offsetAxisToCircleSquareSecond + additionalOffsetDim) * OverallScale) +
			yAxis * (prop.Position - prop.SecondMarkerSkew * OverallScale);
		else
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (endFirstPosition + offsetAxisToCircleSquareSecond * OverallScale) +
			yAxis * (prop.Position - prop.SecondMarkerSkew * OverallScale);
		gd.GripPoint += xAxis * curSepStyle.MarkerRadius * OverallScale;
		// Отступаем на максимально растянутую метку во избежание слипания
		gd.GripPoint += yAxis * Math.Sign(prop.OrientationMarkerOffsetSecond) *
		    (Math.Abs(prop.OrientationMarkerOffsetSecond) + curSepStyle.MarkerRadius * 2) * OverallScale;
		gd.tip = GridPlanGripData.AxisTip.End;
		gd.Orientation = AxisOrientation.Horizontal;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.OrientationMarker;
		gd.Id = i;
		if (prop.OrientationMarkerOffsetSecond != 0)
		    if (ShowMarkersH == GridShowMarkersType.End || ShowMarkersH == GridShowMarkersType.Both)
			grips.Add(gd);

		// Orientation marker edit second
		gd = new OrthogonalGridPlanGripData();
		if (ShowDimensionsH == GridShowDimensionsType.End)
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (endFirstPosition + (offsetAxisToCircleSquareSecond + additionalOffsetDim) * OverallScale) +
			yAxis * (prop.Position - prop.SecondMarkerSkew * OverallScale);
		else
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (endFirstPosition + offsetAxisToCircleSquareSecond * OverallScale) +
			yAxis * (prop.Position - prop.SecondMarkerSkew * OverallScale);
		gd.GripPoint -= yAxis * curSepStyle.MarkerRadius * OverallScale;
		// Отступаем на максимально растянутую метку во избежание слипания
		gd.GripPoint += yAxis * Math.Sign(prop.OrientationMarkerOffsetSecond) *
		    (Math.Abs(prop.OrientationMarkerOffsetSecond) + curSepStyle.MarkerRadius * 2) * OverallScale;
		gd.tip = GridPlanGripData.AxisTip.End;
		gd.Orientation = AxisOrientation.Horizontal;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.OrientationMarkerEdit;
		gd.Id = i;
		if (prop.OrientationMarkerOffsetSecond != 0)
		    if (ShowMarkersH == GridShowMarkersType.End || ShowMarkersH == GridShowMarkersType.Both)
			grips.Add(gd);

		// На горизонтальных осях
		gd = new OrthogonalGridPlanGripData();
		// Uses the vertical midpoint when there are at least two vertical axes, otherwise the
		// middle of the horizontal span.
		if (this.Data.GetAxisCount(AxisOrientation.Vertical) > 1)
		    gd.GripPoint = BaseEntity.Position + xAxis * xMiddle + yAxis * prop.Position;
		else
		    gd.GripPoint = BaseEntity.Position + xAxis * (startFirstPosition + endFirstPosition) / 2 + yAxis * prop.Position;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.Move;
		gd.Orientation = AxisOrientation.Horizontal;
		gd.Id = i;
		grips.Add(gd);

		// Fracture Offset First
		gd = new OrthogonalGridPlanGripData();
		if (ShowDimensionsH == GridShowDimensionsType.Start)
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (startFirstPosition - (starttip + additionalOffsetDim) * OverallScale) +
			yAxis * prop.Position;
		else
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (startFirstPosition - starttip * OverallScale) +
			yAxis * prop.Position;
		gd.tip = GridPlanGripData.AxisTip.Start;
		gd.Orientation = AxisOrientation.Horizontal;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.Fracture;
		gd.Id = i;
		if (ShowMarkersH == GridShowMarkersType.Start || ShowMarkersH == GridShowMarkersType.Both)
		    grips.Add(gd);

		// Fracture Offset Second
		gd = new OrthogonalGridPlanGripData();
		if (ShowDimensionsH == GridShowDimensionsType.End)
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (endFirstPosition + (endtip + additionalOffsetDim) * OverallScale) +
			yAxis * prop.Position;
		else
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (endFirstPosition + endtip * OverallScale) +
			yAxis * prop.Position;

		gd.tip = GridPlanGripData.AxisTip.End;
		gd.Orientation = AxisOrientation.Horizontal;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.Fracture;
		gd.Id = i;
		if (ShowMarkersH == GridShowMarkersType.End || ShowMarkersH == GridShowMarkersType.Both)
		    grips.Add(gd);

		// Edit first
		gd = new OrthogonalGridPlanGripData();
		if (ShowDimensionsH == GridShowDimensionsType.Start)
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (startFirstPosition - (offsetAxisToCircleSquareFirst + additionalOffsetDim) * OverallScale) +
			yAxis * (prop.Position + prop.FirstMarkerSkew * OverallScale);
		else
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (startFirstPosition - offsetAxisToCircleSquareFirst * OverallScale) +
			yAxis * (prop.Position + prop.FirstMarkerSkew * OverallScale);


		gd.GripPoint += yAxis * curSepStyle.MarkerRadius * OverallScale;
		gd.GripPoint -= xAxis * (2 * curSepStyle.MarkerRadius * OverallScale * (prop.NumberOfMarkers - 1));
		gd.tip = GridPlanGripData.AxisTip.Start;
		gd.Orientation = AxisOrientation.Horizontal;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.Edit;
		gd.Id = i;
		if (ShowMarkersH == GridShowMarkersType.Start || ShowMarkersH == GridShowMarkersType.Both)
		    grips.Add(gd);

		// Edit second
		gd = new OrthogonalGridPlanGripData();
		if (ShowDimensionsH == GridShowDimensionsType.End)
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (endFirstPosition + (offsetAxisToCircleSquareSecond + additionalOffsetDim) * OverallScale) +
			yAxis * (prop.Position - prop.SecondMarkerSkew * OverallScale);
		else
		    gd.GripPoint =
			BaseEntity.Position + xAxis * (endFirstPosition + offsetAxisToCircleSquareSecond * OverallScale) +
			yAxis * (prop.Position - prop.SecondMarkerSkew * OverallScale);

		gd.GripPoint -= yAxis * curSepStyle.MarkerRadius * OverallScale;
		gd.GripPoint += xAxis * (2 * curSepStyle.MarkerRadius * OverallScale * (prop.NumberOfMarkers - 1));
		gd.tip = GridPlanGripData.AxisTip.End;
		gd.Orientation = AxisOrientation.Horizontal;
		gd.gripType = GridPlanGripData.GripType.Axis;
		gd.axisGripType = GridPlanGripData.AxisGripType.Edit;
		gd.Id = i;
		if (ShowMarkersH == GridShowMarkersType.End || ShowMarkersH == GridShowMarkersType.Both)
		    grips.Add(gd);

		// Dim
		if (Data.GetAxisCount(AxisOrientation.Horizontal) > 1)
		{
		    if (Data.GetAxisCount(AxisOrientation.Horizontal) > 2 || i == 0)
		    {
			gd = new OrthogonalGridPlanGripData();
			gd.gripType = GridPlanGripData.GripType.Dimension;
			gd.Orientation = AxisOrientation.Horizontal;
			gd.GripPoint = BaseEntity.Position + xAxis * prop.DimXTextMarker + yAxis * prop.DimYTextMarker;
			gd.Id = i;
			grips.Add(gd);
		    }
		}
	    }


	    // With at most one vertical axis, a bound grip at FirstPositionEnd along X lets the
	    // horizontal axes' length be dragged. The next block does the same for SecondPositionEnd
	    // along Y.
	    if (Data.GetAxisCount(AxisOrientation.Vertical) <= 1 && Data.GetAxisCount(AxisOrientation.Horizontal) > 0)
	    {
		gd = new OrthogonalGridPlanGripData();
		gd.gripType = GridPlanGripData.GripType.Bound;
		gd.Orientation = AxisOrientation.Vertical;
		gd.GripPoint = BaseEntity.Position + xAxis * Data.FirstPositionEnd;
		grips.Add(gd);
	    }
	    if (Data.GetAxisCount(AxisOrientation.Horizontal) <= 1 && Data.GetAxisCount(AxisOrientation.Vertical) > 0)
	    {
		gd = new OrthogonalGridPlanGripData();
		gd.gripType = GridPlanGripData.GripType.Bound;
		gd.Orientation = AxisOrientation.Horizontal;
		gd.GripPoint = BaseEntity.Position + yAxis * Data.SecondPositionEnd;
		grips.Add(gd);
	    }
	}

	/// <summary>
	/// Shifts InsertionPoint so the first axis of each family sits at Position 0, subtracting its
	/// old position from every axis. Example: vertical positions 1500 and 7500 move the insertion
	/// point 1500 along X and become 0 and 6000.
	/// </summary>
	public void Normalize()
	{
	    short vAxesCount = Data.GetAxisCount(AxisOrientation.Vertical);
	    short hAxesCount = Data.GetAxisCount(AxisOrientation.Horizontal);
	    Vector3d planeDir = BaseEntity.GetPlane().Normal;
	    Vector3d xAxis = BaseEntity.GetPlane().GetCoordinateSystem().Xaxis.RotateBy(BaseEntity.Rotation, planeDir);
	    Vector3d yAxis = BaseEntity.GetPlane().GetCoordinateSystem().Yaxis.RotateBy(BaseEntity.Rotation, planeDir);
	    if (vAxesCount > 0)
	    {
		AxisProps prop = Data.GetAxis(AxisOrientation.Vertical, 0);
		if (prop.Position != 0)
		{
		    InsertionPoint += xAxis * prop.Position;
		    for (int i = 0; i < vAxesCount; i++)
		    {
			AxisProps cur = Data.GetAxis(AxisOrientation.Vertical, i);
			cur.Position -= prop.Position;
			Data.SetAxis(AxisOrientation.Vertical, i, cur);
		    }
		}
	    }
	    if (hAxesCount > 0)
	    {
		AxisProps prop = Data.GetAxis(AxisOrientation.Horizontal, 0);
		if (prop.Position != 0)
		{
		    InsertionPoint += yAxis * prop.Position;
		    for (int i = 0; i < hAxesCount; i++)
		    {
			AxisProps cur = Data.GetAxis(AxisOrientation.Horizontal, i);
			cur.Position -= prop.Position;
			Data.SetAxis(AxisOrientation.Horizontal, i, cur);
		    }
		}
	    }
	    // Called once, after both families have been shifted.
	    Data.UpdateStartEndPositions();
	}

	/// <summary>
	/// Applies the drag to each selected grip, then normalises, recomputes dimension texts,
	/// rebuilds the block and saves. That order matters because MapToBlock reads the normalised
	/// positions.
	/// </summary>
	public override void MoveGripPointsAt(GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
	{
	    IOrthogonalGridPlanStyle style = Style as IOrthogonalGridPlanStyle;
	    ISeparateAxisStyle curSepStyle = GetSAStyle();
	    if (curSepStyle == null)
	    {
		curSepStyle = StyleManager.GetDefaultStyle(typeof(SeparateAxis)) as ISeparateAxisStyle;
	    }
	    // Transfrom for base entity plane.
	    Vector3d transVector = offset;
	    Vector3d planeDir = BaseEntity.GetPlane().Normal;
	    Vector3d xAxis = BaseEntity.GetPlane().GetCoordinateSystem().Xaxis.RotateBy(BaseEntity.Rotation, planeDir);
	    Vector3d yAxis = BaseEntity.GetPlane().GetCoordinateSystem().Yaxis.RotateBy(BaseEntity.Rotation, planeDir);
	    // offset is re-expressed as local X, Y and normal components, while transVector keeps the
	    // world vector for the insertion point and the orientation marker math.
	    double dX = xAxis.DotProduct(offset);
	    double dY = yAxis.DotProduct(offset);
	    double dZ = planeDir.DotProduct(offset);
	    offset = new Vector3d(dX, dY, dZ);
	    foreach (TelrarexGripData gdTmp in grips)
	    {
		OrthogonalGridPlanGripData gd = (OrthogonalGridPlanGripData)gdTmp;
		// Each grip reads its axis by Orientation and Id and writes it back after the switch. This
		// includes grips such as the insertion point, whose axis comes back unchanged.
		AxisProps prop = Data.GetAxis(gd.Orientation, gd.Id);
		// Base point moving
		switch (gd.gripType)
		{
		    case GridPlanGripData.GripType.InsertionPoint:
			InsertionPoint += transVector;
			break;
		    case GridPlanGripData.GripType.Bound:
			if (gd.Orientation == AxisOrientation.Vertical)
			{
			    // Dragging the bound extends the horizontal axes' length, clamped to at least
			    // MinAxesStep.
			    Data.FirstPositionEnd += offset.X;
			    if (Data.FirstPositionEnd <= style.MinAxesStep)
			    {
				Data.FirstPositionEnd = style.MinAxesStep;
			    }
			}
			else
			{
			    Data.SecondPositionEnd += offset.Y;
			    if (Data.SecondPositionEnd <= style.MinAxesStep)
			    {
				Data.SecondPositionEnd = style.MinAxesStep;
			    }
			}
			break;
		    case GridPlanGripData.GripType.Axis:
			switch (gd.axisGripType)
			{
			    case GridPlanGripData.AxisGripType.Move:
				int cnt = Data.GetAxisCount(gd.Orientation);
				int curId = gd.Id;
				double dTmp = 0;
				if (gd.Orientation == AxisOrientation.Vertical)
				{
				    dTmp = offset.X;
				}
				else
				{
				    dTmp = offset.Y;
				}
				// A moved axis keeps at least MinAxesStep from each neighbour. Example: with
				// neighbours at 0 and 6000 and MinAxesStep 300, dragging to 5900 clamps to 5700.
				prop.Position += dTmp;
				if (curId > 0)
				{
				    AxisProps propCmp = Data.GetAxis(gd.Orientation, curId - 1);
				    if (prop.Position < propCmp.Position + style.MinAxesStep)
				    {
					prop.Position = propCmp.Position + style.MinAxesStep;
				    }
				}
				if (curId < cnt - 1)
				{
				    AxisProps propCmp = Data.GetAxis(gd.Orientation, curId + 1);
				    if (prop.Position > propCmp.Position - style.MinAxesStep)
				    {
					prop.Position = propCmp.Position - style.MinAxesStep;
				    }
				}

				break;
			    case GridPlanGripData.AxisGripType.Marker:
				if (gd.tip == GridPlanGripData.AxisTip.Start)
				{
				    if (gd.Orientation == AxisOrientation.Vertical)
				    {
					// Skews are stored unscaled, hence the division by OverallScale. The end skew
					// is subtracted because drawing applies it in the opposite direction.
					prop.FirstMarkerSkew += offset.X / OverallScale;
				    }
				    else
				    {
					prop.FirstMarkerSkew += offset.Y / OverallScale;
				    }
				}
				else //gd.tip == GridPlanGripData.AxisTip.End
				{
				    if (gd.Orientation == AxisOrientation.Vertical)
				    {
					prop.SecondMarkerSkew -= offset.X / OverallScale;
				    }
				    else
				    {
					prop.SecondMarkerSkew -= offset.Y / OverallScale;
				    }
				}
				break;
			    case GridPlanGripData.AxisGripType.Overhang:
				// Влево-вверх для start, для end наоборот
				double sign;
				// The start overhang grows when dragged toward negative local coordinates and the
				// end overhang toward positive ones; the result is clamped to 0.
				if (gd.tip == GridPlanGripData.AxisTip.Start)
				    sign = -1;
				else
				    sign = 1;
				if (gd.Orientation == AxisOrientation.Vertical)
				{
				    prop.Overhang += sign * offset.Y / OverallScale;
				}
				else
				{
				    prop.Overhang += sign * offset.X / OverallScale;
				}
				if (prop.Overhang < 0)
				    prop.Overhang = 0;
				break;
			    case GridPlanGripData.AxisGripType.Fracture:
				if (gd.Orientation == AxisOrientation.Vertical)
				{
				    if (gd.tip == GridPlanGripData.AxisTip.Start)
				    {
					// Fracture offsets follow the same direction rule and are each clamped to 0 on
					// their own.
					prop.AdditionalFractureOffsetFirst -= offset.Y / OverallScale;
				    }
				    else
				    {
					prop.AdditionalFractureOffsetSecond += offset.Y / OverallScale;
				    }
				}
				else
				{
				    if (gd.tip == GridPlanGripData.AxisTip.Start)
				    {
					prop.AdditionalFractureOffsetFirst -= offset.X / OverallScale;
				    }
				    else
				    {
					prop.AdditionalFractureOffsetSecond += offset.X / OverallScale;
				    }
				}
				if (prop.AdditionalFractureOffsetFirst < 0)
				    prop.AdditionalFractureOffsetFirst = 0;
				if (prop.AdditionalFractureOffsetSecond < 0)
				    prop.AdditionalFractureOffsetSecond = 0;
				break;
			    case GridPlanGripData.AxisGripType.OrientationMarker:
				// The new grip location is measured across the axis from the marker's base point,
				// giving a signed, unscaled distance.
				Point3d gp = gd.GripPoint + transVector;
				Point3d axisBasePoint = Point3d.Origin;
				double offsetFrom0 = 0;
				if (gd.Orientation == AxisOrientation.Vertical)
				{
				    if (gd.tip == GridPlanGripData.AxisTip.Start)
				    {
					axisBasePoint = this.InsertionPoint + xAxis * (prop.Position + prop.FirstMarkerSkew * OverallScale);
					offsetFrom0 = axisBasePoint.GetVectorTo(gp).DotProduct(xAxis) / OverallScale;
				    }
				    else
				    {
					axisBasePoint = this.InsertionPoint + xAxis * (prop.Position - prop.SecondMarkerSkew * OverallScale);
					offsetFrom0 = axisBasePoint.GetVectorTo(gp).DotProduct(-xAxis) / OverallScale;
				    }
				}
				else
				{
				    if (gd.tip == GridPlanGripData.AxisTip.Start)
				    {
					axisBasePoint = this.InsertionPoint + yAxis * (prop.Position + prop.FirstMarkerSkew * OverallScale);
					offsetFrom0 = axisBasePoint.GetVectorTo(gp).DotProduct(-yAxis) / OverallScale;
				    }
				    else
				    {
					axisBasePoint = this.InsertionPoint + yAxis * (prop.Position - prop.SecondMarkerSkew * OverallScale);
					offsetFrom0 = axisBasePoint.GetVectorTo(gp).DotProduct(yAxis) / OverallScale;
				    }
				}
				// A zero distance becomes Double.Epsilon, so Math.Sign below still yields a side.
				if (offsetFrom0 == 0) offsetFrom0 = Double.Epsilon;
				// Если сдвинули меньше, чем на допустимый минимум
				if (Math.Abs(offsetFrom0) - 2 * curSepStyle.MarkerRadius < curSepStyle.MinOrientationMarkerOffset)
				{
				    // A distance whose length beyond two radii is below MinOrientationMarkerOffset
				    // is raised to 2R plus that minimum, on the same side.
				    offsetFrom0 = Math.Sign(offsetFrom0)
					* (2 * curSepStyle.MarkerRadius + curSepStyle.MinOrientationMarkerOffset);
				}
				// Two radii are removed because drawing adds them back. Example: radius 4, minimum
				// 2 and distance 5: 5 - 8 < 2, so the distance becomes 10 and the stored offset 2.
				// A distance of 20 stores 12.
				double symmetricFix = Math.Sign(offsetFrom0) * (Math.Abs(offsetFrom0) - 2 * curSepStyle.MarkerRadius);

				if (gd.tip == GridPlanGripData.AxisTip.Start)
				    prop.OrientationMarkerOffsetFirst = symmetricFix;
				else
				    prop.OrientationMarkerOffsetSecond = symmetricFix;
				break;
			}
			break;
		    case GridPlanGripData.GripType.Dimension:
			// Marking the dimension as modified makes RecalculateDimTextPoints keep the dragged
			// text point.
			prop.DimIsModified = true;
			prop.DimXTextMarker += offset.X;
			prop.DimYTextMarker += offset.Y;
			break;
		}
		Data.SetAxis(gd.Orientation, gd.Id, prop);
	    }
	    // Normalising before recalculating and mapping makes the block use positions relative to
	    // the new insertion point.
	    Normalize();
	    Data.RecalculateDimTextPoints(style, OverallScale);
	    Data.MapToBlock(BaseEntity, OverallScale);
	    SaveXProp();
	}

	/// <summary>
	/// Resolves the separate axis style named by the grid style and applies it to all axes, falling
	/// back to the default when it cannot be resolved. An empty GUID changes no style, but the
	/// block is rebuilt in every case.
	/// </summary>
	public void SetSAStyle(IOrthogonalGridPlanStyle ogpStyle)
	{
	    Style sepStyle = null;
	    Guid sepStyleG = ogpStyle.SeparateAxisStyleId;
	    if (sepStyleG != Guid.Empty)
	    {
		if (BaseEntity.Database != null)
		{
		    sepStyle = StyleManager.Instance.UseStyle(BaseEntity.Database, sepStyleG);
		}
		if (sepStyle != null)
		    Data.SetSeparateAxesStyle(BaseEntity, sepStyle);
		else
		    Data.SetSeparateAxesStyle(BaseEntity,
			StyleManager.GetDefaultStyle(typeof(SeparateAxis)));
	    }
	    Data.MapToBlock(BaseEntity, OverallScale);
	}
    }
}
