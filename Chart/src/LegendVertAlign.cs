namespace Chart
{
    /// <summary>
    /// Vertical legend alignment. TOP is 0 so that TOP ORed with a LegendHorAlign value is the top
    /// row of System.Drawing.ContentAlignment; as the legend data mode the value is read as the
    /// predefined legend style (CENTER = 1 = at the right, centred).
    /// </summary>
    public enum LegendVertAlign
    {
        LEGEND_VERT_ALIGN_TOP = 0,
        LEGEND_VERT_ALIGN_CENTER = 1
    }
}
