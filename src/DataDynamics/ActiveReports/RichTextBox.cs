namespace DataDynamics.ActiveReports
{
	using System;
	using System.ComponentModel;
	using System.Xml;
	using System.IO;
	using DataDynamics.ActiveReports.Design;
	using DataDynamics.ActiveReports.InternalC;

	/// <summary>
	/// RichText field control.
	/// </summary>
	[Designer("DataDynamics.ActiveReports.Design.ReportRichEditDesigner, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.ComponentModel.Design.IDesigner))]
	[ToolboxItem(true)]
	[DefaultProperty("Name")]
	[DefaultSize(3f, 1.5f)]
	public sealed class RichTextBox : ARControl, IPersistControl, IDesignableControl
	{
		/// <summary>
		/// Converts the border offsets from points to inches.
		/// </summary>
		private const float PointsToInches = 0.013888889f;

		/// <summary>
		/// Counts the identities given to the control.
		/// </summary>
		private int _clientID = 0;

		/// <summary>
		/// The identity of the current version of the content.
		/// </summary>
		private int _lastClientID = 0;

		/// <summary>
		/// The rich text the control had when it got its first identity.
		/// </summary>
		private string _origRtf;

		/// <summary>
		/// The document that holds and renders the rich text.
		/// </summary>
		private TableRendering.TextDocument _editControl = new TableRendering.TextDocument();

		/// <summary>
		/// The saved versions of the content, by identity.
		/// </summary>
		private System.Collections.Hashtable _versions = new System.Collections.Hashtable();

		/// <summary>
		/// The designer's editing surface, if any.
		/// </summary>
		private DataDynamics.ActiveReports.Design.IRichEditDesignTarget designTarget;

		/// <summary>
		/// The default background color of the text box.
		/// </summary>
		private System.Drawing.Color _backColor = System.Drawing.Color.Transparent;
		
		/// <summary>
		/// Gets or sets the background color of the rich text.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue("Transparent")]
		public System.Drawing.Color BackColor
		{
			get
			{
				return _backColor;
			}
			set
			{
				// The designer is updated first, but the local value is always kept as well,
				// unlike the other appearance properties.
				if(designTarget != null)
				{
					designTarget.BackColor = value;
				}

				_backColor = value;
			}
		}

		/// <summary>
		/// The default foreground color of the text box.
		/// </summary>
		private System.Drawing.Color _foreColor = System.Drawing.Color.Black;

		/// <summary>
		/// Gets or sets the foreground color of the text.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("Black")]
		[Category("Appearance")]
		public System.Drawing.Color ForeColor
		{
			get
			{
				if(designTarget != null)
					return designTarget.ForeColor;
				return _foreColor;
			}
			set
			{
				if(designTarget != null)
				{
					designTarget.ForeColor = value;
				}
				else
				{
					_foreColor = value;
				}
			}
		}

        /// <summary>
        /// The default font of the text box.
        /// </summary>
        private System.Drawing.Font _font;

		/// <summary>
		/// Gets or sets the font of the object.
		/// </summary>
		[Category("Appearance")]
        [Browsable(false)]
		public System.Drawing.Font Font
		{
			get
			{
				if(designTarget != null)
					return designTarget.SelectionFont;
				return _font;
			}
			set
			{
				if(designTarget != null)
				{
					designTarget.SelectionFont = value;
				}
				else
				{
					_font = value;
				}
			}
		}

		/// <summary>
		/// The default indent of a bullet.
		/// </summary>
		private float _bulletIndent = 0.5F;

		/// <summary>
		/// Gets or sets the amount that a RichTextBox control is indented after a bullet is added.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(0.5F)]
        [Browsable(false)]
        public float BulletIndent
		{
			get
			{
				return _bulletIndent;
			}
			set
			{
                _bulletIndent = value;
			}
		}

		/// <summary>
		/// The default maximum number of characters.
		/// </summary>
		private int _maxLength = 0;

		/// <summary>
		/// Gets or sets the maximum number of characters the user can type or paste into the RichTextBox control.
		/// </summary>
		[Category("Data")]
		[DefaultValue(0)]
		public int MaxLength
		{
			get
			{
				return _maxLength;
			}
			set
			{
				_maxLength = value;
				// Negative limits are stored as zero, which is also the default.
				if( _maxLength < 0 ) 
				{ 
					_maxLength = 0; 
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating how text in the rich text field is aligned.
		/// </summary>
		[Browsable(false)]        
		[Category("Behavior")]
        [DefaultValue(TextAlignment.Left)]
		public TextAlignment SelectionAlignment
		{
			get
			{
				if(designTarget != null)
					return designTarget.SelectionAlignment;

				return TextAlignment.Left;
			}
			set
			{
				if(this.designTarget != null)
				{
					this.designTarget.SelectionAlignment = value;
					return;
				}

				// These are the document's own codes for each alignment, and any value not listed
				// falls back to 0, the same as left.
				byte align = 0;

				switch(value)
				{
					case TextAlignment.Center: align = 2; break;
					case TextAlignment.Left: align = 0; break;
					case TextAlignment.Right: align = 1; break;
                    case TextAlignment.Justify: align = 3; break;
				}
                // Without the designer, alignment changes only when something is selected; a bare
                // insertion point changes nothing.
                if (SelectionLength > 0)
                {
                    _editControl.ApplyParaAlignment(SelectionStart, SelectionLength, align);
                }
			}
		}	
	
		/// <summary>
		/// The default value for Multiline property of the text box.
		/// </summary>
		private bool _multiline = true;

		/// <summary>
		/// Gets or sets a value indicating whether this is a multiline RichTextBox control.
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		public bool Multiline
		{
			get
			{
				return _multiline;
			}
			set
			{
				_multiline = value;
			}
		}        
	
		/// <summary>
		/// Gets or sets whether the bullet style is applied to the current selection or insertion point.
		/// </summary>
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]        
		public bool SelectionBullet
		{
			get
			{
				if(designTarget != null)
					return designTarget.SelectionBullet;

				return false;
			}
			set
			{
                if (designTarget != null)
                {
                    designTarget.SelectionBullet = value;
                    return;
                }

                // Bullet handling works at the character that the selection start maps to, not at
                // the selection start itself.
                int pos = _editControl.CharFromPos(this.SelectionStart);

                if (value)
                {
                    // A bullet character and a tab are inserted together only when no bullet is
                    // already at that spot; an existing one just gets the symbol font.
                    if (this._editControl.GetTextLen() == 0 || _editControl.GetTextRange(pos, 1)[0] != '·')
                    {
                        this._editControl.InsertCharAt(pos, '·');
                        // bullet should be followed by a tab for indentation
                        this._editControl.InsertCharAt(pos + 1, '\t');
                        // make bullet char with Symbol font
                        this._editControl.SetCharFont(pos, 2, "Symbol");
                        return;
                    }
                    this._editControl.SetCharFont(pos, 1, "Symbol");
                    return;
                }

                // Turning bullets off in an empty document does nothing, so no character is read
                // past the end.
                if (this._editControl.GetTextLen() < 1)
                    return;

                if (_editControl.GetTextRange(pos, 1)[0] == '·')
                {
                    string fontName = _editControl.GetCharFontName(pos, 1);
                    if (fontName == "Symbol")
                    {
                        // When the bullet is followed by a tab both are removed, so turning a
                        // bullet off undoes the pair that turning it on inserted.
                        if (this._editControl.GetTextLen() >= 2 && _editControl.GetTextRange(pos + 1, 1)[0] == '\t')
                        {
                            this._editControl.RemoveCharsAt(pos, 2);
                            return;
                        }
                        this._editControl.RemoveCharsAt(pos, 1);
                    }
                }
			}
		}

		/// <summary>
		/// Gets or sets whether text in the current selection or insertion point is positioned normally or as superscript or subscript.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Behavior")]
		public float SelectionCharOffset
		{
			get
			{
				if(designTarget != null)
					return designTarget.SelectionCharOffset;
                object val = this._editControl.GetCharOffset(this.SelectionStart, this.SelectionLength);
                    
                if (val == null)
					return 0;

				return (float)val;
			}
			set
			{
				if(designTarget != null)
				{
					designTarget.SelectionCharOffset = value;
					return;
				}
                _editControl.SetCharOffset(this.SelectionStart, this.SelectionLength, value);

			}
		}

		/// <summary>
		/// Gets or sets the text color of the current selection or insertion point.
		/// </summary>
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]        
		public System.Drawing.Color SelectionColor
		{
			get
			{
				if(designTarget != null)
					return designTarget.ForeColor;

                object val = this._editControl.GetCharColor(this.SelectionStart, this.SelectionLength);
				
				if(val == null)
					return System.Drawing.Color.Empty;
				if(val is System.Drawing.Color)
					return (System.Drawing.Color)val;
				return System.Drawing.Color.FromArgb((int)val);

			}
			set
			{
				if(designTarget != null)
				{
					designTarget.ForeColor = value;
				}
				else
				{
                    _editControl.SetCharColor(this.SelectionStart, this.SelectionLength, value);                    
				}
			}
		}

		/// <summary>
		/// Gets or sets the highlight color of the current selection or insertion point.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Appearance")]
        [Browsable(false)]        
		public System.Drawing.Color SelectionBackColor
		{
			get
			{
                object val = this._editControl.GetBackColor(this.SelectionStart, this.SelectionLength);

				if(val == null)
					return System.Drawing.Color.Empty;
				if(val is System.Drawing.Color)
					return (System.Drawing.Color)val;
				return System.Drawing.Color.FromArgb((int)val);
			}
			set
			{
                _editControl.SetBackColor(this.SelectionStart, this.SelectionLength, value);
			}
		}

		/// <summary>
		/// Gets or sets whether the current selection in a rich text box is protected.
		/// </summary>
		[Obsolete("Do not use!")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Category("Behavior")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SelectionProtected
		{
			get
			{
				if(designTarget != null)
					return designTarget.SelectionProtected;

				object val = this._editControl.GetCharProtection(this.SelectionStart, this.SelectionLength);

				if(val == null)
					return false;
				return (bool)val;
			}
			set
			{
				if(designTarget != null)
				{
					designTarget.SelectionProtected = value;
				}
				else
				{
					_editControl.SetCharProtection(this.SelectionStart, this.SelectionLength, value);                 
				}
			}
		}

		/// <summary>
		/// Gets or sets the font of the current selection or insertion point.
		/// </summary>
		[Category("Appearance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]        
		public System.Drawing.Font SelectionFont
		{
			get
			{
				if(designTarget != null)
					return designTarget.SelectionFont;
                object val = this._editControl.GetSelectionFont(this.SelectionStart, this.SelectionLength);
				if(val == null)
					return Font;
				return val as System.Drawing.Font;
			}
			set
			{
				if(designTarget != null)
				{
					designTarget.SelectionFont = value;
				}
				else
				{
                    _editControl.SetSelectionFont(this.SelectionStart, this.SelectionLength, value);
				}
			}
		}

		/// <summary>
		/// The default start position.
		/// </summary>
		private int _selectionStart = 0;

		/// <summary>
		/// Gets or sets the starting point of text selected in the rich text box.
		/// </summary>
		[Browsable(false)]
		[Category("Behavior")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int SelectionStart
		{
			get
			{
				if(designTarget != null)
					return designTarget.SelectionStart;
				return _selectionStart;
			}
			set
			{
				if(designTarget != null)
				{
					designTarget.SelectionStart = value;
				}
				else
				{
                    _selectionStart = value;
					// Without the designer, the start is capped at the text length, but negative
					// values are kept as given.
					if(_selectionStart > _editControl.GetTextLen())
					{
						_selectionStart = _editControl.GetTextLen();
					}
				}
			}
		}

		/// <summary>
		/// The default selection length.
		/// </summary>
		private int _selectionLength = 0;

		/// <summary>
		/// Gets or sets the number of characters selected in the RichTextBox control.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Data")]
		[Browsable(false)]
		public int SelectionLength
		{
			get
			{
				if(designTarget != null)
					return designTarget.SelectionLength;
				return _selectionLength;
			}
			set
			{
				if(designTarget != null)
				{
					designTarget.SelectionLength = value;
				}
				else
				{
                    _selectionLength = value;
					int totlen = _editControl.GetTextLen();
					// The length is trimmed so the selection never runs past the end of the text;
					// this uses the stored start and not the designer's.
					if(_selectionStart + _selectionLength > totlen)
					{
						_selectionLength = totlen - _selectionStart;
					}
				}
			}
		}

		/// <summary>
		/// Specifies the action to take when found special watermark fields such as [RTFDate], [RTFDate:...]
		/// <seealso cref="InsertField(string)"/>
		/// <seealso cref="ReplaceField(string, string)"/>
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool AutoReplaceFields { get { return _autoReplaceFields; } set { _autoReplaceFields = value; } }
		/// <summary>
		/// The default value for AutoReplaceFields setting of the text box.
		/// </summary>
		private bool _autoReplaceFields = false ;
		
		/// <summary>
		/// Gets or sets the left indent for the selected text or for the text to be typed.
		/// </summary>
		[Browsable(false)]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float SelectionIndent
		{
			get
			{
				if(designTarget != null)
					return designTarget.SelectionIndent;

				return (float)_editControl.GetParaFormat(TableRendering.TextDocument.IndentKind.StartIndent, SelectionStart);
			}
			set
			{
				if(designTarget != null)
				{
					designTarget.SelectionIndent = value;
					return ;
				}

				_editControl.SetParagraphIndent(TableRendering.TextDocument.IndentKind.StartIndent, SelectionStart, SelectionLength, value);
			}
		}	


		/// <summary>
		/// Gets or sets the right indent for the selected text or for the text to be typed.
		/// </summary>
		[Browsable(false)]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float SelectionRightIndent
		{
			get
			{
				if(designTarget != null)
					return designTarget.SelectionRightIndent;

				return (float)_editControl.GetParaFormat(TableRendering.TextDocument.IndentKind.RightIndent, SelectionStart);
			}
			set
			{
				if(designTarget != null)
				{
					designTarget.SelectionRightIndent = value;
					return ;
				}

				_editControl.SetParagraphIndent(TableRendering.TextDocument.IndentKind.RightIndent, SelectionStart, SelectionLength, value);
			}
		}

		/// <summary>
		/// Gets or sets hanging indent (for the lines below the first line) for the selected text or for the text to be typed.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Appearance")]
        [Browsable(false)]        
		public float SelectionHangingIndent
		{
			get
			{
				if(designTarget != null)
					return designTarget.SelectionHangingIndent;

                // The document keeps the hanging indent with the opposite sign, so the value is
                // negated both when it is read and when it is written.
                return - (float)_editControl.GetParaFormat(TableRendering.TextDocument.IndentKind.HangingIndent, SelectionStart);
			}
			set
			{
				if(designTarget != null)
				{
					designTarget.SelectionHangingIndent = value;
					return ;
				}

				_editControl.SetParagraphIndent(TableRendering.TextDocument.IndentKind.HangingIndent, SelectionStart, SelectionLength, -value);
			}
		}		

		/// <summary>
		/// Gets or sets the selected text within the rich text box.
		/// </summary>
		[Browsable(false)]
		[Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Localizable(true)]
		public string SelectedText
		{
			get
			{
				if(designTarget != null)
					return designTarget.SelectedText;
                return _editControl.GetTextRange(this._selectionStart, this._selectionLength);
			}
			set
			{
				if(designTarget != null)
				{
					designTarget.SelectedText = value;
				}
				else
				{
					if(value != null)
					{
                        // Any selected text is removed first, then the new text is inserted at the
                        // selection start; a null value changes nothing.
                        _editControl.SetSel(this._selectionStart);
						if(this._selectionLength > 0)
                        {
						  _editControl.RemoveCharsAt(this._selectionStart, this._selectionLength);
                        }
                        _editControl.InsertText(value);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the text content of the object.
		/// </summary>
		[Browsable(false)]
		[Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Localizable(true)]
		public string Text
		{
			get
			{
				if(designTarget != null)
					return designTarget.Text;

				return _editControl.Text;
			}
			set
			{
				if(designTarget != null)
				{
					designTarget.Text = value;
					return;
				}
				// Windows line ends are turned into single line feeds before the text is stored.
				string val = value != null ? value.Replace("\r\n","\n") : value;
				_editControl.Text = val;
			}
		}
		
		/// <summary>
		/// Gets or sets the contents of the rich text to an RTF file.
		/// </summary>
		[Category("Data")]
		[Browsable(false)]
		[Localizable(true)]
		public string RTF
		{
			get
			{
				if(designTarget != null)
					return designTarget.RTF;

                return _editControl.Rtf;
			}
			set
			{
				if(designTarget != null)
				{
					designTarget.RTF = value;
					return ;
				}

				// Existing text is cleared first so the new rich text does not merge with the old
				// content.
				_editControl.RemoveAllText();
				_editControl.Rtf = value;

			}
		}
		/// <summary>
		/// Gets or sets the contents of the rich text to an HTML format file.
		/// </summary>
		[Category("Data")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Localizable(true)]
		public string Html
		{
			get
			{
				return _editControl.Html;
			}
			set
			{
                // The width is set before loading because the web-page loader lays out text at the
                // control's width.
                _editControl.Width = this.Size.Width;
				if(designTarget != null)
				{
					_editControl.RemoveAllText();
					_editControl.Html = value;
					// With a designer present, the web page is converted here and handed to the
					// designer as rich text.
					designTarget.RTF = _editControl.Rtf;

					return ;
				}

				_editControl.RemoveAllText();
				_editControl.Html = value;
			}
		}
		/// <summary>
		/// Loads a file into the rich text. Formatting codes are checked for 
		/// compatibility, and stripped if not compatible.
		/// </summary>
		[Obsolete("This method has been deprecated. Please use Load(Stream stream, RichTextType type)")]
		public void LoadFile(string fileName)
		{
			if(designTarget != null)
			{
				designTarget.LoadFile(fileName);
				return;
			}

			if(fileName != null)
			{
				string name = fileName.TrimEnd();
                // Loading a file replaces the whole document, dropping any formatting and versions
                // the old document held.
                _editControl = new TableRendering.TextDocument();
                _editControl.AllowOleInsert = true;
				if(name.EndsWith(".html") || name.EndsWith(".htm"))
				{
					_editControl.Width = this.Size.Width;
					_editControl.LoadHtmlFile(fileName);
				}
				else
					_editControl.LoadRtfFile(fileName);
			}
		}

		/// <summary>
		/// Loads an HTML file into the RichTextBox control from the specified path.
		/// Formatting codes are checked for compatibility, and stripped if not compatible.
		/// </summary>
		/// <param name="stream">The stream indentifying the file to load.</param>
		[Obsolete("This method has been deprecated. Please use Load(Stream stream, RichTextType type)")]
		public void LoadFile(System.IO.Stream stream)
		{
			if(designTarget != null)
			{
				designTarget.LoadFile(stream);
				return ;
			}

            _editControl.LoadRtfFile(stream);
		}


        internal void LoadStream(System.IO.Stream stream, System.Text.Encoding encoding, RichTextType type)
        {
            if (this.designTarget != null)
            {
                // With a designer present, web-page streams are ignored and only rich text streams
                // are passed on.
                if (type == RichTextType.Html)
                    return;

                designTarget.LoadFile(stream);
                return ;
            }
            this._editControl = new TableRendering.TextDocument();
            _editControl.Width = this.Size.Width;
            _editControl.AllowOleInsert = true;
            if (type == RichTextType.Html)
            {
                _editControl.LoadHtmlFile(stream, encoding);
                return;
            }
            _editControl.LoadRtfFile(stream);
        }
        
        /// <summary>
		/// Loads the rich text from the specified stream, with a signal from 
		/// the <see cref="RichTextType"/> describing what sort of data rich text box needs to load. 
		/// </summary>
		/// <param name="stream">The the stream indentifying the file to load.</param>
		/// <param name="type"> The RichTextType describing what sort of data rich text box needs to retrieve.</param>
		public void Load(System.IO.Stream stream, RichTextType type)
		{
            this.LoadStream(stream, null, type);           

		}
		
		/// <summary>
		/// Inserts a watermark field into the RichTextBox contents at the current
		/// selection or insertion point.
		/// </summary>
		/// <param name="fieldName">The name of the field to be inserted. </param>
		public void InsertField(string fieldName)
		{
            
			// Null, empty and all-white-space names insert nothing.
			if(fieldName == null) { return; }

			if(fieldName.Length == 0 || fieldName.Trim().Length == 0 )
			{return ;}

			// The field name is inserted at the insertion point without replacing any selection,
			// and the selection length is then set to the name's length before the field is
			// applied.
			this.SelectionLength = 0;
			this.SelectedText = string.Format("[!{0}]", fieldName);
			this.SelectionLength = fieldName.Length;
            _editControl.ApplyField();
		}

		/// <summary>
		/// Replaces a watermark field in RichTextBox contents with the given text.
		/// </summary>
		/// <param name="fieldName">The name of the field to be replaced.</param>
		/// <param name="replaceText">The text with which to replace the field; if supplied as null, only the given field is removed.</param>
		public void ReplaceField(string fieldName, string replaceText)
		{            
			if(_editControl != null)
			{
				if(replaceText == null)
				{
					// A null replacement removes the field by replacing it with an empty string.
					replaceText = String.Empty;
				}
                _editControl.FindReplace(fieldName, replaceText);

			}
		}

		/// <summary>
		/// Replaces a watermark field in RichTextBox contents with the
		/// formatted string associated with the fieldName key in the fCol FieldCollection.
		/// </summary>
		/// <param name="fCol">A collection of string value field pairs, where the field name is the key, and the string value is the value.</param>
		internal void ApplyFieldReplacement(FieldCollection fCol)
		{
			// Fields are replaced only when AutoReplaceFields is on.
			if(AutoReplaceFields)
			{				
				// The first record can be bound before the section's first NewIdentity: take the
				// identity here so the text with its fields is kept for the later records.
				if(_clientID == 0)
					((IDesignableControl)this).NewIdentity(0);
                _editControl.ReplaceFields(fCol);
			}
		}

		/// <summary>
		/// Searches within rich text for text contained in the specified set of characters.
		/// </summary>
		/// <param name="characterSet"> The set of characters to search for.</param>
		/// <returns>The zero-based index of the character to be located. Returns -1 if the character is not found.</returns>
		public int Find(char[] characterSet)
		{
            return _editControl.Find(characterSet);
		}

		/// <summary>
		/// Searches the text of a RichTextBox for the first occurrence of the specified string.
		/// </summary>
		/// <param name="str">The text to search for.</param>
		/// <returns>The zero-based index of str if it is found in the text; otherwise, -1.</returns>
		public int Find(string str)
		{	
            
            return _editControl.Find(str, 0);
		}

		/// <summary>
		/// Searches the text of a RichTextBox for the first occurrence of a specified string, starting at a specified location in the control.
		/// </summary>
		/// <param name="str">The text to search for. </param>
		/// <param name="start">The position in the text of the control at which to start the search.</param>
		/// <returns>The zero-based index of str if it is found in the text; otherwise, -1.</returns>
		public int Find(string str, int start)
		{
            return _editControl.Find(str, start);
		}

		/// <summary>
		/// Searches the text of a RichTextBox for a string, starting at a specified location in the control.
		/// </summary>
		/// <param name="str">The text to search for. </param>
		/// <param name="start">The position in the text of the control at which to start the search.</param>
		/// <param name="findOptions">An enumeration that sets options for the search, such as "match whole earch" and "match case."</param>
		/// <returns>The zero-based index of str if it is found in the text; otherwise, -1.</returns>
		public int Find(string str, int start, FindOptions findOptions)
		{
			// These option values are cast straight to the document's search flags, so their
			// numbers must match those flags.
			return _editControl.Find(str, start, (TableRendering.TextDocument.SearchFlags)findOptions);
		}


        /// <summary>
        /// Options of Find().
        /// </summary>
        public enum FindOptions
        {
            None = 0,
            /// <summary>
            /// The search is case sensitive.
            /// </summary>
            MatchCase = 1,
            /// <summary>
            /// The search ignores the RichTextBoxFinds.Reverse value of the options parameter.
            /// </summary>
            Reverse = 2,
            /// <summary>
            /// Only whole words matching the search string are valid. For example, if whole-word search is in place, 'butter' does not match 'buttercup'.
            /// </summary>
            WholeWord = 3
        }

        /// <summary>
        /// Kinds of rich text stream content.
        /// </summary>
		public enum RichTextStreamType 
		{ 
			/// <summary>
			/// ASCII text with no formatting except for tabs, paragraphs, and line breaks. Any formatting in the source file is lost.
			/// </summary>
			PlainText,
			UnicodePlainText, 
			/// <summary>
			/// Rich-text format (RTF) data.
			/// </summary>
			RichText 
		}

		/// <summary>
		/// Remove all the text from the rich text box.
		/// </summary>
		public void Clear()
		{
			if(designTarget != null)
			{
				designTarget.Clear();
				return ;
			}

			_editControl.RemoveAllText();

		}

		/// <summary>
		/// Specifies whether the object grows when the text contents does not fit into the object's height.
		/// </summary>
		/// <remarks>
		/// The object can grow only up to the height defined on design-time.
		/// </remarks>
		[Category("Behavior")]
		[DefaultValue(true)] 
		public bool CanGrow { get { return _canGrow; } set { _canGrow = value; } }
		/// <summary>
		/// The default value for CanGrow setting of the text box.
		/// </summary>
		private bool _canGrow = true;
		/// <summary>
		/// Specifies whether the object shrinks when the text contents does not fit into the object's height.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)] 
		public bool CanShrink { get { return _canShrink; } set { _canShrink = value; } }
		/// <summary>
		/// The default value for CanShrink setting of the text box.
		/// </summary>
		private bool _canShrink = false;

		#region IPersistControl Members

		/// <summary>
		/// Writes the properties of the object to an Xml element.
		/// </summary>
		/// <param name="controlNode">The Xml element that represents the object.</param>
		/// <returns>true, if success.</returns>
		bool IPersistControl.WriteXml(System.Xml.XmlElement controlNode)
		{
			//init ctl
			XmlAttributeWriter.WriteAttributeString(controlNode, "Type", "AR.RTF");

			//base props
			if( !base.WriteXmlAttributes(controlNode) )
				return false;

			//size
			XmlAttributeWriter.WriteSize(controlNode, this.location, this.size);

			//attr
			if (this._multiline != true)
			{
				XmlAttributeWriter.WriteAttributeBool(controlNode, "Multiline", this._multiline);
			}		

			if(this._canGrow != true)
			{
				XmlAttributeWriter.WriteAttributeBool(controlNode, "CanGrow", this._canGrow);
			}													  							

			if(this._canShrink != false)
			{
				XmlAttributeWriter.WriteAttributeBool(controlNode, "CanShrink", this._canShrink);
			}	

			if(_autoReplaceFields)
			{
				XmlAttributeWriter.WriteAttributeBool(controlNode, "AutoReplaceFields", this._autoReplaceFields);
			}
			
			if(this._maxLength != 0)
			{
				XmlAttributeWriter.WriteAttribute(controlNode, "MaxLength", this._maxLength);
			}

			//fonts, colors
			if(_backColor == System.Drawing.Color.Transparent)
				XmlAttributeWriter.WriteAttribute(controlNode, "BackStyle", 0);
			else
			{
				XmlAttributeWriter.WriteAttribute(controlNode, "BackStyle", 1);
				XmlAttributeWriter.WriteAttribute(controlNode, "BackColor", XmlAttributeWriter.Convert(_backColor));
			}

			//data
			string txt = this._editControl.Rtf;
			// Nothing is written when the rich text is empty, and on reading a missing data
			// element keeps whatever content the control already had.
			if(txt.Length != 0 )
			{
				char[] str = XmlAttributeWriter.Helper.GetCharArrayFromString(txt, -1L);
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				// WriteXml always writes 16 leading characters before the encoded rich text, and
				// ReadXml drops exactly 16, so the two lengths must stay in step.
				sb.Append("0000000000000000");
				sb.Append(str);
                System.Xml.XmlCDataSection cdataTxt = controlNode.OwnerDocument.CreateCDataSection(sb.ToString());
				System.Xml.XmlNode nd = controlNode.OwnerDocument.CreateNode(System.Xml.XmlNodeType.Element, "Data", "");
				nd.AppendChild(cdataTxt);
				controlNode.AppendChild(nd);
			}

			return true;
		}

		/// <summary>
		/// Initializes object from Xml representation.
		/// </summary>
		/// <param name="controlNode">The Xml element that represents the object.</param>
		/// <returns>True if success.</returns>
		bool IPersistControl.ReadXml(System.Xml.XmlNode controlNode)
		{
			System.ComponentModel.Design.IComponentChangeService csvc = null;

			if(((IComponent)this).Site != null)
				csvc = ((IComponent)this).Site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) as System.ComponentModel.Design.IComponentChangeService;

			// Change notifications surround the whole read, and every return path, including a
			// failure, raises the matching changed event.
			if(csvc != null)
				csvc.OnComponentChanging(this, null);

			//base props
			if(!base.ReadXmlAttributes(controlNode) )
			{
				if(csvc != null)
					csvc.OnComponentChanged(this, null, null, null);
				return false;
			}

			//special attrs	
			this._multiline = true;
			XmlAttributeReader.ReadAttributeBool(controlNode, "Multiline", ref this._multiline);

			this._canGrow = true;
			XmlAttributeReader.ReadAttributeBool(controlNode, "CanGrow", ref this._canGrow);

			this._canShrink = false;
			XmlAttributeReader.ReadAttributeBool(controlNode, "CanShrink", ref this._canShrink);			

			this._autoReplaceFields = false;
			XmlAttributeReader.ReadAttributeBool(controlNode, "AutoReplaceFields", ref this._autoReplaceFields);

			this._maxLength = 0;
			XmlAttributeReader.ReadAttribute(controlNode, "MaxLength", ref _maxLength);

			//fonts, colors	
			int tmpInt = 0;
			_backColor = System.Drawing.Color.Transparent;
			// Style 1 with no stored color falls back to white.
			if(XmlAttributeReader.ReadAttribute(controlNode, "BackStyle", ref tmpInt) && tmpInt == 1)
			{
				_backColor = System.Drawing.Color.White;
				if(XmlAttributeReader.ReadAttribute(controlNode, "BackColor", ref tmpInt))
					_backColor = XmlAttributeWriter.Convert(tmpInt);
			}	       

			//data
			string rtfData = null;
			char[] charsData;
			if(controlNode.InnerText == null || controlNode.InnerText.Length < (16))
			{					  
				if(csvc != null)
					csvc.OnComponentChanged(this, null, null, null);
				return true;
			}
			//take our data
			rtfData = controlNode.InnerText.Substring(16);
			if(rtfData != null && rtfData.Length != 0)
			{
				//convert pairs of chars to byte
				System.IO.Stream pseudoMem = XmlAttributeWriter.Helper.GetStreamFromEncodingString(rtfData);
				charsData = new char[pseudoMem.Length];
				byte[] bytes = new byte[pseudoMem.Length];
                pseudoMem.Read(bytes, 0, (int)pseudoMem.Length);
                for (int i = 0; i < pseudoMem.Length; ++i)
				{
                    // Each decoded byte becomes one character; a zero byte is replaced with a
                    // space so the rich text parser is never handed an embedded null.
                    char ch = (char)bytes[i];
					//this is a must, because rtf control barfs on binary unicode stuff
					if(ch == 0)
					{
						ch = (char)' ';
					}
					charsData[i] = ch;				
				}

				_editControl.RemoveAllText();
				_editControl.Rtf = new string(charsData);
			}
		 
			if(csvc != null)
				csvc.OnComponentChanged(this, null, null, null);

			return true;
		}

		#endregion

		#region IDesignableControl Members

		/// <summary>
		/// The first call only records the starting rich text; later calls rebuild the document,
		/// from that starting text or, when cookie is -1, from the current text.
		/// </summary>
		void IDesignableControl.NewIdentity(int cookie)
		{
			if(_clientID == 0)
			{
				_origRtf = _editControl.Rtf;
			}
			else
			{
				string val = _origRtf;

				if(cookie == -1)
				{
					val = _editControl.Rtf;
				}

                _editControl = new TableRendering.TextDocument();
                _editControl.AllowOleInsert = true;
                
				// The test is on the recorded starting text even when cookie is -1, so a control
				// with no starting text is emptied rather than given its current text.
				if(_origRtf == null)
				{
					_editControl.RemoveAllText();
				}
				else
				{

					_editControl.Rtf = val;
				}
				
			}

			// Each call moves both counters to a new identity, which QuickSave then uses as the
			// key for its saved copy.
			_clientID++;
			_lastClientID = _clientID;
		}

		void IDesignableControl.Draw(IARControlSite controlSite, GraphicsCache cache, System.Drawing.PointF offsetP)
		{
			System.Drawing.Graphics dc = cache.Graphics;

			System.Drawing.RectangleF rfl = new System.Drawing.RectangleF(location, size);
			rfl.Offset(offsetP);
			System.Drawing.Rectangle rdev = controlSite.ToDevice(rfl);
			// The border offsets are in points; for example, 18 points times 1/72 gives 0.25 in,
			// taken off each side of the text area.
			rfl.Inflate(-(PointsToInches * horizontalBorderOffset), -(PointsToInches * verticalBorderOffset));

			if(_backColor != System.Drawing.Color.Transparent &&
				_backColor != System.Drawing.Color.Transparent &&
				_backColor != System.Drawing.Color.Empty)
			{

				dc.FillRectangle(new System.Drawing.SolidBrush(_backColor), rdev);
			}
            _editControl.WordWrap = Multiline;

            
			System.Drawing.Drawing2D.GraphicsState state;
			// The clip is narrowed to the control's device rectangle only for the text drawing and
			// is restored afterwards, so later drawing is not clipped.
			state = dc.Save();
			dc.IntersectClip(rdev);
            _editControl.DrawText(dc, rfl.Location, size.Width, 0, size.Height);
			dc.Restore(state);

		}

		void IDesignableControl.Render(GraphicsCache cache, Document.Page page, System.Drawing.PointF pageOffset, float startPos, float endPos)
		{            

            System.Drawing.RectangleF r = new System.Drawing.RectangleF(location, size);
            r.Offset(pageOffset);

            page.ControlInfoBegin(Document.ControlType.RichTextBox, this.Name, r);

            System.Drawing.PointF loc = pageOffset;

            loc.X += Location.X;
            // startPos is the offset into the control where this page's part begins, so later
            // parts start that far below the control's top.
            if (startPos == 0)
                loc.Y += Location.Y;
            else
                loc.Y += Location.Y + startPos;

			//now the background color for top part of the control if any
			if(_backColor != System.Drawing.Color.Transparent &&
				_backColor != System.Drawing.Color.Transparent &&
				_backColor != System.Drawing.Color.Empty)
			{
				// An empty range leaves no height to fill, so no background is drawn for it.
				if(endPos != startPos)
				{
					page.BackColor = _backColor;
					page.FillRect(loc.X, loc.Y, size.Width, endPos - startPos);
				}
			}

            loc.X += PointsToInches * horizontalBorderOffset;
			loc.Y += PointsToInches * verticalBorderOffset;

            _editControl.WordWrap = Multiline;
			page.WordWrap = true;
            // loc is already below the top border, so the end of this part is taken in the text's
            // own measure (as CalcCut cuts it), else the first line of the next part shows here too.
            _editControl.PrintText(cache.Graphics, page, loc, size.Width - (PointsToInches * horizontalBorderOffset) * 2, startPos, endPos - (PointsToInches * verticalBorderOffset));
            
		}

		bool IDesignableControl.SupportsFlexSize()
		{
			return true;
		}

		bool IDesignableControl.FlexSize(DataDynamics.ActiveReports.InternalC.GraphicsCache cache, ref System.Drawing.SizeF size)
		{
			if(!CanGrow && !CanShrink)
				return false;

            _editControl.WordWrap = Multiline;
            // Height is measured for the width inside both side borders, and it is compared
            // against the height inside both top and bottom borders.
            float realHeight = _editControl.MeasureHeight(Size.Width - (PointsToInches * horizontalBorderOffset) * 2);
			// When the measured height equals the inner height, neither branch applies and the
			// size is left as it is.
			if(realHeight < Size.Height - (PointsToInches * verticalBorderOffset) * 2)
			{
				if(CanShrink)
				{
					size.Height = realHeight + (PointsToInches * verticalBorderOffset) * 2;
					return true;
				}
			}
			else if (realHeight > Size.Height - (PointsToInches * verticalBorderOffset) * 2)
			{
				if(CanGrow)
				{
					size.Height = realHeight + (PointsToInches * verticalBorderOffset) * 2;
					return true;
				}
			}
			return false;
		}

		bool IDesignableControl.CalcCut(ref float pos)
		{
            // The cut is computed in the inner area: the top border is taken off before the call
            // and added back after. For example, a border offset of 36 points is 0.5 in, so a cut
            // at 3 in becomes 2.5 in inside the text.
            pos = _editControl.HandleCut(Size.Width - (PointsToInches * horizontalBorderOffset) * 2, pos - (PointsToInches * verticalBorderOffset));
            pos += (PointsToInches * verticalBorderOffset);
			return true;
		}

		void IDesignableControl.SetDefaultBoundValue(object val)
		{
			// Null and database null both clear the content by setting the rich text to null.
			if(val == null || System.DBNull.Value.Equals(val))
			{
				RTF = null;
				return;
			}

			// Only string values are checked for a leading html tag, with case and leading white
			// space ignored.
			string s = val as string;
			if(s != null)
			{
				s = s.TrimStart().ToLower(System.Globalization.CultureInfo.InvariantCulture);
				if(s.StartsWith("<html>"))
				{
					Html = val.ToString();
					return;
				}
			}

			string txt = val.ToString().Trim();

			// Any value that starts with a brace after trimming is loaded as rich text; anything
			// else is loaded as plain text.
			if(txt.StartsWith("{"))	// and it is really simpler to test only leading '{'
			{
				RTF = val.ToString();
				return;
			}

			Text = val.ToString();
		}

		void IDesignableControl.QuickSave(System.IO.BinaryWriter binWriter)
		{
			//base props
			base.WriteBinary(binWriter);

			//data
			uint propsMask = (uint)0;
			binWriter.Write(propsMask);

			binWriter.Write(this._lastClientID);

			// Only the first save under an identity stores a clone, so later edits under the same
			// identity do not replace the stored copy.
			if(!_versions.Contains(_lastClientID))
				_versions[_lastClientID] = _editControl.Clone();
		}

		void IDesignableControl.QuickLoad(System.IO.BinaryReader binReader)
		{			
			//base props
			base.ReadBinary(binReader);			

			//data
			binReader.ReadUInt32();

			_lastClientID = binReader.ReadInt32();

			// A missing entry keeps the current document, so loading an identity that was never
			// saved leaves the content unchanged.
			if(_versions[_lastClientID] != null)
				_editControl = (TableRendering.TextDocument)_versions[_lastClientID];
		}
		[DescriptionAttribute("Internal use only")]
		public object DesignTarget 
		{
			set
			{
				designTarget = value as DataDynamics.ActiveReports.Design.IRichEditDesignTarget;			
			}
		}
		#endregion
	}

}
