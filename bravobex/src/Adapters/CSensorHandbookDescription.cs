/*
 * Sensor variant of the device handbook description that adds one flag, IsZeroValueWritingEnable,
 * which the constructor sets to false.
 */
using telrara.Info;


namespace bravobex.Adapters
{
    public class CSensorHandbookDescription : CDeviceHandbookDescription
    {
        public CSensorHandbookDescription()
        {
            setDefaultValues();
        }

        private void setDefaultValues()
        {
            IsZeroValueWritingEnable = false;
        }

        public bool IsZeroValueWritingEnable
        {
            get;
            set;
        }
    }
}
