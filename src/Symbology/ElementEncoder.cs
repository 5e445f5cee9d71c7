/*
 * Collects barcode elements decoded from digit strings: bar or space widths, on/off flags and
 * small value digits. It also keeps a separate text buffer. Each Add method appends to one shared
 * ordered list and returns false at the first character it rejects, keeping the elements it
 * already added from that string. Callers read the list back by index. Text is appended only while
 * the encoder is enabled and not locked.
 */
using System.Text;
using System.Collections;

namespace Symbology
{
	internal class ElementEncoder
	{
		/// <summary>
		/// Only the fields that match Kind carry meaning: Width and IsBar for Width elements, Flag
		/// for Flag elements and Digit for Value elements.
		/// </summary>
		public struct Element
		{
			private ElementKind _kind;
			
			private int _width;
			
			private bool _isBar;
			
			private bool _flag;
			
			private int _digit;
			
			public ElementKind Kind
			{
				get
				{
					return this._kind;
				}
				set
				{
					this._kind = value;
				}
			}
			
			public int Width
			{
				get
				{
					return this._width;
				}
				set
				{
					this._width = value;
				}
			}
			
			public bool IsBar
			{
				get
				{
					return this._isBar;
				}
				set
				{
					this._isBar = value;
				}
			}
			
			public bool Flag
			{
				get
				{
					return this._flag;
				}
				set
				{
					this._flag = value;
				}
			}
			
			public int Digit
			{
				get
				{
					return this._digit;
				}
				set
				{
					this._digit = value;
				}
			}
		}

		public enum ElementKind
		{
			Width,
			Flag,
			Value
		}

		private bool _locked;
		
		private bool _enabled;

		private ArrayList _elements = new ArrayList();

		private StringBuilder _text = new StringBuilder();

		public ElementEncoder()
		{
			this._locked = false;
			this._enabled = true;
		}

		
		public string GetText()
		{
			return this._text.ToString();
		}

		
		/// <summary>
		/// Each digit holds a width and a bar flag: '0'-'3' give spaces of width 0-3, '4'-'8' give
		/// bars of width 0-4. E.g. "27" adds a space of width 2 and a bar of width 3.
		/// </summary>
		public bool AddWidthDigits(string data505)
		{
			int num = 0;
			int num2 = 0;
			for (int i = 0; i < data505.Length; i++)
			{
				char chr = data505[i];
				switch (chr)
				{
					case '0':
					case '1':
					case '2':
					case '3':
					{
						num = chr - '0';
						num2 = 0;
						break;
					}
					case '4':
					{
						num = 0;
						num2 = 1;
						break;
					}
					case '5':
					case '6':
					case '7':
					case '8':
					{
						num = chr - '4';
						num2 = 1;
						break;
					}
					default:
					{
						return false;
					}
				}
				Element element = new Element();
				element.Kind = ElementKind.Width;
				element.Width = num;
				element.IsBar = (num2 != 0);
				this._elements.Add(element);
			}
			return true;
		}

		
		/// <summary>
		/// Widths are given by '1'-'4', stored as 0-3, and bars and spaces alternate. The first
		/// element is a bar when the list holds an even number of elements and a space when it
		/// holds an odd number, so the pattern continues from earlier elements. E.g. on an empty
		/// list "213" adds a bar of width 1, a space of width 0 and a bar of width 2.
		/// </summary>
		public bool AddAlternatingDigits(string data93)
		{
			int num = 0;
			int num2 = 0;
			int num3;
			if ((this._elements.Count & 1) != 0)
			{
				num3 = 0;
			}
			else
			{
				num3 = 1;
			}
			num2 = num3;
			for (int i = 0; i < data93.Length; i++)
			{
				char chr = data93[i];
				switch (chr)
				{
					case '1':
					case '2':
					case '3':
					case '4':
					{
						num = chr - '1';
						break;
					}
					default:
					{
						return false;
					}
				}
				Element element = new Element();
				element.Kind = ElementKind.Width;
				element.Width = num;
				element.IsBar = (num2 != 0);
				this._elements.Add(element);
				num2 ^= 1;
			}
			return true;
		}

		
		public bool AddFlags(string dataS2)
		{
			{
				for (int i = 0; i < dataS2.Length; i++)
				{
					Element element = new Element();
					element.Kind = ElementKind.Flag;
					char chr = dataS2[i];
					switch (chr)
					{
						case '0':
						{
							element.Flag = false;
							break;
						}
						case '1':
						{
							element.Flag = true;
							break;
						}
						default:
						{
							return false;
						}
					}
					this._elements.Add(element);
				}
				return true;
			}
		}

		
		/// <summary>
		/// Accepts only '0'-'3', stored as Digit 0-3.
		/// </summary>
		public bool AddValueDigits(string dataS4)
		{
			{
				for (int i = 0; i < dataS4.Length; i++)
				{
					Element element = new Element();
					element.Kind = ElementKind.Value;
					char chr = dataS4[i];
					switch (chr)
					{
						case '0':
						case '1':
						case '2':
						case '3':
						{
							element.Digit = chr - '0';
							break;
						}
						default:
						{
							return false;
						}
					}
					this._elements.Add(element);
				}
				return true;
			}
		}

		
		public int GetElementCount()
		{
			return this._elements.Count;
		}

		
		public Element GetElement(int index)
		{
			// Elements are structs, so the returned value is a copy, and changing it leaves the
			// stored element unchanged.
			return (Element)this._elements[index];
		}

		
		public void AppendChar(char ch)
		{
			if ((!this._locked && this._enabled))
			{
				this._text.Append(ch);
			}
		}

		
		/// <summary>
		/// Returns the previous lock state so a caller can restore it after a locked section.
		/// </summary>
		public bool SwapLock(bool bLock)
		{
			bool result = this._locked;
			this._locked = bLock;
			return result;
		}

		
		public void SetEnabled(bool bEnable)
		{
			this._enabled = bEnable;
		}
	}
}
