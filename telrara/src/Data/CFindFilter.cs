/*
 * Holds the query criteria handed to the data stores: section, accepted source ids, a destination
 * id for copies, an inclusive time range, an accepted value range, range borders and peak limits.
 * The time range defaults to MinValue through MaxValue, meaning no time limit, and every double
 * limit defaults to NaN. In the collector, a NaN correct bound means removal has no value
 * condition, and NaN peak limits mark no peaks because comparisons with NaN are false. SourceID is
 * created only by the two-argument constructor; with the parameterless one it stays null until
 * set, while the collector's filtering calls SourceID.Contains.
 */
using System;
using System.Collections.Generic;

namespace telrara.Data
{
    /// <summary>
    /// Класс фильтра данных.
    /// </summary>
    public class CFindFilter : IFindFilter
    {
        //! Начало.
        private DateTime _startDate = DateTime.MinValue;

        //! Конец.
        private DateTime _endDate = DateTime.MaxValue;

        //! Корректное минимальное значение.
        private double _minCorrectValue = double.NaN;

        //! Корректное максимальное значение.
        private double _maxCorrectValue = double.NaN;

        //! Граница диапазона.
        private double _minRangeBorder = double.NaN;

        //! Граница диапазона.
        private double _maxRangeBorder = double.NaN;

        //! Высота пика.
        private double _maxPeakHeight = double.NaN;

        //! Ширина пика.
        private double _maxPeakWidth = double.NaN;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public CFindFilter()
        {
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="sectionID">Идентификатор секции.</param>
        /// <param name="sourceID">Идентификатор объекта.</param>
        public CFindFilter(string sectionID, string sourceID)
        {
            // A single-source filter: the list holds exactly this one id.
            SourceID = new List<string>();
            SourceID.Add(sourceID);
            SectionID = sectionID;
        }

        public string SectionID { get; set; }

        public List<string> SourceID { get; set; }

        public string DestinationID { get; set; }

        public DateTime StartDate
        {
            get
            {
                return _startDate;
            }

            set
            {
                _startDate = value;
            }
        }

        public DateTime EndDate
        {
            get
            {
                return _endDate;
            }

            set
            {
                _endDate = value;
            }
        }

        public bool IsAutoScaleX { get; set; }

        public bool IsUserDefinedInterval { get; set; }

        public double MinCorrectValue
        {
            get
            {
                return _minCorrectValue;
            }

            set
            {
                _minCorrectValue = value;
            }
        }

        public double MaxCorrectValue
        {
            get
            {
                return _maxCorrectValue;
            }

            set
            {
                _maxCorrectValue = value;
            }
        }

        public double MinRangeBorder
        {
            get
            {
                return _minRangeBorder;
            }

            set
            {
                _minRangeBorder = value;
            }
        }

        public double MaxRangeBorder
        {
            get
            {
                return _maxRangeBorder;
            }

            set
            {
                _maxRangeBorder = value;
            }
        }

        /// <summary>
        /// Compared with the absolute difference between a point and the last accepted value, so
        /// spikes up and down count alike.
        /// </summary>
        public double MaxPeakHeight
        {
            get
            {
                return _maxPeakHeight;
            }

            set
            {
                _maxPeakHeight = value;
            }
        }

        /// <summary>
        /// Measured in seconds, since peak detection compares it with TimeSpan.TotalSeconds.
        /// </summary>
        public double MaxPeakWidth
        {
            get
            {
                return _maxPeakWidth;
            }

            set
            {
                _maxPeakWidth = value;
            }
        }
    }
}
