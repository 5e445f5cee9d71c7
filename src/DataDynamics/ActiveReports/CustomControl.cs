/*
 * Hosts an arbitrary control type inside a report: it resolves a type from an assembly name and
 * type name, creates an instance, and paints that instance into report pages and onto the designer
 * surface. For a type derived from ARControl, the instance is created directly and Render and Draw
 * are forwarded to it. For any other type, a subclass adding a DDDrawToBitmap method is compiled
 * once per type, cached in a static cache, and the instance is parented to a Form so it can paint.
 * If the type cannot be resolved, both names are kept, written back on save, and tried again in
 * EndInit.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Xml;
using DataDynamics.ActiveReports.Design;
using DataDynamics.ActiveReports.Document;
using DataDynamics.ActiveReports.InternalC;

namespace DataDynamics.ActiveReports
{
	public sealed class CustomControl : ARControl, IPersistControl, IDesignableControl, ISupportInitialize
	{
		#region Fields

        /// <summary>
        /// True when the resolved type derives from ARControl; Render, Draw and InternalSizeChanged
        /// then treat the wrapped object as a report control instead of painting it as a WinForms
        /// control.
        /// </summary>
        private bool m_isARControl = false;
		/// <summary>
		/// controlCookie counts identities handed out by NewIdentity, and currentCookie is the one
		/// this instance now uses. m_cookieTable maps each cookie to the wrapped object so
		/// QuickLoad can restore the instance that QuickSave saw.
		/// </summary>
		private int controlCookie = 0;
		private int currentCookie = 0;
		private Hashtable m_cookieTable = new Hashtable();
		private ImageTypes m_imageType = ImageTypes.Metafile;
		private bool disposed = false;
		private Type m_type = null;
		private string m_typeAssemblyName = null;
		private string m_typeName=null;
		private object m_wrappedControl=null;
		private Form m_wrappedControlForm = null;
		private bool m_inInit = false;
		/// <summary>
		/// Static, so every CustomControl shares the compiled wrapper assemblies, and a type is
		/// compiled once for the whole process.
		/// </summary>
		private static AssemblyCache __compileEngine = new AssemblyCache();


		public CustomControl()
		{
		}
		#endregion Fields 

		#region Properties

		/// <summary>
		/// Setting a non-null type clears the stored names, because the resolved type takes over,
		/// and builds a new wrapped instance at once. Setting null only clears the field and leaves
		/// the wrapped instance and the names as they were.
		/// </summary>
		public Type Type
		{
			get
			{
				return m_type;
			}
			set
			{
				m_type = value;
				if (m_type == null)
					return;
				m_typeName = null;
				m_typeAssemblyName = null;
				CreateObject(m_type);
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string TypeName
		{
			get
			{
				return m_typeName;
			}
			set
			{
				if (m_typeName != value)
					m_typeName = value;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTypeName()
		{
			return m_type == null && m_typeName != null;
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string TypeAssemblyName
		{
			get
			{
				return m_typeAssemblyName;
			}
			set
			{
				if (m_typeAssemblyName != value)
					m_typeAssemblyName = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public bool ShouldSerializeTypeAssemblyName()
		{
			return m_type == null && m_typeAssemblyName != null;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("Data")]
		public Control Control
		{
			get
			{
				return m_wrappedControl as Control;
			}
		}

		[DefaultValue(typeof(ImageTypes), "Metafile")]
		public ImageTypes ImageType
		{
			get
			{
				return m_imageType;
			}
			set
			{
				if (m_imageType != value)
					m_imageType = value;
			}
		}

		#endregion Properties

		#region Methods

		// ISupportInitialize
		public void BeginInit()
		{
			m_inInit = false;
		}

		// IPersistControl
		bool IPersistControl.ReadXml(XmlNode controlNode)
		{
			// Every return path below calls OnComponentChanged to match this OnComponentChanging,
			// so the designer sees a finished change even when reading fails.
			System.ComponentModel.Design.IComponentChangeService changeService = null;
			if (this.Site != null)
			{
				changeService = this.Site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) as IComponentChangeService;
			}			
			if (changeService != null)
			{
				changeService.OnComponentChanging(this, null);
			}
			if (!ReadXmlAttributes(controlNode))
			{
				if (changeService != null)
					changeService.OnComponentChanged(this, null, null, null);
				return false;
			}
			// ControlType and Assembly are both required; without either one the read fails with
			// false.
			string ctrlType = null;
			XmlAttributeReader.jnl(controlNode, "ControlType", ref ctrlType);
			if (ctrlType == null)
			{
				if (changeService != null)
					changeService.OnComponentChanged(this, null, null, null);				
				return false;
			}
			string ctrlAsm = null;			
			XmlAttributeReader.jnl(controlNode, "Assembly", ref ctrlAsm);
			if (ctrlAsm == null)
			{
				if (changeService != null)
					changeService.OnComponentChanged(this, null, null, null);				
				return false;
			}

			System.Reflection.Assembly asm = null;
			string partialAsmName = null;
			string publicToken = null;
			string version = null;
			Object asmobjectforWindow = null;
	
			// A designer site gets the first chance to supply the assembly, either as a file path
			// to load or as an Assembly object.
			if (this.Site != null && this.Site.Container is IARControlSite)
			{
				IARControlSite controlSite = this.Site.Container as IARControlSite;
				if (controlSite != null)
				{
					ParseAssemblyName(ctrlAsm, out partialAsmName, out version, out publicToken);
					object assemblyObj = controlSite.LoadDTAssembly(ctrlAsm, partialAsmName, version, publicToken);
					if (assemblyObj is string)
					{
						string dllPath = (string)assemblyObj;
						asm = System.Reflection.Assembly.LoadFrom(dllPath);
					}
					else
					{
						asm = (Assembly) assemblyObj;
					}
					if (asm != null)
					{
						asmobjectforWindow = asm.CreateInstance(ctrlType);
					}
				}
			}
			if (asmobjectforWindow == null)
			{				
				try
				{
					System.Reflection.Assembly exeAssembly = System.Reflection.Assembly.GetExecutingAssembly();
					asm = System.Reflection.Assembly.Load(ctrlAsm);
					asmobjectforWindow = asm.CreateInstance(ctrlType);
				}
				catch(Exception e)
				{				
					System.Console.Write(e.ToString());
					try
					{
						asm= System.AppDomain.CurrentDomain.Load(ctrlAsm);
						asmobjectforWindow = asm.CreateInstance(ctrlType);
					}
					catch(Exception e2)
					{
						System.Console.Write(e2.ToString());
						try
						{
							asm = System.Reflection.Assembly.LoadWithPartialName(ctrlAsm);
							asmobjectforWindow = asm.CreateInstance(ctrlType);
						}
						catch(Exception e3)
						{
							System.Console.Write(e3.ToString());
							try
							{
								System.Reflection.Assembly.CreateQualifiedName(partialAsmName,ctrlType);
								Process curproc = Process.GetCurrentProcess();
								System.Reflection.AssemblyName assemName = new System.Reflection.AssemblyName();
								assemName.Name = partialAsmName;						
								assemName.Version = new Version(0,0,0,0);									
								assemName.CodeBase = Application.StartupPath;
								AppDomain appDomain = System.AppDomain.CurrentDomain;
								string curDir = System.IO.Directory.GetCurrentDirectory();
								string startKey = null;
								// ParseAssemblyName upper-cases the token, so a written "null"
								// token reaches this test as "NULL" and is left out of the rebuilt
								// name.
								if (publicToken!=null && "NULL"!=publicToken)
								{
									startKey = publicToken;
								}
								string assemName1 = partialAsmName+ ", Version=" + "0.0.0.0" + ", Culture=" + "neutral" + ", PublicKeyToken=" + startKey;
								System.Reflection.Assembly zedgA = null;
								zedgA = System.Reflection.Assembly.Load("ZedGraph, Version=" + "0.0.0.0");
								zedgA = System.Reflection.Assembly.Load(assemName1);
								asmobjectforWindow = zedgA.CreateInstance(ctrlType);
							}
							catch(Exception e4)
							{
								System.Console.Write(e4.ToString());
							}
						}
					}
				}						
			}	
			int imgType = 0;
			XmlAttributeReader.jnn(controlNode, "ImageType", ref imgType);
			m_imageType = (ImageTypes)imgType;
			// With no instance the read still succeeds. The names are stored so that WriteXml
			// writes them back unchanged and EndInit can retry the load.
			if (asmobjectforWindow == null)
			{
				m_typeAssemblyName = ctrlAsm;
				m_typeName = ctrlType;				
				if (changeService != null)
					changeService.OnComponentChanged(this, null, null, null);				
				return true;
			}
			m_typeAssemblyName = null;
			m_typeName = null;

			// The instance made here only supplies its Type; CreateObject then builds the instance
			// that is actually wrapped.
			m_type = asmobjectforWindow.GetType();
			if (m_type!=null)
			{				
				CreateObject(m_type);
			}

			if (changeService != null)
				changeService.OnComponentChanged(this, null, null, null);	
			return true;
		}


		// IPersistControl
		bool IPersistControl.WriteXml(XmlElement controlNode)
		{
			// Writes the same attribute names that ReadXml reads back, so a saved control
			// round-trips.
			XmlAttributeWriter.ila(controlNode, "Type", "AR.CustomControl");
			if (!WriteXmlAttributes(controlNode))
				return false;

			XmlAttributeWriter.ilg(controlNode, location, size);
			// Stored names take priority, because they are set only while the type is unresolved.
			// Otherwise the resolved type's full name and assembly full name are written.
			if (m_typeName!=null)
				XmlAttributeWriter.ila(controlNode, "ControlType", m_typeName);
			else if (m_type!=null)
				XmlAttributeWriter.ila(controlNode, "ControlType", m_type.FullName);
			if (m_typeAssemblyName!=null)
				XmlAttributeWriter.ila(controlNode, "Assembly", m_typeAssemblyName);
			else if (m_type!=null)
				XmlAttributeWriter.ila(controlNode, "Assembly", m_type.Assembly.FullName);
			XmlAttributeWriter.ilb(controlNode, "ImageType", (int)m_imageType);
			return true;
		}

		protected override void Dispose(bool disposing)
		{
			// The disposed flag makes repeated Dispose calls do nothing after the first one.
			if( !this.disposed )
			{
				if( disposing )
				{					
					if (m_wrappedControl!=null)
					{
						if (m_wrappedControl is IDisposable)
						{							
							(m_wrappedControl as IDisposable).Dispose();
							m_wrappedControl = null;							
						}
						if(__compileEngine != null)
							__compileEngine.Dispose();
					}
				}
				base.Dispose( disposing );				
				this.disposed = true;
			}
		}

		// ISupportInitialize
		public void EndInit()
		{
			m_inInit = true;
			// Only a control whose names were read but whose type is still unresolved is loaded
			// here. The same chain of four loads is used as in ReadXml, but the last failure is
			// rethrown instead of being written to the console.
			if (m_type == null && m_typeAssemblyName!=null && m_typeName!=null)
			{
				object asmobjectforWindow = null;
				string assemblyInstanceName = null;
				string assemblyPublicToken = null;				
				string longAssmeblyname = m_typeAssemblyName;
				string version = null;
				ParseAssemblyName(longAssmeblyname, out assemblyInstanceName, out version, out assemblyPublicToken);				
				try
				{
					System.Reflection.Assembly exeAssembly = System.Reflection.Assembly.GetExecutingAssembly();
					System.Reflection.Assembly asm = System.Reflection.Assembly.Load(m_typeAssemblyName);				
					asmobjectforWindow = asm.CreateInstance(m_typeName);
				}
				catch(Exception)
				{				
					try
					{
						System.Reflection.Assembly asm = System.AppDomain.CurrentDomain.Load(m_typeAssemblyName);
						asmobjectforWindow = asm.CreateInstance(m_typeName);
					}
					catch(Exception)
					{						
						try
						{
							System.Reflection.Assembly asm = System.Reflection.Assembly.LoadWithPartialName(m_typeAssemblyName);							
							asmobjectforWindow = asm.CreateInstance(m_typeName);
						}
						catch(Exception)
						{							
							try
							{
								System.Reflection.Assembly.CreateQualifiedName(assemblyInstanceName, m_typeName);
								Process curproc = Process.GetCurrentProcess();
								System.Reflection.AssemblyName assemName = new System.Reflection.AssemblyName();
								assemName.Name = assemblyInstanceName;						
								assemName.Version = new Version(0,0,0,0);									
								assemName.CodeBase = Application.StartupPath;
								AppDomain appDomain = System.AppDomain.CurrentDomain;
								string curDir = System.IO.Directory.GetCurrentDirectory();
								string startKey = null;
								if (assemblyPublicToken!=null && "NULL"!=assemblyPublicToken)
								{
									startKey = assemblyPublicToken;
								}
								string qualifiedName = assemblyInstanceName+ ", Version=" + "0.0.0.0" + ", Culture=" + "neutral" + ", PublicKeyToken=" + startKey;								
								System.Reflection.Assembly zedgA = System.Reflection.Assembly.Load(qualifiedName);								
								asmobjectforWindow = zedgA.CreateInstance(m_typeName);
							}
							catch(Exception ex)
							{								
								throw ex;
							}												
						}
					}
				}							
				if (asmobjectforWindow!=null)
				{
					m_type = asmobjectforWindow.GetType();
					if (m_type!=null)
					{
						CreateObject(m_type);
					}
				}
			}
		}

		// IDesignableControl
		void IDesignableControl.NewIdentity(int cookie)
		{
			// The first call only assigns cookie 1. Each later call drops the current instance and
			// builds a fresh one from m_type, so a copied control does not share its wrapped
			// object. Example: the calls give cookies 1, 2, 3, with a new instance on the second
			// and third.
			if (controlCookie != 0)
			{
				m_wrappedControl = null;
				if (m_type != null)
				{
					CreateObject(m_type);
				}
			}
			controlCookie++;
			currentCookie = controlCookie;
		}

		void IDesignableControl.QuickSave(System.IO.BinaryWriter writer)
		{
			// The cookie goes into the stream and the live instance goes into the table, keyed by
			// that cookie. An existing entry is kept, so the first object stored for a cookie
			// wins.
			writer.Write(currentCookie);
			if (!m_cookieTable.Contains(currentCookie))
			{
				m_cookieTable[currentCookie] = m_wrappedControl;
			}
			writer.Write((int)m_imageType);
		}

		void IDesignableControl.QuickLoad(System.IO.BinaryReader reader)
		{
			// Reads in the same order QuickSave wrote: cookie, then image type. The wrapped object
			// is taken from the table, so a cookie that was never saved leaves it null.
			currentCookie = reader.ReadInt32();
			m_wrappedControl = m_cookieTable[currentCookie];
			m_imageType = (ImageTypes)reader.ReadInt32();
		}

		void IDesignableControl.Render(GraphicsCache cache, Page page, PointF pageOffset, float startPos, float endPos)
		{
			// The report size is scaled to a pixel size for the image; the wrapped control in
			// ActivateObject is sized with the same factors.
			Size imageSize = new Size((int)(this.Size.Width * ActiveReport3.ScaleFactors.ikh), (int)(this.Size.Height * ActiveReport3.ScaleFactors.iki));
			Rectangle bounds = new Rectangle(0, 0, imageSize.Width, imageSize.Height);
			page.ControlInfoBegin(ControlType.CustomControl, Name, new RectangleF(location.X + pageOffset.X, location.Y + pageOffset.Y, Size.Width, Size.Height));
			// A wrapped ARControl renders itself after page.ControlInfoBegin has been called for
			// this control.
			if (m_isARControl)
			{
				((IDesignableControl)m_wrappedControl).Render(cache, page, pageOffset, startPos, endPos);
				return;
			}
			if (m_wrappedControl == null)
				return;

			Graphics screen = Graphics.FromHwnd(IntPtr.Zero);
			GraphicsState state = screen.Save();
			Image image = null;
			switch (m_imageType)
			{
				// A metafile is made against the screen device context with a pixel frame. PNG
				// uses a bitmap, and other values leave the image null.
				case ImageTypes.Metafile:
					IntPtr hdc = screen.GetHdc();
					image = new Metafile(hdc, bounds, MetafileFrameUnit.Pixel);
					screen.ReleaseHdc(hdc);
					break;
				case ImageTypes.PNG:
					image = new Bitmap(imageSize.Width, imageSize.Height);
					break;
			}
			PaintWrappedControl(image, bounds);

			RectangleF target = new RectangleF(location.X, location.Y, this.Size.Width, this.Size.Height);
			target.Offset(pageOffset);
			// SaveClip and RestoreClip stay paired through the clipped flag. The image is always
			// drawn at full size, and only the clip selects the slice between startPos and endPos.
			bool clipped = false;
			if (startPos > 0f)
			{
				page.SaveClip();
				// The offset and the later subtraction cancel, so the image keeps its place while
				// the clip starts startPos lower. Example: height 2, startPos 0.5, endPos 1.5
				// clips from Y+0.5 with height 1.
				target.Offset(0f, startPos);
				page.IntersectClip(target.X, target.Y, target.Width, endPos - startPos);
				target.Y -= startPos;
				clipped = true;
			}
			else if (endPos < this.Size.Height)
			{
				page.SaveClip();
				page.IntersectClip(target.X, target.Y, target.Width, endPos - startPos);
				clipped = true;
			}
			page.DrawImage(image, target.X, target.Y, target.Width, target.Height);
			if (clipped)
			{
				page.RestoreClip();
			}
			screen.Restore(state);
			screen.Dispose();
		}

		void IDesignableControl.Draw(IARControlSite controlSite, GraphicsCache cache, PointF offsetP)
		{
			if (m_isARControl)
			{
				((IDesignableControl)m_wrappedControl).Draw(controlSite, cache, offsetP);
				return;
			}
			if (m_wrappedControl == null)
				return;

			// The designer always uses a bitmap, whatever ImageType says. It is placed at the
			// control's location plus offsetP, scaled to pixels with the same factors as the size.
			Size imageSize = new Size((int)(this.Size.Width * ActiveReport3.ScaleFactors.ikh), (int)(this.Size.Height * ActiveReport3.ScaleFactors.iki));
			Rectangle bounds = new Rectangle(0, 0, imageSize.Width, imageSize.Height);
			Image image = new Bitmap(imageSize.Width, imageSize.Height);
			PaintWrappedControl(image, bounds);
			bounds.Offset((int)((offsetP.X + Location.X) * ActiveReport3.ScaleFactors.ikh), (int)((Location.Y + offsetP.Y) * ActiveReport3.ScaleFactors.iki));
			cache.Graphics.DrawImage(image, bounds);
		}

		private void PaintWrappedControl(Image image, Rectangle bounds)
		{
			try
			{
				// The base type is checked because a non-report control is wrapped by the
				// generated subclass, so its base type is the user's own type.
				string baseTypeName = m_wrappedControl.GetType().BaseType.ToString();
				MethodInfo paintMethod;
				switch (baseTypeName)
				{
					// For these chart base types, a public Paint method is called with a Graphics,
					// the bounds and a style value. The style's enum type is read from the
					// method's third parameter and parsed by name without regard to case.
					case "SoftwareFX.ChartFX.Chart":
					case "SoftwareFX.ChartFX.Lite.Chart":
					case "ChartFX.WinForms.Chart":
						Graphics chartGraphics = Graphics.FromImage(image);
						paintMethod = m_wrappedControl.GetType().GetMethod("Paint");
						if (paintMethod != null)
						{
							Type paintStyleType = paintMethod.GetParameters()[2].ParameterType;
							string paintStyle = "Normal";
							if (baseTypeName.CompareTo("ChartFX.WinForms.Chart") == 0)
							{
								paintStyle = "Metafile";
							}
							object style = Enum.Parse(paintStyleType, paintStyle, true);
							paintMethod.Invoke(m_wrappedControl, new object[] { chartGraphics, bounds, style });
						}
						chartGraphics.Dispose();
						break;
					default:
						// Any other type uses the DDDrawToBitmap method that CreateObject
						// generates.
						paintMethod = m_wrappedControl.GetType().GetMethod("DDDrawToBitmap");
						if (paintMethod != null)
						{
							paintMethod.Invoke(m_wrappedControl, new object[] { image, bounds });
						}
						break;
				}
			}
			catch (Exception)
			{
			}
		}

		private void ParseAssemblyName(string asmName, out string name, out string version, out string publickey)
		{
			// Parts that are not found stay empty strings. The name part is not trimmed, and the
			// token is looked for only when a comma follows the version.
			name = "";
			version = "";
			publickey = "";
			int pos = asmName.IndexOf(",");
			if (pos == -1)
			{
				name = asmName;
				return;
			}
			name = asmName.Substring(0, pos);
			string rest = asmName.Substring(pos + 1);
			pos = rest.IndexOf("Version");
			if (pos == -1)
				return;
			// The 7 and 14 skip the words "Version" and "PublicKeyToken". The value starts after
			// the next "=" and ends at the next comma.
			version = rest.Substring(pos + 7);
			pos = version.IndexOf("=");
			version = version.Substring(pos + 1);
			pos = version.IndexOf(",");
			if (pos == -1)
			{
				version = version.Trim();
				return;
			}
			version = version.Substring(0, pos).Trim();
			pos = rest.IndexOf("PublicKeyToken");
			if (pos == -1)
				return;
			publickey = rest.Substring(pos + 14);
			pos = publickey.IndexOf("=");
			publickey = publickey.Substring(pos + 1);
			pos = publickey.IndexOf(",");
			if (pos != -1)
			{
				publickey = publickey.Substring(0, pos);
			}
			publickey = publickey.Trim().ToUpper(CultureInfo.InvariantCulture);
		}

		private void CreateObject(Type type)
		{
            // Report controls need no wrapper; they are created directly, and Render and Draw
            // delegate to them.
            if (type.IsSubclassOf(typeof(ARControl)))
            {
                this.m_isARControl = true;

                m_wrappedControl = Activator.CreateInstance(type);
                ActivateObject(true);
                return;
            }
            this.m_isARControl = false;

            if (type == null)
            {
                throw new ArgumentException(string.Format("Custom control class cannot create a null type."));
            }
            // Sealed types are rejected because the wrapper has to derive from the type.
            if (type.IsSealed)
            {
                string typeName = type.FullName;
                throw new System.ArgumentException(string.Format("Custom control class {0} is sealed, cannot be used in this context.", typeName));
            }

            string wrapperName = "AC" + type.Name;

            Assembly asm = null;
            //check compile engine, if not exist in the engine, create one and add it to the engine... 
            asm = __compileEngine.FindAssembly(type);
            if (asm == null)
            {
                Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider();

                System.CodeDom.Compiler.ICodeCompiler compiler = provider.CreateCompiler();
                System.CodeDom.Compiler.CompilerParameters param = new System.CodeDom.Compiler.CompilerParameters();

                // The compiler references the type's own assembly. Each assembly it references is
                // taken from the same folder if present there, else from the location of a loaded
                // copy, else by bare file name.
                param.ReferencedAssemblies.Add(type.Assembly.Location);

                string path = System.IO.Path.GetDirectoryName(type.Assembly.Location);
                foreach (System.Reflection.AssemblyName referencedAssemblyName in type.Assembly.GetReferencedAssemblies())
                {
                    string dllname = referencedAssemblyName.Name + ".dll";
                    if (System.IO.File.Exists(path + System.IO.Path.DirectorySeparatorChar + dllname))
                    {
                        param.ReferencedAssemblies.Add(path + System.IO.Path.DirectorySeparatorChar + dllname);
                    }
                    else
                    {
                        Assembly tempAsm = null;
                        try
                        {
                            tempAsm = System.Reflection.Assembly.Load(referencedAssemblyName.FullName);
                        }
                        catch (Exception)
                        {
                        }
                        if (tempAsm != null)
                        {
                            param.ReferencedAssemblies.Add(tempAsm.Location);
                        }
                        else
                        {
                            param.ReferencedAssemblies.Add(dllname);
                        }
                    }
                }
                System.Text.StringBuilder code = new System.Text.StringBuilder();
                code.Append("using System;\r\n");
                code.Append("using System.Drawing;\r\n");	//for Paint
                code.Append("using System.Windows.Forms;\r\n");	//for Controls
                code.Append("using System.Runtime.InteropServices;\r\n");	//for DLLImport
                // The generated class is named "AC" plus the type's name and derives from the
                // type. Its DDDrawToBitmap paints the background and foreground, then sends a
                // print message so child and non-client areas are drawn too.
                code.Append("namespace DataDynamics.DynamicControls {\r\n");
                code.AppendFormat("public class {0} : {1}\r\n",
                    wrapperName,
                    type.FullName);
                code.Append("{\r\n");

                code.Append("[DllImport(\"user32.dll\", CharSet=CharSet.Auto)]\r\n");
                code.Append("public static extern IntPtr SendMessage(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam);\r\n");

                code.Append("[DllImport(\"gdi32.dll\", CharSet=CharSet.Auto, SetLastError=true, ExactSpelling=true)]\r\n");
                code.Append("public static extern bool BitBlt(HandleRef hDC, int x, int y, int nWidth, int nHeight, HandleRef hSrcDC, int xSrc, int ySrc, int dwRop);\r\n");

                code.Append("[Flags]\r\n");
                code.Append("internal enum DrawingOptions\r\n");
                code.Append("{\r\n");
                code.Append("PRF_CHECKVISIBLE = 0x01,\r\n");
                code.Append("PRF_NONCLIENT = 0x02,\r\n");
                code.Append("PRF_CLIENT = 0x04,\r\n");
                code.Append("PRF_ERASEBKGND = 0x08,\r\n");
                code.Append("PRF_CHILDREN = 0x10,\r\n");
                code.Append("PRF_OWNED = 0x20\r\n");
                code.Append("}\r\n");

                code.Append("public void DDDrawToBitmap(Image bitmap, Rectangle targetBounds)\r\n");
                code.Append("{\r\n");
                code.Append("if (bitmap == null)\r\n");
                code.Append("{\r\n");
                code.Append("return;\r\n");
                code.Append("}\r\n");
                // Inside the generated code, a null image, a non-positive size or a negative
                // origin ends the call without drawing, and painting is limited to the smaller of
                // the control size and target size.
                code.Append("if (((targetBounds.Width <= 0) || (targetBounds.Height <= 0)) || ((targetBounds.X < 0) || (targetBounds.Y < 0)))\r\n");
                code.Append("{\r\n");
                code.Append("return;\r\n");
                code.Append("}\r\n");
                code.Append("if (!this.IsHandleCreated)\r\n");
                code.Append("{\r\n");
                code.Append("this.CreateControl();\r\n");
                code.Append("}\r\n");
                code.Append("int num1 = Math.Min(this.Width, targetBounds.Width);\r\n");
                code.Append("int num2 = Math.Min(this.Height, targetBounds.Height);\r\n");
                code.Append("using (Graphics graphics1 = Graphics.FromImage(bitmap))\r\n");
                code.Append("{\r\n");
                code.Append("Rectangle rcControl = new Rectangle(0,0,num1,num2);\r\n");
                code.Append("PaintEventArgs pe = new PaintEventArgs(graphics1,rcControl);\r\n");
                code.Append("OnPaintBackground(pe);\r\n");
                code.Append("OnPaint(pe);\r\n");
                code.Append("IntPtr ptr1 = graphics1.GetHdc();\r\n");
                code.Append("SendMessage(new HandleRef(this, this.Handle), 0x317, ptr1,(IntPtr)(DrawingOptions.PRF_CLIENT|DrawingOptions.PRF_CHILDREN|DrawingOptions.PRF_OWNED|DrawingOptions.PRF_NONCLIENT));\r\n");
                code.Append("graphics1.ReleaseHdc(ptr1);\r\n");
                code.Append("}\r\n");
                code.Append("}\r\n");
                code.Append("}\r\n");
                code.Append("}\r\n");
                string compileCode = code.ToString();
                System.CodeDom.Compiler.CompilerResults results;

                results = compiler.CompileAssemblyFromSource(param, compileCode);
                asm = results.CompiledAssembly;

                __compileEngine.CacheAssembly(asm, type);
            }

            try
            {
                // Created by the fixed namespace plus the wrapper name, which must match the
                // source generated above.
                m_wrappedControl = asm.CreateInstance("DataDynamics.DynamicControls." + wrapperName);
            }
            catch (Exception ex)
            {
                throw ex;
            }			
			ActivateObject(true);
		}

		private void ActivateObject(bool activate)
		{
			if (!activate)
				return;
			if (m_wrappedControl == null)
				return;
			if (!(m_wrappedControl is Control))
				return;
			if (m_wrappedControlForm == null)
			{
				// One Form per CustomControl is reused as the parent of each new instance; this
				// code never shows it.
				m_wrappedControlForm = new Form();
			}
			Control w = m_wrappedControl as Control;

			w.Parent = m_wrappedControlForm;
			w.Visible = true;
			w.Location = new Point(0, 0);
			// Placed at the origin and sized with the scale factors, so the control's painted area
			// matches the image bounds that Render and Draw use.
			w.Size = new Size((int)(this.Size.Width * ActiveReport3.ScaleFactors.ikh),
				(int)(this.Size.Height * ActiveReport3.ScaleFactors.iki));
		}
		#endregion Methods 

        #region ARControl Overridables

        internal override void InternalSizeChanged()
        {
            base.InternalSizeChanged();

            // Keeps the wrapped size in step with this control: a WinForms control gets the scaled
            // pixel size, and a wrapped ARControl gets the report size unchanged.
            if (this.m_wrappedControl == null)
                return;
            if (m_wrappedControl is Control)
            {
                ((Control)m_wrappedControl).Size = new Size((int)(this.Size.Width * ActiveReport3.ScaleFactors.ikh),
                    (int)(this.Size.Height * ActiveReport3.ScaleFactors.iki));
            }
            else if (m_isARControl)
            {
                ((ARControl)m_wrappedControl).Size = this.Size;
            }
        }
        #endregion ARControl Overridables 
	}
}
