/*
 * Contract for one axis's title, auto-scale flag and untyped bounds.
 */
namespace Chart
{
    public interface IAxisSettings
    {
        string Title { set; get; }
        bool IsAutoScale { set; get; }

        object MinValue { set; get; }
        object MaxValue { set; get; }
    }
}
