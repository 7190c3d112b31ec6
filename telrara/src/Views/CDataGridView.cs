/*
 * Base for views that show data in a WPF DataGrid tied to the model cursor. A DataGrid handed to
 * linkWithControl is kept, and its columns are built through initializeColumns each time one is
 * linked. Both a general update and a cursor change end in fullUpdateTable, which derived views
 * fill in. Visibility changes are moved onto the grid's UI thread.
 */
using System;


using System.Windows;
using System.Windows.Controls;

using telrara.Buses;
using telrara.Executors;
using telrara.Objects;

namespace telrara.Views
{
    public abstract class CDataGridView : CCursorView
    {
        protected DataGrid _dataGrid;

        public override void linkWithControl(object control)
        {
            if (control is DataGrid)
            {
                _dataGrid = control as DataGrid;
                initializeColumns();
            }
        }

        public override void update()
        {
            base.update();

            fullUpdateTable();
        }

        public override void onCursorChanged()
        {
            base.onCursorChanged();

            fullUpdateTable();
        }

        protected override void setControlsVisible(bool isVisible)
        {
            base.setControlsVisible(isVisible);

            if (_dataGrid == null)
                return;

            // Off the UI thread the call is queued with BeginInvoke and returns at once. The
            // queued call re-runs the whole method, base call included.
            if (!_dataGrid.Dispatcher.CheckAccess()) 
            {
                _dataGrid.Dispatcher.BeginInvoke(new Action<bool>(setControlsVisible), isVisible);
                return;
            }

            if (isVisible)
            {
                _dataGrid.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden keeps the grid's layout space, unlike Collapsed.
                _dataGrid.Visibility = Visibility.Hidden;
            }
        }

        protected virtual void initializeColumns()
        {
        }

        protected virtual void fullUpdateTable()
        {
        }
        
        /// <summary>
        /// Replaces any cell and header style the column already had, so the same text shows as a
        /// tooltip over every cell and over the header.
        /// </summary>
        protected void addColumnTooltip(DataGridColumn column, string toolTipText)
        {
            Style style = new Style(typeof(DataGridCell));
            style.Setters.Add(new Setter(FrameworkElement.ToolTipProperty, toolTipText));
            column.CellStyle = style;

            Style headerStyle = new Style(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader));
            headerStyle.Setters.Add(new Setter(ToolTipService.ToolTipProperty, toolTipText));
            column.HeaderStyle = headerStyle;
        }
    }
}
