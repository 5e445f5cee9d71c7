using System.Drawing;
using System.IO;


namespace DataDynamics.ActiveReports.Design
{
    /// <summary>
    /// Defines a set of members responsible for toolbox.
    /// </summary>
    public interface IRichEditDesignTarget
    {
        /// <summary>
        /// Gets/sets a background color of source designcontrol.
        /// </summary>
        Color BackColor{get;set;}
        /// <summary>
        /// Gets/sets a color of foreground of source designcontrol.
        /// </summary>
        Color ForeColor{get;set;}
        /// <summary>
        /// Gets/sets a font of source designcontrol.
        /// </summary>
        Font SelectionFont{get;set;}
        /// <summary>
        /// Gets/sets a Rtf–encoded version of text in RichTextBox.
        /// </summary>
        string RTF{get;set;}
        /// <summary>
        /// Gets/sets a selected text from source designcontrol.
        /// </summary>
        string SelectedText{get;set;}
        /// <summary>
        /// Gets/sets a horizontal alignment (left, right, center) to apply to the selection or to the insertion point.
        /// </summary>
        TextAlignment SelectionAlignment{get;set;}

        /// <summary>
        /// Gets/sets whether the selected paragraphs are formatted as a bulleted list; the setting
        /// applies to every paragraph the selection touches, so it reads as one value for the whole
        /// selection.
        /// </summary>
        bool SelectionBullet{get;set;}
        /// <summary>
        /// Gets/sets an offset in points of the selected text's relative to the baseline.
        /// </summary>
        float SelectionCharOffset{get;set;}
        /// <summary>
        /// Gets/sets the number of points the first line of a paragraph hangs from the margin of the said paragraph.
        /// </summary>
        float SelectionHangingIndent{get;set;}
        /// <summary>
        /// Gets/sets the distance in points between the left edge of the RichTextBox and the start of the selected text.
        /// </summary>
        float SelectionIndent{get;set;}
        /// <summary>
        /// Gets/sets the distance in points between the right edge of a RichTextBox, and the right edge of the selected text. 
        /// </summary>
        float SelectionRightIndent{get;set;}
        /// <summary>
        /// Gets/sets the number of characters selected in the RichTextBox.
        /// </summary>
        int SelectionLength{get;set;}
        /// <summary>
        /// Gets/sets the protection state – whether editing and deletion operations are allowed – of the currently selected RTF text.
        /// </summary>
        bool SelectionProtected{get;set;}
        /// <summary>
        /// Gets/sets the starting position of the text selected together with zero-based index of the first character in a RichTextBox.
        /// </summary>
        int SelectionStart{get;set;}
        /// <summary>
        /// Gets/sets a text from the RichTextBox.
        /// </summary>
        string Text{get;set;}

        /// <summary>
        /// Clears a content of RichEditBox.
        /// </summary>
        void Clear();
        /// <summary>
        /// Loads a contents from the specified file into target control.
        /// </summary>
        void LoadFile(string file);
        /// <summary>
        /// Loads a contents from the specified stream into target control.
        /// </summary>
        void LoadFile(Stream stream);
    }
}
