using System;

namespace telrara.Data
{
    /// <summary>
    /// One time-stamped measured value; ICloneable lets a record be copied.
    /// </summary>
    public interface IDataRecord : ICloneable
    {
        ///<Идентификатор генератора записи</summary>
        string SourceID { get; set; }

        ///<Тэг записи</summary>
        string Tag { get; set; }

        ///<Время измерения</summary>
        DateTime MeasureTime { get; set; }

        ///<Имя параметра</summary>
        string ParameterName { get; set; }

        ///<Отновительное время, начиная с первой записи в секции</summary>
        double RelativeTime { get; set; }

        ///<Значение</summary>
        double Value { get; set; }
    }
}
