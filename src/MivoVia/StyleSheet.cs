using System;
using System.Collections;

namespace MivoVia
{
	/// <summary>
	///   A collection holds a number of StyleSheetRule objects.
	/// </summary>
	public class StyleSheet : IDisposable,IList
	{
		/// <summary>
		///   Just initialize the internal Hashtable for quick access to style sheet rules in this collection.
		/// </summary>
		private Hashtable rules = new  Hashtable ( new  CaseInsensitiveHashCodeProvider ( ) , new  CaseInsensitiveComparer ( ) ) ;

        /// <summary>
        ///   Just initialize the internal ArrayList class to store and array list of current styles
        ///   </summary>
        private ArrayList m_Styles = new ArrayList();

        /// <summary>
        /// Rules live in two stores: m_Styles keeps insertion order and backs indexing, Count,
        /// CopyTo and enumeration, while rules maps class names to rules, ignoring case.
        /// Add(string, string), Add(object), RemoveRule and Clear update both stores.
        /// </summary>
        public StyleSheet ( )
		{
		}

        /// <summary>
        ///   Adds styles for a general purpose style sheet to the collection.
        ///   </summary>
        ///   <param name="CreateDefault">
        ///   if true, Add Normal, Heading 1, Heading 2, Heading 3 styles to the collection,
        ///   otherwise creates nothing.
        ///   </param>
		public StyleSheet ( bool CreateDefault )
		{
			// When false the sheet starts empty, just as with the parameterless constructor.
			if ( CreateDefault )
				AddDefaultStyles ( ) ;
		}

        /// <summary>
        ///   Adds Normal, Heading 1, Heading 2, Heading 3 styles to the collection.
        ///   </summary>
        private void AddDefaultStyles()
        {
            // Normal is created first and sets every font field plus both colours, because the
            // headings below name it as parent and read from it any value they leave unset.
            // GetRuleByClassName(null) also looks it up by this exact name.
            StyleSheetRule InitialPropertyValueRule = Add("Normal", "");
            InitialPropertyValueRule.FontFamily = "Arial";
            InitialPropertyValueRule.FontStyle = ddFontStyleTypes.Normal;
            InitialPropertyValueRule.TextDecoration = ddTextDecorationTypes.None;
            InitialPropertyValueRule.FontWeight = ddFontWeightTypes.Normal;
            InitialPropertyValueRule.FontSize = 10;
            InitialPropertyValueRule.BackColor = System.Drawing.Color.Transparent;
            InitialPropertyValueRule.ForeColor = System.Drawing.Color.Black;

            // Heading1 sets only size and weight. Family, style, decoration and colours come from
            // Normal, so its font resolves to Arial 16pt Bold.
            StyleSheetRule a = Add("Heading1", "");
            a.ParentStyleSheetRule = InitialPropertyValueRule;
            a.FontSize = 16;
            a.FontWeight = ddFontWeightTypes.Bold;

            // Heading2 also overrides family and style, giving Times New Roman 14pt Bold Italic
            // with Normal's black fore colour.
            a = Add("Heading2", "");
            a.ParentStyleSheetRule = InitialPropertyValueRule;
            a.FontFamily = "Times New Roman";
            a.FontSize = 14;
            a.FontWeight = ddFontWeightTypes.Bold;
            a.FontStyle = ddFontStyleTypes.Italic;

            a = Add("Heading3", "");
            a.ParentStyleSheetRule = InitialPropertyValueRule;
            a.FontSize = 13;
            a.FontWeight = ddFontWeightTypes.Bold;
        }

        /// <summary>
        ///   Adds the specified class and style to the collection.
        ///   </summary>
        ///   <param name="className">
        ///   name of the class.
        ///   </param>
        ///   <param name="cssText">
        ///   declaration block for style rule.
        ///   </param>
        ///   <returns>
        ///   StyleSheetRule object that just created.
        ///   </returns>
        /// <remarks>
        ///   cssText shouldn't contain selector and brackets is ' { ' and ' } '
        ///   ( i.e.: cssText = " Font-Family:Verdana;Font-Size:24px; " )
        ///        </remarks>
        public StyleSheetRule Add ( string className , string cssText )
		{
			// A null className throws NullReferenceException from Trim. Empty and whitespace-only
			// names are rejected here.
			if ( string.Empty == className.Trim ( ) )
				throw new ArgumentException ( Localization2.ResourceStrings.GetLocalizedString ( "CSSException10" , "A className must be specified!" ) , Localization2.ResourceStrings.GetLocalizedString ( "CSSException11" , "className" ) ) ;
			// A null cssText is accepted and yields a rule with an empty declaration.
			if ( cssText != null )
			{
				if ( -1 != cssText.IndexOf ( '{' ) )
					throw new ArgumentException ( Localization2.ResourceStrings.GetLocalizedString ( "CSSException12" , "cssText must only be a declaration block, no selector or brackets ('{' or '}') can be present." ) , Localization2.ResourceStrings.GetLocalizedString ( "CSSException12" , "cssText" ) ) ;
				if ( -1 != cssText.IndexOf ( '}' ) )
					throw new ArgumentException ( Localization2.ResourceStrings.GetLocalizedString ( "CSSException12" , "cssText must only be a declaration block, no selector or brackets ('{' or '}') can be present." ) , Localization2.ResourceStrings.GetLocalizedString ( "CSSException12" , "cssText" ) ) ;
			}

            // The hashtable is filled before the list. A name already present, even one differing
            // only in case, makes Hashtable.Add throw ArgumentException, and the list is then left
            // untouched.
            StyleSheetRule rule = new StyleSheetRule(cssText, className, this);
			rules.Add ( className , rule ) ;
            m_Styles.Add(rule);

			return rule ;
		}

		/// <summary>
		///   Gets the number of rules in collection.
		///   </summary>
		public int Count
		{
			get { return m_Styles.Count ; }
		}

		/// <summary>
		///   Gets or sets the rule at the specified position.
		///   </summary>
		public StyleSheetRule this[int index]
		{
			get { return m_Styles[ index ] as StyleSheetRule; }
			set { ( ( IList ) this )[ index ] = value ; }
		}

        /// <summary>
        ///    Returns the rule whose class name is className, or the Normal rule if className is null.
        ///    </summary>
        public StyleSheetRule GetRuleByClassName(string className)
        {
            // Lookups ignore case. A name not in the sheet gives null, and so does null when no
            // Normal rule exists.
            if (className == null)
                return (StyleSheetRule)rules["Normal"];

            return (StyleSheetRule)rules[className];
        }

        /// <summary>
        ///    Remove collection item whose class name is className
        ///    </summary>
        public void RemoveRule(string className)
        {
            // The list entry is found through the hashtable, so this must run before the key is
            // removed. An unknown name changes neither store.
            m_Styles.Remove(rules[className]);
			
            rules.Remove(className);
        }

        /// <summary>
        ///   Clears collection.
        ///   </summary>
        public void Clear()
        {
            // Rules are dropped here without being disposed, so their cached fonts are not
            // released.
            this.rules.Clear();
            this.m_Styles.Clear();
        }

        #region IDisposable Members

        /// <summary>
        ///   Clears all arrays holds StyleSheetRules.
        ///   </summary>
        ///   <param name="disposing">
        ///   Is called from Dispose() method
        ///   </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (null != m_Styles)
                {
                    // Each rule's cached font is disposed. Rules reached again through the
                    // hashtable find their font already gone, and StyleSheetRule.Dispose allows
                    // that. Both stores end up null, so a second Dispose does nothing, while
                    // Count, indexing and enumeration on a disposed sheet throw
                    // NullReferenceException.
                    int n = m_Styles.Count;
                    for (int i = 0; i < n; i++)
                        ((IDisposable) m_Styles[i]).Dispose();

                    m_Styles.Clear();
                    m_Styles = null;
                }

                if (null != rules)
                {
                    foreach (StyleSheetRule ssr in rules.Values)
                        if (null != ssr)
                            ((IDisposable) ssr).Dispose();

                    rules.Clear();
                    rules = null;
                }
            }
        }
        /// <summary>
        ///   Just calls Dispose(bool).
        ///   </summary>
        public void Dispose()
        {
            Dispose( true ) ;
        }
        #endregion

        #region ICollection Members

        public bool IsSynchronized
        {
            get
            {
                return false ;
            }
        }

        /// <summary>
        ///   Copies the rules to an array.
        ///   </summary>
        public void CopyTo(System.Array array, int index)
        {
            m_Styles.CopyTo(array, index);
        }

        public object SyncRoot
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        ///   Just returns internal Enumerable object.
        ///   </summary>
        public IEnumerator GetEnumerator()
        {
            return m_Styles.GetEnumerator();
        }

        #endregion

        #region IList Members

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        object IList.this[int index]
        {
            get { return m_Styles[index]; }
            set
            {
                Unmap(m_Styles[index]);
                m_Styles[index] = value;
                StyleSheetRule rule = value as StyleSheetRule;
                if (null != rule)
                    rules[rule.ClassName] = rule;
            }
        }

        /// <summary>
        ///   Removes an item.
        ///   </summary>
        public void RemoveAt(int index)
        {
            object value = m_Styles[index];
            m_Styles.RemoveAt(index);
            Unmap(value);
        }

        /// <summary>
        ///   Inserts an item.
        ///   </summary>
        public void Insert(int index, object value)
        {
            StyleSheetRule rule = value as StyleSheetRule;
            if (null != rule)
            {
                rules.Add(rule.ClassName, rule);
                rule.ParentStyleSheet = this;
            }
            m_Styles.Insert(index, value);
        }

        /// <summary>
        ///   Removes an item.
        ///   </summary>
        public void Remove(object value)
        {
            m_Styles.Remove(value);
            Unmap(value);
        }

        /// <summary>
        ///   Drops the name entry of a rule when it still maps to that rule.
        ///   </summary>
        private void Unmap(object value)
        {
            StyleSheetRule rule = value as StyleSheetRule;
            if (null != rule && rules[rule.ClassName] == rule)
                rules.Remove(rule.ClassName);
        }

        /// <summary>
        ///   Is contains an item.
        ///   </summary>
        public bool Contains(object value)
        {
            return m_Styles.Contains(value);
        }

        public int IndexOf(object value)
        {
            return m_Styles.IndexOf(value);
        }


        public int Add(object value)
        {
            // Anything that is not a StyleSheetRule, including null, is ignored, and -1 is
            // returned instead of an index.
            StyleSheetRule rule = value as StyleSheetRule;
            if (null == rule)
                return -1;

            // This is set before the rule is stored, so a rule built with a parent style name can
            // resolve that parent from this sheet.
            rule.ParentStyleSheet = this;

            // An existing name, matched ignoring case, is replaced. The new rule takes the old
            // one's list position, and that index is returned. The old rule is not disposed.
            if (rules.ContainsKey(rule.ClassName))
            {//Override
                rules[rule.ClassName] = rule;
                bool ItemExists = false;
                int index = 0;
                foreach(StyleSheetRule rule2 in m_Styles)
                {
                    if(string.Compare(rule2.ClassName, rule.ClassName, true) == 0)
                    {
                        ItemExists = true;
                        break;
                    }
                    index++;
                }
                if(ItemExists)
                {
                    m_Styles[index] = rule;
                    return index;
                }
				return m_Styles.Add(rule);
            }
            rules.Add(rule.ClassName, rule);
            return m_Styles.Add(rule);
        }

        public bool IsFixedSize
        {
            get
            {
                return false;
            }
        }

        #endregion
    }
}
