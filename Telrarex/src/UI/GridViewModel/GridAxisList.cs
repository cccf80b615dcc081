/*
 * Keeps a bound list of grid axes consistent in two forms: each axis's absolute Offset, and its
 * Step, the gap from the previous axis (for the first axis, its own offset). Editing an Offset
 * recomputes every step through UpdateStepValues. Editing a Step recomputes offsets from that axis
 * onward through UpdateOffsetValues, and two flags stop each pass from setting off the other. New
 * rows come from NewAxis through the BindingList AddingNew event, and deleting a row re-derives
 * the steps. Measure chooses plain lengths or angles wrapped by PolarGridPlan.Module360, and
 * static loaders build the lists from stored grid plans.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Telrarex.Common;
using Telrarex.Entities;
using Telrarex.Commands;
using Telrarex.Styles;
using System.Linq;

namespace Telrarex.UI.GridViewModel
{
    public class GridAxisList
    {
        private BindingList<GridAxis> _axesList;
        /// <summary>
        /// Fallback smallest gap between neighbouring axes, used when the last axis has no
        /// MinimalStep of its own; 1 unless MinimalStep is set.
        /// </summary>
        private double _minStep = 1;
        private double _minOffset;
        /// <summary>
        /// Upper bound on the axis count that CanAdd checks; 50 unless MaxCount is set.
        /// </summary>
        private int _maxCount = 50;
        /// <summary>
        /// True while UpdateStepValues writes steps, so AxisPropertyChanged ignores the Step
        /// notifications this causes instead of recomputing offsets.
        /// </summary>
        private bool _isUpdatingStep = false;
        /// <summary>
        /// True while UpdateOffsetValues writes offsets, so AxisPropertyChanged ignores the Offset
        /// notifications this causes instead of recomputing steps.
        /// </summary>
        private bool _isUpdatingOffset = false;
        private Type _gridPlanType = null;
        private OffsetMeasure _offsetMeasure;
        /// <summary>
        /// Largest total of angular steps, not counting the first axis, that Validate accepts.
        /// </summary>
        private const double _maxAngle = 359;


        #region Properties
        public BindingList<GridAxis> List
        {
            get { return _axesList; }
            set
            {
                // Steps are recomputed here with the current Measure and limits, so those should
                // be set before the list is assigned; changing them later has no effect until
                // UpdateStepValues runs again.
                _axesList = value;
                _axesList.AddingNew += new AddingNewEventHandler(AxesAddingNew);
                _axesList.ListChanged += new ListChangedEventHandler(AxesListChanged);
                foreach (GridAxis a in List)
                {
                    a.PropertyChanged += new PropertyChangedEventHandler(AxisPropertyChanged);
                }
                UpdateStepValues();
            }
        }
        public double MinimalStep
        {
            get { return _minStep; }
            set { _minStep = value; }
        }
        public double MinimalOffset
        {
            get { return _minOffset; }
            set { _minOffset = value; }
        }
        /// <summary>
        /// Cap on the first axis offset, applied only after a deletion; null means no cap.
        /// </summary>
        public double? MaximalOffset
        {
            get; set;
        }
        public OffsetMeasure Measure
        {
            get { return _offsetMeasure; }
            set { _offsetMeasure = value; }
        }
        /// <summary>
        /// Given to new axes only in Angle mode, and copied to every axis by UpdateStepValues in
        /// that mode.
        /// </summary>
        public double? MaximalStep
        {
            get; set;
        }

        public double MaxAngle
        {
            get { return _maxAngle; }
        }

        public int MaxCount
        {
            get { return _maxCount; }
            set { _maxCount = value; }
        }

        public bool CanAdd
        {
            get
            {
                if (List.Count < MaxCount)
                {
                    // In Angle mode a new axis may not push the angular steps past a full turn.
                    // Example: steps 30, 90, 90, 90 give 270 without the first, and the next step
                    // of 90 makes 360, so adding is allowed; one more would make 450 and is
                    // refused.
                    if (Measure == OffsetMeasure.Angle && List.Any())
                    {
                        double minstep = (List.Last().MinimalStep < Double.Epsilon) ? MinimalStep : List.Last().MinimalStep;
                        double step = (List.Last().Step < Double.Epsilon) ? minstep : List.Last().Step;

                        // The first Step is left out because it equals that axis's start angle,
                        // not a gap between axes.
                        return (List.Cast<GridAxis>().Sum(g => g.Step) - List[0].Step + step <= 360);
                    }
                    return true;
                }
                else
                    return false;
            }
        }

        public string GridPlanType
        {
            get { return (_gridPlanType != null) ? _gridPlanType.FullName : String.Empty; }
            // Resolves the name in the executing assembly; an unknown name leaves the type null,
            // and the getter then returns an empty string.
            set { _gridPlanType = Assembly.GetExecutingAssembly().GetType(value); }
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Raised by BindingList.AddNew; the new row is built by NewAxis and subscribed here,
        /// because the List setter attaches handlers only to the axes present at that time.
        /// </summary>
        private void AxesAddingNew(object sender, AddingNewEventArgs e)
        {
            if (CanAdd == false)
                throw new Exception("GridAxisList collection is full");
            GridAxis na = NewAxis();
            na.PropertyChanged += AxisPropertyChanged;
            e.NewObject = na;    
        }


        private void AxesListChanged(object sender, ListChangedEventArgs e)
        {
            // Only deletions are handled; added rows already carry a computed offset and step from
            // NewAxis.
            if (e.ListChangedType == ListChangedType.ItemDeleted)
            {
                if (List.Any() == false)
                {
                    return;
                }

                if (MaximalOffset != null && List[0].Offset > MaximalOffset)
                {
                    List[0].Offset = MaximalOffset.Value;
                    UpdateOffsetValues(0);
                }

                // Steps are recomputed from the remaining offsets, so the axis after a removed one
                // keeps its place and absorbs the gap. Example: offsets 1000, 4000, 10000 with the
                // middle removed give steps 1000 and 9000.
                UpdateStepValues();
            }
        }

        private void AxisPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Offset")
            {
                if (_isUpdatingOffset == false)
                    UpdateStepValues();
            }
            else if (e.PropertyName == "Step")
            {
                // IndexOf gives -1 for an axis that is not in the list, and UpdateOffsetValues
                // then does nothing.
                if (_isUpdatingStep == false)
                    UpdateOffsetValues(List.IndexOf((GridAxis)sender));
            }
        }
        #endregion

        /// <summary>
        /// Builds the next axis after the last one; on an empty list it starts at offset 0 with
        /// step 0 and minimal offset MinimalOffset. Any exception during creation makes it return
        /// null.
        /// </summary>
        public GridAxis NewAxis()
        {
            try
            {
                BindingList<GridAxis> bl = List;
                double off = 0;
                double step = 0;
                double minstep = 0;
                double minoff = MinimalOffset;
                object axisObj = null;

                if (bl.Any() && bl.Last() != null)
                {
                    minstep = (bl.Last().MinimalStep < Double.Epsilon) ? MinimalStep : bl.Last().MinimalStep;
                    // A step or minimal step below Double.Epsilon counts as unset and falls back
                    // in turn to the list or minimal value.
                    step = (bl.Last().Step < Double.Epsilon) ? minstep : bl.Last().Step;
                    axisObj = bl.Last().AxisObject;

                    if (Measure == OffsetMeasure.Length)
                    {
                        // Example: last offset 4000 and last step 3000 give a new offset of 7000
                        // with step 3000, and with MinimalStep 1 a minimal offset of 4001.
                        off = bl.Last().Offset + step; //Offset = Last Offset + Last Step
                        minoff = bl.Last().Offset + MinimalStep; //MinOffset = Last Offset + MinimalStep
                    }
                    else
                    {
                        off = PolarGridPlan.Module360(bl.Last().Offset + step);
                        minoff = PolarGridPlan.Module360(bl.Last().Offset + MinimalStep);
                    }

                    SibCommands.SeparateAxisJig.AxisNextValue = bl.Last().Name;
                    string lastName = SibCommands.SeparateAxisJig.AxisNextValue; // the read moves on past the last name
                }

                string name = SibCommands.SeparateAxisJig.AxisNextValue;

                // The default style of the type set through GridPlanType supplies the overhang
                // only when there is no previous axis to copy it from.
                IGridPlanStyle style = (IGridPlanStyle)StyleManager.GetDefaultStyle(_gridPlanType);
                // Create the new axis

                var axisDef = new GridPlan.AxisProps
                {
                    Name1 = name,                               // Generated name
                    Position = off,                             // Calculated offset
                    Overhang = (axisObj != null) ? ((GridPlan.AxisProps)axisObj).Overhang : style.Cog,   // Same as the last or Style cog overhang
                };
                GridAxis newAxis = new GridAxis(axisDef)
                {
                    Step = step,                        // Calculated step
                    MinimalStep = minstep,              // Calculated minimal step
                    MaximalStep = (Measure == OffsetMeasure.Angle) ? MaximalStep : null,    //Only for Angle
                    MinimalOffset = minoff,
                    Measure = this.Measure
                };
                return newAxis;                         
            }
            catch (Exception) { }
            return null;
        }




        /// <summary>
        /// Updates the axes offset values based on the changed axis offset
        /// </summary>
        private void UpdateOffsetValues(int index)
        {
            // -1 comes from IndexOf when the changed axis is not in the list.
            if (index < 0)  // Index out of range. Nothing to update
                return;

            _isUpdatingOffset = true;

            // Start form the changed axis
            for (int i = index; i < List.Count; i++)
            {
                List[i].Measure = Measure;

                if (Measure == OffsetMeasure.Length)
                {
                    List[i].Offset = (i == 0) ? List[i].Step : List[i - 1].Offset + List[i].Step;
                    List[i].MinimalOffset = (i == 0) ? MinimalOffset : List[i - 1].Offset + List[i].MinimalStep;
                }
                else
                {
                    List[i].Offset = PolarGridPlan.Module360((i == 0) ? List[i].Step : List[i - 1].Offset + List[i].Step);
                    List[i].MinimalOffset = PolarGridPlan.Module360((i == 0) ? MinimalOffset : List[i - 1].Offset + List[i].MinimalStep);
                    // Angular offsets are wrapped and capped at a full turn.
                    List[i].MaximalOffset = 360;
                }
            }

            _isUpdatingOffset = false;
        }

        /// <summary>
        /// Updates the axes step values based on the axes offset collection
        /// </summary>
        public void UpdateStepValues()
        {
            _isUpdatingStep = true;

            // Every axis is rewritten in order, because each step depends on the previous offset.
            for (int i = 0; i < List.Count; i++)
            {
                List[i].Measure = Measure;

                if (Measure == OffsetMeasure.Length)
                {
                    // Example: offsets 1000, 4000, 10000 give steps 1000, 3000, 6000; Math.Abs
                    // keeps a step positive when offsets are out of order.
                    List[i].Step = (i == 0) ? Math.Abs(List[i].Offset) : Math.Abs(List[i].Offset - List[i - 1].Offset);
                    List[i].MinimalStep = (i == 0) ? MinimalOffset : MinimalStep;
                    List[i].MinimalOffset = (i == 0) ? MinimalOffset : List[i - 1].Offset + List[i].MinimalStep;
                }
                else if (Measure == OffsetMeasure.Angle)
                {
                    if (i == 0)
                    {
                        // The first angular step is left unwrapped and equal to its offset, which
                        // is why CanAdd and Validate subtract it.
                        List[i].Step = List[i].Offset;
                    }
                    else
                    {
                        // Wrapping the difference turns a later axis at a smaller angle into a
                        // step measured forward around the circle.
                        List[i].Step = PolarGridPlan.Module360(List[i].Offset - List[i - 1].Offset);
                    }

                    List[i].MinimalStep = (i == 0) ? MinimalOffset : MinimalStep;
                    List[i].MaximalStep = MaximalStep;
                    List[i].MinimalOffset = PolarGridPlan.Module360((i == 0) ? MinimalOffset : List[i - 1].Offset + List[i].MinimalStep);
                    List[i].MaximalOffset = 360;
                }
            }

            _isUpdatingStep = false;
        }

        /// <summary>
        /// Attaches AxisPropertyChanged to each axis now in the list; the List setter already does
        /// this for the axes present when it is assigned.
        /// </summary>
        public void UpdateEventHandlers()
        {
            foreach (GridAxis a in List)
                a.PropertyChanged += new PropertyChangedEventHandler(AxisPropertyChanged);
        }

        public bool Validate()
        {
            // An axis that fails its own check makes the whole list invalid before the angular
            // total is looked at.
            if (List.Any(axis => !axis.Validate()))
            {
                return false;
            }

            // We need to check the Offsets because the Total Angle has no limit when all Steps are valid
            // but they can be negative or uneven
            if (Measure == OffsetMeasure.Angle && List.Any())
            {
                // Same total as CanAdd uses, but the limit here is 359 rather than 360.
                double totalAngle = List.Sum(g => g.Step) - List[0].Step;

                if (totalAngle > _maxAngle)
                {
                    return false;
                }
            }
                
            return true;
        }

        #region Load OK
        //  Load Axis lists

        public static BindingList<GridAxis> LoadHorizontal(OrthogonalGridPlan ogp)
        {
            // Each loader makes one GridAxis per stored axis, in stored index order; the handlers
            // are attached only once the list is assigned to List.
            BindingList<GridAxis> blist = new BindingList<GridAxis>();
            for (int i = 0; i < ogp.Data.GetAxisCount(GridPlan.AxisOrientation.Horizontal); ++i)
            {
                blist.Add(new GridAxis(ogp.Data.GetAxis(GridPlan.AxisOrientation.Horizontal, i)));
            }
            return blist;
        }

        public static BindingList<GridAxis> LoadAxes(PolarGridPlan pgp, GridPlan.AxisOrientation axisOrientation)
        {
            BindingList<GridAxis> blist = new BindingList<GridAxis>();
            for (int i = 0; i < pgp.Data.GetAxisCount(axisOrientation); ++i)
            {
                blist.Add(new GridAxis(pgp.Data.GetAxis(axisOrientation, i)));
            }
            return blist;
        }

        public static BindingList<GridAxis> LoadVertical(OrthogonalGridPlan ogp)
        {
            BindingList<GridAxis> blist = new BindingList<GridAxis>();
            for (int i = 0; i < ogp.Data.GetAxisCount(GridPlan.AxisOrientation.Vertical); ++i)
            {
                blist.Add(new GridAxis(ogp.Data.GetAxis(GridPlan.AxisOrientation.Vertical, i)));
            }
            return blist;
        }
        #endregion
    }
}
