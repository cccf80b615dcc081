/*
 * Implements a polar grid plan made of radial axes and polar axes. Radial axes are drawn as arcs
 * around the insertion point and polar axes as rays from it. Each axis is an AxisProps record kept
 * in a PolarGridPlanData wrapper over the plan's binary buffer. Grip drags go through
 * GetGripPoints and MoveGripPointsAt and change those records; edit grips instead send a command
 * string from OnHotGrip. After each change, MapToBlock rewrites the block's separate-axis entities
 * and dimensions and SaveXProp persists the data. MapToBlock and both stored-format converters
 * depend on a fixed entity order in the block: separate axes for radial then polar axes, then
 * radial dimensions ending with the main one, then angular dimensions.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.GraphicsInterface;
using Telrarex.Styles;
using Telrarex.Common;

namespace Telrarex.Entities
{
    // Полярный план
    public class PolarGridPlan : GridPlan
    {
        #region Private Fields
        /// <summary>
        /// The one stored selector from which ShowMarkers and ShowDimensions are both derived.
        /// FirstFirst puts markers and dimensions at the start and SecondSecond puts both at the
        /// end. BothFirst and BothSecond put markers at both ends, with dimensions at the start or
        /// the end respectively.
        /// </summary>
        private MarkersDimensionsType _markersDimensions = MarkersDimensionsType.FirstFirst;
        /// <summary>
        /// Backing field for DimensionsTypeR; both stored-format converters reset it to FirstFirst.
        /// </summary>
        private MarkersDimensionsType _dimTypesR = MarkersDimensionsType.FirstFirst;
        /// <summary>
        /// Backing field for DimensionsTypeP; reset to FirstFirst by the converters in the same way
        /// as the radial one.
        /// </summary>
        private MarkersDimensionsType _dimTypesP = MarkersDimensionsType.FirstFirst;

        // Класс данных плана. Используется для простоты доступа к информации.
        private PolarGridPlanData _dt = null;
        #endregion

        // Private class to manage the Grip editing commands
        private class PolarGridPlanGripData : GridPlan.GridPlanGripData
        {
            /// <summary>
            /// When an axis Edit or OrientationMarkerEdit grip becomes hot, queues a command on the
            /// active document and returns the grip to warm; every other grip goes to the base
            /// handler. The command string is the command name, then _R or _P for the axis
            /// orientation, _S or _E for the tip, then the grip Id, each followed by a space. For
            /// example, an end-tip Edit grip on radial axis 2 sends "_.SIBPGPEDIT _R _E 2 ".
            /// </summary>
            public override GripData.ReturnValue OnHotGrip(
            ObjectId entityId,
            GripData.Context contextFlags)
            {

                // The command goes to the document that is active at that moment, not to one
                // looked up from entityId.
                Document doc = Autodesk.AutoCAD.ApplicationServices
                    .Core.Application.DocumentManager.MdiActiveDocument;
                string sOrient, sTip;

                // Any orientation other than Radial is encoded as _P, and any tip other than Start
                // as _E, so the receiving command only ever sees these four tokens.
                if (Orientation == GridPlan.AxisOrientation.Radial) // radial axis
                {
                    sOrient = "_R";
                }
                else
                {
                    sOrient = "_P";
                }

                if (tip == AxisTip.Start)
                {
                    sTip = "_S";
                }
                else
                {
                    sTip = "_E";
                }

                // The trailing space ends the final argument so the queued command consumes the
                // Id. The flags passed are true, false, false: the first asks to activate the
                // document and the last turns off echoing of the command.
                if (gripType == GripType.Axis && axisGripType == AxisGripType.Edit)
                {
                    doc.SendStringToExecute("_.SIBPGPEDIT " + sOrient + " "
                        + sTip + " " + Id.ToString() + " ", true, false, false);
                    // Returning GripHotToWarm leaves the hot state without starting a drag, so the
                    // change is left to the queued command.
                    return GripData.ReturnValue.GripHotToWarm;
                }
                else
                {
                    // OrientationMarkerEdit grips are only produced by GetGripPoints when an
                    // orientation marker exists, that is when its offset is non-zero.
                    if (gripType == GripType.Axis && axisGripType
                        == AxisGripType.OrientationMarkerEdit)
                    {
                        doc.SendStringToExecute("_.SIBPGPORIENTATIONMARKEREDIT " + sOrient + " "
                            + sTip + " " + Id.ToString() + " ", true, false, false);
                        return GripData.ReturnValue.GripHotToWarm;
                    }
                    else
                    {
                        // Move, Marker, Fracture, Overhang, OrientationMarker, dimension and
                        // insertion grips all take the base path.
                        return (base.OnHotGrip(entityId, contextFlags));
                    }
                }
            }
        }

        /// <summary>
        /// Reads and writes one axis record in the stored format 0 binary layout. Three doubles
        /// come first, then NumberOfMarkers as a UInt16 and five more doubles. After them follow
        /// fifteen fixed four-byte name slots, a flag byte and two doubles for the dimension text
        /// point, 143 bytes in all. ConvertFromVersion0 loads one record per axis with
        /// LoadFromByteArray and copies the fields into a current AxisProps.
        /// </summary>
        public class AxisPropsv0
        {
            #region Public Fields
            // Описание оси
            public double Position;
            public double FirstMarkerSkew;
            public double SecondMarkerSkew;
            /// <summary>
            /// Stored as two bytes right after SecondMarkerSkew, so every double after it is at an
            /// offset that is not a multiple of eight; BitConverter handles that.
            /// </summary>
            public System.UInt16 NumberOfMarkers;
            public double OrientationMarkerOffsetFirst;
            public double OrientationMarkerOffsetSecond;
            public double Overhang;
            public double AdditionalFractureOffsetFirst;
            public double AdditionalFractureOffsetSecond;
            /// <summary>
            /// Width of every string slot in bytes. CodeString truncates or zero-pads to this width
            /// on save, and EncodeString removes the padding on load, so each of the fifteen
            /// strings always takes exactly four bytes.
            /// </summary>
            private const int MAXNAMECHARS = 4;
            public string Prefix1, Name1, Suffix1;
            public string Prefix2, Name2, Suffix2;
            public string Prefix3, Name3, Suffix3;
            public string OrientationMarkerPrefixFirst, OrientationMarkerNameFirst, OrientationMarkerSuffixFirst;
            public string OrientationMarkerPrefixSecond, OrientationMarkerNameSecond, OrientationMarkerSuffixSecond;
            #endregion
            // Описание оси полярного плана
            #region Constructor

            public bool DimIsModified;
            /// <summary>
            /// These three come after the names in the byte layout, with the flag taking a single
            /// byte. The constructor leaves them at the C# defaults, false and 0.0.
            /// </summary>
            public double DimXTextMarker, DimYTextMarker;


            /// <summary>
            /// Fresh record: one marker, every string empty rather than null, and every offset,
            /// skew and position zero.
            /// </summary>
            public AxisPropsv0()
            {
                Position = 0;
                FirstMarkerSkew = 0;
                SecondMarkerSkew = 0;
                NumberOfMarkers = 1;
                Name1 = Name2 = Name3 = String.Empty;
                Prefix1 = Prefix2 = Prefix3 = String.Empty;
                Suffix1 = Suffix2 = Suffix3 = String.Empty;
                OrientationMarkerPrefixFirst = OrientationMarkerNameFirst = OrientationMarkerSuffixFirst = String.Empty;
                OrientationMarkerPrefixSecond = OrientationMarkerNameSecond = OrientationMarkerSuffixSecond = String.Empty;
                OrientationMarkerOffsetFirst = 0;
                OrientationMarkerOffsetSecond = 0;
                Overhang = 0;
                AdditionalFractureOffsetFirst = 0;
                AdditionalFractureOffsetSecond = 0;
            }
            #endregion
            /// <summary>
            /// Size of one serialized record, which the converters use to step from record to
            /// record: 8*8 + 2 + 15*4 + 1 + 2*8 = 64 + 2 + 60 + 1 + 16 = 143 bytes. It must equal
            /// the total advance made by SaveToByteArray and LoadFromByteArray, or every later
            /// record would be read from the wrong offset.
            /// </summary>
            public static int GetSize()
            {
                return (sizeof(double) * 8 + sizeof(UInt16)
                    + 15 * MAXNAMECHARS + 1 + 2 * sizeof(double)); // 15 names of MAXNAMECHARS chars
            }
            #region Private Methods
            /// <summary>
            /// Turns a string into exactly MAXNAMECHARS bytes using code page 1251. A null string
            /// is treated as empty. A result of four or more bytes keeps only the first four, and a
            /// shorter one leaves trailing zero bytes. For example, a two-byte encoding becomes
            /// [b0, b1, 0, 0].
            /// </summary>
            private byte[] CodeString(string s)
            {
                if (s == null)
                {
                    s = String.Empty;
                }
                Encoding enc = Encoding.GetEncoding(1251);
                byte[] ar = enc.GetBytes(s);
                byte[] ret = new byte[MAXNAMECHARS];
                
                // Bytes past the fourth are dropped, so longer prefixes, names and suffixes lose
                // their tail when saved.
                if (ar.Length >= MAXNAMECHARS)
                {
                    Array.Copy(ar, 0, ret, 0, MAXNAMECHARS);
                }
                else
                {
                    // A short encoding leaves the rest of the new array at zero, which is the
                    // padding EncodeString later removes.
                    Array.Copy(ar, 0, ret, 0, ar.Length);
                }
                
                return ret;
            }

            /// <summary>
            /// Rebuilds a string from decoded chars by skipping every NUL char, so the zero padding
            /// written by CodeString disappears. A NUL in the middle is skipped too instead of
            /// ending the string, so "A\0B\0" reads back as "AB". An all-zero slot gives
            /// String.Empty.
            /// </summary>
            private string EncodeString(char[] s)
            {
                string ret = String.Empty;

                foreach (char c in s)
                {
                    if (c != 0)
                    {
                        ret += c;
                    }
                }
                
                return ret;
            }
            #endregion
            #region Public Methods
            #region Save/Load Methods

            // Сохраняет поля структуры в массив с заданного места
            public void SaveToByteArray(byte[] arr, int startIndex)
            {
                // The record is written at startIndex in the same order LoadFromByteArray reads
                // it, and arr must hold at least GetSize() bytes from there or Array.Copy throws.
                // BitConverter uses the machine's byte order in both directions.
                int pos = startIndex;

                // Each numeric field is converted with BitConverter and copied in, and pos
                // advances by that field's size. The three leading doubles and the UInt16 take 26
                // bytes.
                Array.Copy(BitConverter.GetBytes(Position), 0, arr, pos, sizeof(double));
                pos += sizeof(double);
                Array.Copy(BitConverter.GetBytes(FirstMarkerSkew), 0, arr, pos, sizeof(double));
                pos += sizeof(double);
                Array.Copy(BitConverter.GetBytes(SecondMarkerSkew), 0, arr, pos, sizeof(double));
                pos += sizeof(double);
                Array.Copy(BitConverter.GetBytes(NumberOfMarkers), 0, arr, pos, sizeof(UInt16));
                pos += sizeof(UInt16);
                Array.Copy(BitConverter.GetBytes(OrientationMarkerOffsetFirst), 0, arr, pos, sizeof(double));
                pos += sizeof(double);
                Array.Copy(BitConverter.GetBytes(OrientationMarkerOffsetSecond), 0, arr, pos, sizeof(double));
                pos += sizeof(double);
                Array.Copy(BitConverter.GetBytes(Overhang), 0, arr, pos, sizeof(double));
                pos += sizeof(double);
                Array.Copy(BitConverter.GetBytes(AdditionalFractureOffsetFirst), 0, arr, pos, sizeof(double));
                pos += sizeof(double);
                Array.Copy(BitConverter.GetBytes(AdditionalFractureOffsetSecond), 0, arr, pos, sizeof(double));
                pos += sizeof(double);

                // The fifteen name slots follow in a fixed order: prefix, name, suffix for sets 1,
                // 2 and 3, then for the first and the second orientation marker. The loader
                // assigns slots in exactly this order, so reordering either side swaps the
                // strings.
                byte[] nameBytes = CodeString(this.Prefix1);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.Name1);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.Suffix1);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.Prefix2);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.Name2);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.Suffix2);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.Prefix3);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.Name3);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.Suffix3);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.OrientationMarkerPrefixFirst);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.OrientationMarkerNameFirst);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.OrientationMarkerSuffixFirst);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.OrientationMarkerPrefixSecond);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.OrientationMarkerNameSecond);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.OrientationMarkerSuffixSecond);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;

                // The flag takes one byte, 0 for false and 1 for true; the loader treats any
                // non-zero byte as true.
                if (DimIsModified == false)
                {
                    arr[pos] = 0;
                }
                else
                {
                    arr[pos] = 1;
                }
                pos += 1;

                // The two dimension text coordinates close the record and bring the total advance
                // to 143 bytes.
                Array.Copy(BitConverter.GetBytes(DimXTextMarker), 0, arr, pos, sizeof(double));
                pos += sizeof(double);
                Array.Copy(BitConverter.GetBytes(DimYTextMarker), 0, arr, pos, sizeof(double));
                pos += sizeof(double);
            }

            // Загружает свойства из массива байт
            public void LoadFromByteArray(byte[] arr, int startIndex)
            {
                // Reads from startIndex in exactly SaveToByteArray's order. BitConverter throws if
                // fewer bytes remain than a field needs, so a truncated buffer ends the conversion
                // with an exception.
                int pos = startIndex;
                Position = BitConverter.ToDouble(arr, pos);
                pos += sizeof(double);
                FirstMarkerSkew = BitConverter.ToDouble(arr, pos);
                pos += sizeof(double);
                SecondMarkerSkew = BitConverter.ToDouble(arr, pos);
                pos += sizeof(double);
                NumberOfMarkers = BitConverter.ToUInt16(arr, pos);
                pos += sizeof(UInt16);
                OrientationMarkerOffsetFirst = BitConverter.ToDouble(arr, pos);
                pos += sizeof(double);
                OrientationMarkerOffsetSecond = BitConverter.ToDouble(arr, pos);
                pos += sizeof(double);
                Overhang = BitConverter.ToDouble(arr, pos);
                pos += sizeof(double);
                AdditionalFractureOffsetFirst = BitConverter.ToDouble(arr, pos);
                pos += sizeof(double);
                AdditionalFractureOffsetSecond = BitConverter.ToDouble(arr, pos);
                pos += sizeof(double);

                // Each name slot decodes exactly MAXNAMECHARS bytes with code page 1251 and then
                // drops NUL chars through EncodeString. The encoding is looked up again for every
                // slot.
                char[] charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);

                Prefix1 = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                Name1 = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                Suffix1 = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                Prefix2 = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                Name2 = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                Suffix2 = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                Prefix3 = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                Name3 = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                Suffix3 = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                OrientationMarkerPrefixFirst = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                OrientationMarkerNameFirst = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                OrientationMarkerSuffixFirst = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                OrientationMarkerPrefixSecond = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                OrientationMarkerNameSecond = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                OrientationMarkerSuffixSecond = EncodeString(charArr);
                pos += MAXNAMECHARS;

                // Any non-zero byte reads as true, which matches the 0/1 values SaveToByteArray
                // writes.
                if (arr[pos] == 0)
                {
                    DimIsModified = false;
                }
                else
                {
                    DimIsModified = true;
                }
                pos += 1;

                // The last two doubles are the dimension text marker in the plan's local frame.
                DimXTextMarker = BitConverter.ToDouble(arr, pos);
                pos += sizeof(double);
                // No final advance follows because nothing comes after DimYTextMarker.
                DimYTextMarker = BitConverter.ToDouble(arr, pos);
            }
            #endregion
            #endregion
        }
        /// <summary>
        /// Axis record for the stored format 256. Its fields, defaults and 143-byte layout are the
        /// same as AxisPropsv0 field for field. What changes for that format is the surrounding
        /// xdata and the buffer header, which ConvertFromVersion256 reads.
        /// </summary>
        public class AxisPropsv256
        {
            #region Public Fields
            // Описание оси
            public double Position;
            public double FirstMarkerSkew;
            public double SecondMarkerSkew;
            public System.UInt16 NumberOfMarkers;
            public double OrientationMarkerOffsetFirst;
            public double OrientationMarkerOffsetSecond;
            public double Overhang;
            public double AdditionalFractureOffsetFirst;
            public double AdditionalFractureOffsetSecond;
            private const int MAXNAMECHARS = 4;
            public string Prefix1, Name1, Suffix1;
            public string Prefix2, Name2, Suffix2;
            public string Prefix3, Name3, Suffix3;
            public string OrientationMarkerPrefixFirst, OrientationMarkerNameFirst, OrientationMarkerSuffixFirst;
            public string OrientationMarkerPrefixSecond, OrientationMarkerNameSecond, OrientationMarkerSuffixSecond;
            #endregion
            // Описание оси полярного плана
            #region Constructor

            public bool DimIsModified;
            public double DimXTextMarker, DimYTextMarker;


            /// <summary>
            /// Same defaults as AxisPropsv0: one marker, empty strings, zero offsets; the dimension
            /// fields keep their C# defaults.
            /// </summary>
            public AxisPropsv256()
            {
                Position = 0;
                FirstMarkerSkew = 0;
                SecondMarkerSkew = 0;
                NumberOfMarkers = 1;
                Name1 = Name2 = Name3 = String.Empty;
                Prefix1 = Prefix2 = Prefix3 = String.Empty;
                Suffix1 = Suffix2 = Suffix3 = String.Empty;
                OrientationMarkerPrefixFirst = OrientationMarkerNameFirst = OrientationMarkerSuffixFirst = String.Empty;
                OrientationMarkerPrefixSecond = OrientationMarkerNameSecond = OrientationMarkerSuffixSecond = String.Empty;
                OrientationMarkerOffsetFirst = 0;
                OrientationMarkerOffsetSecond = 0;
                Overhang = 0;
                AdditionalFractureOffsetFirst = 0;
                AdditionalFractureOffsetSecond = 0;
            }
            #endregion
            /// <summary>
            /// Same 143-byte total as AxisPropsv0.GetSize; ConvertFromVersion256 adds this to its
            /// read position after each record.
            /// </summary>
            public static int GetSize()
            {
                return (sizeof(double) * 8 + sizeof(UInt16) 
                    + 15 * MAXNAMECHARS + 1 + 2 * sizeof(double)); // 15 names of MAXNAMECHARS chars
            }
            #region Private Methods
            /// <summary>
            /// Same fixed four-byte code page 1251 slot as AxisPropsv0.CodeString: null becomes
            /// empty, longer encodings are truncated and shorter ones zero-padded.
            /// </summary>
            private byte[] CodeString(string s)
            {
                if (s == null)
                {
                    s = String.Empty;
                }
                Encoding enc = Encoding.GetEncoding(1251);
                byte[] ar = enc.GetBytes(s);
                byte[] ret = new byte[MAXNAMECHARS];
                
                if (ar.Length >= MAXNAMECHARS)
                {
                    Array.Copy(ar, 0, ret, 0, MAXNAMECHARS);
                }
                else
                {
                    Array.Copy(ar, 0, ret, 0, ar.Length);
                }
                
                return ret;
            }

            /// <summary>
            /// Same NUL-stripping rebuild as AxisPropsv0.EncodeString, so zero padding and embedded
            /// NULs disappear.
            /// </summary>
            private string EncodeString(char[] s)
            {
                string ret = String.Empty;

                foreach (char c in s)
                {
                    if (c != 0)
                    {
                        ret += c;
                    }
                }
                
                return ret;
            }
            #endregion
            #region Public Methods
            #region Save/Load Methods

            // Сохраняет поля структуры в массив с заданного места
            public void SaveToByteArray(byte[] arr, int startIndex)
            {
                // Field order and sizes match AxisPropsv0.SaveToByteArray byte for byte, which is
                // why both record types report the same GetSize.
                int pos = startIndex;

                Array.Copy(BitConverter.GetBytes(Position), 0, arr, pos, sizeof(double));
                pos += sizeof(double);
                Array.Copy(BitConverter.GetBytes(FirstMarkerSkew), 0, arr, pos, sizeof(double));
                pos += sizeof(double);
                Array.Copy(BitConverter.GetBytes(SecondMarkerSkew), 0, arr, pos, sizeof(double));
                pos += sizeof(double);
                Array.Copy(BitConverter.GetBytes(NumberOfMarkers), 0, arr, pos, sizeof(UInt16));
                pos += sizeof(UInt16);
                Array.Copy(BitConverter.GetBytes(OrientationMarkerOffsetFirst), 0, arr, pos, sizeof(double));
                pos += sizeof(double);
                Array.Copy(BitConverter.GetBytes(OrientationMarkerOffsetSecond), 0, arr, pos, sizeof(double));
                pos += sizeof(double);
                Array.Copy(BitConverter.GetBytes(Overhang), 0, arr, pos, sizeof(double));
                pos += sizeof(double);
                Array.Copy(BitConverter.GetBytes(AdditionalFractureOffsetFirst), 0, arr, pos, sizeof(double));
                pos += sizeof(double);
                Array.Copy(BitConverter.GetBytes(AdditionalFractureOffsetSecond), 0, arr, pos, sizeof(double));
                pos += sizeof(double);

                // Same fifteen-slot name order as the format 0 record; the loader depends on it.
                byte[] nameBytes = CodeString(this.Prefix1);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.Name1);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.Suffix1);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.Prefix2);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.Name2);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.Suffix2);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.Prefix3);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.Name3);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.Suffix3);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.OrientationMarkerPrefixFirst);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.OrientationMarkerNameFirst);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.OrientationMarkerSuffixFirst);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.OrientationMarkerPrefixSecond);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.OrientationMarkerNameSecond);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;
                nameBytes = CodeString(this.OrientationMarkerSuffixSecond);
                Array.Copy(nameBytes, 0, arr, pos, MAXNAMECHARS);
                pos += MAXNAMECHARS;

                // One flag byte, 0 or 1, placed after the last name slot.
                if (DimIsModified == false)
                {
                    arr[pos] = 0;
                }
                else
                {
                    arr[pos] = 1;
                }
                pos += 1;

                Array.Copy(BitConverter.GetBytes(DimXTextMarker), 0, arr, pos, sizeof(double));
                pos += sizeof(double);
                Array.Copy(BitConverter.GetBytes(DimYTextMarker), 0, arr, pos, sizeof(double));
                pos += sizeof(double);
            }

            // Загружает свойства из массива байт
            public void LoadFromByteArray(byte[] arr, int startIndex)
            {
                // Reads the same layout as AxisPropsv0.LoadFromByteArray and throws the same way
                // on a short buffer.
                int pos = startIndex;
                Position = BitConverter.ToDouble(arr, pos);
                pos += sizeof(double);
                FirstMarkerSkew = BitConverter.ToDouble(arr, pos);
                pos += sizeof(double);
                SecondMarkerSkew = BitConverter.ToDouble(arr, pos);
                pos += sizeof(double);
                NumberOfMarkers = BitConverter.ToUInt16(arr, pos);
                pos += sizeof(UInt16);
                OrientationMarkerOffsetFirst = BitConverter.ToDouble(arr, pos);
                pos += sizeof(double);
                OrientationMarkerOffsetSecond = BitConverter.ToDouble(arr, pos);
                pos += sizeof(double);
                Overhang = BitConverter.ToDouble(arr, pos);
                pos += sizeof(double);
                AdditionalFractureOffsetFirst = BitConverter.ToDouble(arr, pos);
                pos += sizeof(double);
                AdditionalFractureOffsetSecond = BitConverter.ToDouble(arr, pos);
                pos += sizeof(double);

                // Each slot is decoded from four bytes and stripped of NUL padding before pos
                // moves on.
                char[] charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);

                Prefix1 = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                Name1 = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                Suffix1 = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                Prefix2 = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                Name2 = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                Suffix2 = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                Prefix3 = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                Name3 = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                Suffix3 = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                OrientationMarkerPrefixFirst = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                OrientationMarkerNameFirst = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                OrientationMarkerSuffixFirst = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                OrientationMarkerPrefixSecond = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                OrientationMarkerNameSecond = EncodeString(charArr);
                pos += MAXNAMECHARS;
                charArr = System.Text.Encoding.GetEncoding(1251).GetChars(arr, pos, MAXNAMECHARS);
                OrientationMarkerSuffixSecond = EncodeString(charArr);
                pos += MAXNAMECHARS;

                // Any non-zero byte reads as true.
                if (arr[pos] == 0)
                {
                    DimIsModified = false;
                }
                else
                {
                    DimIsModified = true;
                }
                pos += 1;

                DimXTextMarker = BitConverter.ToDouble(arr, pos);
                pos += sizeof(double);
                // The final advance is omitted because no field follows.
                DimYTextMarker = BitConverter.ToDouble(arr, pos);
            }
            #endregion
            #endregion
        }
        #region Constructors

        /// <summary>
        /// Wraps an existing entity. MapToBlock uses this constructor on a block reference to read
        /// the plan style linked to it.
        /// </summary>
        public PolarGridPlan(Entity acadEnt)
            : base(acadEnt)
        { }

        // XProp constructor
        public PolarGridPlan(Entity acadEnt, Overrule overrule) : 
            base(acadEnt, overrule) 
        { }
        #endregion

        #region Properties

        /// <summary>
        /// Persisted through the XProperty attribute with group code 1070 and FirstFirst as its
        /// default. Both accessors call OnProperty before touching the field. Assigning it directly
        /// does not update Data at once; the change reaches Data the next time the Data getter
        /// runs, while the ShowMarkers and ShowDimensions setters push it immediately.
        /// </summary>
        [XProperty(1070, MarkersDimensionsType.FirstFirst)] // XPropType.Int16
        public MarkersDimensionsType MarkersDimensions
        {
            get
            {
                OnProperty();
                return _markersDimensions;
            }
            set
            {
                OnProperty();
                _markersDimensions = value;
            }
        }

        /// <summary>
        /// Stored the same way as MarkersDimensions. Both stored-format converters reset it to
        /// FirstFirst.
        /// </summary>
        [XProperty(1070, MarkersDimensionsType.FirstFirst)]
        public MarkersDimensionsType DimensionsTypeR
        {
            get
            {
                OnProperty();
                return _dimTypesR;
            }
            set
            {
                OnProperty();
                _dimTypesR = value;
            }
        }

        /// <summary>
        /// Polar counterpart of DimensionsTypeR, stored and reset in the same way.
        /// </summary>
        [XProperty(1070, MarkersDimensionsType.FirstFirst)]
        public MarkersDimensionsType DimensionsTypeP
        {
            get
            {
                OnProperty();
                return _dimTypesP;
            }
            set
            {
                OnProperty();
                _dimTypesP = value;
            }
        }

        /// <summary>
        /// Hides the base ShowMarkers and derives it from MarkersDimensions. BothFirst and
        /// BothSecond map to Both, FirstFirst to Start, SecondSecond to End, and any other value
        /// falls back to Start.
        /// </summary>
        public new GridShowMarkersType ShowMarkers
        {
            get
            {
                switch (MarkersDimensions)
                {
                    case MarkersDimensionsType.BothFirst:
                        return GridShowMarkersType.Both;
                    case MarkersDimensionsType.BothSecond:
                        return GridShowMarkersType.Both;
                    case MarkersDimensionsType.FirstFirst:
                        return GridShowMarkersType.Start;
                    case MarkersDimensionsType.SecondSecond:
                        return GridShowMarkersType.End;
                    default:
                        return GridShowMarkersType.Start;
                }
            }
            set
            {
                // Both keeps the current dimension side: FirstFirst becomes BothFirst and
                // SecondSecond becomes BothSecond, while a value already BothFirst or BothSecond
                // stays. Start and End force FirstFirst and SecondSecond, which moves the
                // dimensions to the marker side as well. For example, End applied to BothFirst
                // gives SecondSecond, so ShowDimensions changes from Start to End.
                switch (value)
                {
                    case GridShowMarkersType.Both:
                        if (MarkersDimensions == MarkersDimensionsType.FirstFirst)
                        {
                            MarkersDimensions = MarkersDimensionsType.BothFirst;
                        }
                        else
                        {
                            if (MarkersDimensions == MarkersDimensionsType.SecondSecond)
                            {
                                MarkersDimensions = MarkersDimensionsType.BothSecond;
                            }
                        }
                        break;
                    case GridShowMarkersType.Start:
                        MarkersDimensions = MarkersDimensionsType.FirstFirst;
                        break;
                    case GridShowMarkersType.End:
                        MarkersDimensions = MarkersDimensionsType.SecondSecond;
                        break;
                    default:
                        break;
                }

                // Copies the derived values into the cached data object at once, so grip and
                // preview code that reads Data.ShowMarkers sees the new setting.
                UpdateMarkersDimensionsData();
            }
        }

        /// <summary>
        /// Also derived from MarkersDimensions: BothFirst and FirstFirst give Start, BothSecond and
        /// SecondSecond give End, and any other value gives Start.
        /// </summary>
        public new GridShowDimensionsType ShowDimensions
        {
            get
            {
                switch (MarkersDimensions)
                {
                    case MarkersDimensionsType.BothFirst:
                        return GridShowDimensionsType.Start;
                    case MarkersDimensionsType.BothSecond:
                        return GridShowDimensionsType.End;
                    case MarkersDimensionsType.FirstFirst:
                        return GridShowDimensionsType.Start;
                    case MarkersDimensionsType.SecondSecond:
                        return GridShowDimensionsType.End;
                    default:
                        return GridShowDimensionsType.Start;
                }
            }
            set
            {
                // Dimensions can change side only while markers are shown at both ends: Start
                // turns BothSecond into BothFirst and End turns BothFirst into BothSecond. With
                // markers on one end only (FirstFirst or SecondSecond) the request leaves
                // MarkersDimensions unchanged, so the dimensions stay on the marker side.
                switch (value)
                {
                    case GridShowDimensionsType.Start:
                        if (MarkersDimensions == MarkersDimensionsType.BothSecond)
                        {
                            MarkersDimensions = MarkersDimensionsType.BothFirst;
                        }
                        break;
                    case GridShowDimensionsType.End:
                        if (MarkersDimensions == MarkersDimensionsType.BothFirst)
                        {
                            MarkersDimensions = MarkersDimensionsType.BothSecond;
                        }
                        break;
                    default:
                        break;
                }

                UpdateMarkersDimensionsData();
            }
        }

        /// <summary>
        /// Pushes the derived ShowMarkers and ShowDimensions into _dt. It reads _dt directly and
        /// does nothing while _dt is null, because the Data getter calls this method itself and
        /// creates _dt first; going through Data here would recurse.
        /// </summary>
        private void UpdateMarkersDimensionsData()
        {
            if (_dt != null)
            {
                _dt.ShowMarkers = ShowMarkers;
                _dt.ShowDimensions = ShowDimensions;
            }
        }
        #endregion
        #region Overrides
        /// <summary>
        /// A new style is stored in the base first. Then the dimension text points are recomputed
        /// with its offsets, and the separate-axis style it names is applied; SetSAStyle also
        /// rebuilds the block. The value must implement IPolarGridPlanStyle, since its members are
        /// read without a check.
        /// </summary>
        public override Style Style 
        {
            get
            {
                return base.Style;
            }
            set
            {
                base.Style = value;
                IPolarGridPlanStyle pgpStyle = value as IPolarGridPlanStyle;
                Data.RecalculateDimensionsPoints(pgpStyle, OverallScale);
                SetSAStyle(pgpStyle);
            }
        }

        // Metod to change the Separate Axis style used by the current plan
        public void SetSAStyle(IPolarGridPlanStyle pgpStyle)
        {
            // An empty SeparateAxisStyleId leaves the separate axes' style as it is. Otherwise the
            // style is looked up in the entity's database, only when the entity has one, and the
            // default SeparateAxis style is used when the lookup gives nothing.
            Style saStyle = null;
            Guid gd = pgpStyle.SeparateAxisStyleId;
            if (gd != Guid.Empty)
            {
                if (BaseEntity.Database != null)
                {
                    saStyle = StyleManager.Instance.UseStyle(BaseEntity.Database, gd);
                }
                if (saStyle != null)
                {
                    Data.SetSeparateAxesStyle(BaseEntity, saStyle);
                }
                else
                {
                    Data.SetSeparateAxesStyle(BaseEntity, StyleManager.GetDefaultStyle(typeof(SeparateAxis)));
                }
            }
            // The block is rebuilt even when the separate-axis style Id is empty. MapToBlock
            // rereads the plan style from the block reference itself instead of using pgpStyle.
            Data.MapToBlock(BaseEntity, OverallScale);
        }

        // Overriding the GetGripPoints methods to add some more GripData-s
        public override void GetGripPoints(GripDataCollection grips,
            double curViewUnitSize, int gripSize,
            Vector3d curViewDir, GetGripPointsFlags bitFlags)
        {
            // Builds the plan's local frame from the plane's X and Y axes turned about the normal
            // by the block rotation. Every grip below is InsertionPoint plus local distances along
            // vecX and vecY, so grips follow a rotated plan.
            Vector3d vecNormal = BaseEntity.GetPlane().Normal;
            Vector3d vecX = BaseEntity.GetPlane().GetCoordinateSystem()
                .Xaxis.RotateBy(BaseEntity.Rotation, vecNormal);
            Vector3d vecY = BaseEntity.GetPlane().GetCoordinateSystem()
                .Yaxis.RotateBy(BaseEntity.Rotation, vecNormal);

            // Определим стили
            IPolarGridPlanStyle style = Style as IPolarGridPlanStyle;
            // The separate-axis style provides the marker radius and marker offset that place
            // every marker, edit and orientation grip.
            ISeparateAxisStyle saStyle = GetSAStyle();

            // The insertion point grip always comes first, with Id 0; MoveGripPointsAt moves the
            // whole plan with it.
            PolarGridPlanGripData gripData = new PolarGridPlanGripData(); // Grip of the insertion point

            gripData.gripType = GridPlanGripData.GripType.InsertionPoint;
            gripData.GripPoint = InsertionPoint;
            gripData.Id = 0;
            grips.Add(gripData);

            // Each radial axis gets a move grip and a dimension text grip. It also gets overhang,
            // fracture, marker, edit and orientation-marker grips at its start on the first polar
            // axis and its end on the last polar axis, filtered by which ends show markers. The
            // grip Id is the radial axis index, which MoveGripPointsAt uses to find the record
            // again.
            for (int i = 0; i < Data.GetAxisCount(AxisOrientation.Radial); i++) // For each radial axis add 
            {                                                                   // grip points   
                // Get the some properties of the ->current<- axis
                AxisProps thisAxis = Data.GetAxis(AxisOrientation.Radial, i);

                // World distance from the axis start to its fracture point. On the dimension side
                // the style's dimension offset and step are added, so the marker sits beyond the
                // dimension lines. Example: FractureOffset 5, DimensionOffset 8, DimensionStep 7,
                // additional offset 0 and OverallScale 100 give 2000 with dimensions at the start
                // and 500 without them.
                double firstDimensionOffset;
                if (ShowDimensions == GridShowDimensionsType.Start)
                {
                    firstDimensionOffset = (style.DimensionOffset + style.DimensionStep + style.FractureOffset +
                        thisAxis.AdditionalFractureOffsetFirst) * OverallScale;
                }
                else
                {
                    firstDimensionOffset = (style.FractureOffset +
                        thisAxis.AdditionalFractureOffsetFirst) * OverallScale;
                }

                // Same rule at the end on the last polar axis, using the End dimension side and
                // AdditionalFractureOffsetSecond.
                double secondDimensionOffset;
                if (ShowDimensions == GridShowDimensionsType.End)
                {
                    secondDimensionOffset = (style.DimensionOffset + style.DimensionStep + style.FractureOffset +
                        thisAxis.AdditionalFractureOffsetSecond) * OverallScale;
                }
                else
                {
                    secondDimensionOffset = (style.FractureOffset +
                        thisAxis.AdditionalFractureOffsetSecond) * OverallScale;
                }

                // markerOffset reaches from the fracture point to the far rim of the first marker
                // circle, and numOfMarkersLength adds one diameter for each further stacked
                // marker. Example: MarkerOffset 2, MarkerRadius 4, scale 100 and three markers
                // give markerOffset 1000 and numOfMarkersLength 1600.
                double markerOffset = (saStyle.MarkerOffset + saStyle.MarkerRadius * 2) * OverallScale;
                double numOfMarkersLength = (saStyle.MarkerRadius * 2) * (thisAxis.NumberOfMarkers - 1) * OverallScale;

                double offset;

                // Get the first and the last axis properties
                AxisProps first = Data.GetAxis(AxisOrientation.Polar, 0);
                // A radial arc runs from polar axis 0 to the last polar axis, so its start and end
                // points and the outward directions at each end come from those two polar axes.
                AxisProps last = Data.GetAxis(AxisOrientation.Polar, Data.GetAxisCount(AxisOrientation.Polar) - 1);

                // Angle of the first axis
                double angleFirst = first.Position * Math.PI / 180.0;
                // The first polar axis turned by -90° is the direction in which start-side
                // fractures, markers and overhangs extend; the end side turns the last polar axis
                // by +90°.
                double markerPerpendicularAngleFirst = (first.Position * Math.PI / 180.0 - Math.PI / 2);

                // Start point of the ->current<- axis
                Point3d start = InsertionPoint + thisAxis.Position *
                    (vecX * Math.Cos(angleFirst) + vecY * Math.Sin(angleFirst));

                // Vector directed along the first axis
                Vector3d direction = vecX * Math.Cos(angleFirst) + vecY * Math.Sin(angleFirst);
                // Vector perpendicular to the start axis
                Vector3d directionPerp = vecX * Math.Cos(markerPerpendicularAngleFirst)
                    + vecY * Math.Sin(markerPerpendicularAngleFirst);

                // Angle of the last axis
                double angleLast = last.Position * Math.PI / 180.0;
                double markerPerpendicularAngleLast = last.Position * Math.PI / 180.0 + Math.PI / 2;

                // Endpoint of the ->current<- axis
                Point3d end = InsertionPoint + thisAxis.Position *
                    (vecX * Math.Cos(angleLast) + vecY * Math.Sin(angleLast));
                // Vector directed along the last axis
                Vector3d direction2 = vecX * Math.Cos(angleLast) + vecY * Math.Sin(angleLast);
                // Vector perpendicular to the last axis
                Vector3d directionLastPerp = vecX * Math.Cos(markerPerpendicularAngleLast)
                    + vecY * Math.Sin(markerPerpendicularAngleLast);


                // Add the ->move<- grip
                gripData = new PolarGridPlanGripData();

                // The move grip has no tip; MoveGripPointsAt computes a new radius from its
                // distance to the insertion point.
                gripData.gripType = GridPlanGripData.GripType.Axis;
                gripData.Orientation = AxisOrientation.Radial;
                gripData.axisGripType = GridPlanGripData.AxisGripType.Move;

                // The ->move<- grip lies on the axis between the first two polar axes
                double angleRad = Data.GetAxis(AxisOrientation.Polar, 0).Position * Math.PI / 180.0;
                double angleRad2 = Data.GetAxis(AxisOrientation.Polar, 1).Position * Math.PI / 180.0;
                // If axis 1's angle is numerically smaller than axis 0's, it is unwrapped by whole
                // turns so the midpoint falls inside the first sector. Example: 350° and 20°
                // become 350° and 380°, so the grip sits at 365°, that is 5°, and not at 185°.
                while (angleRad > angleRad2)
                {
                    angleRad2 += 2 * Math.PI;
                }
                double angleAvg = (angleRad + angleRad2) / 2.0;
                Point3d moveGrip = InsertionPoint + thisAxis.Position *
                    (vecX * Math.Cos(angleAvg) + vecY * Math.Sin(angleAvg));

                gripData.GripPoint = moveGrip;
                gripData.Id = i;
                grips.Add(gripData);

                // ->Overhang<- grip from the last axis
                gripData = new PolarGridPlanGripData();

                gripData.gripType = GridPlanGripData.GripType.Axis;
                gripData.Orientation = AxisOrientation.Radial;
                gripData.axisGripType = GridPlanGripData.AxisGripType.Overhang;

                // Overhang grips exist only with markers on exactly one end. With Start markers
                // the grip is at the arc's end, along the last axis' outward normal; with End
                // markers it is at the start, along the first axis' normal. No overhang grip is
                // added with Both. Overhang is stored unscaled, hence the multiplication by
                // OverallScale.
                gripData.GripPoint = end + thisAxis.Overhang * directionLastPerp * OverallScale;
                gripData.Id = i;
                if (ShowMarkers == GridShowMarkersType.Start)
                {
                    grips.Add(gripData);
                }

                //Overhang grid point from the first axis

                gripData = new PolarGridPlanGripData();

                gripData.gripType = GridPlanGripData.GripType.Axis;
                gripData.Orientation = AxisOrientation.Radial;
                gripData.axisGripType = GridPlanGripData.AxisGripType.Overhang;

                gripData.GripPoint = start + thisAxis.Overhang * directionPerp * OverallScale;
                gripData.Id = i;
                // Add only if ShowMarkers = End
                if (ShowMarkers == GridShowMarkersType.End)
                {
                    grips.Add(gripData);
                }

                // ->Fracture<- grip of the first axis
                gripData = new PolarGridPlanGripData();

                gripData.gripType = GridPlanGripData.GripType.Axis;
                gripData.Orientation = AxisOrientation.Radial;
                gripData.tip = GridPlanGripData.AxisTip.Start;
                gripData.axisGripType = GridPlanGripData.AxisGripType.Fracture;

                // Fracture grip at the start-side fracture point. firstDimensionOffset already
                // includes OverallScale, so it is not multiplied again.
                gripData.GripPoint = start + firstDimensionOffset * directionPerp;
                gripData.Id = i;
                if (ShowMarkers == GridShowMarkersType.Start || ShowMarkers == GridShowMarkersType.Both)
                {
                    grips.Add(gripData);
                }

                // ->Fracture<- grip of the last axis
                gripData = new PolarGridPlanGripData();

                gripData.gripType = GridPlanGripData.GripType.Axis;
                gripData.Orientation = AxisOrientation.Radial;
                gripData.tip = GridPlanGripData.AxisTip.End;
                gripData.axisGripType = GridPlanGripData.AxisGripType.Fracture;

                gripData.GripPoint = end + secondDimensionOffset * directionLastPerp;
                gripData.Id = i;
                if (ShowMarkers == GridShowMarkersType.End || ShowMarkers == GridShowMarkersType.Both)
                {
                    grips.Add(gripData);
                }

                // Markerskew grip of the first marker
                gripData = new PolarGridPlanGripData();

                gripData.gripType = GridPlanGripData.GripType.Axis;
                gripData.Orientation = AxisOrientation.Radial;
                gripData.tip = GridPlanGripData.AxisTip.Start;
                gripData.axisGripType = GridPlanGripData.AxisGripType.Marker;

                // Marker grip at the far rim of the outermost stacked marker, moved back along the
                // first polar axis by the skew. MoveGripPointsAt subtracts the projected drag from
                // FirstMarkerSkew to match this minus sign.
                offset = firstDimensionOffset + markerOffset + numOfMarkersLength;
                gripData.GripPoint = start + offset * directionPerp - thisAxis.FirstMarkerSkew
                    * direction * OverallScale;
                gripData.Id = i;
                if (ShowMarkers == GridShowMarkersType.Start || ShowMarkers == GridShowMarkersType.Both)
                {
                    grips.Add(gripData);
                }

                // Markerskew grip of the last marker
                gripData = new PolarGridPlanGripData();

                gripData.gripType = GridPlanGripData.GripType.Axis;
                gripData.Orientation = AxisOrientation.Radial;
                gripData.tip = GridPlanGripData.AxisTip.End;
                gripData.axisGripType = GridPlanGripData.AxisGripType.Marker;

                // The end-side marker grip adds SecondMarkerSkew along the last polar axis, so the
                // move handler adds the projected drag with a plus sign.
                offset = secondDimensionOffset + markerOffset + numOfMarkersLength;
                gripData.GripPoint = end + offset * directionLastPerp +
                    thisAxis.SecondMarkerSkew * direction2 * OverallScale;
                gripData.Id = i;
                if (ShowMarkers == GridShowMarkersType.End || ShowMarkers == GridShowMarkersType.Both)
                {
                    grips.Add(gripData);
                }

                // ->Edit<- grip of the first marker
                gripData = new PolarGridPlanGripData();

                gripData.gripType = GridPlanGripData.GripType.Axis;
                gripData.Orientation = AxisOrientation.Radial;
                gripData.tip = GridPlanGripData.AxisTip.Start;
                gripData.axisGripType = GridPlanGripData.AxisGripType.Edit;

                // The edit grip sits one marker radius back toward the axis and one radius further
                // along the polar axis from the marker grip, which keeps it apart from the marker
                // grip. Choosing it sends the edit command from OnHotGrip instead of starting a
                // drag.
                offset = firstDimensionOffset + markerOffset + numOfMarkersLength
                    - saStyle.MarkerRadius * OverallScale;
                gripData.GripPoint = start + offset * directionPerp
                    - (thisAxis.FirstMarkerSkew - saStyle.MarkerRadius) * direction * OverallScale;
                gripData.Id = i;
                if (ShowMarkers == GridShowMarkersType.Start || ShowMarkers == GridShowMarkersType.Both)
                {
                    grips.Add(gripData);
                }

                // ->Edit<- grip of the last marker
                gripData = new PolarGridPlanGripData();

                gripData.gripType = GridPlanGripData.GripType.Axis;
                gripData.Orientation = AxisOrientation.Radial;
                gripData.tip = GridPlanGripData.AxisTip.End;
                gripData.axisGripType = GridPlanGripData.AxisGripType.Edit;

                offset = secondDimensionOffset + markerOffset + numOfMarkersLength
                    - saStyle.MarkerRadius * OverallScale;
                // End-side edit grip: one radius back along the outward normal and one radius
                // further along the last polar axis from the end marker grip.
                gripData.GripPoint = end + offset * directionLastPerp
                    + (thisAxis.SecondMarkerSkew + saStyle.MarkerRadius) * direction2 * OverallScale;
                gripData.Id = i;
                if (ShowMarkers == GridShowMarkersType.End || ShowMarkers == GridShowMarkersType.Both)
                {
                    grips.Add(gripData);
                }

                // ->OrientationMarker<- grip of the first marker
                gripData = new PolarGridPlanGripData();

                gripData.gripType = GridPlanGripData.GripType.Axis;
                gripData.Orientation = AxisOrientation.Radial;
                gripData.tip = GridPlanGripData.AxisTip.Start;
                gripData.axisGripType = GridPlanGripData.AxisGripType.OrientationMarker;

                // The orientation marker grip starts at the first marker's far rim, ignoring
                // stacked markers. It is then moved along the first polar axis by a marker
                // diameter plus the offset's size, toward the offset's sign. Example: MarkerRadius
                // 4, offset -6 and scale 100 shift it 1400 back along the axis.
                offset = firstDimensionOffset + markerOffset;
                gripData.GripPoint = start + offset * directionPerp - thisAxis.FirstMarkerSkew
                    * direction * OverallScale;
                gripData.GripPoint += Math.Sign(thisAxis.OrientationMarkerOffsetFirst) * (2 * saStyle.MarkerRadius +
                    Math.Abs(thisAxis.OrientationMarkerOffsetFirst)) * direction * OverallScale;
                gripData.Id = i;
                if (ShowMarkers == GridShowMarkersType.Start || ShowMarkers == GridShowMarkersType.Both)
                {
                    // A zero orientation offset means no orientation marker is drawn, so neither
                    // its move grip nor its edit grip is offered.
                    if (thisAxis.OrientationMarkerOffsetFirst != 0)
                    {
                        grips.Add(gripData);
                    }
                }

                // ->OrientationMarkerEdit<- grip of the first marker
                gripData = new PolarGridPlanGripData();

                gripData.gripType = GridPlanGripData.GripType.Axis;
                gripData.Orientation = AxisOrientation.Radial;
                gripData.tip = GridPlanGripData.AxisTip.Start;
                gripData.axisGripType = GridPlanGripData.AxisGripType.OrientationMarkerEdit;

                // Orientation marker edit grip: the same radius-back, radius-along shift as the
                // main edit grip, applied to the orientation marker position.
                offset = firstDimensionOffset + markerOffset - saStyle.MarkerRadius * OverallScale;
                gripData.GripPoint = start + offset * directionPerp
                    - (thisAxis.FirstMarkerSkew - saStyle.MarkerRadius) * direction * OverallScale;
                gripData.GripPoint += Math.Sign(thisAxis.OrientationMarkerOffsetFirst) * (2 * saStyle.MarkerRadius +
                    Math.Abs(thisAxis.OrientationMarkerOffsetFirst)) * direction * OverallScale;
                gripData.Id = i;
                if (ShowMarkers == GridShowMarkersType.Start || ShowMarkers == GridShowMarkersType.Both)
                {
                    if (thisAxis.OrientationMarkerOffsetFirst != 0)
                    {
                        grips.Add(gripData);
                    }
                }

                // ->OrientationMarker<- grip of the last marker
                gripData = new PolarGridPlanGripData();

                gripData.gripType = GridPlanGripData.GripType.Axis;
                gripData.Orientation = AxisOrientation.Radial;
                gripData.tip = GridPlanGripData.AxisTip.End;
                gripData.axisGripType = GridPlanGripData.AxisGripType.OrientationMarker;

                offset = secondDimensionOffset + markerOffset;
                // On the end side the orientation marker moves against direction2 for a positive
                // offset, the mirror of the start side. The move handler negates its measurement
                // to match.
                gripData.GripPoint = end + offset * directionLastPerp +
                    thisAxis.SecondMarkerSkew * direction2 * OverallScale;
                gripData.GripPoint -= Math.Sign(thisAxis.OrientationMarkerOffsetSecond) * (2 * saStyle.MarkerRadius +
                    Math.Abs(thisAxis.OrientationMarkerOffsetSecond)) * direction2 * OverallScale;
                gripData.Id = i;
                if (ShowMarkers == GridShowMarkersType.End || ShowMarkers == GridShowMarkersType.Both)
                {
                    if (thisAxis.OrientationMarkerOffsetSecond != 0)
                    {
                        grips.Add(gripData);
                    }
                }

                // ->OrientationMarkerEdit<- grip of the last marker
                gripData = new PolarGridPlanGripData();

                gripData.gripType = GridPlanGripData.GripType.Axis;
                gripData.Orientation = AxisOrientation.Radial;
                gripData.tip = GridPlanGripData.AxisTip.End;
                gripData.axisGripType = GridPlanGripData.AxisGripType.OrientationMarkerEdit;

                offset = secondDimensionOffset + markerOffset - saStyle.MarkerRadius * OverallScale;
                gripData.GripPoint = end + offset * directionLastPerp
                    + (thisAxis.SecondMarkerSkew + saStyle.MarkerRadius) * direction2 * OverallScale;
                gripData.GripPoint -= Math.Sign(thisAxis.OrientationMarkerOffsetSecond) * (2 * saStyle.MarkerRadius +
                    Math.Abs(thisAxis.OrientationMarkerOffsetSecond)) * direction2 * OverallScale;
                gripData.Id = i;
                if (ShowMarkers == GridShowMarkersType.End || ShowMarkers == GridShowMarkersType.Both)
                {
                    if (thisAxis.OrientationMarkerOffsetSecond != 0)
                    {
                        grips.Add(gripData);
                    }
                }

                // Add the axis dimension edit grip
                gripData = new PolarGridPlanGripData();
                gripData.gripType = GridPlanGripData.GripType.Dimension;
                gripData.Orientation = AxisOrientation.Radial;
                // The dimension text grip sits at the stored text marker. The marker is in the
                // plan's local unrotated coordinates, and vecX and vecY carry it into world space.
                gripData.GripPoint = InsertionPoint + vecX * thisAxis.DimXTextMarker +
                    vecY * thisAxis.DimYTextMarker;
                gripData.Id = i;
                grips.Add(gripData);
            }

            // MainDimension Grip 
            if (Data.GetAxisCount(AxisOrientation.Radial) > 1)
            {
                // The main radial dimension exists only with two or more radial axes, which agrees
                // with InitBlockWithDimensions and GetDimensionsCount. Its grip uses Id 0 and the
                // separately stored MainDimensionTextPoint.
                gripData = new PolarGridPlanGripData();

                gripData.gripType = GridPlanGripData.GripType.MainRadialDimension;
                gripData.Orientation = AxisOrientation.Radial;
                gripData.GripPoint = InsertionPoint + vecX * Data.MainDimensionTextPoint.X +
                    vecY * Data.MainDimensionTextPoint.Y;
                gripData.Id = 0;
                grips.Add(gripData);
            }

            // Each polar axis gets move, fracture, marker and edit grips, orientation grips when
            // its offset is non-zero, and a dimension text grip where applicable. Polar axes start
            // at the insertion point, so only the outer end carries grips.
            for (int i = 0; i < Data.GetAxisCount(AxisOrientation.Polar); i++) // For each polar axis add grip points
            {
                // Get the some properties of the ->current<- axis
                AxisProps thisAxis = Data.GetAxis(AxisOrientation.Polar, i);

                // Get the some properties of the ->last<- axis
                AxisProps lastAxis = Data.GetAxis(AxisOrientation.Radial,
                    Data.GetAxisCount(AxisOrientation.Radial) - 1);

                // For polar axes this is a distance from the insertion point along the ray. It is
                // the outermost radius plus the fracture offset and the full dimension spacing,
                // since angular dimensions always lie beyond the outermost arc. Example: last
                // radius 6000, FractureOffset 5, DimensionStep 7, DimensionOffset 8 and scale 100
                // give 8000.
                double firstDimensionOffset = lastAxis.Position +
                    (style.FractureOffset + style.DimensionStep + style.DimensionOffset +
                    thisAxis.AdditionalFractureOffsetSecond) * OverallScale;

                double markerOffset = (saStyle.MarkerOffset + saStyle.MarkerRadius * 2) * OverallScale;
                double numOfMarkersLength = (saStyle.MarkerRadius * 2) * (thisAxis.NumberOfMarkers - 1) * OverallScale;

                // Angle of the ->current<- axis
                double angle = thisAxis.Position * Math.PI / 180.0;
                Vector3d direction = vecX * Math.Cos(angle) + vecY * Math.Sin(angle);
                // dirPerp is the axis direction turned by -90°, the side toward which
                // SecondMarkerSkew moves the polar markers.
                Vector3d dirPerp = vecX * Math.Cos(angle - Math.PI / 2) + vecY * Math.Sin(angle - Math.PI / 2);

                // Add the ->move<- grip
                gripData = new PolarGridPlanGripData();

                gripData.gripType = GridPlanGripData.GripType.Axis;
                gripData.Orientation = AxisOrientation.Polar;
                gripData.axisGripType = GridPlanGripData.AxisGripType.Move;

                // The ->move<- grip lies between the last two radial axes
                double lastpos = Data.GetAxis(AxisOrientation.Radial, Data.GetAxisCount(AxisOrientation.Radial) - 1).Position;
                // The polar move grip sits halfway between the two outermost radial arcs. With one
                // radial axis lastlastpos stays 0, so the grip is halfway along the ray. Example:
                // radii 3000 and 6000 give 4500.
                double lastlastpos = 0;
                if (Data.GetAxisCount(AxisOrientation.Radial) > 1)
                {
                    lastlastpos = Data.GetAxis(AxisOrientation.Radial,
                        Data.GetAxisCount(AxisOrientation.Radial) - 2).Position;
                }

                double middle = (lastpos + lastlastpos) / 2;

                gripData.GripPoint = InsertionPoint + middle * direction;

                gripData.Id = i;
                grips.Add(gripData);

                // Add the ->Fracture<- grip
                gripData = new PolarGridPlanGripData();

                gripData.gripType = GridPlanGripData.GripType.Axis;
                gripData.Orientation = AxisOrientation.Polar;
                gripData.axisGripType = GridPlanGripData.AxisGripType.Fracture;

                // Polar fracture grip at the fracture point on the ray itself; the move handler
                // projects drags onto the ray direction.
                gripData.GripPoint = InsertionPoint + firstDimensionOffset * direction;
                gripData.Id = i;
                grips.Add(gripData);

                // Add the ->Marker<- grip
                gripData = new PolarGridPlanGripData();

                gripData.gripType = GridPlanGripData.GripType.Axis;
                gripData.Orientation = AxisOrientation.Polar;
                gripData.tip = GridPlanGripData.AxisTip.End;
                gripData.axisGripType = GridPlanGripData.AxisGripType.Marker;

                // Marker grip at the far rim of the outermost marker, moved by SecondMarkerSkew
                // along dirPerp. The move handler subtracts the drag projected on the +90°
                // direction, the opposite of dirPerp, so both agree.
                gripData.GripPoint = InsertionPoint + (firstDimensionOffset + markerOffset +
                        numOfMarkersLength) * direction + thisAxis.SecondMarkerSkew
                        * dirPerp * OverallScale;
                gripData.Id = i;
                grips.Add(gripData);

                // Add the ->OrientationMarker<- grip
                gripData = new PolarGridPlanGripData();

                gripData.gripType = GridPlanGripData.GripType.Axis;
                gripData.Orientation = AxisOrientation.Polar;
                gripData.tip = GridPlanGripData.AxisTip.End;
                gripData.axisGripType = GridPlanGripData.AxisGripType.OrientationMarker;

                gripData.GripPoint = InsertionPoint + (firstDimensionOffset + markerOffset) * direction +
                    thisAxis.SecondMarkerSkew * dirPerp * OverallScale;
                // The orientation marker sits beside the first polar marker, moved against dirPerp
                // by a diameter plus the offset size when the offset is positive.
                gripData.GripPoint -= Math.Sign(thisAxis.OrientationMarkerOffsetSecond) *
                    (saStyle.MarkerRadius * 2 + Math.Abs(thisAxis.OrientationMarkerOffsetSecond)) *
                    dirPerp * OverallScale;
                gripData.Id = i;
                if (thisAxis.OrientationMarkerOffsetSecond != 0)
                {
                    grips.Add(gripData);
                }

                // Add the ->OrientationMarker<- edit grip
                gripData = new PolarGridPlanGripData();

                gripData.gripType = GridPlanGripData.GripType.Axis;
                gripData.Orientation = AxisOrientation.Polar;
                gripData.tip = GridPlanGripData.AxisTip.End;
                gripData.axisGripType = GridPlanGripData.AxisGripType.OrientationMarkerEdit;

                // Polar edit grip: radius-back and radius-sideways from the orientation marker
                // position, the same pattern as the radial edit grips.
                gripData.GripPoint = InsertionPoint + (firstDimensionOffset + markerOffset - saStyle.MarkerRadius *
                    OverallScale) * direction + (thisAxis.SecondMarkerSkew + saStyle.MarkerRadius) * dirPerp
                    * OverallScale;
                gripData.GripPoint -= Math.Sign(thisAxis.OrientationMarkerOffsetSecond) *
                    (saStyle.MarkerRadius * 2 + Math.Abs(thisAxis.OrientationMarkerOffsetSecond)) *
                    dirPerp * OverallScale;
                gripData.Id = i;
                if (thisAxis.OrientationMarkerOffsetSecond != 0)
                {
                    grips.Add(gripData);
                }

                // Add the ->Edit<- grip
                gripData = new PolarGridPlanGripData();

                gripData.gripType = GridPlanGripData.GripType.Axis;
                gripData.Orientation = AxisOrientation.Polar;
                gripData.tip = GridPlanGripData.AxisTip.End;
                gripData.axisGripType = GridPlanGripData.AxisGripType.Edit;

                gripData.GripPoint = InsertionPoint + (firstDimensionOffset + markerOffset +
                        numOfMarkersLength - saStyle.MarkerRadius * OverallScale) * direction
                        + (thisAxis.SecondMarkerSkew + saStyle.MarkerRadius) *
                        dirPerp * OverallScale;
                gripData.Id = i;
                grips.Add(gripData);

                // With two or fewer polar axes there is at most one angular dimension, and
                // MapToBlock takes its text from axis 1, so axis 0 gets no grip. With more axes,
                // axis 0 owns the overall dimension from the first axis to the last, and every
                // other axis owns the sector ending at it.
                if (Data.GetAxisCount(AxisOrientation.Polar) <= 2)
                {
                    if (i > 0)
                    {
                        // Add the axis dimension edit grip
                        gripData = new PolarGridPlanGripData();
                        gripData.gripType = GridPlanGripData.GripType.Dimension;
                        gripData.Orientation = AxisOrientation.Polar;
                        gripData.GripPoint = InsertionPoint + vecX * thisAxis.DimXTextMarker +
                            vecY * thisAxis.DimYTextMarker;
                        gripData.Id = i;
                        grips.Add(gripData);
                    }
                }
                else
                {
                    // Add the axis dimension edit grip
                    gripData = new PolarGridPlanGripData();
                    gripData.gripType = GridPlanGripData.GripType.Dimension;
                    gripData.Orientation = AxisOrientation.Polar;
                    gripData.GripPoint = InsertionPoint + vecX * thisAxis.DimXTextMarker +
                        vecY * thisAxis.DimYTextMarker;
                    gripData.Id = i;
                    grips.Add(gripData);
                }
            }
        }

        /// <summary>
        /// Applies a drag offset to each grip in the collection. Each grip changes the insertion
        /// point, the main dimension text, or one field of one axis record read from Data. Values
        /// are clamped where the plan requires it and written back with SetAxis. After every grip
        /// the block is rebuilt with MapToBlock and the xdata saved, so a multi-grip drag rebuilds
        /// once per grip.
        /// </summary>
        public override void MoveGripPointsAt(GripDataCollection grips,
            Vector3d offset, MoveGripPointsFlags bitFlags)
        {
            Vector3d vecNormal = BaseEntity.GetPlane().Normal;
            Vector3d vecX = BaseEntity.GetPlane().GetCoordinateSystem()
                .Xaxis.RotateBy(BaseEntity.Rotation, vecNormal);
            Vector3d vecY = BaseEntity.GetPlane().GetCoordinateSystem()
                .Yaxis.RotateBy(BaseEntity.Rotation, vecNormal);

            // Определим стили
            IPolarGridPlanStyle style = Style as IPolarGridPlanStyle;
            ISeparateAxisStyle saStyle = GetSAStyle();

            // Plane through the insertion point spanned by the rotated axes. AngleOnPlane measured
            // against it gives polar angles from the plan's local X axis.
            Plane plane = new Plane(InsertionPoint, vecX, vecY);

            // Process each grip
            foreach (PolarGridPlanGripData gripD in grips)
            {
                // realGripPoint is where the grip ends up after the offset is applied.
                Point3d realGripPoint = gripD.GripPoint + offset;
                switch (gripD.gripType)
                {
                    case GridPlanGripData.GripType.InsertionPoint:
                        {
                            // Moving the insertion point grip moves the whole plan, since all axis
                            // data is relative to it.
                            InsertionPoint += offset;
                            break;
                        }
                    case GridPlanGripData.GripType.Dimension:
                        {
                            // For a dimension text drag, the world offset is projected onto vecX
                            // and vecY to get a local shift. DimIsModified is set so
                            // RecalculateDimensionsPoints stops overwriting this text position.
                            if (gripD.Orientation == AxisOrientation.Radial)
                            {
                                AxisProps axis = Data.GetAxis(AxisOrientation.Radial, gripD.Id);
                                axis.DimIsModified = true;
                                double x = vecX.DotProduct(offset);
                                double y = vecY.DotProduct(offset);
                                axis.DimXTextMarker += x;
                                axis.DimYTextMarker += y;

                                Data.SetAxis(AxisOrientation.Radial, gripD.Id, axis);
                            }
                            else
                            {
                                AxisProps axis = Data.GetAxis(AxisOrientation.Polar, gripD.Id);
                                axis.DimIsModified = true;
                                double x = vecX.DotProduct(offset);
                                double y = vecY.DotProduct(offset);
                                axis.DimXTextMarker += x;
                                axis.DimYTextMarker += y;

                                Data.SetAxis(AxisOrientation.Polar, gripD.Id, axis);
                            }
                            break;
                        }
                    case GridPlanGripData.GripType.MainRadialDimension:
                        {
                            // The main radial dimension text moves the same way:
                            // isMainDimensionModified is set and MainDimensionTextPoint shifts by
                            // the projected offset.
                            double x = vecX.DotProduct(offset);
                            double y = vecY.DotProduct(offset);
                            Data.isMainDimensionModified = true;
                            Data.MainDimensionTextPoint += new Vector3d(x, y, 0.0);
                            break;
                        }
                    case GridPlanGripData.GripType.Axis:
                        {
                            if (gripD.Orientation == AxisOrientation.Radial)
                            {
                                // Radial axis was selected
                                AxisProps axis = Data.GetAxis(AxisOrientation.Radial, gripD.Id);

                                switch (gripD.axisGripType)
                                {
                                    case GridPlanGripData.AxisGripType.Move:
                                        {
                                            // The new radius is the distance from the insertion
                                            // point to the dragged grip. It is clamped so radial
                                            // axes stay at least MinAxesStep apart: no less than
                                            // the previous radius plus the step (or the step
                                            // itself for axis 0), no more than the next radius
                                            // minus the step. Example: previous 1000, next 3000
                                            // and step 500 turn a drag to 2800 into 2500 and a
                                            // drag to 1200 into 1500.
                                            Point3d ins = InsertionPoint;
                                            Vector3d dir = ins.GetVectorTo(realGripPoint);
                                            double dist = dir.Length;

                                            // Check distance to other axes >= minaxesstep
                                            if (gripD.Id > 0)
                                            {
                                                double lastPos = Data.GetAxis(AxisOrientation.Radial, gripD.Id - 1).Position;
                                                if (dist < lastPos + style.MinAxesStep)
                                                {
                                                    dist = lastPos + style.MinAxesStep;
                                                }
                                            }
                                            else
                                            {
                                                if (dist < style.MinAxesStep)
                                                {
                                                    dist = style.MinAxesStep;
                                                }
                                            }

                                            // The upper clamp runs last, so when neighbours are
                                            // closer than two steps it takes precedence over the
                                            // lower one.
                                            if (gripD.Id < (Data.GetAxisCount(AxisOrientation.Radial) - 1))
                                            {
                                                double nextPos = Data.GetAxis(AxisOrientation.Radial, gripD.Id + 1).Position;
                                                if (dist > nextPos - style.MinAxesStep)
                                                {
                                                    dist = nextPos - style.MinAxesStep;
                                                }
                                            }

                                            axis.Position = dist;
                                            Data.SetAxis(AxisOrientation.Radial, gripD.Id, axis);

                                            break;
                                        }
                                    case GridPlanGripData.AxisGripType.Overhang:
                                        {
                                            // Overhang changes only with markers on one end,
                                            // mirroring the grips GetGripPoints offers. With Start
                                            // markers it lies at the end along the last axis' +90°
                                            // normal, and with End markers at the start along the
                                            // first axis' -90° normal. The drag projected on that
                                            // normal is divided by OverallScale and the result
                                            // clamped at zero. Example: 300 along the normal at
                                            // scale 100 adds 3.
                                            if (ShowMarkers == GridShowMarkersType.Start)
                                            {
                                                AxisProps last = Data.GetAxis(AxisOrientation.Polar,
                                                Data.GetAxisCount(AxisOrientation.Polar) - 1);
                                                double angle = last.Position * Math.PI / 180.0;
                                                double anglePerp = last.Position * Math.PI / 180.0 + Math.PI / 2;

                                                Vector3d vecDir = vecX * Math.Cos(anglePerp) + vecY * Math.Sin(anglePerp);
                                                Vector3d dirPerp = vecDir.GetNormal();
                                                axis.Overhang += dirPerp.DotProduct(offset) / OverallScale;
                                                if (axis.Overhang < 0)
                                                {
                                                    axis.Overhang = 0;
                                                }

                                                Data.SetAxis(AxisOrientation.Radial, gripD.Id, axis);
                                            }
                                            if (ShowMarkers == GridShowMarkersType.End)
                                            {
                                                AxisProps first = Data.GetAxis(AxisOrientation.Polar, 0);
                                                double angle = first.Position * Math.PI / 180.0;
                                                double anglePerp = first.Position * Math.PI / 180.0 - Math.PI / 2;

                                                Vector3d vecDir = vecX * Math.Cos(anglePerp) + vecY * Math.Sin(anglePerp);
                                                Vector3d dirPerp = vecDir.GetNormal();
                                                axis.Overhang += dirPerp.DotProduct(offset) / OverallScale;
                                                if (axis.Overhang < 0)
                                                {
                                                    axis.Overhang = 0;
                                                }

                                                Data.SetAxis(AxisOrientation.Radial, gripD.Id, axis);
                                            }

                                            break;
                                        }
                                    case GridPlanGripData.AxisGripType.Fracture:
                                        {
                                            // A start-tip drag changes
                                            // AdditionalFractureOffsetFirst along the first polar
                                            // axis' -90° normal, and an end-tip drag changes
                                            // AdditionalFractureOffsetSecond along the last axis'
                                            // +90° normal. Both are stored unscaled and clamped at
                                            // zero, so a fracture never moves inside the style's
                                            // base offset.
                                            if (gripD.tip == GridPlanGripData.AxisTip.Start)
                                            {
                                                AxisProps first = Data.GetAxis(AxisOrientation.Polar, 0);
                                                double angle = first.Position * Math.PI / 180.0;
                                                double anglePerp = first.Position * Math.PI / 180.0 - Math.PI / 2;

                                                Vector3d vecDir = vecX * Math.Cos(anglePerp) + vecY * Math.Sin(anglePerp);
                                                Vector3d dirPerp = vecDir.GetNormal();
                                                axis.AdditionalFractureOffsetFirst += dirPerp.DotProduct(offset) / OverallScale;
                                                if (axis.AdditionalFractureOffsetFirst < 0)
                                                {
                                                    axis.AdditionalFractureOffsetFirst = 0;
                                                }

                                                Data.SetAxis(AxisOrientation.Radial, gripD.Id, axis);
                                            }
                                            if (gripD.tip == GridPlanGripData.AxisTip.End)
                                            {
                                                AxisProps last = Data.GetAxis(AxisOrientation.Polar,
                                                    Data.GetAxisCount(AxisOrientation.Polar) - 1);
                                                double angle = last.Position * Math.PI / 180.0;
                                                double anglePerp = last.Position * Math.PI / 180.0 + Math.PI / 2;

                                                Vector3d vecDir = vecX * Math.Cos(anglePerp) + vecY * Math.Sin(anglePerp);
                                                Vector3d dirPerp = vecDir.GetNormal();
                                                axis.AdditionalFractureOffsetSecond += dirPerp.DotProduct(offset) / OverallScale;
                                                if (axis.AdditionalFractureOffsetSecond < 0)
                                                {
                                                    axis.AdditionalFractureOffsetSecond = 0;
                                                }

                                                Data.SetAxis(AxisOrientation.Radial, gripD.Id, axis);
                                            }
                                            break;
                                        }
                                    case GridPlanGripData.AxisGripType.Marker:
                                        {
                                            // Marker skew moves along the polar axis direction,
                                            // not the normal. The start side subtracts and the end
                                            // side adds, matching the signs GetGripPoints uses to
                                            // place the two marker grips.
                                            if (gripD.tip == GridPlanGripData.AxisTip.Start)
                                            {
                                                AxisProps first = Data.GetAxis(AxisOrientation.Polar, 0);
                                                double angle = first.Position * Math.PI / 180.0;

                                                Vector3d vecDir = vecX * Math.Cos(angle) + vecY * Math.Sin(angle);
                                                Vector3d dirPerp = vecDir.GetNormal();
                                                axis.FirstMarkerSkew -= dirPerp.DotProduct(offset) / OverallScale;
                                                Data.SetAxis(AxisOrientation.Radial, gripD.Id, axis);
                                            }
                                            else
                                            {
                                                AxisProps last = Data.GetAxis(AxisOrientation.Polar,
                                                    Data.GetAxisCount(AxisOrientation.Polar) - 1);
                                                double angle = last.Position * Math.PI / 180.0;

                                                Vector3d vecDir = vecX * Math.Cos(angle) + vecY * Math.Sin(angle);
                                                Vector3d dirPerp = vecDir.GetNormal();
                                                axis.SecondMarkerSkew += dirPerp.DotProduct(offset) / OverallScale;
                                                Data.SetAxis(AxisOrientation.Radial, gripD.Id, axis);
                                            }
                                            break;
                                        }
                                    case GridPlanGripData.AxisGripType.OrientationMarker:
                                        {
                                            // The new offset is measured along the first polar
                                            // axis from the skewed axis start to the dropped grip,
                                            // in unscaled units. Taking away the marker diameter
                                            // 2*MarkerRadius leaves the gap between the markers,
                                            // which is held at no less than
                                            // MinOrientationMarkerOffset. Example: radius 4 and
                                            // minimum 2 turn a measured -15 into -7 and a measured
                                            // 5 into 2.
                                            if (gripD.tip == GridPlanGripData.AxisTip.Start)
                                            {
                                                AxisProps first = Data.GetAxis(AxisOrientation.Polar, 0);
                                                double angleFirst = first.Position * Math.PI / 180.0;
                                                // Starting point of the axis
                                                Point3d start = InsertionPoint + vecX * axis.Position * Math.Cos(angleFirst)
                                                    + vecY * axis.Position * Math.Sin(angleFirst);
                                                start -= axis.FirstMarkerSkew * (vecX * Math.Cos(angleFirst) + vecY *
                                                    Math.Sin(angleFirst)) * OverallScale;

                                                // New position
                                                Point3d pos = gripD.GripPoint + offset;
                                                Vector3d dir = vecX * Math.Cos(angleFirst) + vecY * Math.Sin(angleFirst);
                                                Vector3d dirPerp = dir.GetNormal();

                                                double offsetDimetr = dirPerp.DotProduct(start.GetVectorTo(pos)) / OverallScale;

                                                // A zero measurement becomes double.Epsilon so
                                                // Math.Sign gives 1 and the offset snaps to the
                                                // positive minimum. An offset of exactly zero would
                                                // remove the orientation marker and its grips.
                                                if (offsetDimetr == 0) offsetDimetr = double.Epsilon;

                                                if ((Math.Abs(offsetDimetr) - saStyle.MarkerRadius * 2) > saStyle.MinOrientationMarkerOffset)
                                                {
                                                    axis.OrientationMarkerOffsetFirst = Math.Sign(offsetDimetr) *
                                                        (Math.Abs(offsetDimetr) - saStyle.MarkerRadius * 2);
                                                }
                                                else
                                                {
                                                    axis.OrientationMarkerOffsetFirst = Math.Sign(offsetDimetr) *
                                                        saStyle.MinOrientationMarkerOffset;
                                                }
                                            }
                                            else
                                            {
                                                AxisProps last = Data.GetAxis(AxisOrientation.Polar,
                                                    Data.GetAxisCount(AxisOrientation.Polar) - 1);
                                                double angleLast = last.Position * Math.PI / 180.0;
                                                // Endpoint of the axis
                                                Point3d end = InsertionPoint + vecX * axis.Position * Math.Cos(angleLast)
                                                    + vecY * axis.Position * Math.Sin(angleLast);
                                                end += axis.SecondMarkerSkew * (vecX * Math.Cos(angleLast) + vecY *
                                                    Math.Sin(angleLast)) * OverallScale;

                                                // New position
                                                Point3d pos = gripD.GripPoint + offset;
                                                Vector3d dir = vecX * Math.Cos(angleLast) + vecY * Math.Sin(angleLast);
                                                Vector3d dirPerp = dir.GetNormal();

                                                // The end-side measurement is negated because
                                                // GetGripPoints moves this grip against direction2
                                                // for a positive offset.
                                                double offsetDimetr = -dirPerp.DotProduct(end.GetVectorTo(pos)) / OverallScale;

                                                if (offsetDimetr == 0) offsetDimetr = double.Epsilon;

                                                if ((Math.Abs(offsetDimetr) - saStyle.MarkerRadius * 2) > saStyle.MinOrientationMarkerOffset)
                                                {
                                                    axis.OrientationMarkerOffsetSecond = Math.Sign(offsetDimetr) *
                                                       (Math.Abs(offsetDimetr) - saStyle.MarkerRadius * 2);
                                                }
                                                else
                                                {
                                                    axis.OrientationMarkerOffsetSecond = Math.Sign(offsetDimetr) *
                                                        saStyle.MinOrientationMarkerOffset;
                                                }
                                            }

                                            // Both tips share this single write-back of the edited
                                            // axis.
                                            Data.SetAxis(AxisOrientation.Radial, gripD.Id, axis);
                                            break;
                                        }
                                    default:
                                        break;

                                }
                            }
                            else
                            {
                                // Selected axis is polar
                                AxisProps axis = Data.GetAxis(AxisOrientation.Polar, gripD.Id);
                                int axesPCount = Data.GetAxisCount(AxisOrientation.Polar);

                                int axesPIndex = gripD.Id;

                                switch (gripD.axisGripType)
                                {
                                    case GridPlanGripData.AxisGripType.Move:
                                        {
                                            // Neighbours are taken with wrap-around at both ends
                                            // of the polar list.
                                            AxisProps prev, next;
                                            if (axesPIndex > 0)
                                            {
                                                prev = Data.GetAxis(AxisOrientation.Polar, axesPIndex - 1);
                                            }
                                            else
                                            {
                                                prev = Data.GetAxis(AxisOrientation.Polar, axesPCount - 1);
                                            }
                                            if (axesPIndex < axesPCount - 1)
                                            {
                                                next = Data.GetAxis(AxisOrientation.Polar, axesPIndex + 1);
                                            }
                                            else
                                            {
                                                next = Data.GetAxis(AxisOrientation.Polar, 0);
                                            }
                                            Point3d ins = InsertionPoint;
                                            // The dropped grip's angle on the plan plane,
                                            // converted from radians to degrees.
                                            double angle = ins.GetVectorTo(gripD.GripPoint + offset).AngleOnPlane(plane);
                                            axis.Position = angle * 180 / Math.PI;

                                            if (axesPIndex > 0)
                                            {
                                                // Polar axes must run counterclockwise in list
                                                // order, at least MinAngleStep apart. An angle that
                                                // is not counterclockwise of the previous axis, or
                                                // is too close to it, snaps to previous + step. The
                                                // check against the next axis then snaps to next -
                                                // step and wins if both fire. Example: previous 30°,
                                                // next 90° and step 10° turn 35° into 40° and 85°
                                                // into 80°.
                                                if (!IsClockwise(axis, prev) || !isAngleAcceptable(axis, prev, style))
                                                {
                                                    axis.Position = Module360(prev.Position + style.MinAngleStep);
                                                }
                                            }
                                            if (axesPIndex < axesPCount - 1)
                                            {
                                                if (IsClockwise(axis, next) || !isAngleAcceptable(axis, next, style))
                                                {
                                                    axis.Position = Module360(next.Position - style.MinAngleStep);
                                                }
                                            }

                                            Data.SetAxis(AxisOrientation.Polar, gripD.Id, axis);
                                            break;
                                        }
                                    case GridPlanGripData.AxisGripType.Fracture:
                                        {
                                            // A polar fracture drag is projected onto the ray
                                            // direction, since the fracture lies on the ray beyond
                                            // the outer arc. The value is stored unscaled and
                                            // clamped at zero.
                                            double angle = axis.Position * Math.PI / 180.0;

                                            Vector3d vecDir = vecX * Math.Cos(angle) + vecY * Math.Sin(angle);
                                            Vector3d dir = vecDir.GetNormal();
                                            axis.AdditionalFractureOffsetSecond += dir.DotProduct(offset) / OverallScale;
                                            if (axis.AdditionalFractureOffsetSecond < 0)
                                            {
                                                axis.AdditionalFractureOffsetSecond = 0;
                                            }
                                            Data.SetAxis(AxisOrientation.Polar, gripD.Id, axis);
                                            break;
                                        }
                                    case GridPlanGripData.AxisGripType.Marker:
                                        {
                                            // The drag is projected onto the +90° direction and
                                            // subtracted, matching the grip placed along the -90°
                                            // dirPerp in GetGripPoints.
                                            double angle = axis.Position * Math.PI / 180.0;

                                            Vector3d vecDir = vecX * Math.Cos(angle + Math.PI / 2) + vecY * Math.Sin(angle + Math.PI / 2);
                                            Vector3d dirPerp = vecDir.GetNormal();
                                            axis.SecondMarkerSkew -= dirPerp.DotProduct(offset) / OverallScale;
                                            Data.SetAxis(AxisOrientation.Polar, gripD.Id, axis);

                                            break;
                                        }
                                    case GridPlanGripData.AxisGripType.OrientationMarker:
                                        {
                                            // The reference point is where the polar ray meets the
                                            // outermost radial arc, moved by the skew against the
                                            // +90° direction. The offset is measured along that
                                            // +90° direction and goes through the same diameter
                                            // subtraction, minimum and zero handling as the radial
                                            // case.
                                            AxisProps last = Data.GetAxis(AxisOrientation.Radial, Data.GetAxisCount(
                                                AxisOrientation.Radial) - 1);
                                            double angle = axis.Position * Math.PI / 180.0;
                                            double anglePerp = angle + Math.PI / 2;
                                            Point3d end = InsertionPoint + last.Position * vecX * Math.Cos(angle) 
                                                + last.Position * vecY * Math.Sin(angle);
                                            end -= axis.SecondMarkerSkew * (vecX * Math.Cos(anglePerp) +
                                                vecY * Math.Sin(anglePerp)) * OverallScale;

                                            Point3d pos = gripD.GripPoint + offset;

                                            Vector3d vecDir = vecX * Math.Cos(anglePerp) + vecY * Math.Sin(anglePerp);
                                            Vector3d dirPerp = vecDir.GetNormal();

                                            double offsetDiametr = dirPerp.DotProduct(end.GetVectorTo(pos)) / OverallScale;

                                            if (offsetDiametr == 0) offsetDiametr = double.Epsilon;

                                            if ((Math.Abs(offsetDiametr) - saStyle.MarkerRadius * 2) > saStyle.MinOrientationMarkerOffset)
                                            {
                                                axis.OrientationMarkerOffsetSecond = Math.Sign(offsetDiametr) *
                                                   (Math.Abs(offsetDiametr) - saStyle.MarkerRadius * 2);
                                            }
                                            else
                                            {
                                                axis.OrientationMarkerOffsetSecond = Math.Sign(offsetDiametr) *
                                                    saStyle.MinOrientationMarkerOffset;
                                            }

                                            Data.SetAxis(AxisOrientation.Polar, gripD.Id, axis);
                                            break;
                                        }
                                    default:
                                        break;

                                }
                            }
                            break;
                        }
                }
                // Runs after each grip: the block contents are rebuilt from Data and the xdata
                // saved before the next grip is processed.
                Data.MapToBlock(BaseEntity, OverallScale);
                SaveXProp();
            }
        }

        /// <summary>
        /// The 2D cross product of the two unit direction vectors equals sin(p2 - p1). The method
        /// returns false when it is positive, that is when p2 lies counterclockwise of p1 within
        /// half a turn. It returns true otherwise, including equal and opposite directions.
        /// Example: p1 0° and p2 90° give 1 and false; p1 90° and p2 0° give -1 and true.
        /// </summary>
        bool IsClockwise(AxisProps p1, AxisProps p2) // true, if p1 before p2 by clockwise (upper in axes list)
        {
            double ax1, ay1, ax2, ay2;
            ax1 = Math.Cos(p1.Position * Math.PI / 180.0);
            ay1 = Math.Sin(p1.Position * Math.PI / 180.0);
            ax2 = Math.Cos(p2.Position * Math.PI / 180.0);
            ay2 = Math.Sin(p2.Position * Math.PI / 180.0);

            if (ax1 * ay2 - ax2 * ay1 > 0)
            {
                return false;
            }
            else return true;
        }

        /// <summary>
        /// Folds an angle in degrees into 0..360 by whole turns; 0 and 360 are both left as they
        /// are. Example: -30 becomes 330 and 725 becomes 5. Each loop pass removes one turn, so the
        /// iteration count grows with the size of the input.
        /// </summary>
        static public double Module360(double a)
        {
            while (a < 0)
            {
                a += 360;
            }
            while (a > 360)
            {
                a -= 360;
            }
            return a;
        }

        /// <summary>
        /// The dot product of two unit vectors is the cosine of the angle between them. A cosine
        /// above cos(MinAngleStep) means the axes are closer than the step in either direction, and
        /// the method returns false. Example: step 10° with axes at 0° and 5° gives about 0.9962
        /// against 0.9848, so false.
        /// </summary>
        bool isAngleAcceptable(AxisProps p1, AxisProps p2, IPolarGridPlanStyle style)
        {
            double cosMA = Math.Cos(style.MinAngleStep * Math.PI / 180.0);
            double ax1, ay1, ax2, ay2;
            ax1 = Math.Cos(p1.Position * Math.PI / 180.0);
            ay1 = Math.Sin(p1.Position * Math.PI / 180.0);
            ax2 = Math.Cos(p2.Position * Math.PI / 180.0);
            ay2 = Math.Sin(p2.Position * Math.PI / 180.0);
            double dot = ax1 * ax2 + ay1 * ay2;
            if (dot > cosMA)
            {
                return false;
            }
            else return true;
        }
        #endregion

        /// <summary>
        /// Stored-format number written by this class; ConvertOldVersion upgrades data stored as 0
        /// or 256.
        /// </summary>
        public override int CurrentVersion { get { return 512; } }
        /// <summary>
        /// Rebuilds a plan stored in the format 0 xdata layout. It reads the header items and the
        /// concatenated binary buffer, and takes the dimension style, text height and leader text
        /// style from the existing block. Then it erases the block contents, recreates axes and
        /// dimensions, refills a new data buffer from the old records and applies styles in a
        /// second transaction. Without xdata for the application it does nothing.
        /// </summary>
        private void ConvertFromVersion0(Database db)
        {
            ResultBuffer rb = this._acadEnt.GetXDataForApplication(TelrarexApp.AppName);
            double scale;
            short dimensionsModifier;
            // Scratch buffer for the concatenated binary chunks; it must be large enough for every
            // chunk or Array.Copy throws.
            byte[] buffer = new byte[BUFFERSIZE];
            Style sty = null;
            ObjectId dsId = ObjectId.Null;
            ObjectId msId = ObjectId.Null;

            if (rb != null)
            {
                double dimension_text_height;
                ResultBufferEnumerator enumerator = rb.GetEnumerator();

                // The first item is skipped and the second must be this type's class name. A
                // missing item, another name, or any later item with an unexpected type code
                // throws NotThatKindOfClass, which aborts the conversion before anything is
                // changed.
                if (!enumerator.MoveNext() || !enumerator.MoveNext())
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotThatKindOfClass);
                string className = enumerator.Current.Value as String;
                if (className != this.GetType().Name)
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotThatKindOfClass);

                if (!enumerator.MoveNext() || enumerator.Current.TypeCode != (int)XPropType.Int32)
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotThatKindOfClass);
                int magicNumber32 = (int)enumerator.Current.Value;

                if (!enumerator.MoveNext() || enumerator.Current.TypeCode != (int)XPropType.ASCIIString)
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotThatKindOfClass);
                // The style Id is kept as a string and parsed into a Guid only after the data has
                // been rebuilt.
                string sVAId = enumerator.Current.Value as string;

                // MarkersDimensions
                if (!enumerator.MoveNext() || enumerator.Current.TypeCode != (int)XPropType.Int16)
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotThatKindOfClass);
                // Stored MarkersDimensions value, cast back to MarkersDimensionsType once the plan
                // has been reset.
                dimensionsModifier = (short)enumerator.Current.Value;

                if (!enumerator.MoveNext() || enumerator.Current.TypeCode != (int)XPropType.Double)
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotThatKindOfClass);
                scale = (double)enumerator.Current.Value;

                int count = 0;

                // Each Buffer item contributes 127 bytes, placed back to back from offset
                // count*127; items of other types in this tail are skipped. Example: the third
                // chunk lands at offset 254.
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current.TypeCode == (int)XPropType.Buffer)
                    {
                        byte[] ar = (byte[])enumerator.Current.Value;
                        Array.Copy(ar, 0, buffer, count * 127, 127);
                        ++count;
                    }
                }

                // First transaction: everything that reads or rewrites the block contents happens
                // here and is committed only after the new entities and data are in place.
                Transaction t = db.TransactionManager.StartTransaction();
                using (t)
                {
                    BlockReference br = (BlockReference)t.GetObject(this._acadEnt.Id, OpenMode.ForWrite);
                    BlockTableRecord btr = (BlockTableRecord)t.GetObject(br.BlockTableRecord,
                        OpenMode.ForWrite);

                    #region Getting dimension style (first deprecated)
                    // The first RotatedDimension in the block supplies the dimension style that is
                    // reapplied in the second transaction.
                    foreach (ObjectId ii in btr)
                    {
                        Entity ent = (Entity)t.GetObject(ii, OpenMode.ForRead);
                        if (ent is RotatedDimension)
                        {
                            RotatedDimension resentDim = (RotatedDimension)ent;
                            dsId = resentDim.DimensionStyle;
                            break;
                        }
                    }
                    #endregion

                    #region Get text height
                    // Text height is read before SetToDefault runs, and its absolute value is
                    // restored in the second transaction.
                    dimension_text_height = TextHeight;
                    #endregion

                    #region Get the leader text style
                    // The first MLeader's text style becomes the plan's TextStyle later.
                    foreach (ObjectId ii in btr)
                    {
                        Entity ent = (Entity)t.GetObject(ii, OpenMode.ForRead);
                        if (ent is MLeader)
                        {
                            MLeader res = ent as MLeader;
                            msId = res.TextStyleId;
                            break;
                        }
                    }
                    #endregion

                    #region Delete old data to write new
                    // After SetToDefault, every entity in the block definition is erased, so all
                    // axes and dimensions are created again below.
                    this.SetToDefault();
                    foreach (ObjectId ii in btr)
                    {
                        DBObject res = t.GetObject(ii, OpenMode.ForWrite);
                        res.Erase(true);
                    }
                    #endregion

                    #region Setting props of the plan
                    // Plan-level settings taken from the header; the two per-orientation dimension
                    // types are set to FirstFirst.
                    OverallScale = scale;
                    MarkersDimensions = (MarkersDimensionsType)dimensionsModifier;
                    DimensionsTypeP = MarkersDimensionsType.FirstFirst;
                    DimensionsTypeR = MarkersDimensionsType.FirstFirst;
                    #endregion

                    #region Get Data from buffer
                    int bufPosition = 0;

                    // Buffer header: the radial and polar axis counts as two Int16 values, a
                    // one-byte flag and two doubles for the main dimension text point, 21 bytes in
                    // all. Axis records start right after it.
                    Int16 fAxesCount = BitConverter.ToInt16(buffer, bufPosition);
                    bufPosition += sizeof(Int16);
                    Int16 sAxesCount = BitConverter.ToInt16(buffer, bufPosition);
                    bufPosition += sizeof(Int16);

                    bool mainDimensionOffsetIsModified = System.BitConverter.ToBoolean(buffer, bufPosition);
                    bufPosition += 1;
                    Double mainDimensionOffsetPtX = System.BitConverter.ToDouble(buffer, bufPosition);
                    bufPosition += sizeof(Double);
                    Double mainDimensionOffsetPtY = System.BitConverter.ToDouble(buffer, bufPosition);
                    bufPosition += sizeof(Double);
                    #endregion

                    // Separate axes are appended first and dimensions second, which gives the
                    // entity order MapToBlock depends on. Both use the XY plane at the origin
                    // because block contents are in local coordinates.
                    GridPlanData.InitBlockWithAxes(t, btr, fAxesCount, sAxesCount, new Plane(new Point3d(0, 0, 0), Vector3d.ZAxis));
                    PolarGridPlanData.InitBlockWithDimensions(t, btr, fAxesCount, sAxesCount, 
                        new Plane(new Point3d(0, 0, 0), Vector3d.ZAxis));

                    // The plan gets a new zero-filled buffer before any axis is appended to it.
                    CreateNewData();

                    // One AxisProps instance is refilled from each old record before each
                    // AppendAxis call.
                    AxisProps prop = new AxisProps();
                    AxisPropsv0 propOld = new AxisPropsv0();

                    // Records follow the header back to back, 143 bytes each, radial axes first
                    // (index below fAxesCount) and polar after. Example: record 2 starts at 21 +
                    // 2*143 = 307.
                    for (int i = 0; i < fAxesCount + sAxesCount; ++i)
                    {
                        propOld.LoadFromByteArray(buffer, bufPosition);
                        bufPosition += AxisPropsv0.GetSize();

                        prop.DimIsModified = propOld.DimIsModified;
                        prop.DimXTextMarker = propOld.DimXTextMarker;
                        prop.DimYTextMarker = propOld.DimYTextMarker;
                        prop.Name1 = propOld.Name1;
                        prop.Name2 = propOld.Name2;
                        prop.Name3 = propOld.Name3;
                        prop.NumberOfMarkers = propOld.NumberOfMarkers;
                        // The old layout has no marker decorations, so all five are set to Simple.
                        prop.MarkerType1 = SAMarkerDecoration.Simple;
                        prop.MarkerType2 = SAMarkerDecoration.Simple;
                        prop.MarkerType3 = SAMarkerDecoration.Simple;
                        prop.MarkerTypeOrientation1 = SAMarkerDecoration.Simple;
                        prop.MarkerTypeOrientation2 = SAMarkerDecoration.Simple;
                        prop.Position = propOld.Position;
                        prop.Prefix1 = propOld.Prefix1;
                        prop.Prefix2 = propOld.Prefix2;
                        prop.Prefix3 = propOld.Prefix3;
                        prop.FirstMarkerSkew = propOld.FirstMarkerSkew;
                        prop.SecondMarkerSkew = propOld.SecondMarkerSkew;
                        prop.Overhang = propOld.Overhang;
                        prop.Suffix1 = propOld.Suffix1;
                        prop.Suffix2 = propOld.Suffix2;
                        prop.Suffix3 = propOld.Suffix3;
                        prop.AdditionalFractureOffsetFirst = 
                            propOld.AdditionalFractureOffsetFirst;
                        prop.AdditionalFractureOffsetSecond = 
                            propOld.AdditionalFractureOffsetSecond;
                        prop.OrientationMarkerNameFirst = propOld.OrientationMarkerNameFirst;
                        prop.OrientationMarkerNameSecond = propOld.OrientationMarkerNameSecond;
 
                        prop.OrientationMarkerOffsetFirst = propOld.OrientationMarkerOffsetFirst;
                        prop.OrientationMarkerOffsetSecond = propOld.OrientationMarkerOffsetSecond;
                        
                        prop.OrientationMarkerPrefixFirst = propOld.OrientationMarkerPrefixFirst;
                        prop.OrientationMarkerPrefixSecond = propOld.OrientationMarkerPrefixSecond;
                        
                        prop.OrientationMarkerSuffixFirst = propOld.OrientationMarkerSuffixFirst;
                        prop.OrientationMarkerSuffixSecond = propOld.OrientationMarkerSuffixSecond;
                        

                        if (i < fAxesCount)
                        {
                            Data.AppendAxis(AxisOrientation.Radial, prop);
                        }
                        else
                        {
                            Data.AppendAxis(AxisOrientation.Polar, prop);
                        }
                    }

                    // The format 0 header has no start and end positions, so
                    // UpdateStartEndPositions is called instead of assigning them as the format
                    // 256 path does.
                    Data.isMainDimensionModified = mainDimensionOffsetIsModified;
                    Data.MainDimensionTextPoint = new Point3d(mainDimensionOffsetPtX, 
                        mainDimensionOffsetPtY, 0);

                    Data.UpdateStartEndPositions();

                    // new Guid throws on a malformed string. An empty Guid, or a style that cannot
                    // be resolved, skips all style handling here.
                    Guid guidOfstyle = new Guid(sVAId);
                    if (guidOfstyle != Guid.Empty)
                    {
                        if (this.BaseEntity.Database != null)
                        {
                            sty = StyleManager.Instance.UseStyle(this.BaseEntity.Database, guidOfstyle);
                        }

                        if (sty != null)
                        {
                            Style saStyle = null;
                            // The resolved style is cast to PolarGridPlanStyle to read its
                            // separate-axis style Id.
                            Guid gd = (sty as PolarGridPlanStyle).SeparateAxisStyleId;
                            if (gd != Guid.Empty)
                            {
                                if (BaseEntity.Database != null)
                                {
                                    saStyle = StyleManager.Instance.UseStyle(BaseEntity.Database, gd);
                                }
                                if (saStyle != null)
                                {
                                    Data.SetSeparateAxesStyle(BaseEntity, saStyle);
                                }
                                else
                                {
                                    Data.SetSeparateAxesStyle(BaseEntity, 
                                        StyleManager.GetDefaultStyle(typeof(SeparateAxis)));
                                }
                            }

                            // Only the first fAxesCount + sAxesCount block entities, the separate
                            // axes created above, get the separate-axis style; the dimensions
                            // after them are skipped.
                            int count10 = 0;

                            foreach (ObjectId ii in btr)
                            {
                                if (count10 >= fAxesCount + sAxesCount)
                                    break;
                                Entity entity = (Entity)t.GetObject(ii, OpenMode.ForWrite);
                                SeparateAxis sa;
                                sa = new SeparateAxis(entity);
                                sa.Style = saStyle;
                                sa.SaveXProp();
                                count10++;
                            }
                        }
                    }
  
                    // The rebuilt data is saved before the first commit, so the second transaction
                    // starts from the converted state.
                    this.SaveXProp();
                    t.Commit();
                }

                #region Set resent style (Deprecated)
                // Second transaction: the plan style and text settings are applied after the
                // rebuilt contents are committed. Assigning Style goes through the Style setter,
                // which recomputes dimension points, applies the separate-axis style and rebuilds
                // the block.
                using (Transaction t2 = db.TransactionManager.StartTransaction())
                {
                    BlockReference br = (BlockReference)t2.GetObject(this._acadEnt.Id, OpenMode.ForWrite);
                    BlockTableRecord btr = (BlockTableRecord)t2.GetObject(br.BlockTableRecord,
                        OpenMode.ForWrite);

                    if (sty != null)
                    {
                        this.Style = sty;
                    }
                    this.DimensionStyle = dsId;
                    // Math.Abs makes the restored text height non-negative.
                    this.TextHeight = Math.Abs(dimension_text_height);
                    this.TextStyle = msId;

                    this.SaveXProp();

                    t2.Commit();
                }
                #endregion
            }
        }

        /// <summary>
        /// Replaces the binary buffer with a new zero-filled array of BUFFERSIZE bytes and wraps it
        /// in a new PolarGridPlanData, dropping any cached _dt. The converters call it after the
        /// block is cleared so the appended axes start from a zero-filled buffer.
        /// </summary>
        public void CreateNewData()
        {
            _binaryBuffer = new byte[BUFFERSIZE];
            _dt = new PolarGridPlanData(BinaryBuffer);
        }

        /// <summary>
        /// Same rebuild as ConvertFromVersion0 for the format 256 layout. That layout has two more
        /// Int16 items before MarkersDimensions in the xdata and four more position doubles in the
        /// buffer header.
        /// </summary>
        private void ConvertFromVersion256(Database db)
        {
            ResultBuffer rb = this._acadEnt.GetXDataForApplication(TelrarexApp.AppName);
            double scale;
            short dimensionsModifier;
            byte[] buffer = new byte[BUFFERSIZE];
            Style sty = null;
            ObjectId dsId = ObjectId.Null;
            ObjectId msId = ObjectId.Null;

            if (rb != null)
            {
                double dimension_text_height;
                ResultBufferEnumerator enumerator = rb.GetEnumerator();

                // The same item checks as in the format 0 reader; any mismatch throws
                // NotThatKindOfClass before the block is touched.
                if (!enumerator.MoveNext() || !enumerator.MoveNext())
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotThatKindOfClass);
                string className = enumerator.Current.Value as String;
                if (className != this.GetType().Name)
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotThatKindOfClass);

                if (!enumerator.MoveNext() || enumerator.Current.TypeCode != (int)XPropType.Int32)
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotThatKindOfClass);
                int magicNumber32 = (int)enumerator.Current.Value;

                if (!enumerator.MoveNext() || enumerator.Current.TypeCode != (int)XPropType.ASCIIString)
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotThatKindOfClass);
                string sVAId = enumerator.Current.Value as string;

                // DimensionsTypeR and DimensionsTypeP are no more used
                if (!enumerator.MoveNext() || enumerator.Current.TypeCode != (int)XPropType.Int16)
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotThatKindOfClass);

                // Both Int16 items are checked for type and then skipped; their values are not
                // carried over.
                if (!enumerator.MoveNext() || enumerator.Current.TypeCode != (int)XPropType.Int16)
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotThatKindOfClass);

                // MarkersDimensions
                if (!enumerator.MoveNext() || enumerator.Current.TypeCode != (int)XPropType.Int16)
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotThatKindOfClass);
                dimensionsModifier = (short)enumerator.Current.Value;

                if (!enumerator.MoveNext() || enumerator.Current.TypeCode != (int)XPropType.Double)
                    throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotThatKindOfClass);
                scale = (double)enumerator.Current.Value;

                int count = 0;

                // Buffer items are joined in 127-byte chunks exactly as in the format 0 reader.
                while (enumerator.MoveNext())
                {
                    if (enumerator.Current.TypeCode == (int)XPropType.Buffer)
                    {
                        byte[] ar = (byte[])enumerator.Current.Value;
                        Array.Copy(ar, 0, buffer, count * 127, 127);
                        ++count;
                    }
                }

                Transaction t = db.TransactionManager.StartTransaction();
                using (t)
                {
                    BlockReference br = (BlockReference)t.GetObject(this._acadEnt.Id, OpenMode.ForWrite);
                    BlockTableRecord btr = (BlockTableRecord)t.GetObject(br.BlockTableRecord,
                        OpenMode.ForWrite);

                    #region Getting dimension style (first deprecated)
                    foreach (ObjectId ii in btr)
                    {
                        Entity ent = (Entity)t.GetObject(ii, OpenMode.ForRead);
                        if (ent is RotatedDimension)
                        {
                            RotatedDimension resentDim = (RotatedDimension)ent;
                            dsId = resentDim.DimensionStyle;
                            break;
                        }
                    }
                    #endregion

                    #region Get text height
                    // Text height is captured before SetToDefault and restored as an absolute
                    // value later.
                    dimension_text_height = TextHeight;
                    #endregion

                    #region Get the leader text style
                    foreach (ObjectId ii in btr)
                    {
                        Entity ent = (Entity)t.GetObject(ii, OpenMode.ForRead);
                        if (ent is MLeader)
                        {
                            MLeader res = ent as MLeader;
                            msId = res.TextStyleId;
                            break;
                        }
                    }
                    #endregion

                    #region Delete old data to write new
                    // The block definition is emptied so axes and dimensions can be recreated in
                    // the order MapToBlock expects.
                    this.SetToDefault();
                    foreach (ObjectId ii in btr)
                    {
                        DBObject res = t.GetObject(ii, OpenMode.ForWrite);
                        res.Erase(true);
                    }
                    #endregion

                    #region Setting props of the plan
                    OverallScale = scale;
                    MarkersDimensions = (MarkersDimensionsType)dimensionsModifier;
                    DimensionsTypeP = MarkersDimensionsType.FirstFirst;
                    DimensionsTypeR = MarkersDimensionsType.FirstFirst;
                    #endregion

                    // The header here is 53 bytes: the same 21 bytes as format 0 followed by four
                    // doubles holding the first and second position ranges.
                    int bufPosition = 0;

                    Int16 fAxesCount = BitConverter.ToInt16(buffer, bufPosition);
                    bufPosition += sizeof(Int16);
                    Int16 sAxesCount = BitConverter.ToInt16(buffer, bufPosition);
                    bufPosition += sizeof(Int16);

                    bool mainDimensionOffsetIsModified = System.BitConverter.ToBoolean(buffer, bufPosition);
                    bufPosition += 1;
                    Double mainDimensionOffsetPtX = System.BitConverter.ToDouble(buffer, bufPosition);
                    bufPosition += sizeof(Double);
                    Double mainDimensionOffsetPtY = System.BitConverter.ToDouble(buffer, bufPosition);
                    bufPosition += sizeof(Double);

                    Double firstPositionStart = System.BitConverter.ToDouble(buffer, bufPosition);
                    bufPosition += sizeof(Double);
                    Double firstPositionEnd = System.BitConverter.ToDouble(buffer, bufPosition);
                    bufPosition += sizeof(Double);
                    Double secondPositionStart = System.BitConverter.ToDouble(buffer, bufPosition);
                    bufPosition += sizeof(Double);
                    Double secondPositionEnd = System.BitConverter.ToDouble(buffer, bufPosition);
                    bufPosition += sizeof(Double);

                    // Separate axes first, then dimensions, all in the local XY plane.
                    GridPlanData.InitBlockWithAxes(t, btr, fAxesCount, sAxesCount, new Plane(new Point3d(0, 0, 0), 
                        Vector3d.ZAxis));
                    PolarGridPlanData.InitBlockWithDimensions(t, btr, fAxesCount, sAxesCount,
                        new Plane(new Point3d(0, 0, 0), Vector3d.ZAxis));

                    CreateNewData();

                    AxisProps prop = new AxisProps();
                    AxisPropsv256 propOld = new AxisPropsv256();

                    // Records are 143 bytes each after the 53-byte header. Example: record 2
                    // starts at 53 + 286 = 339.
                    for (int i = 0; i < fAxesCount + sAxesCount; ++i)
                    {
                        propOld.LoadFromByteArray(buffer, bufPosition);
                        bufPosition += AxisPropsv256.GetSize();

                        prop.DimIsModified = propOld.DimIsModified;
                        prop.DimXTextMarker = propOld.DimXTextMarker;
                        prop.DimYTextMarker = propOld.DimYTextMarker;
                        prop.Name1 = propOld.Name1;
                        prop.Name2 = propOld.Name2;
                        prop.Name3 = propOld.Name3;
                        prop.NumberOfMarkers = propOld.NumberOfMarkers;
                        // The format 256 records carry no marker decorations either, so all five
                        // are set to Simple.
                        prop.MarkerType1 = SAMarkerDecoration.Simple;
                        prop.MarkerType2 = SAMarkerDecoration.Simple;
                        prop.MarkerType3 = SAMarkerDecoration.Simple;
                        prop.MarkerTypeOrientation1 = SAMarkerDecoration.Simple;
                        prop.MarkerTypeOrientation2 = SAMarkerDecoration.Simple;
                        prop.Position = propOld.Position;
                        prop.Prefix1 = propOld.Prefix1;
                        prop.Prefix2 = propOld.Prefix2;
                        prop.Prefix3 = propOld.Prefix3;
                        prop.FirstMarkerSkew = propOld.FirstMarkerSkew;
                        prop.SecondMarkerSkew = propOld.SecondMarkerSkew;
                        prop.Overhang = propOld.Overhang;
                        prop.Suffix1 = propOld.Suffix1;
                        prop.Suffix2 = propOld.Suffix2;
                        prop.Suffix3 = propOld.Suffix3;
                        prop.AdditionalFractureOffsetFirst =
                            propOld.AdditionalFractureOffsetFirst;
                        prop.AdditionalFractureOffsetSecond =
                            propOld.AdditionalFractureOffsetSecond;
                        prop.OrientationMarkerNameFirst = propOld.OrientationMarkerNameFirst;
                        prop.OrientationMarkerNameSecond = propOld.OrientationMarkerNameSecond;

                        prop.OrientationMarkerOffsetFirst = propOld.OrientationMarkerOffsetFirst;
                        prop.OrientationMarkerOffsetSecond = propOld.OrientationMarkerOffsetSecond;

                        prop.OrientationMarkerPrefixFirst = propOld.OrientationMarkerPrefixFirst;
                        prop.OrientationMarkerPrefixSecond = propOld.OrientationMarkerPrefixSecond;

                        prop.OrientationMarkerSuffixFirst = propOld.OrientationMarkerSuffixFirst;
                        prop.OrientationMarkerSuffixSecond = propOld.OrientationMarkerSuffixSecond;

                        if (i < fAxesCount)
                        {
                            Data.AppendAxis(AxisOrientation.Radial, prop);
                        }
                        else
                        {
                            Data.AppendAxis(AxisOrientation.Polar, prop);
                        }
                    }

                    Data.isMainDimensionModified = mainDimensionOffsetIsModified;
                    Data.MainDimensionTextPoint = new Point3d(mainDimensionOffsetPtX, 
                        mainDimensionOffsetPtY, 0);

                    // The stored position ranges are assigned directly, not recomputed.
                    Data.FirstPositionStart = firstPositionStart;
                    Data.FirstPositionEnd = firstPositionEnd;
                    Data.SecondPositionStart = secondPositionStart;
                    Data.SecondPositionEnd = secondPositionEnd;
                    // A malformed style string makes the Guid constructor throw; an empty or
                    // unresolved style skips the style steps.
                    Guid guidOfstyle = new Guid(sVAId);
                    if (guidOfstyle != Guid.Empty)
                    {
                        if (this.BaseEntity.Database != null)
                        {
                            sty = StyleManager.Instance.UseStyle(this.BaseEntity.Database, guidOfstyle);
                        }

                        if (sty != null)
                        {
                            Style saStyle = null;
                            Guid gd = (sty as PolarGridPlanStyle).SeparateAxisStyleId;
                            if (gd != Guid.Empty)
                            {
                                if (BaseEntity.Database != null)
                                {
                                    saStyle = StyleManager.Instance.UseStyle(BaseEntity.Database, gd);
                                }
                                if (saStyle != null)
                                {
                                    Data.SetSeparateAxesStyle(BaseEntity, saStyle);
                                }
                                else
                                {
                                    Data.SetSeparateAxesStyle(BaseEntity, 
                                        StyleManager.GetDefaultStyle(typeof(SeparateAxis)));
                                }
                            }

                            // Only the separate axes at the front of the block receive the
                            // separate-axis style.
                            int count10 = 0;

                            foreach (ObjectId ii in btr)
                            {
                                if (count10 >= fAxesCount + sAxesCount)
                                    break;
                                Entity entity = (Entity)t.GetObject(ii, OpenMode.ForWrite);
                                SeparateAxis sa;
                                sa = new SeparateAxis(entity);
                                sa.Style = saStyle;
                                sa.SaveXProp();
                                count10++;
                            }
                        }
                    }

                    this.SaveXProp();
                    t.Commit();
                }

                #region Set resent style (Deprecated)
                // The plan style and text settings are applied in a second transaction, after the
                // rebuilt contents are committed.
                using (Transaction t2 = db.TransactionManager.StartTransaction())
                {
                    BlockReference br = (BlockReference)t2.GetObject(this._acadEnt.Id, OpenMode.ForWrite);
                    BlockTableRecord btr = (BlockTableRecord)t2.GetObject(br.BlockTableRecord,
                        OpenMode.ForWrite);

                    if (sty != null)
                    {
                        this.Style = sty;
                    }
                    this.DimensionStyle = dsId;
                    this.TextHeight = Math.Abs(dimension_text_height);
                    this.TextStyle = msId;

                    this.SaveXProp();

                    t2.Commit();
                }
                #endregion
            }
        }

        /// <summary>
        /// Dispatches on the stored format number; any value other than 0 or 256 leaves the entity
        /// unchanged here.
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
        }

        /// <summary>
        /// Class identity Guid, parsed from the shared string list on each call.
        /// </summary>
        public override Guid GetClassID()
        {
            return new Guid(List_of_Guids.PolarGridPlanGuid);
        }

        public override string EntityName
        {
            get { return Properties.Resources.PolarGridPlan; }
        }

        /// <summary>
        /// After the base snap points, adds endpoint snaps where polar axes cross radial arcs. Only
        /// interior polar axes (index 1 to count-2) and every radial axis except the outermost
        /// contribute. Example: 4 polar and 3 radial axes give 2 x 2 = 4 points. A plan with at
        /// most one axis of either kind adds none.
        /// </summary>
        public override void GetObjectSnapPoints(ObjectSnapModes snapMode,
            IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint,
            Matrix3d viewTransform, Point3dCollection snapPoints,
            IntegerCollection geometryIds)
        {
            Vector3d vecNormal = this.BaseEntity.GetPlane().Normal;
            Vector3d vecX = this.BaseEntity.GetPlane().GetCoordinateSystem().Xaxis.
                RotateBy(BaseEntity.Rotation, vecNormal);
            Vector3d vecY = this.BaseEntity.GetPlane().GetCoordinateSystem().Yaxis.
                RotateBy(BaseEntity.Rotation, vecNormal);

            double diameter, angle;
            Point3d insertPoint = this.InsertionPoint;
            Point3d pt = Point3d.Origin;
            base.GetObjectSnapPoints(snapMode, gsSelectionMark, pickPoint,
                lastPoint, viewTransform, snapPoints, geometryIds);

            if (snapMode == ObjectSnapModes.ModeEnd)
            {
                if (this.Data.GetAxisCount(AxisOrientation.Radial) <= 1) return;
                if (this.Data.GetAxisCount(AxisOrientation.Polar) <= 1) return;
                for (int i = 1; i < this.Data.GetAxisCount(AxisOrientation.Polar) - 1; i++)
                {
                    for (int j = 0; j < this.Data.GetAxisCount(AxisOrientation.Radial) - 1; j++)
                    {
                        angle = this.Data.GetAxis(AxisOrientation.Polar, i).Position * Math.PI / 180.0;
                        diameter = this.Data.GetAxis(AxisOrientation.Radial, j).Position;
                        // diameter holds a radial position, used as the distance from the
                        // insertion point along the polar angle.
                        pt = insertPoint + diameter * Math.Cos(angle) * vecX
                            + diameter * Math.Sin(angle) * vecY;
                        snapPoints.Add(pt);
                    }
                }
            }
        }

        /// <summary>
        /// Automatic dimension text positions are recomputed before the base writes the xdata, so
        /// the stored markers match the current axes. Style must implement IPolarGridPlanStyle or
        /// the cast throws.
        /// </summary>
        public override void SaveXProp()
        {
            IPolarGridPlanStyle style = (IPolarGridPlanStyle)Style;
            Data.RecalculateDimensionsPoints(style, OverallScale);
            base.SaveXProp();
        }

        #region The WorldDraw method
        /// <summary>
        /// Outside a drag the base drawing is used. During a drag a light preview is drawn from
        /// Data: an arc per radial axis between the first and last polar angles, overhang lines,
        /// marker circles with leaders and orientation markers, and a ray per polar axis with its
        /// markers. Each temporary entity is disposed right after it is drawn.
        /// </summary>
        public override bool WorldDraw(WorldDraw wd)
        {
            if (!wd.IsDragging)
            {
                return base.WorldDraw(wd);
            }

            IPolarGridPlanStyle style = Style as IPolarGridPlanStyle;
            // Falls back to the predefined separate-axis style so marker sizes are available even
            // when no style resolves.
            ISeparateAxisStyle saStyle = GetSAStyle();
            if (saStyle == null)
                saStyle = StyleManager.GetPredefinedStyle(typeof(SeparateAxis)) as ISeparateAxisStyle;

            Vector3d vecNormal = this.BaseEntity.GetPlane().Normal;
            Vector3d vecX = this.BaseEntity.GetPlane().GetCoordinateSystem().Xaxis.
                RotateBy(BaseEntity.Rotation, vecNormal);
            Vector3d vecY = this.BaseEntity.GetPlane().GetCoordinateSystem().Yaxis.
                RotateBy(BaseEntity.Rotation, vecNormal);

            double angleStart = Data.GetAxis(AxisOrientation.Polar, 0).Position * Math.PI / 180.0;
            // angleStart2 and angleFinish2 are the outward normals at the two ends: -90° from the
            // first polar axis and +90° from the last.
            double angleStart2 = -Math.PI / 2 + Data.GetAxis(AxisOrientation.Polar, 0).Position
                * Math.PI / 180.0;
            double angleFinish = Data.GetAxis(AxisOrientation.Polar, Data.GetAxisCount(
                AxisOrientation.Polar) - 1).Position * Math.PI / 180.0;
            double angleFinish2 = Math.PI / 2 + Data.GetAxis(AxisOrientation.Polar,
                Data.GetAxisCount(AxisOrientation.Polar) - 1).Position * Math.PI / 180.0;
            // maxDimensionDifference is the outermost radial radius, which is the length of every
            // polar ray in the preview.
            double maxDimensionDifference = Data.GetAxis(AxisOrientation.Radial, 
                Data.GetAxisCount(AxisOrientation.Radial) - 1).Position;
            Vector3d startDir = vecX * Math.Cos(angleStart2) + vecY * Math.Sin(angleStart2);
            Vector3d endDir = vecX * Math.Cos(angleFinish2) + vecY * Math.Sin(angleFinish2);

            for (int i = 0; i < Data.GetAxisCount(AxisOrientation.Radial); ++i)
            {
                AxisProps axis = Data.GetAxis(AxisOrientation.Radial, i);
                Point3d start = InsertionPoint + axis.Position * (vecX * Math.Cos(angleStart) +
                    vecY * Math.Sin(angleStart));
                Point3d end = InsertionPoint + axis.Position * (vecX * Math.Cos(angleFinish) +
                    vecY * Math.Sin(angleFinish));
                // BaseEntity.Rotation is added to the arc's angles. The arc is built from the
                // normal only, so its angles are measured from the unrotated axis of that plane,
                // while angleStart and angleFinish are relative to the rotated frame.
                Arc mark1 = new Arc(InsertionPoint, vecNormal, axis.Position, 
                    angleStart + BaseEntity.Rotation, angleFinish + BaseEntity.Rotation);
                mark1.WorldDraw(wd);
                mark1.Dispose();
                // Overhang lines follow the grip rules: only with markers on one end, and drawn
                // from the other end along its outward normal.
                if (Data.ShowMarkers == GridShowMarkersType.Start)
                {
                    Line overhang1 = new Line(end, end + axis.Overhang * endDir * OverallScale);
                    overhang1.WorldDraw(wd);
                    overhang1.Dispose();
                }
                if (Data.ShowMarkers == GridShowMarkersType.End)
                {
                    Line overhang1 = new Line(start, start + axis.Overhang * startDir * OverallScale);
                    overhang1.WorldDraw(wd);
                    overhang1.Dispose();
                }

                if (Data.ShowMarkers == GridShowMarkersType.Start || Data.ShowMarkers ==
                    GridShowMarkersType.Both)
                {
                    // Distance from the axis start to the first marker's center, in world units:
                    // fracture offset (plus dimension spacing on the dimension side), additional
                    // offset, marker offset and one radius.
                    double markerFirstOffset;
                    if (Data.ShowDimensions == GridShowDimensionsType.Start)
                    {
                        markerFirstOffset = (style.FractureOffset + style.DimensionOffset + style.DimensionStep +
                        axis.AdditionalFractureOffsetFirst + saStyle.MarkerOffset + saStyle.MarkerRadius) * OverallScale;
                    }
                    else
                    {
                        markerFirstOffset = (style.FractureOffset +
                        axis.AdditionalFractureOffsetFirst + saStyle.MarkerOffset + saStyle.MarkerRadius) * OverallScale;
                    }
                    double markerFirstSkew = axis.FirstMarkerSkew * OverallScale;

                    // startDir turned by +90° points along the first polar axis, so subtracting it
                    // times the skew slides the marker back along that axis, as the grips do.
                    Point3d point1 = start - startDir.RotateBy(Math.PI / 2, vecNormal) * markerFirstSkew
                        + startDir * markerFirstOffset;
                    Circle circle1 = new Circle(point1, vecNormal, saStyle.MarkerRadius * OverallScale);
                    circle1.WorldDraw(wd);
                    circle1.Dispose();
                    // A second circle is drawn for two or more markers and a third only when the
                    // count is exactly three; each is one diameter further out.
                    if (axis.NumberOfMarkers >= 2)
                    {
                        circle1 = new Circle(point1 + startDir * saStyle.MarkerRadius * OverallScale * 2,
                            vecNormal, saStyle.MarkerRadius * OverallScale);
                        circle1.WorldDraw(wd);
                        circle1.Dispose();
                    }
                    if (axis.NumberOfMarkers == 3)
                    {
                        circle1 = new Circle(point1 + startDir * saStyle.MarkerRadius * OverallScale * 4,
                            vecNormal, saStyle.MarkerRadius * OverallScale);
                        circle1.WorldDraw(wd);
                        circle1.Dispose();
                    }
                    // cp5 is the fracture point straight out from the axis start. The leader runs
                    // from the start to cp5, then toward the skewed marker, stopping one radius
                    // short of its center, on its rim.
                    Point3d cp5 = start + startDir * (markerFirstOffset -
                        (saStyle.MarkerOffset + saStyle.MarkerRadius) * OverallScale);
                    Vector3d dirP = cp5.GetVectorTo(point1);
                    Line line5 = new Line(start, cp5);
                    line5.WorldDraw(wd);
                    line5.Dispose();
                    line5 = new Line(cp5, cp5 + dirP.GetNormal() * (dirP.Length - saStyle.MarkerRadius * OverallScale));
                    line5.WorldDraw(wd);
                    line5.Dispose();

                    // Orientation marker: a circle beside the first marker, a diameter plus the
                    // offset away on the side given by the sign, joined to it by a line from rim
                    // to rim.
                    if (axis.OrientationMarkerOffsetFirst != 0)
                    {
                        Vector3d perpEnd = startDir.RotateBy(Math.PI / 2, vecNormal);
                        int sign = Math.Sign(axis.OrientationMarkerOffsetFirst);
                        double value = Math.Abs(axis.OrientationMarkerOffsetFirst) * OverallScale;
                        circle1 = new Circle(point1 + sign * perpEnd * (value + saStyle.MarkerRadius * 2 * OverallScale),
                            vecNormal, saStyle.MarkerRadius * OverallScale);
                        circle1.WorldDraw(wd);
                        circle1.Dispose();

                        Line line3 = new Line(point1 + perpEnd * sign * saStyle.MarkerRadius * OverallScale,
                            point1 + perpEnd * sign * (value + saStyle.MarkerRadius * OverallScale));
                        line3.WorldDraw(wd);
                        line3.Dispose();
                    }
                }

                // End-side markers mirror the start side, using the last polar axis,
                // SecondMarkerSkew and the End dimension side.
                if (Data.ShowMarkers == GridShowMarkersType.End || Data.ShowMarkers ==
                    GridShowMarkersType.Both)
                {
                    double markerSecondOffset;
                    if (Data.ShowDimensions == GridShowDimensionsType.End)
                    {
                        markerSecondOffset = (style.FractureOffset + style.DimensionOffset + style.DimensionStep +
                        axis.AdditionalFractureOffsetSecond + saStyle.MarkerOffset + saStyle.MarkerRadius) * OverallScale;
                    }
                    else
                    {
                        markerSecondOffset = (style.FractureOffset +
                        axis.AdditionalFractureOffsetSecond + saStyle.MarkerOffset + saStyle.MarkerRadius) * OverallScale;
                    }
                    double markersSecondSkew = axis.SecondMarkerSkew * OverallScale;

                    Point3d point2 = end - endDir.RotateBy(Math.PI / 2, vecNormal) * markersSecondSkew
                        + endDir * markerSecondOffset;
                    Circle circle2 = new Circle(point2, vecNormal, saStyle.MarkerRadius * OverallScale);
                    circle2.WorldDraw(wd);
                    circle2.Dispose();
                    if (axis.NumberOfMarkers >= 2)
                    {
                        circle2 = new Circle(point2 + endDir * saStyle.MarkerRadius * OverallScale * 2,
                            vecNormal, saStyle.MarkerRadius * OverallScale);
                        circle2.WorldDraw(wd);
                        circle2.Dispose();
                    }
                    if (axis.NumberOfMarkers == 3)
                    {
                        circle2 = new Circle(point2 + endDir * saStyle.MarkerRadius * OverallScale * 4,
                            vecNormal, saStyle.MarkerRadius * OverallScale);
                        circle2.WorldDraw(wd);
                        circle2.Dispose();
                    }

                    // cp6 is the end-side fracture point; the leader bends there toward the skewed
                    // end marker and stops at its rim.
                    Point3d cp6 = end + endDir * (markerSecondOffset -
                        (saStyle.MarkerOffset + saStyle.MarkerRadius) * OverallScale);
                    Vector3d dirP2 = cp6.GetVectorTo(point2);
                    Line line6 = new Line(end, cp6);
                    line6.WorldDraw(wd);
                    line6.Dispose();
                    line6 = new Line(cp6, cp6 + dirP2.GetNormal() * (dirP2.Length- saStyle.MarkerRadius * OverallScale));
                    line6.WorldDraw(wd);
                    line6.Dispose();

                    if (axis.OrientationMarkerOffsetSecond != 0)
                    {
                        Vector3d perpEnd = endDir.RotateBy(Math.PI / 2, vecNormal);
                        int sign = Math.Sign(axis.OrientationMarkerOffsetSecond);
                        double value = Math.Abs(axis.OrientationMarkerOffsetSecond) * OverallScale;
                        circle2 = new Circle(point2 + sign * perpEnd * (value + saStyle.MarkerRadius * 2 * OverallScale),
                            vecNormal, saStyle.MarkerRadius * OverallScale);
                        circle2.WorldDraw(wd);
                        circle2.Dispose();

                        Line line3 = new Line(point2 + perpEnd * sign * saStyle.MarkerRadius * OverallScale,
                            point2 + perpEnd * sign * (value + saStyle.MarkerRadius * OverallScale));
                        line3.WorldDraw(wd);
                        line3.Dispose();
                    }
                }
            }

            // Each polar axis is drawn as a ray from the insertion point to the outermost radius.
            // Its marker offset always includes the full dimension spacing because angular
            // dimensions lie beyond the outermost arc.
            Point3d cp = InsertionPoint;
            for (int i = 0; i < Data.GetAxisCount(AxisOrientation.Polar); ++i)
            {
                AxisProps axis = Data.GetAxis(AxisOrientation.Polar, i);
                double angle = axis.Position * Math.PI / 180.0;
                Vector3d dir = vecX * Math.Cos(angle) + vecY * Math.Sin(angle);
                Point3d end = InsertionPoint + maxDimensionDifference * dir;
                Line line2 = new Line(cp, end);
                line2.WorldDraw(wd);
                line2.Dispose();

                double markerOffset = (style.DimensionOffset + style.DimensionStep +
                    style.FractureOffset + axis.AdditionalFractureOffsetSecond + saStyle.MarkerOffset + saStyle.MarkerRadius)
                    * OverallScale;
                double markerSkew = axis.SecondMarkerSkew * OverallScale;

                // The marker is moved by SecondMarkerSkew against the +90° direction, matching the
                // -90° skew direction of the polar grips.
                Point3d point = end + markerOffset * dir - markerSkew * dir.RotateBy(Math.PI / 2, vecNormal);
                Circle circle = new Circle(point, vecNormal, saStyle.MarkerRadius * OverallScale);
                circle.WorldDraw(wd);
                circle.Dispose();
                if (axis.NumberOfMarkers >= 2)
                {
                    circle = new Circle(point + dir * saStyle.MarkerRadius * OverallScale * 2,
                        vecNormal, saStyle.MarkerRadius * OverallScale);
                    circle.WorldDraw(wd);
                    circle.Dispose();
                }
                if (axis.NumberOfMarkers == 3)
                {
                    circle = new Circle(point + dir * saStyle.MarkerRadius * OverallScale * 4,
                        vecNormal, saStyle.MarkerRadius * OverallScale);
                    circle.WorldDraw(wd);
                    circle.Dispose();
                }


                // The leader bends at the fracture point cp1 on the ray, then runs toward the
                // skewed marker and stops at its rim.
                Point3d cp1 = end + dir * (markerOffset - (saStyle.MarkerOffset + saStyle.MarkerRadius) * OverallScale);
                Vector3d dir1 = cp1.GetVectorTo(point);
                Line line7 = new Line(end, cp1);
                line7.WorldDraw(wd);
                line7.Dispose();
                line7 = new Line(cp1, cp1 + dir1.GetNormal() * (dir1.Length - saStyle.MarkerRadius * OverallScale));
                line7.WorldDraw(wd);
                line7.Dispose();

                // As with radial axes, the orientation marker and its connecting line appear only
                // for a non-zero offset.
                if (axis.OrientationMarkerOffsetSecond != 0)
                {
                    Vector3d perpEnd = dir.RotateBy(Math.PI / 2, vecNormal);
                    int sign = Math.Sign(axis.OrientationMarkerOffsetSecond);
                    double value = Math.Abs(axis.OrientationMarkerOffsetSecond) * OverallScale;
                    circle = new Circle(point + sign * perpEnd * (value + saStyle.MarkerRadius * 2 * OverallScale),
                        vecNormal, saStyle.MarkerRadius * OverallScale);
                    circle.WorldDraw(wd);
                    circle.Dispose();

                    Line line3 = new Line(point + perpEnd * sign * saStyle.MarkerRadius * OverallScale,
                        point + perpEnd * sign * (value + saStyle.MarkerRadius * OverallScale));
                    line3.WorldDraw(wd);
                    line3.Dispose();
                }
            }

            // Returning true reports that the drawing is complete in WorldDraw, so no
            // viewport-specific drawing is requested.
            return true;
        }
        #endregion
        #region TransformBy method
        /// <summary>
        /// Applies the transform to the entity, then resets the block's scale factors to 1 and puts
        /// the matrix's uniform scale into the plan data. Axis radii and text markers grow while
        /// OverallScale stays the same. Example: a scale of 2 turns radii 3000 and 6000 into 6000
        /// and 12000; polar angles do not change.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            base.TransformBy(transform);
            this.BaseEntity.ScaleFactors = new Scale3d(1, 1, 1);
            // Math.Abs keeps the factor positive before it multiplies radii.
            double scaleX = Math.Abs(transform.GetScale());
            IPolarGridPlanStyle style = Style as IPolarGridPlanStyle;

            Data.Scale(scaleX);
            Data.RecalculateDimensionsPoints(style, OverallScale);
            Data.MapToBlock(BaseEntity, OverallScale);

            this.SaveXProp();
        }
        #endregion
        /// <summary>
        /// Creates a PolarGridPlanData over BinaryBuffer on first access. On every access it then
        /// calls OnProperty and copies the current ShowMarkers and ShowDimensions into it, so code
        /// reading Data.ShowMarkers always sees values derived from MarkersDimensions.
        /// </summary>
        public PolarGridPlanData Data
        {
            get
            {
                if (_dt == null)
                {
                    _dt = new PolarGridPlanData(BinaryBuffer);
                }
                OnProperty();
                UpdateMarkersDimensionsData();
                return _dt;
            }
        }
        /// <summary>
        /// Typed view of the plan's binary buffer with the polar-specific dimension logic. It gives
        /// how many dimensions exist, places their texts and scales the axis data, and it writes
        /// the axes and dimensions into the block.
        /// </summary>
        public class PolarGridPlanData : GridPlan.GridPlanData
        {
            public PolarGridPlanData(byte[] buffer) : base(buffer)
            {
            }

            /// <summary>
            /// Dimension count per orientation, which matches what InitBlockWithDimensions creates.
            /// Polar gives 0 for at most one axis and 1 for two. Above that it gives one per axis:
            /// one per adjacent pair plus an overall dimension from the first axis to the last.
            /// Radial gives one per axis plus the main dimension once there are two or more.
            /// Example: 3 radial axes give 4 and 3 polar axes give 3.
            /// </summary>
            public short GetDimensionsCount(AxisOrientation orient)
            {
                if (orient == AxisOrientation.Polar)
                {
                    short cp = GetAxisCount(AxisOrientation.Polar);
                    if (cp <= 1) return 0;
                    if (cp == 2) return 1;
                    return GetAxisCount(AxisOrientation.Polar);
                }
                else
                {
                    short cr = GetAxisCount(AxisOrientation.Radial);
                    if (cr <= 0) return 0;
                    if (cr == 1) return 1;
                    return (short)(GetAxisCount(AxisOrientation.Radial) + 1);
                }
            }

            // Function for initializing dimensions data inside a Transaction
            public static void InitBlockWithDimensions(Transaction tr, BlockTableRecord btr, int fAxesCount, int sAxesCount,
                Plane plane)
            {
                // At most 50 axes of each kind get dimensions; larger counts are clamped before
                // anything is created.
                if (fAxesCount > 50) fAxesCount = 50;
                if (sAxesCount > 50) sAxesCount = 50;
                Point3d initPoint = Point3d.Origin;

                // Add radial dimensions
                for (int i = 0; i < fAxesCount; i++)
                {
                    // Dimensions start with zero-size placeholder geometry at the origin;
                    // MapToBlock sets their real points later.
                    RotatedDimension dim = new RotatedDimension(0, initPoint, initPoint, initPoint,
                        String.Empty, ObjectId.Null);
                    dim.SetDatabaseDefaults();

                    // All dimension normals are equal to given
                    dim.Normal = plane.Normal;
                    btr.AppendEntity(dim);
                    tr.AddNewlyCreatedDBObject(dim, true);
                }

                // The main dimension is appended after the per-axis radial dimensions, so it is
                // the last radial dimension in block order, which is where MapToBlock looks for
                // it.
                if (fAxesCount >= 2) // Main dimension
                {
                    RotatedDimension dim = new RotatedDimension(0, initPoint, initPoint, initPoint,
                        String.Empty, ObjectId.Null);
                    dim.SetDatabaseDefaults();

                    // All dimension normals are equal to given
                    dim.Normal = plane.Normal;
                    btr.AppendEntity(dim);
                    tr.AddNewlyCreatedDBObject(dim, true);
                }

                // Add polar dimensions
                if (sAxesCount > 2)
                {
                    // More than two polar axes get one angular dimension each, exactly two get a
                    // single one, and fewer get none.
                    for (int i = 0; i < sAxesCount; i++)
                    {
                        Point3AngularDimension point = new Point3AngularDimension(initPoint, initPoint, initPoint,
                            initPoint, String.Empty, ObjectId.Null);
                        point.SetDatabaseDefaults();
                        point.Normal = plane.Normal;
                        btr.AppendEntity(point);
                        tr.AddNewlyCreatedDBObject(point, true);
                    }
                }
                else
                {
                    if (sAxesCount == 2)
                    {
                        Point3AngularDimension point = new Point3AngularDimension(initPoint, initPoint, initPoint,
                            initPoint, String.Empty, ObjectId.Null);
                        point.SetDatabaseDefaults();
                        point.Normal = plane.Normal;
                        btr.AppendEntity(point);
                        tr.AddNewlyCreatedDBObject(point, true);
                    }
                }
            }


            /// <summary>
            /// Пересчитывает положения текстов размерностей
            /// </summary>
            public void RecalculateDimensionsPoints(IPolarGridPlanStyle style, double scale)
            {
                // Text positions are in the plan's local unrotated frame with the insertion point
                // at the origin; the block reference's rotation is not applied here. xi runs along
                // the polar axis that carries the radial dimensions (the first with Start, the
                // last with End) and yi along its outward normal.
                double angle1, angle2;

                if (ShowDimensions == GridShowDimensionsType.Start)
                {
                    angle1 = GetAxis(AxisOrientation.Polar, 0).Position * Math.PI / 180.0;
                    angle2 = angle1 - Math.PI / 2;
                }
                else
                {
                    angle1 = GetAxis(AxisOrientation.Polar, GetAxisCount(
                        AxisOrientation.Polar) - 1).Position * Math.PI / 180.0;
                    angle2 = angle1 + Math.PI / 2;
                }

                Vector3d xi = new Vector3d(Math.Cos(angle1), Math.Sin(angle1), 0);
                Vector3d yi = new Vector3d(Math.Cos(angle2), Math.Sin(angle2), 0);

                Point3d localInsertionPoint = new Point3d(0, 0, 0);

                // Each radial text sits halfway between the previous radius, or the center for
                // axis 0, and this one, moved DimensionOffset*scale along yi. Texts that were
                // dragged are skipped. Example: radii 3000 and 6000, first polar axis at 0°,
                // DimensionOffset 8 and scale 100 put axis 1's text at (4500, -800).
                for (int i = 0; i < GetAxisCount(AxisOrientation.Radial); ++i)
                {
                    AxisProps axisProps = GetAxis(AxisOrientation.Radial, i);
                    if (axisProps.DimIsModified == true)
                    {
                        continue;
                    }
                    if (i == 0)
                    {
                        axisProps.DimXTextMarker = localInsertionPoint.X +
                            axisProps.Position / 2 * xi.X
                            + style.DimensionOffset * scale * yi.X;
                        axisProps.DimYTextMarker = localInsertionPoint.Y +
                            axisProps.Position / 2 * xi.Y
                            + style.DimensionOffset * scale * yi.Y;
                    }
                    else
                    {
                        AxisProps prev = GetAxis(AxisOrientation.Radial, i - 1);
                        axisProps.DimXTextMarker = localInsertionPoint.X +
                            ((prev.Position + axisProps.Position) / 2) * xi.X
                            + style.DimensionOffset * scale * yi.X;
                        axisProps.DimYTextMarker = localInsertionPoint.Y +
                            (prev.Position + axisProps.Position) / 2 * xi.Y
                            + style.DimensionOffset * scale * yi.Y;
                    }
                    SetAxis(AxisOrientation.Radial, i, axisProps);
                }

                #region Calculate Main Dimension Text Position
                // The main dimension text goes one DimensionStep further out than the per-axis
                // texts, halfway between a freshly constructed AxisProps' position and the
                // outermost radius, unless it was moved by hand.
                if (!_isMainDimModified
                    && GetAxisCount(AxisOrientation.Radial) > 1)
                {
                    AxisProps start0 = new AxisProps();
                    AxisProps end0 = GetAxis(AxisOrientation.Radial,
                        GetAxisCount(AxisOrientation.Radial) - 1);

                    Point3d textPoint0 = localInsertionPoint + (start0.Position + end0.Position) / 2 * xi +
                        (style.DimensionOffset + style.DimensionStep) * scale * yi;

                    _mainDimXTextMarker = textPoint0.X;
                    _mainDimYTextMarker = textPoint0.Y;
                }
                #endregion

                for (int i = 0; i < GetAxisCount(AxisOrientation.Polar); ++i)
                {
                    AxisProps axisProps = GetAxis(AxisOrientation.Polar, i);
                    AxisProps axisRLast = GetAxis(AxisOrientation.Radial,
                        GetAxisCount(AxisOrientation.Radial) - 1);
                    if (axisProps.DimIsModified == true)
                    {
                        continue;
                    }

                    // Each polar text goes on the bisector of its sector at the outermost radius
                    // plus DimensionOffset*scale. The later angle is unwrapped by whole turns so
                    // the bisector lies inside the counterclockwise sector. Example: axes at 350°
                    // and 10° make 10° into 370°, giving a bisector at 360°.
                    if (i >= 1)
                    {
                        double angle0 = GetAxis(AxisOrientation.Polar, i - 1).Position * Math.PI / 180.0;
                        double angle = GetAxis(AxisOrientation.Polar, i).Position * Math.PI / 180.0;
                        while (angle0 > angle)
                        {
                            angle += 2 * Math.PI;
                        }

                        double middleAngle = (angle + angle0)/2.0;

                        double diameter = axisRLast.Position;
                        axisProps.DimXTextMarker = localInsertionPoint.X +
                            (axisRLast.Position + style.DimensionOffset * scale) * Math.Cos(middleAngle);
                        axisProps.DimYTextMarker = localInsertionPoint.Y +
                            (axisRLast.Position + style.DimensionOffset * scale) * Math.Sin(middleAngle);

                        SetAxis(AxisOrientation.Polar, i, axisProps);
                    }
                    else
                    {
                        // Axis 0's text labels the overall span from the first axis to the last.
                        // It goes on their bisector, with the last angle unwrapped past the first,
                        // one DimensionStep further out.
                        if (GetAxisCount(AxisOrientation.Polar) >= 2)
                        {
                            double angle0 = GetAxis(AxisOrientation.Polar, 
                                GetAxisCount(AxisOrientation.Polar) - 1).Position * Math.PI / 180.0;
                            double angle = GetAxis(AxisOrientation.Polar, 0).Position * Math.PI / 180.0;
                            while (angle > angle0)
                            {
                                angle0 += 2 * Math.PI;
                            }

                            double middleAngle = (angle + angle0) / 2.0;

                            double diameter = axisRLast.Position;
                            axisProps.DimXTextMarker = localInsertionPoint.X +
                                (axisRLast.Position + (style.DimensionOffset + style.DimensionStep) 
                                * scale) * Math.Cos(middleAngle);
                            axisProps.DimYTextMarker = localInsertionPoint.Y +
                                (axisRLast.Position + (style.DimensionOffset + style.DimensionStep)
                                * scale) * Math.Sin(middleAngle);

                            SetAxis(AxisOrientation.Polar, i, axisProps);
                        }
                    }
                }
            }

            // Масштабирует положения осей и текстов размеров
            public void Scale(double s)
            {
                // Scales radial radii and every stored text position by s. Polar positions are
                // angles and are left unchanged.
                for (int i = 0; i < GetAxisCount(AxisOrientation.Radial); i++)
                {
                    AxisProps axisProps = GetAxis(AxisOrientation.Radial, i);
                    axisProps.Position *= s;
                    axisProps.DimXTextMarker *= s;
                    axisProps.DimYTextMarker *= s;
                    SetAxis(AxisOrientation.Radial, i, axisProps);
                }

                for (int i = 0; i < GetAxisCount(AxisOrientation.Polar); i++)
                {
                    AxisProps axisProps = GetAxis(AxisOrientation.Polar, i);
                    axisProps.DimXTextMarker *= s;
                    axisProps.DimYTextMarker *= s;
                    SetAxis(AxisOrientation.Polar, i, axisProps);
                }
            }

            // Fill the block btr with dimensions and separate axes and update this plan properties stored in xdata
            public void MapToBlock(BlockReference br, double currentScale)
            {
                // A new PolarGridPlan around br provides the plan style, and dimension points are
                // recomputed before any entity is updated.
                PolarGridPlan pgPlan = new PolarGridPlan(br);
                IPolarGridPlanStyle style = pgPlan.Style as IPolarGridPlanStyle;

                this.RecalculateDimensionsPoints(style, currentScale);

                Database db = br.BlockTableRecord.Database;

                // The block definition is opened in an OpenCloseTransaction; if opening it fails,
                // the method returns without changes.
                using (OpenCloseTransaction trans = new OpenCloseTransaction())
                {
                    BlockTableRecord btr = null;
                    try
                    {
                        btr = (BlockTableRecord)trans.GetObject(br.BlockTableRecord, OpenMode.ForRead);
                    }
                    catch
                    {
                        return;
                    }

                    // count indexes block entities in order. The first radial-plus-polar entities
                    // are separate axes, radial first; then come the radial dimensions ending with
                    // the main one, then the angular dimensions. This must match the order
                    // InitBlockWithAxes and InitBlockWithDimensions create.
                    int count = 0; // Entities counter

                    double angle, angle1;
                    // Same frame choice as RecalculateDimensionsPoints: radial dimensions lie
                    // along the first polar axis with Start and along the last with End.
                    if (ShowDimensions == GridShowDimensionsType.Start)
                    {
                        angle = GetAxis(AxisOrientation.Polar, 0).Position * Math.PI / 180.0;
                        angle1 = angle - Math.PI / 2;
                    }
                    else
                    {
                        angle = GetAxis(AxisOrientation.Polar, GetAxisCount(
                            AxisOrientation.Polar) - 1).Position * Math.PI / 180.0;
                        angle1 = angle + Math.PI / 2;
                    }

                    Vector3d xi = new Vector3d(Math.Cos(angle), Math.Sin(angle), 0);
                    Vector3d yi = new Vector3d(Math.Cos(angle1), Math.Sin(angle1), 0);

                    foreach (ObjectId id in btr)
                    {
                        if (count >= GetAxisCount(AxisOrientation.Radial) + GetAxisCount(AxisOrientation.Polar))
                        {
                            // countOfObj is the index among the dimension entities: below
                            // GetDimensionsCount(Radial) it is a radial dimension, otherwise an
                            // angular one.
                            int countOfObj = count - (GetAxisCount(AxisOrientation.Radial)
                                + GetAxisCount(AxisOrientation.Polar));
                            Entity entity = (Entity)trans.GetObject(id, OpenMode.ForWrite);

                            if (countOfObj < GetDimensionsCount(AxisOrientation.Radial))
                            {
                                RotatedDimension rDim = (RotatedDimension)entity;
                                // Dimscale is set from currentScale only when the dimension's
                                // annotative state is not NotApplicable.
                                if (rDim.Annotative != AnnotativeStates.NotApplicable)
                                {
                                    rDim.Dimscale = currentScale;
                                }
                                AxisProps rAxisProps;

                                // The last radial dimension is the main one, from the center to
                                // the outermost radius, one DimensionStep further out. Example: 3
                                // radial axes give 4 radial dimensions, and countOfObj 3 is the
                                // main one.
                                if (GetAxisCount(AxisOrientation.Radial) > 1 
                                    && countOfObj == GetDimensionsCount(AxisOrientation.Radial) - 1)
                                {
                                    // The case of the main dimension
                                    AxisProps rAxisProps1
                                        = GetAxis(AxisOrientation.Radial, GetAxisCount(AxisOrientation.Radial) - 1);
                                    Point3d point1 = new Point3d(0, 0, 0);
                                    Point3d point2 = point1 + xi * rAxisProps1.Position +
                                        yi * (style.DimensionOffset + style.DimensionStep) * currentScale;

                                    rDim.XLine1Point = point1;
                                    rDim.XLine2Point = point2;
                                    rDim.DimLinePoint = point2;

                                    rDim.TextPosition = new Point3d(_mainDimXTextMarker, 
                                        _mainDimYTextMarker, 0);
                                }
                                else
                                {
                                    // Get the radial axis number
                                    if (countOfObj == 0)
                                    {
                                        // Radial dimension 0 spans from the center to axis 0.
                                        // Dimension k spans axes k-1 and k. All are measured along
                                        // xi at DimensionOffset out, with the text at the axis'
                                        // stored marker.
                                        rAxisProps = GetAxis(AxisOrientation.Radial, 0);
                                        Point3d point1 = new Point3d(0, 0, 0);
                                        Point3d point2 = point1 + xi * rAxisProps.Position +
                                            yi * style.DimensionOffset * currentScale;

                                        rDim.XLine1Point = point1;
                                        rDim.XLine2Point = point2;
                                        rDim.DimLinePoint = point2;

                                        rDim.TextPosition = new Point3d(rAxisProps.DimXTextMarker,
                                            rAxisProps.DimYTextMarker, 0);
                                    }
                                    else
                                    {
                                        rAxisProps = GetAxis(AxisOrientation.Radial,
                                            countOfObj );
                                        AxisProps rAxisProps1 = GetAxis(AxisOrientation.Radial,
                                            countOfObj - 1);
                                        Point3d point1 = new Point3d(0, 0, 0) + xi * rAxisProps.Position +
                                            yi * style.DimensionOffset * currentScale;
                                        Point3d point2 = new Point3d(0, 0, 0) + xi * rAxisProps1.Position +
                                            yi * style.DimensionOffset * currentScale;

                                        rDim.XLine1Point = point1;
                                        rDim.XLine2Point = point2;
                                        rDim.DimLinePoint = point1;

                                        rDim.TextPosition = new Point3d(rAxisProps.DimXTextMarker,
                                            rAxisProps.DimYTextMarker, 0);
                                    }
                                }
                                // Rotation aligns the measurement with xi. SetPropertiesFrom
                                // copies the block reference's general entity properties onto the
                                // dimension.
                                rDim.Rotation = angle;
                                rDim.RecomputeDimensionBlock(true);
                                rDim.SetPropertiesFrom(br);
                            }
                            else
                            {
                                Point3AngularDimension aDim = (Point3AngularDimension)entity;
                                if (aDim.Annotative != AnnotativeStates.NotApplicable)
                                {
                                    aDim.Dimscale = currentScale;
                                }
                                AxisProps aAxisProps, aAxisProps1;
                                // coa is the angular dimension index, which is also the polar axis
                                // index that owns its text.
                                int coa = countOfObj - GetDimensionsCount(AxisOrientation.Radial);
                                aAxisProps1 = GetAxis(AxisOrientation.Polar, coa);
                                if (GetAxisCount(AxisOrientation.Polar) > 2)
                                {
                                    // With more than two axes, angular dimension 0 spans from axis
                                    // 0 to the last axis, one DimensionStep further out. Dimension
                                    // k spans axes k-1 to k at DimensionOffset. The end angle is
                                    // unwrapped by whole turns so the arc through ArcPoint runs
                                    // counterclockwise. Example: 300° and 60° become 300° and
                                    // 420°, with ArcPoint at 360°.
                                    if (coa == 0)
                                    {
                                        aAxisProps = GetAxis(AxisOrientation.Polar,
                                            GetAxisCount(AxisOrientation.Polar) - 1);
                                        aDim.CenterPoint = new Point3d(0, 0, 0);
                                        double dimensionOffset = GetAxis(AxisOrientation.Radial,
                                            GetAxisCount(AxisOrientation.Radial) - 1).Position +
                                            (style.DimensionOffset + style.DimensionStep) * currentScale;
                                        double angle0 = aAxisProps1.Position * Math.PI / 180.0;
                                        double angle00 = aAxisProps.Position * Math.PI / 180.0;
                                        while (angle0 > angle00)
                                        {
                                            angle00 += 2 * Math.PI;
                                        }
                                        aDim.XLine1Point = new Point3d((dimensionOffset) * Math.Cos(angle0),
                                                (dimensionOffset) * Math.Sin(angle0), 0);
                                        aDim.XLine2Point = new Point3d((dimensionOffset) * Math.Cos(angle00),
                                                (dimensionOffset) * Math.Sin(angle00), 0);
                                        aDim.ArcPoint = new Point3d((dimensionOffset) * Math.Cos(
                                                (angle0 + angle00) / 2.0),
                                                (dimensionOffset) * Math.Sin((angle0 + angle00) / 2.0), 0);

                                        // The text position is assigned only when the user moved
                                        // it; otherwise TextPosition is not set here.
                                        if (aAxisProps1.DimIsModified)
                                        {
                                            aDim.TextPosition = new Point3d(aAxisProps1.DimXTextMarker,
                                                aAxisProps1.DimYTextMarker, 0);
                                        }

                                        aDim.RecomputeDimensionBlock(true);
                                        aDim.SetPropertiesFrom(br);
                                    }
                                    else
                                    {
                                        aAxisProps = GetAxis(AxisOrientation.Polar, coa - 1);

                                        aDim.CenterPoint = new Point3d(0, 0, 0);
                                        double dimensionOffset = GetAxis(AxisOrientation.Radial,
                                            GetAxisCount(AxisOrientation.Radial) - 1).Position +
                                            (style.DimensionOffset) * currentScale;
                                        double angle0 = aAxisProps.Position * Math.PI / 180.0;
                                        double angle00 = aAxisProps1.Position * Math.PI / 180.0;
                                        while (angle0 > angle00)
                                        {
                                            angle00 += 2 * Math.PI;
                                        }
                                        aDim.XLine1Point = new Point3d((dimensionOffset) * Math.Cos(angle0),
                                                (dimensionOffset) * Math.Sin(angle0), 0);
                                        aDim.XLine2Point = new Point3d((dimensionOffset) * Math.Cos(angle00),
                                                (dimensionOffset) * Math.Sin(angle00), 0);
                                        aDim.ArcPoint = new Point3d((dimensionOffset) * Math.Cos(
                                                (angle0 + angle00) / 2.0),
                                                (dimensionOffset) * Math.Sin((angle0 + angle00) / 2.0), 0);

                                        if (aAxisProps1.DimIsModified)
                                        {
                                            aDim.TextPosition = new Point3d(aAxisProps1.DimXTextMarker,
                                                aAxisProps1.DimYTextMarker, 0);
                                        }

                                        aDim.RecomputeDimensionBlock(true);
                                        aDim.SetPropertiesFrom(br);
                                    }
                                }
                                else
                                {
                                    // Exactly two axes: one dimension from axis 0 to axis 1 at
                                    // DimensionOffset, taking its text from axis 1 when that was
                                    // moved.
                                    if (GetAxisCount(AxisOrientation.Polar) == 2)
                                    {
                                        aAxisProps = GetAxis(AxisOrientation.Polar,
                                            1);
                                        aDim.CenterPoint = new Point3d(0, 0, 0);
                                        double dimensionOffset = GetAxis(AxisOrientation.Radial,
                                            GetAxisCount(AxisOrientation.Radial) - 1).Position +
                                            (style.DimensionOffset) * currentScale;
                                        double angle0 = aAxisProps1.Position * Math.PI / 180.0;
                                        double angle00 = aAxisProps.Position * Math.PI / 180.0;
                                        while (angle0 > angle00)
                                        {
                                            angle00 += 2 * Math.PI;
                                        }
                                        aDim.XLine1Point = new Point3d((dimensionOffset) * Math.Cos(angle0),
                                                (dimensionOffset) * Math.Sin(angle0), 0);
                                        aDim.XLine2Point = new Point3d((dimensionOffset) * Math.Cos(angle00),
                                                (dimensionOffset) * Math.Sin(angle00), 0);
                                        aDim.ArcPoint = new Point3d((dimensionOffset) * Math.Cos(
                                                (angle0 + angle00) / 2.0), 
                                                (dimensionOffset) * Math.Sin((angle0 + angle00) / 2.0), 0);
                                        if (aAxisProps.DimIsModified)
                                        {
                                            aDim.TextPosition = new Point3d(aAxisProps.DimXTextMarker,
                                                aAxisProps.DimYTextMarker, 0);
                                        }
                                        aDim.RecomputeDimensionBlock(true);
                                        aDim.SetPropertiesFrom(br);
                                    }
                                }
                            }
                        }
                        else // Separate axis
                        {
                            // Separate-axis entity: wrapped as a SeparateAxis, given the current
                            // scale and the block's properties, filled from its axis record, then
                            // flagged IsInGrid and saved.
                            Entity entity = (Entity)trans.GetObject(id, OpenMode.ForWrite);
                            SeparateAxis sa;
                            sa = new SeparateAxis(entity);
                            sa.OverallScale = currentScale;
                            entity.SetPropertiesFrom(br);

                            ISeparateAxisStyle saStyleT = sa.Style as ISeparateAxisStyle;
                            if (saStyleT == null)
                                saStyleT = StyleManager.GetDefaultStyle(typeof(SeparateAxis)) as ISeparateAxisStyle;

                            AxisProps axisProps;

                            // Separate axis position:
                            double angleStart = GetAxis(AxisOrientation.Polar, 0).Position * Math.PI / 180.0;
                            double angleFinish = GetAxis(AxisOrientation.Polar, 
                                GetAxisCount(AxisOrientation.Polar) - 1).Position * Math.PI / 180.0;
                            // angleFinish is unwrapped past angleStart so the sweep angleFinish -
                            // angleStart is the counterclockwise arc between the first and last
                            // polar axes.
                            while (angleStart > angleFinish)
                            {
                                angleFinish += 2 * Math.PI;
                            }

                            // Radial axis: an arc at the axis radius from the first polar axis to
                            // the last.
                            if (count < GetAxisCount(AxisOrientation.Radial))
                            {
                                axisProps = GetAxis(AxisOrientation.Radial, count);

                                sa.FirstPoint = new Point3d(axisProps.Position *
                                        Math.Cos(angleStart), axisProps.Position * 
                                        Math.Sin(angleStart), 0);
                                sa.SecondPoint = new Point3d(axisProps.Position * 
                                    Math.Cos(angleFinish), axisProps.Position * 
                                    Math.Sin(angleFinish), 0);
                                sa.MarkerFirstSkew = axisProps.FirstMarkerSkew;
                                sa.MarkerSecondSkew = axisProps.SecondMarkerSkew;
                                // The fracture on the dimension side includes the dimension offset
                                // and step so markers clear the dimensions. These offsets are
                                // given unscaled while the separate axis carries OverallScale.
                                switch (ShowDimensions)
                                {
                                    case GridShowDimensionsType.Start:
                                        sa.FirstFractureOffset = style.FractureOffset
                                            + style.DimensionStep + style.DimensionOffset
                                            + axisProps.AdditionalFractureOffsetFirst;
                                        sa.SecondFractureOffset = style.FractureOffset
                                            + axisProps.AdditionalFractureOffsetSecond;
                                        break;
                                    case GridShowDimensionsType.End:
                                        sa.SecondFractureOffset = style.FractureOffset
                                            + style.DimensionStep + style.DimensionOffset
                                            + axisProps.AdditionalFractureOffsetSecond;
                                        sa.FirstFractureOffset = style.FractureOffset
                                            + axisProps.AdditionalFractureOffsetFirst;
                                        break;
                                    default:
                                        break;
                                }
                                // Bulge of the arc is the tangent of a quarter of the sweep.
                                // Example: a 90° sweep gives tan 22.5°, about 0.414, and a 180°
                                // sweep gives 1.
                                sa.Bulge = Math.Tan((angleFinish - angleStart) / 4.0);
                                sa.Overhang = axisProps.Overhang;
                                sa.OrientationMarkerOffsetFirst = axisProps.OrientationMarkerOffsetFirst;
                                sa.OrientationMarkerPrefixFirst = axisProps.OrientationMarkerPrefixFirst;
                                sa.OrientationMarkerNameFirst = axisProps.OrientationMarkerNameFirst;
                                sa.OrientationMarkerSuffixFirst = axisProps.OrientationMarkerSuffixFirst;

                                sa.OrientationMarkerOffsetSecond = axisProps.OrientationMarkerOffsetSecond;
                                sa.OrientationMarkerPrefixSecond = axisProps.OrientationMarkerPrefixSecond;
                                sa.OrientationMarkerNameSecond = axisProps.OrientationMarkerNameSecond;
                                sa.OrientationMarkerSuffixSecond = axisProps.OrientationMarkerSuffixSecond;

                                sa.NumberOfMarkers = axisProps.NumberOfMarkers;
                                sa.MarkerDecoration1 = axisProps.MarkerType1;
                                sa.MarkerDecoration2 = axisProps.MarkerType2;
                                sa.MarkerDecoration3 = axisProps.MarkerType3;
                                sa.MarkerDecorationOrientation1 = axisProps.MarkerTypeOrientation1;
                                sa.MarkerDecorationOrientation2 = axisProps.MarkerTypeOrientation2;

                                // The grid's marker mode maps one to one onto the separate axis'
                                // own mode.
                                switch (ShowMarkers)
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
                                    default:
                                        break;
                                }
                                sa.AxisPrefix1 = axisProps.Prefix1;
                                // Any exception from setting a name is swallowed so the suffix and
                                // the remaining names are still copied.
                                try
                                {
                                    sa.AxisName1 = axisProps.Name1;
                                }
                                catch
                                {
                                }
                                sa.AxisSuffix1 = axisProps.Suffix1;

                                sa.AxisPrefix2 = axisProps.Prefix2;
                                try
                                {
                                    sa.AxisName2 = axisProps.Name2;
                                }
                                catch
                                {
                                }
                                sa.AxisSuffix2 = axisProps.Suffix2;

                                sa.AxisPrefix3 = axisProps.Prefix3;
                                try
                                {
                                    sa.AxisName3 = axisProps.Name3;
                                }
                                catch
                                {
                                }
                                sa.AxisSuffix3 = axisProps.Suffix3;
                            }
                            else // Polar axis
                            {
                                // Polar axis: its index among polar axes is count minus the radial
                                // count. It becomes a line from the center to the outermost radius
                                // at its angle, with no overhang and no start-side fracture.
                                int axisRCount = GetAxisCount(AxisOrientation.Radial);
                                int axisPIndex = count - axisRCount;

                                axisProps = GetAxis(AxisOrientation.Polar, axisPIndex);

                                sa.FirstPoint = new Point3d(0, 0, 0);
                                double axisPPosition = GetAxis(AxisOrientation.Radial,
                                    axisRCount - 1).Position;
                                double angle2 = axisProps.Position * Math.PI / 180.0;
                                sa.SecondPoint = new Point3d(axisPPosition *
                                    Math.Cos(angle2), axisPPosition *
                                    Math.Sin(angle2), 0);

                                sa.MarkerFirstSkew = axisProps.FirstMarkerSkew;
                                sa.MarkerSecondSkew = axisProps.SecondMarkerSkew;

                                sa.NumberOfMarkers = axisProps.NumberOfMarkers;
                                sa.MarkerDecoration1 = axisProps.MarkerType1;
                                sa.MarkerDecoration2 = axisProps.MarkerType2;
                                sa.MarkerDecoration3 = axisProps.MarkerType3;
                                sa.MarkerDecorationOrientation1 = axisProps.MarkerTypeOrientation1;
                                sa.MarkerDecorationOrientation2 = axisProps.MarkerTypeOrientation2;

                                // Overhang = 0
                                sa.Overhang = 0;

                                sa.OrientationMarkerOffsetFirst = axisProps.OrientationMarkerOffsetFirst;

                                sa.OrientationMarkerOffsetSecond = axisProps.OrientationMarkerOffsetSecond;
                                sa.OrientationMarkerNameSecond = axisProps.OrientationMarkerNameSecond;
                                sa.OrientationMarkerPrefixSecond = axisProps.OrientationMarkerPrefixSecond;
                                sa.OrientationMarkerSuffixSecond = axisProps.OrientationMarkerSuffixSecond;

                                sa.FirstFractureOffset = 0;
                                // Its only fracture is at the outer end and always includes the
                                // dimension spacing, matching the polar grips and the preview.
                                sa.SecondFractureOffset = style.FractureOffset
                                            + style.DimensionStep + style.DimensionOffset
                                            + axisProps.AdditionalFractureOffsetSecond;

                                sa.AxisPrefix1 = axisProps.Prefix1;
                                try
                                {
                                    sa.AxisName1 = axisProps.Name1;
                                }
                                catch
                                {
                                }
                                sa.AxisSuffix1 = axisProps.Suffix1;

                                sa.AxisPrefix2 = axisProps.Prefix2;
                                try
                                {
                                    sa.AxisName2 = axisProps.Name2;
                                }
                                catch
                                {
                                }
                                sa.AxisSuffix2 = axisProps.Suffix2;

                                sa.AxisPrefix3 = axisProps.Prefix3;
                                try
                                {
                                    sa.AxisName3 = axisProps.Name3;
                                }
                                catch
                                {
                                }
                                sa.AxisSuffix3 = axisProps.Suffix3;
                            }
                            // IsInGrid is set before saving, so the separate axis is stored as
                            // belonging to a plan.
                            sa.IsInGrid = true;
                            sa.SaveXProp();
                        }
                        ++count;
                    }

                    // Every separate axis and dimension is updated before a single commit.
                    trans.Commit();
                }
            }
        }
    }
}
