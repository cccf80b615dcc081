/*
 * A view model for one grid axis that edits a prefix, name, suffix, offset and step, and mirrors
 * the first four onto a backing axis object whenever they change. The backing object is held as a
 * plain object and is only read or written when it is an AxisProps; other types are kept but left
 * untouched. Validation checks the name, then the offset, then the step, and stops at the first
 * failure. The WPF-style IDataErrorInfo members re-run Validate on every query and report the
 * message for the failing property.
 */
using static Telrarex.Entities.GridPlan;
using static Telrarex.Entities.PolarGridPlan;
using System;
using System.ComponentModel;
using Telrarex.Properties;
using System.Xml.Serialization;
using Telrarex.Common;
using Telrarex.Commands;

namespace Telrarex.UI.GridViewModel
{
  [Serializable]
  public class GridAxis : ViewModelBase, IDataErrorInfo
  {
    /// <summary>
    /// Backing axis object; may be any type, but only an AxisProps is synchronized with the
    /// properties below.
    /// </summary>
    object _axisProps;
    string _prefix = string.Empty;
    string _name = string.Empty;
    string _suffix = string.Empty;
    double _offset;
    double _step;

    double _minimalStep;
    double _minimalOffset;
    OffsetMeasure _measure;
    string _error = string.Empty;
    string _errorName = string.Empty;
    string _errorOffset = string.Empty;
    string _errorStep = string.Empty;

    # region Конструкторы
    public GridAxis()
    {
      // Starts with a new AxisProps as the backing object.
      _axisProps = new AxisProps() { Name1 = "A", Position = 0 };
    }

    public GridAxis(object axisProps)
    {
      InitialzeProps(axisProps);
    }

    /// <summary>
    /// Copies name, prefix, suffix and position from an AxisProps into the fields; for any other
    /// type the fields keep their defaults (empty strings, zero offset).
    /// </summary>
    private void InitialzeProps(object objProps)
    {
      _axisProps = objProps;
      if (objProps is AxisProps)
      {
        AxisProps axis = (AxisProps)objProps;
        _name = axis.Name1;
        _prefix = axis.Prefix1;
        _suffix = axis.Suffix1;
        _offset = axis.Position;
      }
    }

    /// <summary>
    /// Pushes Name, Prefix, Suffix and Offset back into the backing AxisProps; does nothing when
    /// there is no backing object or it is another type. Step is not written here.
    /// </summary>
    private void UpdateAxis()
    {
      if (_axisProps == null) return;
      if (_axisProps is AxisProps)
      {
        AxisProps axis = _axisProps as AxisProps;
        axis.Name1 = Name;
        axis.Prefix1 = Prefix;
        axis.Suffix1 = Suffix;
        axis.Position = Offset;
      }
    }
    # endregion

    # region Properties
    
    [Browsable(false)]
    public string AxisObjectTypeName
    {
      get
      {
        if (_axisProps != null)
          return _axisProps.GetType().FullName;
        return string.Empty;
      }
      // Replaces the backing object with a new instance of the named type, built with its
      // parameterless constructor, and then writes the current property values into it.
      // Type.GetType with a name lacking an assembly only finds types in the calling assembly or
      // mscorlib. Any exception, including one for a null name, is swallowed.
      set
      {
        try
        {
          Type t = Type.GetType(value); 
          if (t != null)
          {
            _axisProps = Activator.CreateInstance(t);
            UpdateAxis();
          }
        }
        catch (Exception)
        {
        }
      }
    }

    [XmlIgnore]
    [Browsable(false)]
    public object AxisObject
    {
      get
      {
        return _axisProps;
      }
    }


    [DisplayName("Полное Имя")]
    [XmlIgnore]
    public override string DisplayName
    {
      // Concatenates the three parts, e.g. prefix "", name "A", suffix "1" gives "A1".
      get 
      {
        return _prefix + _name + _suffix;
      }
    }

    [DisplayName("Префикс")]
    public string Prefix
    {
      get
      {
        return _prefix;
      }
      set
      {
        _prefix = value;
        OnPropertyChanged("Prefix");
        // DisplayName depends on this value, so its change is raised as well.
        OnPropertyChanged("DisplayName");
        UpdateAxis();
      }
    }

    [DisplayName("Имя")]
    public string Name
    {
      get
      {
        return _name;
      }
      set
      {
        _name = value;
        OnPropertyChanged("Name");
        OnPropertyChanged("DisplayName");
        UpdateAxis();
      }
    }

    [DisplayName("Индекс")]
    public string Suffix
    {
      get
      {
        return _suffix;
      }
      set
      {
        _suffix = value;
        OnPropertyChanged("Suffix");
        OnPropertyChanged("DisplayName");
        UpdateAxis();
      }
    }

    [DisplayName("Отступ")]
    public double Offset
    {
      get
      {
        return _offset;
      }
      set
      {
        _offset = value;
        OnPropertyChanged("Offset");
        UpdateAxis();
      }
    }

    [DisplayName("Шаг")]
    public double Step
    {
      get
      {
        return _step;
      }
      // Unlike the other editable properties, this setter does not call UpdateAxis.
      set
      {
        _step = value;
        OnPropertyChanged("Step");
      }
    }

    [Browsable(false)]
    public double MinimalStep
    {
      get
      {
        return _minimalStep;
      }
      set
      {
        _minimalStep = value;
      }
    }

    [Browsable(false)]
    public double MinimalOffset
    {
      get
      {
        return _minimalOffset;
      }
      set
      {
        _minimalOffset = value;
      }
    }

    [Browsable(false)]
    public double? MaximalOffset { get; set; }

    [Browsable(false)]
    public double? MaximalStep { get; set; }

    [Browsable(false)]
    public OffsetMeasure Measure
    {
      get
      {
        return _measure;
      }
      set
      {
        _measure = value;
      }
    }
    # endregion

    # region Validation
    /// <summary>
    /// Проверка корректности имени оси
    /// </summary>
    /// <param name="name">имя оси</param>
    public bool ValidateName(string name)
    {
      if(string.IsNullOrEmpty(name))
        return false;
      return SibCommands.SeparateAxisJig.IsStringAcceptable(name);
    }

    /// <summary>
    /// Проверка корректности отступа оси
    /// </summary>
    /// <param name="value">отступ оси</param>
    public bool ValidateOffset(double value)
    {
      switch (Measure)
      {
        case OffsetMeasure.Length:
            return value >= MinimalOffset;
        default:
          // For non-length measures the distance from MinimalOffset is first passed through
          // Module360; the upper bound applies only when MaximalOffset is set. The Length case
          // above checks the lower bound alone.
          if (Module360(value - MinimalOffset) >= 0)
            if(MaximalOffset != null)
              return value <= MaximalOffset.Value;
            else
              return true;
          else
            return false;
      }
    }

    /// <summary>
    /// Проверка корректности шага оси
    /// </summary>
    /// <param name="step">шаг оси</param>
    public bool ValidateStep(double step)
    {
      // Both bounds are inclusive; with MinimalStep 0.5 and MaximalStep 10, a step of 10 passes
      // and 12 fails; without a maximum any step of at least 0.5 passes.
      if(step >= MinimalStep)
        if(MaximalStep != null)
          return step <= MaximalStep;
        else
          return true;
      else
        return false;
    }

    public bool Validate()
    {
      // All messages are cleared first, so at most one of the per-property messages is non-empty
      // after a run.
      _error = string.Empty;
      _errorName = string.Empty;
      _errorOffset = string.Empty;
      _errorStep = string.Empty;
      if (!ValidateName(Name))
      {
        _error = Resources.InvalidCellNameValue;
        _errorName = _error;
        return false;
      }
      if (!ValidateOffset(Offset))
      {
        // Picks the message variant that includes the maximum only when one is set.
        if(MaximalOffset == null)
          _error = string.Format(Resources.InvalidCellOffsetValue, MinimalOffset);
        else
          _error = string.Format(Resources.InvalidCellOffsetValueMax, MinimalOffset, MaximalOffset.Value);
        _errorOffset = _error;
        return false;
      }
      if (!ValidateStep(Step))
      {
        if(MaximalStep == null)
          _error = string.Format(Resources.InvalidCellStepValue, MinimalStep);
        else
          _error = string.Format(Resources.InvalidCellStepValueMax, MinimalStep, MaximalStep.Value);
        _errorStep = _error;
        return false;
      }
      return true;
    }

    # endregion

    # region IDataErrorInfo members

    public string this[string columnName]
    {
      get
      {
        // Validation is recomputed on every lookup, so the message always reflects the current
        // values; unknown column names get an empty string.
        Validate();
        if (columnName == "Name")
          return _errorName;
        if (columnName == "Offset")
          return _errorOffset;
        if (columnName == "Step")
          return _errorStep;
        return string.Empty;
      }
    }

    [Browsable(false)]
    public string Error
    {
      get
      {
        Validate();
        return _error;
      }
    }
    # endregion
  }
}
