// Stand-in for the Nevron graphics core lengths and units (vendor library, not served by NuGet
// here). Written from the calls made by Chart.CChart only; plain values, no WPF types.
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

        public NLength(float value, NGraphicsUnit unit)
        {
            Value = value;
            Unit = unit;
            IsRelative = false;
        }

        public NLength(float value, NRelativeUnit unit)
        {
            Value = value;
            Unit = NGraphicsUnit.Point;
            IsRelative = true;
        }

        public float Value { get; }
        public NGraphicsUnit Unit { get; }
        /// <summary>
        /// True for a percentage of the parent.
        /// </summary>
        public bool IsRelative { get; }
    }

    public struct NPointL
    {
        public NPointL(NLength x, NLength y) { X = x; Y = y; }
        public NLength X { get; }
        public NLength Y { get; }
    }

    public struct NSizeL
    {
        public NSizeL(NLength width, NLength height) { Width = width; Height = height; }
        public NLength Width { get; }
        public NLength Height { get; }
    }

    public struct NMarginsL
    {
        public NMarginsL(NLength left, NLength top, NLength right, NLength bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }
        public NLength Left { get; }
        public NLength Top { get; }
        public NLength Right { get; }
        public NLength Bottom { get; }
    }
}
