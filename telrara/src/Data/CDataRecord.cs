/*
 * A plain measurement record holding a source id, a free tag, an absolute measure time, a relative
 * time, a parameter name and a numeric value behind the IDataRecord properties. Clone builds a new
 * CDataRecord field by field; since every field is a string, DateTime or double, the copy shares
 * nothing mutable with the original. The collector relies on this when it duplicates sections or
 * renames the source of copies. SourceID and Tag start as empty strings, while ParameterName
 * starts as null.
 */
using System;
using telrara.Common;

namespace telrara.Data
{
    /// <summary>
    /// Класс записи.
    /// </summary>
    public class CDataRecord : IDataRecord, ICloneable
    {
        //! Идентификатор устройства.
        private string _sourceID = string.Empty;

        //! Произвольная метка.
        private string _tag = string.Empty;

        //! Время измерения.
        private DateTime _measureTime;

        //! Относительное время.
        private double _relativeTime;

        //! Имя параметра.
        private string _parameterName;

        //! Значение.
        private double _value;

        /// <summary>
        /// Метод создает копию записи и возвращает ее.
        /// </summary>
        /// <returns>Возвращает копию записи.</returns>
        public object Clone()
        {
            CDataRecord ret = new CDataRecord();
            ret.SourceID = this._sourceID;
            ret.Tag = this._tag;
            ret.MeasureTime = this._measureTime;
            ret.RelativeTime = this._relativeTime;
            ret.ParameterName = this._parameterName;
            ret.Value = this._value;

            return ret;
        }

        /// <summary>
        /// SourceID is the key the collector uses for source filtering, grouping and peak
        /// detection.
        /// </summary>
        public string SourceID
        {
            get
            {
                return _sourceID;
            }

            set
            {
                _sourceID = value;
            }
        }

        public string Tag
        {
            get
            {
                return _tag;
            }

            set
            {
                _tag = value;
            }
        }

        public DateTime MeasureTime
        {
            get
            {
                return _measureTime;
            }

            set
            {
                _measureTime = value;
            }
        }

        /// <summary>
        /// RelativeTime is, together with SourceID and MeasureTime, part of the collector's
        /// uniqueness check.
        /// </summary>
        public double RelativeTime
        {
            get
            {
                return _relativeTime;
            }

            set
            {
                _relativeTime = value;
            }
        }

        public string ParameterName
        {
            get
            {
                return _parameterName;
            }

            set
            {
                _parameterName = value;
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
    }
}
