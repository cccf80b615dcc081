/*
 * Keeps two index-aligned tables, pattern names and user labels, and maps each HatchPattern to its
 * shared row. Row 9 of both tables is a separator and row 0 of GOSTHatches is a heading, so
 * GOSTIndex returns 1 to 8 or 10 to 16 and never 0 or 9.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Telrarex.UI;

namespace Telrarex.Entities
{
  public static class HatchesCL
  {
    /// <summary>
    /// Rows 0 and 9 are group headings, and row 17 has no HatchPattern mapping to it, since
    /// GOSTIndex stops at 16.
    /// </summary>
    public static String[] GOSTHatches = {
    "-- ANSI 2.432 -----------------",
    "ANSI31",
    "ANSI32",
    "ANSI34",
    "ANSI37",
    "DOTS",
    "NET",
    "SOLID",
    "ANGLE",
    "-- ArcAD 1.153.015 -----------------",
    "AR-CONC",
    "AR-SAND",
    "AR-HBONE",
    "EARTH",
    "GOST_GROUND",
    "GRAVEL",
    "AR-B816",
    "AR-B816C",
  };

    /// <summary>
    /// Example: ArConc gives 10, the AR-CONC row in both tables, while a value outside the enum
    /// falls to the default, 6, the NET row.
    /// </summary>
    public static int GOSTIndex(HatchPattern ht)
    {
      switch (ht)
      {
        case HatchPattern.Ansi31:
          return (1);
        case HatchPattern.Ansi32:
          return (2);
        case HatchPattern.Ansi34:
          return (3);
        case HatchPattern.Ansi37:
          return (4);
        case HatchPattern.Dots:
          return (5);
        case HatchPattern.Net:
          return (6);
        case HatchPattern.Solid:
          return (7);
        case HatchPattern.Angle:
          return (8);
        case HatchPattern.ArConc:
          return (10);
        case HatchPattern.ArSand:
          return (11);
        case HatchPattern.ArHbone:
          return (12);
        case HatchPattern.Earth:
          return (13);
        case HatchPattern.GOSTGround:
          return (14);
        case HatchPattern.Gravel:
          return (15);
        case HatchPattern.ArB816:
          return (16);
        default:
          return (6);
      }
    }

    /// <summary>
    /// This table is one row shorter than GOSTHatches, so index 17 exists only there.
    /// </summary>
    public static String[] HatchesUserString = {
    "нет",//+0
    "герметизация (ANSI31)",//+1
    "теплоизоляция (ANSI32)",//+2
    "обсыпка-перемычка (ANSI34)",//+3
    "отсутствие (ANSI37)",//+4
    "точки (DOTS)",//+5
    "сетка (NET)",//+6
    "сплошной (SOLID)",//+7
    "полоски под 45 (ANGLE)",//+8
    "-- ArcAD 1.153.015 ------------ ",
    "бетон (AR-CONC)",//+10
    "песок (AR-SAND)",//+11
    "бетонный блок (AR-HBONE)",//+12
    "земля -- штыковая лопата (EARTH)",//+13
    "земля -- ANSI38 (gost_ground)",//+14
    "грунт (gravel)",//+15
      "сетка арматуры (AR-B816) -- требуется масштабирование по высоте в 8-10 раз"//+16  
  };
  }
}
