/*
 * Mutable set of layout fields with no behaviour. Because it is a class, every holder of a
 * reference sees the same values, and a new instance starts with zeros, false and empty
 * rectangles.
 */
namespace TableRendering
{
    internal class LayoutInfo
    {
        /// <summary>
        /// The members take the implicit values 0, 1 and 2.
        /// </summary>
        internal enum LayoutKind{ Value0, Value1, Value2}

        internal int Top;
        internal int Bottom;
        internal int Height;
        internal byte Alignment;
        internal int Padding;
        internal byte Flags;
        internal int Spacing;
        internal byte Style;
        internal int Offset;
        internal byte Mode;
        internal bool IsVisible;
        internal bool IsLocked;
        internal bool IsEnabled;
        internal bool IsDirty;
        internal System.Drawing.Rectangle Bounds;
        internal System.Drawing.Rectangle ClipBounds;
        internal bool IsFixed;
        internal float Scale;
        internal int Index;
        internal int Count;
        internal int Level;
        internal int Depth;
        internal int Order;
        internal int Id;
    }
}
