/*
 * Holds a device type's catalogue data and a table of error allowances that depend on the value.
 * Errors are added as value ranges per parameter name, and getParameterError looks one up for a
 * given value.
 */
using System;
using System.Collections.Generic;
using telrara;


namespace bravobex.Adapters
{
  public class CDeviceHandbookDescription : IDeviceHandbookDescription
  {
    private List<IParameterValueError> _parameter_errors = new List<IParameterValueError>();


    public CDeviceHandbookDescription()
    {
      this.setDefaultValues();
    }


    private void setDefaultValues()
    {
      // By default, records of this device use CCustomizeDataRecordValue and have no main
      // parameter.
      this.DataType = typeof(CCustomizeDataRecordValue);
      this.MainParameterName = "";
    }


    public int DeviceGroup { get; set; }
    public int DeviceType { get; set; }
    public int DeviceCode { get; set; }
    public string ClassName { get; set; }
    public string DefaultName { get; set; }
    public string CatologyDeviceName { get; set; }
    public Type DataType { get; set; }
    public string DescriptorListName { get; set; }
    public string MainParameterName { get; set; }


    public void addParameterError(string parameter_name, float min_value, float max_value, float error)
    {
      IParameterValueError parameter_error = new CParameterValueError();
      parameter_error.ParameterName = parameter_name;
      parameter_error.MinValue = min_value;
      parameter_error.MaxValue = max_value;
      parameter_error.ValueError = error;

      _parameter_errors.Add(parameter_error);
    }

    /// <summary>
    /// A null item is ignored. Duplicates and overlapping ranges are kept as given.
    /// </summary>
    public void addParameterError(IParameterValueError parameter_error)
    {
      if (parameter_error == null) return;

      _parameter_errors.Add(parameter_error);
    }

    public void clearParameterErrors()
    {
      _parameter_errors.Clear();
    }

    /// <summary>
    /// Returns the error of the first added entry whose name matches exactly and whose inclusive
    /// range holds the value, or 0 when none does. With entries ("T", 0, 10, 0.5) and ("T", 10, 20,
    /// 1.0), a value of 10 falls in both ranges and yields 0.5.
    /// </summary>
    public float getParameterError(string parameter_name, float value)
    {
      float error_value = 0;

      IParameterValueError parameter_error = _parameter_errors.Find(error =>
      {
        return (error.ParameterName == parameter_name) && (value >= error.MinValue) && (value <= error.MaxValue);
      });
      
      if (parameter_error != null)
        error_value = parameter_error.ValueError;

      return error_value;
    }
  }
}
