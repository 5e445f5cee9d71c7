/*
 * Value type holding a colour with an importance flag, weight, scale and text. It is copied on
 * assignment.
 */
namespace MivoVia
{
    internal struct CssColorValue
    {
        public bool IsImportant;
        public System.Drawing.Color Tint;
        public int Weight;
        public float Scale;
        public string Text;
    }
}
