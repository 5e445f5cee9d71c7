namespace DataDynamics.EvviRio.Decoder.Sgml
{
    /// <summary>
    /// The numbering runs from 0 to 10 without gaps.
    /// </summary>
    internal enum SgmlCode
    {
        Code0 = 0,
        Code1 = 1,
        Code2 = 2,
        Code3 = 3,
        Code4 = 4,
        Code5 = 5,
        Code6 = 6,
        Code7 = 7,
        Code8 = 8,
        Code9 = 9,
        Code10 = 10
    }

    /// <summary>
    /// Defines how an attribute's presence is declared
    /// </summary>
    public enum AttributePresence
    {
        /// <summary>
        /// These are the four keywords by which an SGML attribute definition declares a default
        /// value.
        /// </summary>
        DEFAULT = 0,
        FIXED = 1,
        REQUIRED = 2,
        IMPLIED = 3
    }

    /// <summary>
    /// Defines the declared type of an attribute
    /// </summary>
    public enum AttributeType
    {
        /// <summary>
        /// DEFAULT is 0 and is not an SGML declared-value keyword; the rest follow the SGML
        /// declared-value keywords, ending with ENUMERATION for a list of allowed names.
        /// </summary>
        DEFAULT = 0,
        CDATA = 1,
        ENTITY = 2,
        ENTITIES = 3,
        ID = 4,
        IDREF = 5,
        IDREFS = 6,
        NAME = 7,
        NAMES = 8,
        NMTOKEN = 9,
        NMTOKENS = 10,
        NUMBER = 11,
        NUMBERS = 12,
        NUTOKEN = 13,
        NUTOKENS = 14,
        NOTATION = 15,
        ENUMERATION = 16
    }

    /// <summary>
    /// Defines the declared content of an element
    /// </summary>
    public enum DeclaredContent
    {
        /// <summary>
        /// Default is 0 and stands for no keyword; the other members are the SGML declared-content
        /// keywords.
        /// </summary>
        Default = 0,
        CDATA = 1,
        RCDATA = 2,
        EMPTY = 3
    }

    /// <summary>
    /// Defines the type of a content model group
    /// </summary>
    public enum GroupType
    {
        /// <summary>
        /// And, Or and Sequence stand for the SGML group connectors &amp;, | and ,.
        /// </summary>
        None = 0,
        And = 1,
        Or = 2,
        Sequence = 3
    }

    /// <summary>
    /// Defines the type of a literal
    /// </summary>
    public enum LiteralType
    {
        CDATA = 0,
        SDATA = 1,
        PI = 2
    }

    /// <summary>
    /// Defines how often an item may occur
    /// </summary>
    public enum Occurrence
    {
        /// <summary>
        /// The members stand for the SGML occurrence indicators: none, ?, * and +.
        /// </summary>
        Required = 0,
        Optional = 1,
        ZeroOrMore = 2,
        OneOrMore = 3
    }
}
