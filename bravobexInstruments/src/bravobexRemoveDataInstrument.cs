/*
 * Removes records and/or peaks from the selected object's data within a date range. select fills a
 * BRAVOBEXRemoveDataDialog from the instance fields. On OK it copies the dialog values back so the
 * next use starts from them. It then builds one CFindFilter for the current object's data source
 * and sends REMOVE_RECORDS, REMOVE_PEAKS or both, followed by a tree view refresh.
 */
using System;

using telrara.Executors;
using telrara.Objects;
using telrara.Buses;
using telrara.Instruments;

using bravobex.Objects;
using bravobex.Controls;

using Microsoft.Win32;
using telrara.Data;

namespace bravobex.Instruments
{
  public class bravobexRemoveDataInstrument : CPushButtonInstrument
  {
    private bool _isCorrectValues;
    private double _minCorrectValue;
    private bool _isCorrectPeaks;

    public override void initialize()
    {
      base.initialize();

      setCheckCursor(true);

      addComponentName("mnuRemoveData");
    }

    protected override IObject castToParent(IObject obj)
    {
      if (obj == null) return null;
      return obj.getObject<ISensor>();
    }

    public override bool isCreatable()
    {
      return true;
    }

    public override void select()
    {
      base.select();

      IObject curObj = getCurrentObject();
      if (curObj == null) return;

      BRAVOBEXRemoveDataDialog dialog = new BRAVOBEXRemoveDataDialog();

      dialog.StartDate = _startDate;
      dialog.EndDate = _endDate;

      dialog.IsCorrectValuesEnabled = _isCorrectValues;
      dialog.IsCorrectPeaksEnabled = _isCorrectPeaks;

      dialog.MinCorrectValue = _minCorrectValue;
      dialog.MaxCorrectValue = _maxCorrectValue;

      dialog.MaxDifference = _maxDifference;
      dialog.MaxPeakInterval = _maxPeakInterval;

      if (dialog.ShowDialog() == true)
      {
        // Storing the values only on OK means a cancelled dialog leaves the previous settings in
        // place.
        _startDate = dialog.StartDate;
        _endDate = dialog.EndDate;

        _isCorrectValues = dialog.IsCorrectValuesEnabled;
        _isCorrectPeaks = dialog.IsCorrectPeaksEnabled;

        _minCorrectValue = dialog.MinCorrectValue;
        _maxCorrectValue = dialog.MaxCorrectValue;

        _maxDifference = dialog.MaxDifference;
        _maxPeakInterval = dialog.MaxPeakInterval;

        IFindFilter filter = new CFindFilter("sensors", curObj.getDataSourceID());

        // Both date fields are nullable, so .Value throws InvalidOperationException if the dialog
        // hands back a null date.
        filter.StartDate = _startDate.Value;
        filter.EndDate = _endDate.Value;

        // Value bounds and peak limits are put on the filter only when their option is enabled.
        if (_isCorrectValues)
        {
          filter.MinCorrectValue = _minCorrectValue;
          filter.MaxCorrectValue = _maxCorrectValue;

        }
        if (_isCorrectPeaks)
        {
          filter.MaxPeakHeight = _maxDifference;
          filter.MaxPeakWidth = _maxPeakInterval;
        }

        // Records are removed when value correction is on or peak correction is off. With both
        // options off, only the date range limits the removal. For example, values off and peaks
        // on sends only REMOVE_PEAKS.
        if (_isCorrectValues || !_isCorrectPeaks)
        {
          CQuery query = new CQuery((int)telrara.Info.QueryCode.REMOVE_RECORDS);

          query.setParameter("Filter", filter);
          
          MessageBus.sendQuery(query);
        }

        // Both queries share one filter, so with both options on, records are removed first and
        // peaks second.
        if (_isCorrectPeaks)
        {
          CQuery query = new CQuery((int)telrara.Info.QueryCode.REMOVE_PEAKS);

          query.setParameter("Filter", filter);

          MessageBus.sendQuery(query);
        }

        MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_TREE_VIEW, null);
      }

    }

    /// <summary>
    /// These defaults span the whole DateTime range, so the first removal covers all dates unless
    /// the user narrows it.
    /// </summary>
    private DateTime? _startDate = DateTime.MinValue;
    private DateTime? _endDate = DateTime.MaxValue;

    /// <summary>
    /// Starting limits shown in the dialog on first use: values up to 3000.0, peak height 200.0,
    /// peak width 3600.0.
    /// </summary>
    private double _maxCorrectValue = 3000.0;
    private double _maxDifference = 200.0;
    private double _maxPeakInterval = 3600.0;
  }
}
