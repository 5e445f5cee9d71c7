/*
 * Declares a 58-member ControlWord enum with contiguous values 0 to 57 and a sink interface that
 * receives imported content. The sink takes character and paragraph formats, single characters and
 * paragraph ends, merged fonts, styles and colours, page and tab settings, table start, row, cell
 * and end calls, and pictures. Each merge method hands back a destination index through an out
 * parameter. The interface itself fixes no call order, so the caller must balance the start and
 * end pairs.
 */
using TableRendering;

namespace RtfImport
{
    internal enum ControlWord
        {
            Value0 = 0,
            Value1 = 1,
            Value2 = 2,
            Value3 = 3,
            Value4 = 4,
            Value5 = 5,
            Value6 = 6,
            Value7 = 7,
            Value8 = 8,
            Value9 = 9,
            Value10 = 10,
            Value11 = 11,
            Value12 = 12,
            Value13 = 13,
            Value14 = 14,
            Value15 = 15,
            Value16 = 16,
            Value17 = 17,
            Value18 = 18,
            Value19 = 19,
            Value20 = 20,
            Value21 = 21,
            Value22 = 22,
            Value23 = 23,
            Value24 = 24,
            Value25 = 25,
            Value26 = 26,
            Value27 = 27,
            Value28 = 28,
            Value29 = 29,
            Value30 = 30,
            Value31 = 31,
            Value32 = 32,
            Value33 = 33,
            Value34 = 34,
            Value35 = 35,
            Value36 = 36,
            Value37 = 37,
            Value38 = 38,
            Value39 = 39,
            Value40 = 40,
            Value41 = 41,
            Value42 = 42,
            Value43 = 43,
            Value44 = 44,
            Value45 = 45,
            Value46 = 46,
            Value47 = 47,
            Value48 = 48,
            Value49 = 49,
            Value50 = 50,
            Value51 = 51,
            Value52 = 52,
            Value53 = 53,
            Value54 = 54,
            Value55 = 55,
            Value56 = 56,
            Value57 = 57,
        }
    internal interface IRtfContentSink
    {
        void SyncCharFormat(CharFormat charFormat);
        void SyncParaFormat(ParaFormat paragraphFormat);
        void ExternalInsertChar(char ch);
        void ExternalEndParagraph();
        /// <summary>
        /// As with every out parameter, an implementation must assign destIndex on each return
        /// path, even when it merges nothing.
        /// </summary>
        void ExternalMergeFont(FontEntry fontEntry, out int destIndex);
        void ExternalMergeStyle(string styleName, int styleID, ParaFormat paraFormat, out int destIndex);
        void ExternalMergeColor(System.Drawing.Color color, out int destIndex);
        void SetDefaultTabWidth(int val);
        void SetWidowCtrl(bool val);
        void SetLeftMargin(int val);
        void SetRightMargin(int val);
        void SetPaperWidth(int val);
        void SetPaperHeight(int val);
        void ExternalTableStart();
        /// <summary>
        /// Overload of the parameterless ExternalTableStart that also passes a jq.
        /// </summary>
        void ExternalTableStart(jq table);
        void ExternalInsertTableRow(jv row);
        void ExternalTableRowEnd();
        void ExternalInsertTableCell(TableCell cell);
        void ExternalTableCellEnd();
        void ExternalTableEnd();
        void InsertPicture(System.Drawing.Image image, PictureInfo pictInfo);
    }
}
