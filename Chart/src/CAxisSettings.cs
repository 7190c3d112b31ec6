/*
 * Holds one axis's display options as plain mutable state: a title, an auto-scale flag and
 * optional bounds, with no validation or link between them.
 */
namespace Chart
{
    public class CAxisSettings : IAxisSettings
    {
        /// <summary>
        /// The defaults describe an untitled axis with auto-scaling on and both bounds null.
        /// </summary>
        protected string _title = string.Empty;
        protected bool _isAutoScale = true;
        /// <summary>
        /// The bounds are typed as object, so value types are boxed here and callers must know the
        /// axis's value kind to read them back.
        /// </summary>
        protected object _minValue;
        protected object _maxValue;

        #region IAxisSettings Members

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        public bool IsAutoScale
        {
            get
            {
                return _isAutoScale;
            }
            set
            {
                _isAutoScale = value;
            }
        }
        public object MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                _minValue = value;
            }
        }

        public object MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                _maxValue = value;
            }
        }
        #endregion
    }
}
