/*
 * Describes one constant line on an axis as plain state: axis id, level, length, colour, label
 * text and start and end times. CChart.addConstLine reads it to build a two-point series, using
 * Text as the series id and AxisId to pick both the axis and the enable flag that gates it.
 */
using System;
using System.Drawing;

namespace Chart
{
    public class CConstLine : IConstLine
    {
        private string _axisId = string.Empty;
        private double _value;
        private double _length;
        private Color _color;
        private string _text;
        private DateTime _startTime;
        private DateTime _endTime;

        /// <summary>
        /// Sets only the axis, colour and level; Length stays 0, which addConstLine rejects, so a
        /// length of at least 0.1 must be set afterwards.
        /// </summary>
        public CConstLine(string axisId, Color color, double value)
        {
            _axisId = axisId;
            _color = color;
            _value = value;
        }
        /// <summary>
        /// Leaves AxisId empty and Text null; every value must be set through the properties.
        /// </summary>
        public CConstLine()
        {

        }
        #region IConstLine Members

        public string AxisId
        {
            get
            {
                return _axisId;
            }
            set
            {
                _axisId = value;
            }
        }

        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
            }
        }

        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        public double Length
        {
            get
            {
                return _length;
            }
            set
            {
                _length = value;
            }
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }

        public DateTime StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
            }
        }

        public DateTime EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                _endTime = value;
            }
        }

        #endregion
    }
}
