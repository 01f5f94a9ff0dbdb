/*
 * Runs a full-screen help dialog: a left menu of two toggle buttons and a close button, and a
 * right panel built around an embedded web browser. When the help button is selected, the browser
 * shows a local HTML help file next to a scroll bar that drives the browser with synthesized key
 * presses. When the about button is selected, it shows a legal text, a version label and an image
 * instead. Whenever the form gains focus or is shown, a zipped help archive, if present, is
 * unpacked behind a waiting dialog before the help page is displayed. Menu buttons are disabled
 * while the browser loads and re-enabled when the document completes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Lanlavik;
using Obmevo;
using Obmevo.Utils;
using AppContext = Obmevo.Utils.AppContext;
using Obmevo.Properties;

using Dravator.Framework.Windows.Forms;

using Lanlavik.Windows.Forms;
using Lanlavik.Windows.Forms.Resources;
using Lanlavik.Windows.Forms.Extenders;
using Lanlavik.Progiciel.Windows.Forms;
using Lanlavik.Progiciel.Windows.Forms.Extenders;
using Dravator.Framework;
using Dravator.Framework.IO;
using Dravator.Framework.Drawing;


namespace Dravator.Forms
{
	/// <summary>
	/// The critical-close contract only sets DialogResult to Abort, and the app-switch and closing
	/// treatments do nothing.
	/// </summary>
	[BuilderRegister]
		public class fHelp : System.Windows.Forms.Form, ICriticalClosingForm, ISwitchAppNotifier
		{
			#region Variables locales

			private bool _disposed;
			private LocalizedTextProvider ltp;
			private Lanlavik.Progiciel.Windows.Forms.FormManager fm;
			private Lanlavik.Windows.Forms.BuilderChannel bc;
			private Lanlavik.Windows.Forms.Extenders.ResourceIDPropertyItem resourceIDPropertyItem1;
			private Lanlavik.Progiciel.Windows.Forms.Extenders.BackColorIsaPropertyItem backColorIsaPropertyItem1;
			private Lanlavik.Progiciel.Windows.Forms.Extenders.ForeColorIsaPropertyItem foreColorIsaPropertyItem1;
			private Lanlavik.Windows.Forms.Extenders.ParentFontPropertyItem parentFontPropertyItem1;
			private Lanlavik.Progiciel.Windows.Forms.Extenders.ForeColorIsaPropertyItem foreColorIsaPropertyItem2;
			private Lanlavik.Windows.Forms.Extenders.ParentFontPropertyItem parentFontPropertyItem2;
			private Lanlavik.Windows.Forms.Extenders.ParentFontPropertyItem parentFontPropertyItem3;
			private System.Windows.Forms.Label lWarning;
			private System.Windows.Forms.Panel pBack;
			private Lanlavik.Windows.Forms.Extenders.ParentFontPropertyItem parentFontPropertyItem4;
			private System.Windows.Forms.Panel pRight;
			private System.Windows.Forms.Panel pLeft;
			private Dravator.Framework.Windows.Forms.BigButton _bbHelp;
			private Dravator.Framework.Windows.Forms.BigButton _bbApropos;
			private Dravator.Framework.Windows.Forms.BigButton _bbReturn;
			private System.Windows.Forms.Panel pHelp;
			private Lanlavik.Windows.Forms.Extenders.ParentFontPropertyItem parentFontPropertyItem5;
			private System.Windows.Forms.WebBrowser webBrowser1;
			private Lanlavik.Windows.Forms.Extenders.ParentFontPropertyItem parentFontPropertyItem7;
			private Dravator.Framework.Windows.Forms.BigControlBaseRadioGroup _radioGroup;
			private Dravator.Framework.Windows.Forms.BigTitleBar ttbHelp;
			/// <summary>
			/// Legal text cached on the first ShowAbout call, with each CRLF turned into an HTML
			/// line break so the browser keeps the line layout.
			/// </summary>
			private string _aboutText;
			private Dravator.Framework.Windows.Forms.BigListScrollBar _scrollbarHelp;
			private Dravator.Framework.Windows.Forms.BigPngPictureBox _copyrightImg;
			/// <summary>
			/// Version label, filled from AppVersion in bc_Signal and visible only while the about
			/// page is selected.
			/// </summary>
			private Label vLabel;

			#endregion

			#region Form life cycle

			/// <summary>
			/// The steps are ordered: InitializeComponent must create fm, ltp and the browser
			/// before they are initialized, and InitializeMyComponent lays out the panels that
			/// InitializeComponent built.
			/// </summary>
			public fHelp()
			{
				this.InitializeComponent();

				this.fm.Initialize();

				this.ltp.LoadResources();

				// Suppressing script errors keeps the embedded browser from raising its own error
				// dialogs over the help pages.
				this.webBrowser1.ScriptErrorsSuppressed = true;
				// DocumentCompleted is the only place that re-enables the menu after Navigate or
				// ShowAbout disables it.
				this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
				// Under Mono the form itself takes no focus while the browser holds it, so the help
				// is also unpacked when the form shows.
				this.Shown += new System.EventHandler(this.fHelp_GotFocus);

				this.InitializeMyComponent();
			}

			/// <summary>
			/// Fires after a help page or the about text has finished loading, so the user cannot
			/// switch pages mid-load.
			/// </summary>
			private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
			{
				this.EnableNavigate();
			}

			private void DisableNavigate()
			{
				this._bbApropos.Enabled = false;
				this._bbHelp.Enabled = false;
				this._bbReturn.Enabled = false;
				this._scrollbarHelp.Enabled = false;

				// DoEvents pumps pending messages so the disabled state is painted before the
				// browser starts loading; it can also run other queued events at this point.
				Application.DoEvents();
			}
			private void EnableNavigate()
			{
				this._bbApropos.Enabled = true;
				this._bbHelp.Enabled = true;
				this._bbReturn.Enabled = true;
				this._scrollbarHelp.Enabled = true;
				
				Application.DoEvents();
			}

			/// <summary>
			/// Used around the unzip dialog; the finally block in UnzipHelpIfNeeded pairs it with
			/// EnableAllControls even when the dialog throws.
			/// </summary>
			private void DisableAllControls()
			{
				this._bbApropos.Enabled = false;
				this._bbHelp.Enabled = false;
				this._bbReturn.Enabled = false;
				this._scrollbarHelp.Enabled = false;

				Application.DoEvents();
			}
			private void EnableAllControls()
			{
				this._bbApropos.Enabled = true;
				this._bbHelp.Enabled = true;
				this._bbReturn.Enabled = true;
				this._scrollbarHelp.Enabled = true;

				Application.DoEvents();
			}

			~fHelp()
			{
				Dispose(false);
			}

			/// <summary>
			/// The flag is only recorded; base.Dispose runs on every call, whether from Dispose or
			/// from the finalizer.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				if (!_disposed)
				{
					_disposed = true;
				}
				base.Dispose(disposing);
			}

			#endregion

			#region Initialization
	
			/// <summary>
			/// Lays the form out as a title bar over pBack, splits pBack into the menu and content
			/// panels, then creates and stacks the menu buttons. Each layout string has one entry
			/// per control in list order, so "7.5, *" pairs with the title bar and pBack.
			/// </summary>
			private void InitializeMyComponent()
			{
				this.MakeFullScreen();
				this.ttbHelp.Text = AppContext.Instance.AppName;

				List<Control> lControlsLayout;
				
				lControlsLayout = new List<Control>();
				lControlsLayout.Add(this.ttbHelp);
				lControlsLayout.Add(this.pBack);
				lControlsLayout.LayoutVertically("7.5, *", 100);

				// Layout des deux parties du form
				lControlsLayout.Clear();
				lControlsLayout.Add(this.pLeft);
				lControlsLayout.Add(this.pRight);
				lControlsLayout.LayoutHorizontally("19,*", 100);

				// InitializeComponent does not create these fields, so on first run each null
				// check is true and the controls are built here.
				if (this._radioGroup == null)
				{
					this._radioGroup = new BigControlBaseRadioGroup();
					// Clicking the selected toggle does not clear the selection, so either help or
					// about stays chosen and MajVisual always has a page to show.
					this._radioGroup.CanUnselectByClick = false;
					this._radioGroup.SelectedControlChanged += new EventHandler(_radioGroup_SelectedControlChanged);
				}

				if (this._bbHelp == null)
				{
					this._bbHelp = new BigButton(null, null, null, this.pLeft, BigControlBase.VisibleElementsEnum.InputVisible);
					this._bbHelp.InfoControl.Text = ApplicationResources.Instance.GetString("HelpDialog.sHelpButton");
					if (this._bbHelp.InfoControl is Label)
					{
						((Label)this._bbHelp.InfoControl).TextAlign = ContentAlignment.TopCenter;
					}
					this._bbHelp.IsToggle = true;
				}
				if (this._bbApropos == null)
				{
					this._bbApropos = new BigButton(null, null, null, this.pLeft, BigControlBase.VisibleElementsEnum.InputVisible);
					this._bbApropos.InfoControl.Text = ApplicationResources.Instance.GetString("HelpDialog.sAboutButton");
					if (this._bbApropos.InfoControl is Label)
					{
						((Label)this._bbApropos.InfoControl).TextAlign = ContentAlignment.TopCenter;
					}
					this._bbApropos.IsToggle = true;
				}
				if (this._bbReturn == null)
				{
					this._bbReturn = new BigButton(AlphaImage.GetAlphaImageFromApplicationResource("I_PORTE.png"),
						AlphaImage.GetAlphaImageFromApplicationResource("I_PORTE_I.png"),
						null, this.pLeft, BigControlBase.VisibleElementsEnum.InputAndImageVisible);
					this._bbReturn.InfoControl.Text = ApplicationResources.Instance.GetString("HelpDialog.sCloseButton");
					this._bbReturn.SetPercentOfScreenSize(0, 22);
					this._bbReturn.InputControlPercentSize = 60;
					if (this._bbReturn.InfoControl is Label)
					{
						((Label)this._bbReturn.InfoControl).TextAlign = ContentAlignment.TopCenter;
					}
					this._bbReturn.InputControlAnchor = AnchorStyles.Top;

					this._bbReturn.Click += new EventHandler(this._bbReturn_Click);
				}
				lControlsLayout.Clear();
				lControlsLayout.Add(new LayoutSeparator(this.pLeft, 1f, 1));
				lControlsLayout.Add(this._bbHelp);
				lControlsLayout.Add(new LayoutSeparator(this.pLeft, 1f, 1));
				lControlsLayout.Add(this._bbApropos);
				lControlsLayout.Add(new LayoutSeparator(this.pLeft, 1f, 1));
				lControlsLayout.Add(new LayoutSeparator(this.pLeft, 1f, 1));
				lControlsLayout.Add(this._bbReturn);
				lControlsLayout.Add(new LayoutSeparator(this.pLeft, 1f, 1));
				// Eight entries match the eight list items in order: separators, help button,
				// separator, about button, two separators, close button, separator.
				lControlsLayout.LayoutVertically("*,0,*,0,*,* ,0,*", 85);

				this._bbHelp.MagnetToParent(ControlsSizeHelper.MagneticAlign.CenterHorizontal);
				this._bbApropos.MagnetToParent(ControlsSizeHelper.MagneticAlign.CenterHorizontal);
				this._bbReturn.MagnetToParent(ControlsSizeHelper.MagneticAlign.CenterHorizontal);
				// Only help and about join the radio group; the close button stays outside it and
				// just closes the form.
				this._radioGroup.AddControl(this._bbHelp);
				this._radioGroup.AddControl(this._bbApropos);
			

				this.pHelp.SetPercentOfParentSize(100, 100);
				this.pHelp.MagnetToParent(ControlsSizeHelper.MagneticAlign.CenterVertically);

				if (this._scrollbarHelp == null)
				{
					// The scroll bar does not scroll the browser itself; its Command event is
					// turned into key presses sent to the browser.
					this._scrollbarHelp = new BigListScrollBar(3, 3, 3, 3, 3);

					this._scrollbarHelp.SetPercentOfScreenSize(6.5, 0);

					this.pHelp.Controls.Add(this._scrollbarHelp);

					this._scrollbarHelp.Command += new BigListControlScrollBarBase.CommandEventHandler(this._scrollbarHelp_Command);

					// Only the page and line arrows are shown, matching the four commands that
					// _scrollbarHelp_Command maps to keys.
					this._scrollbarHelp.ShowFirstLastRecord = false;
					
					this._scrollbarHelp.ShowNextPreviousPage = true;

					this._scrollbarHelp.ShowNextPreviousRecord = true;

					this.pHelp.Controls.Add(this._scrollbarHelp);
				}

				if (this._copyrightImg == null)
				{
					this._copyrightImg = new BigPngPictureBox(AlphaImage.GetAlphaImageFromApplicationResource("a-propos.png"), null, this.pHelp);
				}

				if (this.vLabel == null)
				{
					this.vLabel = new Label();
				}

				this.vLabel.Parent = this.pHelp;
				this.vLabel.TextAlign = ContentAlignment.TopRight;
				// Constitution de la liste
				lControlsLayout.Clear();
				lControlsLayout.Add(this.webBrowser1);
				lControlsLayout.Add(this._scrollbarHelp);
				// Puts the browser and its scroll bar side by side, the browser taking the
				// remaining width.
				lControlsLayout.LayoutHorizontally("*, 0", 100);

				this.InitializeTheme();

				// Releases the separators created for the menu layout once all layouts using them
				// are done.
				LayoutSeparator.releaseAllLayoutSeparators();

			}

			/// <summary>
			/// Binds each panel, the scroll bar, the image and the version label to an application
			/// theme entry, so their colors follow the current theme.
			/// </summary>
			private void InitializeTheme()
			{
				AppThemeManager.Instance.SetThemeItem(this, AppThemeItemNumber.BackgroundColorBlank);
				AppThemeManager.Instance.SetThemeItem(this.ttbHelp, AppThemeItemNumber.ForeBackgroundColorHighlighted);
				AppThemeManager.Instance.SetThemeItem(this.pBack, AppThemeItemNumber.BackgroundColorBlank);
				AppThemeManager.Instance.SetThemeItem(this.pLeft, AppThemeItemNumber.BackgroundColorMenu);
				AppThemeManager.Instance.SetThemeItem(this.pRight, AppThemeItemNumber.BackgroundColorBlank);
				AppThemeManager.Instance.SetThemeItem(this.pHelp, AppThemeItemNumber.BackgroundColorBlank);
				AppThemeManager.Instance.SetThemeItem(this._scrollbarHelp, AppThemeItemNumber.BackgroundColor);
				AppThemeManager.Instance.SetThemeItem(this._copyrightImg, AppThemeItemNumber.BackgroundColorBlank);
				AppThemeManager.Instance.SetThemeItem(this.vLabel, AppThemeItemNumber.ForeColorTitlePage);
			}

			/// <summary>
			/// Builds the nesting pBack holding pLeft and pRight, pRight holding pHelp, pHelp
			/// holding the browser. It registers the extender items with ltp and fm and wires the
			/// builder channel and form events; sizes here are later replaced by the layout in
			/// InitializeMyComponent.
			/// </summary>
			private void InitializeComponent() 
			{
				System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fHelp));
				this.ltp = new Lanlavik.Windows.Forms.Resources.LocalizedTextProvider();
				this.ttbHelp = new Dravator.Framework.Windows.Forms.BigTitleBar();
				this.resourceIDPropertyItem1 = new Lanlavik.Windows.Forms.Extenders.ResourceIDPropertyItem(this.ttbHelp);
				this.fm = new Lanlavik.Progiciel.Windows.Forms.FormManager();
				this.backColorIsaPropertyItem1 = new Lanlavik.Progiciel.Windows.Forms.Extenders.BackColorIsaPropertyItem(this.ttbHelp);
				this.foreColorIsaPropertyItem1 = new Lanlavik.Progiciel.Windows.Forms.Extenders.ForeColorIsaPropertyItem(this.ttbHelp);
				this.parentFontPropertyItem1 = new Lanlavik.Windows.Forms.Extenders.ParentFontPropertyItem(this.ttbHelp);
				this.lWarning = new System.Windows.Forms.Label();
				this.foreColorIsaPropertyItem2 = new Lanlavik.Progiciel.Windows.Forms.Extenders.ForeColorIsaPropertyItem(this.lWarning);
				this.parentFontPropertyItem2 = new Lanlavik.Windows.Forms.Extenders.ParentFontPropertyItem(this.lWarning);
				this.parentFontPropertyItem3 = new Lanlavik.Windows.Forms.Extenders.ParentFontPropertyItem(this);
				this.pBack = new System.Windows.Forms.Panel();
				this.pRight = new System.Windows.Forms.Panel();
				this.pHelp = new System.Windows.Forms.Panel();
				this.webBrowser1 = new System.Windows.Forms.WebBrowser();
				this.pLeft = new System.Windows.Forms.Panel();
				this.parentFontPropertyItem4 = new Lanlavik.Windows.Forms.Extenders.ParentFontPropertyItem(this.pBack);
				this.parentFontPropertyItem5 = new Lanlavik.Windows.Forms.Extenders.ParentFontPropertyItem(this.pHelp);
				this.parentFontPropertyItem7 = new Lanlavik.Windows.Forms.Extenders.ParentFontPropertyItem(this.webBrowser1);
				this.bc = new Lanlavik.Windows.Forms.BuilderChannel();
				this.pBack.SuspendLayout();
				this.pRight.SuspendLayout();
				this.pHelp.SuspendLayout();
				this.SuspendLayout();
				// 
				// ltp
				// 
				this.ltp.ExtendedCollection.Add(this.resourceIDPropertyItem1);
				// 
				// ttbHelp
				// 
				this.ttbHelp.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(255)))));
				this.ttbHelp.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
				this.ttbHelp.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(57)))), ((int)(((byte)(52)))), ((int)(((byte)(206)))));
				this.ttbHelp.Location = new System.Drawing.Point(0, 0);
				this.ttbHelp.Name = "ttbHelp";
				this.ttbHelp.Size = new System.Drawing.Size(240, 24);
				this.ttbHelp.TabIndex = 4;
				this.ttbHelp.Text = "tTitleBar1";
				this.resourceIDPropertyItem1.ResourceID = "Param.sHelpTitle";
				// 
				// fm
				// 
				this.fm.ExtendedCollection.Add(this.backColorIsaPropertyItem1);
				this.fm.ExtendedCollection.Add(this.foreColorIsaPropertyItem1);
				this.fm.ExtendedCollection.Add(this.parentFontPropertyItem1);
				this.fm.ExtendedCollection.Add(this.foreColorIsaPropertyItem2);
				this.fm.ExtendedCollection.Add(this.parentFontPropertyItem2);
				this.fm.ExtendedCollection.Add(this.parentFontPropertyItem3);
				this.fm.ExtendedCollection.Add(this.parentFontPropertyItem4);
				this.fm.ExtendedCollection.Add(this.parentFontPropertyItem5);
				this.fm.ExtendedCollection.Add(this.parentFontPropertyItem7);
				this.fm.Owner = this;
				this.backColorIsaPropertyItem1.ColorIsa = Lanlavik.Progiciel.Windows.Forms.ColorIsa.Tool5Background;
				this.foreColorIsaPropertyItem1.ColorIsa = Lanlavik.Progiciel.Windows.Forms.ColorIsa.Tool5Foreground;
				this.parentFontPropertyItem1.ParentFont = false;
				// 
				// lWarning
				// 
				this.lWarning.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
				this.lWarning.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(206)))), ((int)(((byte)(36)))), ((int)(((byte)(33)))));
				this.lWarning.Location = new System.Drawing.Point(32, 48);
				this.lWarning.Name = "lWarning";
				this.lWarning.Size = new System.Drawing.Size(160, 160);
				this.lWarning.Text = resources.GetString("lWarning.Text");
				this.lWarning.TextAlign = System.Drawing.ContentAlignment.TopCenter;
				this.foreColorIsaPropertyItem2.ColorIsa = Lanlavik.Progiciel.Windows.Forms.ColorIsa.MessageTitleFore;
				this.parentFontPropertyItem2.ParentFont = false;
				this.parentFontPropertyItem3.ParentFont = false;
				// 
				// pBack
				// 
				this.pBack.BackColor = System.Drawing.SystemColors.Desktop;
				this.pBack.Controls.Add(this.pRight);
				this.pBack.Controls.Add(this.pLeft);
				this.pBack.Location = new System.Drawing.Point(29, 61);
				this.pBack.Name = "pBack";
				this.pBack.Size = new System.Drawing.Size(570, 313);
				// 
				// pRight
				// 
				this.pRight.Controls.Add(this.pHelp);
				this.pRight.Location = new System.Drawing.Point(173, 35);
				this.pRight.Name = "pRight";
				this.pRight.Size = new System.Drawing.Size(370, 244);
				// 
				// pHelp
				// 
				this.pHelp.Controls.Add(this.webBrowser1);
				this.pHelp.Location = new System.Drawing.Point(3, 3);
				this.pHelp.Name = "pHelp";
				this.pHelp.Size = new System.Drawing.Size(334, 238);
				// 
				// webBrowser1
				// 
				this.webBrowser1.Location = new System.Drawing.Point(0, 0);
				this.webBrowser1.Name = "webBrowser1";
				this.webBrowser1.Size = new System.Drawing.Size(254, 238);
				// 
				// pLeft
				// 
				this.pLeft.Location = new System.Drawing.Point(18, 32);
				this.pLeft.Name = "pLeft";
				this.pLeft.Size = new System.Drawing.Size(149, 247);
				this.parentFontPropertyItem4.ParentFont = false;
				this.parentFontPropertyItem5.ParentFont = false;
				this.parentFontPropertyItem7.ParentFont = false;
				this.bc.Owner = this;
				this.bc.Closing += new System.ComponentModel.CancelEventHandler(this.bc_Closing);
				this.bc.Signal += new Lanlavik.Windows.Forms.BuilderChannelEventHandler(this.bc_Signal);
				// 
				// fHelp
				// 
				this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
				this.BackColor = System.Drawing.Color.White;
				this.ClientSize = new System.Drawing.Size(638, 455);
				this.Controls.Add(this.pBack);
				this.Controls.Add(this.ttbHelp);
				this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular);
				this.MaximizeBox = false;
				this.MinimizeBox = false;
				this.Name = "fHelp";
				this.Text = "Forme de base LANLAVIK Progiciel";
				this.Load += new System.EventHandler(this.fHelp_Load);
				this.Closed += new System.EventHandler(this.fHelp_Closed);
				this.GotFocus += new System.EventHandler(this.fHelp_GotFocus);
				this.pBack.ResumeLayout(false);
				this.pRight.ResumeLayout(false);
				this.pHelp.ResumeLayout(false);
				this.ResumeLayout(false);

			}

			#endregion

			#region Event builder

			/// <summary>
			/// Shows the wait cursor while the builder prepares the form; bc_Signal sets it back to
			/// the default.
			/// </summary>
			private void bc_Closing(object sender, CancelEventArgs e)
			{
				// Bricolage pour s'assurer que le Timer du programme ne déclenche pas un logout au cours de la préparation du writing
				Program.Temporised = true;

				System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
			}

			/// <summary>
			/// Pushing the help button selects it in the radio group, whose change handler calls
			/// MajVisual to show the first help page.
			/// </summary>
			private void bc_Signal(object sender, BuilderChannelEventArgs e)
			{
				this.vLabel.Text = AppContext.Instance.AppVersion;
				this._bbHelp.Pushed = true;
				System.Windows.Forms.Cursor.Current = Cursors.Default;
			}

			#endregion

			#region Form events

			private void fHelp_Load(object sender, System.EventArgs e)
			{
			}
			private void fHelp_Closed(object sender, EventArgs e)
			{
			}

			/// <summary>
			/// Runs on every focus gain and on Shown, but does work only while the zipped help file
			/// exists.
			/// </summary>
			private void fHelp_GotFocus(object sender, EventArgs e)
			{
				this.UnzipHelpIfNeeded();
			}

			/// <summary>
			/// Maps scroll bar commands to Windows key codes, for example RecordDown gives 40, the
			/// down arrow, and PageUp gives 33, page up. Other commands send nothing.
			/// </summary>
			private void _scrollbarHelp_Command(object sender, BigListControlScrollBarBase.BigListControlScrollBarCommand command)
			{
				bool sendKey = true;
				byte vk = 0;
				switch (command)
				{
					case BigListControlScrollBarBase.BigListControlScrollBarCommand.PageUp:
						vk = fHelp.VK_PRIOR;
						break;
					case BigListControlScrollBarBase.BigListControlScrollBarCommand.PageDown:
						vk = fHelp.VK_NEXT;
						break;
					case BigListControlScrollBarBase.BigListControlScrollBarCommand.RecordUp:
						vk = fHelp.VK_UP;
						break;
					case BigListControlScrollBarBase.BigListControlScrollBarCommand.RecordDown:
						vk = fHelp.VK_DOWN;
						break;
					default:
						sendKey = false;
						break;
				}

				if (sendKey)
				{
					// keybd_event goes to the window holding focus, so the browser must have focus
					// before the key is synthesized.
					this.webBrowser1.Focus();

					// A key-down followed by a key-up makes one complete key press.
					fHelp.keybd_event(vk, 0, fHelp.KEYEVENTF_KEYDOWN, 0);
					fHelp.keybd_event(vk, 0, fHelp.KEYEVENTF_KEYUP, 0);
				}
			}
			#endregion

			/// <summary>
			/// Nothing is shown while the zipped help path still exists or the file is missing;
			/// UnzipHelpIfNeeded calls this again once unpacking is done.
			/// </summary>
			private void ShowHtm(string filePath)
			{
				if (!System.IO.File.Exists(AppContext.Instance.AppZippedHelpPath) &&
					System.IO.File.Exists(filePath))
				{
					this.Navigate(filePath, true);
				}
			}

			/// <summary>
			/// Setting DocumentText raises DocumentCompleted, which re-enables the menu disabled
			/// just before.
			/// </summary>
			private void ShowAbout()
			{
				if (this._aboutText == null)
				{
					this._aboutText = FrameworkResources.Instance.GetString("Main.LegalWarning");
					this._aboutText = this._aboutText.Replace("\r\n", "<br>");
				}

				this.DisableNavigate();
				this.webBrowser1.DocumentText = this._aboutText;
			}

			private void Navigate(string address, bool local)
			{
				if (string.IsNullOrEmpty(address))
					return;
				if (address.Equals("about:blank"))
					return;

				if (local)
				{
					address = address.Replace("\\", "/");
					int localPathIndex = 0;
					while (address.Length > localPathIndex && address[localPathIndex] == '/')
						localPathIndex++;
					// An address made only of slashes has nothing left to open, so nothing is
					// loaded.
					if (localPathIndex == address.Length)
						return;

					if (localPathIndex > 0)
						address = address.Substring(localPathIndex);

					if (!address.StartsWith("file:///"))
						address = "file:///" + address;
				}
				else
				{
					if (!address.StartsWith("http://") && !address.StartsWith("https://"))
						address = "http://" + address;
				}

				try
				{
					this.DisableNavigate();
					this.webBrowser1.Navigate(new Uri(address));


				}
				catch (UriFormatException)
				{
				}
			}

			/// <summary>
			/// Rebuilds the content panel for the selected toggle. About stacks the version label,
			/// browser and image vertically and hides the scroll bar. Help puts the browser beside
			/// the scroll bar and hides the label and image.
			/// </summary>
			private void MajVisual()
			{
				List<Control> lControlsLayout = new List<Control>();
				if (this._radioGroup.SelectedControl == this._bbApropos)
				{
					lControlsLayout.Clear();
					lControlsLayout.Add(new LayoutSeparator(this.pHelp, 1, 1));
					lControlsLayout.Add(this.vLabel);
					lControlsLayout.Add(new LayoutSeparator(this.pHelp, 1, 1));
					lControlsLayout.Add(this.webBrowser1);
					lControlsLayout.Add(this._copyrightImg);
					lControlsLayout.Add(new LayoutSeparator(this.pHelp, 1, 1));
					// Six entries match the six list items: separator, version label, separator,
					// browser, image, separator.
					lControlsLayout.LayoutVertically("*, 5, *, 60, 20, *", 80);

					if (this._scrollbarHelp != null)
						this._scrollbarHelp.Visible = false;

					this._copyrightImg.Visible = true;

					if (this.vLabel != null)
						this.vLabel.Visible = true;

					this.webBrowser1.MagnetToParent(ControlsSizeHelper.MagneticAlign.CenterHorizontal);
					this._copyrightImg.MagnetToParent(ControlsSizeHelper.MagneticAlign.CenterHorizontal);
					this.vLabel.MagnetToParent(ControlsSizeHelper.MagneticAlign.Top);

					this.ShowAbout();

					LayoutSeparator.releaseAllLayoutSeparators();
				}
				else
				{
					// Recreates the scroll bar only if it is still null here, using the same setup
					// as InitializeMyComponent.
					if (this._scrollbarHelp == null)
					{
						this._scrollbarHelp = new BigListScrollBar(3, 3, 3, 3, 3);

						this._scrollbarHelp.SetPercentOfScreenSize(6.5, 0);

						this.pHelp.Controls.Add(this._scrollbarHelp);

						this._scrollbarHelp.Command += new BigListControlScrollBarBase.CommandEventHandler(this._scrollbarHelp_Command);

						this._scrollbarHelp.ShowFirstLastRecord = false;
						
						this._scrollbarHelp.ShowNextPreviousPage = true;

						this._scrollbarHelp.ShowNextPreviousRecord = true;

						this.pHelp.Controls.Add(this._scrollbarHelp);

					}
					
					// The browser's size is reset here because the about layout resized it.
					this.webBrowser1.SetPercentOfParentSize(100, 98);

					if (this._copyrightImg != null)
						this._copyrightImg.Visible = false;

					this._scrollbarHelp.Visible = true;

					if (this.vLabel != null)
						this.vLabel.Visible = false;

					lControlsLayout.Clear();
					lControlsLayout.Add(this.webBrowser1);
					lControlsLayout.Add(this._scrollbarHelp);
					lControlsLayout.LayoutHorizontally("*, 0", 0);


					this.webBrowser1.MagnetToParent(ControlsSizeHelper.MagneticAlign.Left);
					
					this.ShowHtm(AppContext.Instance.AppHelpFile);
				}
			}

			/// <summary>
			/// The confirm dialog runs DoUnZip with a wait message and blocks until it closes; the
			/// help page is then shown from the freshly unpacked files.
			/// </summary>
			private void UnzipHelpIfNeeded()
			{
				if (System.IO.File.Exists(AppContext.Instance.AppZippedHelpFile))
				{
					BigCursor.Current = Cursors.WaitCursor;

					try
					{
						this.DisableAllControls();

						Dravator.Framework.Windows.Forms.fConfirm.fConfirmParam param;
						param = new Dravator.Framework.Windows.Forms.fConfirm.fConfirmParam(
							Dravator.Framework.Windows.Forms.fConfirm.ResultBarType.None,
							ApplicationResources.Instance.GetString("HelpDialog.sTitle"),
							ApplicationResources.Instance.GetString("HelpDialog.sWaitHelp", "\n"),
							System.Windows.Forms.DialogResult.None,
							DoUnZip, null,
							System.Windows.Forms.DialogResult.OK,
							System.Windows.Forms.DialogResult.Cancel, true, true);

						fConfirmBuilder.Instance.ShowDialog(param);
						// Clears the shared confirm builder so the next dialog starts from empty
						// parameters.
						fConfirmBuilder.Instance.Clear();

						this.ShowHtm(AppContext.Instance.AppHelpFile);
					}
					finally
					{
						// Runs even if the dialog throws, so the menu and cursor are never left in
						// the waiting state.
						this.EnableAllControls();
						BigCursor.Current = Cursors.Default;
					}

				}
			}

			/// <summary>
			/// Deletes every file listed in the help directory, ignoring files that cannot be
			/// deleted, then unpacks the archive into it and deletes the zipped help path. It
			/// returns true only if both the unpacking and the final delete succeed; the argument
			/// is not used.
			/// </summary>
			private bool DoUnZip(object arg)
			{
				bool retour = false;
				Dravator.Framework.IO.FileDescriptorList aList;
				aList = Dravator.Framework.IO.FileDescriptorList.GetListFromDirectory(AppContext.Instance.AppHelpPath);
				foreach (var item in aList)
				{
					try
					{
						System.IO.File.Delete(item.AbsolutePath);
					}
					catch
					{
					}
				}
				try
				{
					// UnZip
					Dravator.Framework.ZipUtil.UnZipFiles(
						AppContext.Instance.AppZippedHelpFile,
						AppContext.Instance.AppHelpPath,
						null, true);

					System.IO.Directory.Delete(AppContext.Instance.AppZippedHelpPath);

					retour = true;
				}
				catch
				{
				}

				return retour;
			}

			/// <summary>
			/// Only the close button ends the dialog from the menu.
			/// </summary>
			private void _bbReturn_Click(object sender, System.EventArgs e)
			{
				this.Close();
			}

			private void _radioGroup_SelectedControlChanged(object sender, EventArgs e)
			{
				this.MajVisual();
			}

			#region ICriticalClosingForm Members

			/// <summary>
			/// Setting DialogResult on a form shown as a modal dialog closes it, here with the
			/// Abort result.
			/// </summary>
			public void CloseCritically()
			{
				this.DialogResult = System.Windows.Forms.DialogResult.Abort;
			}

			public void CriticallyClosingTreatment()
			{
			}

			#endregion

			#region ISwitchAppNotifier Members

			public void SwitchAppTreatment()
			{
			}

			#endregion

			#region Variables

			/// <summary>
			/// Standard Windows virtual-key codes: 38 up arrow, 40 down arrow, 33 page up, 34 page
			/// down.
			/// </summary>
			private static byte VK_UP = 38;
			private static byte VK_DOWN = 40;

			private static byte VK_PRIOR = 33;
			private static byte VK_NEXT = 34;

			/// <summary>
			/// Zero means a key press; 0x0002 marks the key release.
			/// </summary>
			private static int KEYEVENTF_KEYDOWN = 0x0000;
			private static int KEYEVENTF_KEYUP = 0x0002;

			#endregion

			/// <summary>
			/// Imports keybd_event from coredll.dll, the Windows CE system library, which queues a
			/// synthesized keyboard event for the focused window.
			/// </summary>
			[DllImport("coredll.dll", SetLastError = true)]
			private static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);
		}
}
