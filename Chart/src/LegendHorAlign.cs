namespace Chart
{
    /// <summary>
    /// Horizontal legend alignment. A value ORed with a LegendVertAlign value is read as a
    /// System.Drawing.ContentAlignment (TopLeft = 1, TopRight = 4); as the legend data mode the
    /// value is read as the expand mode (LEFT = 1 = rows only).
    /// </summary>
    public enum LegendHorAlign
    {
        LEGEND_HOR_ALIGN_LEFT = 1,
        LEGEND_HOR_ALIGN_RIGHT = 4
    }
}
