/*
 * Converts input bytes into Code 128 symbol values and draws them as bars. OnCodeConv walks
 * EncodedData in segments: a look-ahead scan picks code set A, B or C and a length for each
 * segment, then the segment is written to a buffer with any start, switch, shift or FNC4 codes. A
 * modulo-103 check value is optionally appended, and the trimmed result is stored in EncodedBits.
 * OnAdjustSize uses the count of EncodedBits to choose a module width, margins and height, and
 * OnDrawImage draws each value through the ModulePattern table followed by a fixed closing bar
 * group. The two subclasses adjust the input and then call the same conversion, Code128Options2
 * round-trips three integer settings through a semicolon-separated string, and
 * StringValueConverter lets a value be shown and edited as a string.
 */
namespace GrapeCity.DD.BarCode
{
    using System;
    using System.Drawing;

    using GrapeCity.DD.BarCode.ValueType;

    /// <summary>
    /// Shares its state with BarCodeBase through EncodedData, EncodedBits, DisplayText and the size
    /// fields. OnCodeConv has to fill EncodedBits before OnAdjustSize or OnDrawImage run, because
    /// both read its length.
    /// </summary>
    internal class Code128Barcode : BarCodeBase
    {
        // CODE128

        // コードセット制御指定子
        protected const byte ShiftCode = 98;      // シフト指定子
        /// <summary>
        /// Code values 98 to 105 are written straight into the output. Value 102 is emitted both
        /// for a leading FNC1 and for FNC1 markers inside the data, in every code set.
        /// </summary>
        protected const byte Fnc1Code = 102;      // FNC1指定子
        /// <summary>
        /// The start values also serve as the mode and seq labels for code sets A, B and C in
        /// OnCodeConv, so a chosen mode can be written out directly as the start symbol.
        /// </summary>
        protected const byte StartCodeA = 103;    // スタートコードA
        protected const byte StartCodeB = 104;    // スタートコードB
        protected const byte StartCodeC = 105;    // スタートコードC
        /// <summary>
        /// The markers 0xf0 to 0xf3 have the high bit set, so the binary check has to exclude them.
        /// When encoded they become 102, 97, 96 and the current set's FNC4 value.
        /// </summary>
        protected const byte Fnc1Marker = 0xf0;   // 入力データ中のFNC1
        protected const byte Fnc2Marker = 0xf1;   // 入力データ中のFNC2
        protected const byte Fnc3Marker = 0xf2;   // 入力データ中のFNC3
        protected const byte Fnc4Marker = 0xf3;   // 入力データ中のFNC4

        // 制御文字(0～31)
        private bool IsControlChar(byte c)
        {
            // A byte is never negative, so this is simply c <= 31. Such bytes force code set A in
            // the segment scan.
            return c >= 0 && !(c > 31);
        }

        // 小文字領域(96～127)
        private bool IsLowerChar(byte c)
        {
            // Bytes in this range force code set B in the scan. In binary data the same test is
            // applied after the high bit has been removed.
            return c >= 96 && !(c > 127);
        }

        // 数字('0'～'9')
        private bool IsDigit(byte c)
        {
            // Runs of ASCII digits are counted toward code set C and never set a mode on their
            // own.
            return c >= 48 && !(c > 57);
        }

        #region OnCodeConv

        //------------------------------------------------------------
        // ParentクラスのOnCodeConvをオーバーライド
        //------------------------------------------------------------
        protected override void OnCodeConv()
        {
            // The base conversion runs first. len is captured afterwards and is used only at the
            // end to build DisplayText from the same bytes.
            base.OnCodeConv();
            int len = EncodedData.Length;
            // Reserves three code values per input byte, plus two and a slot for the check value.
            // Only the first pos entries are copied out at the end, so pos, not bc.Length, is the
            // real count.
            byte[] bc = new byte[EncodedData.Length * 3 + (ShowChecksum ? 1 : 0) + 2];
            // j and datptr both point at the next unencoded input byte and always advance
            // together. seq is the code set in effect (0 before the start symbol), mode is the set
            // chosen for the segment being built, and fc records a leading FNC1 still to be
            // written.
            int j = 0;
            int i;
            int pos = 0;
            byte seq = 0;
            byte mode;
            int datptr = 0;
            int datptrs;
            bool fc = false;

            // Markers are recognised as FNC1 to FNC4 only while IsBinaryValue is false. Once it is
            // true, every high-bit byte is treated as an extended character and encoded with FNC4.
            if (!IsBinaryValue)
            {
                // A leading FNC1 is consumed here and written after the start symbol. In that case
                // the binary check below is skipped, so any other high-bit byte later raises
                // BadValue in the segment scan.
                if (EncodedData[datptr] == Fnc1Marker)
                {
                    fc = true;
                    j++;
                    datptr++;
                }
                else
                {
                    // Any high-bit byte that is not one of the four markers switches the whole
                    // value to binary handling. For example, data containing 0xe9 makes every
                    // high-bit byte, markers included, an extended character.
                    for (i = 0; i < EncodedData.Length; i++)
                    {
                        if ((EncodedData[i] & 0x80) == 0x80 && EncodedData[i] != Fnc1Marker && EncodedData[i] != Fnc2Marker &&
                            EncodedData[i] != Fnc3Marker && EncodedData[i] != Fnc4Marker)
                        {
                            IsBinaryValue = true;
                            break;
                        }
                    }
                }
            }

            // Each pass encodes one segment. A look-ahead scan from j fixes the segment's code set
            // and its end i, then wantProc bytes are written and j and datptr move past them.
            while (j < EncodedData.Length)
            {
                byte cur;
                int numA;
                int numB;
                int ncl;
                int coloron;
                int nccl;
                bool breakf;
                int wantProc;

                // numA and numB count the bytes given to set A or B in this segment. ncl counts
                // the current digit run, with each FNC1 inside it counted as two, and nccl counts
                // those FNC1s. coloron counts high-bit bytes, and breakf marks a one-byte shift.
                mode = 0;

                numA = 0;
                numB = 0;
                ncl = 0;
                coloron = 0;
                nccl = 0;
                breakf = false;

                // The scan moves i and datptrs as its own cursor, so that j and datptr still mark
                // where the segment starts.
                i = j;
                datptrs = datptr;

                for (; i < EncodedData.Length; i++, datptrs++)
                {
                    cur = EncodedData[datptrs];

                    // In binary data a segment is either all high-bit bytes or none. A high-bit
                    // byte after ordinary bytes ends the segment, and so does an ordinary byte
                    // after high-bit bytes.
                    if ((cur & 0x80) != 0 && IsBinaryValue)
                    {
                        if (coloron == 0 && j != i)
                            break;
                        coloron++;
                        // The mode is then chosen from the low seven bits, so 0xe1 counts as the
                        // lower-case byte 0x61.
                        cur = (byte)(cur - 0x80);
                    }
                    else
                    {
                        if (coloron != 0)
                            break;
                        if (IsDigit(cur))
                        {
                            ncl++;
                            continue;
                        }
                        // FNC1 is taken into a digit run only before a set has been chosen and at
                        // an even digit count, so it falls between digit pairs. Adding two keeps
                        // the parity of ncl equal to that of the digit count.
                        if (cur == Fnc1Marker && mode == 0 && (ncl & 1) == 0)
                        {
                            nccl++;
                            ncl += 2;
                            continue;
                        }
                        // A run of four or more digits ends the segment at the first non-digit, so
                        // the run can become its own code C segment. Shorter runs are absorbed
                        // into A or B.
                        if (ncl >= 4)
                            break;
                    }
                    // Every byte that is neither a digit nor a mid-run FNC1 passes here, so a
                    // short digit run stops being counted at this point.
                    nccl = 0;
                    ncl = 0;

                    if (IsControlChar(cur))
                    {
                        // A control byte ends a B segment. If the set in effect is A and this B
                        // segment holds just one byte, that byte is shifted instead: breakf trims
                        // the segment to it and seq stays A.
                        if (mode == StartCodeB)
                        {
                            if (seq != StartCodeA || numB != 1 || coloron != 0)
                                break;
                            breakf = true;
                            break;
                        }
                        mode = StartCodeA;
                        numA++;
                    }
                    else if (IsLowerChar(cur))
                    {
                        // This mirrors the control-byte case. A lower-case byte ends an A segment,
                        // or, when the set in effect is B, marks a single A byte to be shifted.
                        if (mode == StartCodeA)
                        {
                            if (seq != StartCodeB || numA != 1 || coloron != 0)
                                break;
                            breakf = true;
                            break;
                        }
                        mode = StartCodeB;
                        numB++;
                    }
                    else
                    {
                        // FNC1 outside a digit run joins whichever set is already chosen and never
                        // changes it. While mode is still 0, it leaves the choice to later bytes.
                        if (!IsBinaryValue && cur == Fnc1Marker)
                        {
                            switch (mode)
                            {
                                case StartCodeA:
                                    numA++; continue;
                                case StartCodeB:
                                    numB++; continue;
                                default:
                                    continue;
                            }
                        }
                        // && binds tighter than ||, so FNC3 and FNC4 are tested here whatever
                        // IsBinaryValue is, while FNC2 is tested only when it is false.
                        if (!IsBinaryValue && cur == Fnc2Marker || (cur == Fnc3Marker || cur == Fnc4Marker))
                        {
                            // Function2～4は後続の文字からコードセットを判定する
                            if (mode != StartCodeA && mode != StartCodeB)
                            {
                                // Only the next byte is examined: a following lower-case byte
                                // picks B, and anything else, or the end of data, picks A.
                                mode = i + 1 < EncodedData.Length && IsLowerChar(EncodedData[datptrs + 1]) ? StartCodeB : StartCodeA;
                            }
                        }
                        else if ((cur & 0x80) != 0)
                        {
                            // A high-bit byte that is not a marker reaches this point only when
                            // IsBinaryValue is false, for example after a leading FNC1 skipped the
                            // binary check.
                            throw new BarCodeException(BarCodeException.EnumErrorCode.BadValue);
                        }
                    }
                }
                // Code C is used for a run of at least four digits. It is also used at the end of
                // data when the run has at least two digits and spans every byte up to i. ncl -
                // nccl is the run's length in bytes, since each FNC1 adds two to ncl and one to
                // nccl.
                if (ncl >= 4 || (i >= EncodedData.Length && ncl - nccl == i && ncl > 1))
                {
                    // An odd run gives up its last digit to the next segment. For example, 12345
                    // becomes a C segment 12 34, and the 5 is then encoded in set A after code
                    // 101.
                    if ((ncl & 1) != 0)
                    {
                        ncl--;
                        i--;
                    }
                    // If bytes precede the run, the segment is cut to end just before it, and the
                    // run is taken up on the next pass. For example, AB123456 first yields an A
                    // segment AB, then a C segment 12 34 56.
                    if (i - j != ncl - nccl)
                        i -= ncl - nccl;
                    else
                        mode = StartCodeC;
                    nccl = ncl = 0;
                }

                // A shift covers only the single byte at j.
                if (breakf)
                {
                    i = j + 1;
                }

                // A segment made only of bytes 32 to 95 and FNC1 never sets a mode, so it defaults
                // to A.
                if (mode == 0)
                    mode = StartCodeA;

                wantProc = i - j;

                // The first segment writes its mode as the start symbol, followed by code 102 if a
                // leading FNC1 is pending.
                if (seq == 0)
                {
                    bc[pos++] = mode; // StartA, StartB or StartC

                    if (fc)
                    {
                        fc = false;
                        bc[pos++] = Fnc1Code;
                    }
                }
                else
                {
                    // Later segments write a change only when the set differs: 100 selects B and
                    // 101 selects A from A or B, 99 selects C, and from C the choice is 101 for A
                    // and 100 otherwise.
                    switch (seq)
                    {
                        case StartCodeA:
                            if (mode == StartCodeB)
                            {
                                // When the one B byte is followed by a control byte, shift 98 is
                                // used instead of a switch, so set A resumes afterwards without a
                                // second switch code.
                                if (coloron == 0 && j + 1 < EncodedData.Length && IsControlChar(EncodedData[datptr + 1]))
                                    breakf = true;
                                bc[pos++] = breakf ? ShiftCode : (byte)100;   // シフト or コードB切替
                            }
                            if (mode == StartCodeC)
                                bc[pos++] = 99;   // コードC切替
                            break;

                        case StartCodeB:
                            if (mode == StartCodeA)
                            {
                                if (coloron == 0 && j + 1 < EncodedData.Length && IsLowerChar(EncodedData[datptr + 1]))
                                    breakf = true;
                                bc[pos++] = breakf ? ShiftCode : (byte)101;   // シフト or コードA切替
                            }
                            if (mode == StartCodeC)
                                bc[pos++] = 99;   // コードC切替
                            break;

                        case StartCodeC:
                            bc[pos++] = (byte)(mode == StartCodeA ? 101 : 100);
                            break;
                    }
                }

                // After a shift, seq keeps the set already in effect, so the next segment compares
                // against that set.
                if (!breakf)
                    seq = mode;

                // Four or more extended bytes are wrapped in two FNC4 codes before and two after,
                // instead of one FNC4 before each byte. FNC4 is 101 in set A and 100 in set B.
                if (coloron >= 4)
                {
                    bc[pos++] = (byte)(mode == StartCodeA ? 101 : 100);
                    bc[pos++] = (byte)(mode == StartCodeA ? 101 : 100);
                }
                // Writes wantProc input bytes. A code C pair uses two bytes for one value, so the
                // loop makes an extra step for i, j and datptr in that case.
                for (i = 0; i < wantProc; i++, datptr++, j++)
                {
                    cur = EncodedData[datptr];

                    if (coloron != 0)
                    {
                        if (coloron < 4)
                        {
                            // Fewer than four extended bytes get one FNC4 each, placed just before
                            // the byte.
                            bc[pos++] = (byte)(mode == StartCodeA ? 101 : 100);
                        }

                        cur = (byte)(cur - 0x80);
                    }

                    switch (mode)
                    {
                        case StartCodeA:
                            // Bytes 32 to 95 map to values 0 to 63 in both A and B; for example,
                            // 'A' (65) becomes 33.
                            if (cur >= 32 && cur <= 95)
                            {
                                bc[pos++] = (byte)(cur - 32);
                                continue;
                            }
                            // Markers are translated only for non-binary data: FNC1 becomes 102,
                            // FNC2 97, FNC3 96, and FNC4 101, its value in set A.
                            if (!IsBinaryValue)
                            {
                                if (cur == Fnc1Marker)
                                {
                                    bc[pos++] = Fnc1Code;
                                    continue;
                                }
                                if (cur == Fnc2Marker)
                                {
                                    bc[pos++] = 97;
                                    continue;
                                }
                                if (cur == Fnc3Marker)
                                {
                                    bc[pos++] = 96;
                                    continue;
                                }
                                if (cur == Fnc4Marker)
                                {
                                    bc[pos++] = 101;
                                    continue;
                                }
                            }
                            // Control bytes 0 to 31 map to values 64 to 95 in code set A.
                            bc[pos++] = (byte)(cur + 0x40);
                            continue;

                        case StartCodeB:
                            if (cur >= 32 && cur <= 95)
                            {
                                bc[pos++] = (byte)(cur - 32);
                                continue;
                            }
                            // The marker values here match set A, except FNC4, which is 100 in set
                            // B.
                            if (!IsBinaryValue)
                            {
                                if (cur == Fnc1Marker)
                                {
                                    bc[pos++] = Fnc1Code;
                                    continue;
                                }
                                if (cur == Fnc2Marker)
                                {
                                    bc[pos++] = 97;
                                    continue;
                                }
                                if (cur == Fnc3Marker)
                                {
                                    bc[pos++] = 96;
                                    continue;
                                }
                                if (cur == Fnc4Marker)
                                {
                                    bc[pos++] = 100;
                                    continue;
                                }
                                // Any other byte, including lower case 96 to 127, is lowered by
                                // 32, which gives values 64 to 95.
                                bc[pos++] = (byte)(cur - 32);
                                continue;
                            }
                            bc[pos++] = (byte)(cur - 32);
                            continue;

                        case StartCodeC:
                            // FNC1 inside a C segment is written as 102 and takes one byte,
                            // without pairing.
                            if (!IsBinaryValue && cur == Fnc1Marker)
                            {
                                bc[pos++] = Fnc1Code;
                            }
                            else
                            {
                                // 数字2桁を1キャラクタに変換
                                bc[pos++] = (byte)((EncodedData[datptr] - 48) * 10 + (EncodedData[datptr + 1] - 48));
                                // Two digits form one value from 0 to 99; for example, '4' and '7'
                                // give 47. The extra step here skips the second digit.
                                datptr++;
                                j++;
                                i++;
                            }
                            break;

                        default:
                            continue;
                    }
                }

                // Closes a run of four or more extended bytes with the same double FNC4 that
                // opened it.
                if (coloron >= 4)
                {
                    bc[pos++] = (byte)(mode == StartCodeA ? 101 : 100);
                    bc[pos++] = (byte)(mode == StartCodeA ? 101 : 100);
                }
            }

            // The check value is the start value plus each later value times its position, modulo
            // 103. For AB, the values 103, 33, 34 give 103 + 33 + 68 = 204, so the check value is
            // 101. Switch, shift and FNC codes count like any other value.
            if (ShowChecksum)
            {
                int sum;
                sum = bc[0];
                for (j = 1; j < pos; j++)
                {
                    sum += bc[j] * j;
                }
                bc[pos++] = (byte)(sum % 103);
            }

            // EncodedBits receives exactly pos values. The closing bars are not part of it and are
            // drawn separately in OnDrawImage.
            EncodedBits = new byte[pos];
            Array.Copy(bc, EncodedBits, pos);

            // A non-empty Text replaces the generated caption.
            if (Text != "")
            {
                DisplayText = Text;
                return;
            }
            DisplayText = string.Empty;
            // Otherwise the caption is built from the first len bytes, keeping only printable
            // ASCII 32 to 126, so markers, control bytes and high-bit bytes do not appear.
            for (datptr = 0; datptr < len; datptr++)
            {
                byte tmp;

                tmp = EncodedData[datptr];

                if (tmp >= 32 && tmp < 127)
                {
                    DisplayText = DisplayText + (char)tmp;
                }
            }
        }
        #endregion

        #region OnAdjustSize
        //------------------------------------------------------------
        // ParentクラスのOnAdjustSizeをオーバーライド
        //------------------------------------------------------------
        protected override Size OnAdjustSize()
        {
            Size size = new Size(0, 0);
            int calcWidth;
            int genMod;
            int bars = EncodedBits.Length;
            // calcWidth is the symbol width in tenths of a module. The sizing counts 11 modules
            // (110) per value and 13 (130) for the closing bars.
            calcWidth = bars * 110 + 130;

            // A WideBarWidth of -1 sets a fixed minimum height of 5000. Otherwise the height
            // follows the width, and WideBarWidth is its lower bound.
            bool form2 = !(WideBarWidth == -1);

            if (MarginLeft == -1)
            {
                // With automatic margins, 20 more modules are counted, matching the ten modules
                // set on each side further down.
                calcWidth += 200;
            }

            if (!form2)
                WideBarWidth = 5000;

            if (ModuleWidth == -1)
            {
                // The default module width is 191 when a target width is given and 250 otherwise.
                // Either way it is the lower bound for genMod below.
                ModuleWidth = BaseSize.Width != -1 ? 191 : 250;
            }
            if (DpiX != -1)
            {
                ScaleForDpi();
            }
            // The space for bars is BaseSize.Width less MarginLeft and MarginTop, the same pair
            // that is added back as horizontal margins in size.Width. A negative result is clamped
            // to 0.
            int width = BaseSize.Width;
            if (MarginLeft != -1)
            {
                width -= MarginLeft + MarginTop;
            }
            if (width < 0)
            {
                width = 0;
            }

            // genMod is the widest module that fits, width times 10 over calcWidth. For example,
            // 50000 wide with 10 values and automatic margins gives 500000 / 1430 = 349. It never
            // drops below ModuleWidth, so a narrow BaseSize gives a symbol wider than requested.
            genMod = BaseSize.Width != -1 ? (width * 10) / calcWidth : ModuleWidth;
            if (genMod < ModuleWidth)
            {
                genMod = ModuleWidth;
            }
            ModuleWidth = genMod;

            if (MarginLeft == -1)
            {
                // Automatic margins are ten modules each, for example 3490 for a module width of
                // 349.
                MarginLeft = MarginTop = ModuleWidth * 10;
            }
            // Without a set font, the caption size is ten module widths. It is read as pixels when
            // a DPI is given, and otherwise divided by 1000 and read as millimetres.
            if (TextFont == null)
            {
                if (DpiX == -1)
                {
                    TextFont = new Font("MS UI GOTHIC", ModuleWidth * 10 / 1000f, GraphicsUnit.Millimeter);
                }
                else
                {
                    TextFont = new Font("MS UI GOTHIC", (float)(ModuleWidth * 10), GraphicsUnit.Pixel);
                }
            }

            // TextWidth is the full bar width. With 10 values and a module width of 349, it is 110
            // * 349 + 13 * 349 = 42927, and size.Width adds 6980 for the margins, giving 49907.
            TextWidth = bars * 11 * ModuleWidth + 13 * ModuleWidth;

            size.Width = TextWidth + MarginLeft + MarginTop;

            // Spacing is the gap between bars and caption: one module, scaled by DpiY / DpiX when
            // a DPI is given, and at least 1.
            Spacing = ModuleWidth;
            if (DpiX != -1)
            {
                Spacing = Spacing * DpiY / DpiX;
            }
            if (Spacing < 1)
                Spacing = 1;

            size.Height = 0;
            // The height is 15 percent of the full width, converted by DpiY / DpiX when a DPI is
            // given, and is then raised to WideBarWidth if it is lower.
            if (form2)
            {
                size.Height = DpiX != -1 ?
                    size.Width * DpiY * 15 / 100 / DpiX :
                    ((size.Width * 15) / 100);
            }
            if (size.Height < WideBarWidth)
                size.Height = WideBarWidth;

            // The caption's measured height plus Spacing is added below the bars, and OnDrawImage
            // subtracts the same amount.
            if (ShowText)
            {
                DrawTextIfEnabled();
                size.Height += (MeasureDisplayText().Height + Spacing);
            }
            // A given BaseSize.Height only raises the height, never lowers it.
            if (BaseSize.Width != -1 && size.Height < BaseSize.Height) { size.Height = BaseSize.Height; }
            return size;
        }
        #endregion

        #region OnDrawImage
        //------------------------------------------------------------
        // ParentクラスのOnDrawImageをオーバーライド
        //------------------------------------------------------------
        protected override void OnDrawImage()
        {
            // The bar height is MinimumSize.Height, less the caption band when text is shown. The
            // caption is drawn at that height, below the bars.
            int h = MinimumSize.Height;
            int bars = EncodedBits.Length;
            ModulePattern spn;

            if (ShowText)
            {
                h -= (MeasureDisplayText().Height + Spacing);
                // An Alignment of None is drawn with the Default setting.
                DrawDefaultCaption(MarginLeft, h, Alignment == BarCodeEncoding.None ? BarCodeEncoding.Default : Alignment);
            }

            int orig_x;

            // Bars start at MarginLeft, and every advance is a whole number of module widths.
            orig_x = MarginLeft;

            // バーコード描画
            int i;
            for (i = 0; i < bars; i++)
            {
                // Each value's pattern gives three bar widths and three space widths, each stored
                // as one module less than drawn; a pattern starting 1, 0 draws a 2-module bar and
                // then a 1-module space. Only the bar width passes through ApplyScale, so scaling
                // changes bar thickness without moving later bars.
                spn = ModulePattern.Patterns[(int)EncodedBits[i]];

                FillBar(orig_x, 0, orig_x + ApplyScale(ModuleWidth * (spn.Widths[0] + 1)), h);
                orig_x += ModuleWidth * (spn.Widths[0] + spn.Widths[1] + 2);

                FillBar(orig_x, 0, orig_x + ApplyScale(ModuleWidth * (spn.Widths[2] + 1)), h);
                orig_x += ModuleWidth * (spn.Widths[2] + spn.Widths[3] + 2);

                FillBar(orig_x, 0, orig_x + ApplyScale(ModuleWidth * (spn.Widths[4] + 1)), h);
                orig_x += ModuleWidth * (spn.Widths[4] + spn.Widths[5] + 2);
            }
            // The fixed closing group has bars of 2, 3, 1 and 2 modules with spaces of 3, 1 and 1,
            // 13 modules in all, matching the 13 counted in OnAdjustSize.
            FillBar(orig_x, 0, orig_x + ApplyScale(ModuleWidth * 2), h);
            orig_x += ModuleWidth * 5;
            FillBar(orig_x, 0, orig_x + ApplyScale(ModuleWidth * 3), h);
            orig_x += ModuleWidth * 4;
            FillBar(orig_x, 0, orig_x + ApplyScale(ModuleWidth), h);
            orig_x += ModuleWidth * 2;
            FillBar(orig_x, 0, orig_x + ApplyScale(ModuleWidth * 2), h);
        }
        #endregion

        /// <summary>
        /// Holds one code value's six widths, with bars at even indexes and spaces at odd ones,
        /// each one module less than the drawn width.
        /// </summary>
        internal struct ModulePattern
        {
            public byte[] Widths;

            public ModulePattern(byte b1, byte b2, byte b3, byte b4, byte b5, byte b6)
            {
                Widths = new byte[6];
                Widths[0] = b1;
                Widths[1] = b2;
                Widths[2] = b3;
                Widths[3] = b4;
                Widths[4] = b5;
                Widths[5] = b6;
            }

            /// <summary>
            /// Indexed directly by code value, with entries for 0 to 105. OnDrawImage looks up each
            /// EncodedBits value here, so a value outside that range fails the array access.
            /// </summary>
            public static ModulePattern[] Patterns = new ModulePattern[]
                                                 {
                                                     new ModulePattern(1, 0, 1, 1, 1, 1), // 0 [00]
                                                     new ModulePattern(1, 1, 1, 0, 1, 1), // 1 [01]
                                                     new ModulePattern(1, 1, 1, 1, 1, 0), // 2 [02]
                                                     new ModulePattern(0, 1, 0, 1, 1, 2), // 3 [03]
                                                     new ModulePattern(0, 1, 0, 2, 1, 1), // 4 [04]
                                                     new ModulePattern(0, 2, 0, 1, 1, 1), // 5 [05]
                                                     new ModulePattern(0, 1, 1, 1, 0, 2), // 6 [06]
                                                     new ModulePattern(0, 1, 1, 2, 0, 1), // 7 [07]
                                                     new ModulePattern(0, 2, 1, 1, 0, 1),  // 8 [08]
                                                     new ModulePattern(1, 1, 0, 1, 0, 2),  // 9 [09]
                                                     new ModulePattern(1, 1, 0, 2, 0, 1),  //10 [0a]
                                                     new ModulePattern(1, 2, 0, 1, 0, 1),  //11 [0b]
                                                     new ModulePattern(0, 0, 1, 1, 2, 1),  //12 [0c]
                                                     new ModulePattern(0, 1, 1, 0, 2, 1),  //13 [0d]
                                                     new ModulePattern(0, 1, 1, 1, 2, 0),  //14 [0e]
                                                     new ModulePattern(0, 0, 2, 1, 1, 1),  //15 [0f]
                                                     new ModulePattern(0, 1, 2, 0, 1, 1),  //16 [10]
                                                     new ModulePattern(0, 1, 2, 1, 1, 0),  //17 [11]
                                                     new ModulePattern(1, 1, 2, 1, 0, 0),  //18 [12]
                                                     new ModulePattern(1, 1, 0, 0, 2, 1),  //19 [13]
                                                     new ModulePattern(1, 1, 0, 1, 2, 0),  //20 [14]
                                                     new ModulePattern(1, 0, 2, 1, 0, 1),  //21 [15]
                                                     new ModulePattern(1, 1, 2, 0, 0, 1),  //22 [16]
                                                     new ModulePattern(2, 0, 1, 0, 2, 0),  //23 [17]
                                                     new ModulePattern(2, 0, 0, 1, 1, 1),  //24 [18]
                                                     new ModulePattern(2, 1, 0, 0, 1, 1),  //25 [19]
                                                     new ModulePattern(2, 1, 0, 1, 1, 0),  //26 [1a]
                                                     new ModulePattern(2, 0, 1, 1, 0, 1),  //27 [1b]
                                                     new ModulePattern(2, 1, 1, 0, 0, 1),  //28 [1c]
                                                     new ModulePattern(2, 1, 1, 1, 0, 0),  //29 [1d]
                                                     new ModulePattern(1, 0, 1, 0, 1, 2),  //30 [1e]
                                                     new ModulePattern(1, 0, 1, 2, 1, 0),  //31 [1f]
                                                     new ModulePattern(1, 2, 1, 0, 1, 0),  //32 [20]
                                                     new ModulePattern(0, 0, 0, 2, 1, 2),  //33 [21]
                                                     new ModulePattern(0, 2, 0, 0, 1, 2),  //34 [22]
                                                     new ModulePattern(0, 2, 0, 2, 1, 0),  //35 [23]
                                                     new ModulePattern(0, 0, 1, 2, 0, 2),  //36 [24]
                                                     new ModulePattern(0, 2, 1, 0, 0, 2),  //37 [25]
                                                     new ModulePattern(0, 2, 1, 2, 0, 0),  //38 [26]
                                                     new ModulePattern(1, 0, 0, 2, 0, 2),  //39 [27]
                                                     new ModulePattern(1, 2, 0, 0, 0, 2),  //40 [28]
                                                     new ModulePattern(1, 2, 0, 2, 0, 0),  //41 [29]
                                                     new ModulePattern(0, 0, 1, 0, 2, 2),  //42 [2a]
                                                     new ModulePattern(0, 0, 1, 2, 2, 0),  //43 [2b]
                                                     new ModulePattern(0, 2, 1, 0, 2, 0),  //44 [2c]
                                                     new ModulePattern(0, 0, 2, 0, 1, 2),  //45 [2d]
                                                     new ModulePattern(0, 0, 2, 2, 1, 0),  //46 [2e]
                                                     new ModulePattern(0, 2, 2, 0, 1, 0),  //47 [2f]
                                                     new ModulePattern(2, 0, 2, 0, 1, 0),  //48 [30]
                                                     new ModulePattern(1, 0, 0, 2, 2, 0),  //49 [31]
                                                     new ModulePattern(1, 2, 0, 0, 2, 0),  //50 [32]
                                                     new ModulePattern(1, 0, 2, 0, 0, 2),  //51 [33]
                                                     new ModulePattern(1, 0, 2, 2, 0, 0),  //52 [34]
                                                     new ModulePattern(1, 0, 2, 0, 2, 0),  //53 [35]
                                                     new ModulePattern(2, 0, 0, 0, 1, 2),  //54 [36]
                                                     new ModulePattern(2, 0, 0, 2, 1, 0),  //55 [37]
                                                     new ModulePattern(2, 2, 0, 0, 1, 0),  //56 [38]
                                                     new ModulePattern(2, 0, 1, 0, 0, 2),  //57 [39]
                                                     new ModulePattern(2, 0, 1, 2, 0, 0),  //58 [3a]
                                                     new ModulePattern(2, 2, 1, 0, 0, 0),  //59 [3b]
                                                     new ModulePattern(2, 0, 3, 0, 0, 0),  //60 [3c]
                                                     new ModulePattern(1, 1, 0, 3, 0, 0),  //61 [3d]
                                                     new ModulePattern(3, 2, 0, 0, 0, 0),  //62 [3e]
                                                     new ModulePattern(0, 0, 0, 1, 1, 3),  //63 [3f]
                                                     new ModulePattern(0, 0, 0, 3, 1, 1),  //64 [40]
                                                     new ModulePattern(0, 1, 0, 0, 1, 3),  //65 [41]
                                                     new ModulePattern(0, 1, 0, 3, 1, 0),  //66 [42]
                                                     new ModulePattern(0, 3, 0, 0, 1, 1),  //67 [43]
                                                     new ModulePattern(0, 3, 0, 1, 1, 0),  //68 [44]
                                                     new ModulePattern(0, 0, 1, 1, 0, 3),  //69 [45]
                                                     new ModulePattern(0, 0, 1, 3, 0, 1),  //70 [46]
                                                     new ModulePattern(0, 1, 1, 0, 0, 3),  //71 [47]
                                                     new ModulePattern(0, 1, 1, 3, 0, 0),  //72 [48]
                                                     new ModulePattern(0, 3, 1, 0, 0, 1),  //73 [49]
                                                     new ModulePattern(0, 3, 1, 1, 0, 0),  //74 [4a]
                                                     new ModulePattern(1, 3, 0, 1, 0, 0),  //75 [4b]
                                                     new ModulePattern(1, 1, 0, 0, 0, 3),  //76 [4c]
                                                     new ModulePattern(3, 0, 2, 0, 0, 0),  //77 [4d]
                                                     new ModulePattern(1, 3, 0, 0, 0, 1),  //78 [4e]
                                                     new ModulePattern(0, 2, 3, 0, 0, 0),  //79 [4f]
                                                     new ModulePattern(0, 0, 0, 1, 3, 1),  //80 [50]
                                                     new ModulePattern(0, 1, 0, 0, 3, 1),  //81 [51]
                                                     new ModulePattern(0, 1, 0, 1, 3, 0),  //82 [52]
                                                     new ModulePattern(0, 0, 3, 1, 0, 1),  //83 [53]
                                                     new ModulePattern(0, 1, 3, 0, 0, 1),  //84 [54]
                                                     new ModulePattern(0, 1, 3, 1, 0, 0),  //85 [55]
                                                     new ModulePattern(3, 0, 0, 1, 0, 1),  //86 [56]
                                                     new ModulePattern(3, 1, 0, 0, 0, 1),  //87 [57]
                                                     new ModulePattern(3, 1, 0, 1, 0, 0),  //88 [58]
                                                     new ModulePattern(1, 0, 1, 0, 3, 0),  //89 [59]
                                                     new ModulePattern(1, 0, 3, 0, 1, 0),  //90 [5a]
                                                     new ModulePattern(3, 0, 1, 0, 1, 0),  //91 [5b]
                                                     new ModulePattern(0, 0, 0, 0, 3, 2),  //92 [5c]
                                                     new ModulePattern(0, 0, 0, 2, 3, 0),  //93 [5d]
                                                     new ModulePattern(0, 2, 0, 0, 3, 0),  //94 [5e]
                                                     new ModulePattern(0, 0, 3, 0, 0, 2),  //95 [5f]
                                                     new ModulePattern(0, 0, 3, 2, 0, 0),  //96 [60]
                                                     new ModulePattern(3, 0, 0, 0, 0, 2),  //97 [61]
                                                     new ModulePattern(3, 0, 0, 2, 0, 0),  //98 [62]
                                                     new ModulePattern(0, 0, 2, 0, 3, 0),  //99 [63]
                                                     new ModulePattern(0, 0, 3, 0, 2, 0),  //100[64]
                                                     new ModulePattern(2, 0, 0, 0, 3, 0),  //101[65]
                                                     new ModulePattern(3, 0, 0, 0, 2, 0),  //102[66]
                                                     new ModulePattern(1, 0, 0, 3, 0, 1),  //103[67]
                                                     new ModulePattern(1, 0, 0, 1, 0, 3),  //104[68]
                                                     new ModulePattern(1, 0, 0, 1, 2, 1)   //105[69]
                                                 };
        }
    }

    /// <summary>
    /// GS1-128の実行データ生成クラス
    /// </summary>
    internal class Gs1Code128Barcode : Code128Barcode
    {
        //------------------------------------------------------------
        // ParentクラスのOnCodeConvをオーバーライド
        // 文字列の先頭にFNC1を付加
        //------------------------------------------------------------
        protected override void OnCodeConv()
        {
            // Prepends the FNC1 marker, so the base conversion sees a leading FNC1 and writes code
            // 102 right after the start symbol. As a result, the base also skips its binary check
            // for this value.
            byte[] tmpdata = new byte[EncodedData.Length + 1];
            tmpdata[0] = Fnc1Marker;
            for (int i = 0; i < EncodedData.Length; i++)
            {
                tmpdata[i + 1] = EncodedData[i];
            }

            EncodedData = tmpdata;
            // Padding, unless it is -1, grows by one along with the data.
            if (Padding != -1)
                Padding++;

            base.OnCodeConv();
        }
    }

    /// <summary>
    /// 複数行GS1-128の実行データ生成クラス
    /// </summary>
    internal class MultiLineCode128Barcode : Gs1Code128Barcode
    {
        //------------------------------------------------------------
        // ParentクラスのOnCodeConvをオーバーライド
        // 文字列の改行を区切り文字に置換
        //------------------------------------------------------------
        protected override void OnCodeConv()
        {
            // U+2000 is the same character as FirstSeparator in Code128Options2.
            char sspace = '\u2000';

            // Each CR is removed and each LF becomes U+2000, so a CRLF pair and a lone LF both
            // turn into one separator, before the GS1 step runs.
            Value = rawValue.ToString().Replace("\r", "").Replace('\n', sspace);
            base.OnCodeConv();
        }
    }
}

namespace Code128Support
{
    using System;
    using System.Runtime.Serialization;
    using System.ComponentModel;
    using System.Globalization;

    using GrapeCity.DD.BarCode;
    using GrapeCity.DD.BarCode.ValueType;
    using GrapeCity.DD.BarCode.Options.Code128;

    /// <summary>
    /// Code128用オプションスクリプト取得クラス
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Code128Convert))]
    internal class Code128Options2 : ValueBase, IBarCodeOptions, ISerializable
    {
        // 区切り文字
        public const char FirstSeparator = '\u2000';
        /// <summary>
        /// U+2000 to U+2003 are single characters outside ASCII. The first of them is what
        /// MultiLineCode128Barcode puts in place of line breaks.
        /// </summary>
        public const char SecondSeparator = '\u2001';
        public const char ThirdSeparator = '\u2002';
        public const char FourthSeparator = '\u2003';

        /// <summary>
        /// 解像度を取得
        /// </summary>
        [DefaultValue(0)]
        public int Dpi
        {
            get { return dpi; }
            set { dpi = value; }
        }
        /// <summary>
        /// バーの調整値を取得
        /// </summary>
        [DefaultValue(0)]
        public int BarAdjust
        {
            get { return barAdjust; }
            set { barAdjust = value; }
        }

        /// <summary>
        /// モジュールサイズを取得
        /// </summary>
        [DefaultValue(0)]
        public int ModuleSize
        {
            get { return moduleSize; }
            set { moduleSize = value; }
        }

        /// <summary>
        /// All three fields default to 0, matching their DefaultValue attributes. They are the
        /// three fields of the option string, in this order.
        /// </summary>
        private int dpi = 0;
        private int barAdjust = 0;
        private int moduleSize = 0;

        /// <summary>
        /// Writes the fields under the same names as their properties.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Dpi", dpi);
            info.AddValue("BarAdjust", barAdjust);
            info.AddValue("ModuleSize", moduleSize);
        }

        //---------------------------
        // コンストラクタ
        //---------------------------
        public Code128Options2()
        {
        }

        public Code128Options2(string options)
        {
            // Expects a string of the form dpi;barAdjust;moduleSize, for example 300;2;5.
            convert(options);
        }

        /// <summary>
        /// オプション文字列を元に、各プロパティに値を代入
        /// </summary>
        /// <param name="options">オプション文字列</param>
        private void convert(string options)
        {
            // Fields are parsed in order, and any failure quietly stops parsing. 300;x;5 leaves
            // dpi at 300 and the other two unchanged, 0 after construction, and a string with
            // fewer than three parts fills only the parts present.
            string[] s = options.Split(';');
            try
            {
                this.dpi = int.Parse(s[0], CultureInfo.InvariantCulture);
                this.barAdjust = int.Parse(s[1], CultureInfo.InvariantCulture);
                this.moduleSize = int.Parse(s[2], CultureInfo.InvariantCulture);
            }
            catch (Exception) { }
        }

        void IBarCodeOptions.Dummy()
        {
        }


        //---------------------------
        // オプションスクリプト取得用メソッド
        //---------------------------
        public override string ToString()
        {
            // Builds the same three-field form that convert reads, for example 300;2;5.
            string df = string.Empty;
            df += dpi.ToString();
            df += ";";
            df += barAdjust.ToString();
            df += ";";
            df += moduleSize.ToString();

            return df;
        }
    }
}

namespace GrapeCity.DD.BarCode.ValueType
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// 文字列への変換クラス
    /// </summary>
    internal class StringValueConverter : TypeConverter
    {
        #region Necessary overrides

        /// <summary>
        ///		Determines if this converter can convert an object in the given source
        ///		type to the native type of the converter.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Strings are accepted as a source type, and other types fall back to the base rules.
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        ///		Determines if this converter can convert an object to the given
        ///		destination type.
        /// </summary>
        /// <param name="context">
        ///		Describes the context information of a type.
        /// </param>
        /// <param name="destinationType">
        ///		The desired destination type.
        /// </param>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // String is accepted as a target type, and other types fall back to the base rules.
            if (destinationType == typeof(string))
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        ///		Converts the given value object to the specified destination type.
        /// </summary>
        /// <param name="context">
        ///		Describes the context information of a type.
        /// </param>
        /// <param name="value">
        ///		The value to be converted.
        /// </param>
        /// <param name="destinationType">
        ///		The destination type to convert to.
        /// </param>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
                                         object value, System.Type destinationType)
        {
            // Conversion to string uses the value's own ToString.
            if (destinationType == typeof(string))
            {
                return value.ToString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        #endregion

        #region GetPropertiesSupported

        /// <summary>
        ///     GetPropertiesSupported override.
        /// </summary>
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            // Returning true lets property browsers ask the converter for sub-properties and show
            // the value as expandable.
            return true;
        }

        #endregion
    }
}
