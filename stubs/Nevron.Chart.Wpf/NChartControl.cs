// Stand-in for the Nevron Chart for WPF control (vendor library, not served by NuGet here).
// Written from the calls made by Chart.CChart and bravobexChartView only; it keeps its charts and
// legends but draws nothing.
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Nevron.Chart.Wpf
{
    /// <summary>
    /// The chart control: a plain WPF control holding one document with one chart and one legend.
    /// </summary>
    public class NChartControl : Control
    {
        private readonly NDocument _document = new NDocument();

        public NDocument Document
        {
            get { return _document; }
        }

        public List<NChart> Charts
        {
            get { return _document.Charts; }
        }

        public List<NLegend> Legends
        {
            get { return _document.Legends; }
        }

        /// <summary>
        /// Asks WPF to draw the control again; may be called from any thread.
        /// </summary>
        public void Refresh()
        {
            Dispatcher.BeginInvoke(new Action(InvalidateVisual));
        }
    }

    /// <summary>
    /// Prints the document of a chart control. The stand-in has no page setup and no preview.
    /// </summary>
    public class NPrintManager
    {
        private readonly PrintDialog _printDialog = new PrintDialog();

        public NPrintManager(NDocument document)
        {
        }

        /// <summary>
        /// Shows the printer dialog; the printer chosen is kept for later prints.
        /// </summary>
        public void ShowPrintDialog()
        {
            _printDialog.ShowDialog();
        }

        public void ShowPageSetupDialog()
        {
            throw new NotSupportedException("Page setup is not available in the Nevron chart stand-in.");
        }

        public void ShowPrintPreview()
        {
            throw new NotSupportedException("Print preview is not available in the Nevron chart stand-in.");
        }
    }
}
