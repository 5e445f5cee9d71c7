using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml;
using MivoVia;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// Collection of report unbounded controls.
	/// </summary>
	///
	[Editor("DataDynamics.ActiveReports.Design.ControlsCollectionTypeEditor, ActiveReports.Design3", typeof(System.Drawing.Design.UITypeEditor))]
	public class ControlCollection : CollectionBase, IDisposable
	{
		#region Fields (4)

		/// <summary>
		/// The owning section. Every control added here gets it as its parentObject, and it
		/// receives the add and remove notifications.
		/// </summary>
		private Section _parent = null;
		private bool _bDisposed = false;
		/// <summary>
		/// Stays null until the StyleSheet setter runs. Controls added while it is non-null get it
		/// applied on insert.
		/// </summary>
		private StyleSheet _stylesheet = null;

        /// <summary>
        /// 	<para>Indicates whether <see cref="ARControl"/> object 
        /// being removed from <see cref="ControlCollection"/> should be destroyed.</para>
        /// </summary>
        ///
        /// <value>
        /// <para><c>true</c> to destroy <see cref="ARControl"/>; otherwise, <c>false</c>.
        /// The default is <c>true</c>.</para>
        /// </value>
        ///
		[Browsable(false),EditorBrowsable(EditorBrowsableState.Never),Obsolete("This method is for internal use only. It is not intended to be called by your code, and may be removed in a future version.")]
		public bool m_bDestroy = true;	// if AR control is removed from report then destroy it
		/// <summary>
		/// While this is set, every add, insert, remove and clear throws through checkRunningState.
		/// MoveToFront and MoveToEnd do not check it.
		/// </summary>
		internal bool reportRunning = false;

		#endregion Fields 



		/// <summary>
		/// Initializes a new instance of the <see cref="ControlCollection"/> class.
		/// </summary>
		///
		/// <param name="section">The parent section.</param>
		///
		public ControlCollection(Section section)
		{
			_parent = section;
		}

		#region Properties (3)



		/// <summary>
		/// Parent Section
		/// </summary>
		internal Section Parent
		{
			// Reassigning the parent also repoints every contained control, so controls and
			// collection keep agreeing on their section.
			get
			{
				return _parent;
			}
			set
			{
				_parent = value;
				int len = List.Count;
				for (int i=0; i<len; ++ i)
				{
					ARControl ctrl = this[i];
					ctrl.parentObject = _parent;
				}
			}
		}



        /// <summary>
        /// Gets a specific <see cref="ARControl"/> object by its index within 
        /// the <see cref="ControlCollection"/> using a specific -based index value.
        /// </summary>
        ///
        /// <value><para>A <see cref="ControlCollection"/> object that represents the item at 
        /// the specified signed, zero-based index.</para>
        /// </value>
        ///
		public ARControl this[int index]
		{
			get
			{
				// The "as" cast returns null for any item that is not an ARControl, so callers get
				// null rather than a cast error.
				return List[index] as ARControl;
			}
		}



        /// <summary>
        /// Gets a specific <see cref="ARControl"/> object by its name.
        /// </summary>
        ///
        /// <value><para>A <see cref="ControlCollection"/> object that represents the item with 
        /// the specified name.</para>
        /// </value>
        ///
        /// <exception cref="Exception">The exception that is thrown when ARControl object with the specified name doesn't exist</exception>
        ///
		public ARControl this[string name]
		{
			get
			{
                // This is a linear, case-sensitive search that returns the first match. A name
                // that is not found throws ArgumentException instead of returning null.
                for (int i = 0; i < this.Count; i++)
                {
                    ARControl ctrl = List[i] as ARControl;
                    if (ctrl.Name == name) return ctrl;
                }
				throw new ArgumentException(Resources2.ReportStrings.GetString("ControlsException2", "Control name doesn't exist or invalid"), Resources2.ReportStrings.GetString("ControlsException3", "name"));
			}
		}

		#endregion Properties 

		#region Methods (9) 

		// Public Methods (3) 



        /// <summary>
        /// Removes all objects from the <see cref="ControlCollection"/> .
        /// </summary>
        ///
		public void Clear() 
		{ 

			checkRunningState();
			int len = Count;
            for (int i = 0; i < len; i++)
            {
                ARControl ctrl = List[i] as ARControl;
                if (_parent != null)
                    _parent.OnControlRemoved(new ARControlEventArgs(ctrl));
            }

			// List.Clear raises OnClear on the base collection, which can notify removal a second
			// time when the section is sited with a designer host.
			List.Clear(); 
			NotifyChanged();
		}



		/// <summary>
		/// Copies the elements of the <see cref="ControlCollection"/> collection to an 
		/// array, starting at a specific array index.
		/// </summary>
		/// <param name="values">The one-dimensional array that is the destination of the elements copied from the
		/// <see cref="ControlCollection"/> collection. The array must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public void CopyTo(ARControl[] values, int index)
		{
			List.CopyTo(values, index);
		}



		/// <summary>
		/// Inserts the specified <see cref="ARControl"/> object in the list at a specified 
		/// index.
		/// </summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="control">The <see cref="Object"/> to insert into the list.</param>
		public void Insert(int index, ARControl control)
		{
			int nCount = List.Count;
			// An index equal to Count is allowed and appends the control. Negative indexes and
			// indexes above Count throw.
			if ( index < 0 || index > nCount )
			{
				throw new ArgumentException("Index is out of bounds");
			}
			addControl( index, control );
			NotifyChanged();
		}



		/// <summary>
		/// Adds the specified <see cref="ARControl"/> to the end of the <see cref="ControlCollection"/> .
		/// </summary>
		/// <param name="control">The <see cref="ARControl"/> to add.</param>
		public void Add(ARControl control)
		{
			addControl(control);
			NotifyChanged();
		}



		/// <summary>
		/// Adds an array of <see cref="ARControl"/> objects to the end of the <see cref="ControlCollection"/> .
		/// </summary>
		/// <param name="controls">The <see cref="ARControl"/> objects to add.</param>
		public void AddRange(ARControl[] controls)
		{
			// NotifyChanged is raised once for the whole batch, not once per control. If one
			// control fails validation, the controls before it stay added.
			int len = controls.Length;
			for (int i = 0; i < len; i++)
			{
				ARControl ctrl = controls[i];
				addControl(ctrl);
			}
			NotifyChanged();
		}



		/// <summary>
		/// Returns the zero-based index of the specified <see cref="ARControl"/> in the <see cref="ControlCollection"/> .
		/// </summary>
		/// <param name="control">The <see cref="ARControl"/> to locate.</param>
		/// <returns>The index of the control, or -1 if it is not found.</returns>
		public int IndexOf(ARControl control)
		{
			return List.IndexOf(control);
		}



		/// <summary>
		/// Move the control to the end of the control collection
		/// </summary>
		/// <param name="control"></param>
		internal void MoveToEnd( ARControl control )
		{
			// The control is appended before the old slot is removed. This keeps nIndex valid,
			// because an earlier index is not shifted by an append.
			int nIndex = List.IndexOf(control); 
			if (nIndex != -1 && nIndex != List.Count - 1)
			{
				// Unlike Add, this path skips addControl, so there is no running-state check or
				// name validation. The base list still fires insert and remove hooks, which notify
				// the section of an add followed by a remove.
				List.Add(control);
				List.RemoveAt(nIndex);
				NotifyChanged();
			}
		}

		// Private Methods (5) 

		private void addControl(ARControl control) 
		{
			// An index of -1 tells the worker overload to append rather than insert.
			addControl( -1, control );
		}



		/// <summary>
		/// This is the shared path for Add, Insert and AddRange. It checks the running state,
		/// requires a non-null control with a non-null name, registers the control with the
		/// designer container when possible, and then links it to the section and report.
		/// </summary>
		private void addControl( int index, ARControl control )
		{
			checkRunningState();

			string exStr;
			if (control == null)
			{
				exStr = Resources2.ReportStrings.GetString("ControlsException5", "Control is null.");
				throw new Exception(exStr);
			}
            string message;
            if (control.Name == null)
			{
                message = Resources2.ReportStrings.GetString("ControlsException1", "Invalid Control Name: \"{0}\"");
				throw new Exception(string.Format(message, "null"));
			}
			
			IComponent parentComponent = null;
			IDesignerHost designerHost = null;
			
			// An unsited control being added to a report is registered with the designer container
			// here, so it gets a site and a unique name.
			if ( control.Site == null && _parent != null && _parent.ownerReport != null)
			{
				parentComponent = _parent.ownerReport;
				if ( parentComponent.Site != null )
				{
					designerHost = parentComponent.Site.GetService( typeof(IDesignerHost) ) as IDesignerHost;
					if ( designerHost != null )
					{
						// An empty name lets the container generate one. A non-empty name must not
						// already be in use in the container.
						if ( string.Empty == control.Name )
						{
							designerHost.Container.Add( control );
						}
						else
						{
							if ( designerHost.Container.Components[ control.Name ] != null )
							{
								string message_str = Resources2.ReportStrings.GetString("ControlsException4", "Control with Name : \"{0}\" already exists.");
								throw new Exception( string.Format(message_str, control.Name) );
							}
							designerHost.Container.Add( control, control.Name );
						}
					}
				}
                else
                {
                    // The report has no site, so no container is available. The report's own
                    // lookup is then used to reject a duplicate.
                    bool contains = _parent.ownerReport.ContainsControl(control);
                    if (contains)
                    {
                        string message_str = Resources2.ReportStrings.GetString("ControlsException4", "Control with Name : \"{0}\" already exists.");
                        throw new Exception(string.Format(message_str, control.Name));
                    }
                }
			}
			else
			{
                // This branch also runs when the control already has a site or the section has no
                // owner report. It reads _parent without a null check, so a null parent throws
                // here.
                parentComponent = _parent.ownerReport;
				if (parentComponent != null && parentComponent.Site != null)
				{
					designerHost = parentComponent.Site.GetService( typeof(IDesignerHost) ) as IDesignerHost;
                    // The site is recognised by its ToString text, so only the designer's own site
                    // type takes the early-return path below.
                    bool designSite = parentComponent.Site.ToString() == "DataDynamics.ActiveReports.Design.DesignSite";
					if ( designerHost != null )
					{
                        if (designSite)
                        {
                            IComponent com = designerHost.Container.Components[control.Name];
                            // If a control is already registered under its name and already in
                            // this list, adding it again does nothing. This prevents duplicates
                            // during designer reloads.
                            if (com != null && com == control && List.Contains(control))
                                return;
                        }
					}
				}
			}

			// Links are set before the list insert so that OnInsertComplete handlers see the final
			// parent and report.
			control.parentObject = _parent;
			control.reportRoot = _parent.ownerReport;

			if ( -1 == index )
			{
				List.Add( control );
			}
			else
			{
				List.Insert( index, control );
			}
		}



		private void checkRunningState() 
		{ 
			// Once the report is running, the control tree must stay fixed. Changes are expected
			// in the ReportStart event.
			if(reportRunning) 
			{ 
				throw new ReportException(Resources2.ReportStrings.GetString("ControlsException1", "Controls can't be added or removed after report starts running. Please modify your ControlCollection in the ReportStart event"));
			} 
		} 


		
		public bool Contains(ARControl control)
		{
			return List.Contains(control);
		}



		/// <summary>
		/// Performs additional custom processes after
		/// setting a value in the collection.
		/// </summary>
		/// <param name="index">The zero-based index at which <paramref name="oldValue"/> can be found.  </param>
		/// <param name="oldValue">The value to replace with <paramref name="newValue"/>.  </param>
		/// <param name="newValue">The new value of the element at <paramref name="index"/>.  </param>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete (index, oldValue, newValue);
		}



		private void NotifyChanged() 
		{ 
			// The event is raised with null event args, so handlers must not rely on the args
			// parameter.
			if(Changed!=null) 
				Changed(this,null);
		} 


		public event EventHandler Changed;



		/// <summary>
		/// Removes the specified <see cref="ARControl"/> from the <see cref="ControlCollection"/> .
		/// </summary>
		///
		/// <param name="control">The <see cref="ARControl"/> to remove from the <see cref="ControlCollection"/> .</param>
		///
		public void Remove(ARControl control) 
		{ 
			checkRunningState(); 
			
			// Removing a control that is not in the list does nothing and raises no Changed event.
			int idx = List.IndexOf(control);
			if(idx==-1) return;
			
			List.RemoveAt(idx); 
			NotifyChanged(); 
			// When m_bDestroy is false, the control leaves the list but stays registered in the
			// designer container.
			if(!m_bDestroy) return;
            RemoveFromContainer(control);
		}



        /// <summary>
        /// Removes the object at the specified index of the <see cref="ControlCollection"/> .
        /// </summary>
        ///
        /// <param name="index">The zero-based index of the object to remove.</param>
        ///
		public void RemoveAt(int index)
		{
			checkRunningState(); 
			// An index at or past Count is ignored silently. A negative index reaches List and
			// throws.
			if(index>=List.Count) return;
			
			ARControl control = List[index] as ARControl;
			List.RemoveAt(index);
			NotifyChanged(); 
			if(!m_bDestroy) return;
                RemoveFromContainer(control);
		}



		/// <summary>
		/// Performs additional custom processes after
		/// inserting a new value into the collection.
		/// </summary>
		/// <param name="index">The zero-based index at which to insert value.  </param>
		/// <param name="value">The new value to be inserted into the collection.  </param>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete (index, value);
			ARControl ctrl = value as ARControl;
			if (ctrl == null) 
				return;
			// Each inserted control records this collection as its owner, so it can call back to
			// reorder itself.
			ctrl.controls = this;
            // Inserted controls pick up the current stylesheet. Until the stylesheet is set, no
            // style is applied.
            if (_stylesheet != null)
				ctrl.ApplyStyleSheet(_stylesheet);
            if (_parent != null)
                _parent.OnControlAdded(new ARControlEventArgs(ctrl));
		}



		/// <summary>
		/// Performs additional custom processes when
		/// removing a value from the collection.
		/// </summary>
		/// <param name="index">The zero-based index at which value can be found.  </param>
		/// <param name="value">The value to remove from index.  </param>
		protected override void OnRemove(int index, object value)
		{
			base.OnRemove (index, value);
            if (_parent != null)
                _parent.OnControlRemoved(new ARControlEventArgs(value as ARControl));
		}



		/// <summary>
		/// Performs additional custom processes when clearing
		/// the contents of the collection.
		/// </summary>
		protected override void OnClear()
		{
			base.OnClear();

			int len = Count;
			// The count is read after base.OnClear but before the list is emptied, so the loop
			// below still sees every control.
			if (len < 1)
				return;

			IComponent comp = _parent;
			// Designer-side removal notices go out only when the section is sited and has a
			// designer host.
			if (comp == null || comp.Site == null)
				return;
	
			IDesignerHost host = comp.Site.GetService( typeof(IDesignerHost) ) as IDesignerHost;
			if ( host == null )
				return;

			for (int i=0; i<len; ++i)
			{
                if (_parent != null)
                    _parent.OnControlRemoved(new ARControlEventArgs(List[i] as ARControl));
			}
		}



		/// <summary>
		/// Move the control to begin
		/// </summary>
		/// <param name="control"></param>
		internal	void MoveToFront( ARControl control )
		{
			int nIndex = List.IndexOf(control); 
			if (nIndex != -1 && nIndex != 0)
			{
				// The control is removed before being reinserted at 0. The list order after this
				// is the control, then all others in their previous order.
				List.RemoveAt(nIndex);
				List.Insert(0, control);
				NotifyChanged();
			}
		}

		internal void SaveControls(XmlElement sectionNode)
		{
			int nCount = List.Count;
			for (int i=0; i<nCount; ++i)
			{
				ARControl iRptCtrl = List[i] as ARControl;
				// The report is told about each control before its element is written, in list
				// order. The saved order is therefore the z-order.
				Parent.ownerReport.onControlSerialized(iRptCtrl);
				XmlElement control_node = sectionNode.OwnerDocument.CreateElement("Control");
				// The element is attached to the section node before WriteXml runs, so the control
				// writes into a node that is already in the document.
				sectionNode.AppendChild(control_node); 
				DataDynamics.ActiveReports.Design.IPersistControl persistControl = iRptCtrl;
				persistControl.WriteXml(control_node);
			}
		}



		internal void LoadControls( XmlNode sectionNode, ActiveReport3 report )
		{
			#region string to int mapping
			// The type-name table is built once and cached globally. Later loads reuse it, and the
			// keys are lower-case so that lookups ignore case.
			if (global::LookupTables.ObjectCache == null)
			{
				System.Collections.Hashtable typeMap = new System.Collections.Hashtable(44, 0.5f);
				typeMap.Add("ar.label", 0);
				typeMap.Add("ar.field", 1);
				typeMap.Add("ar.checkbox", 2);
				typeMap.Add("ar.shape", 3);
				typeMap.Add("ar.pagebreak", 4);
				typeMap.Add("ar.subreport", 5);
				typeMap.Add("ar.line", 6);
				typeMap.Add("ar.image", 7);
				typeMap.Add("ar.barcode", 8);
				typeMap.Add("ar.rtf", 9);
				typeMap.Add("ar.customcontrol", 10);
				typeMap.Add("ar.datacontrol", 11);
				typeMap.Add("ar.dao", 12);
				typeMap.Add("ar.rdo", 13);
				typeMap.Add("ar.xml", 14);
				typeMap.Add("ar.chartcontrol", 15);
				typeMap.Add("ar.frame", 16);
				typeMap.Add("ar.oleobject", 17);
				typeMap.Add("ar.ole", 18);
				typeMap.Add("ar.activex", 19);
				typeMap.Add("ar.reportinfo", 20);

				global::LookupTables.ObjectCache = typeMap;
			}

			#endregion

			// The child count is read before any controls are created. Non-Control child nodes are
			// skipped inside the loop.
			int len = sectionNode.ChildNodes.Count;
			// Fire notify to clear collection
			System.ComponentModel.Design.IDesignerHost host = null;
			IComponent comp = Parent;
			System.ComponentModel.Design.IComponentChangeService refreshSrv = null;
			PropertyDescriptor controlsProperty = null;

			if( comp != null && comp.Site != null )
			{
				host = comp.Site.GetService( typeof(System.ComponentModel.Design.IDesignerHost) ) as System.ComponentModel.Design.IDesignerHost;
				refreshSrv = comp.Site.GetService( typeof(System.ComponentModel.Design.IComponentChangeService) ) as System.ComponentModel.Design.IComponentChangeService;
				controlsProperty = TypeDescriptor.GetProperties(comp)["Controls"];
			}
			// The Controls change is bracketed with Changing/Changed so the designer can record
			// the whole reload as one change, for example for undo.
			if( refreshSrv != null && controlsProperty != null )
				refreshSrv.OnComponentChanging(comp, controlsProperty );

			// Existing controls are removed before loading, so a load replaces the section's
			// contents rather than merging into them.
			Clear();

			for (int i=0; i<len; ++i)
			{
				XmlNode subnode = sectionNode.ChildNodes[i];
				if (subnode.Name.CompareTo("Control")!=0) continue;
				XmlNode typeAttr = subnode.Attributes.GetNamedItem("Type");
				if (typeAttr != null)
				{
					ARControl ctrl = null;
					string controlType = typeAttr.Value;
					bool knownType = false;

                    #region look for name attribute
                    string name = null;
                    XmlNode nameAttr = subnode.Attributes.GetNamedItem("Name");
                    if (nameAttr != null)
                    {
                        // An empty Name attribute counts as absent, and the container then
                        // generates a name.
                        if (nameAttr.Value != null && nameAttr.Value != string.Empty)
                        {
                            name = nameAttr.Value;
                        }
                    }
                    #endregion

					#region string to int mapping. use the lookup table to avoid using switch statement over string literals which has poor performance
					// Lower-casing with the invariant culture gives the same lookup result under
					// any current culture.
					string mystr = controlType.ToLower(System.Globalization.CultureInfo.InvariantCulture);
					object o = mystr;
					if (o != null)
					{
						if ((o = global::LookupTables.ObjectCache[o]) != null)
						{
							knownType = true;
							switch((int)o)
							{
								case 0: // ar.label
									// When a designer host is present, controls are created
									// through it so they are sited and named within the container.
									if (host != null)
									{
                                        if (name != null)
                                        {
                                            ctrl = host.CreateComponent(typeof(Label), name) as ARControl;
                                        }
                                        else
                                            ctrl = host.CreateComponent(typeof(Label)) as ARControl;
									}
									else ctrl = new Label();
									break;
								case 1: // ar.field
                                    if (host != null)
                                    {
                                        if (name != null)
                                        {
                                            ctrl = host.CreateComponent(typeof(TextBox), name) as ARControl;
                                        }
                                        else
                                            ctrl = host.CreateComponent(typeof(TextBox)) as ARControl;
                                    }
                                    else ctrl = new TextBox();
									break;
								case 2:// ar.checkbox
									if (host != null)
									{
                                        if (name != null)
                                        {
                                            ctrl = host.CreateComponent(typeof(CheckBox), name) as ARControl;
                                        }
                                        else
                                            ctrl = host.CreateComponent(typeof(CheckBox)) as ARControl;
                                    }
									else ctrl = new CheckBox();
									break;
								case 3: // ar.shape
									if (host != null)
									{
                                        if (name != null)
                                        {
                                            ctrl = host.CreateComponent(typeof(Shape), name) as ARControl;
                                        }
                                        else
                                            ctrl = host.CreateComponent(typeof(Shape)) as ARControl;
                                    }
									else ctrl = new Shape();
									break;
								case 4: // ar.pagebreak
									if (host != null)
									{
                                        if (name != null)
                                        {
                                            ctrl = host.CreateComponent(typeof(PageBreak), name) as ARControl;
                                        }
                                        else
                                            ctrl = host.CreateComponent(typeof(PageBreak)) as ARControl;
                                    }
									else ctrl = new PageBreak();
									break;
								case 5: // ar.subreport
									if (host != null)
									{
                                        if (name != null)
                                        {
                                            ctrl = host.CreateComponent(typeof(SubReport), name) as ARControl;
                                        }
                                        else
                                            ctrl = host.CreateComponent(typeof(SubReport)) as ARControl;
                                    }
									else ctrl = new SubReport();
									break;
								case 6: // ar.line
									if (host != null)
									{
                                        if (name != null)
                                        {
                                            ctrl = host.CreateComponent(typeof(Line), name) as ARControl;
                                        }
                                        else
                                            ctrl = host.CreateComponent(typeof(Line)) as ARControl;
                                    }
									else ctrl = new Line();
									break;
								case 7: // ar.image
									if (host != null)
									{
                                        if (name != null)
                                        {
                                            ctrl = host.CreateComponent(typeof(Picture), name) as ARControl;
                                        }
                                        else
                                            ctrl = host.CreateComponent(typeof(Picture)) as ARControl;
                                    }
									else ctrl = new Picture();
									break;
								case 8: // ar.barcode
									if (host != null)
									{
                                        if (name != null)
                                        {
                                            ctrl = host.CreateComponent(typeof(Barcode), name) as ARControl;
                                        }
                                        else
                                            ctrl = host.CreateComponent(typeof(Barcode)) as ARControl;
                                    }
									else ctrl = new Barcode();
									break;
								case 9: // ar.rtf
									if (host != null)
									{
                                        if (name != null)
                                        {
                                            ctrl = host.CreateComponent(typeof(RichTextBox), name) as ARControl;
                                        }
                                        else
                                            ctrl = host.CreateComponent(typeof(RichTextBox)) as ARControl;
                                    }
									else ctrl = new RichTextBox();
									break;
								case 10: // ar.customcontrol
									if (host != null)
									{
										if (name != null)
										{
											ctrl = host.CreateComponent(typeof(CustomControl), name) as ARControl;
										}
										else
											ctrl = host.CreateComponent(typeof(CustomControl)) as ARControl;
									}
									else ctrl = new CustomControl();
									break;
								case 11: // ar.datacontrol
								case 12: // ar.dao
								case 13: // ar.rdo
								case 14: // ar.xml
									// These entries set the report's data source and add no
									// control. ctrl stays null, so nothing is added to the list.
									buildDataCtrl(controlType, subnode, report);
									break;
								case 15: // ar.chartcontrol
									if (host != null)
									{
                                        if (name != null)
                                        {
                                            ctrl = host.CreateComponent(typeof(ChartControl), name) as ARControl;
                                        }
                                        else
                                            ctrl = host.CreateComponent(typeof(ChartControl)) as ARControl;
                                    }
									else ctrl = new ChartControl();
									ctrl.reportRoot = report;
									break;
								case 16: // ar.frame
									// Frame entries are skipped entirely, and their attributes are
									// never read.
									continue;
								case 17: // ar.oleobject
								case 18: // ar.ole
								case 19: // ar.activex
									if (host != null)
									{
                                        if (name != null)
                                        {
                                            ctrl = host.CreateComponent(typeof(OleObject), name) as ARControl;
                                        }
                                        else
                                            ctrl = host.CreateComponent(typeof(OleObject)) as ARControl;
                                    }
									else ctrl = new OleObject();
									break;
								case 20: // ar.reportinfo
									if (host != null)
									{
										if (name != null)
										{
											ctrl = host.CreateComponent(typeof(ReportInfo), name) as ARControl;
										}
										else
											ctrl = host.CreateComponent(typeof(ReportInfo)) as ARControl;
									}
									else ctrl = new ReportInfo();
									ctrl.reportRoot = report;
									break;
							}
						}
					}
					#endregion
					// An unrecognised Type still produces a generic ARControl, which then reads
					// its own XML.
					if (!knownType)
					{
						// use host to create control instead of new control to avoid designer issue
						if (host != null)
						{
							ctrl = host.CreateComponent(typeof(ARControl)) as ARControl;
						}
						else ctrl = new ARControl();
					}
					if (ctrl != null)
					{
						// The stylesheet is applied before and after ReadXml, so style values are
						// present while reading and are reapplied after the saved attributes.
						ctrl.ApplyStyleSheet(_stylesheet);
						ctrl.reportRoot = report;
					
						// Controls whose ReadXml returns false are not added. Those created
						// through the host stay in the container.
						if (((DataDynamics.ActiveReports.Design.IPersistControl)ctrl).ReadXml(subnode))
						{
							ctrl.ApplyStyleSheet(_stylesheet);
							Add(ctrl);
						}
					}
				}
			}

			// Notify Finish
			if( refreshSrv != null && controlsProperty != null )
				refreshSrv.OnComponentChanged(comp, controlsProperty, null, null );
		}


		private void buildDataCtrl(string controlType, XmlNode controlNode, ActiveReport3 report) 
		{
			// The comparison is exact and case-sensitive, unlike the lower-cased lookup. Entries
			// mapped to ar.dao or ar.rdo, or with other casing, set no data source.
			if (controlType == "AR.XML")
			{
				DataDynamics.ActiveReports.DataSources.XMLDataSource ds = new DataDynamics.ActiveReports.DataSources.XMLDataSource();
				string temp = null;
				// A missing attribute leaves temp null, and that null is assigned to the data
				// source.
				XmlAttributeReader.ReadString(controlNode, "FileURL", ref temp);
				ds.FileURL = temp;
				temp = null;
				XmlAttributeReader.ReadString(controlNode, "RecordsetPattern", ref temp);
				ds.RecordsetPattern = temp;
				report.DataSource = ds;
				return;
			}
			else if (controlType == "AR.DataControl")
			{
				DataDynamics.ActiveReports.DataSources.OleDBDataSource ds = new DataDynamics.ActiveReports.DataSources.OleDBDataSource();
				string temp = null;
				XmlAttributeReader.ReadString(controlNode, "ConnectionString", ref temp);
				ds.ConnectionString = temp;
				temp = null;
				XmlAttributeReader.ReadString(controlNode, "RecordSource", ref temp);
				ds.SQL = temp;
				report.DataSource = ds;
				return;
			}
		}



		/// <summary>
		/// This method renews the value of <see cref="ARControl.Report"/> property caused by shallow copy for each element in the collection.
		/// </summary>
		internal void UpdateReportLinks()
		{
			// Each control is repointed to the current owner report, so a copied section no longer
			// refers to the report it was copied from.
			foreach (ARControl ctrl in List)
				ctrl.reportRoot = this.Parent.ownerReport;
		}



		/// <summary>
		/// Destroys all the controls in this collection using the specified host.
		/// </summary>
		/// <param name="host">Host to use for removal.</param>
		internal void DestroyAll(System.ComponentModel.Design.IDesignerHost host)
		{
			if (host == null) 
				return;
			int count = 0;
			count = List.Count;
			// Controls are destroyed in reverse order, so the indexes still to be visited stay
			// valid if destruction removes items from this list.
			for (int i = count - 1; i > -1; --i)
			{
				host.DestroyComponent(List[i] as ARControl);
			}
		}



		/// <summary>
		/// Removes the control from the container.
		/// </summary>
		/// <param name="control">Control to remove from container.</param>
		private void RemoveFromContainer(ARControl control)
		{
			// Container removal happens only under the designer's own site type, recognised by its
			// ToString text. Otherwise the control is just dropped from the list.
			if (_parent == null || _parent.ownerReport == null) return;
			IComponent comp = _parent.ownerReport;
			if (comp == null || comp.Site == null)
				return;
            if (comp.Site.ToString() != "DataDynamics.ActiveReports.Design.DesignSite")
                return;
			System.ComponentModel.Design.IDesignerHost host = comp.Site.GetService( typeof(System.ComponentModel.Design.IDesignerHost) ) as System.ComponentModel.Design.IDesignerHost;
			if ( host == null )
				return;
            // The name lookup guards the call, so a control that is not registered under its name
            // is not removed from the container.
            if (host.Container.Components[control.Name] != null)
                host.Container.Remove(control);
		}

		#endregion Methods 

		#region IDisposable Members

		/// <summary>
		/// Releases all resources used by this <see cref="ControlCollection"/> .
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}


		/// <summary>
		/// Releases unmanaged resources and optionally releases managed resources used by this <see cref="ControlCollection"/> .
		/// </summary>
		/// <param name="bdisposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected virtual void Dispose(bool bdisposing)
		{
			// Disposal runs once. Later calls, and calls with bdisposing false, do nothing.
			if (bdisposing && !_bDisposed)
			{
				System.ComponentModel.PropertyDescriptor pd = null;
				System.ComponentModel.Design.IDesignerHost host = null;
				System.ComponentModel.Design.IComponentChangeService srv = null;
				if (_parent != null && _parent.Site != null)
				{
					host = _parent.Site.GetService( typeof(System.ComponentModel.Design.IDesignerHost) ) as System.ComponentModel.Design.IDesignerHost;
					srv = _parent.Site.GetService( typeof(System.ComponentModel.Design.IComponentChangeService) ) as System.ComponentModel.Design.IComponentChangeService;
					pd = TypeDescriptor.GetProperties(_parent)["Controls"];
				}

				if (srv!=null)
				{
					// Destruction is wrapped in Changing/Changed on the Controls property so the
					// designer sees the removal as one change.
					srv.OnComponentChanging(_parent, pd );
				}
				
				int count = 0;
				count = List.Count;
				for (int i = count - 1; i > -1; --i)
				{
					ARControl ctrl = List[i] as ARControl;
					// With a designer host, each control is destroyed through the host so it also
					// leaves the container. Without one, it is only disposed.
					if ( host != null )
						host.DestroyComponent(ctrl);
					else
						ctrl.Dispose();
				}

				if (srv!=null)
				{
					srv.OnComponentChanged(_parent, pd, null, null );
				}
				
				_bDisposed = true;
			}
		}

        #endregion

        #region -- StyleSheet --

        internal MivoVia.StyleSheet StyleSheet
		{
			set
			{
				// The new stylesheet is stored for future inserts and applied right away to every
				// existing control.
				_stylesheet = value;
				int len = List.Count;
				for (int i = 0; i < len; i++)
				{
					ARControl ctrl = List[i] as ARControl;
					ctrl.ApplyStyleSheet(_stylesheet);
				}
			}
		}

		#endregion
	}
}
