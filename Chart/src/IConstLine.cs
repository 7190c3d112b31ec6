/*
 * Contract for a constant line: target axis id, level, length, time span, colour and label text.
 */
using System;
using System.Drawing;

namespace Chart
{
    public interface IConstLine
    {
        string AxisId { set; get; }

        DateTime StartTime { set; get; }
        DateTime EndTime { set; get; }
        double Length { set; get; }
        double Value { set; get; }

        Color Color { set; get; }
        string Text { set; get; }
    }
}
