/*
 * Builds one accumulator for each text box or report info control that has a summary type, then
 * writes the computed totals back into those controls while the report renders. ProcessSection or
 * ProcessAllSections must run first. They fill the shared Summaries list and set each section's
 * renderSnapshots and flags, and every later method reads that state. Values reach each
 * accumulator through its Accumulate and pending-value methods. ResetPageTotals and
 * ResetGroupSummaries restart the totals, and SetSummaryValues, SetPageCountValues and
 * ApplyDeferredValues move results or pending values into place. Release drops the report, layout
 * and list references.
 */
namespace DataDynamics.ActiveReports
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.IO;

	/// <summary>
	/// Calculates the summary values of the report's summary controls.
	/// </summary>
	internal class SummaryCalculator
	{
		private ActiveReport3 _report;
		private ReportLayout _pro;

		/// <summary>
		/// Holds every accumulator that ProcessSection registers, in section order and then control
		/// order. It stays null until the first one is added, so each reader checks for null first.
		/// </summary>
		internal ArrayList Summaries = null;

		public SummaryCalculator(ActiveReport3 report, ReportLayout process)
		{
			this._report = report;
			this._pro = process;
		}

		/// <summary>
		/// After this call, the methods that walk Summaries return at once.
		/// </summary>
		public void Release()
		{
			this._report = null;
			this._pro = null;
			this.Summaries = null;
		}

		/// <summary>
		/// Process all sections of the report
		/// </summary>
		public void ProcessAllSections()
		{
			// Sections are processed in index order, so Summaries ends up grouped by section.
			int n = this._pro.Sections.Count;
			for (int i = 0; i < n; i++)
				ProcessSection(i);
		}

		public void WriteSection(BinaryWriter writer, int sectionIndex)
		{
		}

		public void ReadSection(BinaryReader reader, int sectionIndex)
		{
		}

		/// <summary>
		/// Resets the section's snapshots and flags. Then, for each summary control, it builds an
		/// accumulator, works out its group index and Status, and registers it. Summaries is not
		/// cleared here, so calling this twice for one section appends a second accumulator for
		/// each control.
		/// </summary>
		public void ProcessSection(int sectionIndex)
		{
			int n, i;
			Section sect;
			ARControl ctrl;
			SectionType sectType;
			bool isGroupFooter;

			string summaryGroup = null;

			sect = this._pro.Sections[sectionIndex];

			// 清空section
			if (sect.renderSnapshots != null)
				sect.renderSnapshots.Clear();

			// Both flags start false. pageBreakEnabled is turned on below only when a summary in
			// this section needs its state saved.
			sect.pageBreakEnabled = false;
			sect.isMarkedForPrint = false;

			sectType = sect.Type;
			for (n = sect.Controls.Count, i = 0; i < n; i++)
			{
				ctrl = sect.Controls[i];
				TextBox txt = ctrl as TextBox;
				ReportInfo rpt = ctrl as ReportInfo;
				if (txt != null || rpt != null)
				{
					SummaryType sumType;
					if (txt == null)
					{
						// Report info only
						sumType = rpt.SummaryType;
					}
					else
						sumType = txt.SummaryType;

					if (sumType == SummaryType.None)
						continue;

					if (txt == null)
						summaryGroup = rpt.SummaryGroup;
					else
						summaryGroup = txt.SummaryGroup;

					// A SubTotal with no summary group gets no accumulator. Other kinds go on
					// without a group.
					if (summaryGroup == null || summaryGroup.Length == 0)
					{
						if (sumType == SummaryType.SubTotal)
						{
							continue;
						}
					}

					SummaryAccumulator sumInfo = new SummaryAccumulator();
					isGroupFooter = false;

					// Status -1 means SetSummaryValues does not write this value. The steps below
					// set it to 0 where the value should be shown.
					sumInfo.Status = -1;
					sumInfo.Control = ctrl;
					if (txt == null)
						sumInfo.InfoControl = rpt;
					else
						sumInfo.TextControl = txt;
					sumInfo.SummaryKind = sumType;
					// Report info controls have no running setting of their own. They run over all
					// records, or over the group when a group name is present, and not at all in
					// the report header.
					if (txt == null)
					{
						sumInfo.Running = SummaryRunning.All;
						if (summaryGroup != null)
							sumInfo.Running = SummaryRunning.Group;

						// in summary section, ignore it!
						if (sectType == SectionType.ReportHeader)
							sumInfo.Running = SummaryRunning.None;
					}
					else
						sumInfo.Running = txt.SummaryRunning;

					// fix the summary bug of Grand total in PageFooter and SummaryRunning != none
					if (sumInfo.SummaryKind == SummaryType.GrandTotal &&
						sumInfo.Running != SummaryRunning.None &&
						sect.Type == SectionType.PageFooter)
					{
						sumInfo.SummaryKind = SummaryType.PageTotal;
					}

					sumInfo.SectionIndex = sectionIndex;

					sumInfo.GroupIndex = -1; // not calc
					// Only SubTotal and PageCount summaries get a group. Every other kind keeps
					// GroupIndex -1, so ResetGroupSummaries reaches them only when called with -1.
					if (sumType == SummaryType.SubTotal || sumType == SummaryType.PageCount)
					{
						int level = this._pro.Sections.GetGroupFooterLevel(summaryGroup);
						// An unknown group name throws. A PageCount with no group name keeps
						// GroupIndex -1.
						if (level == -1)
						{
							if (summaryGroup != null && summaryGroup.Length != 0)
								throw new ReportException(string.Format(Resources2.ReportStrings.GetString("AggergatorException1", "SummaryGroup '{0}' doesn't exist."), summaryGroup)
									+ string.Format("Please check Control '{0}'", ctrl.Name));
							if (sumType == SummaryType.SubTotal)
								sumInfo.GroupIndex = 0; // GrandTotal in summary free.
						}
						else if (level >= this._pro.FirstGroupFooterIndex)
						{
							// Footer levels count backwards. With GroupCount 3 and
							// FirstGroupFooterIndex 5, a footer at level 6 gives 3 - (6 - 5) - 1 = 1.
							sumInfo.GroupIndex = this._pro.GroupCount - (level - this._pro.FirstGroupFooterIndex) - 1;
						}
						else
						{
							// Header levels count forwards, so a header at level 2 with
							// FirstGroupHeaderIndex 1 gives group 1.
							sumInfo.GroupIndex = level - this._pro.FirstGroupHeaderIndex;
						}
					}

					// Running summaries are shown where they sit, with three exceptions. In the
					// report header they are not registered at all. A report info PageCount, or a
					// text box PageCount that runs by group, keeps Status -1. A running PageTotal
					// in the page footer also keeps Status -1.
					if (sumInfo.GetRunning() != SummaryRunning.None)
					{
						if (sectType == SectionType.ReportHeader)
						{
							isGroupFooter = true;
						}
						else
						{
							if (sumInfo.GetSummaryKind() == SummaryType.PageCount)
							{
								if (rpt == null)
								{
									if (sumInfo.GetRunning() == SummaryRunning.All)
										sumInfo.Status = 0;
								}
							}
							else if (sectType != SectionType.PageFooter || sumInfo.GetSummaryKind() != SummaryType.PageTotal)
								sumInfo.Status = 0;
						}
					}
					else
					{
						// A non-running summary is shown only where its total is complete: a
						// SubTotal in a group footer or a PageTotal in the page footer.
						switch (sectType)
						{
							case SectionType.GroupFooter:
								if (sumType == SummaryType.SubTotal)
								{
									// Take GroupCount 3, FirstGroupFooterIndex 5 and this footer
									// at index 6. The bound is 3 - 1 - 1 = 1, so a SubTotal for
									// group 1 or 2 gets Status 0 here and one for group 0 does
									// not.
									if (sumInfo.GroupIndex >= this._pro.GroupCount - 1 -
										(sectionIndex - this._pro.FirstGroupFooterIndex))
										sumInfo.Status = 0;
								}
								break;
							case SectionType.PageFooter:
								if (sumType == SummaryType.PageTotal)
									sumInfo.Status = 0;
								break;
							default:
								break;
						}
						if (sumInfo.Status != 0)
							sect.pageBreakEnabled = true; // need save state
					}

					// isGroupFooter is true only for a running summary in the report header, and
					// such a summary is never registered.
					if (!isGroupFooter)
					{
						if (sumInfo.Status != 0)
						{
							sect.pageBreakEnabled = true; // need save state
							if (sect.renderSnapshots == null)
								sect.renderSnapshots = new ArrayList();
							if (rpt != null)
							{
								if (rpt.NewPageGroupSummaryBugFixed())
									sect.renderSnapshots.Add(sumInfo);
							}
							else
								sect.renderSnapshots.Add(sumInfo);

						}
						SummaryFunc sumFunc;
						if (txt != null)
							sumFunc = txt.SummaryFunc;
						else if (rpt != null)
							sumFunc = rpt.SummaryFunc;
						else
							sumFunc = SummaryFunc.Sum;
						// Only the D-prefixed functions set IsDistinct, which makes
						// FlushPendingValues go through AccumulateDistinct.
						switch (sumFunc)
						{
							case SummaryFunc.DSum:
							case SummaryFunc.DAvg:
							case SummaryFunc.DCount:
							case SummaryFunc.DVar:
							case SummaryFunc.DVarP:
							case SummaryFunc.DStdDev:
							case SummaryFunc.DStdDevP:
								sumInfo.IsDistinct = true;
								break;
							default:
								sumInfo.IsDistinct = false;
								break;
						}

						if (this.Summaries == null)
							this.Summaries = new ArrayList();
						// A report info control registers according to its two flags. The first
						// adds this accumulator. The second adds a non-running copy that is also
						// snapshotted. One control can therefore own zero, one or two
						// accumulators.
						if (rpt != null)
						{
							if (rpt.NewPageGroupSummaryBugFixed())
								this.Summaries.Add(sumInfo);
							if (rpt.NewPageGroupSumTotalBugFixed())
							{
								sect.pageBreakEnabled = true;
								// The clone shares the distinct-value set and the pending-value
								// lists with the original; only the totals and settings are
								// separate.
								SummaryAccumulator clone = sumInfo.Clone();
								clone.Running = SummaryRunning.None;
								this.Summaries.Add(clone);
								sect.renderSnapshots.Add(clone);
							}
						}
						else
							this.Summaries.Add(sumInfo);
					}
				}
			}
		}

		/// <summary>
		/// Restarts the totals of non-running page totals for each page. ResetTotals keeps pending
		/// values, so they can still be applied after the reset.
		/// </summary>
		public void ResetPageTotals()
		{
			if (this.Summaries == null)
				return;
			SummaryAccumulator item;
			int n = this.Summaries.Count;
			for (int i = 0; i < n; i++)
			{
				item = (SummaryAccumulator)this.Summaries[i];
				if (item.GetSummaryKind() == SummaryType.PageTotal &&
					item.GetRunning() == SummaryRunning.None)
				{
					item.ResetTotals();// reset for every page
				}
			}
		}

		/// <summary>
		/// Fully resets every accumulator whose GroupIndex equals level exactly, pending values
		/// included. Other groups are left untouched.
		/// </summary>
		public void ResetGroupSummaries(int level)
		{
			if (this.Summaries == null)
				return;
			SummaryAccumulator item;
			int n = this.Summaries.Count;
			for (int i = 0; i < n; i++)
			{
				item = (SummaryAccumulator)this.Summaries[i];
				if (item.GroupIndex == level)
				{
					item.Reset();
				}
			}
		}

		/// <summary>
		/// Calc the summary control value.
		/// </summary>
		/// <param name="sectionIndex">section index</param>
		public void UpdateSectionSummaries(int sectionIndex)
		{
			// Passing -1 turns off the sub-group zeroing in SetSummaryValues.
			SetSummaryValues(sectionIndex, -1);
		}

		/// <summary>
		/// Calc the summary controls value, baseGroupIndex when sub-group running
		/// </summary>
		/// <param name="secIndex">section index</param>
		/// <param name="baseGroupIndex">
		/// base group level for running group,
		/// -1 when not running group
		/// </param>
		public void SetSummaryValues(int secIndex, int baseGroupIndex)
		{
			// Computes every Status 0 accumulator of the section from its totals and sets the
			// result as the control's default bound value.
			if (this.Summaries == null)
				return;
			SummaryAccumulator item;
			int n = this.Summaries.Count;
			for (int i = 0; i < n; i++)
			{
				item = (SummaryAccumulator)this.Summaries[i];
				if (item.Status == 0 && item.SectionIndex == secIndex)
				{
					double val;
					if (item.GetSummaryKind() == SummaryType.PageCount)
					{
						// A page count is the value GetPageNumber returns plus one, so 0 gives 1.
						val = this._report.GetPageNumber() + 1;
					}
					else
					{
						SummaryFunc sumFunc;
						if (item.TextControl != null)
							sumFunc = item.TextControl.SummaryFunc;
						else if (item.InfoControl != null)
							sumFunc = item.InfoControl.SummaryFunc;
						else
							sumFunc = SummaryFunc.Sum;
						// The function is read from the control at call time. IsDistinct, however,
						// was fixed in ProcessSection.
						switch (sumFunc)
						{
							case SummaryFunc.Sum:
								val = item.Sum;
								break;
							case SummaryFunc.Avg:
								val = item.Sum / item.Count;
								break;
							case SummaryFunc.Count:
								val = item.Count;
								break;
							case SummaryFunc.Min:
								val = item.Min;
								break;
							case SummaryFunc.Max:
								val = item.Max;
								break;
							// Var uses (n·Σx² − (Σx)²)/(n(n−1)), and VarP divides by n² instead.
							// For the values 2 and 4: n is 2, Σx is 6 and Σx² is 20, so Var is (40
							// − 36)/2 = 2, VarP is 4/4 = 1 and StdDev is √2.
							case SummaryFunc.Var:
								if (item.Count <= 1)
									val = 0;
								else
									val = (item.Count * item.SumOfSquares - item.Sum * item.Sum) /
										(item.Count * (item.Count - 1));
								break;
							case SummaryFunc.VarP:
								if (item.Count <= 0)
									val = 0;
								else
									val = (item.Count * item.SumOfSquares - item.Sum * item.Sum) /
										(item.Count * item.Count);
								break;
							case SummaryFunc.StdDev:
								if (item.Count <= 1)
									val = 0;
								else
									val = Math.Sqrt((item.Count * item.SumOfSquares - item.Sum * item.Sum) /
										(item.Count * (item.Count - 1)));
								break;
							case SummaryFunc.StdDevP:
								if (item.Count <= 0)
									val = 0;
								else
									val = Math.Sqrt((item.Count * item.SumOfSquares - item.Sum * item.Sum) /
										(item.Count * item.Count));
								break;
							// The distinct cases follow the same rules using the distinct totals.
							// Sample measures give 0 for fewer than two values, and population
							// measures give 0 for none.
							case SummaryFunc.DSum:
								val = item.DistinctSum;
								break;
							case SummaryFunc.DAvg:
								val = item.DistinctSum / item.DistinctCount;
								break;
							case SummaryFunc.DCount:
								val = item.DistinctCount;
								break;
							case SummaryFunc.DVar:
								if (item.DistinctCount <= 1)
									val = 0;
								else
									val = (item.DistinctCount * item.DistinctSumOfSquares - item.DistinctSum * item.DistinctSum) /
										(item.DistinctCount * (item.DistinctCount - 1));
								break;
							case SummaryFunc.DVarP:
								if (item.DistinctCount <= 0)
									val = 0;
								else
									val = (item.DistinctCount * item.DistinctSumOfSquares - item.DistinctSum * item.DistinctSum) /
										(item.DistinctCount * item.DistinctCount);
								break;
							case SummaryFunc.DStdDev:
								if (item.DistinctCount <= 1)
									val = 0;
								else
									val = Math.Sqrt((item.DistinctCount * item.DistinctSumOfSquares - item.DistinctSum * item.DistinctSum) /
										(item.DistinctCount * (item.DistinctCount - 1)));
								break;
							case SummaryFunc.DStdDevP:
								if (item.DistinctCount <= 0)
									val = 0;
								else
									val = Math.Sqrt((item.DistinctCount * item.DistinctSumOfSquares - item.DistinctSum * item.DistinctSum) /
										(item.DistinctCount * item.DistinctCount));
								break;
							default:
								val = 0;
								break;
						}

						// While a sub-group runs, group-running summaries with GroupIndex at or
						// above baseGroupIndex show 0. For example, base 1 zeros groups 1 and 2
						// and leaves group 0.
						if (baseGroupIndex != -1)
						{
							if (item.GetRunning() == SummaryRunning.Group &&
								baseGroupIndex <= item.GroupIndex)
								val = 0; // reset value when sub-group running
						}
					}

					// For date summaries the number is read as an OLE Automation date, and the
					// control receives a DateTime.
					if (item.IsDate)
					{
						DateTime dt = DateTime.FromOADate(val);
						((IDesignableControl)item.Control).SetDefaultBoundValue(dt);
					}
					else
						((IDesignableControl)item.Control).SetDefaultBoundValue(val);
				}
			}
		}

		/// <summary>
		/// Refreshes only text box page counts that run over all pages and are shown, leaving other
		/// summaries as they are.
		/// </summary>
		public void SetPageCountValues(int secIndex)
		{
			if (this.Summaries == null)
				return;
			SummaryAccumulator item;
			int n = this.Summaries.Count;
			for (int i = 0; i < n; i++)
			{
				item = (SummaryAccumulator)this.Summaries[i];
				if (item.Status == 0 && item.SectionIndex == secIndex &&
					item.GetSummaryKind() == SummaryType.PageCount && item.GetRunning() == SummaryRunning.All)
				{
					double val = this._report.GetPageNumber() + 1;

					((IDesignableControl)item.Control).SetDefaultBoundValue(val);
				}
			}
		}

		/// <param name="amount">renew amount</param>
		public void ApplyDeferredValues(int amount)
		{
			// Moves up to amount pending values into the totals of every page total and every
			// running grand total. Other kinds keep their pending values.
			if (this.Summaries == null)
				return;
			SummaryAccumulator item;
			int n = this.Summaries.Count;
			for (int i = 0; i < n; i++)
			{
				item = (SummaryAccumulator)this.Summaries[i];
				switch (item.GetSummaryKind())
				{
					case SummaryType.PageTotal:
						item.FlushPendingValues(amount);
						break;
					case SummaryType.GrandTotal:
						if (item.GetRunning() != SummaryRunning.None)
							item.FlushPendingValues(amount);
						break;
					default:
						break;
				}
			}
		}

		public void ClearSummaries()
		{
			// Empties the list but keeps it, so later readers see zero items instead of null. The
			// sections' renderSnapshots are not touched.
			if (this.Summaries != null)
			{
				this.Summaries.Clear();
			}
		}

		#region SummaryAccumulator class
		/// <summary>
		/// SummaryAccumulator saves the range and count of a summary,
		/// also saves the summary control information.
		/// </summary>
		internal class SummaryAccumulator
		{
			public int SectionIndex;

			public SummaryType SummaryKind;

			public SummaryRunning Running;

			public int GroupIndex;	// control in this group for summary running
			/// <summary>
			/// 0 when SetSummaryValues writes this value into the control, -1 otherwise.
			/// </summary>
			public int Status;

			public bool IsDistinct;
			/// <summary>
			/// True when the last AccumulateDistinct added a new key. RetractDistinct reads it to
			/// decide whether the distinct totals must be undone.
			/// </summary>
			public bool DistinctChanged;

			public double SumOfSquares;
			public double Sum;
			public double Count;
			public double Min;
			/// <summary>
			/// These hold Min and Max from before the latest Accumulate, so Retract can undo
			/// exactly one step. After a reset they start at 0.
			/// </summary>
			public double PreviousMin;
			public double Max;
			public double PreviousMax;

			// save for Distinct
			public double DistinctSumOfSquares;
			public double DistinctSum;
			public double DistinctCount;
			/// <summary>
			/// StringDictionary lowercases its keys, so distinct values that differ only in case
			/// count once.
			/// </summary>
			private StringDictionary DistinctValues = null;
			/// <summary>
			/// Pending values are kept in the order they were added. RenewDistinctValues holds
			/// their keys at the same positions.
			/// </summary>
			private ArrayList RenewValues = null;
			private ArrayList RenewDistinctValues = null;

			/// <summary>
			/// Stays true after a reset until the next Accumulate. That call then starts the totals
			/// from its value instead of adding to zeros, which keeps Min and Max from sticking at
			/// 0.
			/// </summary>
			private bool isReset;

			public bool IsDate;

			public TextBox TextControl = null;
			public ReportInfo InfoControl = null;
			public ARControl Control = null;

			public SummaryAccumulator() { this.Reset(); }

			/// <summary>
			/// Clears the totals, the distinct set and both pending lists.
			/// </summary>
			public void Reset()
			{
				isReset = true;

				this.SumOfSquares = 0;
				this.Sum = 0;
				this.Count = 0;
				this.Min = 0;
				this.Max = 0;
				if (this.DistinctValues != null)
					this.DistinctValues.Clear();
				this.DistinctSumOfSquares = 0;
				this.DistinctSum = 0;
				this.DistinctCount = 0;
				if (this.RenewValues != null)
					this.RenewValues.Clear();
				if (this.RenewDistinctValues != null)
					this.RenewDistinctValues.Clear();
			}

			/// <summary>
			/// Same as Reset, except that pending values survive.
			/// </summary>
			public void ResetTotals()
			{
				isReset = true;

				this.SumOfSquares = 0;
				this.Sum = 0;
				this.Count = 0;
				this.Min = 0;
				this.Max = 0;
				if (this.DistinctValues != null)
					this.DistinctValues.Clear();
				this.DistinctSumOfSquares = 0;
				this.DistinctSum = 0;
				this.DistinctCount = 0;
			}

			/// <summary>
			/// After a reset, the values 5 then 3 give Sum 8, Count 2, Min 3 and Max 5, with
			/// PreviousMin and PreviousMax both 5.
			/// </summary>
			public void Accumulate(double val)
			{
				if (this.isReset)
				{
					this.SumOfSquares = val * val;
					this.Sum = val;
					this.Count = 1;

					this.PreviousMin = 0;
					this.Min = val;

					this.PreviousMax = 0;
					this.Max = val;

					this.isReset = false;
				}
				else
				{
					this.SumOfSquares += val * val;
					this.Sum += val;
					this.Count++;

					this.PreviousMin = this.Min;
					this.PreviousMax = this.Max;
					if (val < this.Min)
					{
						this.Min = val;
					}
					if (val > this.Max)
					{
						this.Max = val;
					}
				}
			}

			/// <summary>
			/// Subtracts sums and count exactly, and puts Min and Max back to their values from
			/// before the latest Accumulate.
			/// </summary>
			public void Retract(double val)
			{
				this.SumOfSquares -= val * val;
				this.Sum -= val;
				this.Count--;

				this.Min = this.PreviousMin;
				this.Max = this.PreviousMax;
			}

			public void AddPendingValue(double val)
			{
				if (this.RenewValues == null)
					this.RenewValues = new ArrayList();
				this.RenewValues.Add(val);
			}

			/// <summary>
			/// The distinct totals grow only for a key not seen since the reset. Every call,
			/// repeated key or not, also feeds the plain totals through Accumulate, which clears
			/// isReset. If the set was never created, only the plain totals change.
			/// </summary>
			public void AccumulateDistinct(double val, string distinctValue)
			{
				if (this.isReset)
				{
					if (this.DistinctValues == null)
						this.DistinctValues = new StringDictionary();
					this.DistinctValues.Add(distinctValue, null);
					this.DistinctSumOfSquares = val * val;
					this.DistinctSum = val;
					this.DistinctCount = 1;

					this.DistinctChanged = true;
				}
				else
				{
					if (this.DistinctValues != null)
					{
						if (!this.DistinctValues.ContainsKey(distinctValue))
						{
							this.DistinctValues.Add(distinctValue, null);
							this.DistinctChanged = true;

							this.DistinctSumOfSquares += val * val;
							this.DistinctSum += val;
							this.DistinctCount++;
						}
						else
							this.DistinctChanged = false;
					}
				}
				Accumulate(val);
			}

			/// <summary>
			/// Undoes one AccumulateDistinct. The distinct totals are rolled back only if that call
			/// added a new key.
			/// </summary>
			public void RetractDistinct(double val, string dval)
			{
				if (this.DistinctChanged)
				{
					this.DistinctSumOfSquares -= val * val;
					this.DistinctSum -= val;
					this.DistinctCount--;
					this.DistinctValues.Remove(dval);
				}
				Retract(val);
			}

			/// <summary>
			/// Suppose 5 values are pending and amount is 3. The first three are accumulated in
			/// order and removed, and two remain. An amount above the count is clamped.
			/// </summary>
			public void FlushPendingValues(int amount)
			{
				if (this.RenewValues == null || this.RenewValues.Count == 0)
					return;

				if (amount > this.RenewValues.Count)
					amount = this.RenewValues.Count;
				if (this.IsDistinct && this.RenewDistinctValues != null)
				{
					for (int i = 0; i < amount; i++)
					{
						AccumulateDistinct((double)this.RenewValues[i], (string)this.RenewDistinctValues[i]);
					}
					this.RenewValues.RemoveRange(0, amount);
					this.RenewDistinctValues.RemoveRange(0, amount);
				}
				else
				{
					for (int i = 0; i < amount; i++)
					{
						Accumulate((double)this.RenewValues[i]);
					}
					this.RenewValues.RemoveRange(0, amount);
				}
			}

			/// <summary>
			/// Drops the newest pending value, undoing the last AddPendingValue.
			/// </summary>
			public void RemovePendingValue(double val)
			{
				this.RenewValues.RemoveAt(this.RenewValues.Count - 1);
			}

			/// <summary>
			/// Adding the key and the value together keeps the two pending lists aligned index by
			/// index, which FlushPendingValues relies on.
			/// </summary>
			public void AddPendingDistinctValue(double val, string dval)
			{
				if (this.RenewDistinctValues == null)
					this.RenewDistinctValues = new ArrayList();
				this.RenewDistinctValues.Add(dval);
				AddPendingValue(val);
			}

			public void RemovePendingDistinctValue(double val, string dval)
			{
				this.RenewDistinctValues.RemoveAt(this.RenewDistinctValues.Count - 1);
				RemovePendingValue(val);
			}

			/// <summary>
			/// Only text boxes can count nulls, so report info controls always give false.
			/// </summary>
			public bool CountsNulls()
			{
				return this.TextControl != null && this.TextControl.CountNullValues;
			}

			public SummaryType GetSummaryKind()
			{
				return this.SummaryKind;
			}

			public SummaryRunning GetRunning()
			{
				return this.Running;
			}

			/// <summary>
			/// Copies every setting and total. The distinct set and both pending lists are shared
			/// by reference, so adding or flushing pending values on either copy affects both.
			/// </summary>
			public SummaryAccumulator Clone()
			{
				SummaryAccumulator clone = new SummaryAccumulator();
				clone.SectionIndex = this.SectionIndex;

				clone.TextControl = this.TextControl;
				clone.InfoControl = this.InfoControl;
				clone.SummaryKind = this.SummaryKind;
				clone.Running = this.Running;

				clone.GroupIndex = this.GroupIndex;
				clone.Status = this.Status;

				clone.IsDistinct = this.IsDistinct;
				clone.DistinctChanged = this.DistinctChanged;

				clone.Sum = this.Sum;
				clone.SumOfSquares = this.SumOfSquares;
				clone.Count = this.Count;
				clone.Min = this.Min;
				clone.PreviousMin = this.PreviousMin;
				clone.Max = this.Max;
				clone.PreviousMax = this.PreviousMax;
				clone.DistinctValues = this.DistinctValues;
				clone.DistinctSum = this.DistinctSum;
				clone.DistinctSumOfSquares = this.DistinctSumOfSquares;
				clone.DistinctCount = this.DistinctCount;

				clone.isReset = this.isReset;
				clone.RenewValues = this.RenewValues;
				clone.RenewDistinctValues = this.RenewDistinctValues;
				clone.Control = this.Control;
				clone.IsDate = this.IsDate;
				return clone;
			}
		}
		#endregion
	}
}
