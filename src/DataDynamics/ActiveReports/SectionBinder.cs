/*
 * Precomputes, for every report section, which controls take data and at which field positions. It
 * then uses those tables to push values into controls and subreports, to track each section's
 * group value, and to feed summary accumulators. Build must run before the other public methods,
 * because they all look up the tables it fills. A section's groupState and the binder's entry for
 * that section are the same SectionBinding object, so both see the same group values.
 * UpdateSectionValue, CommitSectionValue and HasSectionChanged share that object's CurrentValue
 * and PreviousValue to detect group breaks.
 */
using System;
using System.Collections;
using System.Xml;
using DataDynamics.ActiveReports.DataSources;
using DataDynamics.ActiveReports.InternalC;

namespace DataDynamics.ActiveReports
{
	internal class SectionBinder
	{
		/// <summary>
		/// The report whose sections, fields and data provider every method reads.
		/// </summary>
		private ActiveReport3 report;

		/// <summary>
		/// Maps each Section object to its SectionBinding, for calls that start from a section.
		/// </summary>
		private Hashtable bindingsBySection = new Hashtable();

		/// <summary>
		/// The same SectionBinding objects in section order, so bindings[i] belongs to
		/// report.Sections[i]; the calls that take a section index use this list.
		/// </summary>
		private ArrayList bindings = new ArrayList();

		public SectionBinder(ActiveReport3 report)
		{
			this.report = report;
		}

		/// <summary>
		/// Unlike Clear, this also drops the report reference.
		/// </summary>
		public void Release()
		{
			Clear();
			report = null;
		}

		private void Clear()
		{
			bindingsBySection = null;
			bindings = null;
		}

		/// <summary>
		/// Creates one binding per section, in section order. For each section it keeps only the
		/// controls that will be bound, in three parallel lists that must stay the same length.
		/// </summary>
		public void Build()
		{
			Clear();
			bindingsBySection = new Hashtable();
			bindings = new ArrayList();
			FieldCollection fields = report.AllFields();
			int sectionCount = report.Sections.Count;
			for (int sectionIndex = 0; sectionIndex < sectionCount; sectionIndex++)
			{
				SectionBinding binding = new SectionBinding();
				Section section = report.Sections[sectionIndex];
				section.groupState = binding;
				// Both values start as the section's current groupValue, so HasSectionChanged
				// reports no change until UpdateSectionValue sees a different value.
				section.groupState.PreviousValue = section.groupValue;
				section.groupState.CurrentValue = section.groupValue;
				if (section.dataField != null && section.dataField.Length != 0)
				{
					// DataFieldIndex stays -1 when the section has no data field, and
					// UpdateSectionValue then falls back to scripts or free-form lookup.
					binding.DataFieldIndex = fields.IndexOf(section.dataField);
				}
				int controlCount = section.Controls.Count;
				ArrayList controls = new ArrayList();
				ArrayList defaultIndexes = new ArrayList();
				ArrayList distinctIndexes = new ArrayList();
				for (int i = 0; i < controlCount; i++)
				{
					ARControl control = section.Controls[i];
					if (control.DataField != null && control.DataField.Length != 0)
					{
						int fieldIndex = fields.IndexOf(control.DataField);
						if (fieldIndex != -1)
						{
							Field field = fields[fieldIndex];
							// A calculated field (fieldIndex -2) whose Formula does not start with
							// "=" acts as an alias. Its index is replaced by the index, in
							// report.Fields, of the field that the Formula names.
							if (field.fieldIndex == -2 && field.Formula != null && !field.Formula.StartsWith("="))
							{
								fieldIndex = report.Fields.IndexOf(field.Formula);
							}
						}
						// In free-form mode a control is kept even when its field is not found, so
						// defaultIndexes holds -1 and BindControls reads the value from the
						// provider by name; a parameter is not a name of the data.
						if (fieldIndex != -1 || report.dataProvider.IsFreeForm && !control.DataField.StartsWith("param:"))
						{
							controls.Add(control);
							defaultIndexes.Add(fieldIndex);
							distinctIndexes.Add(GetDistinctFieldIndex(fields, control));
						}
						else if (report.dataProvider.DataSource is IList && !report.dataProvider.IsListDataSourceNull && !control.DataField.StartsWith("param:"))
						{
							controls.Add(control);
							Field newField = new Field(report.dataProvider, control.DataField);
							fieldIndex = fields.Add(newField);
							// The -1 mark tells BindControls and UpdateSectionValue to fetch this
							// field's value from the provider by name.
							newField.fieldIndex = -1;
							defaultIndexes.Add(fieldIndex);
							distinctIndexes.Add(GetDistinctFieldIndex(fields, control));
						}
					}
					else if (control is ChartControl || control is RichTextBox)
					{
						controls.Add(control);
						defaultIndexes.Add(0);
						distinctIndexes.Add(-1);
					}
				}
				binding.Controls = (ARControl[])controls.ToArray(typeof(ARControl));
				binding.DefaultFieldIndexes = (int[])defaultIndexes.ToArray(typeof(int));
				binding.DistinctFieldIndexes = (int[])distinctIndexes.ToArray(typeof(int));
				bindingsBySection.Add(section, binding);
				bindings.Add(binding);
			}
		}

		/// <summary>
		/// Only a TextBox with a non-empty DistinctField gets a distinct index; every other control
		/// gets -1.
		/// </summary>
		private static int GetDistinctFieldIndex(FieldCollection fields, ARControl control)
		{
			TextBox textBox = control as TextBox;
			if (textBox != null && textBox.DistinctField != null && textBox.DistinctField.Length != 0)
			{
				return fields.IndexOf(textBox.DistinctField);
			}
			return -1;
		}

		/// <summary>
		/// Touches only the subreport controls of the section. Under an XML source, a subreport
		/// whose Report is not yet loaded has its node list parked in pendingNodes. Under any other
		/// source, such a subreport is skipped.
		/// </summary>
		public void BindSubReports(Section section)
		{
			SectionBinding binding = (SectionBinding)bindingsBySection[section];
			if (binding == null)
			{
				return;
			}
			if (binding.Controls.Length == 0)
			{
				return;
			}
			report.AllFields();
			int count = binding.Controls.Length;
			for (int i = 0; i < count; i++)
			{
				SubReport subReport = binding.Controls[i] as SubReport;
				if (subReport == null)
				{
					continue;
				}
				if (report.DataSource is XMLDataSource)
				{
					XMLDataSource xmlSource = (XMLDataSource)report.DataSource;
					XmlNodeList nodes = (XmlNodeList)xmlSource.Field(subReport.DataField, true);
					if (subReport.Report != null)
					{
						// A non-XML data source on the subreport is replaced so that NodeList can
						// be assigned.
						if (!(subReport.Report.DataSource is XMLDataSource))
						{
							subReport.Report.DataSource = new XMLDataSource();
						}
						((XMLDataSource)subReport.Report.DataSource).NodeList = nodes;
					}
					else
					{
						subReport.pendingNodes = nodes;
					}
				}
				else if (subReport.Report != null)
				{
					subReport.Report.DataSource = report.dataProvider.GetFieldValue(subReport.DataField, true);
				}
			}
		}

		/// <summary>
		/// Mirrors BindControls, but reads every value from the cache by the control's DataField
		/// name. Charts and rich text boxes are skipped, and a null section returns early.
		/// </summary>
		public void BindControlsFromCache(Section section, DataFieldCache cache)
		{
			if (section == null)
			{
				return;
			}
			SectionBinding binding = (SectionBinding)bindingsBySection[section];
			if (binding == null)
			{
				return;
			}
			if (binding.Controls.Length == 0)
			{
				return;
			}
			int count = binding.Controls.Length;
			for (int i = 0; i < count; i++)
			{
				ARControl control = binding.Controls[i];
				if (control is SubReport)
				{
					SubReport subReport = (SubReport)control;
					if (report.DataSource is XMLDataSource)
					{
						if (subReport.Report != null)
						{
							// Unlike BindSubReports, nothing is parked when the subreport's Report
							// is null.
							XmlNodeList nodes = (XmlNodeList)cache.GetValue(subReport.DataField);
							if (!(subReport.Report.DataSource is XMLDataSource))
							{
								subReport.Report.DataSource = new XMLDataSource();
							}
							((XMLDataSource)subReport.Report.DataSource).NodeList = nodes;
						}
					}
					else if (subReport.Report != null)
					{
						subReport.Report.DataSource = cache.GetValue(subReport.DataField);
					}
				}
				else if (!(control is ChartControl) && !(control is RichTextBox))
				{
					// Here the indexes only act as flags. For example, a free-form control kept
					// with index -1 receives no value from the cache.
					if (binding.DefaultFieldIndexes[i] != -1)
					{
						((IDesignableControl)control).SetDefaultBoundValue(cache.GetValue(control.DataField));
					}
					if (binding.DistinctFieldIndexes[i] != -1)
					{
						((IDesignableControl)control).SetDistinctValue(cache.GetValue(((TextBox)control).DistinctField));
					}
				}
			}
		}

		/// <summary>
		/// Sends the current values to each bound control, choosing a branch by control type.
		/// Subreports are bound as in BindSubReports, without parking nodes. Charts refresh only
		/// when their default index is not -1.
		/// </summary>
		public void BindControls(Section section)
		{
			SectionBinding binding = bindingsBySection[section] as SectionBinding;
			if (binding == null)
			{
				return;
			}
			if (binding.Controls.Length == 0)
			{
				return;
			}
			FieldCollection fields = report.AllFields();
			int count = binding.Controls.Length;
			for (int i = 0; i < count; i++)
			{
				ARControl control = binding.Controls[i];
				int defaultIndex = binding.DefaultFieldIndexes[i];
				if (control is SubReport)
				{
					SubReport subReport = (SubReport)control;
					if (report.DataSource is XMLDataSource)
					{
						if (subReport.Report != null)
						{
							XMLDataSource xmlSource = (XMLDataSource)report.DataSource;
							XmlNodeList nodes = (XmlNodeList)xmlSource.Field(subReport.DataField, true);
							if (!(subReport.Report.DataSource is XMLDataSource))
							{
								subReport.Report.DataSource = new XMLDataSource();
							}
							((XMLDataSource)subReport.Report.DataSource).NodeList = nodes;
						}
					}
					else if (subReport.Report != null)
					{
						subReport.Report.DataSource = report.dataProvider.GetFieldValue(subReport.DataField, true);
					}
				}
				else if (control is ChartControl)
				{
					if (defaultIndex != -1)
					{
						ChartControl chart = control as ChartControl;
						if (chart != null)
						{
							chart.UpdateData();
						}
					}
				}
				else
				{
					// For a RichTextBox, the bound value is set only when its DataField equals the
					// name of the field at its default index. A rich text box with no DataField,
					// kept with index 0, has a null DataField, so it only gets the field
					// replacement below. Errors from the lookup are ignored so that the
					// replacement still runs.
					RichTextBox richText = control as RichTextBox;
					if (defaultIndex != -1 && richText != null)
					{
						try
						{
							if (control.DataField != null && control.DataField == fields[defaultIndex].Name)
							{
								((IDesignableControl)control).SetDefaultBoundValue(fields[defaultIndex].Value);
							}
						}
						catch (Exception)
						{
						}
						richText.ApplyFieldReplacement(fields);
					}
					else if (defaultIndex != -1)
					{
						// Under a non-null list source, fields that Build added with fieldIndex -1
						// get their value here. A name without a dot uses the field's own Value. A
						// dotted name such as "Order.Total" is fetched from the provider, and the
						// result is also stored back in the field.
						if (report.dataProvider.DataSource is IList && !report.dataProvider.IsListDataSourceNull)
						{
							Field field = fields[defaultIndex];
							if (field != null && field.fieldIndex == -1)
							{
								object value;
								int dotIndex = -1;
								string name = field.Name;
								if (name != null)
								{
									dotIndex = name.IndexOf(".");
								}
								if (dotIndex == -1)
								{
									value = fields[defaultIndex].Value;
									field.Value = value;
								}
								else
								{
									value = report.dataProvider.GetFieldValue(field.Name, field.fieldIndex);
									field.Value = value;
								}
								((IDesignableControl)control).SetDefaultBoundValue(value);
							}
							else
							{
								((IDesignableControl)control).SetDefaultBoundValue(fields[defaultIndex].Value);
							}
						}
						else
						{
							object value = fields[defaultIndex].Value;
							// An alias field, found by the control's name, is assigned the value
							// and then read back, so the control receives whatever the alias field
							// returns.
							Field field = fields[control.DataField];
							if (field != null && field.fieldIndex == -2 && field.Formula != null && !field.Formula.StartsWith("="))
							{
								field.Value = value;
								value = field.Value;
							}
							((IDesignableControl)control).SetDefaultBoundValue(value);
						}
					}
					else if (report.dataProvider.IsFreeForm)
					{
						// In free-form mode an unmatched control is read by name. The flag passed
						// is true only for a TextBox with no OutputFormat; other controls pass
						// false.
						TextBox textBox = control as TextBox;
						bool unformatted = false;
						if (textBox != null)
						{
							unformatted = textBox.OutputFormat == null || textBox.OutputFormat.Length == 0;
						}
						((IDesignableControl)control).SetDefaultBoundValue(report.dataProvider.GetFieldValue(control.DataField, unformatted));
					}
					// The distinct value comes from the collection when Build found the field.
					// Otherwise, in free-form mode, it is read from the provider by name.
					if (binding.DistinctFieldIndexes[i] != -1)
					{
						((IDesignableControl)control).SetDistinctValue(fields[binding.DistinctFieldIndexes[i]].Value);
					}
					else if (report.dataProvider.IsFreeForm)
					{
						TextBox textBox = control as TextBox;
						if (textBox != null && textBox.DistinctField != null && textBox.DistinctField.Length != 0)
						{
							bool unformatted = textBox.OutputFormat == null || textBox.OutputFormat.Length == 0;
							((IDesignableControl)control).SetDistinctValue(report.dataProvider.GetFieldValue(textBox.DistinctField, unformatted));
						}
					}
				}
			}
		}

		/// <summary>
		/// Computes the section's group value from one of three sources: a known field, an "="
		/// expression, or a free-form name. A known field that is calculated (-2) takes the
		/// section's script value instead. With no source, the method returns and nothing changes.
		/// </summary>
		public void UpdateSectionValue(int sectionIndex)
		{
			Section section = report.Sections[sectionIndex];
			SectionBinding binding = (SectionBinding)bindings[sectionIndex];
			object value = null;
			string newText;
			string oldText;
			if (binding.DataFieldIndex != -1)
			{
				Field field = report.AllFields()[binding.DataFieldIndex];
				if (field.fieldIndex == -2)
				{
					value = section.GetScriptValue();
				}
				else
				{
					value = report.AllFields()[binding.DataFieldIndex].Value;
					// A list-added field (-1) that has no value yet is filled from the provider,
					// and the result is stored in the field.
					if (value == null && field != null && field.fieldIndex == -1 && report.dataProvider.DataSource is IList && !report.dataProvider.IsListDataSourceNull)
					{
						value = report.dataProvider.GetFieldValue(field.Name, field.fieldIndex);
						field.Value = value;
					}
				}
			}
			else if (section.dataField != null && section.dataField.StartsWith("="))
			{
				value = section.GetScriptValue();
			}
			else if (report.dataProvider.IsFreeForm && section.dataField != null && section.dataField.Length != 0)
			{
				value = report.dataProvider.GetFieldValue(section.dataField, true);
			}
			else
			{
				return;
			}
			// Values are compared as text, with null read as "". So the int 5 and the string "5"
			// count as equal, and so do null and "". CurrentValue changes only on a textual
			// change; PreviousValue waits for CommitSectionValue.
			newText = value == null ? "" : value.ToString();
			oldText = section.groupValue == null ? "" : section.groupValue.ToString();
			if (newText != oldText)
			{
				section.groupValue = value;
				binding.CurrentValue = section.groupValue;
			}
		}

		/// <summary>
		/// Called once a change has been handled, so the next HasSectionChanged compares against
		/// this value.
		/// </summary>
		public void CommitSectionValue(int sectionIndex)
		{
			SectionBinding binding = (SectionBinding)bindings[sectionIndex];
			binding.PreviousValue = binding.CurrentValue;
		}

		/// <summary>
		/// Two nulls mean no change, and a null on one side only means a change. Otherwise the text
		/// forms are compared, so a PreviousValue of 10 and a CurrentValue of "10" give false.
		/// </summary>
		public bool HasSectionChanged(int sectionIndex)
		{
			Section section = report.Sections[sectionIndex];
			SectionBinding binding = (SectionBinding)bindingsBySection[section];
			if (binding.CurrentValue == null)
			{
				return binding.PreviousValue != null;
			}
			if (binding.PreviousValue == null)
			{
				return true;
			}
			return binding.PreviousValue.ToString() != binding.CurrentValue.ToString();
		}

		/// <summary>
		/// Page totals, and running grand totals evaluated in a page-footer section, go to the
		/// accumulator's pending lists instead of being added at once.
		/// </summary>
		private static bool IsPendingTotal(SummaryCalculator.SummaryAccumulator accumulator, Section section)
		{
			return accumulator.GetSummaryKind() == SummaryType.PageTotal || (accumulator.GetSummaryKind() == SummaryType.GrandTotal && accumulator.GetRunning() != SummaryRunning.None && section.Type == SectionType.PageFooter);
		}

		/// <summary>
		/// For each accumulator, reads the value of its text control's DataField, turns it into a
		/// number and adds it to the plain or distinct total. The accumulator's own section binding
		/// supplies the distinct index. An accumulator is skipped when that section has no bound
		/// controls.
		/// </summary>
		public void AccumulateTotals(Section section, ArrayList totals)
		{
			if (totals == null)
			{
				return;
			}
			FieldCollection fields = report.AllFields();
			int count = totals.Count;
			for (int t = 0; t < count; t++)
			{
				SummaryCalculator.SummaryAccumulator accumulator = (SummaryCalculator.SummaryAccumulator)totals[t];
				ARControl control = accumulator.Control;
				SectionBinding binding = (SectionBinding)bindingsBySection[report.Sections[accumulator.SectionIndex]];
				if (binding == null || binding.Controls.Length == 0)
				{
					continue;
				}
				int controlIndex = Array.IndexOf(binding.Controls, control);
				if (control is SubReport || control is ReportInfo)
				{
					continue;
				}
				object value = null;
				if (accumulator.TextControl.DataField != null)
				{
					if (fields.Contains(accumulator.TextControl.DataField))
					{
						string name = accumulator.TextControl.DataField;
						Field field = fields[name];
						if (field != null)
						{
							if (field.fieldIndex >= 0)
							{
								value = field.Value;
							}
							if (field.fieldIndex == -2)
							{
								// Script values are applied for this section, and for the
								// control's parent section if that is a different one, before the
								// calculated field is read.
								section.ApplyScriptValues(report);
								Section parent = control.Parent as Section;
								if (parent != null && parent != section)
								{
									parent.ApplyScriptValues(report);
								}
								if (field.Formula != null)
								{
									// When the Formula names another field, that field's value
									// wins. If no such field exists, the calculated field's own
									// value is kept.
									name = field.Formula;
									value = field.Value;
									field = fields[name];
									if (field != null)
									{
										value = field.Value;
									}
								}
								else if (field.Value != null)
								{
									value = field.Value;
								}
								else
								{
									value = field.DefaultValue;
								}
							}
						}
					}
					else if (report.dataProvider.IsFreeForm)
					{
						value = report.dataProvider.GetFieldValue(accumulator.TextControl.DataField, false);
					}
				}
				// DBNull is dropped unless the accumulator counts nulls.
				if (value == DBNull.Value && !accumulator.CountsNulls())
				{
					continue;
				}
				double number = 0d;
				try
				{
					TextBox textBox = control as TextBox;
					// Count and DCount add 1 per record, whatever the value. Dates are stored as
					// OLE automation numbers, and the accumulator is flagged as holding dates.
					// Values that cannot be converted, such as "abc", count as 0.
					if (textBox != null && (textBox.SummaryFunc == SummaryFunc.Count || textBox.SummaryFunc == SummaryFunc.DCount))
					{
						number = 1d;
					}
					else if (value is double)
					{
						number = (double)value;
					}
					else if (value is DateTime)
					{
						accumulator.IsDate = true;
						number = ((DateTime)value).ToOADate();
					}
					else
					{
						number = Convert.ToDouble(value);
					}
				}
				catch (Exception)
				{
					number = 0d;
				}
				if (controlIndex != -1 && binding.DistinctFieldIndexes[controlIndex] != -1)
				{
					object distinct = null;
					if (fields.Contains(accumulator.TextControl.DataField))
					{
						distinct = fields[accumulator.TextControl.DistinctField].Value;
					}
					else if (report.dataProvider.IsFreeForm)
					{
						distinct = report.dataProvider.GetFieldValue(accumulator.TextControl.DistinctField, false);
					}
					// Distinct values are keyed by their text, with null as "".
					string distinctText = distinct == null ? "" : distinct.ToString();
					if (IsPendingTotal(accumulator, section))
					{
						accumulator.AddPendingDistinctValue(number, distinctText);
					}
					else
					{
						accumulator.AccumulateDistinct(number, distinctText);
					}
				}
				else if (IsPendingTotal(accumulator, section))
				{
					accumulator.AddPendingValue(number);
				}
				else
				{
					accumulator.Accumulate(number);
				}
			}
		}

		public void RetractTotals(Section section, ArrayList totals)
		{
			SectionBinding binding = (SectionBinding)bindingsBySection[section];
			if (binding == null)
			{
				return;
			}
			if (binding.Controls.Length == 0)
			{
				return;
			}
			if (totals == null)
			{
				return;
			}
			FieldCollection fields = report.AllFields();
			int count = totals.Count;
			for (int t = 0; t < count; t++)
			{
				SummaryCalculator.SummaryAccumulator accumulator = (SummaryCalculator.SummaryAccumulator)totals[t];
				// Accumulators without a text control are skipped, because there is no DataField
				// to read.
				if (accumulator.TextControl == null)
				{
					continue;
				}
				object value = null;
				if (fields.Contains(accumulator.TextControl.DataField))
				{
					value = fields[accumulator.TextControl.DataField].Value;
				}
				else if (report.dataProvider.IsFreeForm)
				{
					value = report.dataProvider.GetFieldValue(accumulator.TextControl.DataField, false);
				}
				if (value == DBNull.Value)
				{
					continue;
				}
				double number;
				try
				{
					number = Convert.ToDouble(value);
				}
				catch (Exception)
				{
					number = 0d;
				}
				// DistinctFieldIndexes is indexed by the control's position in its own section's
				// binding, as in AccumulateTotals; a control missing from it gets no distinct handling.
				SectionBinding controlBinding = (SectionBinding)bindingsBySection[report.Sections[accumulator.SectionIndex]];
				int controlIndex = controlBinding == null ? -1 : Array.IndexOf(controlBinding.Controls, accumulator.Control);
				if (controlIndex != -1 && controlBinding.DistinctFieldIndexes[controlIndex] != -1)
				{
					object distinct = null;
					if (fields.Contains(accumulator.TextControl.DataField))
					{
						distinct = fields[accumulator.TextControl.DistinctField].Value;
					}
					else if (report.dataProvider.IsFreeForm)
					{
						distinct = report.dataProvider.GetFieldValue(accumulator.TextControl.DistinctField, false);
					}
					string distinctText = distinct == null ? "" : distinct.ToString();
					if (IsPendingTotal(accumulator, section))
					{
						accumulator.RemovePendingDistinctValue(number, distinctText);
					}
					else
					{
						accumulator.RetractDistinct(number, distinctText);
					}
				}
				else if (IsPendingTotal(accumulator, section))
				{
					accumulator.RemovePendingValue(number);
				}
				else
				{
					accumulator.Retract(number);
				}
			}
		}

		/// <summary>
		/// Binding state for one section. Controls, DefaultFieldIndexes and DistinctFieldIndexes
		/// are parallel arrays of the same length.
		/// </summary>
		internal class SectionBinding
		{
			public ARControl[] Controls;

			/// <summary>
			/// A field position for each control. A value of -1 means no field was found (free-form
			/// lookup by name), and 0 is the placeholder for a chart or rich text box with no
			/// DataField.
			/// </summary>
			public int[] DefaultFieldIndexes;

			/// <summary>
			/// The position of each control's DistinctField, or -1 when the control is not a
			/// TextBox or has no DistinctField.
			/// </summary>
			public int[] DistinctFieldIndexes;

			/// <summary>
			/// Position of the section's group field, or -1 when the section has none.
			/// </summary>
			public int DataFieldIndex = -1;

			/// <summary>
			/// The latest group value set by UpdateSectionValue. HasSectionChanged compares it with
			/// PreviousValue, the value saved by CommitSectionValue.
			/// </summary>
			public object CurrentValue = null;

			public object PreviousValue = null;
		}
	}
}
