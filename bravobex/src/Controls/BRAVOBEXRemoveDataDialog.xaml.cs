using System;
using System.Windows;
using System.Windows.Controls;
using telrara.Buses;

namespace bravobex.Controls
{
    /// <summary>
    /// Диалог удаления данных датчика: период, диапазон допустимых значений и параметры пиков.
    /// Remove-data dialog: the date range, the range of correct values and the peak settings that
    /// bravobexRemoveDataInstrument puts into the remove filter.
    /// </summary>
    public partial class BRAVOBEXRemoveDataDialog : Window
    {
        private double _minCorrectValue;
        private double _maxCorrectValue;
        private double _maxDifference;
        private double _maxPeakInterval;

        public BRAVOBEXRemoveDataDialog()
        {
            InitializeComponent();
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.Owner = ParameterBus.getParameter<Window>("MainWindow", null);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MessageBus.sendQuery((int)telrara.Info.QueryCode.LOCALIZE_WINDOW, "Window", this);
        }

        /// <summary>
        /// An empty start picker means no lower bound (DateTime.MinValue), as in the chart view.
        /// </summary>
        public DateTime? StartDate
        {
            get { return this.dtpStartDate.SelectedDate.HasValue ? this.dtpStartDate.SelectedDate : DateTime.MinValue; }
            set { this.dtpStartDate.SelectedDate = value; }
        }

        /// <summary>
        /// An empty end picker means no upper bound (DateTime.MaxValue), as in the chart view.
        /// </summary>
        public DateTime? EndDate
        {
            get { return this.dtpEndDate.SelectedDate.HasValue ? this.dtpEndDate.SelectedDate : DateTime.MaxValue; }
            set { this.dtpEndDate.SelectedDate = value; }
        }

        public bool IsCorrectValuesEnabled
        {
            get { return this.chkCorrectValues.IsChecked == true; }
            set { this.chkCorrectValues.IsChecked = value; }
        }

        public bool IsCorrectPeaksEnabled
        {
            get { return this.chkCorrectPeaks.IsChecked == true; }
            set { this.chkCorrectPeaks.IsChecked = value; }
        }

        public double MinCorrectValue
        {
            get { return _minCorrectValue; }
            set { _minCorrectValue = value; this.txtMinCorrectValue.Text = value.ToString(); }
        }

        public double MaxCorrectValue
        {
            get { return _maxCorrectValue; }
            set { _maxCorrectValue = value; this.txtMaxCorrectValue.Text = value.ToString(); }
        }

        public double MaxDifference
        {
            get { return _maxDifference; }
            set { _maxDifference = value; this.txtMaxDifference.Text = value.ToString(); }
        }

        public double MaxPeakInterval
        {
            get { return _maxPeakInterval; }
            set { _maxPeakInterval = value; this.txtMaxPeakInterval.Text = value.ToString(); }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            double minCorrectValue, maxCorrectValue, maxDifference, maxPeakInterval;
            // A number that does not parse keeps the dialog open with DialogResult unset, so the
            // caller never gets a value the user did not enter.
            if (!double.TryParse(this.txtMinCorrectValue.Text, out minCorrectValue) ||
                !double.TryParse(this.txtMaxCorrectValue.Text, out maxCorrectValue) ||
                !double.TryParse(this.txtMaxDifference.Text, out maxDifference) ||
                !double.TryParse(this.txtMaxPeakInterval.Text, out maxPeakInterval))
            {
                MessageBox.Show(LocalizerBus.getL("WrongValue"));
                return;
            }

            _minCorrectValue = minCorrectValue;
            _maxCorrectValue = maxCorrectValue;
            _maxDifference = maxDifference;
            _maxPeakInterval = maxPeakInterval;

            this.DialogResult = true;
            this.Close();
        }
    }
}
