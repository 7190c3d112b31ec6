/*
 * Groups the X and Y axis settings of a chart; the constructor gives each one a fresh
 * CAxisSettings, so both stay non-null until a setter replaces them.
 */
namespace Chart
{
    public class CChartSettings : IChartSettings
    {
        /// <summary>
        /// The setters store the given reference, so later changes made through that object show up
        /// here.
        /// </summary>
        private IAxisSettings _oxSettings;
        private IAxisSettings _oySettings;

        public CChartSettings()
        {
            this._oxSettings = new CAxisSettings();
            this._oySettings = new CAxisSettings();
        }
        #region IChartSettings Members

        public IAxisSettings OXAxisSettings
        {
            get
            {
                return _oxSettings;
            }
            set
            {
                _oxSettings = value;
            }
        }

        public IAxisSettings OYAxisSettings
        {
            get
            {
                return _oySettings;
            }
            set
            {
                _oySettings = value;
            }
        }
        #endregion
    }
}
