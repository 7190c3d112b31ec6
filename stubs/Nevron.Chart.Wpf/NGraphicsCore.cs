// Stand-in for the Nevron graphics core lengths and units (vendor library, not served by NuGet
// here). Written from the calls made by Chart.CChart only; nothing is drawn, so the values are
// not kept. No WPF types.
namespace Nevron.GraphicsCore
{
    public enum NGraphicsUnit { Point, Pixel }
    public enum NRelativeUnit { ParentPercentage }

    /// <summary>
    /// A length in a graphics unit (points by default) or relative to the parent.
    /// </summary>
    public struct NLength
    {
        public NLength(float value) : this(value, NGraphicsUnit.Point) { }

        public NLength(float value, NGraphicsUnit unit) { }

        public NLength(float value, NRelativeUnit unit) { }
    }

    public struct NPointL
    {
        public NPointL(NLength x, NLength y) { }
    }

    public struct NSizeL
    {
        public NSizeL(NLength width, NLength height) { }
    }

    public struct NMarginsL
    {
        public NMarginsL(NLength left, NLength top, NLength right, NLength bottom) { }
    }
}
