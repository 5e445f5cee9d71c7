/*
 * Stores the values of one CSS rule's declarations in groups of CSSValue fields (font, color,
 * text, margin and border, position, display and more) and turns them back into CSS text.
 * AppendValue sends each longhand property id to its field and records the id in propertyOrder.
 * AddProperty keeps each id there once, at the position where it was last set. AppendUnknownValue
 * keeps raw name/text pairs under negative keys in the same order list. GetValue(eCSSProperty)
 * reads one longhand field back, while GetValue(eCSSProperty, ref string) formats a longhand or
 * builds a shorthand from its longhands, and hands the work to importantDeclaration when that
 * holds the property. ToString walks propertyOrder, joining name and value pairs, and Reset
 * empties everything so the object can be filled again.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;



namespace MivoVia
{
    /// <summary>
    /// This class encapsulates the values for declarations of properties.
    /// </summary>
    /// 
    /// <remarks>
    /// CSSDeclaration exposes an API used to manipulate values for
    /// CSS properties.
    /// </remarks>
    /// 
    public class CSSDeclaration
    {
        /// <summary>
        /// Every construction calls the two static helper initializers before any field is touched.
        /// It then creates an empty order list and marks the background color's unit as Null, so
        /// the Background shorthand and GetValue report it as unset until AppendValue assigns one.
        /// </summary>
        public CSSDeclaration()
        {
            // CssPropertyHelper's lookups are used later by the string formatters (LookupEnum,
            // LookupPropertyName, Color_HexToRGBColorString) and by GetValueIsImportant(string),
            // so it is initialized before they can run.
            CssPropertyHelper.Initialize();
            CssDefaults.Initialize();

            // Initialize fields
            propertyOrder = new ArrayList();

            // A Null unit is the marker every formatter in this class tests for "not set":
            // AppendValueToString returns false for it and the shorthands skip or stop on it.
            m_pColor.m_vBackColor.Unit = eCSSUnit.Null;
        }

        /// <summary>
        /// Reset the declaration to uninitialized values and prepare for
        /// new declarations.
        /// </summary>
        public void Reset()
        {
            // Each value group resets its own fields. The order of these calls does not matter
            // because the groups share no state with each other.
            m_pFont.Reset();
            m_pColor.Reset();
            m_pText.Reset();
            m_pMargin.Reset();
            m_pPosition.Reset();
            m_pList.Reset();
            m_pDisplay.Reset();
            m_pTable.Reset();
            m_pBreaks.Reset();
            m_pPage.Reset();
            m_pContent.Reset();
            m_pUserInterface.Reset();
            m_pAural.Reset();
            // When an important declaration exists it is reset in place rather than dropped, so
            // GetValueIsImportant and the string GetValue still consult the same object
            // afterwards.
            if (importantDeclaration != null)
                importantDeclaration.Reset();
            m_pLine.Reset();
            m_pMisc.Reset();

            // The order list and the unknown table are cleared together, so afterwards Count
            // returns 0 and ToString returns an empty string. AppendUnknownValue's keys start
            // again at -2 because they are computed from the table's count.
            propertyOrder.Clear();
            m_unknownPropTable.Clear();

        }

        /// <summary>
        /// Sets a new value for the specified property
        /// </summary>
        /// <param name="aProperty"></param>
        /// <param name="aValue"></param>
        public void AppendValue(eCSSProperty aProperty, CSSValue aValue)
        {
            // Two-level dispatch: the outer case list picks the group and the inner switch picks
            // the field, replacing whatever the field held. An id that matches no case here, such
            // as a shorthand like Margin or Font, stores nothing but still reaches the ordering
            // step at the end when its value is non-null. Unknown and Count throw instead of
            // storing.
            switch (aProperty)
            {
                // CSSFont
                case eCSSProperty.Font_family:
                case eCSSProperty.Font_size:
                case eCSSProperty.Font_size_adjust:
                case eCSSProperty.Font_stretch:
                case eCSSProperty.Font_style:
                case eCSSProperty.Font_variant:
                case eCSSProperty.Font_weight:
                    // Font ids map one to one onto m_pFont fields, and GetValue reads the same
                    // fields. The Font shorthand in the string GetValue writes nothing unless
                    // m_vSize is set.
                    switch (aProperty)
                    {
                        case eCSSProperty.Font_family:
                            this.m_pFont.m_vFamily = aValue;
                            break;

                        case eCSSProperty.Font_style:
                            this.m_pFont.m_vStyle = aValue;
                            break;

                        case eCSSProperty.Font_variant:
                            this.m_pFont.m_vVariant = aValue;
                            break;

                        case eCSSProperty.Font_weight:
                            this.m_pFont.m_vWeight = aValue;
                            break;

                        case eCSSProperty.Font_size:
                            this.m_pFont.m_vSize = aValue;
                            break;

                        case eCSSProperty.Font_size_adjust:
                            this.m_pFont.m_vSizeAdjust = aValue;
                            break;

                        case eCSSProperty.Font_stretch:
                            this.m_pFont.m_vStretch = aValue;
                            break;
                    }
                    break;

                // CSSColor
                case eCSSProperty.Background_attachment:
                case eCSSProperty.Background_color:
                case eCSSProperty.Background_image:
                case eCSSProperty.Background_repeat:
                case eCSSProperty.Background_x_position:
                case eCSSProperty.Background_y_position:
                case eCSSProperty.Color:
                case eCSSProperty.Cursor:
                case eCSSProperty.Opacity:
                    // Background position is stored as separate x and y values. The Background and
                    // Background_position shorthands write the pair only when both are set.
                    switch (aProperty)
                    {
                        case eCSSProperty.Color:
                            this.m_pColor.m_vColor = aValue;
                            break;

                        case eCSSProperty.Background_color:
                            this.m_pColor.m_vBackColor = aValue;
                            break;

                        case eCSSProperty.Background_image:
                            this.m_pColor.m_vBackImage = aValue;
                            break;

                        case eCSSProperty.Background_repeat:
                            this.m_pColor.m_vBackRepeat = aValue;
                            break;

                        case eCSSProperty.Background_attachment:
                            this.m_pColor.m_vBackAttachment = aValue;
                            break;

                        case eCSSProperty.Background_x_position:
                            this.m_pColor.m_vBackPositionX = aValue;
                            break;

                        case eCSSProperty.Background_y_position:
                            this.m_pColor.m_vBackPositionY = aValue;
                            break;
						
                        // Cursor is a linked value list. Storing the head value and setting
                        // m_oNext to null leaves a one-entry list, so the string GetValue, which
                        // walks the chain, writes only this value.
                        case eCSSProperty.Cursor:
                            this.m_pColor.m_vlCursor.m_vValue = aValue;
                            this.m_pColor.m_vlCursor.m_oNext = null;
                            break;

                        case eCSSProperty.Opacity:
                            this.m_pColor.m_vOpacity = aValue;
                            break;

                    }
                    break;

                // CSSText
                case eCSSProperty.Letter_spacing:
                case eCSSProperty.Line_height:
                case eCSSProperty.Text_align:
                case eCSSProperty.Text_decoration:
                case eCSSProperty.Text_indent:
                case eCSSProperty.Text_transform:
                case eCSSProperty.Unicode_bidi:
                case eCSSProperty.Vertical_align:
                case eCSSProperty.White_space:
                case eCSSProperty.Word_spacing:
                    // Line_height lives in the text group but is also read by the Font shorthand,
                    // which appends it after a slash when it is set.
                    switch (aProperty)
                    {
                        case eCSSProperty.Letter_spacing:
                            this.m_pText.m_vLetterSpacing = aValue;
                            break;
                        
						case eCSSProperty.Text_decoration:
                            this.m_pText.m_vDecoration = aValue;
                            break;

                        case eCSSProperty.Text_transform:
                            this.m_pText.m_vTextTransform = aValue;
                            break;

                        case eCSSProperty.Text_align:
                            this.m_pText.m_vTextAlign = aValue;
                            break;

                        case eCSSProperty.Text_indent:
                            this.m_pText.m_vTextIndent = aValue;
                            break;

                        case eCSSProperty.Unicode_bidi:
                            this.m_pText.m_vUnicodeBidi = aValue;
                            break;

                        case eCSSProperty.Line_height:
                            this.m_pText.m_vLineHeight = aValue;
                            break;
						
                        case eCSSProperty.Vertical_align:
                            this.m_pText.m_vVerticalAlign = aValue;
                            break;

                        case eCSSProperty.White_space:
                            this.m_pText.m_vWhiteSpace = aValue;
                            break;

                        case eCSSProperty.Word_spacing:
                            this.m_pText.m_vWordSpacing = aValue;
                            break;

                    }
                    break;

                case eCSSProperty.Text_shadow_color:
                case eCSSProperty.Text_shadow_radius:
                case eCSSProperty.Text_shadow_x:
                case eCSSProperty.Text_shadow_y:
                    // The four text-shadow parts go into the first shadow of m_pTextShadow. The
                    // Text_shadow formatter needs all four set before it writes any shadow.
                    switch (aProperty)
                    {
                        case eCSSProperty.Text_shadow_color:
                            this.m_pText.m_pTextShadow.m_vColor = aValue;
                            break;

                        case eCSSProperty.Text_shadow_radius:
                            this.m_pText.m_pTextShadow.m_vRadius = aValue;
                            break;

                        case eCSSProperty.Text_shadow_x:
                            this.m_pText.m_pTextShadow.m_vXOffset = aValue;
                            break;

                        case eCSSProperty.Text_shadow_y:
                            this.m_pText.m_pTextShadow.m_vYOffset = aValue;
                            break;
                    }
                    // Whichever of the four parts was set, the shadow chain is cut to its first
                    // entry.
                    this.m_pText.m_pTextShadow.m_oNext = null;
                    break;

                // CSSDisplay
                case eCSSProperty.Clear:
                case eCSSProperty.Direction:
                case eCSSProperty.Display:
                case eCSSProperty.Float:
                case eCSSProperty.Overflow:
                case eCSSProperty.Visibility:
                    switch (aProperty)
                    {
                        case eCSSProperty.Float:
                            this.m_pDisplay.m_vFloat = aValue;
                            break;

                        case eCSSProperty.Clear:
                            this.m_pDisplay.m_vClear = aValue;
                            break;

                        case eCSSProperty.Display:
                            this.m_pDisplay.m_vDisplay = aValue;
                            break;

                        case eCSSProperty.Direction:
                            this.m_pDisplay.m_vDirection = aValue;
                            break;

                        case eCSSProperty.Visibility:
                            this.m_pDisplay.m_vVisibility = aValue;
                            break;

                        case eCSSProperty.Overflow:
                            this.m_pDisplay.m_vOverflow = aValue;
                            break;
                    }
                    break;

                // CSSDisplay.Rect
                case eCSSProperty.Clip_bottom:
                case eCSSProperty.Clip_left:
                case eCSSProperty.Clip_right:
                case eCSSProperty.Clip_top:
                    // Clip edges fill a CSSRect. The Clip shorthand is written as rect(top right
                    // bottom left) only once IsRectRelevant sees all four edges set.
                    switch (aProperty)
                    {
                        case eCSSProperty.Clip_top:
                            this.m_pDisplay.m_rcClip.m_vTop = aValue;
                            break;

                        case eCSSProperty.Clip_right:
                            this.m_pDisplay.m_rcClip.m_vRight = aValue;
                            break;

                        case eCSSProperty.Clip_bottom:
                            this.m_pDisplay.m_rcClip.m_vBottom = aValue;
                            break;

                        case eCSSProperty.Clip_left:
                            this.m_pDisplay.m_rcClip.m_vLeft = aValue;
                            break;
                    }
                    break;

                // CSSMargin
                case eCSSProperty.Margin_bottom:
                case eCSSProperty.Margin_left:
                case eCSSProperty.Margin_right:
                case eCSSProperty.Margin_top:
                    // Margin, padding and the three border rectangles below all follow one
                    // pattern: each side id writes one CSSRect field, and the matching four-side
                    // shorthand in the string GetValue needs every side set.
                    switch (aProperty)
                    {
                        case eCSSProperty.Margin_top:
                            this.m_pMargin.m_rcMargin.m_vTop = aValue;
                            break;

                        case eCSSProperty.Margin_right:
                            this.m_pMargin.m_rcMargin.m_vRight = aValue;
                            break;

                        case eCSSProperty.Margin_bottom:
                            this.m_pMargin.m_rcMargin.m_vBottom = aValue;
                            break;

                        case eCSSProperty.Margin_left:
                            this.m_pMargin.m_rcMargin.m_vLeft = aValue;
                            break;
                    }
                    break;

                // CSSMargin
                case eCSSProperty.Padding_bottom:
                case eCSSProperty.Padding_left:
                case eCSSProperty.Padding_right:
                case eCSSProperty.Padding_top:
                    switch (aProperty)
                    {
                        case eCSSProperty.Padding_top:
                            this.m_pMargin.m_rcPadding.m_vTop = aValue;
                            break;

                        case eCSSProperty.Padding_right:
                            this.m_pMargin.m_rcPadding.m_vRight = aValue;
                            break;

                        case eCSSProperty.Padding_bottom:
                            this.m_pMargin.m_rcPadding.m_vBottom = aValue;
                            break;

                        case eCSSProperty.Padding_left:
                            this.m_pMargin.m_rcPadding.m_vLeft = aValue;
                            break;
                    }
                    break;

                // CSSMargin
                case eCSSProperty.Border_bottom_width:
                case eCSSProperty.Border_left_width:
                case eCSSProperty.Border_right_width:
                case eCSSProperty.Border_top_width:
                    // The per-side shorthands Border_top, Border_right, Border_bottom and
                    // Border_left read width, style and color from the same side of three separate
                    // rectangles.
                    switch (aProperty)
                    {
                        case eCSSProperty.Border_top_width:
                            this.m_pMargin.m_rcBorderWidth.m_vTop = aValue;
                            break;
						
                        case eCSSProperty.Border_right_width:
                            this.m_pMargin.m_rcBorderWidth.m_vRight = aValue;
                            break;

                        case eCSSProperty.Border_bottom_width:
                            this.m_pMargin.m_rcBorderWidth.m_vBottom = aValue;
                            break;

                        case eCSSProperty.Border_left_width:
                            this.m_pMargin.m_rcBorderWidth.m_vLeft = aValue;
                            break;
                    }
                    break;

                // CSSMargin
                case eCSSProperty.Border_bottom_color:
                case eCSSProperty.Border_left_color:
                case eCSSProperty.Border_right_color:
                case eCSSProperty.Border_top_color:
                    switch (aProperty)
                    {
                        case eCSSProperty.Border_top_color:
                            this.m_pMargin.m_rcBorderColor.m_vTop = aValue;
                            break;

                        case eCSSProperty.Border_right_color:
                            this.m_pMargin.m_rcBorderColor.m_vRight = aValue;
                            break;

                        case eCSSProperty.Border_bottom_color:
                            this.m_pMargin.m_rcBorderColor.m_vBottom = aValue;
                            break;

                        case eCSSProperty.Border_left_color:
                            this.m_pMargin.m_rcBorderColor.m_vLeft = aValue;
                            break;
                    }
                    break;

                // CSSMargin
                case eCSSProperty.Border_bottom_style:
                case eCSSProperty.Border_left_style:
                case eCSSProperty.Border_right_style:
                case eCSSProperty.Border_top_style:
                    switch (aProperty)
                    {
                        case eCSSProperty.Border_top_style:
                            this.m_pMargin.m_rcBorderStyle.m_vTop = aValue;
                            break;

                        case eCSSProperty.Border_right_style:
                            this.m_pMargin.m_rcBorderStyle.m_vRight = aValue;
                            break;

                        case eCSSProperty.Border_bottom_style:
                            this.m_pMargin.m_rcBorderStyle.m_vBottom = aValue;
                            break;

                        case eCSSProperty.Border_left_style:
                            this.m_pMargin.m_rcBorderStyle.m_vLeft = aValue;
                            break;
                    }
                    break;

                // CSSMargin
                case eCSSProperty.border_radius_topLeft:
                case eCSSProperty.border_radius_topRight:
                case eCSSProperty.border_radius_bottomLeft:
                case eCSSProperty.border_radius_bottomRight:
                    // Corners are stored clockwise from the top-left: topLeft in m_vTop, topRight
                    // in m_vRight, bottomRight in m_vBottom and bottomLeft in m_vLeft. The
                    // border_radius formatter writes them back in that same order.
                    switch (aProperty)
                    {
                        case eCSSProperty.border_radius_topLeft:
                            this.m_pMargin.m_rcBorderRadius.m_vTop = aValue;
                            break;

                        case eCSSProperty.border_radius_topRight:
                            this.m_pMargin.m_rcBorderRadius.m_vRight = aValue;
                            break;

                        case eCSSProperty.border_radius_bottomRight:
                            this.m_pMargin.m_rcBorderRadius.m_vBottom = aValue;
                            break;
                        case eCSSProperty.border_radius_bottomLeft:
                            this.m_pMargin.m_rcBorderRadius.m_vLeft = aValue;
                            break;
                    }
                    break;

                // CSSMargin
                case eCSSProperty.outline_radius_topLeft:
                case eCSSProperty.outline_radius_topRight:
                case eCSSProperty.outline_radius_bottomLeft:
                case eCSSProperty.outline_radius_bottomRight:
                    // Uses the same corner-to-side mapping as border radius, on a separate
                    // rectangle that the outline_radius shorthand reads.
                    switch (aProperty)
                    {
                        case eCSSProperty.outline_radius_topLeft:
                            this.m_pMargin.m_rcOutlineRadius.m_vTop = aValue;
                            break;

                        case eCSSProperty.outline_radius_topRight:
                            this.m_pMargin.m_rcOutlineRadius.m_vRight = aValue;
                            break;

                        case eCSSProperty.outline_radius_bottomRight:
                            this.m_pMargin.m_rcOutlineRadius.m_vBottom = aValue;
                            break;
                        case eCSSProperty.outline_radius_bottomLeft:
                            this.m_pMargin.m_rcOutlineRadius.m_vLeft = aValue;
                            break;
                    }
                    break;

                // CSSMargin
                case eCSSProperty.Float_edge:
                case eCSSProperty.Outline_color:
                case eCSSProperty.Outline_style:
                case eCSSProperty.Outline_width:
                    // Float_edge shares this group with the outline values, but the Outline
                    // shorthand writes only color, style and width, so Float_edge is written only
                    // on its own.
                    switch (aProperty)
                    {
                        case eCSSProperty.Outline_width:
                            this.m_pMargin.m_vOutlineWidth = aValue;
                            break;

                        case eCSSProperty.Outline_color:
                            this.m_pMargin.m_vOutlineColor = aValue;
                            break;

                        case eCSSProperty.Outline_style:
                            this.m_pMargin.m_vOutlineStyle = aValue;
                            break;

                        case eCSSProperty.Float_edge:
                            this.m_pMargin.m_vFloatEdge = aValue;
                            break;
                    }
                    break;

                // CSSPosition
                case eCSSProperty.Box_sizing:
                case eCSSProperty.Height:
                case eCSSProperty.Max_height:
                case eCSSProperty.Max_width:
                case eCSSProperty.Min_height:
                case eCSSProperty.Min_width:
                case eCSSProperty.Position:
                case eCSSProperty.Width:
                case eCSSProperty.Z_index:
                    // Sizes, box sizing and z-index are plain fields. No shorthand reads them, so
                    // they appear in text only through the default single-value path.
                    switch (aProperty)
                    {
                        case eCSSProperty.Position:
                            this.m_pPosition.m_vPosition = aValue;
                            break;

                        case eCSSProperty.Width:
                            this.m_pPosition.m_vWidth = aValue;
                            break;

                        case eCSSProperty.Min_width:
                            this.m_pPosition.m_vMinWidth = aValue;
                            break;

                        case eCSSProperty.Max_width:
                            this.m_pPosition.m_vMaxWidth = aValue;
                            break;

                        case eCSSProperty.Min_height:
                            this.m_pPosition.m_vMinHeight = aValue;
                            break;

                        case eCSSProperty.Max_height:
                            this.m_pPosition.m_vMaxHeight = aValue;
                            break;

                        case eCSSProperty.Height:
                            this.m_pPosition.m_vHeight = aValue;
                            break;

                        case eCSSProperty.Box_sizing:
                            this.m_pPosition.m_vBoxSizing = aValue;
                            break;

                        case eCSSProperty.Z_index:
                            this.m_pPosition.m_vZIndex = aValue;
                            break;
                    }
                    break;

                // CSSPosition.Rect
                case eCSSProperty.Bottom:
                case eCSSProperty.Left:
                case eCSSProperty.Right:
                case eCSSProperty.Top:
                    // Offsets go into m_rcOffset. No shorthand case in the string GetValue reads
                    // this rectangle.
                    switch (aProperty)
                    {
                        case eCSSProperty.Top:
                            this.m_pPosition.m_rcOffset.m_vTop = aValue;
                            break;

                        case eCSSProperty.Right:
                            this.m_pPosition.m_rcOffset.m_vRight = aValue;
                            break;

                        case eCSSProperty.Bottom:
                            this.m_pPosition.m_rcOffset.m_vBottom = aValue;
                            break;

                        case eCSSProperty.Left:
                            this.m_pPosition.m_rcOffset.m_vLeft = aValue;
                            break;
                    }
                    break;

                // CSSList
                case eCSSProperty.List_style_image:
                case eCSSProperty.List_style_position:
                case eCSSProperty.List_style_type:
                    // The List_style shorthand writes these three as type, then position, then
                    // image.
                    switch (aProperty)
                    {
                        case eCSSProperty.List_style_type:
                            this.m_pList.m_vType = aValue;
                            break;

                        case eCSSProperty.List_style_image:
                            this.m_pList.m_vImage = aValue;
                            break;

                        case eCSSProperty.List_style_position:
                            this.m_pList.m_vPosition = aValue;
                            break;
                    }
                    break;

                // CSSTable
                case eCSSProperty.Border_collapse:
                case eCSSProperty.Border_x_spacing:
                case eCSSProperty.Border_y_spacing:
                case eCSSProperty.Caption_side:
                case eCSSProperty.Empty_cells:
                case eCSSProperty.Table_layout:
                    // Border spacing is stored as separate x and y values. The Border_spacing
                    // formatter writes nothing unless x is set.
                    switch (aProperty)
                    {
                        case eCSSProperty.Border_collapse:
                            this.m_pTable.m_vBorderCollapse = aValue;
                            break;

                        case eCSSProperty.Border_x_spacing:
                            this.m_pTable.m_vBorderSpacingX = aValue;
                            break;

                        case eCSSProperty.Border_y_spacing:
                            this.m_pTable.m_vBorderSpacingY = aValue;
                            break;

                        case eCSSProperty.Caption_side:
                            this.m_pTable.m_vCaptionSide = aValue;
                            break;

                        case eCSSProperty.Empty_cells:
                            this.m_pTable.m_vEmptyCells = aValue;
                            break;

                        case eCSSProperty.Table_layout:
                            this.m_pTable.m_vLayout = aValue;
                            break;
                    }
                    break;

                // CSSBreaks
                case eCSSProperty.Orphans:
                case eCSSProperty.Page:
                case eCSSProperty.Page_break_after:
                case eCSSProperty.Page_break_before:
                case eCSSProperty.Page_break_inside:
                case eCSSProperty.Widows:
                    // Break and page values are single fields with no shorthand over them.
                    switch (aProperty)
                    {
                        case eCSSProperty.Orphans:
                            this.m_pBreaks.m_vOrphans = aValue;
                            break;

                        case eCSSProperty.Widows:
                            this.m_pBreaks.m_vWidows = aValue;
                            break;

                        case eCSSProperty.Page:
                            this.m_pBreaks.m_vPage = aValue;
                            break;

                        case eCSSProperty.Page_break_after:
                            this.m_pBreaks.m_vPageBreakAfter = aValue;
                            break;

                        case eCSSProperty.Page_break_before:
                            this.m_pBreaks.m_vPageBreakBefore = aValue;
                            break;

                        case eCSSProperty.Page_break_inside:
                            this.m_pBreaks.m_vPageBreakInside = aValue;
                            break;
                    }
                    break;

                // CSSPage
                case eCSSProperty.Size_height:
                case eCSSProperty.Size_width:
                case eCSSProperty.Marks:
                    // Page width and height are written by the Size shorthand only when both are
                    // present.
                    switch (aProperty)
                    {
                        case eCSSProperty.Marks:
                            this.m_pPage.m_vMarks = aValue;
                            break;

                        case eCSSProperty.Size_width:
                            this.m_pPage.m_vSizeWidth = aValue;
                            break;

                        case eCSSProperty.Size_height:
                            this.m_pPage.m_vSizeHeight = aValue;
                            break;
                    }
                    break;

                // CSSContent
                case eCSSProperty.Content:
                case eCSSProperty.Counter_increment:
                case eCSSProperty.Counter_reset:
                case eCSSProperty.Marker_offset:
                case eCSSProperty.Quotes_close:
                case eCSSProperty.Quotes_open:
                    switch (aProperty)
                    {
                        case eCSSProperty.Content:
                            // Content is a value list like Cursor, and setting it leaves only this
                            // head value.
                            this.m_pContent.m_vlContent.m_vValue = aValue;
                            this.m_pContent.m_vlContent.m_oNext = null;
                            break;

                        case eCSSProperty.Counter_increment:
                            // Only m_vCounter of the first counter entry is set, and m_oNext is
                            // not touched here, so any later entries in the chain remain. The
                            // counter formatters write m_vValue after m_vCounter only when
                            // m_vValue is non-null.
                            this.m_pContent.m_cdCounterIncrement.m_vCounter = aValue;
                            break;

                        case eCSSProperty.Counter_reset:
                            this.m_pContent.m_cdCounterReset.m_vCounter = aValue;
                            break;

                        case eCSSProperty.Marker_offset:
                            this.m_pContent.m_vMarkerOffset = aValue;
                            break;

                        case eCSSProperty.Quotes_open:
                            // Setting either the open or the close value cuts the quote chain to
                            // one pair. The Quotes formatter writes open, a space and close for
                            // every pair in the chain.
                            this.m_pContent.m_Quotes.m_vOpen = aValue;
                            this.m_pContent.m_Quotes.m_oNext = null;
                            break;

                        case eCSSProperty.Quotes_close:
                            this.m_pContent.m_Quotes.m_vClose = aValue;
                            this.m_pContent.m_Quotes.m_oNext = null;
                            break;
                    }
                    break;

                // CSSUserInterface
                case eCSSProperty.Behavior:
                case eCSSProperty.Key_equivalent:
                case eCSSProperty.Resizer:
                case eCSSProperty.User_focus:
                case eCSSProperty.User_input:
                case eCSSProperty.User_modify:
                case eCSSProperty.User_select:
                    switch (aProperty)
                    {
                        case eCSSProperty.User_input:
                            this.m_pUserInterface.m_vUserInput = aValue;
                            break;

                        case eCSSProperty.User_modify:
                            this.m_pUserInterface.m_vUserModify = aValue;
                            break;

                        case eCSSProperty.User_select:
                            this.m_pUserInterface.m_vUserSelect = aValue;
                            break;

                        case eCSSProperty.Key_equivalent:
                            // Key_equivalent is a value list, reduced here to one entry the same
                            // way as Cursor and Content.
                            this.m_pUserInterface.m_vlKeyEquivalent.m_vValue = aValue;
                            this.m_pUserInterface.m_vlKeyEquivalent.m_oNext = null;
                            break;

                        case eCSSProperty.User_focus:
                            this.m_pUserInterface.m_vUserFocus = aValue;
                            break;

                        case eCSSProperty.Resizer:
                            this.m_pUserInterface.m_vResizer = aValue;
                            break;

                        case eCSSProperty.Behavior:
                            this.m_pUserInterface.m_vBehavior = aValue;
                            break;
                    }
                    break;

                // CSSAural
                case eCSSProperty.Azimuth:
                case eCSSProperty.Cue_after:
                case eCSSProperty.Cue_before:
                case eCSSProperty.Elevation:
                case eCSSProperty.Pause_after:
                case eCSSProperty.Pause_before:
                case eCSSProperty.Pitch:
                case eCSSProperty.Pitch_range:
                case eCSSProperty.Play_during:
                case eCSSProperty.Play_during_flags:
                case eCSSProperty.Richness:
                case eCSSProperty.Speak:
                case eCSSProperty.Speak_header:
                case eCSSProperty.Speak_numeral:
                case eCSSProperty.Speak_punctuation:
                case eCSSProperty.Speech_rate:
                case eCSSProperty.Stress:
                case eCSSProperty.Voice_family:
                case eCSSProperty.Volume:
                    // Among the aural values, the Cue and Pause shorthands need both their after
                    // and before parts set. Play_during_flags is written only after a Play_during
                    // that is set.
                    switch (aProperty)
                    {
                        case eCSSProperty.Azimuth:
                            this.m_pAural.m_vAzimuth = aValue;
                            break;

                        case eCSSProperty.Cue_after:
                            this.m_pAural.m_vCueAfter = aValue;
                            break;

                        case eCSSProperty.Cue_before:
                            this.m_pAural.m_vCueBefore = aValue;
                            break;

                        case eCSSProperty.Elevation:
                            this.m_pAural.m_vElevation = aValue;
                            break;

                        case eCSSProperty.Pause_after:
                            this.m_pAural.m_vPauseAfter = aValue;
                            break;

                        case eCSSProperty.Pause_before:
                            this.m_pAural.m_vPauseBefore = aValue;
                            break;

                        case eCSSProperty.Pitch:
                            this.m_pAural.m_vPitch = aValue;
                            break;

                        case eCSSProperty.Pitch_range:
                            this.m_pAural.m_vPitchRange = aValue;
                            break;

                        case eCSSProperty.Play_during:
                            this.m_pAural.m_vPlayDuring = aValue;
                            break;

                        case eCSSProperty.Play_during_flags:
                            this.m_pAural.m_vPlayDuringFlags = aValue;
                            break;

                        case eCSSProperty.Richness:
                            this.m_pAural.m_vRichness = aValue;
                            break;

                        case eCSSProperty.Speak:
                            this.m_pAural.m_vSpeak = aValue;
                            break;

                        case eCSSProperty.Speak_header:
                            this.m_pAural.m_vSpeakHeader = aValue;
                            break;

                        case eCSSProperty.Speak_numeral:
                            this.m_pAural.m_vSpeakNumeral = aValue;
                            break;

                        case eCSSProperty.Speak_punctuation:
                            this.m_pAural.m_vSpeakPunctuation = aValue;
                            break;

                        case eCSSProperty.Speech_rate:
                            this.m_pAural.m_vSpeechRate = aValue;
                            break;

                        case eCSSProperty.Stress:
                            this.m_pAural.m_vStress = aValue;
                            break;

                        case eCSSProperty.Voice_family:
                            this.m_pAural.m_vVoiceFamily = aValue;
                            break;

                        case eCSSProperty.Volume:
                            this.m_pAural.m_vVolume = aValue;
                            break;
                    }
                    break;

                // CSSLine
                case eCSSProperty.Ddo_line_color:
                case eCSSProperty.Ddo_line_style:
                case eCSSProperty.Ddo_line_weight:
                case eCSSProperty.Ddo_multi_line:
                    // The line group's four values are plain fields, read back one at a time by
                    // GetValue.
                    switch (aProperty)
                    {
                        case eCSSProperty.Ddo_line_color:
                            this.m_pLine.m_vColor = aValue;
                            break;

                        case eCSSProperty.Ddo_line_style:
                            this.m_pLine.m_vStyle = aValue;
                            break;

                        case eCSSProperty.Ddo_line_weight:
                            this.m_pLine.m_vWeight = aValue;
                            break;

                        case eCSSProperty.Ddo_multi_line:
                            this.m_pLine.m_vMulti = aValue;
                            break;
                    }
                    break;

                // CSSMisc
                case eCSSProperty.Ddo_can_grow:
                case eCSSProperty.Ddo_can_shrink:
                case eCSSProperty.Ddo_char_set:
                    switch (aProperty)
                    {
                        case eCSSProperty.Ddo_can_grow:
                            this.m_pMisc.m_vCanGrow = aValue;
                            break;

                        case eCSSProperty.Ddo_can_shrink:
                            this.m_pMisc.m_vCanShrink = aValue;
                            break;

                        case eCSSProperty.Ddo_char_set:
                            this.m_pMisc.m_vCharset = aValue;
                            break;
                    }
                    break;

                // Unknown special values
                case eCSSProperty.Unknown:
                case eCSSProperty.Count:
                    // Unknown and Count are not real properties. They raise an
                    // ApplicationException whose text comes from the resource lookup under key
                    // CSSException1, and nothing is stored or ordered.
                    var ex = new System.ApplicationException(Localization.ResourceStrings.GetString("CSSException1", "Invalid property specified."));
                    throw (ex);
            }

            // Add property if it has at least one value
            if (aValue.Unit != eCSSUnit.Null)
            {
                // A Null value is still stored, which clears the field, but it leaves the order
                // list alone: an id added earlier keeps its place, and ToString skips it because
                // its text comes out empty. A non-null value moves the id to the end. For example,
                // setting Color, then Width, then Color again leaves the order Width, Color.
                AddProperty((int)aProperty);
            }
        }

        /// <summary>
        /// Removes the id from the order list without touching the stored value, so GetValue still
        /// returns it but ToString and Count no longer include it. An id not in the list is
        /// ignored. Because AddProperty keeps ids unique, removing the first match removes the id
        /// entirely.
        /// </summary>
        internal void RemoveProperty(int ePropId)
        {
            int nIndex = propertyOrder.IndexOf(ePropId);

            if (nIndex != -1)
            {
                propertyOrder.RemoveAt(nIndex);
            }
        }


        /// <summary>
        /// Keeps each id at most once, at the position of its latest addition, by removing an
        /// existing entry before appending. For example, [3, 7, 9] with AddProperty(7) becomes [3,
        /// 9, 7]. Negative keys from AppendUnknownValue go through the same list. The null check
        /// rebuilds the list if it is missing.
        /// </summary>
        internal void AddProperty(int ePropId)
        {
            if (propertyOrder == null)
                propertyOrder = new ArrayList();

            // The list holds boxed ints, and IndexOf compares them with Equals, so an earlier
            // entry with the same number is found even though it is a different box.
            int nIndex = propertyOrder.IndexOf(ePropId);

            if (-1 != nIndex)
            {
                propertyOrder.RemoveAt(nIndex);
            }

            propertyOrder.Add(ePropId);
        }


        /// <summary>
        /// Keeps a property with no field in this class as its raw name and text. Each key is -2
        /// minus the number of entries already in the table, so the first unknown entry gets -2,
        /// the second -3, and so on. The keys stay unique until Reset clears the table, and their
        /// sign tells them apart from known ids in ToString. Adding the same name twice creates two
        /// separate entries.
        /// </summary>
        public void AppendUnknownValue(string sPropertyName, string sPropertyValue)
        {
            CssEntry unknownProp = new CssEntry();
            unknownProp.Priority = -2 - m_unknownPropTable.Count;
            unknownProp.Name = sPropertyName;
            unknownProp.Text = sPropertyValue;

            m_unknownPropTable.Add(unknownProp.Priority, unknownProp);

            // Unknown entries share propertyOrder with known ones, so Count and GetProperty
            // include them, and ToString writes them in the order they arrived, mixed in with the
            // known properties.
            this.AddProperty(unknownProp.Priority);
        }

        /// <summary>
        /// Marks a property as being "important"
        /// </summary>
        /// <param name="aProperty"></param>
        public void SetValueImportant(eCSSProperty aProperty)
        {
        }


        /// <summary>
        /// Obtains the value for the specified property
        /// </summary>
        /// <param name="aProperty"></param>
        /// <returns></returns>
        public CSSValue GetValue(eCSSProperty aProperty)
        {
            // Every longhand id that matches an outer case is also matched by its inner switch, so
            // the method returns the stored field. The Null-unit value here is only a starting
            // placeholder.
            CSSValue result = new CSSValue(eCSSUnit.Null);
            // Each case reads exactly the field that AppendValue writes for the same id. The two
            // methods must stay in step, or a value set through one id would be read from a
            // different field.
            switch (aProperty)
            {
                // CSSFont
                case eCSSProperty.Font_family:
                case eCSSProperty.Font_size:
                case eCSSProperty.Font_size_adjust:
                case eCSSProperty.Font_stretch:
                case eCSSProperty.Font_style:
                case eCSSProperty.Font_variant:
                case eCSSProperty.Font_weight:
                    switch (aProperty)
                    {
                        case eCSSProperty.Font_family:
                            result = this.m_pFont.m_vFamily;
                            break;

                        case eCSSProperty.Font_style:
                            result = this.m_pFont.m_vStyle;
                            break;

                        case eCSSProperty.Font_variant:
                            result = this.m_pFont.m_vVariant;
                            break;

                        case eCSSProperty.Font_weight:
                            result = this.m_pFont.m_vWeight;
                            break;

                        case eCSSProperty.Font_size:
                            result = this.m_pFont.m_vSize;
                            break;

                        case eCSSProperty.Font_size_adjust:
                            result = this.m_pFont.m_vSizeAdjust;
                            break;

                        case eCSSProperty.Font_stretch:
                            result = this.m_pFont.m_vStretch;
                            break;
                    }
                    break;

                // CSSColor
                case eCSSProperty.Background_attachment:
                case eCSSProperty.Background_color:
                case eCSSProperty.Background_image:
                case eCSSProperty.Background_repeat:
                case eCSSProperty.Background_x_position:
                case eCSSProperty.Background_y_position:
                case eCSSProperty.Color:
                case eCSSProperty.Cursor:
                case eCSSProperty.Opacity:
                    switch (aProperty)
                    {
                        case eCSSProperty.Color:
                            result = this.m_pColor.m_vColor;
                            break;

                        case eCSSProperty.Background_color:
                            result = this.m_pColor.m_vBackColor;
                            break;

                        case eCSSProperty.Background_image:
                            result = this.m_pColor.m_vBackImage;
                            break;

                        case eCSSProperty.Background_repeat:
                            result = this.m_pColor.m_vBackRepeat;
                            break;

                        case eCSSProperty.Background_attachment:
                            result = this.m_pColor.m_vBackAttachment;
                            break;

                        case eCSSProperty.Background_x_position:
                            result = this.m_pColor.m_vBackPositionX;
                            break;

                        case eCSSProperty.Background_y_position:
                            result = this.m_pColor.m_vBackPositionY;
                            break;

                        case eCSSProperty.Cursor:
                            // For list-valued properties only the head entry's value is returned.
                            // The string GetValue walks the rest of the chain.
                            result = this.m_pColor.m_vlCursor.m_vValue;
                            break;

                        case eCSSProperty.Opacity:
                            result = this.m_pColor.m_vOpacity;
                            break;

                    }
                    break;

                // CSSText
                case eCSSProperty.Letter_spacing:
                case eCSSProperty.Line_height:
                case eCSSProperty.Text_align:
                case eCSSProperty.Text_decoration:
                case eCSSProperty.Text_indent:
                case eCSSProperty.Text_transform:
                case eCSSProperty.Unicode_bidi:
                case eCSSProperty.Vertical_align:
                case eCSSProperty.White_space:
                case eCSSProperty.Word_spacing:
                    switch (aProperty)
                    {
                        case eCSSProperty.Letter_spacing:
                            result = this.m_pText.m_vLetterSpacing;
                            break;

                        case eCSSProperty.Text_decoration:
                            result = this.m_pText.m_vDecoration;
                            break;

                        case eCSSProperty.Text_transform:
                            result = this.m_pText.m_vTextTransform;
                            break;

                        case eCSSProperty.Text_align:
                            result = this.m_pText.m_vTextAlign;
                            break;

                        case eCSSProperty.Text_indent:
                            result = this.m_pText.m_vTextIndent;
                            break;

                        case eCSSProperty.Unicode_bidi:
                            result = this.m_pText.m_vUnicodeBidi;
                            break;

                        case eCSSProperty.Line_height:
                            result = this.m_pText.m_vLineHeight;
                            break;

                        case eCSSProperty.Vertical_align:
                            result = this.m_pText.m_vVerticalAlign;
                            break;

                        case eCSSProperty.White_space:
                            result = this.m_pText.m_vWhiteSpace;
                            break;

                        case eCSSProperty.Word_spacing:
                            result = this.m_pText.m_vWordSpacing;
                            break;

                    }
                    break;

                // CSSTextShadow
                case eCSSProperty.Text_shadow_color:
                case eCSSProperty.Text_shadow_radius:
                case eCSSProperty.Text_shadow_x:
                case eCSSProperty.Text_shadow_y:
                    // Only the parts of the first shadow entry can be read through this method.
                    switch (aProperty)
                    {
                        case eCSSProperty.Text_shadow_color:
                            result = this.m_pText.m_pTextShadow.m_vColor;
                            break;

                        case eCSSProperty.Text_shadow_x:
                            result = this.m_pText.m_pTextShadow.m_vXOffset;
                            break;
						
                        case eCSSProperty.Text_shadow_y:
                            result = this.m_pText.m_pTextShadow.m_vYOffset;
                            break;

                        case eCSSProperty.Text_shadow_radius:
                            result = this.m_pText.m_pTextShadow.m_vRadius;
                            break;
                    }
                    break;

                // CSSDisplay
                case eCSSProperty.Clear:
                case eCSSProperty.Direction:
                case eCSSProperty.Display:
                case eCSSProperty.Float:
                case eCSSProperty.Overflow:
                case eCSSProperty.Visibility:

                    switch (aProperty)
                    {
                        case eCSSProperty.Float:
                            result = this.m_pDisplay.m_vFloat;
                            break;

                        case eCSSProperty.Clear:
                            result = this.m_pDisplay.m_vClear;
                            break;

                        case eCSSProperty.Display:
                            result = this.m_pDisplay.m_vDisplay;
                            break;

                        case eCSSProperty.Direction:
                            result = this.m_pDisplay.m_vDirection;
                            break;

                        case eCSSProperty.Visibility:
                            result = this.m_pDisplay.m_vVisibility;
                            break;

                        case eCSSProperty.Overflow:
                            result = this.m_pDisplay.m_vOverflow;
                            break;
                    }
                    break;
                // CSSDisplayRect
                case eCSSProperty.Clip_bottom:
                case eCSSProperty.Clip_left:
                case eCSSProperty.Clip_right:
                case eCSSProperty.Clip_top:
                    switch (aProperty)
                    {
                        case eCSSProperty.Clip_top:
                            result = this.m_pDisplay.m_rcClip.m_vTop;
                            break;

                        case eCSSProperty.Clip_right:
                            result = this.m_pDisplay.m_rcClip.m_vRight;
                            break;

                        case eCSSProperty.Clip_bottom:
                            result = this.m_pDisplay.m_rcClip.m_vBottom;
                            break;

                        case eCSSProperty.Clip_left:
                            result = this.m_pDisplay.m_rcClip.m_vLeft;
                            break;
                    }
                    break;


                // CSSMargin
                case eCSSProperty.Margin_bottom:
                case eCSSProperty.Margin_left:
                case eCSSProperty.Margin_right:
                case eCSSProperty.Margin_top:
                    switch (aProperty)
                    {
                        case eCSSProperty.Margin_top:
                            result = this.m_pMargin.m_rcMargin.m_vTop;
                            break;

                        case eCSSProperty.Margin_right:
                            result = this.m_pMargin.m_rcMargin.m_vRight;
                            break;

                        case eCSSProperty.Margin_bottom:
                            result = this.m_pMargin.m_rcMargin.m_vBottom;
                            break;

                        case eCSSProperty.Margin_left:
                            result = this.m_pMargin.m_rcMargin.m_vLeft;
                            break;
                    }
                    break;

                // CSSMargin
                case eCSSProperty.Padding_bottom:
                case eCSSProperty.Padding_left:
                case eCSSProperty.Padding_right:
                case eCSSProperty.Padding_top:
                    switch (aProperty)
                    {
                        case eCSSProperty.Padding_top:
                            result = this.m_pMargin.m_rcPadding.m_vTop;
                            break;

                        case eCSSProperty.Padding_right:
                            result = this.m_pMargin.m_rcPadding.m_vRight;
                            break;

                        case eCSSProperty.Padding_bottom:
                            result = this.m_pMargin.m_rcPadding.m_vBottom;
                            break;

                        case eCSSProperty.Padding_left:
                            result = this.m_pMargin.m_rcPadding.m_vLeft;
                            break;
                    }
                    break;

                // CSSMargin
                case eCSSProperty.Border_bottom_width:
                case eCSSProperty.Border_left_width:
                case eCSSProperty.Border_right_width:
                case eCSSProperty.Border_top_width:
                    switch (aProperty)
                    {
                        case eCSSProperty.Border_top_width:
                            result = this.m_pMargin.m_rcBorderWidth.m_vTop;
                            break;

                        case eCSSProperty.Border_right_width:
                            result = this.m_pMargin.m_rcBorderWidth.m_vRight;
                            break;

                        case eCSSProperty.Border_bottom_width:
                            result = this.m_pMargin.m_rcBorderWidth.m_vBottom;
                            break;

                        case eCSSProperty.Border_left_width:
                            result = this.m_pMargin.m_rcBorderWidth.m_vLeft;
                            break;
                    }
                    break;

                // CSSMargin
                case eCSSProperty.Border_bottom_color:
                case eCSSProperty.Border_left_color:
                case eCSSProperty.Border_right_color:
                case eCSSProperty.Border_top_color:
                    switch (aProperty)
                    {
                        case eCSSProperty.Border_top_color:
                            result = this.m_pMargin.m_rcBorderColor.m_vTop;
                            break;

                        case eCSSProperty.Border_right_color:
                            result = this.m_pMargin.m_rcBorderColor.m_vRight;
                            break;

                        case eCSSProperty.Border_bottom_color:
                            result = this.m_pMargin.m_rcBorderColor.m_vBottom;
                            break;

                        case eCSSProperty.Border_left_color:
                            result = this.m_pMargin.m_rcBorderColor.m_vLeft;
                            break;
                    }
                    break;

                // CSSMargin
                case eCSSProperty.Border_bottom_style:
                case eCSSProperty.Border_left_style:
                case eCSSProperty.Border_right_style:
                case eCSSProperty.Border_top_style:
                    switch (aProperty)
                    {
                        case eCSSProperty.Border_top_style:
                            result = this.m_pMargin.m_rcBorderStyle.m_vTop;
                            break;

                        case eCSSProperty.Border_right_style:
                            result = this.m_pMargin.m_rcBorderStyle.m_vRight;
                            break;

                        case eCSSProperty.Border_bottom_style:
                            result = this.m_pMargin.m_rcBorderStyle.m_vBottom;
                            break;

                        case eCSSProperty.Border_left_style:
                            result = this.m_pMargin.m_rcBorderStyle.m_vLeft;
                            break;
                    }
                    break;

                // CSSMargin
                case eCSSProperty.border_radius_topLeft:
                case eCSSProperty.border_radius_topRight:
                case eCSSProperty.border_radius_bottomLeft:
                case eCSSProperty.border_radius_bottomRight:
                    switch (aProperty)
                    {
                        case eCSSProperty.border_radius_topLeft:
                            result = this.m_pMargin.m_rcBorderRadius.m_vTop;
                            break;

                        case eCSSProperty.border_radius_topRight:
                            result = this.m_pMargin.m_rcBorderRadius.m_vRight;
                            break;

                        case eCSSProperty.border_radius_bottomRight:
                            result = this.m_pMargin.m_rcBorderRadius.m_vBottom;
                            break;
                        case eCSSProperty.border_radius_bottomLeft:
                            result = this.m_pMargin.m_rcBorderRadius.m_vLeft;
                            break;
                    }
                    break;

                // CSSMargin
                case eCSSProperty.outline_radius_topLeft:
                case eCSSProperty.outline_radius_topRight:
                case eCSSProperty.outline_radius_bottomLeft:
                case eCSSProperty.outline_radius_bottomRight:
                    switch (aProperty)
                    {
                        case eCSSProperty.outline_radius_topLeft:
                            result = this.m_pMargin.m_rcOutlineRadius.m_vTop;
                            break;

                        case eCSSProperty.outline_radius_topRight:
                            result = this.m_pMargin.m_rcOutlineRadius.m_vRight;
                            break;

                        case eCSSProperty.outline_radius_bottomRight:
                            result = this.m_pMargin.m_rcOutlineRadius.m_vBottom;
                            break;
                        case eCSSProperty.outline_radius_bottomLeft:
                            result = this.m_pMargin.m_rcOutlineRadius.m_vLeft;
                            break;
                    }
                    break;

                // CSSMargin
                case eCSSProperty.Float_edge:
                case eCSSProperty.Outline_color:
                case eCSSProperty.Outline_style:
                case eCSSProperty.Outline_width:
                    switch (aProperty)
                    {
                        case eCSSProperty.Outline_width:
                            result = this.m_pMargin.m_vOutlineWidth;
                            break;

                        case eCSSProperty.Outline_color:
                            result = this.m_pMargin.m_vOutlineColor;
                            break;

                        case eCSSProperty.Outline_style:
                            result = this.m_pMargin.m_vOutlineStyle;
                            break;

                        case eCSSProperty.Float_edge:
                            result = this.m_pMargin.m_vFloatEdge;
                            break;
                    }
                    break;

                // CSSPosition
                case eCSSProperty.Box_sizing:
                case eCSSProperty.Height:
                case eCSSProperty.Max_height:
                case eCSSProperty.Max_width:
                case eCSSProperty.Min_height:
                case eCSSProperty.Min_width:
                case eCSSProperty.Position:
                case eCSSProperty.Width:
                case eCSSProperty.Z_index:
                    switch (aProperty)
                    {
                        case eCSSProperty.Position:
                            result = this.m_pPosition.m_vPosition;
                            break;

                        case eCSSProperty.Width:
                            result = this.m_pPosition.m_vWidth;
                            break;

                        case eCSSProperty.Min_width:
                            result = this.m_pPosition.m_vMinWidth;
                            break;

                        case eCSSProperty.Max_width:
                            result = this.m_pPosition.m_vMaxWidth;
                            break;

                        case eCSSProperty.Min_height:
                            result = this.m_pPosition.m_vMinHeight;
                            break;

                        case eCSSProperty.Max_height:
                            result = this.m_pPosition.m_vMaxHeight;
                            break;

                        case eCSSProperty.Height:
                            result = this.m_pPosition.m_vHeight;
                            break;

                        case eCSSProperty.Box_sizing:
                            result = this.m_pPosition.m_vBoxSizing;
                            break;

                        case eCSSProperty.Z_index:
                            result = this.m_pPosition.m_vZIndex;
                            break;
                    }
                    break;

                // CSSPosition.Rect
                case eCSSProperty.Bottom:
                case eCSSProperty.Left:
                case eCSSProperty.Right:
                case eCSSProperty.Top:
                    switch (aProperty)
                    {
                        case eCSSProperty.Top:
                            result = this.m_pPosition.m_rcOffset.m_vTop;
                            break;

                        case eCSSProperty.Right:
                            result = this.m_pPosition.m_rcOffset.m_vRight;
                            break;

                        case eCSSProperty.Bottom:
                            result = this.m_pPosition.m_rcOffset.m_vBottom;
                            break;

                        case eCSSProperty.Left:
                            result = this.m_pPosition.m_rcOffset.m_vLeft;
                            break;
                    }
                    break;

                // CSSList
                case eCSSProperty.List_style_image:
                case eCSSProperty.List_style_position:
                case eCSSProperty.List_style_type:
                    switch (aProperty)
                    {
                        case eCSSProperty.List_style_type:
                            result = this.m_pList.m_vType;
                            break;

                        case eCSSProperty.List_style_image:
                            result = this.m_pList.m_vImage;
                            break;

                        case eCSSProperty.List_style_position:
                            result = this.m_pList.m_vPosition;
                            break;
                    }
                    break;

                // CSSTable
                case eCSSProperty.Border_collapse:
                case eCSSProperty.Border_x_spacing:
                case eCSSProperty.Border_y_spacing:
                case eCSSProperty.Caption_side:
                case eCSSProperty.Empty_cells:
                case eCSSProperty.Table_layout:
                    switch (aProperty)
                    {
                        case eCSSProperty.Border_collapse:
                            result = this.m_pTable.m_vBorderCollapse;
                            break;

                        case eCSSProperty.Border_x_spacing:
                            result = this.m_pTable.m_vBorderSpacingX;
                            break;

                        case eCSSProperty.Border_y_spacing:
                            result = this.m_pTable.m_vBorderSpacingY;
                            break;

                        case eCSSProperty.Caption_side:
                            result = this.m_pTable.m_vCaptionSide;
                            break;

                        case eCSSProperty.Empty_cells:
                            result = this.m_pTable.m_vEmptyCells;
                            break;

                        case eCSSProperty.Table_layout:
                            result = this.m_pTable.m_vLayout;
                            break;
                    }
                    break;

                // CSSBreaks
                case eCSSProperty.Orphans:
                case eCSSProperty.Page:
                case eCSSProperty.Page_break_after:
                case eCSSProperty.Page_break_before:
                case eCSSProperty.Page_break_inside:
                case eCSSProperty.Widows:
                    switch (aProperty)
                    {
                        case eCSSProperty.Orphans:
                            result = this.m_pBreaks.m_vOrphans;
                            break;

                        case eCSSProperty.Widows:
                            result = this.m_pBreaks.m_vWidows;
                            break;

                        case eCSSProperty.Page:
                            result = this.m_pBreaks.m_vPage;
                            break;

                        case eCSSProperty.Page_break_after:
                            result = this.m_pBreaks.m_vPageBreakAfter;
                            break;

                        case eCSSProperty.Page_break_before:
                            result = this.m_pBreaks.m_vPageBreakBefore;
                            break;

                        case eCSSProperty.Page_break_inside:
                            result = this.m_pBreaks.m_vPageBreakInside;
                            break;
                    }
                    break;

                // CSSPage
                case eCSSProperty.Size_height:
                case eCSSProperty.Size_width:
                case eCSSProperty.Marks:
                    switch (aProperty)
                    {
                        case eCSSProperty.Marks:
                            result = this.m_pPage.m_vMarks;
                            break;

                        case eCSSProperty.Size_width:
                            result = this.m_pPage.m_vSizeWidth;
                            break;

                        case eCSSProperty.Size_height:
                            result = this.m_pPage.m_vSizeHeight;
                            break;
                    }
                    break;

                // CSSContent
                case eCSSProperty.Content:
                case eCSSProperty.Counter_increment:
                case eCSSProperty.Counter_reset:
                case eCSSProperty.Marker_offset:
                case eCSSProperty.Quotes_close:
                case eCSSProperty.Quotes_open:
                    switch (aProperty)
                    {
                        case eCSSProperty.Content:
                            // Returns the head of the Content list only.
                            result = this.m_pContent.m_vlContent.m_vValue;
                            break;

                        case eCSSProperty.Counter_increment:
                            // Returns m_vCounter of the first counter entry. m_vValue is read only
                            // by the counter string formatters.
                            result = this.m_pContent.m_cdCounterIncrement.m_vCounter;
                            break;

                        case eCSSProperty.Counter_reset:
                            result = this.m_pContent.m_cdCounterReset.m_vCounter;
                            break;

                        case eCSSProperty.Marker_offset:
                            result = this.m_pContent.m_vMarkerOffset;
                            break;

                        case eCSSProperty.Quotes_open:
                            // Open and close values come from the first quote pair only.
                            result = this.m_pContent.m_Quotes.m_vOpen;
                            break;

                        case eCSSProperty.Quotes_close:
                            result = this.m_pContent.m_Quotes.m_vClose;
                            break;
                    }
                    break;

                // CSSUserInterface
                case eCSSProperty.Behavior:
                case eCSSProperty.Key_equivalent:
                case eCSSProperty.Resizer:
                case eCSSProperty.User_focus:
                case eCSSProperty.User_input:
                case eCSSProperty.User_modify:
                case eCSSProperty.User_select:
                    switch (aProperty)
                    {
                        case eCSSProperty.User_input:
                            result = this.m_pUserInterface.m_vUserInput;
                            break;

                        case eCSSProperty.User_modify:
                            result = this.m_pUserInterface.m_vUserModify;
                            break;

                        case eCSSProperty.User_select:
                            result = this.m_pUserInterface.m_vUserSelect;
                            break;

                        case eCSSProperty.Key_equivalent:
                            // Returns the head of the Key_equivalent list only.
                            result = this.m_pUserInterface.m_vlKeyEquivalent.m_vValue;
                            break;

                        case eCSSProperty.User_focus:
                            result = this.m_pUserInterface.m_vUserFocus;
                            break;

                        case eCSSProperty.Resizer:
                            result = this.m_pUserInterface.m_vResizer;
                            break;

                        case eCSSProperty.Behavior:
                            result = this.m_pUserInterface.m_vBehavior;
                            break;
                    }
                    break;

                // CSSAural
                case eCSSProperty.Azimuth:
                case eCSSProperty.Cue_after:
                case eCSSProperty.Cue_before:
                case eCSSProperty.Elevation:
                case eCSSProperty.Pause_after:
                case eCSSProperty.Pause_before:
                case eCSSProperty.Pitch:
                case eCSSProperty.Pitch_range:
                case eCSSProperty.Play_during:
                case eCSSProperty.Play_during_flags:
                case eCSSProperty.Richness:
                case eCSSProperty.Speak:
                case eCSSProperty.Speak_header:
                case eCSSProperty.Speak_numeral:
                case eCSSProperty.Speak_punctuation:
                case eCSSProperty.Speech_rate:
                case eCSSProperty.Stress:
                case eCSSProperty.Voice_family:
                case eCSSProperty.Volume:
                    switch (aProperty)
                    {
                        case eCSSProperty.Azimuth:
                            result = this.m_pAural.m_vAzimuth;
                            break;

                        case eCSSProperty.Cue_after:
                            result = this.m_pAural.m_vCueAfter;
                            break;

                        case eCSSProperty.Cue_before:
                            result = this.m_pAural.m_vCueBefore;
                            break;

                        case eCSSProperty.Elevation:
                            result = this.m_pAural.m_vElevation;
                            break;

                        case eCSSProperty.Pause_after:
                            result = this.m_pAural.m_vPauseAfter;
                            break;

                        case eCSSProperty.Pause_before:
                            result = this.m_pAural.m_vPauseBefore;
                            break;

                        case eCSSProperty.Pitch:
                            result = this.m_pAural.m_vPitch;
                            break;

                        case eCSSProperty.Pitch_range:
                            result = this.m_pAural.m_vPitchRange;
                            break;

                        case eCSSProperty.Play_during:
                            result = this.m_pAural.m_vPlayDuring;
                            break;

                        case eCSSProperty.Play_during_flags:
                            result = this.m_pAural.m_vPlayDuringFlags;
                            break;

                        case eCSSProperty.Richness:
                            result = this.m_pAural.m_vRichness;
                            break;

                        case eCSSProperty.Speak:
                            result = this.m_pAural.m_vSpeak;
                            break;

                        case eCSSProperty.Speak_header:
                            result = this.m_pAural.m_vSpeakHeader;
                            break;

                        case eCSSProperty.Speak_numeral:
                            result = this.m_pAural.m_vSpeakNumeral;
                            break;

                        case eCSSProperty.Speak_punctuation:
                            result = this.m_pAural.m_vSpeakPunctuation;
                            break;

                        case eCSSProperty.Speech_rate:
                            result = this.m_pAural.m_vSpeechRate;
                            break;

                        case eCSSProperty.Stress:
                            result = this.m_pAural.m_vStress;
                            break;

                        case eCSSProperty.Voice_family:
                            result = this.m_pAural.m_vVoiceFamily;
                            break;

                        case eCSSProperty.Volume:
                            result = this.m_pAural.m_vVolume;
                            break;
                    }
                    break;

                // CSSLine
                case eCSSProperty.Ddo_line_color:
                case eCSSProperty.Ddo_line_style:
                case eCSSProperty.Ddo_line_weight:
                case eCSSProperty.Ddo_multi_line:
                    switch (aProperty)
                    {
                        case eCSSProperty.Ddo_line_color:
                            result = this.m_pLine.m_vColor;
                            break;

                        case eCSSProperty.Ddo_line_style:
                            result = this.m_pLine.m_vStyle;
                            break;

                        case eCSSProperty.Ddo_line_weight:
                            result = this.m_pLine.m_vWeight;
                            break;

                        case eCSSProperty.Ddo_multi_line:
                            result = this.m_pLine.m_vMulti;
                            break;
                    }
                    break;

                // CSSMisc
                case eCSSProperty.Ddo_can_grow:
                case eCSSProperty.Ddo_can_shrink:
                case eCSSProperty.Ddo_char_set:
                    switch (aProperty)
                    {
                        case eCSSProperty.Ddo_can_grow:
                            result = this.m_pMisc.m_vCanGrow;
                            break;

                        case eCSSProperty.Ddo_can_shrink:
                            result = this.m_pMisc.m_vCanShrink;
                            break;

                        case eCSSProperty.Ddo_char_set:
                            result = this.m_pMisc.m_vCharset;
                            break;
                    }
                    break;

                // Shorthand values
                case eCSSProperty.Background:
                case eCSSProperty.Background_position:
                case eCSSProperty.Border:
                case eCSSProperty.Border_bottom:
                case eCSSProperty.Border_color:
                case eCSSProperty.Border_left:
                case eCSSProperty.Border_right:
                case eCSSProperty.Border_spacing:
                case eCSSProperty.Border_style:
                case eCSSProperty.Border_top:
                case eCSSProperty.Border_width:
                case eCSSProperty.Clip:
                case eCSSProperty.Cue:
                case eCSSProperty.Font:
                case eCSSProperty.List_style:
                case eCSSProperty.Margin:
                case eCSSProperty.Outline:
                case eCSSProperty.Padding:
                case eCSSProperty.Pause:
                case eCSSProperty.Quotes:
                case eCSSProperty.Size:
                case eCSSProperty.Text_shadow:
                case eCSSProperty.border_radius:
                    // Shorthands have no single stored value, so they raise an exception under key
                    // CSSException2. Their text comes from the string GetValue, which builds them
                    // from longhands.
                    throw new ApplicationException(Localization.ResourceStrings.GetString("CSSException2", "Shorthand property values cannot be obtained."));

                // Unexpected value;
                default:
                    // Unknown, Count and any id not listed above, outline_radius among them, end
                    // up here and throw under key CSSException3.
                    throw new ApplicationException(Localization.ResourceStrings.GetString("CSSException3", "Unexpected property value requested."));
            }


            return result;
        }


        /// <summary>
        /// Converts the specified value to a string
        /// </summary>
        /// <param name="aResult"></param>
        /// <param name="aProperty"></param>
        /// <param name="aValue"></param>
        /// <returns></returns>
	    bool AppendValueToString(eCSSProperty aProperty, CSSValue aValue, ref StringBuilder aResult)
	    {
		    // Null means unset: nothing is appended and false is returned. The shorthand
		    // formatters use that result to decide whether a separating space should follow.
		    if (aValue.Unit == eCSSUnit.Null)
			    return false;

		    // The first pass writes the value itself, plus the opening of functional forms such as
		    // url( or counter(. The second switch below adds the unit suffix, the keyword or the
		    // closing parenthesis. For a URL value holding a.png the two passes give url(a.png).
		    switch (aValue.Unit)
		    {
			    case eCSSUnit.String:
				    // String values are appended exactly as GetStringValue returns them; no quotes
				    // are added here.
				    aResult.Append(aValue.GetStringValue());
				    break;
			    case eCSSUnit.URL:
				    // The closing parenthesis for this and the next three functional forms is
				    // added by the second switch.
				    aResult.Append("url(");
				    aResult.Append(aValue.GetStringValue());
				    break;
			    case eCSSUnit.Attr:
				    aResult.Append("attr(");
				    aResult.Append(aValue.GetStringValue());
				    break;
			    case eCSSUnit.Counter:
				    aResult.Append("counter(");
				    aResult.Append(aValue.GetStringValue());
				    break;
			    case eCSSUnit.Counters:
				    aResult.Append("counters(");
				    aResult.Append(aValue.GetStringValue());
				    break;
                case eCSSUnit.Integer:
                    // Integer values of Color and Background_color go to
                    // Color_HexToRGBColorString. If it reports success, the string it filled in is
                    // written; otherwise the plain decimal integer is written, as for every other
                    // integer property.
                    if (aProperty == eCSSProperty.Color || 
                        aProperty == eCSSProperty.Background_color )
                    {
                        string s = "";
                        if ( CssPropertyHelper.Color_HexToRGBColorString(aValue.GetIntValue(), ref s) )
                            aResult.Append(s);                          
                        else
                            aResult.Append(aValue.GetIntValue().ToString());
                        
                    }
                    else   
				        aResult.Append(aValue.GetIntValue().ToString());
				    break;

                case eCSSUnit.Enumerated:
                    // Text_decoration packs up to four keywords as bits. Each set bit from 0x01 to
                    // 0x08 is looked up on its own and written, with spaces between. For 0x05 the
                    // loop writes the lookup for 1, clears that bit leaving 4, adds a space, then
                    // writes the lookup for 4 and adds no space because nothing remains. Zero is
                    // looked up as a value of its own.
                    if (aProperty == eCSSProperty.Text_decoration)
				    {
					    // exception: text-decoration has 4 bitfield values	
					    int dec = aValue.GetIntValue();
					    if (dec != 0) 
					    {
						    // The mask doubles from 0x01 to 0x08, so bits above 0x08 are never
						    // looked up or written.
						    for (int mask = 0x01; mask <= 0x08; mask <<= 1) 
						    {
							    if ((mask & dec) == mask) 
							    {
								    aResult.Append(CssPropertyHelper.LookupEnum(aProperty, mask));
								    dec &= ~mask;
								    if (dec != 0)
                                        aResult.Append(' ');
							    }
						    }
					    } 
					    else 
					    {
						    aResult.Append(CssPropertyHelper.LookupEnum(aProperty, 0));
					    }
				    } 
				    else 
				    {
					    // Every other enumerated property is written as the single keyword
					    // LookupEnum returns for its integer.
					    string sValue = CssPropertyHelper.LookupEnum(aProperty, aValue.GetIntValue());
					    aResult.Append(sValue);
				    }
				    break;
				    
			    default:
				    // Percent values are multiplied by 100, so 0.25 is written as 25 and the
				    // second pass adds the percent sign. Other units are written as floats only
				    // when their enum value is at or above Number, so this branch depends on the
				    // order of the eCSSUnit members. Units that are neither color, Percent nor in
				    // that range add nothing in this pass.
				    if (aValue.IsColorUnit())
				    {
					    // string representation of color will suffice.
					    aResult.Append(aValue.GetStringValue());
				    }
				    else if (aValue.Unit == eCSSUnit.Percent)
				    {
					    // Invariant culture keeps the decimal separator a period whatever the
					    // thread culture is.
					    aResult.Append((aValue.GetPercentValue() * 100.0f).ToString(CultureInfo.InvariantCulture));
				    }
				    else if (aValue.Unit >= eCSSUnit.Number) // all numbers.
				    {
					    aResult.Append(aValue.GetFloatValue().ToString(CultureInfo.InvariantCulture));
				    }
				    break;
		    }

            // Second pass: keyword units write their keyword here, functional units close their
            // parenthesis, and length, angle, frequency and time units get their suffix. Units
            // with no case here, such as String, Integer and Enumerated, add nothing. A Percent
            // value of 0.5 ends up as 50%.
            switch (aValue.Unit)
		    {
			    case eCSSUnit.Null:
				    break;
			    case eCSSUnit.Auto:
				    // Keyword units such as Auto get their text only from this pass. The first
				    // pass adds nothing for them unless they test as color units or sort at or
				    // above Number.
				    aResult.Append("auto");
				    break;
			    case eCSSUnit.Inherit:
				    aResult.Append("inherit");
				    break;
			    case eCSSUnit.None:
				    aResult.Append("none");
				    break;
			    case eCSSUnit.Normal:
				    aResult.Append("normal");
				    break;
			    case eCSSUnit.URL:
			    case eCSSUnit.Attr:
			    case eCSSUnit.Counter:
			    case eCSSUnit.Counters:
				    aResult.Append(')');
				    break;
			case eCSSUnit.Percent:
				    aResult.Append('%');
				    break;
			case eCSSUnit.Inch:
				    aResult.Append("in");
				    break;
			case eCSSUnit.Foot:
				    aResult.Append("ft");
				    break;
			case eCSSUnit.Mile:
				    aResult.Append("mi");
				    break;
			case eCSSUnit.Millimeter:
				    aResult.Append("mm");
				    break;
			case eCSSUnit.Centimeter:
				    aResult.Append("cm");
				    break;
			case eCSSUnit.Meter:
				    aResult.Append('m');
				    break;
			case eCSSUnit.Kilometer:
				    aResult.Append("km");
				    break;
			case eCSSUnit.Point:
				    aResult.Append("pt");
				    break;
			case eCSSUnit.Pica:
				    aResult.Append("pc");
				    break;
			case eCSSUnit.Didot:
				    aResult.Append("dt");
				    break;
			case eCSSUnit.Cicero:
				    aResult.Append("cc");
				    break;
			case eCSSUnit.EM:
				    aResult.Append("em");
				    break;
			case eCSSUnit.EN:
				    aResult.Append("en");
				    break;
			case eCSSUnit.XHeight:
				    aResult.Append("ex");
				    break;
			case eCSSUnit.CapHeight:
				    aResult.Append("cap");
				    break;
			case eCSSUnit.Char:
				    aResult.Append("ch");
				    break;
			case eCSSUnit.Pixel:
				    aResult.Append("px");
				    break;
			case eCSSUnit.Degree:
				    aResult.Append("deg");
				    break;
			case eCSSUnit.Grad:
				    aResult.Append("grad");
				    break;
			case eCSSUnit.Radian:
				    aResult.Append("rad");
				    break;
			case eCSSUnit.Hertz:
				    aResult.Append("Hz");
				    break;
			case eCSSUnit.Kilohertz:
				    aResult.Append("kHz");
				    break;
			case eCSSUnit.Seconds:
				    aResult.Append("s");
				    break;
			case eCSSUnit.Milliseconds:
				    aResult.Append("ms");
				    break;
		    }

		    // True only means the value was non-null. The appended text can still be empty for a
		    // unit that neither pass writes.
		    return true;
	    }

        /// <summary>
        /// Converts the specified property value to a string and stores it in aResult.
        /// </summary>
        /// <param name="aProperty"></param>
        /// <param name="aResult"></param>
        /// <returns></returns>
        bool AppendPropValueToString(eCSSProperty aProperty, ref StringBuilder aResult)
        {
            // Goes through GetValue(eCSSProperty), so it works only for longhands; a shorthand id
            // would throw there. The returned flag reports whether the property was set.
            CSSValue theValue = this.GetValue(aProperty);

            return AppendValueToString(aProperty, theValue, ref aResult);
        }


        /// <summary>
        /// Obtains the string value of a specific property.
        /// </summary>
        /// <param name="aProperty"></param>
        /// <param name="sValue"></param>
        public void GetValue(eCSSProperty aProperty, ref string sValue)
        {
            // An important value takes precedence over the normal one. When importantDeclaration
            // holds the property, that declaration does all the formatting, shorthand or not, and
            // this object's fields are not read.
            bool bIsImportant = false;
            this.GetValueIsImportant(aProperty, ref bIsImportant);
            if (bIsImportant)
            {
                // The important declaration runs this same method, which first checks that
                // declaration's own importantDeclaration.
                importantDeclaration.GetValue(aProperty, ref sValue);
                return;
            }

            // Every case writes into this builder. A case that finds required parts missing breaks
            // early, and whatever it has appended so far, often nothing, becomes sValue.
            StringBuilder strBuilder = new StringBuilder(20);
            // Shorthand ids are built from their longhands in a fixed order. Ids without a case of
            // their own fall to the default branch and are written as single values.
            switch (aProperty)
            {
                // Langauge Features
                case eCSSProperty.border_radius:
                    {
                        // All four corners must be set, or the shorthand stays empty. The order
                        // topLeft, topRight, bottomRight, bottomLeft matches the clockwise storage
                        // AppendValue uses.
                        if (IsRectRelevant(m_pMargin.m_rcBorderRadius) == false)
                            break;
                        this.AppendPropValueToString(eCSSProperty.border_radius_topLeft, ref strBuilder);
                        strBuilder.Append(' ');
                        this.AppendPropValueToString(eCSSProperty.border_radius_topRight, ref strBuilder);
                        strBuilder.Append(' ');
                        this.AppendPropValueToString(eCSSProperty.border_radius_bottomRight, ref strBuilder);
                        strBuilder.Append(' ');
                        this.AppendPropValueToString(eCSSProperty.border_radius_bottomLeft, ref strBuilder);
                        break;
                    }
                case eCSSProperty.outline_radius:
                    {
                        // Uses the same rule and order as border_radius, on the outline corner
                        // rectangle.
                        if (IsRectRelevant(m_pMargin.m_rcOutlineRadius) == false)
                            break;
                        AppendPropValueToString(eCSSProperty.outline_radius_topLeft, ref strBuilder);
                        strBuilder.Append(' ');
                        AppendPropValueToString(eCSSProperty.outline_radius_topRight, ref strBuilder);
                        strBuilder.Append(' ');
                        AppendPropValueToString(eCSSProperty.outline_radius_bottomRight, ref strBuilder);
                        strBuilder.Append(' ');
                        AppendPropValueToString(eCSSProperty.outline_radius_bottomLeft, ref strBuilder);
                        break;
                    }

                // CSSProperties

                case eCSSProperty.Background:
                    {
                        // Each optional part gets a following space only when it was written, so
                        // unset parts never leave a double space. The position pair is appended
                        // only when both coordinates are set.
                        if (AppendPropValueToString(eCSSProperty.Background_color, ref strBuilder))
                            strBuilder.Append(' ');

                        if (this.AppendPropValueToString(eCSSProperty.Background_image, ref strBuilder))
                            strBuilder.Append(' ');

                        if (this.AppendPropValueToString(eCSSProperty.Background_repeat, ref strBuilder))
                            strBuilder.Append(' ');

                        if (this.AppendPropValueToString(eCSSProperty.Background_attachment, ref strBuilder))
                            strBuilder.Append(' ');

                        if ((m_pColor.m_vBackPositionX.Unit == eCSSUnit.Null) ||
                            (m_pColor.m_vBackPositionY.Unit == eCSSUnit.Null)
                            )
                        {
                            break;
                        }

                        this.AppendPropValueToString(eCSSProperty.Background_x_position, ref strBuilder);
                        strBuilder.Append(' ');
                        this.AppendPropValueToString(eCSSProperty.Background_y_position, ref strBuilder);

                        break;
                    }

                // The Border shorthand is built from the top side only: top width, top style and
                // top color.
                case eCSSProperty.Border:
                    {
                        if (AppendPropValueToString(eCSSProperty.Border_top_width, ref strBuilder))
                            strBuilder.Append(' ');

                        if (AppendPropValueToString(eCSSProperty.Border_top_style, ref strBuilder))
                            strBuilder.Append(' ');

                        AppendPropValueToString(eCSSProperty.Border_top_color, ref strBuilder);
                        break;
                    }

                case eCSSProperty.Border_spacing:
                    {
                        // Without an x spacing nothing is written. With one, the y spacing follows
                        // after a space.
                        if (!AppendPropValueToString(eCSSProperty.Border_x_spacing, ref strBuilder))
                            break; // property removed
                        strBuilder.Append(' ');
                        this.AppendPropValueToString(eCSSProperty.Border_y_spacing, ref strBuilder);
                        break;
                    }

                case eCSSProperty.Clip:
                    {
                        // All four clip edges are required, and the output has the form rect(top
                        // right bottom left).
                        if (IsRectRelevant(m_pDisplay.m_rcClip) == false )
                            break;
                        strBuilder.Append("rect(");
                        this.AppendPropValueToString(eCSSProperty.Clip_top, ref strBuilder);
                        strBuilder.Append(' ');
                        this.AppendPropValueToString(eCSSProperty.Clip_right, ref strBuilder);
                        strBuilder.Append(' ');
                        this.AppendPropValueToString(eCSSProperty.Clip_bottom, ref strBuilder);
                        strBuilder.Append(' ');
                        this.AppendPropValueToString(eCSSProperty.Clip_left, ref strBuilder);
                        strBuilder.Append(")");
                        break;
                    }
                case eCSSProperty.Cue:
                    {
                        // Cue needs both parts set, and writes Cue_after first, then Cue_before.
                        if ((m_pAural.m_vCueAfter.Unit == eCSSUnit.Null) ||
                            (m_pAural.m_vCueBefore.Unit == eCSSUnit.Null)
                            )
                        {
                            break;
                        }
                        this.AppendPropValueToString(eCSSProperty.Cue_after, ref strBuilder);
                        strBuilder.Append(' ');
                        this.AppendPropValueToString(eCSSProperty.Cue_before, ref strBuilder);
                        break;
                    }

                case eCSSProperty.Cursor:
                    {
                        // Walks the cursor list from its head through m_oNext, writing each value
                        // with a space between entries; an unset entry still gets its separator. A
                        // one-entry list, as AppendValue leaves it, produces just the head value.
                        CSSValueList aList = m_pColor.m_vlCursor;
                        bool append = true;
                        do
                        {
                            AppendValueToString(eCSSProperty.Cursor, aList.m_vValue, ref strBuilder);
                            if (aList.m_oNext == null)
                            {
                                append = false;
                            }
                            else
                            {
                                aList = (CSSValueList)aList.m_oNext;
                            }
                            if (append)
                                strBuilder.Append(' ');
                        } while (append);
                        break;
                    }
                case eCSSProperty.Font:
                    {
                        // Font needs a size; without one nothing is written. Style, variant and
                        // weight are optional, and each adds a space only when present. Then come
                        // the size, a slash and the line height when that is set, a space and the
                        // family.
                        if (this.m_pFont.m_vSize.Unit == eCSSUnit.Null)
                            break;

                        if (AppendPropValueToString(eCSSProperty.Font_style, ref strBuilder))
                            strBuilder.Append(' ');

                        if (AppendPropValueToString(eCSSProperty.Font_variant, ref strBuilder))
                            strBuilder.Append(' ');

                        if (AppendPropValueToString(eCSSProperty.Font_weight, ref strBuilder))
                            strBuilder.Append(' ');

                        this.AppendPropValueToString(eCSSProperty.Font_size, ref strBuilder);

                        if (m_pText.m_vLineHeight.Unit.Equals(eCSSUnit.Null) == false)
                        {
                            // The slash joins size and line height with no spaces around it,
                            // giving for example 12pt/14pt.
                            strBuilder.Append('/');
                            this.AppendPropValueToString(eCSSProperty.Line_height, ref strBuilder);
                        }
                        strBuilder.Append(' ');
                        // The family always comes last, after a space, even when it is unset.
                        this.AppendPropValueToString(eCSSProperty.Font_family, ref strBuilder);
                        break;
                    }
                case eCSSProperty.List_style:
                    {
                        // Type and position each add a space only when written. The image comes
                        // last with no space after it.
                        if (AppendPropValueToString(eCSSProperty.List_style_type, ref strBuilder))
                            strBuilder.Append(' ');
                        if (this.AppendPropValueToString(eCSSProperty.List_style_position, ref strBuilder))
                            strBuilder.Append(' ');
                        AppendPropValueToString(eCSSProperty.List_style_image, ref strBuilder);
                        break;
                    }
                case eCSSProperty.Margin:
                    {
                        // All four margins are required, so top and bottom alone give an empty
                        // string. The output order is top, right, bottom, left.
                        if( IsRectRelevant(this.m_pMargin.m_rcMargin) == false )
                            break; 
                        AppendPropValueToString(eCSSProperty.Margin_top, ref strBuilder);
                        strBuilder.Append(' ');
                        this.AppendPropValueToString(eCSSProperty.Margin_right, ref strBuilder);
                        strBuilder.Append(' ');
                        this.AppendPropValueToString(eCSSProperty.Margin_bottom, ref strBuilder);
                        strBuilder.Append(' ');
                        this.AppendPropValueToString(eCSSProperty.Margin_left, ref strBuilder);
                        break;
                    }

                case eCSSProperty.Outline:
                    {
                        // Outline writes color, style and width in that order, with a space only
                        // after parts that were present.
                        if (AppendPropValueToString(eCSSProperty.Outline_color, ref strBuilder))
                            strBuilder.Append(' ');

                        if (this.AppendPropValueToString(eCSSProperty.Outline_style, ref strBuilder))
                            strBuilder.Append(' ');

                        AppendPropValueToString(eCSSProperty.Outline_width, ref strBuilder);	// last to avoid ending ';'
                        break;
                    }
                case eCSSProperty.Background_position:
                    {
                        // Written as x then y, and only when both are set.
                        if ((m_pColor.m_vBackPositionX.Unit == eCSSUnit.Null) ||
                            (m_pColor.m_vBackPositionY.Unit == eCSSUnit.Null))
                        {
                            break;
                        }

                        this.AppendPropValueToString(eCSSProperty.Background_x_position, ref strBuilder);
                        strBuilder.Append(' ');
                        this.AppendPropValueToString(eCSSProperty.Background_y_position, ref strBuilder);

                        break;
                    }

                case eCSSProperty.Border_top:
                    {
                        // Each side shorthand reads width, style and color of its own side. Width
                        // and style add a following space only when written, and color comes last.
                        if (AppendPropValueToString(eCSSProperty.Border_top_width, ref strBuilder))
                            strBuilder.Append(' ');
                        if (this.AppendPropValueToString(eCSSProperty.Border_top_style, ref strBuilder))
                            strBuilder.Append(' ');
                        this.AppendPropValueToString(eCSSProperty.Border_top_color, ref strBuilder);
                        break;
                    }

                case eCSSProperty.Border_right:
                    {
                        if (this.AppendPropValueToString(eCSSProperty.Border_right_width, ref strBuilder))
                            strBuilder.Append(' ');
                        if (this.AppendPropValueToString(eCSSProperty.Border_right_style, ref strBuilder))
                            strBuilder.Append(' ');
                        this.AppendPropValueToString(eCSSProperty.Border_right_color, ref strBuilder);
                        break;
                    }

                case eCSSProperty.Border_bottom:
                    {
                        if (this.AppendPropValueToString(eCSSProperty.Border_bottom_width, ref strBuilder))
                            strBuilder.Append(' ');
                        if (this.AppendPropValueToString(eCSSProperty.Border_bottom_style, ref strBuilder))
                            strBuilder.Append(' ');
                        this.AppendPropValueToString(eCSSProperty.Border_bottom_color, ref strBuilder);
                        break;
                    }

                case eCSSProperty.Border_left:
                    {
                        if (this.AppendPropValueToString(eCSSProperty.Border_left_width, ref strBuilder))
                            strBuilder.Append(' ');
                        if (this.AppendPropValueToString(eCSSProperty.Border_left_style, ref strBuilder))
                            strBuilder.Append(' ');
                        this.AppendPropValueToString(eCSSProperty.Border_left_color, ref strBuilder);
                        break;
                    }

                case eCSSProperty.Border_color:
                    {
                        // Border_color, Border_style and Border_width each need all four sides of
                        // their rectangle, and write top, right, bottom and left separated by
                        // spaces.
                        if (IsRectRelevant(m_pMargin.m_rcBorderColor) == false )
						break; 
					    this.AppendPropValueToString(eCSSProperty.Border_top_color, ref strBuilder);
					    strBuilder.Append(' ');
					    this.AppendPropValueToString(eCSSProperty.Border_right_color, ref strBuilder);
					    strBuilder.Append(' ');
					    this.AppendPropValueToString(eCSSProperty.Border_bottom_color, ref strBuilder);
					    strBuilder.Append(' ');
					    this.AppendPropValueToString(eCSSProperty.Border_left_color, ref strBuilder);
					    break;
                    }

                case eCSSProperty.Border_style:
                    {
                        if (IsRectRelevant(m_pMargin.m_rcBorderStyle) == false )
						    break; 
					    this.AppendPropValueToString(eCSSProperty.Border_top_style, ref strBuilder);
					    strBuilder.Append(' ');
					    this.AppendPropValueToString(eCSSProperty.Border_right_style, ref strBuilder);
					    strBuilder.Append(' ');
					    this.AppendPropValueToString(eCSSProperty.Border_bottom_style, ref strBuilder);
					    strBuilder.Append(' ');
					    this.AppendPropValueToString(eCSSProperty.Border_left_style, ref strBuilder);
					    break;
                    }

                case eCSSProperty.Border_width:
                    {
                        if (IsRectRelevant(m_pMargin.m_rcBorderWidth) == false )
						    break; 
					    this.AppendPropValueToString(eCSSProperty.Border_top_width, ref strBuilder);
					    strBuilder.Append(' ');
					    this.AppendPropValueToString(eCSSProperty.Border_right_width, ref strBuilder);
					    strBuilder.Append(' ');
					    this.AppendPropValueToString(eCSSProperty.Border_bottom_width, ref strBuilder);
					    strBuilder.Append(' ');
					    this.AppendPropValueToString(eCSSProperty.Border_left_width, ref strBuilder);
					    break;
                    }

                case eCSSProperty.Content:
                    {
                        // Content is walked the same way as Cursor, one value per list entry with
                        // spaces between.
                        CSSValueList aList = m_pContent.m_vlContent;
                        bool append = true;

                        do
                        {
                            AppendValueToString(eCSSProperty.Content, aList.m_vValue, ref strBuilder);
                            if (aList.m_oNext == null)
                            {
                                append = false;
                            }
                            else
                            {
                                aList = (CSSValueList)aList.m_oNext;
                            }

                            if (append)
                                strBuilder.Append(' ');
                        } while (append);
                        break;
                    }

                case eCSSProperty.Counter_increment:
                    {
                        // Each counter entry writes m_vCounter and, only when that was written and
                        // m_vValue is set, a space and m_vValue; entries are separated by spaces.
                        // An entry with counter A and value 2 followed by an entry B with no value
                        // comes out as A 2 B.
                        CSSCounterData aList = m_pContent.m_cdCounterIncrement;

                        aList.m_vValue = m_pContent.m_cdCounterIncrement.m_vValue;

                        bool append = true;
                        do
                        {
                            if (this.AppendValueToString(eCSSProperty.Counter_increment, aList.m_vCounter, ref strBuilder) &&
                                aList.m_vValue.Unit != eCSSUnit.Null)
                            {
                                strBuilder.Append(' ');
                                AppendValueToString(eCSSProperty.Counter_increment, aList.m_vValue, ref strBuilder);
                            }
                            if (aList.m_oNext == null)
                            {
                                append = false;
                            }
                            else
                            {
                                aList = (CSSCounterData)aList.m_oNext;
                            }
                            if (append)
                                strBuilder.Append(' ');
                        } while (append);

                        break;
                    }

                // The same loop serves counter-reset, writing counter names separated by spaces,
                // each followed by its value when set.
                case eCSSProperty.Counter_reset:
                    {
                        CSSCounterData aList = m_pContent.m_cdCounterReset;

                        aList.m_vValue = m_pContent.m_cdCounterReset.m_vValue;

                        bool append = true;
                        do
                        {
                            if (this.AppendValueToString(eCSSProperty.Counter_reset, aList.m_vCounter, ref strBuilder) &&
                                aList.m_vValue.Unit != eCSSUnit.Null)
                            {
                                strBuilder.Append(' ');
                                this.AppendValueToString(eCSSProperty.Counter_reset, aList.m_vValue, ref strBuilder);
                            }
                            if (aList.m_oNext == null)
                            {
                                append = false;
                            }
                            else
                            {
                                aList = (CSSCounterData)aList.m_oNext;
                            }
                            if (append)
                                strBuilder.Append(' ');
                        } while (append);

                        break;
                    }

                case eCSSProperty.Key_equivalent:
                    {
                        // Key equivalents are written like Cursor: every value in the list in
                        // turn, with spaces between entries.
                        CSSValueList aList = m_pUserInterface.m_vlKeyEquivalent;
                        bool append = true;

                        do
                        {
                            this.AppendValueToString(eCSSProperty.Key_equivalent, aList.m_vValue, ref strBuilder);
                            if (aList.m_oNext == null)
                            {
                                append = false;
                            }
                            else
                            {
                                aList = (CSSValueList)aList.m_oNext;
                            }
                            if (append)
                                strBuilder.Append(' ');
                        } while (append);
                        break;
                    }

                // Font size has its own formatter instead of the default path. Percentages are
                // scaled by 100, and enumerated sizes 0 to 8 map to the keywords from xx-small to
                // smaller. For example, 0.5 as Percent gives 50%, 12 as Point gives 12pt and
                // enumerated 3 gives medium. Units without a case below, and enumerated values
                // outside 0 to 8, write nothing, and ToString then leaves font-size out.
                case eCSSProperty.Font_size:
                    {
                        string val = null;
                        // en-US with user overrides turned off fixes the decimal separator to a
                        // period, whatever the machine's settings are.
                        NumberFormatInfo numberFormat = new CultureInfo("en-US", false).NumberFormat;
                        // The float text is computed for every unit and replaced for Percent. The
                        // enumerated branch does not use it.
                        val = m_pFont.m_vSize.GetFloatValue().ToString(numberFormat);

                        if (m_pFont.m_vSize.Unit == eCSSUnit.Percent)
                        {
                            val = (m_pFont.m_vSize.GetPercentValue() * 100f).ToString(numberFormat);
                        }

                        numberFormat = null;
                        switch (m_pFont.m_vSize.Unit)
                        {
                            case eCSSUnit.Enumerated:
                                {
                                    // Enumerated sizes are mapped here directly rather than
                                    // through LookupEnum.
                                    switch (m_pFont.m_vSize.GetIntValue())
                                    {
                                        case 0: strBuilder.Append("xx-small"); break;
                                        case 1: strBuilder.Append("x-small"); break;
                                        case 2: strBuilder.Append("small"); break;
                                        case 3: strBuilder.Append("medium"); break;
                                        case 4: strBuilder.Append("large"); break;
                                        case 5: strBuilder.Append("x-large"); break;
                                        case 6: strBuilder.Append("xx-large"); break;
                                        case 7: strBuilder.Append("larger"); break;
                                        case 8: strBuilder.Append("smaller"); break;
                                        // opera aggrandize and diminish aren't useful
                                    }
                                    break;
                                }
                            case eCSSUnit.Percent:
                                {
                                    strBuilder.Append(val);
                                    strBuilder.Append('%');
                                    break;
                                }
                            case eCSSUnit.Inch: { strBuilder.Append(val); strBuilder.Append("in"); break; }
                            case eCSSUnit.Centimeter: { strBuilder.Append(val); strBuilder.Append("cm"); break; }
                            case eCSSUnit.Millimeter: { strBuilder.Append(val); strBuilder.Append("mm"); break; }
                            case eCSSUnit.Point: { strBuilder.Append(val); strBuilder.Append("pt"); break; }
                            case eCSSUnit.EM: { strBuilder.Append(val); strBuilder.Append("em"); break; }
                            case eCSSUnit.EN: { strBuilder.Append(val); strBuilder.Append("en"); break; }
                            case eCSSUnit.Pixel: { strBuilder.Append(val); strBuilder.Append("px"); break; }
                            case eCSSUnit.XHeight: { strBuilder.Append(val); strBuilder.Append("ex"); break; }
                        }
                        val = null;
                        break;
                    }

                case eCSSProperty.Text_shadow:
                    {
                        // An x offset that is not a length unit is written on its own and ends the
                        // shorthand. Otherwise color, radius and both offsets of the first shadow
                        // must all be set, and then every shadow in the chain is written as color,
                        // x y, radius.
                        if (m_pText.m_pTextShadow.m_vXOffset.IsLengthUnit() == false)
                        {
                            this.AppendPropValueToString(eCSSProperty.Text_shadow_x, ref strBuilder);
                            break;
                        }
                        CSSShadow theShadow = m_pText.m_pTextShadow;
                        theShadow.m_vYOffset = m_pText.m_pTextShadow.m_vYOffset;

                        if ((theShadow.m_vColor.Unit.Equals(eCSSUnit.Null)) ||
                            (theShadow.m_vRadius.Unit.Equals(eCSSUnit.Null)) ||
                            (theShadow.m_vXOffset.Unit.Equals(eCSSUnit.Null)) ||
                            (theShadow.m_vYOffset.Unit.Equals(eCSSUnit.Null)))
                        {
                            break;
                        }

                        bool append = true;
                        do
                        {
                            // Each part adds a following space only when written, and the y offset
                            // is written together with x, after a space.
                            if (this.AppendValueToString(eCSSProperty.Text_shadow_color, theShadow.m_vColor, ref strBuilder))
                                strBuilder.Append(' ');
                            if (this.AppendValueToString(eCSSProperty.Text_shadow_x, theShadow.m_vXOffset, ref strBuilder))
                            {
                                strBuilder.Append(' ');
                                AppendValueToString(eCSSProperty.Text_shadow_y, theShadow.m_vYOffset, ref strBuilder);
                                strBuilder.Append(' ');
                            }
                            if (this.AppendValueToString(eCSSProperty.Text_shadow_radius, theShadow.m_vRadius, ref strBuilder))
                                strBuilder.Append(' ');
                            // The loop ends after the last shadow in the chain. Shadows after the
                            // first are not checked for missing parts; their unset parts simply
                            // write nothing.
                            if (theShadow.m_oNext == null)
                            {
                                append = false;
                            }
                            else
                            {
                                theShadow = (CSSShadow)theShadow.m_oNext;
                            }
                        } while (append);
                        break;
                    }
                case eCSSProperty.Play_during:
                    {
                        // Nothing is written without Play_during. Its flags follow after a space
                        // only when they are set too.
                        if (m_pAural.m_vPlayDuring.Unit.Equals(eCSSUnit.Null))
                            break;

                        this.AppendPropValueToString(eCSSProperty.Play_during, ref strBuilder);

                        if (m_pAural.m_vPlayDuringFlags.Unit.Equals(eCSSUnit.Null))
                            break;

                        strBuilder.Append(' ');
                        this.AppendPropValueToString(eCSSProperty.Play_during_flags, ref strBuilder);
                        break;
                    }

                case eCSSProperty.Quotes:
                    {
                        // Each pair is written as open, space, close, even when one side is unset,
                        // and pairs are separated by spaces.
                        CSSQuotes theQuotes = m_pContent.m_Quotes;
                        bool append = true;
                        do
                        {
                            this.AppendValueToString(eCSSProperty.Quotes_open, theQuotes.m_vOpen, ref strBuilder);
                            strBuilder.Append(' ');
                            this.AppendValueToString(eCSSProperty.Quotes_close, theQuotes.m_vClose, ref strBuilder);
                            if (theQuotes.m_oNext == null)
                            {
                                append = false;
                            }
                            else
                            {
                                theQuotes = (CSSQuotes)theQuotes.m_oNext;
                            }
                            if (append)
                                strBuilder.Append(' ');
                        } while (append);
                        break;
                    }

                case eCSSProperty.Padding:
                    {
                        // All four paddings are required, and the order is top, right, bottom,
                        // left.
                        if (IsRectRelevant(this.m_pMargin.m_rcPadding) == false)
                            break;
                        AppendPropValueToString(eCSSProperty.Padding_top, ref strBuilder);
                        strBuilder.Append(' ');
                        AppendPropValueToString(eCSSProperty.Padding_right, ref strBuilder);
                        strBuilder.Append(' ');
                        AppendPropValueToString(eCSSProperty.Padding_bottom, ref strBuilder);
                        strBuilder.Append(' ');
                        AppendPropValueToString(eCSSProperty.Padding_left, ref strBuilder);
                        break;
                    }

                case eCSSProperty.Pause:
                    {
                        // Both pause parts are required, and Pause_after is written first.
                        if ((m_pAural.m_vPauseAfter.Unit == eCSSUnit.Null) || (m_pAural.m_vPauseBefore.Unit == eCSSUnit.Null))
                            break;
                        AppendPropValueToString(eCSSProperty.Pause_after, ref strBuilder);
                        strBuilder.Append(' ');
                        AppendPropValueToString(eCSSProperty.Pause_before, ref strBuilder);
                        break;
                    }
                case eCSSProperty.Size:
                    {
                        // The page size needs both width and height, and is written as width then
                        // height.
                        if ((m_pPage.m_vSizeWidth.Unit == eCSSUnit.Null) || (m_pPage.m_vSizeHeight.Unit == eCSSUnit.Null))
                            break;
                        AppendPropValueToString(eCSSProperty.Size_width, ref strBuilder);
                        strBuilder.Append(' ');
                        AppendPropValueToString(eCSSProperty.Size_height, ref strBuilder);
                        break;
                    }

                default:
                    {
                        // Longhands, and any id with no case above, go through
                        // GetValue(eCSSProperty). Ids it does not know, such as Unknown, throw
                        // there.
                        AppendPropValueToString(aProperty, ref strBuilder);
                        break;
                    }
            }

            // sValue is assigned even when the text is empty, so callers such as ToString detect
            // an unset property by comparing with the empty string.
            sValue = strBuilder.ToString();
        }

        /// <summary>
        /// Hands out the important-value declaration object itself, or null when there is none.
        /// Changes made through the result affect what this declaration reports as important.
        /// </summary>
        public void GetImportantValues(ref CSSDeclaration pResult)
        {
            if (importantDeclaration != null)
            {
                pResult = importantDeclaration;
                return;
            }

            pResult = null;
        }

		/// <summary>
		/// Checks if the specified property is important
		/// </summary>
		/// <param name="aProperty">Property that must be checked</param>
		/// <param name="bImportant">
		/// If true is returned in this parameter then the property
		/// is important. If false is returned then the property is
		/// not important.
		/// </param>
		/// <returns></returns>
		public void GetValueIsImportant(eCSSProperty aProperty, ref bool bImportant)
		{
			// A property counts as important only when the important declaration exists and its
			// stored value for that id is non-null. The flag is assigned on every path, so its
			// incoming value does not matter.
			if (importantDeclaration != null)
			{
				CSSValue importantValue = importantDeclaration.GetValue(aProperty);
				if (importantValue.Unit != eCSSUnit.Null)
				{
					bImportant = true;
				}
				else
					bImportant = false;
			}
			else
				bImportant = false;
		}


		
		public void GetValueIsImportant(string aProperty, ref bool aIsImportant)
		{
			// Turns the CSS property name into its id with CssPropertyHelper.LookupProperty, then
			// applies the id overload.
			eCSSProperty eProp = CssPropertyHelper.LookupProperty(aProperty);
			GetValueIsImportant(eProp, ref aIsImportant);

		}
        /// <summary>
        /// Counts ordered entries, known and unknown alike. An entry whose value was later set to
        /// Null is still counted. Returns 0 if the order list is missing.
        /// </summary>
        public int Count()
        {
            int result = 0;
            if (propertyOrder != null)
            {
                result = propertyOrder.Count;
            }

            return result;
        }


        /// <summary>
        /// Returns the id at that position in set order. For an unknown entry this is the negative
        /// key from AppendUnknownValue cast to eCSSProperty, which names no property. An index
        /// outside 0 to Count() - 1 makes the ArrayList indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public eCSSProperty GetProperty(int nIndex)
        {
            return (eCSSProperty)(int)(propertyOrder[nIndex]);
        }

		/// <summary>
		/// Outputs the content of the CSSDeclaration
		/// </summary>
		/// <returns></returns>
		public override string ToString()
        {
            // Builds the declaration text by walking the entries in the order properties were last
            // set.
            System.Text.StringBuilder resultValue = new System.Text.StringBuilder(100);

            if (this.propertyOrder != null)
            {
                int count = propertyOrder.Count;
                int nIndex;
                eCSSProperty eProp;
                int i = 0;

                for (i = 0; i < count; i++)
                {
                    nIndex = (int)propertyOrder[i];
                    // Negative entries are keys into m_unknownPropTable and are written with their
                    // raw name and text. Non-negative entries go through the string GetValue,
                    // which also applies important values and builds shorthands.
                    if (nIndex < 0)
                    {
                        // The lookup key is the negative int itself, as stored by
                        // AppendUnknownValue.
                        CssEntry uknownProperty = (CssEntry)m_unknownPropTable[nIndex];

                        resultValue.Append(uknownProperty.Name);
                        resultValue.Append(": ");
                        resultValue.Append(uknownProperty.Text);
                        // i is always below count inside the loop, so every written entry ends
                        // with "; ", the last one included. For example, Color followed by an
                        // unknown entry foo with text bar gives the color name, ": ", its value,
                        // "; foo: bar; ".
                        if (i < count)
                        {
                            resultValue.Append("; ");
                        }
                    }
                    else
                    {
                        eProp = (eCSSProperty)nIndex;
                        if (-1 < (int)eProp)
                        {
                            string sValue = "";
                            this.GetValue(eProp, ref sValue);
                            // Properties whose text comes out empty are left out entirely, name
                            // included. This happens when a property is unset or when a shorthand
                            // lacks its required parts.
                            if (sValue != "")
                            {
                                // The property name text comes from
                                // CssPropertyHelper.LookupPropertyName for the id.
                                resultValue.Append(CssPropertyHelper.LookupPropertyName(eProp));
                                resultValue.Append(": ");
                                this.GetValue(eProp, ref sValue);
                                resultValue.Append(sValue);
                                if (i < count)
                                {
                                    resultValue.Append("; ");
                                }
                            }
                        }

                    }

                }
            }
            return resultValue.ToString();
        }

        /// <summary>
        /// True only when all four sides are non-null. The four-value shorthands use it so they
        /// never write a partial list: with the left margin missing, Margin yields an empty string.
        /// </summary>
        private bool IsRectRelevant(CSSRect theMember)
        {
            return theMember.m_vTop.Unit != eCSSUnit.Null &&
                   theMember.m_vRight.Unit != eCSSUnit.Null &&
                   theMember.m_vBottom.Unit != eCSSUnit.Null &&
                   theMember.m_vLeft.Unit != eCSSUnit.Null;
        }

        #region Members

        /// <summary>
        /// One value group per area of CSS, each a set of CSSValue fields. AppendValue writes them,
        /// GetValue reads them, and Reset asks each group to reset itself.
        /// </summary>
        public CSSFont m_pFont;
        /// <summary>
        /// Holds foreground and background values, the Cursor value list and Opacity.
        /// </summary>
        public CSSColor m_pColor;
        /// <summary>
        /// Also holds the text-shadow chain and the line height that the Font shorthand reads.
        /// </summary>
        public CSSText m_pText;
        /// <summary>
        /// Besides margins, holds padding, the border width, color and style rectangles, both
        /// corner-radius rectangles, the outline values and Float_edge.
        /// </summary>
        public CSSMargin m_pMargin;
        public CSSPosition m_pPosition;
        public CSSList m_pList;
        /// <summary>
        /// Also holds the clip rectangle read by the Clip shorthand.
        /// </summary>
        public CSSDisplay m_pDisplay;
        public CSSTable m_pTable;
        public CSSBreaks m_pBreaks;
        public CSSPage m_pPage;
        /// <summary>
        /// Holds the Content value list, the two counter chains, the marker offset and the quote
        /// pairs.
        /// </summary>
        public CSSContent m_pContent;
        public CSSUserInterface m_pUserInterface;
        public CSSAural m_pAural;

        // Needed for fop support. Contains values for FOP specific CSS 
        // properties.
        public CSSLine m_pLine;

        // Needed for fop support. Contains values for FOP specific CSS 
        // properties.
        public CSSMisc m_pMisc;

        /// <summary>
        /// Properties in set order, stored as boxed ints. Non-negative values are eCSSProperty ids
        /// and negative values are keys into m_unknownPropTable. AddProperty keeps each value at
        /// most once.
        /// </summary>
        internal ArrayList propertyOrder;
        /// <summary>
        /// Maps the negative keys from AppendUnknownValue to CssEntry name/text pairs. ToString
        /// expects an entry here for every negative value in propertyOrder, so the two must change
        /// together, as Reset does.
        /// </summary>
        public System.Collections.Hashtable m_unknownPropTable = new System.Collections.Hashtable(10);


        /// <summary>
        /// A separate declaration for important values; null means there are none.
        /// GetValue(string), GetValueIsImportant and GetImportantValues consult it, and Reset
        /// resets it in place.
        /// </summary>
        internal CSSDeclaration importantDeclaration = null;
        #endregion
    }
}
