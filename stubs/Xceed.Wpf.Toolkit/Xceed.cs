// Stand-in for Xceed's Extended WPF Toolkit (vendor library, not served by NuGet here). Written
// from the calls made by bravobexChartView only: DateTimePicker.Value and MessageBox.Show(string).
using System;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A text box that takes a date and time typed in the current culture; Value is null while the
    /// text is not a date.
    /// </summary>
    public class DateTimePicker : TextBox
    {
        public DateTime? Value
        {
            get
            {
                DateTime value;
                return DateTime.TryParse(Text, out value) ? value : (DateTime?)null;
            }
            set
            {
                Text = value.HasValue ? value.Value.ToString() : string.Empty;
            }
        }
    }

    /// <summary>
    /// Hands the message on to the WPF message box.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageText)
        {
            return System.Windows.MessageBox.Show(messageText);
        }
    }
}
