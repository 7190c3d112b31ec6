/*
 * Empty implementation of ISeriesSettings, with no members of its own.
 */
namespace Chart
{
    public class CSeriesSettings : ISeriesSettings
    {

    }
}
