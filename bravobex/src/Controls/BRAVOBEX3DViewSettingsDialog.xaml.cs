using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using telrara.Buses;
using bravobex.Info;

namespace bravobex.Controls
{
    /// <summary>
    /// Настройки 3D вида: цвета зон, которыми окрашиваются части модели.
    /// 3D view settings: the zone colours the meshes are painted with (ConfigBus CriticalHighColor,
    /// WarningHighColor, WarningLowColor, CriticalLowColor, the same defaults the meshes use).
    /// OK stores them and sends VIEW_3D_SETTINGS_CHANGED, on which the 3D view redraws.
    /// </summary>
    public partial class BRAVOBEX3DViewSettingsDialog : Window
    {
        public BRAVOBEX3DViewSettingsDialog()
        {
            InitializeComponent();
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.Owner = ParameterBus.getParameter<Window>("MainWindow", null);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MessageBus.sendQuery((int)telrara.Info.QueryCode.LOCALIZE_WINDOW, "Window", this);
            this.txtCriticalHighColor.Text = ConfigBus.getParameter<Color>("CriticalHighColor", Colors.Red).ToString();
            this.txtWarningHighColor.Text = ConfigBus.getParameter<Color>("WarningHighColor", Colors.Yellow).ToString();
            this.txtWarningLowColor.Text = ConfigBus.getParameter<Color>("WarningLowColor", Colors.Yellow).ToString();
            this.txtCriticalLowColor.Text = ConfigBus.getParameter<Color>("CriticalLowColor", Colors.Red).ToString();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Color criticalHigh, warningHigh, warningLow, criticalLow;
            // Colours are written as ConfigBus reads them ("#AARRGGBB" or a colour name); a text
            // that is not a colour keeps the dialog open and stores nothing.
            try
            {
                criticalHigh = (Color)ColorConverter.ConvertFromString(this.txtCriticalHighColor.Text);
                warningHigh = (Color)ColorConverter.ConvertFromString(this.txtWarningHighColor.Text);
                warningLow = (Color)ColorConverter.ConvertFromString(this.txtWarningLowColor.Text);
                criticalLow = (Color)ColorConverter.ConvertFromString(this.txtCriticalLowColor.Text);
            }
            catch (Exception)
            {
                MessageBox.Show(LocalizerBus.getL("WrongValue"));
                return;
            }

            ConfigBus.setParameter("CriticalHighColor", criticalHigh);
            ConfigBus.setParameter("WarningHighColor", warningHigh);
            ConfigBus.setParameter("WarningLowColor", warningLow);
            ConfigBus.setParameter("CriticalLowColor", criticalLow);

            MessageBus.sendMessage((int)BRAVOBEXMessageCode.VIEW_3D_SETTINGS_CHANGED, null);

            this.DialogResult = true;
            this.Close();
        }
    }
}
