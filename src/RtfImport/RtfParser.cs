/*
 * Reads RTF from a string or a stream one character at a time and forwards text, formatting,
 * tables and pictures to an IRtfContentSink. ParseCore drives the loop. Braces push and pop a
 * SavedState copy of the formats and destination, backslashes go through ReadControlWord and
 * HandleKeyword, and plain characters go to HandleChar or to the hex readers. The destination
 * field decides what text means. Body text reaches the sink through InsertChar, which first
 * flushes dirty formats. Color, font and style tables are collected, then merged into the sink by
 * EndDestination when their group closes.
 */
using System;
using System.Text;
using System.Collections;
using TableRendering;
using Localization;
using System.IO;
using System.Drawing;
using DataDynamics.ActiveReports;

namespace RtfImport
{
	/// <summary>
	/// Parses RTF text and passes its content to a content sink.
	/// </summary>
	internal class RtfParser
	{
		/// <summary>
		/// Charset numbers as they appear after font table charset words; CharsetToCodePage
		/// switches on the same numbers written as literals.
		/// </summary>
		private const int AnsiCharset = 0;
		private const int DefaultCharset = 1;
		private const int SymbolCharset = 2;
		private const int InvalidCharset = 3;
		private const int SymbolCodePage = 42;
		private const int AnsiCodePage = 0;
		private const int OemCodePage = 1;
		private const int MacCodePage = 2;
		private const int ShiftJisCharset = 128;
		private const int HangeulCharset = 129;
		private const int HangulCharset = 129;
		private const int Gb2312Charset = 134;
		private const int ChineseBig5Charset = 136;
		private const int OemCharset = 255;
		private const int JohabCharset = 130;
		private const int HebrewCharset = 177;
		private const int ArabicCharset = 178;
		private const int GreekCharset = 161;
		private const int TurkishCharset = 162;
		private const int VietnameseCharset = 163;
		private const int ThaiCharset = 222;
		private const int EastEuropeCharset = 238;
		private const int RussianCharset = 204;
		private const int MacCharset = 77;
		private const int BalticCharset = 186;
		/// <summary>
		/// Matches the 25 entries in each of pictureKeywords and pictureProperties;
		/// HandlePictureKeyword bounds its search with the literal 25.
		/// </summary>
		private const int PictureKeywordCount = 25;

		private ParaFormat paraFormat;
		private CharFormat charFormat;
		/// <summary>
		/// Counts down characters while dataMode is skip; HandleChar returns to normal mode once
		/// the count reaches zero or below.
		/// </summary>
		private long skipCount;
		/// <summary>
		/// Set by the first default tab width keyword; a second one makes HandleKeyword return
		/// streamEnd, which ParseCore treats as a request to stop reading.
		/// </summary>
		private bool defaultTabSet;
		/// <summary>
		/// Pending tab alignment and leader, packed into one byte when a tab stop keyword arrives
		/// and then cleared to zero.
		/// </summary>
		private int tabAlign;
		private int tabLeader;
		/// <summary>
		/// Maps a color table position (as short) to the index the sink returned from
		/// ExternalMergeColor; filled by MergeColors and read by the color keywords.
		/// </summary>
		private System.Collections.Hashtable colorMap;
		private int codePage;
		/// <summary>
		/// Keyed by the font number as a string, valued by the sink's index as a string; filled by
		/// MergeFonts.
		/// </summary>
		private System.Collections.Hashtable fontNumberMap;
		/// <summary>
		/// Keyed by the font number as an int, valued by the font's position in fontTable.
		/// </summary>
		private System.Collections.Hashtable fontIndexMap;
		private int defaultTabWidth;
		private int underlineType;
		private int tcPid;
		private int tcA1;
		private int lastTabPosition;
		private int twipsTabWidth;
		/// <summary>
		/// Index of the next character in sourceString, or count of bytes read from sourceStream;
		/// AtEnd compares it with the string length or streamLength.
		/// </summary>
		private int position;
		private long streamLength;
		private BorderLineStyle borderStyle;
		/// <summary>
		/// The keyword entry last dispatched through the cwf category; border and padding cases
		/// read its DefaultValue to choose the side they set.
		/// </summary>
		private RtfKeywordTable.KeywordEntry currentKeyword;
		/// <summary>
		/// Position in styles of the style whose formats ResetCharFormat copies back; MergeStyles
		/// sets it to the entry numbered 0, or 0 if none is.
		/// </summary>
		private int defaultStyleIndex;
		private ib textStyle = new ib();
		/// <summary>
		/// When true, ParseCore checks after the loop that every opened group was closed.
		/// </summary>
		private bool checkBraces = false;
		/// <summary>
		/// While true, ParseCore drops backslashes and plain characters, so the letters of skipped
		/// control words never reach HandleChar; PopState and any known keyword clear it.
		/// </summary>
		private bool skipControlWords = false;
		/// <summary>
		/// Raised by PushState and lowered by PopState; the end-of-stream stop path also lowers it.
		/// </summary>
		private int groupDepth = 0;
		/// <summary>
		/// normal sends characters to HandleChar, skip counts them down through skipCount, ASCII
		/// reads them as hex digits.
		/// </summary>
		private LineSpacingRule dataMode = LineSpacingRule.normal;
		/// <summary>
		/// Selects how HandleChar and HandleKeyword treat input: dki inserts text, dkg discards it,
		/// dkj, dkl and dkh collect color, font and style tables, and dkf collects picture bytes.
		/// </summary>
		private TableProperty destination = TableProperty.dki;
		/// <summary>
		/// Set when a hex escape holds a lead byte; the next hex escape is combined with
		/// pendingLeadByte and decoded as one double-byte character.
		/// </summary>
		private bool pendingDoubleByte = false;
		private byte pendingLeadByte = 0;
		private int rtpType = 0;
		/// <summary>
		/// -1 means no red component was given for the color being collected, in which case the ';'
		/// adds Black.
		/// </summary>
		private int colorRed = -1;
		private int colorGreen = -1;
		private int colorBlue = -1;
		private PictureInfo currentPicture = null;
		private int currentFontIndex = -1;
		/// <summary>
		/// Number of fallback characters to drop after a Unicode escape; unicodeSkipped counts how
		/// many have been dropped so far.
		/// </summary>
		private int unicodeCount = 0;
		private int unicodeSkipped = 0;
		private FontEntry currentFont = null;
		/// <summary>
		/// Dirty flags let InsertChar send formats to the sink only when something changed since
		/// the last character.
		/// </summary>
		private bool paraFormatDirty = false;
		private bool charFormatDirty = false;
		private System.Collections.ArrayList colorTable = null;
		private System.Collections.ArrayList fontTable = null;
		private bool skippingUnicode = false;
		private IRtfContentSink sink = null;
		private bool rightToLeft = false;
		private System.Text.StringBuilder nameBuilder = new System.Text.StringBuilder();
		/// <summary>
		/// Holds one SavedState for each open group; PopState restores from it on '}'.
		/// </summary>
		private System.Collections.Stack stateStack = new System.Collections.Stack();
		private System.IO.Stream sourceStream = null;
		private string sourceString = null;
		/// <summary>
		/// Incremented once for each control word read.
		/// </summary>
		private int escapeCount = 0;
		/// <summary>
		/// rowEnded is set by the row end keyword and cleared at row begin and row defaults; while
		/// it is set, CloseExternalTable leaves the table open.
		/// </summary>
		private bool rowEnded = false;
		private bool tableOpen = false;
		/// <summary>
		/// True after row defaults until row begin sends currentRow to the sink.
		/// </summary>
		private bool newRowPending = true;
		/// <summary>
		/// True once a row has been sent to the sink; cell positions are inserted as cells only
		/// while it is set.
		/// </summary>
		private bool rowActive = false;
		private bool cellEnded = false;
		private bool rowStarted = false;
		private jv currentRow = null;
		private TableCell currentCell = null;
		/// <summary>
		/// Incremented for each cell handed to the sink and decremented at each cell end.
		/// </summary>
		private int cellIndex = 0;
		/// <summary>
		/// Right edge of the previous cell in the row, subtracted from the next cell position to
		/// give that cell's width.
		/// </summary>
		private int lastCellRight = 0;
		private int cellSpacing = -1;
		private System.Drawing.Color borderColor = System.Drawing.Color.Black;
		/// <summary>
		/// Which side later border style, color and spacing keywords apply to; at most one of
		/// cellBorderSide and rowBorderSide is set, since each text flow keyword clears the other.
		/// </summary>
		private BorderSide cellBorderSide = BorderSide.None;
		private BorderSide rowBorderSide = BorderSide.None;
		private NumericUnit unitValue = new NumericUnit();
		private UnitType unitType = UnitType.Auto;
		/// <summary>
		/// A color table index for the current cell's background, applied and reset to -1 at cell
		/// end; -1 means none.
		/// </summary>
		private int cellShadingColor = -1;
		private System.Collections.ArrayList styles = new System.Collections.ArrayList();
		/// <summary>
		/// Maps a style number from the stylesheet to the index returned by ExternalMergeStyle;
		/// filled by MergeStyles.
		/// </summary>
		private System.Collections.Hashtable styleNumberMap = new System.Collections.Hashtable();
		/// <summary>
		/// The stylesheet entry being collected; style keywords apply formats to it and ';' stores
		/// it.
		/// </summary>
		private StyleEntry currentStyle = null;

		public RtfParser()
		{
		}

		/// <summary>
		/// One stylesheet entry: its number from the s keyword, the name text collected before ';',
		/// formats applied by ApplyStyleProperty, and the index MergeStyles received from the sink.
		/// </summary>
		internal class StyleEntry
		{
			public int styleIndex;
			public int styleNumber;
			public string styleName;
			public ParaFormat styleParaFormat = new ParaFormat();
		}

		private void ResetCharFormat()
		{
			// Clears the character format, then copies the default style's character settings into
			// it with the same call pattern PushState uses to save state.
			charFormat.gxw();
			// Guards the styles lookup; before any stylesheet has been merged there is no default
			// entry to copy from.
			if(styles != null && styles.Count != 0)
			{
				StyleEntry style = (StyleEntry) styles[defaultStyleIndex];
				style.styleParaFormat.gzg.gxx(charFormat);
			}
			MarkCharFormatDirty();
		}

		private void ResetParaFormat()
		{
			paraFormat.gzj();
			MarkParaFormatDirty();
		}

		private void RestartPageNumbering()
		{
		}

		private void MarkCharFormatDirty()
		{
			charFormatDirty = true;
		}

		private void MarkParaFormatDirty()
		{
			paraFormatDirty = true;
		}

		private FontEntry GetFont(int index)
		{
			return null;
		}

		//  This finishes up an active external table, and resets the state
		//    to indicate we are not currently processing a table.
		//
		private void CloseExternalTable()
		{
			// Closes the table only if it is open and no row end is pending, so text right after a
			// row end keyword does not close it.
			if(! rowEnded && tableOpen)
			{
				tableOpen = false;
				this.sink.ExternalTableEnd();
			}
		}


		private CharProperty InsertChar(char ch)
		{
			// Runs before every inserted character, which is how body text between tables ends the
			// current table.
			CloseExternalTable();
			
			//sync paraformat if needed
			if (paraFormatDirty)
			{
				this.sink.SyncParaFormat(this.paraFormat);
				paraFormatDirty=false;
			}

			//sync charformat if needed
			if (charFormatDirty)
			{
				this.sink.SyncCharFormat(this.charFormat);
				charFormatDirty=false;
			}
			this.sink.ExternalInsertChar(ch);
			return 0;
		}


		/// <summary>
		/// Maps a font charset number to a code page number for Encoding.GetEncoding. For example,
		/// 128 gives 932, 2 gives 42 and 255 gives 1, and unlisted charsets fall back to 1252.
		/// </summary>
		internal static int CharsetToCodePage(int charset)
		{
			switch (charset)
			{
				case 0: return 1252;
				case 1: return 1252;
				case 2: return 42;
				case 77: return 2;
				case 128: return 932;
				case 129:
					return 949;
				case 130: return 1252;
				case 131: return 1252;
				case 132: return 1252;
				case 133: return 1252;
				case 134: return 936;
				case 135: return 1252;
				case 136: return 950;
				case 161: return 1253;
				case 162: return 1254;
				case 163: return 1252;
				case 177: return 1255;
				case 178: return 1256;
				case 186: return 1257;
				case 222: return 874;
				case 238: return 1250;
				case 204: return 1251;
				case 255: return 1;
				default:
					return 1252;
			}
		}

		// Handle a regular text character according to the current destination.

		CharProperty HandleChar(char ch)
		{
			// If we are in the middle of a skip,
			// decrement skip count, check and reset state.
			if (dataMode == LineSpacingRule.skip)
			{
				// Skip mode consumes this character's count but still lets the destination switch
				// below handle it.
				if ( (--skipCount) <= 0 )
					dataMode = LineSpacingRule.normal;
			}

			FontEntry font;
			int fResultCodePage;
			Encoding encoding;
			Color color;
			string str;
			int n;
			switch (destination)
			{
				// Ignored destinations discard their text.
				case TableProperty.dkg:
					return 0; //skip this string
				
				case TableProperty.dki:
					// Drops the fallback characters that follow a Unicode escape. With
					// unicodeCount 1, the first character raises unicodeSkipped to 1, ends
					// skipping and is dropped.
					if(skippingUnicode && unicodeCount > 0)
					{
						unicodeSkipped++;
						if(unicodeSkipped == unicodeCount)
							skippingUnicode = false;
						return 0;
					}

					//check the font index is valid.
					if (!pendingDoubleByte && this.charFormat.gxs >= 0 && this.charFormat.gxs < this.fontTable.Count)
					{
						font=(FontEntry) fontTable[this.charFormat.gxs];
						//if this font has a specified charset, do the decoding here
						if(font.gxe != 1 && font.gxe != 2)
						{
							fResultCodePage=RtfParser.CharsetToCodePage(font.gxe);
							encoding=Encoding.GetEncoding(fResultCodePage);
							// The cast keeps only the low 8 bits, so this expects characters
							// already in the 0-255 range, as ReadChar produces from a stream.
							ch=encoding.GetChars(new byte[]{(byte)ch})[0];
						}
					}
					// Clears any half-finished double-byte sequence before the character is
					// inserted.
					pendingDoubleByte=false;
					return InsertChar(ch);

				case TableProperty.dkj:
					// Components gathered by HandleColorTableKeyword become one color at each ';'.
					// Any other character in the color table raises an exception.
					if (ch == ';')
					{
						if (colorRed != -1)
						{
							color = Color.FromArgb(colorRed, colorGreen, colorBlue);
							colorTable.Add(color);
						}
						else 
							colorTable.Add(Color.Black);
					}
					else
						throw new hd(ResourceStrings.ixf("RTFDecoderException1", "Unknown item RTF color table"));
					return 0;

				case TableProperty.dkh:
					if (ch == ';') {	// Save this string and start a  new one 
						// The collected name is trimmed, the entry is appended to styles and a
						// fresh entry starts with number 0 for the next style.
						currentStyle.styleName=this.nameBuilder.ToString().Trim();	//the style strings seem to carry extra spaces

						//add the style here
						this.styles.Add(this.currentStyle);
						this.currentStyle=new StyleEntry();
						this.currentStyle.styleNumber=0;
						this.nameBuilder=new System.Text.StringBuilder();
					} else
						nameBuilder.Append(ch);
					return 0;

				case TableProperty.dkl:
					// At ';' the collected name is cut at the first '(' and trimmed, so "Name
					// (Alt)" becomes "Name". A ';' before any f keyword raises an error.
					if (ch == ';') {	// Save this font and start a new one 
						if(this.currentFont==null) 
							RaiseError(CharProperty.invalidKeyword);		//invalid 

						str=nameBuilder.ToString().Trim();
						n=str.IndexOf('(');
						if(n!=-1)
							currentFont.gxa=str.Substring(0,n).Trim();
						else 
							currentFont.gxa=str;
						nameBuilder=new System.Text.StringBuilder();
					} else
						nameBuilder.Append(ch);
					return 0;

				case TableProperty.dkk:
					return 0;

				case TableProperty.dkm:
					return 0;

				case TableProperty.dkf:
					// Picture bytes are written unchanged to the picture's stream, which
					// ChangeDestination created.
					if(currentPicture==null || currentPicture.eqq==null)
						 throw new System.Exception();
					currentPicture.eqq.WriteByte((byte)ch);
					return 0;

				default:
					return 0;
			}
		}
		
		//	New group, push current state
		CharProperty PushState()
		{
			SavedState state;

			state=new SavedState();
			// Copies the current formats into the saved state; PopState copies them back the other
			// way.
			charFormat.gxx(state.savedCharFormat);
			paraFormat.gzk(state.savedParaFormat);
			// Only these fields are scoped by groups. unicodeSkipped, skipControlWords, styles and
			// the table flags are not saved.
			state.savedTextStyle=textStyle;
			state.savedDestination=destination;
			state.savedDataMode=dataMode;
			state.savedCurrentFontIndex=currentFontIndex;
			state.savedUnicodeCount=unicodeCount;
			state.savedLastTabPosition=lastTabPosition;
			state.savedRightToLeft=rightToLeft;

			this.stateStack.Push(state);
			this.groupDepth++;

			return 0;
		}
		
		//	End of group, pop state
		CharProperty PopState()
		{
			SavedState state;

			// A '}' with no matching '{' is ignored.
			if (stateStack.Count == 0)
				return 0;

			state =(SavedState)stateStack.Pop();
			state.savedCharFormat.gxx(charFormat);
			state.savedParaFormat.gzk(paraFormat);
			textStyle=state.savedTextStyle;
			// Both formats are marked dirty so the restored values reach the sink with the next
			// character.
			MarkCharFormatDirty();MarkParaFormatDirty();
			// The destination is ended only at the brace that leaves it. For {\fonttbl{\f0 ...;}},
			// the inner '}' keeps dkl and does nothing, while the outer '}' returns to the saved
			// destination and runs MergeFonts.
			if(destination!=state.savedDestination)
			{
				CharProperty ec;

				if ((int)(ec=EndDestination(destination)) != 0)
					return ec;
			}
			destination=state.savedDestination;
			dataMode=state.savedDataMode;
			currentFontIndex=state.savedCurrentFontIndex;
			unicodeCount=state.savedUnicodeCount;
			lastTabPosition=state.savedLastTabPosition;
			rightToLeft=state.savedRightToLeft;
			// Any partly skipped Unicode fallback ends with its group, and control words are read
			// again.
			skippingUnicode=false;
			
			groupDepth--;
			skipControlWords=false;

			return 0;
		}

		void RaiseError(CharProperty ec)
		{
			// Every code raises hd; a missing font gets a message telling the reader to check the
			// font table, and other codes get a general parse error, each followed by the code's
			// name.
			if(ec == CharProperty.NoGroupFontKeywordSpecified)
			{
				throw new hd(ResourceStrings.ixf("RTFDecoderException3", "Unknown RTF font index.  Please Verify that font index (\\fN control word) in the rtf is defined in {\\fonttbl ..} construct.") + ec.ToString());
			}
			else
			{
				throw new hd(ResourceStrings.ixf("RTFDecoderException2", "RTF parse error ") + ec.ToString());
			}
		}

		private void Reset()
		{
			// Clears the per-parse state and creates fresh tables and formats. Fields not listed
			// here, such as styles, unicodeCount and the row flags other than rowEnded and
			// tableOpen, keep their values from an earlier parse.
			defaultTabSet = false;
			skipControlWords = false;
			groupDepth = 0;
			destination = TableProperty.dki;
			dataMode = LineSpacingRule.normal;
			pendingDoubleByte = false;
			rtpType = 0;
			colorRed = -1;
			colorGreen = -1;
			colorBlue = -1;
			currentPicture = null;
			paraFormatDirty = false;
			charFormatDirty = false;
			skippingUnicode = false;
			rowEnded = false;
			tableOpen = false;
			colorMap = new System.Collections.Hashtable();
			fontNumberMap = new System.Collections.Hashtable();
			fontIndexMap = new System.Collections.Hashtable();
			fontTable = new System.Collections.ArrayList();
			colorTable = new System.Collections.ArrayList();
			styleNumberMap = new System.Collections.Hashtable();
			charFormat = new CharFormat();
			paraFormat = new ParaFormat();
		}

		//read in a char
		char ReadChar()
		{
			// Strings are read by index; stream bytes are widened to char one for one, so position
			// counts bytes and matches streamLength in AtEnd.
			if(this.sourceStream==null)
				return this.sourceString[this.position++];

			this.position++;
			return (char) this.sourceStream.ReadByte();
		}

		//back into one char
		void UnreadChar()
		{
			// Needs a seekable stream, because the stream is moved back by one byte along with
			// position.
			this.position--;
			if(this.sourceStream!=null)
				this.sourceStream.Seek(-1, System.IO.SeekOrigin.Current);
		}

		bool AtEnd()
		{	//true if reach end

			if(this.sourceStream == null)
			{
				// A null string counts as already at the end, so parsing it produces no output.
				return(this.sourceString == null || this.position >= this.sourceString.Length);
			}

			return(this.position >= this.streamLength);
		}

		//parse string 
		public void ParseString(string str, IRtfContentSink target)	
		{
			// Clears the stream so ReadChar, UnreadChar and AtEnd use the string.
			this.sourceStream=null;
			this.sourceString=str;
			this.position=0;
			this.ParseCore(target);
		}

		//parse stream 
		public void ParseStream(Stream dataStream ,IRtfContentSink target)	
		{
			this.sourceStream=dataStream;
			// Length is captured once, so the stream must be seekable and its length fixed while
			// parsing.
			this.streamLength=this.sourceStream.Length;
			this.sourceString=null;
			this.position=0;
			this.ParseCore(target);
		}

		internal void ParseCore(IRtfContentSink target)
		{
			char ch;
			// Outside pictures, hex mode builds each byte from two digits; these hold the digits
			// left and the value so far.
			int hexDigitsLeft = 2;
			int hex4String = 0;
			bool stopped = false;

			//clean up all necessary things
			this.Reset();
			this.sink=target;

			while (true)
			{
				if(AtEnd() || stopped) break;		// if reach end
				ch = this.ReadChar();		// read one char

				if (groupDepth < 0)
					RaiseError(CharProperty.wrongOrder);

				// In skip mode every character, including braces and backslashes, is counted by
				// HandleChar instead of being interpreted.
				if (dataMode == LineSpacingRule.skip)
				{
					CharProperty ec;

					if ((int)(ec=HandleChar(ch)) != 0)
						RaiseError(ec);
				}
				else
				{
					switch (ch)
					{
						// NUL, CR and LF are not part of RTF content and are dropped.
						case (char)0:
						case '\n':			//0x0a
						case '\r':			//0x0d
							continue;		//	skip to next char
						case '{':
						{
							CharProperty ec;

							if ((int)(ec=PushState()) != 0)
								RaiseError(ec);
							continue;
						}

						case '}':
						{
							CharProperty ec;
							if ((int)(ec=PopState()) != 0)
								RaiseError(ec);
							continue;
						}

						case '\\':
						{
							// In a skipped destination the backslash is dropped, and the word's
							// letters are dropped by the default branch below.
							if (skipControlWords)
								continue;

							CharProperty ec;
							if ((int)(ec=ReadControlWord()) != 0)
							{
								// streamEnd stops the parse without raising an error. The break
								// leaves the switch, and the loop ends on its next test because
								// stopped is set.
								if (ec == CharProperty.streamEnd)
								{
									groupDepth--;
									stopped = true;
									break;
								}
								RaiseError(ec); 
							}
							continue;
						}
						default:
						{
							if (skipControlWords)
								continue;
				
							if (dataMode == LineSpacingRule.normal)
							{
								CharProperty ec;

								if ((int)(ec=HandleChar(ch)) != 0)
									RaiseError(ec);
							}
							else
							{
								// Only ASCII mode remains here, since skip mode is handled above;
								// any other mode is an error.
								if (dataMode != LineSpacingRule.ASCII)
									RaiseError(CharProperty.stackUnderflow);
								
								// Picture data is handed back to ReadPictureHex, which reads a run
								// of hex digits at once into the picture's stream.
								if (destination == TableProperty.dkf)
								{
									UnreadChar();
									CharProperty ec;
									if ((int)(ec=ReadPictureHex()) != 0)
										RaiseError(ec);
								}
								else
								{
									// Two digits form one character. For "4" then "1", the value
									// becomes 0x4 and then 0x41, which goes to HandleChar as 'A'.
									// A letter outside a-f or A-F raises an error.
									hex4String <<= 4;
									if (Char.IsDigit(ch))
									{
										hex4String += ch - '0';
									}
									else if (Char.IsLower(ch))
									{
										if (ch < 'a' || ch > 'f')
											RaiseError(CharProperty.stackUnderflow);
										hex4String += 10 + (ch - 'a');
									}
									else 
									{
										if (ch < 'A' || ch > 'F')
											RaiseError(CharProperty.stackUnderflow);
										hex4String += 10 + (ch - 'A');
									}
									hexDigitsLeft --;

									if (hexDigitsLeft == 0)
									{
										CharProperty ec;

										if ((int)(ec=HandleChar((char)hex4String)) != 0)
											RaiseError(ec);

										hexDigitsLeft = 2;
										hex4String = 0;
									}
								}
							}
							continue;
						}
					} // switch ch
				} // else
			} // while

			// With checkBraces set, unbalanced groups raise an error once input ends.
			if (checkBraces)
			{
				if (groupDepth < 0)
					RaiseError(CharProperty.wrongOrder);

				if (groupDepth > 0)
					RaiseError(CharProperty.underbrace);
			}
		}

		//--------------------------------+
//		'\' seen which means beginning of a keyword.
		//--------------------------------+
		CharProperty ReadControlWord()
		{
			bool fParam = false;
			bool fNeg = false;
			int param = 0;
			char ch;
			// Each call handles the text after one backslash and returns the code from
			// HandleKeyword, or streamEnd if input ends.
			this.escapeCount++;		// counter to track escapes in a file
			System.Text.StringBuilder szKeyword=new System.Text.StringBuilder();
			System.Text.StringBuilder szParameter=new System.Text.StringBuilder();
			
			//	Read in all word chars for keyword.
			if(AtEnd())
				return CharProperty.streamEnd;

			ch=ReadChar();
			// A non-alphanumeric character after the backslash is a control symbol, passed on as a
			// one-character keyword, such as "'" for a hex escape.
			if (!Char.IsLetterOrDigit(ch))
			{
				//	The ctrl symbol (no alpha & not \*\
				if (ch == '*')
				{
					// "\*\" marks an ignorable destination: the keyword gets the "*\" prefix, and
					// the word after it is read as usual. "\*\word" becomes "*\word", which
					// HandleKeyword skips as a group when the keyword table lacks it.
					char C = ReadChar();
					if (C == '\\') 
					{
						ch = ReadChar();
						szKeyword.Append("*\\");
					} 
					else
					{			
						UnreadChar();					//	Push that char back
						return this.HandleKeyword(ch.ToString(), 0, fParam);		//	Let HandleKeyword handle this anomalous command
					}
				}
				else
					return this.HandleKeyword(ch.ToString(), 0, fParam);		//	Let HandleKeyword handle this anomalous command
			}
			
			
			// Letters form the keyword; the first non-letter ends it and is checked for a
			// parameter.
			while (!AtEnd() && Char.IsLetter(ch))
			{
				szKeyword.Append(ch);
				ch = ReadChar();
			} // while
			
			//	Check for presence of parameter.
			if(ch=='-')
			{
				fNeg=true;
				if(AtEnd())
					return CharProperty.streamEnd;
				ch=ReadChar();
			}
			// Digits form the parameter. "fs24" gives keyword "fs", param 24; "li-360" gives -360.
			// Sixteen or more digits, or a value that overflows int, leave param at 0.
			if(Char.IsDigit(ch))
			{
				fParam=true;
				while(Char.IsDigit(ch))
				{
					szParameter.Append(ch);
					ch = ReadChar();
				}
				try
				{
					if(szParameter.ToString().Length < 16)
					{
						param=Convert.ToInt32(szParameter.ToString());
						if (fNeg)
							param = -param;
					}
					else
						param=0;
				}
				catch(Exception){}
			}
			// A space delimits the control word and is consumed with it.
			if (ch != ' ')
				UnreadChar();
			return HandleKeyword(szKeyword.ToString(), param, fParam);
		}	
		
		/*
		Handle the keyword.
		Dispatch based on szKeyword state
		handle error if any
		*/
		CharProperty HandleKeyword(string szKeyword, int param, bool fParam)
		{
			//hexadecimal char

			if (szKeyword[0] == '\'')
			{
				// Hex escape: two hex digits, with CR or LF allowed between them, form one byte
				// value.
				char ch = '\0', ch1 = '\0', ch2 = '\0';
								
				if(AtEnd())
					return CharProperty.badNumber;
				ch1=ReadChar();
				for(; ch1 == '\r' || ch1=='\n'; ch1=ReadChar());

				if(AtEnd())
					return CharProperty.badNumber;
				ch2=ReadChar();
				for(; ch2 == '\r' || ch2=='\n'; ch2=ReadChar());

				if (ch1 >= '0' && ch1 <= '9')
					ch = (char) ((ch1 - '0') * 16); 
				else 
				{
					// ORing with 0x20 lower-cases an ASCII letter, so 'E' and 'e' both give 14;
					// "e9" yields 0xE9.
					ch1 = (char) (ch1 | 0x20);	// Lower case.
					if (ch1 >= 'a' && ch1 <= 'f')
						ch = (char)((ch1 - 'a' + 10) * 16);
					else
						return CharProperty.badNumber;
				}

				if (ch2 >= '0' && ch2 <= '9')
					ch = (char) (ch + ch2 - '0');
				else 
				{
					char tch = (char) (ch2 | 0x20);
					if (tch >= 'a' && tch <= 'f')
						ch = (char)(ch + (tch - 'a' + 10));
					else
					{
						// A space or backslash in place of the second digit keeps only the first:
						// "a " yields 0xA0.
						switch (ch2)
						{
							case ' ':
							case '\\':
								break;
							default:
								return CharProperty.badNumber;
						}
					}
				}

				// Double-byte character handling:
				// check whether the character starts a double byte character
				// and whether the trailing byte follows.

				byte[] mchars=null; 
				char dubchar = '\0';
				bool usedUnicode = false;

				// Inside the font table, a lead byte in a font with charset 128 or 129 is joined
				// with a following hex escape. "\'82\'a0" in charset 128 decodes the bytes 0x82,
				// 0xA0 with code page 932.
				if (destination == TableProperty.dkl && !skippingUnicode && !pendingDoubleByte)
				{
					int codepage=1;        // notice 1 is an invalid code page
					CharProperty retCode;

					retCode = ReadDoubleByteTrail(out dubchar, out codepage);
					if(retCode == CharProperty.badNumber)
					{
						dubchar='\0';
						codepage=1;
						throw new hd("Exception occured while parsing double byte character");
					}

					if (dubchar != '\0' && codepage != 1)
					{
						//	This text is double byte, create a buffer and convert to unicode
						Encoding encoding = Encoding.GetEncoding(codepage);
						byte B1=(byte) ch;
						byte B2=(byte) dubchar;
						mchars=new byte[]{B1, B2};
						ch = encoding.GetChars(mchars)[0];
						usedUnicode=true;
					}
				}
			
				// Within the font table the converted character still goes through HandleChar, so
				// it joins the font name.
				if (destination == TableProperty.dkl)
					usedUnicode = false;
				
				if(this.skippingUnicode && this.unicodeCount > 0)
				{
					this.unicodeSkipped++;
					if(this.unicodeSkipped == this.unicodeCount)  
						this.skippingUnicode = false;
					return 0;
				}

				//test if there is a double byte delayed character(from previous invocation) 
				if (pendingDoubleByte)
				{
					byte []buf=new byte[3];
					
					if(this.pendingDoubleByte)
					{
						buf[0]=pendingLeadByte;
						buf[1]=(byte)ch;

						int codepage=0;     //default code page
						int lcid = paraFormat.gyy;

						if(lcid == 1041)
							codepage=932;

						Encoding encoding=Encoding.GetEncoding(codepage);
						char []tch=encoding.GetChars(buf,0,2);
						if(tch.Length == 1)
						{
							//encoding to single char successfully, insert it
							return HandleChar(tch[0]);
						}
					}
				}
				else if (this.IsLeadByte(paraFormat.gyy, ch))
				{
					//delayed double byte: save the lead byte and combine it with the next char
					pendingLeadByte=(byte) ch;      
					pendingDoubleByte=true;
					return 0;
				}

				// A converted double-byte character goes straight to InsertChar, bypassing the
				// destination handling in HandleChar.
				if(usedUnicode)
				{
					return this.InsertChar(ch);
				}

				return HandleChar(ch);
			}//ch == ''

			// Control words are routed by destination, except ignorable ones, which go straight to
			// the keyword table.
			if (szKeyword[0] != '*')
			{
				if(destination==TableProperty.dkj)
					return HandleColorTableKeyword(szKeyword, param, fParam);

				// In the font table, destination keywords (category cws) fall through to the
				// general handling below, so a nested destination still takes effect; all other
				// words go to HandleFontTableKeyword.
				if(destination==TableProperty.dkl)
				{
					RtfKeywordTable.KeywordEntry kw = default(RtfKeywordTable.KeywordEntry);
					if(!RtfKeywordTable.TryGetKeyword(szKeyword,ref kw) || kw.Category!=ShadingPattern.cws)
						return HandleFontTableKeyword(szKeyword, param, fParam);
				}
				else if(destination==TableProperty.dkh)
					return HandleStyleSheetKeyword(szKeyword, param, fParam);
				else if(destination==TableProperty.dkf)
					return HandlePictureKeyword(szKeyword, param, fParam);
				else if((destination==TableProperty.dkk) || (destination==TableProperty.dkm))
					return HandleListTableKeyword(szKeyword, param, fParam);
			}

			// Unknown control words are ignored, but an unknown ignorable destination switches to
			// dkg and skips everything to the end of its group.
			RtfKeywordTable.KeywordEntry kwitem = default(RtfKeywordTable.KeywordEntry);
			if(!RtfKeywordTable.TryGetKeyword(szKeyword,ref kwitem))
			{
				if (szKeyword[0] == '*')		//	Top-level + unrecognized ctrl word 
				{		//	skip all command
					destination=TableProperty.dkg;
					skipControlWords=true;
				}
				return 0;
			}
			skipControlWords=false;
			switch (kwitem.Category) 
			{
				// A flag keyword written without a number takes the table's default.
				// currentKeyword is set before the call because the border and padding cases read
				// it.
				case ShadingPattern.cwf:
					if(kwitem.HasDefault && !fParam)
						param=kwitem.DefaultValue;
					this.currentKeyword=kwitem;
					return ApplyProperty(kwitem.Kind, param);

				// cwd characters pass through HandleChar and so respect the destination and
				// Unicode skipping; cwc characters are inserted directly.
				case ShadingPattern.cwd:
					return HandleChar(Convert.ToChar(kwitem.DefaultValue));

				case ShadingPattern.cwc:
					return InsertChar(Convert.ToChar(kwitem.DefaultValue));

				case ShadingPattern.cws:
					return ChangeDestination(kwitem.Kind); 

				case ShadingPattern.cwi:
					return HandleSpecial(ref kwitem);

				case ShadingPattern.cwp:
				{
					switch (kwitem.Kind)
					{
						case KeywordTable.propDefaultTabWidth:
							// Only the first default tab width is kept; a second one returns
							// streamEnd, which stops the parse in ParseCore.
							if (defaultTabSet)
								return CharProperty.streamEnd;

							defaultTabSet = true;
							defaultTabWidth = param;
							break;

						case KeywordTable.propUnderlineType:
						case KeywordTable.propSubscriptType:
						case KeywordTable.propSuperscriptType:
						case KeywordTable.propOverscript:
							// The four keywords store their distance from propUnderlineType in the
							// enum, so propUnderlineType itself stores 0.
							underlineType = (int)kwitem.Kind - (int)KeywordTable.propUnderlineType;
							break;

						case KeywordTable.propRtpType:
							rtpType = param;
							break;

						case KeywordTable.propTcPid:
							tcPid = param;
							break;

						case KeywordTable.propTcA1W:
							tcA1 = param;
							lastTabPosition = param;
							break;
							
						// The tab width is passed to the sink at once instead of being held with
						// the paragraph format.
						case KeywordTable.propTwipsTab:
							twipsTabWidth = param;
							if (this.sink != null)
								this.sink.SetDefaultTabWidth(this.twipsTabWidth);
							break;

						default:
							break;
					}

					return 0;
				}
				
				default:
					return CharProperty.cwUnknown;
			}
		}

		//--------------------------------+
//		Set the destination of the following content
		//--------------------------------+
		CharProperty ChangeDestination(KeywordTable propID)
		{
			// stop any further input if we are skipping a destination
			if(destination == TableProperty.dkg)
				return 0;

			// Each new destination lasts until PopState restores the destination saved when its
			// group opened.
			switch (propID)
			{
				case KeywordTable.propButtonContent:		//picture
					// A picture gets a fresh PictureInfo and stream; EndDestination sends both to
					// the sink and clears currentPicture.
					destination = TableProperty.dkf;	//expect hexdecimal now
					currentPicture = new PictureInfo();
					if (currentPicture == null)
						return CharProperty.outOfMem;
					currentPicture.eqq = new System.IO.MemoryStream();
					if (currentPicture.eqq == null)
						return CharProperty.outOfMem;
					break;

				case KeywordTable.propFontTableEntry:
					destination = TableProperty.dkl;	//font table
					break;

				case KeywordTable.propColorTableEntry:
					destination = TableProperty.dkj;	//color table
					// Resetting red makes a color entry with no red component default to Black.
					this.colorRed=-1;
					break;

				case KeywordTable.propStyleEntry:
					destination = TableProperty.dkh;	//stylesheet
					// A new stylesheet replaces any earlier style list and starts an entry
					// numbered 0.
					this.defaultStyleIndex=0;
					this.styles=new System.Collections.ArrayList();
					this.currentStyle=new StyleEntry();
					this.currentStyle.styleNumber=0;
					break;

				default:
					// Destination keywords not listed here are skipped as a whole group.
					destination = TableProperty.dkg;
					break;
			}

			return 0;
		}

		//--------------------------------+
//		Para,Section formatting. 
		//--------------------------------+
		CharProperty ApplyProperty(KeywordTable iprop, int val)
		{
			// Body keywords change the current paragraph and character formats.
			return this.ApplyPropertyTo(this.paraFormat, this.charFormat, iprop, val);
		}

		CharProperty ApplyStyleProperty(KeywordTable iprop, int val)
		{
			// Stylesheet keywords change the current style's formats. Parser fields such as the
			// dirty flags, tab state and table state are still updated, because ApplyPropertyTo
			// writes them through this.
			return this.ApplyPropertyTo(this.currentStyle.styleParaFormat, this.currentStyle.styleParaFormat.gzg, iprop, val);
		}

		//--------------------------------+
//		Apply a property to the state
		//--------------------------------+
		CharProperty ApplyPropertyTo(ParaFormat pap, CharFormat chp, KeywordTable iprop, int val)
		{
			// Properties inside a skipped destination are ignored.
			if(destination == TableProperty.dkg)
				return 0;

			switch (iprop)
			{
				case KeywordTable.propCharBold:
					// A value of 1 toggles the flag and any other value clears it, so two bare
					// keywords in a row turn it back off. The same pattern holds for italic and
					// underline.
					if(val==1)
						chp.gxf= !chp.gxf;
					else 
						chp.gxf=false;
					this.MarkCharFormatDirty();
					break;

				case KeywordTable.propCharItalic:
					if(val==1)
						chp.gxg= !chp.gxg;
					else 
						chp.gxg=false;
					this.MarkCharFormatDirty();
					break;

				case KeywordTable.propCharForegroundColor:
					if(val==0)	//black
						chp.gxi=0;
					else 
					{
						// Nonzero colors must already be in colorMap, which fills when the color
						// table group closes. An unknown index returns invalidRtfDocument, which
						// ParseCore raises as an error.
						if(!this.colorMap.ContainsKey((short) val))
							return CharProperty.invalidRtfDocument;

						chp.gxi=(short) this.colorMap[(short) val];
					}
					this.MarkCharFormatDirty();
					break;

				case KeywordTable.propCharBackgroundColor:
					if(val==0)	//black
						chp.gxj=0;
					else 
					{
						if(!this.colorMap.ContainsKey((short) val))
							return CharProperty.invalidRtfDocument;

						chp.gxj=(short) this.colorMap[(short) val];
					}
					this.MarkCharFormatDirty();
					break;
				case KeywordTable.propCharAllCaps:
					// These three toggle whatever the parameter, so a 0 parameter also flips them.
					chp.gxk = ! chp.gxk;
					this.MarkCharFormatDirty();
					break;

				case KeywordTable.propCharLowerCase:
					chp.gxl = ! chp.gxl;
					this.MarkCharFormatDirty();
					break;

				case KeywordTable.propCharSmallCaps:
					chp.gxm = ! chp.gxm;
					this.MarkCharFormatDirty();
					break;
				
				case KeywordTable.propCharUnderline:
					if(val==1)
						chp.gxn= !chp.gxn;
					else 
						chp.gxn=false;
					this.MarkCharFormatDirty();
					break;

				case KeywordTable.propUnderlineThick:
					chp.gxo=2;
					this.MarkCharFormatDirty();
					break;
				
				case KeywordTable.propUnderlineDouble:
					chp.gxo=1;
					this.MarkCharFormatDirty();
					break;

				case KeywordTable.propUnderlineNone:
					chp.gxo=0;
					this.MarkCharFormatDirty();
					break;

				case KeywordTable.propSubscript:
					// The offset is half the parameter with integer division, positive here and
					// negative for superscript: 6 gives 3 and -3, and 5 gives 2.
					chp.gxp=(val/2);

					this.MarkCharFormatDirty();
					break;

				case KeywordTable.propSuperscript:
					chp.gxp=-(val/2);

					this.MarkCharFormatDirty();
					break;

				case KeywordTable.propCodePage:
					this.codePage = val;		//the current code page is set by \ansicpg
					break;

				case KeywordTable.propUnicodeCharCount:
					this.unicodeCount=val;				
					this.unicodeSkipped=0;
					break;
				
				case KeywordTable.propUnicodeCharCode:
				{
					// Masking brings negative parameters into range: -3 becomes 0xFFFD. The
					// character goes straight to InsertChar.
					ushort code = (ushort)(val & 0xFFFF);
					this.InsertChar((char) code);

					// With no skip count set, the count becomes the character's UTF-16 byte count
					// minus one: a two-byte character gives 1, so one fallback character is
					// dropped.
					if(this.unicodeCount == 0)
					{ 
						char ch=(char) code;
						UnicodeEncoding u=new UnicodeEncoding();
						this.unicodeCount=u.GetByteCount(ch.ToString())-1;
					}

					this.unicodeSkipped=0;
					this.skippingUnicode=true;
					break;
				}

				case KeywordTable.propFormatFontNum:	//set font
					chp.gxq=(short) val;
					this.MarkCharFormatDirty();
					break;

				case KeywordTable.propStyleName:
					// The font number must have been merged from the font table. With fonts
					// numbered 0 and 3, fontIndexMap holds 0→0 and 3→1, so the f keyword with 3
					// sets currentFontIndex to 1 and gxs to the sink's index for font 3. An
					// unknown number raises the font-index error.
					if(!this.fontIndexMap.ContainsKey(val))
						return CharProperty.NoGroupFontKeywordSpecified;

					this.currentFontIndex=(int) this.fontIndexMap[val];
					if(!this.fontNumberMap.ContainsKey(val.ToString()))
						return CharProperty.NoGroupFontKeywordSpecified;

					chp.gxs=Convert.ToInt16(this.fontNumberMap[val.ToString()]);

					this.MarkCharFormatDirty();
					break;

				case KeywordTable.propFormatFontSize:	//set the font size
					if(val==0)
						Console.WriteLine("");
					chp.gxr=(short) val;
					this.MarkCharFormatDirty();
					break;

				case KeywordTable.propCharHidden:	
					// 2 toggles hidden text, 0 clears it and any other value sets it.
					if(val==2)
						chp.gxh= ! chp.gxh;
					else 
						chp.gxh= (val==0) ? false : true;
					this.MarkCharFormatDirty();
					break;

				case KeywordTable.propCharStyleNum:		//set paragraph style
					// Unknown style numbers fall back to 0. The paragraph's own character settings
					// are then copied into chp, with the same call pattern used to save state.
					if(styleNumberMap[val]!=null) 
						pap.gyp=(int) styleNumberMap[val];
					else
						pap.gyp=0;

					pap.gzg.gxx(chp);
					this.MarkCharFormatDirty();		//content is changed
					this.MarkParaFormatDirty();
					break;

				case KeywordTable.propParaDefault:
					this.ResetCharFormat();
					break;

				case KeywordTable.propParaLeftIndent:
					pap.gyr=val;
					this.MarkParaFormatDirty();
					break;

				case KeywordTable.propParaRightIndent:
					pap.gys=val;
					this.MarkParaFormatDirty();
					break;

				case KeywordTable.propParaFirstIndent:
					pap.gyt=val;
					this.MarkParaFormatDirty();
					break;

				case KeywordTable.propParaKeepNext:
					pap.gzf= !(val==0);
					this.MarkParaFormatDirty();
					break;

				case KeywordTable.propParaAlign:
					// 6 is mapped to 0 before the value is stored as a byte.
					if(val==6) 
						val=0;

					if(val==3)
						val=3;

					pap.gyu=(byte) val;
					this.MarkParaFormatDirty();
					break;

				case KeywordTable.propParaWidowControl:
					if(this.sink != null)
						this.sink.SetWidowCtrl(true);
					break;

				case KeywordTable.propParaSpaceBeforeLines: 
					pap.gyq=val;
					this.MarkParaFormatDirty();
					break;

				case KeywordTable.propParaTextWrap:
					pap.gza=1;
					break;

				case KeywordTable.propParaDropCapLongNextPara:
					pap.gzb=1;
					break;

				case KeywordTable.propParaSpaceAfter:
					// These three flags are true exactly when the parameter is 0.
					pap.gze=(val==0);
					this.MarkParaFormatDirty();
					break;

				case KeywordTable.propParaSpaceBefore:
					pap.gzc=(val==0);
					this.MarkParaFormatDirty();
					break;

				case KeywordTable.propParaLineBetween:
					pap.gzd=(val==0);
					this.MarkParaFormatDirty();
					break;

				case KeywordTable.propParaOutlineLevel:
					pap.gyx=(val);
					break;

				case KeywordTable.propParaTabPos:
					pap.gyv=val;
					this.MarkParaFormatDirty();
					break;

				case KeywordTable.propParaTabAlign:
					pap.gyw=val;
					this.MarkParaFormatDirty();
					break;
				case KeywordTable.propParaTabLeader:
					pap.gyz.gxz=val;
					this.MarkParaFormatDirty();
					break;

				case KeywordTable.propTabHasLead:
					pap.gyz.gya=(val==0) ? false : true;
					this.MarkParaFormatDirty();
					break;

				case KeywordTable.propParaLang:
					pap.gyy=val;
					// 1037 turns on right-to-left and also sets gzf, the field keep-next sets; any
					// other value turns right-to-left off.
					if(pap.gyy==1037)
					{
						rightToLeft=true;
						pap.gzf=true;
					}
					else 
						rightToLeft=false;
					this.MarkParaFormatDirty();
					break;

				case KeywordTable.propTabAlign:
					tabAlign=val;
					this.MarkParaFormatDirty();
					break;

				case KeywordTable.propTabLeader:
					tabLeader=val;
					this.MarkParaFormatDirty();
					break;

				case KeywordTable.propTabComplete:
				case KeywordTable.propTabClear:
					// The clear variant forces alignment 4. Each stop adds its position to gzh and
					// a byte with alignment in the low three bits and leader above: alignment 2
					// with leader 1 gives 2 | 8 = 10.
					if(iprop==KeywordTable.propTabClear)
						tabAlign=4;
					if (pap.gzh == null)
						pap.gzh = new ArrayList();
					if (pap.gzi == null)
						pap.gzi = new ArrayList();
					pap.gzh.Add((short) val);
					pap.gzi.Add((byte) (tabAlign | tabLeader << 3));
					// Pending alignment and leader apply to one tab stop only.
					tabAlign=0;
					tabLeader=0;
					this.MarkParaFormatDirty();
					break;

				case KeywordTable.propAttrPard:
					this.ResetParaFormat();
					break;

				case KeywordTable.propSectPageLeft:	
					if(sink != null)
						this.sink.SetLeftMargin(val);
					break;

				case KeywordTable.propSectPageRight:	
					if(sink != null)
						this.sink.SetRightMargin(val);
					break;

				case KeywordTable.propSectPageWidth:	
					if(sink != null)
						this.sink.SetPaperWidth(val);
					break;

				case KeywordTable.propSectPageHeight:	
					if(sink != null)
						this.sink.SetPaperHeight(val);
					break;


				case KeywordTable.propInitWid:
					textStyle.esc=val;
					break;

				case KeywordTable.propInitHgt:
					textStyle.esd=val;
					break;

				case KeywordTable.propViewInfo:
					textStyle.esa=val;
					break;

				case KeywordTable.propViewKind:
					textStyle.esb=(BorderType) val;
					break;

				case KeywordTable.propPaperSize:
					textStyle.ese=(TabAlign) val;
					break;

				case KeywordTable.propPgnStart:
					RestartPageNumbering();
					break;

				//--------------------------------+
//				External Table support 
				//--------------------------------+
				case KeywordTable.propTableRowBegin:
					// Row begin sends the row built since row defaults, which set newRowPending,
					// to the sink and makes the row active so cell positions are inserted.
					this.OpenExternalTable();				//	First: check if there is a table open.  If not, open one.
					rowEnded =false;
					
					if(this.newRowPending)
					{
						this.sink.ExternalInsertTableRow(this.currentRow);
						this.rowActive=true;
						this.newRowPending=false;
						this.lastCellRight=0;
					}
					else 
					{
						// Without a pending row, an active row is replaced by fresh row and cell
						// containers, so later properties do not change objects already sent to
						// the sink.
						if(this.rowActive)
						{
							//there is already a row, so start over with new containers
							this.rowActive=false;
							this.lastCellRight=0;
							this.currentRow= new jv();
							this.currentCell= new TableCell();
						}
					}

					this.rowStarted=true;
					this.cellEnded=false;
					break;

				case KeywordTable.propTableRowEnd:
					this.OpenExternalTable();
					rowEnded=true;
					
					// A row end with no row begin since the last row defaults sends an empty row.
					// If a cell has ended and a row is still pending, the empty row also becomes
					// the active row.
					if(this.rowStarted==false && this.rowEnded && this.cellEnded == false)
					{
						this.sink.ExternalInsertTableRow(null);		//issue an empty row to start the process
						this.newRowPending=false;
					}

					if(this.rowStarted==false && this.rowEnded && this.cellEnded == true)
					{
						this.cellEnded=false;
						if(this.newRowPending)
						{
							this.sink.ExternalInsertTableRow(null);
							this.rowActive=true;
							this.newRowPending=false;
							this.lastCellRight=0;
						}
					}
					break;

				case KeywordTable.propTableRowDefaults:
					// Row defaults start a new row definition: fresh containers, a pending row,
					// and a row-end call to the sink for the row before.
					this.newRowPending = true;		//need a new row
					this.rowStarted =false;
					this.OpenExternalTable();				//	first look to see if we have a table, create if not
					rowEnded =false;
					//	allocate container classes
					this.currentRow= new jv();
					this.currentCell= new TableCell();

					this.sink.ExternalTableRowEnd();
					break;

				case KeywordTable.propTableCellEnd:
					//finish with the last table cell
					if(this.currentCell!=null)
					{
						currentCell.Options.Alignment=pap.gyu;
						if(this.cellShadingColor != -1) 
						{
							currentCell.BackColor= GetColor(cellShadingColor);
							this.cellShadingColor = -1;
						}
						((TextDocument)sink).egm(currentCell,cellIndex);
					}
					this.sink.ExternalTableCellEnd();

					// cellIndex rises with each inserted cell and falls here, so with three cell
					// positions the first cell end passes 3 and the next passes 2.
					this.cellIndex--;
					this.cellEnded= true;
					break;

				case KeywordTable.propTableCellRight:
					switch (val)
					{
						case 0:
							this.currentRow.kqw.IsDirty=false;
							break;
						case 1:
							this.currentRow.kqw.IsDirty=true;
							break;
						default:
							break;
					}
					break;

				// Border properties
				case KeywordTable.propBorderWidthExt:
					// The keyword's DefaultValue picks the side, 0 top, 1 bottom, 2 left and 3
					// right, and the parameter is divided by 1440. Padding and outer width below
					// use the same scheme.
					if(this.currentKeyword.Category == ShadingPattern.cwf)
					{
						this.unitValue = new NumericUnit();
						unitValue.Value = val;
						switch(this.currentKeyword.DefaultValue)
						{
							case 0: // top
								this.currentRow.kqu.Top.Value = unitValue.Value / 1440;
								break;
							case 1: // bottom
								this.currentRow.kqu.Bottom.Value = unitValue.Value / 1440;
								break;
							case 2: // left
								this.currentRow.kqu.Left.Value = unitValue.Value / 1440;
								break;
							case 3: // right
								this.currentRow.kqu.Right.Value = unitValue.Value / 1440;
								break;
						}
					}
					break;

				case KeywordTable.propBorderWidthMeasure:
					if(this.currentKeyword.Category == ShadingPattern.cwf)
					{
						// 3 selects inches; every other value selects Auto.
						switch(val)
						{
							case 0:
								this.unitType = UnitType.Auto;
								break;
							case 3:
								this.unitType = UnitType.Inches;
								break;
							default:
								this.unitType = UnitType.Auto;
								break;
						}

						switch(this.currentKeyword.DefaultValue)
						{
							case 0: // top
								this.currentRow.kqu.Top.Type = this.unitType;
								break;
							case 1: // bottom
								this.currentRow.kqu.Bottom.Type = this.unitType;
								break;
							case 2: // left
								this.currentRow.kqu.Left.Type = this.unitType;
								break;
							case 3: // right
								this.currentRow.kqu.Right.Type = this.unitType;
								break;
						}
					}
					break;

				case KeywordTable.propPaddingWidthExt:
					if(this.currentKeyword.Category == ShadingPattern.cwf)
					{
						this.unitValue = new NumericUnit();
						unitValue.Value = val;
						switch(this.currentKeyword.DefaultValue)
						{
							case 0: // top
								this.currentCell.CellAttributes.Padding.Top.Value=  unitValue.Value / 1440;
								break;
							case 1: // bottom
								this.currentCell.CellAttributes.Padding.Bottom.Value= unitValue.Value / 1440;
								break;
							case 2: // left
								this.currentCell.CellAttributes.Padding.Left.Value= unitValue.Value / 1440;
								break;
							case 3: // right
								this.currentCell.CellAttributes.Padding.Right.Value= unitValue.Value / 1440;
								break;
						}
					}
					break;

				case KeywordTable.propPaddingWidthMeasure:
					if(this.currentKeyword.Category == ShadingPattern.cwf)
					{
						switch(val)
						{
							case 0:
								this.unitType = UnitType.Auto;
								break;
							case 3:
								this.unitType = UnitType.Inches;
								break;
							default:
								this.unitType = UnitType.Auto;
								break;
						}

						switch(this.currentKeyword.DefaultValue)
						{
							case 0: // top
								this.currentCell.CellAttributes.Padding.Top.Type= this.unitType;
								break;
							case 1: // bottom
								this.currentCell.CellAttributes.Padding.Bottom.Type= this.unitType;
								break;
							case 2: // left
								this.currentCell.CellAttributes.Padding.Left.Type= this.unitType;
								break;
							case 3: // right
								this.currentCell.CellAttributes.Padding.Right.Type= this.unitType;
								break;
						}
					}
					break;

				case KeywordTable.propBorderOuterWidthExt:
					if(this.currentKeyword.Category == ShadingPattern.cwf)
					{
						this.unitValue = new NumericUnit();
						unitValue.Value = val;
						switch(this.currentKeyword.DefaultValue)
						{
							case 0: // top
								this.currentRow.kqt.Top.Value=  unitValue.Value / 1440;
								break;
							case 1: // bottom
								this.currentRow.kqt.Bottom.Value= unitValue.Value / 1440;
								break;
							case 2: // left
								this.currentRow.kqt.Left.Value= unitValue.Value / 1440;
								break;
							case 3: // right
								this.currentRow.kqt.Right.Value= unitValue.Value / 1440;
								break;
						}
					}
					break;

				case KeywordTable.propBorderOuterWidthMeasure:
					if(this.currentKeyword.Category == ShadingPattern.cwf)
					{
						switch(val)
						{
							case 0:
								this.unitType = UnitType.Auto;
								break;
							case 3:
								this.unitType = UnitType.Inches;
								break;
							default:
								this.unitType = UnitType.Auto;
								break;
						}

						switch(this.currentKeyword.DefaultValue)
						{
							case 0: // top
								this.currentRow.kqt.Top.Type = this.unitType;
								break;
							case 1: // bottom
								this.currentRow.kqt.Bottom.Type= this.unitType;
								break;
							case 2: // left
								this.currentRow.kqt.Left.Type= this.unitType;
								break;
							case 3: // right
								this.currentRow.kqt.Right.Type= this.unitType;
								break;
						}
					}
					break;

				case( KeywordTable.propNestingLevel ):
					this.currentRow.kqw.Offset=(short) val;
					break;

				case KeywordTable.propRightOutside:
					this.currentRow.kqw.Top=val;
					break;

				case KeywordTable.propCellMergedWithFirst:
					this.currentCell.Options.Italic=true;
					break;

				case KeywordTable.propCellMergedWithPrevious:
					this.currentCell.Options.Bold=true;
					break;

				// The parameter is the cell's right edge, and its width is the distance from the
				// previous edge: edges 2000 then 5000 give widths 2000 and 3000 twips. A fresh
				// cell follows whether or not the row is active.
				case KeywordTable.propThisColumnPositionTwips:
					this.OpenExternalTable();
					if(this.rowActive)
					{
						this.currentCell.Options.Padding=val;
						this.unitValue.Value= val - this.lastCellRight;
						this.unitValue.Type=UnitType.Twips;
						this.lastCellRight=val;
						this.currentCell.CellAttributes.Width.Value= this.unitValue.Value;
						this.currentCell.CellAttributes.Width.Type=UnitType.Twips;
						this.sink.ExternalInsertTableCell(this.currentCell);
						this.cellIndex++;
					}

					this.unitValue = new NumericUnit();
					this.currentCell = new TableCell();
					break;

				case KeywordTable.propWidthMeasure:
					unitValue.Value=val;
					this.currentCell.Options.Unit.Value=unitValue.Value;
					this.currentCell.CellAttributes.Width.Value= unitValue.Value;
					break;

				case KeywordTable.propBoundType:
					switch(val)
					{
						case 0:
							this.currentCell.Options.Unit.Type=UnitType.Auto;
							break;
						case 1:
							this.currentCell.Options.Unit.Type=UnitType.Auto;			
							break;
						case 2:
							this.currentCell.Options.Unit.Type=UnitType.Twips;		
							break;
						case 3:
							this.currentCell.Options.Unit.Type=UnitType.Twips;
							break;
						default:
							this.currentCell.Options.Unit.Type=UnitType.Auto;
							break;
					}
				
					this.currentCell.CellAttributes.Width.Type= this.currentCell.Options.Unit.Type;
					this.unitValue.Type=this.currentCell.Options.Unit.Type;

					break;

				case KeywordTable.propTableJust:
					currentRow.kqw.Bottom = val;
					break;

				case KeywordTable.propTableJustVer:
					switch (val)
					{
						case 0:
							this.currentRow.kqw.Mode=0;
							break;
						case 2:
							this.currentRow.kqw.Mode=1;
							break;
						case 1:
							this.currentRow.kqw.Mode=2;
							break;
						default:
							break;
					}
					break;

				case KeywordTable.propKeep:
					this.currentRow.kqw.IsLocked=true;
					break;

				case KeywordTable.propLTextFlow:
					// Selects the cell side and clears the row side; the next keyword does the
					// reverse. Later border style, color and spacing keywords apply to the chosen
					// side.
					this.rowBorderSide=BorderSide.None;
					switch(val)
					{
						case 0:
							this.cellBorderSide=BorderSide.Top;
							break;

						case 1:
							this.cellBorderSide=BorderSide.Bottom;
							break;

						case 2:
							this.cellBorderSide=BorderSide.Left;
							break;

						case 3:
							this.cellBorderSide=BorderSide.Right;
							break;
						default:
							this.cellBorderSide=BorderSide.None;
							break;
					}
					break;

				case KeywordTable.propRTextFlow:
					this.cellBorderSide=BorderSide.None;
					switch (val) 
					{
						case 0:
							this.rowBorderSide=BorderSide.Top;
							break;

						case 1:
							this.rowBorderSide=BorderSide.Bottom;
							break;

						case 2:
							this.rowBorderSide=BorderSide.Left;
							break;

						case 3:
							this.rowBorderSide=BorderSide.Right;
							break;
						default:
							this.rowBorderSide=BorderSide.None;
							break;
					}
					break;

				case KeywordTable.propCellBordType:
					// Border type numbers map to line styles; 17, anything above 24 and negative
					// values give None. The style then goes to whichever side is selected.
					switch(val)
					{
						case 0:
							this.borderStyle=BorderLineStyle.Solid;
							break;
						case 1:
							this.borderStyle=BorderLineStyle.ThickDouble;
							break;
						case 2:
							this.borderStyle=BorderLineStyle.Solid;
							break;
						case 3:
							this.borderStyle=BorderLineStyle.Double;
							break;
						case 4:
							this.borderStyle=BorderLineStyle.Dot;
							break;
						case 5:
							this.borderStyle=BorderLineStyle.Dash;
							break;
						case 6:
							this.borderStyle=BorderLineStyle.Solid;
							break;
						case 7:
							this.borderStyle=BorderLineStyle.Dash;
							break;
						case 8:
							this.borderStyle=BorderLineStyle.DashDot;
							break;
						case 9:
							this.borderStyle=BorderLineStyle.DashDotDot;
							break;
						case 10:
							this.borderStyle=BorderLineStyle.ExtraThickSolid;
							break;
						case 11:
							this.borderStyle=BorderLineStyle.Solid;
							break;
						case 12:		//wave
							this.borderStyle=BorderLineStyle.Solid;
							break;
						case 13:		//double wave
							this.borderStyle=BorderLineStyle.Solid;
							break;
						case 14:
							this.borderStyle=BorderLineStyle.Solid;
							break;
						case 15:
							this.borderStyle=BorderLineStyle.Solid;
							break;
						case 16:
							this.borderStyle=BorderLineStyle.Solid;
							break;
						case 18:
							this.borderStyle=BorderLineStyle.Solid;
							break;
						case 19:
							this.borderStyle=BorderLineStyle.Solid;
							break;
						case 20:
							this.borderStyle=BorderLineStyle.Solid;
							break;
						case 21:
							this.borderStyle=BorderLineStyle.Solid;
							break;
						case 22:
							this.borderStyle=BorderLineStyle.Solid;
							break;
						case 23:
							this.borderStyle=BorderLineStyle.Solid;
							break;
						case 24:
							this.borderStyle=BorderLineStyle.Solid;
							break;
						default:			//no border
							this.borderStyle=BorderLineStyle.None;
							break;
					}
					switch (this.cellBorderSide)
					{
						case BorderSide.Top:
							this.currentCell.CellAttributes.Border.TopStyle= this.borderStyle;
							break;
						case BorderSide.Left:
							this.currentCell.CellAttributes.Border.LeftStyle= this.borderStyle;
							break;
						case BorderSide.Bottom:
							this.currentCell.CellAttributes.Border.BottomStyle=this.borderStyle;
							break;
						case BorderSide.Right:
							this.currentCell.CellAttributes.Border.RightStyle= this.borderStyle;
							break;
						case BorderSide.None:
							break;
						default:
							break;
					}
				
					switch (this.rowBorderSide)
					{
						case BorderSide.None:
							break;
						case BorderSide.Top:
							this.currentRow.kql.TopStyle= this.borderStyle;
							break;
						case BorderSide.Left:
							this.currentRow.kql.LeftStyle= this.borderStyle;
							break;
						case BorderSide.Bottom:
							this.currentRow.kql.BottomStyle= this.borderStyle;
							break;
						case BorderSide.Right:
							this.currentRow.kql.RightStyle= this.borderStyle;
							break;
						default:
							break;
					}

					break;
				
				case KeywordTable.propCellSpacingThemLTe:
					// Spacing is divided by 1440 as a float, so 720 gives 0.5, and is stored on
					// the selected cell or row side.
					this.cellSpacing =val;
					switch (this.cellBorderSide)
					{
						case BorderSide.Top:
							this.currentCell.Margins.kry = this.cellSpacing/1440f;
							break;
						case BorderSide.Left:
							this.currentCell.Margins.krz = this.cellSpacing/1440f;
							break;
						case BorderSide.Bottom:
							this.currentCell.Margins.ksa = this.cellSpacing/1440f;
							break;
						case BorderSide.Right:
							this.currentCell.Margins.ksb = this.cellSpacing/1440f;
							break;
						case BorderSide.None:
							break;
						default:
							break;
					}
				
					switch (this.rowBorderSide)
					{
						case BorderSide.None :
							break;

						case BorderSide.Top :
							this.currentRow.kqv.kry = this.cellSpacing/1440f;
							break;

						case BorderSide.Left :
							this.currentRow.kqv.krz = this.cellSpacing/1440f;
							break;

						case BorderSide.Bottom :
							this.currentRow.kqv.ksa = this.cellSpacing/1440f;
							break;

						case BorderSide.Right :
							this.currentRow.kqv.ksb = this.cellSpacing/1440f;
							break;
						default:
							break;
					}
					break;

				case KeywordTable.propCellFitText:
					if(null != this.currentCell) 
						this.currentCell.Options.Spacing= val;
					break;

				case KeywordTable.propCellNoWrap:
					if(null != this.currentCell)
						this.currentCell.Options.Underline = true;
					break;
				
				case KeywordTable.propCellHideMark:
					if(null != this.currentCell)
						this.currentCell.Options.Strikeout = true;
					break;

				case KeywordTable.propVertAlignBottom:
					if(null != this.currentCell)
						this.currentCell.Options.WordWrap = true;
					break;

				case KeywordTable.propVertAlignCenter:
					if(null != this.currentCell)
						this.currentCell.Options.Hidden = true;
					break;

				//-------------------------------------------------------------------//

				case KeywordTable.propBorderColor:  //set border color
					// Out-of-range indexes give Black through GetColor.
					this.borderColor = this.GetColor((short) val);
					switch (this.cellBorderSide)
					{
						case BorderSide.Top:
							this.currentCell.CellAttributes.Border.TopColor = this.borderColor;
							break;
						case BorderSide.Left:
							this.currentCell.CellAttributes.Border.LeftColor = this.borderColor;
							break;
						case BorderSide.Bottom:
							this.currentCell.CellAttributes.Border.BottomColor = this.borderColor;
							break;
						case BorderSide.Right:
							this.currentCell.CellAttributes.Border.RightColor = this.borderColor;
							break;
						case BorderSide.None:
							break;
						default:
							break;
					}
					switch (this.rowBorderSide) 
					{
						case BorderSide.None:
							break;

						case BorderSide.Top:
							this.currentRow.kql.TopColor = this.borderColor;
							break;

						case BorderSide.Left:
							this.currentRow.kql.LeftColor = this.borderColor;
							break;

						case BorderSide.Bottom:
							this.currentRow.kql.BottomColor = this.borderColor;
							break;

						case BorderSide.Right:
							this.currentRow.kql.RightColor = this.borderColor;
							break;
						default:
							break;
					}
					break;

				case KeywordTable.propVerticalAlign:
					if(null != this.currentCell)
					{
						// 0 is Near, 1 Center and 2 Far; 3 through 7 fall back to Near, and other
						// values leave VAlign unchanged.
						switch(val)
						{
							case 0:
								currentCell.CellAttributes.VAlign=CellAlignmentTypes.Near;
								break;
							case 1:
								currentCell.CellAttributes.VAlign=CellAlignmentTypes.Center;
								break;
							case 2:
								currentCell.CellAttributes.VAlign=CellAlignmentTypes.Far;
								break;
							case 3:
								currentCell.CellAttributes.VAlign=CellAlignmentTypes.Near;
								break;
							case 4:
								currentCell.CellAttributes.VAlign=CellAlignmentTypes.Near;
								break;
							case 5:
								currentCell.CellAttributes.VAlign=CellAlignmentTypes.Near;
								break;
							case 6:
								currentCell.CellAttributes.VAlign=CellAlignmentTypes.Near;
								break;
							case 7:
								currentCell.CellAttributes.VAlign=CellAlignmentTypes.Near;
								break;
							default:
								break;
						}
					}
					break;

				//-------------------------------------------------------------------//

				case KeywordTable.propBrdrleftandrightofcellmrg:
					this.currentRow.kqw.Scale= val;
					break;

				case KeywordTable.propBrdrL:
					this.currentRow.kqw.Height=val;
					break;

				case KeywordTable.propBrdrLType:
					this.currentRow.kqw.Alignment=(byte) val;
					break;

				case KeywordTable.propBrdrT:
					this.currentRow.kqw.Padding=val;
					break;

				case KeywordTable.propBrdrTType:
					this.currentRow.kqw.Flags=(byte) val;
					break;

				case KeywordTable.propBrdrR:
					this.currentRow.kqw.Spacing=val;
					break;

				case KeywordTable.propBrdrRType:
					this.currentRow.kqw.Style=(byte) val;
					break;

 				case KeywordTable.propClCfPatSet:
					this.currentRow.kqw.Index=val;
					break;

				case KeywordTable.propClShdWForeCol:
					this.currentRow.kqw.Count=val;
					break;

				case KeywordTable.propClShdWBackCol:
					this.currentRow.kqw.Depth=val;
					break;

				case KeywordTable.propClShdrowpatternid:
					this.currentRow.kqw.Order=val;
					break;

				case KeywordTable.propClShdrowforegroundcolor:
					this.currentRow.kqw.Level=val;
					break;

				case KeywordTable.propClShdrowbackgroundcolor:
					this.currentRow.kqw.Id=val;
					break;

				//-------------------------------------------------------------------//

				case KeywordTable.propCellBorderWpramedwd:
					// This keyword always sets the background color; the two below set it only
					// while it is still Color.Empty.
					if (null != this.currentCell)
					{
						this.currentCell.BackColor=this.GetColor(val);
					}
					break;

				case KeywordTable.propCellBorderWpramedwc:
					if(null != this.currentCell && this.currentCell.BackColor==Color.Empty) 
					{
						this.currentCell.BackColor=this.GetColor(val);
					}
					break;
				
				case KeywordTable.propCellBorderBrdrAndTxtrBrdrsCol:
					if(null != this.currentCell && this.currentCell.BackColor==Color.Empty) 
					{
						this.currentCell.BackColor=this.GetColor(val);
					}
					break;
			}
			return 0;
		}

		private void MergeStyles()
		{
			int n,i;
			StyleEntry ri;
			// Style numbers must be unique before they become styleNumberMap keys, so the highest
			// number is found first.
			int c=this.styles.Count;
			int maxid=-1;
			//calculate max stylesheet index
			for(i=0; i<c; i++)
			{
				ri=(StyleEntry) this.styles[i];
				if(ri.styleNumber>maxid)
					maxid=ri.styleNumber;
			}

			// A number already used by an earlier entry is replaced by one above the highest.
			// Numbers 1, 1, 1 become 1, 2, 3.
			for(i=0; i<c; i++)
			{
				ri=(StyleEntry) this.styles[i];
				for(int j=0; j<i; j++)
				{
					StyleEntry ric=(StyleEntry) this.styles[j];
					if(ri.styleNumber==ric.styleNumber)
					{
						maxid++;
						ri.styleNumber=maxid;
					}
				}
			}

			// The sink returns the index for each style, and without a sink the list position is
			// used. That index is recorded on the entry and in styleNumberMap.
			for(i=0; i<c; i++)
			{
				n=i;
				ri=(StyleEntry) this.styles[i];
				if(this.sink != null)
					this.sink.ExternalMergeStyle(ri.styleName, ri.styleNumber, ri.styleParaFormat, out n);

				ri.styleIndex=n;
				this.styleNumberMap.Add(ri.styleNumber, n);
			}

			// The default style is the first entry numbered 0, or entry 0 when none is.
			for(i=0; i<this.styles.Count; i++)
			{
				if( ((StyleEntry) this.styles[i]).styleNumber == 0)
					break;
			}

			if(i==this.styles.Count)
				defaultStyleIndex=0;
			else 
				defaultStyleIndex=i;

			((StyleEntry) this.styles[defaultStyleIndex]).styleParaFormat.gzk(this.paraFormat);
			((StyleEntry) this.styles[defaultStyleIndex]).styleParaFormat.gzg.gxx(this.charFormat);
		}

		private void MergeFonts()
		{
			int i;

			int c=this.fontTable.Count;
			int n;
			FontEntry res;
			for(i=0; i<c; i++)
			{
				// A sink index of -1, or no sink, falls back to the font's position in fontTable.
				n=i;
				
				res=(FontEntry) this.fontTable[i];
				if(this.sink != null)
					this.sink.ExternalMergeFont(res, out n);
				
				if(n==-1)
					n=i;
				
				// Two maps are kept because the font keyword needs both the table position
				// (currentFontIndex) and the sink's index (gxs).
				this.fontNumberMap.Add(res.gxb.ToString(), n.ToString());

				this.fontIndexMap.Add(res.gxb, i);
			}
		}

		private void MergeColors()
		{
			int i;

			int c=this.colorTable.Count;
			int n;
			Color res;
			for(i=0; i<c; i++)
			{
				// As with fonts, -1 or no sink keeps the table position as the mapped index.
				n=i;
				res=(Color) this.colorTable[i];
				if(this.sink != null)
					this.sink.ExternalMergeColor(res, out n);

				if(n==-1)
					n=i;

				this.colorMap.Add((short) i, (short) n);
			}
		}

		//--------------------------------+
//		Close a destination
		//--------------------------------+
		CharProperty EndDestination(TableProperty rds)
		{
			// Runs only from PopState, when the brace leaves a destination.
			switch (rds)
			{
				case TableProperty.dkh:
					this.MergeStyles();
					break;
					 
				case TableProperty.dkl:
					this.MergeFonts();
					break;

				case TableProperty.dkj:
					this.MergeColors();
					break;

				case TableProperty.dkf:
					// A picture ends any open table, is sent with freshly synced formats, and its
					// stream is disposed once the sink has it.
					this.CloseExternalTable();
					if (this.sink != null)
					{
						// Only metafile formats become an Image; the sink also gets the
						// PictureInfo with its raw bytes.
						System.Drawing.Image img=CreateMetafile(this.currentPicture);		//could be null

						this.sink.SyncCharFormat(this.charFormat);
						this.sink.SyncParaFormat(this.paraFormat);
						
						this.sink.InsertPicture(img, this.currentPicture);                
						this.currentPicture.eqq.Dispose();
						if(img != null) 
							this.currentPicture.eqq=null;

					}
					this.currentPicture=null;	//release
					break;

				default:
					break;
			}

			return 0;
		}	


		private System.Drawing.Image CreateMetafile(PictureInfo pict)
		{
			// Only enhanced and Windows metafiles are decoded; other picture types return null.
			if(pict.eqz != PictureInfo.hy.ENHANCEDMETAFILE &&
				pict.eqz != PictureInfo.hy.WMETAFILE)
				return null;

			System.Drawing.Imaging.Metafile mf;	
			try
			{
				// The stream was written during parsing, so it is rewound before reading; a decode
				// failure returns null.
				pict.eqq.Seek(0,System.IO.SeekOrigin.Begin);
				mf=new System.Drawing.Imaging.Metafile(pict.eqq);

			}catch(System.Exception)
			{
				mf=null;
			}

			return mf;
		}

		private void OpenExternalTable()
		{
			// Opens a table only if none is open: fresh row and cell containers, a start call to
			// the sink, and dirty formats so the table's first text resends them.
			if (tableOpen == false)	//only if no table is open yet
			{
				tableOpen = true;

				// initialize the row container object and the cell container object
				this.currentRow= new jv();
				this.currentCell= new TableCell();

				this.sink.ExternalTableStart();
				this.MarkParaFormatDirty();
				this.MarkCharFormatDirty();
			}
		}
		//--------------------------------+
//		Special keywords
		//--------------------------------+
		CharProperty HandleSpecial(ref RtfKeywordTable.KeywordEntry keywordItem)
		{
			// Inside a skipped destination only the Unicode keyword still acts, so skip counting
			// keeps working there.
			if(destination == TableProperty.dkg && keywordItem.Kind!=KeywordTable.idispUnicode)
				return 0;
		
			switch (keywordItem.Kind)
			{
				case KeywordTable.idispPict:
					// Switches ParseCore to reading the following characters as hex digits.
					dataMode = LineSpacingRule.ASCII;			//set to hexa expected
					break;

				case KeywordTable.idispNoPict:
					destination = TableProperty.dkg;			//ignore this text
					skipControlWords=true;
					break;

				case KeywordTable.idispUnicode:
					// Skip mode makes ParseCore count characters through HandleChar instead of
					// interpreting them.
					dataMode = LineSpacingRule.skip;
					break;

				case KeywordTable.idispCell:
					// Cell and row marks both end the current paragraph in the sink, after syncing
					// the current formats.
					this.CloseExternalTable();
					if (sink != null)
					{
						this.sink.SyncCharFormat(charFormat);
						this.sink.SyncParaFormat(paraFormat);

						this.sink.ExternalEndParagraph();
					}
					break;

				case KeywordTable.idispRow:
					this.CloseExternalTable();
					if (sink != null)
					{
						this.sink.SyncCharFormat(charFormat);
						this.sink.SyncParaFormat(paraFormat);
						this.sink.ExternalEndParagraph();
					}
					break;

				default:
					return CharProperty.cwUnknown;
			}

			return 0;
		}

		//--------------------------------+
//		Colortbl formatting. 
		//--------------------------------+
		CharProperty HandleColorTableKeyword(string szKeyword, int param, bool fParam)
		{
			// The color components are collected here; the color is added
			// to the table when the ';' separator is read.

			switch (szKeyword) 
			{
				// Components are stored until HandleChar reads the ';' that ends the entry; other
				// words are only written to the console.
				case "red":
					colorRed = param;
					break;

				case "green":
					colorGreen = param;
					break;

				case "blue":
					colorBlue = param;
					break;

				default:
					Console.WriteLine("Unknown color table control word [{0}]",szKeyword);
					break;
			}

			return CharProperty.success;
		}

		//--------------------------------+
//		stylesheet formatting.
		//--------------------------------+
		CharProperty HandleStyleSheetKeyword(string szKeyword, int param, bool fParam)
		{
			RtfKeywordTable.KeywordEntry keywordItem;
		
			switch (szKeyword)
			{
				// The s keyword numbers the entry being collected; other keywords are handled as
				// in HandleKeyword, but formats go to the style.
				case "s":
					currentStyle.styleNumber=param;
					return CharProperty.success;

				default:
					break;
			}

			keywordItem = default(RtfKeywordTable.KeywordEntry);
			if(!RtfKeywordTable.TryGetKeyword(szKeyword,ref keywordItem))
			{
				// An unknown ignorable destination inside the stylesheet is skipped to the end of
				// its group.
				if (szKeyword[0] == '*')		//	unknown destination
				{		
					destination=TableProperty.dkg;	// ignore the text in this group
					skipControlWords=true;	// ignore any non-text command
				}
				return CharProperty.success;
			}
			skipControlWords=false;

			switch (keywordItem.Category) 
			{
				case ShadingPattern.cwf:
					if(keywordItem.HasDefault && !fParam)
						param=keywordItem.DefaultValue;
					return ApplyStyleProperty(keywordItem.Kind, param);

				case ShadingPattern.cwd:
					return HandleChar(Convert.ToChar(keywordItem.DefaultValue));

				case ShadingPattern.cwc:
					return InsertChar(Convert.ToChar(keywordItem.DefaultValue));

				case ShadingPattern.cws:
					return ChangeDestination(keywordItem.Kind); 

				case ShadingPattern.cwi:
					return HandleSpecial(ref keywordItem);

				// cwp keywords have no effect inside the stylesheet.
				case ShadingPattern.cwp:
					return CharProperty.success;
				
				default:
					return CharProperty.success;
			}
		}

		//--------------------------------+
//		Fonttbl formatting. 
		//--------------------------------+
		CharProperty HandleFontTableKeyword(string szKeyword, int param, bool fParam)
		{
			// The lookup table is built on first use and shared through LookupTables.FontIndex.
			if(LookupTables.FontIndex==null)		// one time keyword table
			{
				Hashtable ri=new Hashtable(26,0.5f);

				ri.Add("f",0);
				ri.Add("fnil",1);
				ri.Add("froman",2);
				ri.Add("fswiss",3);
				ri.Add("fmodern",4);
				ri.Add("fscript",5);
				ri.Add("fdecor",6);
				ri.Add("ftech",7);
				ri.Add("fbidi",8);

				ri.Add("fcharset",9);
				ri.Add("charset",10);
				ri.Add("fprq",11);

				LookupTables.FontIndex=ri;
			}
		
			FontEntry font;
			object index = (szKeyword == null) ? null : LookupTables.FontIndex[szKeyword];
			// f starts a new font; the eight family words store 0 to 7 in gxc; fcharset and
			// charset set gxe, the value HandleChar and ReadDoubleByteTrail read; fprq sets gxd.
			switch((index == null) ? -1 : (int) index)
			{
				case 0:		//next token is the font number
					// The new font goes into fontTable in reading order, and the name builder
					// restarts for its name.
					font = new FontEntry();
					font.gxb = param;
					this.currentFontIndex = this.fontTable.Count;
					this.fontTable.Add(font);
					this.currentFont=font;	
					this.nameBuilder = new System.Text.StringBuilder();		//to collect the font name
					break;

				case 1:
					// Font words before any f keyword return invalidKeyword, which ParseCore
					// raises as an error.
					if(currentFont==null)
						return CharProperty.invalidKeyword;
					currentFont.gxc=0;
					break;

				case 2:
					if(currentFont==null)
						return CharProperty.invalidKeyword;
					currentFont.gxc=1;
					break;

				case 3:
					if(currentFont==null)
						return CharProperty.invalidKeyword;
					currentFont.gxc=2;
					break;

				case 4:
					if(currentFont==null)
						return CharProperty.invalidKeyword;
					currentFont.gxc=3;
					break;

				case 5:
					if(currentFont==null)
						return CharProperty.invalidKeyword;
					currentFont.gxc=4;
					break;

				case 6:
					if(currentFont==null)
						return CharProperty.invalidKeyword;
					currentFont.gxc=5;
					break;

				case 7:
					if(currentFont==null)
						return CharProperty.invalidKeyword;
					currentFont.gxc=6;
					break;

				case 8:
					if(currentFont==null)
						return CharProperty.invalidKeyword;
					currentFont.gxc=7;
					break;

				case 9:
					if(currentFont==null)
						return CharProperty.invalidKeyword;
					currentFont.gxe=param;
					break;

				case 10:
					if(currentFont==null)
						return CharProperty.invalidKeyword;
					currentFont.gxe=param;
					break;

				case 11:
					if(currentFont==null)
						return CharProperty.invalidKeyword;
					currentFont.gxd=param;
					break;

				default:
					Console.WriteLine("Unknown font table control word [{0}]", szKeyword);
					break;
			}
		
			return CharProperty.success;
		}

		//--------------------------------+
		//		Picture formatting. 
		//--------------------------------+
		CharProperty HandlePictureKeyword(string szKeyword, int val,  bool fParam)
		{
			int i=0;

			// pictureKeywords and pictureProperties are parallel arrays, so the position of the
			// matched name selects the property.
			for(; i<25; i++)
			{
				if(szKeyword==RtfParser.pictureKeywords[i])
					break;
			}
		
			if(i==25)	//unknown keyword
				return CharProperty.success;

			switch (pictureProperties[i])
			{
				// Each image type sets the picture format and switches to hex reading; three of
				// them also keep the parameter in era.
				case KeywordTable.propPBEnhMetro:		// enhanced metafile
					this.currentPicture.eqz=PictureInfo.hy.ENHANCEDMETAFILE;
					this.currentPicture.era=val;
					dataMode = LineSpacingRule.ASCII;			//set to hexa expected
					break;

				case KeywordTable.propPBPNG:			// png
					this.currentPicture.eqz=PictureInfo.hy.PNGMETAFILE;
					dataMode = LineSpacingRule.ASCII;			//set to hexa expected
					break;
				
				case KeywordTable.propPBJpeg:			// jpeg
					this.currentPicture.eqz=PictureInfo.hy.JPEGMETAFILE;
					dataMode = LineSpacingRule.ASCII;			//set to hexa expected
					break;

				case KeywordTable.propPBMacPict:
					this.currentPicture.eqz=PictureInfo.hy.MACPICT;
					dataMode = LineSpacingRule.ASCII;			//set to hexa expected
					break;

				case KeywordTable.propPBPmMetro:
					this.currentPicture.eqz=PictureInfo.hy.PMMETAFILE;
					this.currentPicture.era=val;
					dataMode = LineSpacingRule.ASCII;			//set to hexa expected
					break;

				case KeywordTable.propPBMetro:		// windows meta file
					this.currentPicture.eqz=PictureInfo.hy.WMETAFILE;
					this.currentPicture.era=val;
					dataMode = LineSpacingRule.ASCII;			//set to hexa expected
					break;

				case KeywordTable.propPBDIB:			// device independent bitmap
					this.currentPicture.eqz=PictureInfo.hy.DIBMETAFILE;
					dataMode = LineSpacingRule.ASCII;			//set to hexa expected
					break;

				case KeywordTable.propPBBitmap:
					this.currentPicture.eqz=PictureInfo.hy.BITMAP;
					dataMode = LineSpacingRule.ASCII;			//set to hexa expected
					break;

				case KeywordTable.propPicBitsPixel:
					this.currentPicture.erb= val;
					break;

				case KeywordTable.propPicPlanes:
					this.currentPicture.erc= val;
					break;

				case KeywordTable.propPicWidthBytes:
					this.currentPicture.erd= val;
					break;

				case KeywordTable.propPicW1:
					this.currentPicture.eqt= val;		
					break;

				case KeywordTable.propPicH1:
					this.currentPicture.eqs= val;
					break;				

				case KeywordTable.propPicWG:
					this.currentPicture.eqv= val;
					break;
				
				case KeywordTable.propPicHG:
					this.currentPicture.equ= val;
					break;

				case KeywordTable.propPicScaleX:
					this.currentPicture.eqw= val;
					break;

				case KeywordTable.propPicScaleY:
					this.currentPicture.eqx= val;
					break;

				case KeywordTable.propPicScaled:
					this.currentPicture.eqy= val;
					break;
				
				// Crop values go into the eqr rectangle, one edge per field.
				case KeywordTable.propPicCropT:
					this.currentPicture.eqr.Y= val;
					break;
				
				case KeywordTable.propPicCropB:
					this.currentPicture.eqr.Height= val;
					break;

				case KeywordTable.propPicCropR:
					this.currentPicture.eqr.Width= val;
					break;

				case KeywordTable.propPicCropL:
					this.currentPicture.eqr.X= val;
					break;

				case KeywordTable.propPicBmp:
					this.currentPicture.ere= (val==0) ? false : true;
					break;

				case KeywordTable.propPicBpp:
					this.currentPicture.erf= (byte) val;
					break;

				case KeywordTable.propPicBin:			// next bytes are data
					dataMode = LineSpacingRule.ASCII;
					break;
			}

			return 0;
		}

		//--------------------------------+
//		List table formatting (ignored). 
		//--------------------------------+
		CharProperty HandleListTableKeyword(string szKeyword, int param, bool fParam)
		{
            return CharProperty.success;
		}

		//--------------------------------+
//		Read the hexadecimal picture data
		//--------------------------------+
		CharProperty ReadPictureHex()
		{
			// Hex data is read straight from the parser's source. For a string the decoder gets a
			// copy of position, which is advanced afterwards by the count it returns. For a stream
			// the decoder moves the shared stream, and the count keeps position in step.
			if(this.currentPicture.eqq == null)
				this.currentPicture.eqq=new MemoryStream();

			//if we are reading from a stream
			RtfParser.HexDecoder hrs;
			if(this.sourceStream!=null)
				hrs=new RtfParser.HexDecoder(sourceStream, this.currentPicture.eqq);
			else 
				hrs=new HexDecoder(sourceString, position, this.currentPicture.eqq);

			int bytesRead;
			bool bl=hrs.ReadHex(out bytesRead);			//they're copied herein
			if(!bl)
				return CharProperty.binCopyStringError;
			position+=bytesRead;
			// a character that is not hex data is consumed so that reading moves on
			if(bytesRead == 0 && !AtEnd())
				ReadChar();
			return CharProperty.success;
		}

		private bool IsLeadByte(int langid, char ch)
		{
			switch (langid)
			{
				case 1041:		//Japanese
					// Lead byte ranges follow the language id from paraFormat.gyy; other languages
					// have no lead bytes.
					if (ch >= 129 && ch <= 159)
						return true;
					if (ch >= 224 && ch <= 252)
						return true;
					return false;

				case 4:
				case 1028:
				case 2052:
				case 3076:
				case 4100:		//Chinese
					if (ch >= 129 && ch <= 254)
						return true;
					return false;

				case 1042:		//Korean
					if (ch >= 129 && ch <= 254)
						return true;
					return false;

				default:
					return false;
			}
		}

		private Color GetColor(int index)
		{
			// Indexes outside the color table, including negatives, give Black.
			if(index >= this.colorTable.Count || index < 0)
				return Color.Black;

			return (Color) this.colorTable[index];
		}

		//read the trailing \'xx of a double byte character
		private CharProperty ReadDoubleByteTrail(out char ch, out int codePage)
		{
			codePage = 1;
			ch = '\0';

			// Only fonts with charset 128 or 129 can have a trail byte; for others this returns 0
			// with ch '\0', so the caller treats the byte as single.
			int fontIndex = this.charFormat.gxs;
			if(fontIndex < 0 || fontIndex >= this.fontTable.Count)
				return 0;

			FontEntry font = (FontEntry) this.fontTable[fontIndex];
			if(font.gxe != 128 && font.gxe != 129)
				return 0;

			codePage = CharsetToCodePage(font.gxe);

			if(AtEnd())
				return CharProperty.badNumber;
			char ch1 = ReadChar();
			if(AtEnd())
				return CharProperty.badNumber;
			char ch2 = ReadChar();
			if(AtEnd())
				return CharProperty.badNumber;

			// If the next two characters are not a backslash and a quote, they are pushed back and
			// the caller keeps the single byte.
			if(ch1 != '\\' || ch2 != '\'')
			{
				UnreadChar();
				UnreadChar();
				return 0;
			}

			if(AtEnd())
				return CharProperty.badNumber;
			ch1=ReadChar();
			for(; ch1 == '\r' || ch1=='\n'; ch1=ReadChar());

			if(AtEnd())
				return CharProperty.badNumber;
			ch2=ReadChar();
			for(; ch2 == '\r' || ch2=='\n'; ch2=ReadChar());

			// The trail byte's digits are decoded exactly as in HandleKeyword's hex escape.
			if (ch1 >= '0' && ch1 <= '9')
				ch = (char) ((ch1 - '0') * 16); 
			else 
			{
				ch1 = (char) (ch1 | 0x20);	// Lower case.
				if (ch1 >= 'a' && ch1 <= 'f')
					ch = (char)((ch1 - 'a' + 10) * 16);
				else
					return CharProperty.badNumber;
			}

			if (ch2 >= '0' && ch2 <= '9')
				ch = (char) (ch + ch2 - '0');
			else 
			{
				char tch = (char) (ch2 | 0x20);
				if (tch >= 'a' && tch <= 'f')
					ch = (char)(ch + (tch - 'a' + 10));
				else
				{
					switch (ch2)
					{
						case ' ':
						case '\\':
							break;
						default:
							return CharProperty.badNumber;
					}
				}
			}

			return 0;
		}

		/*---------------------------------+*/
		/*|  special support class          |*/
		/*+---------------------------------*/
		private class HexDecoder
		{
			private static object tableLock=new object();
			/// <summary>
			/// Shared by every decoder and built once under tableLock; 255 marks a character that
			/// is not a hex digit.
			/// </summary>
			private static byte []hexTable = null;
			/// <summary>
			/// Receives the decoded bytes, which here is the current picture's stream.
			/// </summary>
			Stream destination;		//destination
			Stream source;
			string sourceString=null;
			int sourcePosition;
			//reader for external streams
			public HexDecoder(Stream source, Stream dest)
			{
				this.source=source;
				this.sourceString=null;
				this.destination=dest;
			}

			public HexDecoder(string sourceStr, int sourcePos, Stream dest)
			{
				this.source=null;
				this.sourceString=sourceStr;
				this.sourcePosition=sourcePos;
				this.destination=dest;
			}

			private static void BuildHexTable()
			{
				hexTable = new byte[256];  /* indexed by character */

				/* 255 means NA */
				int i;
				// Every entry starts as 255, so only the 22 hex digit characters get values.
				for (i = 0; i < 256; i++)
					hexTable[i] = 255;

				/* 0-9 are 0-9 */
				for (i = '0'; i <= '9'; i++)
					hexTable[i] = (byte)(i - '0');

				/* a-f are 10-15 */
				for (i = 'a'; i <= 'f'; i++)
					hexTable[i] = (byte)(i - 'a' + 10);

				/* A-F are 10-15 */
				for (i = 'A'; i <= 'F'; i++)
					hexTable[i] = (byte)(i - 'A' + 10);
			}

			public bool ReadHexAll()
			{
				int bytesRead=0;

				if(this.source==null)
					return ReadHexString(out bytesRead);
				else 
					return ReadHexStream(out bytesRead);
			}

			//use this if target is a stream
			public bool ReadHex(out int bytesRead)
			{
				if(this.source==null)
					return ReadHexString(out bytesRead);
				else 
					return ReadHexStream(out bytesRead);
				
			}

			//for string
			public bool ReadHexString(out int bytesRead)
			{
				byte b;
				byte b1;
				int b2;
				int startPos;
				
				lock(tableLock)
				{
					if(hexTable==null)
						BuildHexTable();
				}
				
				bytesRead=0;
				startPos=this.sourcePosition;

				// Whitespace between pairs is skipped, and the first other non-hex character is
				// left unread to end the run. "4a 0b}" writes 0x4A and 0x0B, stops before '}' and
				// reports 5 characters read.
				while(this.sourcePosition < this.sourceString.Length)
				{
					b=(byte) this.sourceString[this.sourcePosition++];

					b1=hexTable[b];
					if(b1==255)
					{
						if(b=='\t' || b=='\r' || b=='\n' || b==' ')
							continue;

						this.sourcePosition--;
						break;
					}
					
					// CR and LF may split a pair; a bad second digit returns false, which
					// ReadPictureHex turns into binCopyStringError.
					b1 <<= 4;
					b=(byte) this.sourceString[this.sourcePosition++];
					while(b=='\r' || b=='\n')
						b=(byte) this.sourceString[this.sourcePosition++];
					b2=hexTable[b];
					if(b2==255)
						return false;
					b1 += (byte) b2;
					destination.WriteByte(b1);
				}
				
				// The count covers every character consumed, whitespace included, so the caller
				// can advance position by it.
				bytesRead=this.sourcePosition - startPos;
				
				return true;
			}

			//for Stream
			public bool ReadHexStream(out int bytesRead)
			{
				byte b;	
				byte b1;
				int b2;
				
				lock(tableLock)
				{
					if(hexTable==null)
						BuildHexTable();
				}
				
				bytesRead=0;

				while (this.source.CanRead)
				{
					int next = this.source.ReadByte();
					if(next == -1)
						break;
					b=(byte) next;
					bytesRead++;

					b1=hexTable[b];
					if(b1==255)
					{
						if(b==' ' || b=='\t' || b=='\r' || b=='\n')
							continue;

						bytesRead--;
						this.source.Seek(-1, System.IO.SeekOrigin.Current);
						break;
					}
					
					b=(byte) this.source.ReadByte();
					while(b==0x0d || b==0x0a)
					{
						b=(byte) this.source.ReadByte();
						bytesRead++;
					}

					// A '}' in place of the second digit is put back and the lone digit is written
					// as the byte's value, so "a}" writes 0x0A.
					if(b=='}')
					{
						this.source.Seek(-1, System.IO.SeekOrigin.Current);
						this.destination.WriteByte(b1);
						return true;
					}
					
					bytesRead++;

					b2=hexTable[b];
					if(b2==255)
					{
						bytesRead--;
						return false;
					}
					
					b1 <<= 4;
					b1 += (byte) b2;
					this.destination.WriteByte(b1);
				}

				return true;
			}
		}

		/// <summary>
		/// Indexes must line up with pictureProperties; a new keyword goes in both arrays at the
		/// same position, and the literal 25 in HandlePictureKeyword must change too.
		/// </summary>
		private static string[] pictureKeywords = new string[] {"emfblip",
														"pngblip",
														"jpegblip",
														"macpict",
														"pmmetafile",
														"wmetafile",
														"dibitmap",			//device independent bitmap 
														"wbitmap",
														"wbmbitspixel",
														"wbmplanes",
														"wbmwidthbytes",
														"picw",
														"pich",
														"picwgoal",
														"pichgoal",
														"picscalex",
														"picscaley",
														"picscaled",
														"piccropt",
														"piccropb",
														"piccropr",
														"piccropl",
														"picbmp",
														"picbpp",
														"bin",};

		private static KeywordTable[] pictureProperties = new KeywordTable[] {
														KeywordTable.propPBEnhMetro,
														KeywordTable.propPBPNG,
														KeywordTable.propPBJpeg,
														KeywordTable.propPBMacPict,
														KeywordTable.propPBPmMetro,
														KeywordTable.propPBMetro,
														KeywordTable.propPBDIB,		
														KeywordTable.propPBBitmap,
														KeywordTable.propPicBitsPixel,
														KeywordTable.propPicPlanes,
														KeywordTable.propPicWidthBytes,
														KeywordTable.propPicW1,
														KeywordTable.propPicH1,
														KeywordTable.propPicWG,
														KeywordTable.propPicHG,
														KeywordTable.propPicScaleX,
														KeywordTable.propPicScaleY,
														KeywordTable.propPicScaled,
														KeywordTable.propPicCropT,
														KeywordTable.propPicCropB,
														KeywordTable.propPicCropR,
														KeywordTable.propPicCropL,
														KeywordTable.propPicBmp,
														KeywordTable.propPicBpp,
														KeywordTable.propPicBin,};

		/// <summary>
		/// None means border keywords apply to neither cells nor rows.
		/// </summary>
		private enum BorderSide
		{
			None=0,
			Top,
			Left,
			Bottom,
			Right
		}


		//saved state of a group
		internal class SavedState 
		{
			/// <summary>
			/// The fields PopState restores; anything else the parser changes inside a group stays
			/// changed after the group closes.
			/// </summary>
			internal ib savedTextStyle;
			internal TableProperty savedDestination;
			internal LineSpacingRule savedDataMode;
			internal int savedCurrentFontIndex;
			internal int savedUnicodeCount;
			internal int savedLastTabPosition;
			internal bool savedRightToLeft;
			/// <summary>
			/// Each pushed state gets its own format objects, which PushState fills by copying the
			/// current ones.
			/// </summary>
			internal CharFormat savedCharFormat = new CharFormat();
			internal ParaFormat savedParaFormat = new ParaFormat();
		}

	}
}
