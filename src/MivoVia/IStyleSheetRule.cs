/*
 * Public contract for a style rule. It exposes the font parts both separately and as one Font,
 * along with colours, alignment, white-space mode, its CSS text and declaration, a class name, a
 * charset, and links to its parent rule and sheet.
 */
namespace MivoVia
{
    public interface IStyleSheetRule
    {
        string FontFamily { get; set; }
        float FontSize { get; set; }
        ddFontStyleTypes FontStyle { get; set; }
        ddFontWeightTypes FontWeight { get; set; }
        ddTextDecorationTypes TextDecoration { get; set; }
        System.Drawing.Font Font { get; set; }
        System.Drawing.Color BackColor { get; set; }
        System.Drawing.Color ForeColor { get; set; }
        ddTextAlignTypes TextAlign { get; set; }
        ddVerticalAlignTypes VerticalAlign { get; set; }
        ddWhiteSpaceTypes WhiteSpace { get; set; }
        string CSSText { get; set; }
        IStyleSheetRule ParentStyleSheetRule { get; set; }
        /// <summary>
        /// Unlike ParentStyleSheetRule, the owning sheet can only be read through this interface.
        /// </summary>
        StyleSheet ParentStyleSheet { get; }
        string ClassName { get; set; }
        CSSDeclaration Declaration { get; }
        string DdCharset { get; set; }
    }
}
