/*
 * Holds a 3D point for binding, editable as a whole or one coordinate at a time, with a flag for
 * picking it on screen; every change raises notifications for each property it affects.
 * PickPointEventArgs carries a point value with an event.
 */
using System;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using Telrarex.Common;

namespace Telrarex.UI.GridViewModel
{
    public class PickPoint : ViewModelBase
    {
        bool _specifyOnScreen = false;
        Point3d _pointValue = Point3d.Origin;

        public Point3d Value
        {
            get { return _pointValue; }
            set 
            {
                // A whole-point change also notifies X, Y and Z, so controls bound to single
                // coordinates refresh.
                _pointValue = value;
                OnPropertyChanged("Value");
                OnPropertyChanged("X");
                OnPropertyChanged("Y");
                OnPropertyChanged("Z");
            }
        }

        public double X
        {
            get { return _pointValue.X; }
            set {
                double y = _pointValue.Y;
                double z = _pointValue.Z;
                // Point3d cannot be changed in place, so the point is rebuilt with the other two
                // coordinates kept, and Value is notified as well.
                _pointValue = new Point3d(value, y, z);
                OnPropertyChanged("X");
                OnPropertyChanged("Value");
            }
        }

        public double Y
        {
            get { return _pointValue.Y; }
            set {
                double x = _pointValue.X;
                double z = _pointValue.Z;
                _pointValue = new Point3d(x, value, z);
                OnPropertyChanged("Y");
                OnPropertyChanged("Value");
            }
        }

        public double Z
        {
            get { return _pointValue.Z; }
            set
            {
                double x = _pointValue.X;
                double y = _pointValue.Y;
                _pointValue = new Point3d(x, y, value);
                OnPropertyChanged("Z");
                OnPropertyChanged("Value");
            }
        }

        public bool SpecifyOnScreen
        {
            get { return _specifyOnScreen; }
            set
            {
                _specifyOnScreen = value;
                OnPropertyChanged("SpecifyOnScreen");
            }
        }
    }

    public class PickPointEventArgs : EventArgs
    {
        public Point3d PointValue { get; set; }

        public PickPointEventArgs(Point3d point)
        {
            PointValue = point;
        }
    }
}
