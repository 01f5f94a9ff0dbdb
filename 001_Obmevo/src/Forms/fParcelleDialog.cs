/*
 * Lets the user pick parcels for an intervention in a full-screen dialog. The constructor builds
 * the filter lists and the multi-check grid once. Each signal rebuilds the campaign, culture and
 * exploitation filters from the incoming data, then fills the grid with the parcels that match
 * them. Filter handlers are detached while this rebinding runs, so the grid is rebuilt once at the
 * end rather than on every intermediate change. On an OK close, the checked parcels go into the
 * result object that was created by the latest signal and are handed back through the channel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Lanlavik;
using Lanlavik.Windows.Forms;
using Dravator.Framework.Windows.Forms;
using Obmevo.Data;
using UIspw;
using UIspw.Theme;
using ControlsSizeHelper = Dravator.Framework.Windows.Forms.ControlsSizeHelper;
using Obmevo.Utils;
using System.ComponentModel;

namespace Obmevo.Forms
{
	[BuilderRegisterAttribute()]
	public partial class fParcelleDialog : Isa360Form
	{
		#region Member Variables

		/// <summary>
		/// The client panel is inset by this many pixels on every side, so its size is the form's
		/// size minus twice this value in each dimension.
		/// </summary>
		private const int _dialogBorderWidth = 2;
		/// <summary>
		/// Default row count of the culture list; it also caps the visible rows of the campaign
		/// drop-down.
		/// </summary>
		private const int _maxCultures = 4;
		private const int _maxExploitations = 3;
		/// <summary>
		/// Visible rows of the parcel grid, and the row count given to a culture or exploitation
		/// list when it is the only filter list shown.
		/// </summary>
		private const int _maxParcelles = 7;
		private BigResultBarOkCancel _resultBar = null;
		private ComboBox _campagnesCombo = null;
		private SPWBigComboBox _campagnesBigCombo = null;
		private ListViewForBigListBox _culturesList = null;
		private BigListBox _culturesBigList = null;
		private ListViewForBigListBox _exploitationsList = null;
		private BigListBox _exploitationsBigList = null;
		private BigDataGrid _parcellesBigGrid = null;
		/// <summary>
		/// Rebuilt from the signal data on every BuilderChannel_Signal; every Bind method reads
		/// from it.
		/// </summary>
		private fParcelleDialogData _data = null;
		/// <summary>
		/// Created fresh on each signal and filled in on closing, so it carries nothing over from
		/// an earlier use of the dialog.
		/// </summary>
		private fParcelleDialogResult _result = null;

		#endregion

		#region Constructors

		/// <summary>
		/// InitializeMyComponent creates _parcellesBigGrid, so the SelectionChanged hook has to
		/// come after it. The filter handlers are not attached here; they are first attached at the
		/// end of BuilderChannel_Signal.
		/// </summary>
		public fParcelleDialog()
		{
			// Call the designer stuff to initialize the components
			this.InitializeComponent();

			// Use whole screen
			ControlsSizeHelper.MakeFullScreen(this);

			// Intialize all my components programmatically
			InitializeMyComponent();

			// Hook up an event after all the controls are ready
			_parcellesBigGrid.SelectionChanged += new EventHandler<BigDataGrid.SelectionChangedEventArgs>(_parcellesBigGrid_SelectionChanged);

			// Collapse all the big comboboxes on a click
			BigComboBoxEx.CollapseAllOnControlClick(this);
		}

		#endregion

		#region Overriden Methods

		protected override void BuilderChannel_Closing(object sender, CancelEventArgs e)
		{
			// Only an OK close copies the checked parcels; on Cancel, or after CloseCritically,
			// Parcelles keeps whatever value the result object started with.
			if (this.DialogResult == DialogResult.OK)
				_result.Parcelles = _parcellesBigGrid.GetSelectedItems().Cast<Parcelle>().ToList<Parcelle>();
			BuilderChannel b = (BuilderChannel)sender;
			b.Result = _result;

			//On met le curseur d'attente avant la fermeture de la fenêtre de sélection
			Cursor.Current = Cursors.WaitCursor;
			Program.Temporised = true;
		}

		/// <summary>
		/// Detaching the filter handlers first keeps the combo and list resets below from each
		/// triggering a grid rebuild; BindParcelles is instead called once, explicitly, after the
		/// filters are in place.
		/// </summary>
		protected override void BuilderChannel_Signal(object sender, BuilderChannelEventArgs e)
		{
			RaiseFilterChanged(false);

			try
			{
				_data = new fParcelleDialogData((fInterventionData)(object)e.Data);
				_result = new fParcelleDialogResult();

				// BindParcelles restores whatever is checked before it swaps the data source, so
				// the previous signal's checked parcels must be cleared first or they would stay
				// selected.
				_parcellesBigGrid.ClearSelectedItems();
				this.BindCampagnes();
				this.BindCultures();
				this.BindExploitations();
				this.BindParcelles();

				// When the data already names a campaign for the parcels, the user cannot switch
				// campaigns; with a null or empty id the combo stays editable.
				_campagnesBigCombo.Enabled = string.IsNullOrEmpty(_data.IDCampagneParcelles);

				// Runs after the binding because it depends on how many exploitations were loaded.
				LayoutLeftPanel();
			}
			finally
			{
				// In finally, so the filters react to the user again even if loading the data
				// throws.
				RaiseFilterChanged(true);
			}

			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Flags the result and then sets Cancel, so the Closing handler hands back a result with
		/// CriticallyClosing set and no parcels copied.
		/// </summary>
		public override void CloseCritically()
		{
			_result.CriticallyClosing = true;
			this.DialogResult = DialogResult.Cancel;
		}

		#endregion

		#region Event Handlers

		private void Filter_SelectedIndexChanged(object sender, EventArgs e)
		{
			ActionHelper.Execute(() =>
			{
				using (new WaitCursor())
				{
					this.BindParcelles();
				}
			});
		}

		/// <summary>
		/// Both the culture list and the exploitation list share this handler.
		/// </summary>
		private void Filter_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			// The checked state changes only after ItemCheck returns, so the rebuild is posted
			// to run once the new state is in place.
			this.BeginInvoke((MethodInvoker)(() => ActionHelper.Execute(() =>
			{
				using (new WaitCursor())
				{
					this.BindParcelles();
				}
			})));
		}

		private void _parcellesBigGrid_SelectionChanged(object sender, BigDataGrid.SelectionChangedEventArgs e)
		{
			ActionHelper.Execute(() =>
			{
				// Keeps OK disabled while no parcel is checked, as it was set at creation.
				_resultBar.OkButton.Enabled = (this._parcellesBigGrid.GetSelectedItems().Count > 0);
				this.UpdatePlotFooter();
			});
		}

		#endregion

		#region Member Functions

		private void BindCampagnes()
		{
			Database db = _data.Db;
			_campagnesCombo.Items.Clear();
			_campagnesCombo.Items.AddRange(db.Campagnes);

			// The drop-down shows at most _maxCultures rows and scrolls beyond that: 6 campaigns
			// give 4 rows with a scroll bar, while 3 give 3 rows and none.
			_campagnesBigCombo.BLB.NbRows = Math.Min(_campagnesCombo.Items.Count, _maxCultures);
			_campagnesBigCombo.BLB.HaveScrollBar = (_campagnesCombo.Items.Count > _campagnesBigCombo.BLB.NbRows);
			_campagnesBigCombo.BLB.ReSynchronizeControls();

			BigComboBoxEx.AdjustElementsWidth(_campagnesBigCombo);

			// The campaign from the data is preselected; otherwise the first entry is. No filter
			// handler fires here because they are detached during the signal.
			Campagne c = _data.Campagne;
			if (c != null)
				_campagnesCombo.SelectedItem = c;
			else
				if (_campagnesCombo.Items.Count != 0)
					_campagnesCombo.SelectedIndex = 0;
		}

		private void BindCultures()
		{
			_culturesList.Clear();
			_culturesList.AddRangeItems(_data.GetCultures());
			_culturesBigList.ReSynchronizeControls();
		}

		private void BindExploitations()
		{
			List<Exploitation> exploitations = _data.GetExploitations();
			_exploitationsList.Clear();
			_exploitationsList.AddRangeItems(exploitations);
			_exploitationsBigList.ReSynchronizeControls();

			// A lone exploitation is checked automatically; LayoutLeftPanel then hides that list,
			// but the check still filters the parcels.
			if (exploitations.Count == 1)
			{
				_exploitationsList.CheckItem(0, true);
			}
			else
			{
				if (exploitations.Count != 0)
				{
					// With several exploitations, only the database default (if any) starts
					// checked; with none checked, the result depends on how GetParcelles treats an
					// empty list.
					Exploitation exploit = _data.Db.ExploitationDefaut;
					if (exploit != null)
						_exploitationsList.CheckItem(exploitations.IndexOf(exploit), true);
				}
			}
		}

		/// <summary>
		/// Reads the current state of all three filters, so every filter event leads here and the
		/// grid always reflects the full combination.
		/// </summary>
		private void BindParcelles()
		{
			Campagne campagne = _campagnesCombo.SelectedItem as Campagne;
			List<Culture> cultures = _culturesList.GetCheckedItems().Cast<Culture>().ToList<Culture>();
			List<Exploitation> exploitations = _exploitationsList.GetCheckedItems().Cast<Exploitation>().ToList<Exploitation>();
			List<Parcelle> parcelles = _data.GetParcelles(campagne, exploitations, cultures);

			// The checked parcels are captured before the data source is replaced and reapplied
			// afterwards, so changing a filter does not drop the user's selection.
			List<object> selected = _parcellesBigGrid.GetSelectedItems();
			// The grid is built with no scroll bar (see InitializeRightPanel); it switches to
			// automatic here once real data is bound.
			_parcellesBigGrid.HaveVerticalScrollBar = BigDataGrid.Visibility.Auto;
			_parcellesBigGrid.ShowEmptyRows = false;
			_parcellesBigGrid.DataSource = parcelles;
			_parcellesBigGrid.SetSelectedItems(selected);

			// false skips the one-time vertical stacking and only re-anchors the grid and realigns
			// the footer label with it.
			LayoutRightPanel(false);
			this.UpdatePlotFooter();
		}

		private BigDataGridColumn[] GetPlotDataGridColumns()
		{
			// The selector column supplies the check boxes that drive MultiChecked selection; the
			// column widths sum to 600. Surfaces show two decimals, which GetSurfaces matches, and
			// a parcel with no culture shows a resource placeholder.
			BigDataGridColumn[] columns =
			{
				new BigDataGridSelectorColumn() { Width = 50 },

				new BigDataGridTextBoxColumn()
				{
					HeaderText = ApplicationResources.Instance.GetString("ParcelleDialog.sPlotHeader"),
					MemberName = "Nom",
					TextAlign = ContentAlignment.TopCenter,
					Width = 220
				},

				new BigDataGridTextBoxColumn()
				{
					HeaderText = ApplicationResources.Instance.GetString("ParcelleDialog.sSurfaceHeader"),
					MemberName = "Surface",
					TextAlign = ContentAlignment.TopCenter,
					DisplayFormat = "0.00",
					Width = 90
				},

				new BigDataGridTextBoxColumn()
				{
					HeaderText = ApplicationResources.Instance.GetString("ParcelleDialog.sUnitHeader"),
					MemberName = "NomUnite",
					TextAlign = ContentAlignment.TopCenter,
					Width = 70
				},

				new BigDataGridTextBoxColumn()
				{
					HeaderText = ApplicationResources.Instance.GetString("ParcelleDialog.sCultureHeader"),
					MemberName = "NomCulture",
					NullValue = ApplicationResources.Instance.GetString("ParcelleDialog.sNoCulture"),
					TextAlign = ContentAlignment.TopCenter,
					Width = 170
				}
			};

			return columns;
		}

		private void InitializeMyComponent()
		{
			// Runs after MakeFullScreen, so Width and Height are already full-screen: an 800 × 600
			// form gives a panel at (2, 2) of 796 × 596.
			_clientPanel.Location = new Point(_dialogBorderWidth, _dialogBorderWidth);
			_clientPanel.Size = new Size(this.Width - _dialogBorderWidth * 2, this.Height - _dialogBorderWidth * 2);

			// The client panel is laid out before its children, because the left and right panels
			// are sized from it.
			InitializeClientPanel(_clientPanel);
			InitializeLeftPanel(_leftPanel);
			InitializeRightPanel(_rightPanel);
			InitializeTheme();
		}

		private void InitializeClientPanel(Control parent)
		{
			_resultBar = new BigResultBarOkCancel();
			parent.Controls.Add(_resultBar);
			_resultBar.OkButton.Enabled = false;
			// The OK/Cancel bar is placed in the client panel and starts with OK disabled until a
			// parcel is checked.
			ControlsSizeHelper.SetPercentOfParentSize(_resultBar, 70.0, 0.0);

			List<Control> controls = new List<Control>();
			List<double> values = new List<double>();

			//On positionne les panels de droite l'un au dessus de l'autre

			controls.Add(_leftPanel);
			values.Add(100.0);
			ControlsSizeHelper.LayoutVertically(controls, values);

			controls.Clear();
			values.Clear();
			controls.Add(_rightPanel);
			values.Add(100.0);
			controls.Add(_resultBar);
			values.Add(0.0);

			ControlsSizeHelper.LayoutVertically(controls, values);
			controls.Clear();
			values.Clear();

			//On positionne les panels de gauche et de droite l'un en face de l'autre

			controls.Add(_leftPanel);
			values.Add(30.0);
			controls.Add(_rightPanel);
			values.Add(100.0);
			ControlsSizeHelper.LayoutHorizontally(controls, values);

			// The horizontal pass moves only the two panels, so the result bar is shifted to sit
			// under the right panel.
			_resultBar.Left = _rightPanel.Left;
		}

		private void InitializeLeftPanel(Control parent)
		{
			// Create campaigns control
			_campagneLabel.Text = ApplicationResources.Instance.GetString("ParcelleDialog.sCampagnes");
			_campagnesCombo = new ComboBox();
			// The big combo wraps the plain ComboBox, which stays the source of the items and the
			// selection that BindCampagnes and BindParcelles use.
			_campagnesBigCombo = new SPWBigComboBox(_campagnesCombo, parent, AnchorStyles.Bottom, true, false);
			((Label)_campagnesBigCombo.InfoControl).TextAlign = ContentAlignment.TopCenter;
			_campagnesBigCombo.CurveStyle = CurvedPanel.CurveStyleEnum.None;
			_campagnesBigCombo.IsInputSquaredRatio = false;
			_campagnesBigCombo.InputControlPercentSize = 18.0;
			_campagnesBigCombo.BLB.CurveStyle = CurvedPanel.CurveStyleEnum.None;

			// Create cultures control
			_cultureLabel.Text = ApplicationResources.Instance.GetString("ParcelleDialog.sCultures");
			_culturesList = new ListViewForBigListBox();
			_culturesBigList = new SPWBigListBox(_culturesList, parent, true);
			_culturesBigList.CurveStyle = CurvedPanel.CurveStyleEnum.None;
			_culturesBigList.MaxLinesInCaption = 2;
			// Default row counts only; LayoutLeftPanel resets them on every signal depending on
			// which lists are shown.
			_culturesBigList.NbRows = _maxCultures;
			_culturesBigList.ScrollBar.ShowNextPreviousPage = true;
			_culturesBigList.ScrollBar.ShowNextPreviousRecord = false;

			// Create the exploitations control
			_exploitationLabel.Text = ApplicationResources.Instance.GetString("ParcelleDialog.sExploitations");
			_exploitationsList = new ListViewForBigListBox();
			_exploitationsBigList = new SPWBigListBox(_exploitationsList, parent, true);
			_exploitationsBigList.CurveStyle = CurvedPanel.CurveStyleEnum.None;
			_exploitationsBigList.MaxLinesInCaption = 2;
			_exploitationsBigList.NbRows = _maxExploitations;
			_exploitationsBigList.ScrollBar.ShowNextPreviousPage = true;
			_exploitationsBigList.ScrollBar.ShowNextPreviousRecord = false;
		}

		private void InitializeRightPanel(Control parent)
		{
			// Create the parcelles control

			_parcellesBigGrid = new BigDataGrid(parent, GetPlotDataGridColumns());
			_parcellesBigGrid.CurveStyle = CurvedPanel.CurveStyleEnum.None;
			_parcellesBigGrid.HeaderMaxLines = 2;
			// Starts without a scroll bar while the first layout runs; BindParcelles switches it
			// to automatic.
			_parcellesBigGrid.HaveVerticalScrollBar = BigDataGrid.Visibility.No;
			_parcellesBigGrid.VerticalScrollBarButtons = BigDataGrid.ScrollBarButtons.NextPreviousRecord;
			_parcellesBigGrid.MaxVisibleRows = _maxParcelles;
			_parcellesBigGrid.SelectionMode = BigDataGrid.SelectionType.MultiChecked;

			// The change the plot selection label's height just before the first layout
			_selectionLabel.Height = 30;

			// true performs the one-time vertical stacking of the grid and the selection label in
			// the right panel.
			LayoutRightPanel(true);
		}

		private void InitializeTheme()
		{
			AppThemeHelper.SetThemeItem<FormDialogBorderTheme>(this);
			AppThemeHelper.SetThemeItem<FormDialogTheme>(_clientPanel);
			AppThemeHelper.SetThemeItem<LateralBannerTheme>(_leftPanel);
			AppThemeHelper.SetThemeItem<FormTheme>(_rightPanel);

			AppThemeHelper.SetThemeItem<LabelOnBannerTheme>(_campagneLabel, _cultureLabel, _exploitationLabel);
			AppThemeHelper.SetThemeItem<LabelTheme>(_selectionLabel);
		}

		/// <summary>
		/// Runs on each signal. Which filters appear depends on the database's properties, and the
		/// exploitation list is also hidden when it holds a single, already checked, entry.
		/// </summary>
		private void LayoutLeftPanel()
		{
			Control parent = _campagneLabel.Parent;

			AppProperties props = AppProperties.Get(_data.Db);
			bool supportCulture = props.SupportParcellesCultureFilter;
			bool supportExploitation = props.SupportParcellesExploitationFilter;
			if (_exploitationsList.Items.Count == 1)
				supportExploitation = false;

			_cultureLabel.Visible = _culturesBigList.Visible = supportCulture;
			_exploitationLabel.Visible = _exploitationsBigList.Visible = supportExploitation;

			// Adjust the number of rows in the big controls
			if (supportCulture) _culturesBigList.NbRows = supportExploitation ? _maxCultures : _maxParcelles;
			if (supportExploitation) _exploitationsBigList.NbRows = supportCulture ? _maxExploitations : _maxParcelles;

			ControlsSizeHelper.MagnetToParent(_campagnesBigCombo, ControlsSizeHelper.MagneticAlign.Top | ControlsSizeHelper.MagneticAlign.Left | ControlsSizeHelper.MagneticAlign.Right);
			// All labels and lists take the combo's left edge and width, so the column of filters
			// lines up.
			int x = _campagnesBigCombo.Left;
			int width = _campagnesBigCombo.Width;
			Size size = new Size(width, 32);

			_campagneLabel.Left = x;
			_campagneLabel.Size = size;
			_cultureLabel.Left = x;
			_cultureLabel.Size = size;
			_culturesBigList.Left = x;
			_exploitationLabel.Left = x;
			_exploitationLabel.Size = size;
			_exploitationsBigList.Left = x;

			List<Control> controls = new List<Control>();
			List<double> values = new List<double>();

			// Hidden lists are left out of the stack entirely, so the visible filters close up
			// under the campaign combo.
			controls.Add(new LayoutSeparator(parent, 1, 5));
			values.Add(0.0);
			controls.Add(_campagneLabel);
			values.Add(0.0);
			controls.Add(_campagnesBigCombo);
			values.Add(0.0);

			if (supportCulture)
			{
				controls.Add(new LayoutSeparator(parent, 1, 1));
				values.Add(100.0);
				controls.Add(_cultureLabel);
				values.Add(0.0);
				controls.Add(_culturesBigList);
				values.Add(0.0);
			}

			if (supportExploitation)
			{
				controls.Add(new LayoutSeparator(parent, 1, 1));
				values.Add(100.0);
				controls.Add(_exploitationLabel);
				values.Add(0.0);
				controls.Add(_exploitationsBigList);
				values.Add(0.0);
			}

			controls.Add(new LayoutSeparator(parent, 1, 1));
			values.Add(100.0);
			ControlsSizeHelper.LayoutVertically(controls, values);
		}

		private void LayoutRightPanel(bool initializing)
		{
			Control parent = _parcellesBigGrid.Parent;
			if (initializing)
			{
				// During the first layout only the sides are anchored; the vertical position comes
				// from the stacking below.
				ControlsSizeHelper.MagnetToParent(_parcellesBigGrid, ControlsSizeHelper.MagneticAlign.Left | ControlsSizeHelper.MagneticAlign.Right);
				List<Control> controls = new List<Control>();
				List<double> values = new List<double>();

				controls.Add(new LayoutSeparator(parent, 1, 1));
				values.Add(100.0);
				controls.Add(_parcellesBigGrid);
				values.Add(0.0);
				controls.Add(new LayoutSeparator(parent, 1, 1));
				values.Add(100.0);
				controls.Add(_selectionLabel);
				values.Add(0.0);
				controls.Add(new LayoutSeparator(parent, 1, 1));
				values.Add(100.0);
				ControlsSizeHelper.LayoutVertically(controls, values);
			}

			// After every rebind the grid is re-anchored to the top, and the footer label follows
			// its left edge and width.
			ControlsSizeHelper.MagnetToParent(_parcellesBigGrid, ControlsSizeHelper.MagneticAlign.Top | ControlsSizeHelper.MagneticAlign.Left | ControlsSizeHelper.MagneticAlign.Right);
			_selectionLabel.Left = _parcellesBigGrid.Left;
			_selectionLabel.Width = _parcellesBigGrid.Width;
		}

		/// <summary>
		/// true attaches the filter handlers and false detaches them. A new delegate instance can
		/// remove the earlier one because delegates are equal when they wrap the same method on the
		/// same object.
		/// </summary>
		private void RaiseFilterChanged(bool raise)
		{
			EventHandler onFilterChanged = new EventHandler(Filter_SelectedIndexChanged);
			if (raise)
			{
				_campagnesCombo.SelectedIndexChanged += onFilterChanged;
			}
			else
			{
				_campagnesCombo.SelectedIndexChanged -= onFilterChanged;
			}

			ItemCheckEventHandler onFilterItemChecked = new ItemCheckEventHandler(Filter_ItemCheck);
			if (raise)
			{
				_culturesList.ItemCheck += onFilterItemChecked;
				_exploitationsList.ItemCheck += onFilterItemChecked;
			}
			else
			{
				_culturesList.ItemCheck -= onFilterItemChecked;
				_exploitationsList.ItemCheck -= onFilterItemChecked;
			}
		}

		private void UpdatePlotFooter()
		{
			// The footer is hidden when nothing is checked. Otherwise it uses the singular or
			// plural resource, formatted with the count, the summed surface and the folder's
			// surface unit.
			int n = _parcellesBigGrid.GetSelectedItems().Count;

			_selectionLabel.Visible = (n != 0);
			switch (n)
			{
				case 0:
					break;
				default:
					{
						string key = (n > 1) ? "ParcelleDialog.sSelectionN" : "ParcelleDialog.sSelection1";
						float surface = this.GetSurfaces(2);
						string unite = _data.Db.Dossier.NomUniteSurface;
						_selectionLabel.Text = ApplicationResources.Instance.GetString(key, n, surface, unite);
						break;
					}
			}
		}

		/// <summary>
		/// Each surface is rounded before the sum, so the total matches the two-decimal values in
		/// the grid: 1.236 and 2.004 show as 1.24 and 2.00 and add to 3.24. The sum is done in
		/// double and returned as a float.
		/// </summary>
		private float GetSurfaces(int decimals)
		{
			var l = _parcellesBigGrid.GetSelectedItems().Cast<Parcelle>();
			double value = l.Sum<Parcelle>(p => Math.Round((double)p.Surface, decimals));
			return Convert.ToSingle(value);
		}

		#endregion


	}
}
