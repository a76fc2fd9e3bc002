/*
 * Builds the main window for customers, sales, license keys, products and distributors. Each of
 * the five tabs holds a view whose first control is an ITabView wrapping a VirtualTree. Menus,
 * toolbar buttons and one shared context menu all lead to private command methods that act on the
 * active tab's selection. UpdateActiveView keeps _activeView on the selected tab, and ActiveTree,
 * SelectedItems and UpdateMenus all read through it, so it must run first after any tab change.
 * Most commands end with RefreshData, which reloads every tree and the sales totals. Tree layouts
 * and options are saved to XML on close and read back in the constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Configuration;
using System.ComponentModel;
using System.Timers;
using System.IO;
using System.Xml;
using Microsoft.Office.Interop.Outlook;
using Process = System.Diagnostics.Process;
using Exception = System.Exception;
using Application = System.Windows.Forms.Application;
using Row = Infralution.Controls.VirtualTree.Row;
using System.Collections;
using System.Diagnostics;
using Infralution.Controls;
using Infralution.Controls.VirtualTree;
using Infralution.Licensing;
using Infralution.VirtualData;
using Infralution.Common;
using Infralution.LicenseTracker.Properties;
using System.Text;
using System.Threading;
using System.Drawing.Printing;

namespace Infralution.LicenseTracker
{
	/// <summary>
	/// The license trackers main form
	/// </summary>
	public class MainForm : BaseForm
	{

		#region Members

		/// <summary>
		/// True while the form is built as a design preview; most event handlers below check it and
		/// return at once, so designer events never open dialogs, touch the database or start
		/// Outlook.
		/// </summary>
		private bool _preview = true;
		private TabControl _tabControl;
		private TabPage _customerTab;
		private CustomerView _customerView;
		private TabPage _licenseKeyTab;
		private LicenseKeyView _licenseKeyView;
		private TabPage _productTab;
		private ProductView _productView;
		private TabPage _distributorTab;
		private DistributorView _distributorView;
		private TabPage _saleTab;
		private SaleView _saleView;

		private IContainer components;
		private ImageList _icons;
		/// <summary>
		/// Fires once after StartWaitProcess starts it; SynchronizingObject is the form, so Elapsed
		/// runs on the UI thread and may touch controls. No Interval is set, so the
		/// System.Timers.Timer default of 100 ms applies.
		/// </summary>
		private System.Timers.Timer _waitTimer;
		private StatusBar _statusBar;
		private StatusBarPanel _matchingItemsPanel;
		private MenuStrip _mainMenu;
		private ToolStripMenuItem _fileMenu;
		private ToolStripMenuItem _newMenu;
		private ToolStripMenuItem _deleteMenu;
		private ToolStripMenuItem _openMenu;
		private ToolStripSeparator _openSeparator;
		private ToolStripMenuItem _refreshMenu;
		private ToolStripMenuItem _importMenu;
		private ToolStripSeparator _importSeparator;
		private ToolStripMenuItem _printMenu;
		private ToolStripMenuItem _printPreviewMenu;
		private ToolStripSeparator _printSeparator;
		private ToolStripMenuItem _exitMenu;
		private ToolStripMenuItem _editMenu;
		private ToolStripMenuItem _outlookMenu;
		private ToolStripMenuItem _filterMenu;
		private ToolStripMenuItem _helpMenu;
		private ToolStripMenuItem _copyMenu;
		private ToolStripMenuItem _gotoMenu;
		private ToolStripMenuItem _expandMenu;
		private ToolStripMenuItem _collapseMenu;
		private ToolStripMenuItem _newCustomerMenu;
		private ToolStripMenuItem _newSaleMenu;
		private ToolStripMenuItem _newEvaluationMenu;
		private ToolStripSeparator _newEvaluationSeparator;
		private ToolStripMenuItem _newKeysMenu;
		private ToolStripMenuItem _newProductMenu;
		private ToolStripMenuItem _newDistributorMenu;
		private ToolStripMenuItem _importSalesMenu;
		private ToolStripMenuItem _outlookImportMenu;
		private ToolStripMenuItem _newEmailMenu;
		private ToolStripMenuItem _forwardEmailMenu;
		private ToolStripMenuItem _importEvaluationsMenu;
		private ToolStripMenuItem _importKeysMenu;
		private ToolStripMenuItem _filterCustomersMenu;
		private ToolStripMenuItem _filterSalesMenu;
		private ToolStripMenuItem _filterKeysMenu;
		private ToolStripMenuItem _referenceMenu;
		private ToolStripSeparator _referenceSeparator;
		private ToolStripMenuItem _aboutMenu;
		private ContextMenuStrip _contextMenu;
		private ToolStripMenuItem _openContextMenu;
		private ToolStripMenuItem _deleteContextMenu;
		private ToolStripMenuItem _gotoContextMenu;
		private ToolStripMenuItem _copyContextMenu;
		private ToolStrip _toolStrip;
		private ToolStripButton _refreshButton;
		private ToolStripButton _printButton;
		private ToolStripButton _printPreviewButton;
		private ToolStripButton _newCustomerButton;
		private ToolStripButton _newSaleButton;
		private ToolStripButton _newEvaluationButton;
		private ToolStripButton _newKeysButton;
		private ToolStripButton _importSalesButton;
		private ToolStripButton _importEvaluationsButton;
		private ToolStripButton _outlookImportButton;
		private ToolStripButton _newEmailButton;
		private ToolStripButton _forwardEmailButton;
		private ToolStripButton _filterCustomersButton;
		private ToolStripButton _filterSalesButton;
		private ToolStripButton _filterKeysButton;
		private ToolStripMenuItem _reportsMenu;
		private ToolStripMenuItem _trendsMenuItem;
		private StatusBarPanel _salesPanel;
		private StatusBarPanel _revenuePanel;
		private StatusBarPanel _selectedItemsPanel;
		private ToolStripMenuItem _optionsMenu;
		private ToolStripMenuItem _salesTotalsMenu;
		private ToolStripMenuItem _salesByProductMenu;
		private ToolStripMenuItem _salesByCountryMenu;
		private ToolStripMenuItem _salesByDistributorMenu;
		private ToolStripMenuItem _copyAddressesMenu;
		private ToolStripSeparator _copySeparator;
		private ToolStripSeparator _expandCollapseSeparator;
		private ToolStripMenuItem _selectAllMenu;
		private ToolStripSeparator _separatorItem;
		private ToolStripMenuItem _installLicenseMenu;
		private ToolStripButton _authenticationsImportButton;
		private ToolStripMenuItem _authenticationMenu;
		private ToolStripMenuItem _authenticationsImportMenu;
		private ToolStripMenuItem _authenticationsLimitsMenu;
		private ToolStripMenuItem _authenticationsRemoveMenu;
		/// <summary>
		/// The ITabView of the selected tab, set by UpdateActiveView; it is null until the first
		/// call, which the constructor makes only when not in preview.
		/// </summary>
		private ITabView _activeView = null;
		/// <summary>
		/// One PrinterSettings object shared by every print document in this session;
		/// GetPrintDocument takes it from the first document it builds, so a printer chosen in a
		/// PrintDialog carries over to later prints.
		/// </summary>
		private PrinterSettings _printerSettings = null;
		private ToolStripMenuItem _authenticateLicenseFileMenu;
		private ToolStripSeparator _authenticationSeparator;
		/// <summary>
		/// The single command queued by StartWaitProcess; a second call before the timer fires
		/// replaces it, and _waitTimer_Elapsed clears it after running.
		/// </summary>
		private WaitProcess _waitProcess = null;

		/// <summary>
		/// A parameterless command that StartWaitProcess defers until the wait cursor has been
		/// shown.
		/// </summary>
		private delegate void WaitProcess();

		// the dialogs used for filtering the customers, sales, licensee keys
		private SaleFilterDialog _saleFilterDialog;
		/// <summary>
		/// Each filter dialog field holds the one open non-modal instance or null; the FormClosed
		/// handlers reset it to null so the next Show call builds a new dialog.
		/// </summary>
		private CustomerFilterDialog _customerFilterDialog;
		private ToolStripMenuItem _newProductVariantMenu;
		private ToolStripSeparator _authentication2Separator;
		private ToolStripMenuItem _authenticationConfigureMenu;
		private ToolStripMenuItem _ipnMenu;
		private ToolStripMenuItem _ipnConfigureMenu;
		private ToolStripMenuItem _authenticationsExportMenu;
		private ToolStripMenuItem _maintainStateOnSortMenu;
		private LicenseKeyFilterDialog _licenseKeyFilterDialog;

		#endregion

		#region Construction / Destruction

		/// <summary>
		/// Create the main form
		/// </summary>
		public MainForm(bool preview)
		{
			// record whether this main form is in fact being created as a design preview
			// so that it does not end up spawning a new instance of the program at design
			// time by executing the code that handles the open events
			_preview = preview;
			// Controls are built before anything else here, because loading settings and wiring
			// events below both use the tab pages and their trees.
			InitializeComponent();
			// load user defined settings (column widths, sort, size etc)
			LoadUserSettings();
			// handle changes to filters
			CustomerFilterDialog.FilterChanged +=new EventHandler(OnFilterChanged);
			// FilterChanged is subscribed through the dialog types rather than an instance, so it
			// keeps firing across dialogs that are closed and reopened.
			SaleFilterDialog.FilterChanged +=new EventHandler(OnFilterChanged);
			LicenseKeyFilterDialog.FilterChanged += new EventHandler(OnFilterChanged);
            // show the background images unless the configuration turns them off
            bool backgroundImageSetting = true;
            // holds the setting for the ShowBackgroundLogo from the application configuration
            string showImageValue;

            // the setting is only used when the program is licensed
            if(LicenseUtilities.ILSLicense != null)
            {
                // Read only when a license object exists; without one the logo stays on whatever
                // the configuration says.
                showImageValue = ConfigurationManager.AppSettings["ShowBackgroundLogo"];
                // A missing key keeps the logo, and so does any value other than "false" compared
                // without regard to case; "false" or "FALSE" turn it off.
                backgroundImageSetting = (showImageValue == null || showImageValue.ToLower() != "false");
            }

            // trigger events on the appropriate controls
            foreach (TabPage tab in _tabControl.TabPages)
			{
				// Each tab page holds its view as its first control; SaveUserSettings,
				// LoadUserSettings, SetMaintainStateOnSort and UpdateActiveView rely on the same
				// layout.
				ITabView view = tab.Controls[0] as ITabView;

				VirtualTree tree = view.Tree;
				// Layout stays suspended while handlers, the context menu and the image are set,
				// and resumes at the end of the loop body.
				tree.SuspendLayout();
				// All tabs' trees share the same selection and double-click handlers, and those
				// act on whichever tree ActiveTree returns.
				tree.SelectionChanged += OnSelectionChanged;
				tree.CellDoubleClick += OnTreeDoubleClick;
				
				// set up the context menu for the tabs
				tree.ContextMenuStrip = _contextMenu;

				// set background image for the views
                if(backgroundImageSetting)
                {
                    // The customer tree's image and mode, set from the designer resources, are
                    // copied to every tree including itself; printing leaves the image out.
                    tree.BackgroundImage = _customerView.Tree.BackgroundImage;
                    tree.BackgroundImageMode = _customerView.Tree.BackgroundImageMode;
                    tree.PrintBackgroundImage = false;
                }
                else
                {
                    // no background image
                    tree.BackgroundImage = null;
                }
                
				tree.ResumeLayout();
			}
			// In preview the active view is never set, so the status, menu and totals updates,
			// which all read it, are skipped.
			if (!preview)
			{
				// note: UpdateActiveView MUST be called before UpdateMenus as it updates the current VirtualTree
				UpdateActiveView();
				// enable/ disable menu options & update status bar
				UpdateMenus();
				UpdateStatus();
				UpdateSalesAndRevenue();
			}
		}

		/// <summary>
		/// Parameterless constructor required for designer support
		/// </summary>
		public MainForm() : this(true)
		{
		}

		/// <summary>
		/// Show the Sales Filter dialog
		/// </summary>
		public void ShowSalesFilterDialog()
		{
			// Switches to the sales tab, then opens at most one non-modal dialog bound to the
			// sales view's recordset; if one is already open it is brought to the front instead.
			_tabControl.SelectedTab = _saleTab;
			if (_saleFilterDialog == null)
			{
				_saleFilterDialog = new SaleFilterDialog();
				_saleFilterDialog.FormClosed += OnSaleFilterDialogClosed;
				_saleFilterDialog.Show(this, _saleView.Sales);
			}
			else
			{
				_saleFilterDialog.BringToFront();
			}
		}

		/// <summary>
		/// Show the Customer Filter dialog
		/// </summary>
		public void ShowCustomerFilterDialog()
		{
			// Same pattern for customers: switch tab, then create the single dialog over the
			// customer recordset or bring the open one forward.
			_tabControl.SelectedTab = _customerTab;
			if (_customerFilterDialog == null)
			{
				_customerFilterDialog = new CustomerFilterDialog();
				_customerFilterDialog.FormClosed += OnCustomerFilterDialogClosed;
				_customerFilterDialog.Show(this, _customerView.Customers);
			}
			else
			{
				_customerFilterDialog.BringToFront();
			}
		}

		/// <summary>
		/// Show the License Key Filter dialog
		/// </summary>
		public void ShowLicenseKeyFilterDialog()
		{
			// Same pattern for license keys, bound to the license key view's recordset.
			_tabControl.SelectedTab = _licenseKeyTab;
			if (_licenseKeyFilterDialog == null)
			{
				_licenseKeyFilterDialog = new LicenseKeyFilterDialog();
				_licenseKeyFilterDialog.FormClosed += OnLicenseKeyFilterDialogClosed;
				_licenseKeyFilterDialog.Show(this, _licenseKeyView.LicenseKeys);
			}
			else
			{
				_licenseKeyFilterDialog.BringToFront();
			}
		}

		/// <summary>
		/// Dispose of any components
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only components created with the container, such as the image list and context menu,
			// are disposed here; the base class disposes the child controls.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for designer support
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
			this._tabControl = new TabControl();
			this._customerTab = new TabPage();
			this._customerView = new CustomerView();
			this._licenseKeyTab = new TabPage();
			this._licenseKeyView = new LicenseKeyView();
			this._saleTab = new TabPage();
			this._saleView = new SaleView();
			this._productTab = new TabPage();
			this._productView = new ProductView();
			this._distributorTab = new TabPage();
			this._distributorView = new DistributorView();
			this._icons = new ImageList(this.components);
			this._waitTimer = new System.Timers.Timer();
			this._statusBar = new StatusBar();
			this._matchingItemsPanel = new StatusBarPanel();
			this._selectedItemsPanel = new StatusBarPanel();
			this._salesPanel = new StatusBarPanel();
			this._revenuePanel = new StatusBarPanel();
			this._mainMenu = new MenuStrip();
			this._fileMenu = new ToolStripMenuItem();
			this._newMenu = new ToolStripMenuItem();
			this._newCustomerMenu = new ToolStripMenuItem();
			this._newSaleMenu = new ToolStripMenuItem();
			this._newEvaluationMenu = new ToolStripMenuItem();
			this._newEvaluationSeparator = new ToolStripSeparator();
			this._newKeysMenu = new ToolStripMenuItem();
			this._newProductMenu = new ToolStripMenuItem();
			this._newProductVariantMenu = new ToolStripMenuItem();
			this._newDistributorMenu = new ToolStripMenuItem();
			this._deleteMenu = new ToolStripMenuItem();
			this._openMenu = new ToolStripMenuItem();
			this._openSeparator = new ToolStripSeparator();
			this._refreshMenu = new ToolStripMenuItem();
			this._importMenu = new ToolStripMenuItem();
			this._importSalesMenu = new ToolStripMenuItem();
			this._importEvaluationsMenu = new ToolStripMenuItem();
			this._importKeysMenu = new ToolStripMenuItem();
			this._importSeparator = new ToolStripSeparator();
			this._printMenu = new ToolStripMenuItem();
			this._printPreviewMenu = new ToolStripMenuItem();
			this._printSeparator = new ToolStripSeparator();
			this._exitMenu = new ToolStripMenuItem();
			this._editMenu = new ToolStripMenuItem();
			this._copyMenu = new ToolStripMenuItem();
			this._copyAddressesMenu = new ToolStripMenuItem();
			this._copySeparator = new ToolStripSeparator();
			this._expandMenu = new ToolStripMenuItem();
			this._collapseMenu = new ToolStripMenuItem();
			this._selectAllMenu = new ToolStripMenuItem();
			this._expandCollapseSeparator = new ToolStripSeparator();
			this._gotoMenu = new ToolStripMenuItem();
			this._outlookMenu = new ToolStripMenuItem();
			this._outlookImportMenu = new ToolStripMenuItem();
			this._newEmailMenu = new ToolStripMenuItem();
			this._forwardEmailMenu = new ToolStripMenuItem();
			this._filterMenu = new ToolStripMenuItem();
			this._filterCustomersMenu = new ToolStripMenuItem();
			this._filterSalesMenu = new ToolStripMenuItem();
			this._filterKeysMenu = new ToolStripMenuItem();
			this._reportsMenu = new ToolStripMenuItem();
			this._trendsMenuItem = new ToolStripMenuItem();
			this._salesByProductMenu = new ToolStripMenuItem();
			this._salesByCountryMenu = new ToolStripMenuItem();
			this._salesByDistributorMenu = new ToolStripMenuItem();
			this._authenticationMenu = new ToolStripMenuItem();
			this._authenticationsImportMenu = new ToolStripMenuItem();
			this._authenticationsExportMenu = new ToolStripMenuItem();
			this._authenticateLicenseFileMenu = new ToolStripMenuItem();
			this._authenticationSeparator = new ToolStripSeparator();
			this._authenticationsLimitsMenu = new ToolStripMenuItem();
			this._authenticationsRemoveMenu = new ToolStripMenuItem();
			this._authentication2Separator = new ToolStripSeparator();
			this._authenticationConfigureMenu = new ToolStripMenuItem();
			this._ipnMenu = new ToolStripMenuItem();
			this._ipnConfigureMenu = new ToolStripMenuItem();
			this._optionsMenu = new ToolStripMenuItem();
			this._maintainStateOnSortMenu = new ToolStripMenuItem();
			this._salesTotalsMenu = new ToolStripMenuItem();
			this._separatorItem = new ToolStripSeparator();
			this._installLicenseMenu = new ToolStripMenuItem();
			this._helpMenu = new ToolStripMenuItem();
			this._referenceMenu = new ToolStripMenuItem();
			this._referenceSeparator = new ToolStripSeparator();
			this._aboutMenu = new ToolStripMenuItem();
			this._contextMenu = new ContextMenuStrip(this.components);
			this._openContextMenu = new ToolStripMenuItem();
			this._deleteContextMenu = new ToolStripMenuItem();
			this._gotoContextMenu = new ToolStripMenuItem();
			this._copyContextMenu = new ToolStripMenuItem();
			this._toolStrip = new ToolStrip();
			this._refreshButton = new ToolStripButton();
			this._printButton = new ToolStripButton();
			this._printPreviewButton = new ToolStripButton();
			this._newCustomerButton = new ToolStripButton();
			this._newSaleButton = new ToolStripButton();
			this._newEvaluationButton = new ToolStripButton();
			this._newKeysButton = new ToolStripButton();
			this._importSalesButton = new ToolStripButton();
			this._importEvaluationsButton = new ToolStripButton();
			this._authenticationsImportButton = new ToolStripButton();
			this._outlookImportButton = new ToolStripButton();
			this._newEmailButton = new ToolStripButton();
			this._forwardEmailButton = new ToolStripButton();
			this._filterCustomersButton = new ToolStripButton();
			this._filterSalesButton = new ToolStripButton();
			this._filterKeysButton = new ToolStripButton();
			this._tabControl.SuspendLayout();
			this._customerTab.SuspendLayout();
			this._licenseKeyTab.SuspendLayout();
			this._saleTab.SuspendLayout();
			this._productTab.SuspendLayout();
			this._distributorTab.SuspendLayout();
			((ISupportInitialize)(this._waitTimer)).BeginInit();
			((ISupportInitialize)(this._matchingItemsPanel)).BeginInit();
			((ISupportInitialize)(this._selectedItemsPanel)).BeginInit();
			((ISupportInitialize)(this._salesPanel)).BeginInit();
			((ISupportInitialize)(this._revenuePanel)).BeginInit();
			this._mainMenu.SuspendLayout();
			this._contextMenu.SuspendLayout();
			this._toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// _tabControl
			// 
			this._tabControl.Controls.Add(this._customerTab);
			this._tabControl.Controls.Add(this._licenseKeyTab);
			this._tabControl.Controls.Add(this._saleTab);
			this._tabControl.Controls.Add(this._productTab);
			this._tabControl.Controls.Add(this._distributorTab);
			resources.ApplyResources(this._tabControl, "_tabControl");
			this._tabControl.ImageList = this._icons;
			this._tabControl.Name = "_tabControl";
			this._tabControl.SelectedIndex = 0;
			this._tabControl.SelectedIndexChanged += new EventHandler(_tabControl_SelectedIndexChanged);
			// 
			// _customerTab
			// 
			this._customerTab.Controls.Add(this._customerView);
			resources.ApplyResources(this._customerTab, "_customerTab");
			this._customerTab.Name = "_customerTab";
			this._customerTab.UseVisualStyleBackColor = true;
			// 
			// _customerView
			// 
			resources.ApplyResources(this._customerView, "_customerView");
			this._customerView.Name = "_customerView";
			// 
			// _licenseKeyTab
			// 
			this._licenseKeyTab.Controls.Add(this._licenseKeyView);
			resources.ApplyResources(this._licenseKeyTab, "_licenseKeyTab");
			this._licenseKeyTab.Name = "_licenseKeyTab";
			this._licenseKeyTab.UseVisualStyleBackColor = true;
			// 
			// _licenseKeyView
			// 
			resources.ApplyResources(this._licenseKeyView, "_licenseKeyView");
			this._licenseKeyView.Name = "_licenseKeyView";
			// 
			// _saleTab
			// 
			this._saleTab.Controls.Add(this._saleView);
			resources.ApplyResources(this._saleTab, "_saleTab");
			this._saleTab.Name = "_saleTab";
			this._saleTab.UseVisualStyleBackColor = true;
			// 
			// _saleView
			// 
			resources.ApplyResources(this._saleView, "_saleView");
			this._saleView.Name = "_saleView";
			// 
			// _productTab
			// 
			this._productTab.Controls.Add(this._productView);
			resources.ApplyResources(this._productTab, "_productTab");
			this._productTab.Name = "_productTab";
			this._productTab.UseVisualStyleBackColor = true;
			// 
			// _productView
			// 
			resources.ApplyResources(this._productView, "_productView");
			this._productView.Name = "_productView";
			// 
			// _distributorTab
			// 
			this._distributorTab.Controls.Add(this._distributorView);
			resources.ApplyResources(this._distributorTab, "_distributorTab");
			this._distributorTab.Name = "_distributorTab";
			this._distributorTab.UseVisualStyleBackColor = true;
			// 
			// _distributorView
			// 
			resources.ApplyResources(this._distributorView, "_distributorView");
			this._distributorView.Name = "_distributorView";
			// 
			// _icons
			// 
			this._icons.ImageStream = ((ImageListStreamer)(resources.GetObject("_icons.ImageStream")));
			this._icons.TransparentColor = System.Drawing.Color.Transparent;
			this._icons.Images.SetKeyName(0, "");
			this._icons.Images.SetKeyName(1, "");
			this._icons.Images.SetKeyName(2, "");
			this._icons.Images.SetKeyName(3, "");
			this._icons.Images.SetKeyName(4, "");
			this._icons.Images.SetKeyName(5, "");
			this._icons.Images.SetKeyName(6, "");
			this._icons.Images.SetKeyName(7, "");
			this._icons.Images.SetKeyName(8, "");
			this._icons.Images.SetKeyName(9, "");
			this._icons.Images.SetKeyName(10, "");
			this._icons.Images.SetKeyName(11, "");
			this._icons.Images.SetKeyName(12, "");
			this._icons.Images.SetKeyName(13, "");
			this._icons.Images.SetKeyName(14, "");
			this._icons.Images.SetKeyName(15, "");
			this._icons.Images.SetKeyName(16, "");
			this._icons.Images.SetKeyName(17, "");
			// 
			// _waitTimer
			// 
			this._waitTimer.SynchronizingObject = this;
			this._waitTimer.Elapsed += new ElapsedEventHandler(_waitTimer_Elapsed);
			// 
			// _statusBar
			// 
			resources.ApplyResources(this._statusBar, "_statusBar");
			this._statusBar.Name = "_statusBar";
			this._statusBar.Panels.AddRange(new StatusBarPanel[] {
            this._matchingItemsPanel,
            this._selectedItemsPanel,
            this._salesPanel,
            this._revenuePanel});
			this._statusBar.ShowPanels = true;
			// 
			// _matchingItemsPanel
			// 
			this._matchingItemsPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			resources.ApplyResources(this._matchingItemsPanel, "_matchingItemsPanel");
			// 
			// _selectedItemsPanel
			// 
			this._selectedItemsPanel.AutoSize = StatusBarPanelAutoSize.Spring;
			resources.ApplyResources(this._selectedItemsPanel, "_selectedItemsPanel");
			// 
			// _salesPanel
			// 
			this._salesPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			resources.ApplyResources(this._salesPanel, "_salesPanel");
			// 
			// _revenuePanel
			// 
			this._revenuePanel.AutoSize = StatusBarPanelAutoSize.Contents;
			resources.ApplyResources(this._revenuePanel, "_revenuePanel");
			// 
			// _mainMenu
			// 
			this._mainMenu.Items.AddRange(new ToolStripItem[] {
            this._fileMenu,
            this._editMenu,
            this._outlookMenu,
            this._filterMenu,
            this._reportsMenu,
            this._authenticationMenu,
            this._ipnMenu,
            this._optionsMenu,
            this._helpMenu});
			resources.ApplyResources(this._mainMenu, "_mainMenu");
			this._mainMenu.Name = "_mainMenu";
			// 
			// _fileMenu
			// 
			this._fileMenu.DropDownItems.AddRange(new ToolStripItem[] {
            this._newMenu,
            this._deleteMenu,
            this._openMenu,
            this._openSeparator,
            this._refreshMenu,
            this._importMenu,
            this._importSeparator,
            this._printMenu,
            this._printPreviewMenu,
            this._printSeparator,
            this._exitMenu});
			this._fileMenu.Name = "_fileMenu";
			resources.ApplyResources(this._fileMenu, "_fileMenu");
			// 
			// _newMenu
			// 
			this._newMenu.DropDownItems.AddRange(new ToolStripItem[] {
            this._newCustomerMenu,
            this._newSaleMenu,
            this._newEvaluationMenu,
            this._newEvaluationSeparator,
            this._newKeysMenu,
            this._newProductMenu,
            this._newProductVariantMenu,
            this._newDistributorMenu});
			this._newMenu.Name = "_newMenu";
			resources.ApplyResources(this._newMenu, "_newMenu");
			// 
			// _newCustomerMenu
			// 
			this._newCustomerMenu.Image = Resources.Customer;
			this._newCustomerMenu.Name = "_newCustomerMenu";
			resources.ApplyResources(this._newCustomerMenu, "_newCustomerMenu");
			this._newCustomerMenu.Click += new EventHandler(_newCustomerMenu_Click);
			// 
			// _newSaleMenu
			// 
			this._newSaleMenu.Image = Resources.SaleTransparent;
			this._newSaleMenu.Name = "_newSaleMenu";
			resources.ApplyResources(this._newSaleMenu, "_newSaleMenu");
			this._newSaleMenu.Click += new EventHandler(_newSaleMenu_Click);
			// 
			// _newEvaluationMenu
			// 
			this._newEvaluationMenu.Image = Resources.Evaluation;
			this._newEvaluationMenu.Name = "_newEvaluationMenu";
			resources.ApplyResources(this._newEvaluationMenu, "_newEvaluationMenu");
			this._newEvaluationMenu.Click += new EventHandler(_newEvaluationMenu_Click);
			// 
			// _newEvaluationSeparator
			// 
			this._newEvaluationSeparator.Name = "_newEvaluationSeparator";
			resources.ApplyResources(this._newEvaluationSeparator, "_newEvaluationSeparator");
			// 
			// _newKeysMenu
			// 
			this._newKeysMenu.Image = Resources.Key;
			this._newKeysMenu.Name = "_newKeysMenu";
			resources.ApplyResources(this._newKeysMenu, "_newKeysMenu");
			this._newKeysMenu.Click += new EventHandler(_newKeysMenuClick);
			// 
			// _newProductMenu
			// 
			this._newProductMenu.Image = Resources.Product;
			this._newProductMenu.Name = "_newProductMenu";
			resources.ApplyResources(this._newProductMenu, "_newProductMenu");
			this._newProductMenu.Click += new EventHandler(_newProductMenu_Click);
			// 
			// _newProductVariantMenu
			// 
			this._newProductVariantMenu.Image = Resources.Product;
			this._newProductVariantMenu.Name = "_newProductVariantMenu";
			resources.ApplyResources(this._newProductVariantMenu, "_newProductVariantMenu");
			this._newProductVariantMenu.Click += new System.EventHandler(_newProductVariantMenu_Click);
			// 
			// _newDistributorMenu
			// 
			this._newDistributorMenu.Image = Resources.Distributor;
			this._newDistributorMenu.Name = "_newDistributorMenu";
			resources.ApplyResources(this._newDistributorMenu, "_newDistributorMenu");
			this._newDistributorMenu.Click += new EventHandler(_newDistributorMenu_Click);
			// 
			// _deleteMenu
			// 
			resources.ApplyResources(this._deleteMenu, "_deleteMenu");
			this._deleteMenu.Image = Resources.Delete;
			this._deleteMenu.Name = "_deleteMenu";
			this._deleteMenu.Click += new EventHandler(_deleteMenu_Click);
			// 
			// _openMenu
			// 
			resources.ApplyResources(this._openMenu, "_openMenu");
			this._openMenu.Image = Resources.Edit;
			this._openMenu.Name = "_openMenu";
			this._openMenu.Click += new EventHandler(_openMenu_Click);
			// 
			// _openSeparator
			// 
			this._openSeparator.Name = "_openSeparator";
			resources.ApplyResources(this._openSeparator, "_openSeparator");
			// 
			// _refreshMenu
			// 
			this._refreshMenu.Image = Resources.Refresh;
			this._refreshMenu.Name = "_refreshMenu";
			resources.ApplyResources(this._refreshMenu, "_refreshMenu");
			this._refreshMenu.Click += new EventHandler(_refreshMenu_Click);
			// 
			// _importMenu
			// 
			this._importMenu.DropDownItems.AddRange(new ToolStripItem[] {
            this._importSalesMenu,
            this._importEvaluationsMenu,
            this._importKeysMenu});
			this._importMenu.Name = "_importMenu";
			resources.ApplyResources(this._importMenu, "_importMenu");
			// 
			// _importSalesMenu
			// 
			this._importSalesMenu.Image = Resources.SaleImport;
			this._importSalesMenu.Name = "_importSalesMenu";
			resources.ApplyResources(this._importSalesMenu, "_importSalesMenu");
			this._importSalesMenu.Click += new EventHandler(_importSalesMenu_Click);
			// 
			// _importEvaluationsMenu
			// 
			this._importEvaluationsMenu.Image = Resources.EvaluationImport;
			this._importEvaluationsMenu.Name = "_importEvaluationsMenu";
			resources.ApplyResources(this._importEvaluationsMenu, "_importEvaluationsMenu");
			this._importEvaluationsMenu.Click += new EventHandler(_importEvaluationsMenu_Click);
			// 
			// _importKeysMenu
			// 
			this._importKeysMenu.Image = Resources.KeyImport;
			this._importKeysMenu.Name = "_importKeysMenu";
			resources.ApplyResources(this._importKeysMenu, "_importKeysMenu");
			this._importKeysMenu.Click += new EventHandler(_importKeysMenu_Click);
			// 
			// _importSeparator
			// 
			this._importSeparator.Name = "_importSeparator";
			resources.ApplyResources(this._importSeparator, "_importSeparator");
			// 
			// _printMenu
			// 
			this._printMenu.Image = Resources.Print;
			this._printMenu.Name = "_printMenu";
			resources.ApplyResources(this._printMenu, "_printMenu");
			this._printMenu.Click += new EventHandler(_printMenu_Click);
			// 
			// _printPreviewMenu
			// 
			this._printPreviewMenu.Image = Resources.PrintPreview;
			this._printPreviewMenu.Name = "_printPreviewMenu";
			resources.ApplyResources(this._printPreviewMenu, "_printPreviewMenu");
			this._printPreviewMenu.Click += new EventHandler(_printPreviewMenu_Click);
			// 
			// _printSeparator
			// 
			this._printSeparator.Name = "_printSeparator";
			resources.ApplyResources(this._printSeparator, "_printSeparator");
			// 
			// _exitMenu
			// 
			this._exitMenu.Name = "_exitMenu";
			resources.ApplyResources(this._exitMenu, "_exitMenu");
			this._exitMenu.Click += new EventHandler(_exitMenu_Click);
			// 
			// _editMenu
			// 
			this._editMenu.DropDownItems.AddRange(new ToolStripItem[] {
            this._copyMenu,
            this._copyAddressesMenu,
            this._copySeparator,
            this._expandMenu,
            this._collapseMenu,
            this._selectAllMenu,
            this._expandCollapseSeparator,
            this._gotoMenu});
			this._editMenu.Name = "_editMenu";
			resources.ApplyResources(this._editMenu, "_editMenu");
			// 
			// _copyMenu
			// 
			resources.ApplyResources(this._copyMenu, "_copyMenu");
			this._copyMenu.Image = Resources.Clipboard;
			this._copyMenu.Name = "_copyMenu";
			this._copyMenu.Click += new EventHandler(_copyMenu_Click);
			// 
			// _copyAddressesMenu
			// 
			resources.ApplyResources(this._copyAddressesMenu, "_copyAddressesMenu");
			this._copyAddressesMenu.Image = Resources.CopyAddresses;
			this._copyAddressesMenu.Name = "_copyAddressesMenu";
			this._copyAddressesMenu.Click += new EventHandler(_copyAddressesMenu_Click);
			// 
			// _copySeparator
			// 
			this._copySeparator.Name = "_copySeparator";
			resources.ApplyResources(this._copySeparator, "_copySeparator");
			// 
			// _expandMenu
			// 
			this._expandMenu.Name = "_expandMenu";
			resources.ApplyResources(this._expandMenu, "_expandMenu");
			this._expandMenu.Click += new EventHandler(_expandMenu_Click);
			// 
			// _collapseMenu
			// 
			this._collapseMenu.Name = "_collapseMenu";
			resources.ApplyResources(this._collapseMenu, "_collapseMenu");
			this._collapseMenu.Click += new EventHandler(_collapseMenuItem_Click);
			// 
			// _selectAllMenu
			// 
			this._selectAllMenu.Name = "_selectAllMenu";
			resources.ApplyResources(this._selectAllMenu, "_selectAllMenu");
			this._selectAllMenu.Click += new EventHandler(_selectAllMenu_Click);
			// 
			// _expandCollapseSeparator
			// 
			this._expandCollapseSeparator.Name = "_expandCollapseSeparator";
			resources.ApplyResources(this._expandCollapseSeparator, "_expandCollapseSeparator");
			// 
			// _gotoMenu
			// 
			resources.ApplyResources(this._gotoMenu, "_gotoMenu");
			this._gotoMenu.Image = Resources.GotoCustomer;
			this._gotoMenu.Name = "_gotoMenu";
			this._gotoMenu.Click += new EventHandler(_gotoMenu_Click);
			// 
			// _outlookMenu
			// 
			this._outlookMenu.DropDownItems.AddRange(new ToolStripItem[] {
            this._outlookImportMenu,
            this._newEmailMenu,
            this._forwardEmailMenu});
			this._outlookMenu.Name = "_outlookMenu";
			resources.ApplyResources(this._outlookMenu, "_outlookMenu");
			// 
			// _outlookImportMenu
			// 
			this._outlookImportMenu.Image = Resources.SaleImportOutlook;
			this._outlookImportMenu.Name = "_outlookImportMenu";
			resources.ApplyResources(this._outlookImportMenu, "_outlookImportMenu");
			this._outlookImportMenu.Click += new EventHandler(_outlookImportMenu_Click);
			// 
			// _newEmailMenu
			// 
			this._newEmailMenu.Image = Resources.NewMail;
			this._newEmailMenu.Name = "_newEmailMenu";
			resources.ApplyResources(this._newEmailMenu, "_newEmailMenu");
			this._newEmailMenu.Click += new EventHandler(_newEmailMenu_Click);
			// 
			// _forwardEmailMenu
			// 
			this._forwardEmailMenu.Image = Resources.MailForward;
			this._forwardEmailMenu.Name = "_forwardEmailMenu";
			resources.ApplyResources(this._forwardEmailMenu, "_forwardEmailMenu");
			this._forwardEmailMenu.Click += new EventHandler(_forwardEmailMenu_Click);
			// 
			// _filterMenu
			// 
			this._filterMenu.DropDownItems.AddRange(new ToolStripItem[] {
            this._filterCustomersMenu,
            this._filterSalesMenu,
            this._filterKeysMenu});
			this._filterMenu.Name = "_filterMenu";
			resources.ApplyResources(this._filterMenu, "_filterMenu");
			// 
			// _filterCustomersMenu
			// 
			this._filterCustomersMenu.Image = Resources.FilterCustomers;
			this._filterCustomersMenu.Name = "_filterCustomersMenu";
			resources.ApplyResources(this._filterCustomersMenu, "_filterCustomersMenu");
			this._filterCustomersMenu.Click += new EventHandler(_filterCustomersMenu_Click);
			// 
			// _filterSalesMenu
			// 
			this._filterSalesMenu.Image = Resources.FilterSales;
			this._filterSalesMenu.Name = "_filterSalesMenu";
			resources.ApplyResources(this._filterSalesMenu, "_filterSalesMenu");
			this._filterSalesMenu.Click += new EventHandler(_filterSalesMenu_Click);
			// 
			// _filterKeysMenu
			// 
			this._filterKeysMenu.Image = Resources.FilterKeys;
			this._filterKeysMenu.Name = "_filterKeysMenu";
			resources.ApplyResources(this._filterKeysMenu, "_filterKeysMenu");
			this._filterKeysMenu.Click += new EventHandler(_filterKeysMenu_Click);
			// 
			// _reportsMenu
			// 
			this._reportsMenu.DropDownItems.AddRange(new ToolStripItem[] {
            this._trendsMenuItem,
            this._salesByProductMenu,
            this._salesByCountryMenu,
            this._salesByDistributorMenu});
			this._reportsMenu.Name = "_reportsMenu";
			resources.ApplyResources(this._reportsMenu, "_reportsMenu");
			// 
			// _trendsMenuItem
			// 
			this._trendsMenuItem.Image = Resources.SalesTrend;
			this._trendsMenuItem.Name = "_trendsMenuItem";
			resources.ApplyResources(this._trendsMenuItem, "_trendsMenuItem");
			this._trendsMenuItem.Click += new EventHandler(_trendsMenuItem_Click);
			// 
			// _salesByProductMenu
			// 
			this._salesByProductMenu.Image = Resources.ProductBreakdown;
			this._salesByProductMenu.Name = "_salesByProductMenu";
			resources.ApplyResources(this._salesByProductMenu, "_salesByProductMenu");
			this._salesByProductMenu.Click += new EventHandler(_salesByProductMenu_Click);
			// 
			// _salesByCountryMenu
			// 
			this._salesByCountryMenu.Image = Resources.CountryBreakdown;
			this._salesByCountryMenu.Name = "_salesByCountryMenu";
			resources.ApplyResources(this._salesByCountryMenu, "_salesByCountryMenu");
			this._salesByCountryMenu.Click += new EventHandler(_salesByCountryMenu_Click);
			// 
			// _salesByDistributorMenu
			// 
			this._salesByDistributorMenu.Image = Resources.DistributorBreakdown;
			this._salesByDistributorMenu.Name = "_salesByDistributorMenu";
			resources.ApplyResources(this._salesByDistributorMenu, "_salesByDistributorMenu");
			this._salesByDistributorMenu.Click += new EventHandler(_salesByDistributorMenu_Click);
			// 
			// _authenticationMenu
			// 
			this._authenticationMenu.DropDownItems.AddRange(new ToolStripItem[] {
            this._authenticationsImportMenu,
            this._authenticationsExportMenu,
            this._authenticateLicenseFileMenu,
            this._authenticationSeparator,
            this._authenticationsLimitsMenu,
            this._authenticationsRemoveMenu,
            this._authentication2Separator,
            this._authenticationConfigureMenu});
			this._authenticationMenu.Name = "_authenticationMenu";
			resources.ApplyResources(this._authenticationMenu, "_authenticationMenu");
			// 
			// _authenticationsImportMenu
			// 
			this._authenticationsImportMenu.Image = Resources.AuthenticationImport;
			this._authenticationsImportMenu.Name = "_authenticationsImportMenu";
			resources.ApplyResources(this._authenticationsImportMenu, "_authenticationsImportMenu");
			this._authenticationsImportMenu.Click += new EventHandler(_authenticationsImportMenu_Click);
			// 
			// _authenticationsExportMenu
			// 
			this._authenticationsExportMenu.Image = Resources.AuthenticationExport;
			this._authenticationsExportMenu.Name = "_authenticationsExportMenu";
			resources.ApplyResources(this._authenticationsExportMenu, "_authenticationsExportMenu");
			this._authenticationsExportMenu.Click += new EventHandler(_authenticationsExportMenu_Click);
			// 
			// _authenticateLicenseFileMenu
			// 
			this._authenticateLicenseFileMenu.Image = Resources.Authentication;
			this._authenticateLicenseFileMenu.Name = "_authenticateLicenseFileMenu";
			resources.ApplyResources(this._authenticateLicenseFileMenu, "_authenticateLicenseFileMenu");
			this._authenticateLicenseFileMenu.Click += new EventHandler(_authenticateLicenseFileMenu_Click);
			// 
			// _authenticationSeparator
			// 
			this._authenticationSeparator.Name = "_authenticationSeparator";
			resources.ApplyResources(this._authenticationSeparator, "_authenticationSeparator");
			// 
			// _authenticationsLimitsMenu
			// 
			this._authenticationsLimitsMenu.Image = Resources.AuthenticationMax;
			this._authenticationsLimitsMenu.Name = "_authenticationsLimitsMenu";
			resources.ApplyResources(this._authenticationsLimitsMenu, "_authenticationsLimitsMenu");
			this._authenticationsLimitsMenu.Click += new EventHandler(_authenticationsLimitsMenu_Click);
			// 
			// _authenticationsRemoveMenu
			// 
			this._authenticationsRemoveMenu.Image = Resources.AuthenticationDelete;
			this._authenticationsRemoveMenu.Name = "_authenticationsRemoveMenu";
			resources.ApplyResources(this._authenticationsRemoveMenu, "_authenticationsRemoveMenu");
			this._authenticationsRemoveMenu.Click += new EventHandler(_authenticationsRemoveMenu_Click);
			// 
			// _authentication2Separator
			// 
			this._authentication2Separator.Name = "_authentication2Separator";
			resources.ApplyResources(this._authentication2Separator, "_authentication2Separator");
			// 
			// _authenticationConfigureMenu
			// 
			this._authenticationConfigureMenu.Name = "_authenticationConfigureMenu";
			resources.ApplyResources(this._authenticationConfigureMenu, "_authenticationConfigureMenu");
			this._authenticationConfigureMenu.Click += new EventHandler(_authenticationConfigureMenu_Click);
			// 
			// _ipnMenu
			// 
			this._ipnMenu.DropDownItems.AddRange(new ToolStripItem[] {
            this._ipnConfigureMenu});
			this._ipnMenu.Name = "_ipnMenu";
			resources.ApplyResources(this._ipnMenu, "_ipnMenu");
			// 
			// _ipnConfigureMenu
			// 
			this._ipnConfigureMenu.Name = "_ipnConfigureMenu";
			resources.ApplyResources(this._ipnConfigureMenu, "_ipnConfigureMenu");
			this._ipnConfigureMenu.Click += new EventHandler(_ipnConfigureMenu_Click);
			// 
			// _optionsMenu
			// 
			this._optionsMenu.DropDownItems.AddRange(new ToolStripItem[] {
            this._maintainStateOnSortMenu,
            this._salesTotalsMenu,
            this._separatorItem,
            this._installLicenseMenu});
			this._optionsMenu.Name = "_optionsMenu";
			resources.ApplyResources(this._optionsMenu, "_optionsMenu");
			// 
			// _maintainStateOnSortMenu
			// 
			this._maintainStateOnSortMenu.CheckOnClick = true;
			this._maintainStateOnSortMenu.Name = "_maintainStateOnSortMenu";
			resources.ApplyResources(this._maintainStateOnSortMenu, "_maintainStateOnSortMenu");
			this._maintainStateOnSortMenu.Click += new EventHandler(_maintainStateOnSortMenu_Click);
			// 
			// _salesTotalsMenu
			// 
			this._salesTotalsMenu.CheckOnClick = true;
			this._salesTotalsMenu.Name = "_salesTotalsMenu";
			resources.ApplyResources(this._salesTotalsMenu, "_salesTotalsMenu");
			this._salesTotalsMenu.Click += new EventHandler(_salesTotalsMenu_Click);
			// 
			// _separatorItem
			// 
			this._separatorItem.Name = "_separatorItem";
			resources.ApplyResources(this._separatorItem, "_separatorItem");
			// 
			// _installLicenseMenu
			// 
			this._installLicenseMenu.Name = "_installLicenseMenu";
			resources.ApplyResources(this._installLicenseMenu, "_installLicenseMenu");
			this._installLicenseMenu.Click += new EventHandler(_installLicenseMenu_Click);
			// 
			// _helpMenu
			// 
			this._helpMenu.DropDownItems.AddRange(new ToolStripItem[] {
            this._referenceMenu,
            this._referenceSeparator,
            this._aboutMenu});
			this._helpMenu.Name = "_helpMenu";
			resources.ApplyResources(this._helpMenu, "_helpMenu");
			// 
			// _referenceMenu
			// 
			this._referenceMenu.Image = Resources.Help;
			this._referenceMenu.Name = "_referenceMenu";
			resources.ApplyResources(this._referenceMenu, "_referenceMenu");
			this._referenceMenu.Click += new EventHandler(_referenceMenu_Click);
			// 
			// _referenceSeparator
			// 
			this._referenceSeparator.Name = "_referenceSeparator";
			resources.ApplyResources(this._referenceSeparator, "_referenceSeparator");
			// 
			// _aboutMenu
			// 
			this._aboutMenu.Image = Resources.Infralution;
			this._aboutMenu.Name = "_aboutMenu";
			resources.ApplyResources(this._aboutMenu, "_aboutMenu");
			this._aboutMenu.Click += new EventHandler(_aboutMenu_Click);
			// 
			// _contextMenu
			// 
			this._contextMenu.Items.AddRange(new ToolStripItem[] {
            this._openContextMenu,
            this._deleteContextMenu,
            this._gotoContextMenu,
            this._copyContextMenu});
			this._contextMenu.Name = "_contextMenu";
			resources.ApplyResources(this._contextMenu, "_contextMenu");
			// 
			// _openContextMenu
			// 
			this._openContextMenu.Image = Resources.Edit;
			this._openContextMenu.Name = "_openContextMenu";
			resources.ApplyResources(this._openContextMenu, "_openContextMenu");
			this._openContextMenu.Click += new EventHandler(_openMenu_Click);
			// 
			// _deleteContextMenu
			// 
			this._deleteContextMenu.Image = Resources.Delete;
			this._deleteContextMenu.Name = "_deleteContextMenu";
			resources.ApplyResources(this._deleteContextMenu, "_deleteContextMenu");
			this._deleteContextMenu.Click += new EventHandler(_deleteMenu_Click);
			// 
			// _gotoContextMenu
			// 
			this._gotoContextMenu.Image = Resources.GotoCustomer;
			this._gotoContextMenu.Name = "_gotoContextMenu";
			resources.ApplyResources(this._gotoContextMenu, "_gotoContextMenu");
			this._gotoContextMenu.Click += new EventHandler(_gotoMenu_Click);
			//
			// _copyContextMenu
			//
			this._copyContextMenu.Image = Resources.Clipboard;
			this._copyContextMenu.Name = "_copyContextMenu";
			resources.ApplyResources(this._copyContextMenu, "_copyContextMenu");
			this._copyContextMenu.Click += new System.EventHandler(_copyMenu_Click);
			// 
			// _toolStrip
			// 
			this._toolStrip.Items.AddRange(new ToolStripItem[] {
            this._refreshButton,
            this._printButton,
            this._printPreviewButton,
            this._newCustomerButton,
            this._newSaleButton,
            this._newEvaluationButton,
            this._newKeysButton,
            this._importSalesButton,
            this._importEvaluationsButton,
            this._authenticationsImportButton,
            this._outlookImportButton,
            this._newEmailButton,
            this._forwardEmailButton,
            this._filterCustomersButton,
            this._filterSalesButton,
            this._filterKeysButton});
			resources.ApplyResources(this._toolStrip, "_toolStrip");
			this._toolStrip.Name = "_toolStrip";
			// 
			// _refreshButton
			// 
			this._refreshButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._refreshButton.Image = Resources.Refresh;
			resources.ApplyResources(this._refreshButton, "_refreshButton");
			this._refreshButton.Name = "_refreshButton";
			this._refreshButton.Click += new EventHandler(_refreshMenu_Click);
			// 
			// _printButton
			// 
			this._printButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._printButton.Image = Resources.Print;
			resources.ApplyResources(this._printButton, "_printButton");
			this._printButton.Name = "_printButton";
			this._printButton.Click += new EventHandler(_printButton_Click);
			// 
			// _printPreviewButton
			// 
			this._printPreviewButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._printPreviewButton.Image = Resources.PrintPreview;
			resources.ApplyResources(this._printPreviewButton, "_printPreviewButton");
			this._printPreviewButton.Name = "_printPreviewButton";
			this._printPreviewButton.Click += new EventHandler(_printPreviewButton_Click);
			// 
			// _newCustomerButton
			// 
			this._newCustomerButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._newCustomerButton.Image = Resources.Customer;
			resources.ApplyResources(this._newCustomerButton, "_newCustomerButton");
			this._newCustomerButton.Name = "_newCustomerButton";
			this._newCustomerButton.Click += new EventHandler(_newCustomerMenu_Click);
			// 
			// _newSaleButton
			// 
			this._newSaleButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._newSaleButton.Image = Resources.SaleTransparent;
			resources.ApplyResources(this._newSaleButton, "_newSaleButton");
			this._newSaleButton.Name = "_newSaleButton";
			this._newSaleButton.Click += new EventHandler(_newSaleMenu_Click);
			// 
			// _newEvaluationButton
			// 
			this._newEvaluationButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._newEvaluationButton.Image = Resources.Evaluation;
			resources.ApplyResources(this._newEvaluationButton, "_newEvaluationButton");
			this._newEvaluationButton.Name = "_newEvaluationButton";
			this._newEvaluationButton.Click += new EventHandler(_newEvaluationMenu_Click);
			// 
			// _newKeysButton
			// 
			this._newKeysButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._newKeysButton.Image = Resources.Key;
			resources.ApplyResources(this._newKeysButton, "_newKeysButton");
			this._newKeysButton.Name = "_newKeysButton";
			this._newKeysButton.Click += new EventHandler(_newKeysMenuClick);
			// 
			// _importSalesButton
			// 
			this._importSalesButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._importSalesButton.Image = Resources.SaleImport;
			resources.ApplyResources(this._importSalesButton, "_importSalesButton");
			this._importSalesButton.Name = "_importSalesButton";
			this._importSalesButton.Click += new EventHandler(_importSalesMenu_Click);
			// 
			// _importEvaluationsButton
			// 
			this._importEvaluationsButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._importEvaluationsButton.Image = Resources.EvaluationImport;
			resources.ApplyResources(this._importEvaluationsButton, "_importEvaluationsButton");
			this._importEvaluationsButton.Name = "_importEvaluationsButton";
			this._importEvaluationsButton.Click += new EventHandler(_importEvaluationsMenu_Click);
			// 
			// _authenticationsImportButton
			// 
			this._authenticationsImportButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._authenticationsImportButton.Image = Resources.AuthenticationImport;
			resources.ApplyResources(this._authenticationsImportButton, "_authenticationsImportButton");
			this._authenticationsImportButton.Name = "_authenticationsImportButton";
			this._authenticationsImportButton.Click += new EventHandler(_authenticationsImportMenu_Click);
			// 
			// _outlookImportButton
			// 
			this._outlookImportButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._outlookImportButton.Image = Resources.SaleImportOutlook;
			resources.ApplyResources(this._outlookImportButton, "_outlookImportButton");
			this._outlookImportButton.Name = "_outlookImportButton";
			this._outlookImportButton.Click += new EventHandler(_outlookImportMenu_Click);
			// 
			// _newEmailButton
			// 
			this._newEmailButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._newEmailButton.Image = Resources.NewMail;
			resources.ApplyResources(this._newEmailButton, "_newEmailButton");
			this._newEmailButton.Name = "_newEmailButton";
			this._newEmailButton.Click += new EventHandler(_newEmailMenu_Click);
			// 
			// _forwardEmailButton
			// 
			this._forwardEmailButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._forwardEmailButton.Image = Resources.MailForward;
			resources.ApplyResources(this._forwardEmailButton, "_forwardEmailButton");
			this._forwardEmailButton.Name = "_forwardEmailButton";
			this._forwardEmailButton.Click += new EventHandler(_forwardEmailMenu_Click);
			// 
			// _filterCustomersButton
			// 
			this._filterCustomersButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._filterCustomersButton.Image = Resources.FilterCustomers;
			resources.ApplyResources(this._filterCustomersButton, "_filterCustomersButton");
			this._filterCustomersButton.Name = "_filterCustomersButton";
			this._filterCustomersButton.Click += new EventHandler(_filterCustomersMenu_Click);
			// 
			// _filterSalesButton
			// 
			this._filterSalesButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._filterSalesButton.Image = Resources.FilterSales;
			resources.ApplyResources(this._filterSalesButton, "_filterSalesButton");
			this._filterSalesButton.Name = "_filterSalesButton";
			this._filterSalesButton.Click += new EventHandler(_filterSalesMenu_Click);
			// 
			// _filterKeysButton
			// 
			this._filterKeysButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._filterKeysButton.Image = Resources.FilterKeys;
			resources.ApplyResources(this._filterKeysButton, "_filterKeysButton");
			this._filterKeysButton.Name = "_filterKeysButton";
			this._filterKeysButton.Click += new EventHandler(_filterKeysMenu_Click);
			// 
			// MainForm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this._tabControl);
			this.Controls.Add(this._statusBar);
			this.Controls.Add(this._toolStrip);
			this.Controls.Add(this._mainMenu);
			this.Name = "MainForm";
			this._tabControl.ResumeLayout(false);
			this._customerTab.ResumeLayout(false);
			this._licenseKeyTab.ResumeLayout(false);
			this._saleTab.ResumeLayout(false);
			this._productTab.ResumeLayout(false);
			this._distributorTab.ResumeLayout(false);
			((ISupportInitialize)(this._waitTimer)).EndInit();
			((ISupportInitialize)(this._matchingItemsPanel)).EndInit();
			((ISupportInitialize)(this._selectedItemsPanel)).EndInit();
			((ISupportInitialize)(this._salesPanel)).EndInit();
			((ISupportInitialize)(this._revenuePanel)).EndInit();
			this._mainMenu.ResumeLayout(false);
			this._mainMenu.PerformLayout();
			this._contextMenu.ResumeLayout(false);
			this._toolStrip.ResumeLayout(false);
			this._toolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Menu Processing

		/// <summary>
		/// Handle the form closing
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			// save off the user settings
			SaveUserSettings();
			// Runs after the settings file has been written, so tree layouts are saved before the
			// base class raises Closed.
			base.OnClosed(e);
		}

		/// <summary>
		/// Update the status bar
		/// </summary>
		private void UpdateStatus()
		{
			// Reads the selection through ActiveTree, so UpdateActiveView must have run at least
			// once.
			_selectedItemsPanel.Text = "Selected Items: " + SelectedItems.Count;
			VirtualRecordset recordSet = ActiveView.Items;

			// note: this can be null at design time
			if (recordSet != null) 
			{
				_matchingItemsPanel.Text = "Matching Items: " + recordSet.Count;
			}

		}

		/// <summary>
		/// Start a wait process
		/// </summary>
		private void StartWaitProcess(WaitProcess process)
		{
			// Storing the command and running it from the timer lets the message loop process the
			// cursor change first; calling it here would block before the wait cursor appears.
			_waitProcess = process;
			this.Cursor = Cursors.WaitCursor;
			_waitTimer.Start();
		}

		/// <summary>
		/// Execute the delegate when the timer fires
		/// </summary>
		private void _waitTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Stopped first so the command runs only once, since System.Timers.Timer repeats by
			// default.
			_waitTimer.Stop();
			// invoke the wait process
			if (_waitProcess != null)
			{
				_waitProcess();
			}
			// The field is cleared and the cursor restored after the command returns; an exception
			// from the command skips both lines.
			_waitProcess = null;
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Set then current tabview
		/// </summary>
		private void UpdateActiveView()
		{
			// The previous view's list is unhooked first so changes on tabs not shown never update
			// the status bar; without it, every tab change would add another subscription.
			if (_activeView != null)
			{
				_activeView.Items.ListChanged -= OnItemsChanged;
			}
			// Takes the first control of the newly selected tab, the same layout the constructor
			// relies on.
			_activeView = _tabControl.SelectedTab.Controls[0] as ITabView;
			_activeView.Items.ListChanged += OnItemsChanged;
		}

		/// <summary>
		/// Return the active view
		/// </summary>
		protected ITabView ActiveView
		{
			get
			{
				return _activeView;
			}
		}

		/// <summary>
		/// Return the VirtualTree that is displayed in the current tab
		/// </summary>
		private VirtualTree ActiveTree
		{
			get
			{
				// Dereferences _activeView without a check, so every caller needs UpdateActiveView
				// to have run.
				return _activeView.Tree;
			}
		}

		/// <summary>
		/// Return a list of selected items
		/// </summary>
		private IList SelectedItems
		{
			get
			{
				return ActiveTree.SelectedItems;
			}
		}

		/// <summary>
		/// Return the currently selected item
		/// </summary>
		private VirtualRecord SelectedItem
		{
			get
			{
				// Null when nothing is selected or the item is not a VirtualRecord; UpdateMenus
				// and the commands test its type to decide what applies, even when several rows
				// are selected.
				return ActiveTree.SelectedItem as VirtualRecord;
			}
		}

		/// <summary>
		/// Determine if the turn on/off the state maintenance.
		/// </summary>
		private void SetMaintainStateOnSort(bool value)
		{
			// run through the tabs and set the maintain state value
			foreach (TabPage tab in _tabControl.TabPages)
			{
				ITabView view = tab.Controls[0] as ITabView;
				VirtualTree tree = view.Tree;
				// Applied to all five trees, not just the active one, so the option holds
				// whichever tab is shown.
				tree.MaintainStateOnSort = value;
			}
		}

		#endregion

		#region User Settings

		/// <summary>
		/// Returns the full path to the settings file
		/// </summary>
		private string SettingsFile()
		{
			// Builds the path under the user's roaming application data folder and creates the
			// subfolder if absent, so callers can open the file for writing without checking.
			string fileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			fileName += "\\Infralution";
			if (!Directory.Exists(fileName))
			{
				Directory.CreateDirectory(fileName);
			}
			fileName += "\\LicenseTrackerSettings.xml";
			return fileName;
		}

		/// <summary>
		/// Save off the user settings
		/// </summary>
		private void SaveUserSettings()
		{
			// Opens the file fresh on each save, replacing any earlier content.
			XmlTextWriter writer = new XmlTextWriter(SettingsFile(), System.Text.Encoding.UTF8);
			writer.Formatting = System.Xml.Formatting.Indented;

			writer.WriteStartDocument();
			writer.WriteStartElement("LicenseTrackerSettings");
			// Writes one element per tab, named by the tab's Name, in tab order, then the Settings
			// block; LoadUserSettings reads them back in exactly this order.
			foreach (TabPage tab in _tabControl.TabPages)
			{
				ITabView view = tab.Controls[0] as ITabView;
				VirtualTree tree = view.Tree;
				tree.WriteXml(writer, tab.Name);
			}
			Settings.Save(writer);
			writer.WriteEndElement();
			writer.Close();
		}


		/// <summary>
		/// Load user settings from an XML file in the Application Data folder
		/// </summary>
		private void LoadUserSettings()
		{
			string fileName = this.SettingsFile();
			// With no file, the trees keep their designer defaults and only the two option menus
			// below are synced from Settings.
			if (File.Exists(fileName))
			{
				XmlTextReader reader = null;
				try
				{
					reader = new XmlTextReader(fileName);
					// MoveToContent skips the XML declaration so ReadStartElement lands on the
					// root element.
					reader.MoveToContent();
					reader.ReadStartElement("LicenseTrackerSettings");
					// Reading is positional: for each tab the reader must already be at that tab's
					// element, otherwise the tab keeps its defaults and the reader does not move.
					foreach (TabPage tab in _tabControl.TabPages)
					{
						// skip the settings of the former evaluation tab
						if (reader.IsStartElement("_evaluationTab"))
						{
							reader.Skip();
						}
						if (reader.IsStartElement(tab.Name))
						{
							
							ITabView view = tab.Controls[0] as ITabView;
							VirtualTree tree = view.Tree;
							tree.ReadXml(reader);
							// Stored row heights below 20 are raised to 20, e.g. a saved 16
							// becomes 20.
							if (tree.RowHeight < 20)
							{
								tree.RowHeight = 20;
							}
						}
					}
					// Settings are read after all tab elements, matching the order
					// SaveUserSettings wrote them.
					Settings.Load(reader);
					reader.ReadEndElement();
				}
				catch (Exception ex)
				{
					// note: error occured loading some settings, just display error message at startup
					MessageBoxEx.ShowError(Resources.ErrorTitle, Resources.SettingsErrorMsg, ex.Message);                                   
				}
				finally
				{
					if (reader != null)
					{
						reader.Close();
					}
				}
			}
			// display sales totals on status bar
			_salesTotalsMenu.Checked = Settings.Instance.ShowSalesTotals;

			// determine whether or not to maintain the state on sort (locked records and expanded records)
			_maintainStateOnSortMenu.Checked = Settings.Instance.MaintainStateOnSort;
			// Runs whether or not the file loaded, so both the trees and the menu checks follow
			// Settings.Instance.
			SetMaintainStateOnSort(Settings.Instance.MaintainStateOnSort);
		}

		#endregion
		#region  Menu Commands

		/// <summary>
		/// Determine if we can delete the supplied object
		/// </summary>
		private bool CanDelete(object item)
		{
			// can NOT delete DistributorProduct (key generation records), these are deleted only along
			// with the distributor
			// every other object we return true so will throw a referential integrity
			// exception if they can't be deleted
			return !(item is DistributorProduct);
		}

		/// <summary>
		/// Refresh all data
		/// </summary>
		private void RefreshData()
		{
			// Reloads every recordset of the shared connection, passing false for sync, before the
			// trees are asked to redraw with fresh data.
			LicenseDatabase.VirtualConnection.RefreshRecordsets(/* sync */ false);
			// All five trees are refreshed, not only the active one, so switching tabs after a
			// change shows current rows; the status bar totals are recomputed last.
			_customerView.Tree.UpdateRows(/* refresh */ true);
			_licenseKeyView.Tree.UpdateRows(/* refresh */ true);
			_saleView.Tree.UpdateRows(/* refresh */ true);
			_distributorView.Tree.UpdateRows(/* refresh */ true);
			_productView.Tree.UpdateRows(/* refresh */ true);
			UpdateSalesAndRevenue();
		}

		/// <summary>
		/// Create a new customer
		/// </summary>
		private void NewCustomer()
		{
			// switch to customer tab
			_tabControl.SelectedTab = _customerTab;
			CustomerDialog dialog = new CustomerDialog();

			CustomerRecordset recordSet = new CustomerRecordset();
			// AddNew creates the record in a private recordset for the dialog to edit; the
			// customer tree shows it only after RefreshData.
			Customer item = recordSet.AddNew();
			dialog.ShowDialog(item);
			if (dialog.DialogResult == DialogResult.OK)
			{
				RefreshData();
				// The tab switch above raised SelectedIndexChanged, so ActiveTree is already the
				// customer tree here.
				ActiveTree.SelectedItem = item;
			}
		}

		/// <summary>
		/// Create a new sale
		/// </summary>
		private void NewSale(bool evaluation)
		{
			SaleDialog dialog = new SaleDialog();
			// Pre-fills the sale with the customer of the selected customer, sale or license key,
			// or passes null when there is none.
			Customer customer = GetSelectedCustomer();
			dialog.ShowNewSaleDialog(customer, evaluation);
			// refresh the tree so the new sale appears
			RefreshData();
			// The trees are refreshed whatever the result; only on OK is the new sale looked up
			// and selected.
			if (dialog.DialogResult == DialogResult.OK)
			{
				SaleRecordset recordSet = new SaleRecordset(true);
				// A new sales recordset is searched by the dialog's sale primary key and the
				// record at that index is selected; this command does not switch tabs, so the
				// selection goes to whatever tree is active.
				ActiveTree.SelectedItem = recordSet[recordSet.FindUsingPrimaryKey(dialog.Sale)];
			}
		}

		/// <summary>
		/// Create a new product
		/// </summary>
		private void NewProduct()
		{
			// switch to product tab
			_tabControl.SelectedTab = _productTab;
			ProductDialog dialog = new ProductDialog();
			ProductRecordset recordSet = new ProductRecordset();
			Product item = recordSet.AddNew();
			// New products start with Keys.htm as their IPN email template, which the dialog can
			// change.
			item.IpnEmailTemplate = "Keys.htm";
			dialog.ShowDialog(item);
			RefreshData();
			if (dialog.DialogResult == DialogResult.OK)
			{
				ActiveTree.SelectedItem = item;
			}
		}

		/// <summary>
		/// Create a new child product of the given product
		/// </summary>
		public void NewChildProduct(Product parentProduct)
		{
			ProductDialog dialog = new ProductDialog();
			ProductRecordset recordSet = new ProductRecordset();
			Product item = recordSet.AddNew();
			// The variant is linked to its parent by ID and given LicenseType.None; commands here
			// that need licensing details, such as export and authentication limits, go through
			// BaseProduct.
			item.Parent_ID = parentProduct.ID;
			item.LicenseType = LicenseType.None;
			dialog.ShowDialog(item);
			RefreshData();
			if (dialog.DialogResult == DialogResult.OK)
			{
				VirtualTree tree = ActiveTree;
				// The parent row is expanded so the new variant is visible; FindRow returns null
				// when the parent has no row in the active tree, and then nothing is expanded.
				Row row = tree.FindRow(parentProduct);
				if (row != null)
				{
					row.Expand();
				}
			}
		}

		/// <summary>
		/// Create a new child product
		/// </summary>
		private void NewChildProduct()
		{
			// Does nothing unless the selection is a Product; UpdateMenus also disables the menu
			// otherwise.
			Product item = ActiveTree.SelectedItem as Product;
			if (item != null)
			{
				NewChildProduct(item);
			}
		}

		/// <summary>
		/// Create a new distributor
		/// </summary>
		private void NewDistributor()
		{
			// switch to distributor tab
			_tabControl.SelectedTab = _distributorTab;
			DistributorDialog dialog = new DistributorDialog();
			DistributorRecordset distributorRecords = new DistributorRecordset();
			Distributor item = distributorRecords.AddNew();
			dialog.ShowDialog(item);
			RefreshData();
			if (dialog.DialogResult == DialogResult.OK)
			{
				// As in NewCustomer, the earlier tab switch makes ActiveTree the distributor tree.
				ActiveTree.SelectedItem = item;
			}
		}

		/// <summary>
		/// Generate keys for the currently selected distributor or product
		/// </summary>
		private void GenerateKeys()
		{
			// At most one of the two casts succeeds; with any other selection both are null and
			// both nulls are passed to the dialog.
			Product product = this.SelectedItem as Product;
			Distributor distributor = this.SelectedItem as Distributor;

			LicenseKeyGenerateDialog dialog = new LicenseKeyGenerateDialog();
			dialog.ShowDialog(product, distributor);

			// Refreshes even when the dialog was cancelled, as its result is not checked.
			RefreshData();
		}


		/// <summary>
		/// Import License keys
		/// </summary>
		private void ImportKeys()
		{

			LicenseKeyImportDialog importDialog = new LicenseKeyImportDialog(/* generated */ true);
			importDialog.ShowDialog(this);
			RefreshData();
		}

		/// <summary>
		/// Ask the user to select the distributor to assign the import to
		/// </summary>
		/// <returns>The selected distributor or null if they cancel the select dialog</returns>
		private Distributor GetImportDistributor()
		{
			DistributorRecordset distributorRecords = new DistributorRecordset();
			// Zero distributors is an error; exactly one is used without asking; with more, the
			// user picks. E.g. a database with a single distributor imports straight to it.
			if (distributorRecords.Count == 0)
			{
				MessageBoxEx.ShowError(Resources.ErrorTitle, Resources.NoDistributorsForImportMsg);
				return null;
			}
			else if (distributorRecords.Count == 1)
			{
				return distributorRecords[0] as Distributor;
			}
			else
			{
				DistributorSelectDialog select = new DistributorSelectDialog();
				Distributor distributor = select.ShowDialog();
				// The distributor is returned only when the select dialog ended with OK; a cancel
				// gives null and the import stops.
				return (select.DialogResult == DialogResult.OK) ? distributor : null;
			}

		}

		/// <summary>
		/// Import sales from a file
		/// </summary>
		private void ImportSales()
		{
			
			Distributor distributor = GetImportDistributor();
			if (distributor == null)
			{
				return;
			}
			// Each distributor carries its own sale importer; without one, nothing can be imported
			// for it.
			Importer importer = distributor.SaleImporter;
			if (importer == null)
			{
				MessageBoxEx.ShowError(Resources.ErrorTitle, Resources.NoSalesImporterMsg);
				return;
			}
			OpenFileDialog openDialog = new OpenFileDialog();
			// Several files can be picked and are imported one after another into the same
			// progress form.
			openDialog.Multiselect = true;
			openDialog.Title = Resources.ImportSalesTitles;
			openDialog.CheckFileExists = true;
			if (openDialog.ShowDialog() == DialogResult.OK)
			{
				// show an hour glass
				this.Cursor = Cursors.WaitCursor;
				SaleImportProgressForm importProgress = new SaleImportProgressForm();
				importProgress.Show();
				try
				{
					foreach (string fileName in openDialog.FileNames)
					{
						// Cancel is checked before each file, so files after the cancel are never
						// started.
						if (importProgress.Cancelled)
						{
							break;
						}
						importer.Import(fileName, importProgress);
					}
					// Refresh happens only when the loop ends without an exception; the finally
					// block closes the progress form and restores the cursor either way.
					RefreshData();
				}
				finally
				{
					importProgress.Close();
					this.Cursor = Cursors.Default;
				}
			}
		}


		/// <summary>
		/// Import evaluations from a file
		/// </summary>
		private void ImportEvaluations()
		{
			Distributor distributor = GetImportDistributor();
			if (distributor == null)
			{
				return;
			}
			// Same flow as ImportSales, but through the distributor's evaluation importer.
			Importer importer = distributor.EvaluationImporter;
			if (importer == null)
			{
				MessageBoxEx.ShowError(Resources.ErrorTitle, Resources.NoEvaluationImporterMsg);
				return;
			}
			OpenFileDialog openDialog = new OpenFileDialog();
			openDialog.Title = Resources.ImportEvaluationsTitle;
			openDialog.CheckFileExists = true;
			openDialog.Multiselect = true;
			if (openDialog.ShowDialog() == DialogResult.OK)
			{
				// show an hour glass
				this.Cursor = Cursors.WaitCursor;
				SaleImportProgressForm importProgress = new SaleImportProgressForm();
				importProgress.Show();
				try
				{
					foreach (string fileName in openDialog.FileNames)
					{
						if (importProgress.Cancelled)
						{
							break;
						}
						importer.Import(fileName, importProgress);
					}
					RefreshData();
				}
				finally
				{
					importProgress.Close();
					this.Cursor = Cursors.Default;
				}
			}
		}

		/// <summary>
		/// Show the sales trend report
		/// </summary>
		private void ShowSalesTrendReport()
		{
			// The report gets the sales view's recordset, so it covers only the sales the current
			// sales filter lets through.
			_tabControl.SelectedTab = _saleTab;
			SalesTrendReport report = new SalesTrendReport();
			report.ShowReport(this, _saleView.Sales);
		}

		/// <summary>
		/// Show the sales breakdown report
		/// </summary>
		private void ShowSalesBreakdownReport(BreakdownType breakdownType)
		{
			_tabControl.SelectedTab = _saleTab;
			SalesBreakdownReport report = new SalesBreakdownReport();
			// Same data as the trend report, grouped by the breakdown the menu passes: product,
			// country or distributor.
			report.ShowReport(this, _saleView.Sales, breakdownType);
		}

		#region Authentication

		/// <summary>
		/// Process an authentication error - returns true to continue processing, false to abort
		/// </summary>
		private bool HandleAuthenticationError(Product product, Exception e)
		{
			// The question names the product and the error's message; Yes means carry on with the
			// next item, No stops the calling loop.
			string message = string.Format(Resources.AuthenticationServerErrorQst, product.Name, e.Message);                                         
			DialogResult result = MessageBox.Show(message, Resources.AuthenticationServerErrorTitle,
				MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			return (result == DialogResult.Yes);
		}
		

		/// <summary>
		/// Show the authentications import dialog
		/// </summary>
		private void ImportAuthentications()
		{
			AuthenticationImportDialog dialog = new AuthenticationImportDialog();
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				AuthenticationImportProgressForm progress = new AuthenticationImportProgressForm();
				try
				{
					ProductRecordset products = new ProductRecordset();
					// Only products whose own LicenseType is AuthenticatedLicense are loaded,
					// filtered in the query by the enum's integer value.
					products.WhereClause = string.Format("LicenseType = {0}", (int)LicenseType.AuthenticatedLicense);
					// The bar has one step per product; PerformStep runs only after a successful
					// import, so errors the user skips leave it short of the end.
					progress.Maximum = products.Count;
					progress.Minimum = 0;
					progress.Show();
					foreach (Product product in products)
					{
						try
						{
							progress.Message = string.Format(Resources.AuthenticationImportProgressMsg, product.Name);
							if (progress.Cancelled)
							{
								break;
							}
							product.ImportAuthenticationData(progress, dialog.ImportAll);
							progress.PerformStep();
						}
						catch (Exception ex)
						{
							// An error on one product asks whether to go on; No ends the loop, and
							// data already imported is still refreshed below.
							if (!HandleAuthenticationError(product, ex))
							{
								break;
							}
						}

					}
					RefreshData();
				}
				finally
				{
					progress.Close();
				}
			}
		}

		/// <summary>
		/// Show the authentications export dialog
		/// </summary>
		private void ExportAuthentications()
		{
			DialogResult confirm = MessageBoxEx.ShowQuestion(Resources.ExportAuthenticationsTitle, Resources.ExportAuthenticationsMsg);
			if (confirm == DialogResult.Yes)
			{
				AuthenticationExportProgressForm progress = new AuthenticationExportProgressForm();
				try
				{
					ProductRecordset products = new ProductRecordset();
					progress.Show();
					foreach (Product product in products)
					{
						// Unlike the import, every product is loaded and tested through
						// BaseProduct, so variants of an authenticated product are exported too.
						if (product.BaseProduct.LicenseType == LicenseType.AuthenticatedLicense)
						{
							try
							{
								progress.Message = string.Format(Resources.AuthenticationExportProgressMsg, product.Name);
								if (progress.Cancelled)
								{
									break;
								}
								product.ExportAuthenticationData(progress);
								progress.PerformStep();
							}
							catch (Exception ex)
							{
								if (!HandleAuthenticationError(product, ex))
								{
									break;
								}
							}
						}
					}
				}
				finally
				{
					progress.Close();
				}
			}
		}

		/// <summary>
		/// Authenticate a license file
		/// </summary>
		private void AuthenticateLicenseFile()
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Title = Resources.LoadLicenseTitle;
			dialog.Filter = Resources.LicenseFileFilter;
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				AuthenticatedLicenseProvider provider = new AuthenticatedLicenseProvider();
				AuthenticatedLicense license = provider.ReadLicense(dialog.FileName);

				AuthenticatedLicense newLicense = null;
				// A null result from ReadLicense ends the command with no message here.
				if (license == null)
				{
					return;
				}
				// Checks run in order: the license must not be signed yet, must name an existing
				// base product, and that product must use AuthenticatedLicense; each failure shows
				// its own error.
				if (license.Signed)
				{
					MessageBoxEx.ShowError(Resources.ErrorTitle, Resources.LicenseAlreadySignedMsg);
					return;
				}
				Product product = Product.GetProductByName(license.ProductName);
				if (product == null || !product.IsBaseProduct)
				{
					MessageBoxEx.ShowError(Resources.ErrorTitle, Resources.InvalidProductNameMsg, license.ProductName);
					return;
				}
				if (product.LicenseType != LicenseType.AuthenticatedLicense)
				{
					MessageBoxEx.ShowError(Resources.ErrorTitle, Resources.InvalidLicenseTypeMsg, product.Name);
					return;
				}
				AuthenticateLicenseProgressForm progress = new AuthenticateLicenseProgressForm();
				progress.Show(this);
				try
				{
					if (progress.Cancelled)
					{
						return;
					}
					// set the parameters on the provider
					AuthenticatedLicenseProvider.Parameters = product.GetLicenseParameters() as AuthenticatedLicenseParameters;
					// Asks the server to authenticate the file's key for the file's computer; a
					// null result is reported below as an invalid key.
					newLicense = provider.AuthenticateKeyOnComputer(license.LicenseKey, license.ComputerID);
					progress.PerformStep();
					if (progress.Cancelled)
					{
						return;
					}
					// Then imports the product's authentication data from the server, with
					// ImportAll passed as false.
					product.ImportAuthenticationData(progress, false);
				}
				catch (AuthenticationsExceededException)
				{
					// Caught before the general handler because it is the more specific type; it
					// gets its own message and nothing is written.
					MessageBoxEx.ShowError(Resources.AuthenticationServerErrorTitle, Resources.AuthenticationsExceededMsg);
					return;
				}
				catch (Exception ex)
				{
					MessageBoxEx.ShowError(Resources.AuthenticationServerErrorTitle, Resources.AuthenticationServerErrorMsg, product.Name, ex.Message);                                                          


					// After any other server error the user can sign the license locally instead;
					// the signature uses the parameters set above and is recorded with
					// AddLocalAuthentication.
					DialogResult result = MessageBoxEx.ShowQuestion(Resources.AuthenticateLicenseFileTitle, Resources.AuthenticateLicenseFileQst);
					if (result == DialogResult.Yes)
					{
						newLicense = provider.SignLicense(AuthenticatedLicenseProvider.Parameters, license.LicenseKey, license.ComputerID);
						product.AddLocalAuthentication(license.LicenseKey, newLicense);
					}
					else
					{
						return;
					}
				}
				finally
				{
					// Also runs for the early returns inside the try and catch blocks, so the
					// progress form is closed on every path.
					progress.Close();
				}
				// Null here means no license came back from either the server or the local path.
				if (newLicense == null)
				{
					MessageBoxEx.ShowError(Resources.InvalidAuthenticationKeyTitle, Resources.InvalidAuthenticationKeyMsg, license.LicenseKey, product.Name);                                                             
					return;
				}
				// The authenticated license overwrites the file the user opened.
				provider.WriteLicense(dialog.FileName, newLicense);
				RefreshData();
			}
		}

		/// <summary>
		/// Set the number of authentications allowed for a given license key - returns true to continue or false to abort
		/// </summary>
		private bool SetAuthenticationLimits(LicenseKey licenseKey, int maxAuthentications)
		{
			Product product = Product.GetProduct(licenseKey.Product_ID);
			try
			{
				// The server limit is set first; the local MaxAuthentications is updated and saved
				// only if that call does not throw.
				product.BaseProduct.SetAuthenticationLimits(licenseKey, maxAuthentications);
				licenseKey.MaxAuthentications = maxAuthentications;
				licenseKey.Update(/* refreshRecord */ false);
			}
			catch (Exception ex)
			{
				// On failure the user's answer becomes the return value: true to go on with the
				// next key.
				return HandleAuthenticationError(product, ex);
			}
			return true;
		}

		/// <summary>
		/// Set the number of authentications allowed
		/// </summary>
		private void SetAuthenticationLimits()
		{
			AuthenticationLimitsDialog dialog = new AuthenticationLimitsDialog();
			DialogResult result = dialog.ShowDialog(this);
			if (result == DialogResult.OK)
			{
				int maxAuthentications = dialog.MaxAuthentications;

				AuthenticationLimitsProgressForm progress = new AuthenticationLimitsProgressForm();
				// Progress is sized by the whole selection, and PerformStep runs for every record,
				// including ones that are not license keys, so the bar still reaches the end.
				IList selectedKeys = this.SelectedItems;
				progress.Maximum = selectedKeys.Count;
				progress.Minimum = 0;
				progress.Show(this);
				try
				{
					foreach (VirtualRecord record in selectedKeys)
					{
						if (record is LicenseKey)
						{
							LicenseKey key = record as LicenseKey;
							string name = key.Key;                    
							// Long keys are cut for the message: a 60-character key shows its
							// first 50 characters followed by "...".
							if (name.Length > 50)
							{
								name = name.Substring(0, 50) + "...";
							}
							progress.Message = string.Format(Resources.AuthenticationLimitsProgressMsg, name);
							if (progress.Cancelled)
							{
								break;
							}
							if (!SetAuthenticationLimits(key, maxAuthentications))
							{
								break;
							}
						}
						progress.PerformStep();
					}
				}
				finally
				{
					// Refresh and close run even when a key fails or the loop is cancelled.
					RefreshData();
					progress.Close();
				}
			}
			// The limits dialog is disposed whether or not OK was pressed.
			dialog.Dispose();
		}

		/// <summary>
		/// Remove all authentication data from server - returns true to continue or false to abort
		/// </summary>
		private bool RemoveAllAuthentications(LicenseKey licenseKey)
		{
			Product product = Product.GetProduct(licenseKey.Product_ID);
			try
			{
				// Server first, then the local Authentication rows; local rows are removed only
				// when the server call did not throw.
				product.BaseProduct.DeleteAllAuthentications(licenseKey);
			}
			catch (Exception ex)
			{
				return HandleAuthenticationError(product, ex);
			}
			Authentication.Delete(licenseKey);
			return true;
		}

		/// <summary>
		/// Remove authentication data from server - returns true to continue or false to abort
		/// </summary>
		private bool RemoveAuthentications(Authentication authentication)
		{
			// The authentication record holds only the key's ID, so the key and then its product
			// are looked up to reach the base product's server call.
			LicenseKey licenseKey = LicenseKey.GetLicenseKey(authentication.LicenseKey_ID);
			Product product = Product.GetProduct(licenseKey.Product_ID);
			try
			{
				product.BaseProduct.DeleteAuthentication(licenseKey, authentication.Computer);
			}
			catch (Exception ex)
			{
				return HandleAuthenticationError(product, ex);
			}
			Authentication.Delete(licenseKey, authentication.Computer);
			return true;
		}
		/// <summary>
		/// Returns true if the given record has been deleted
		/// </summary>
		private bool RecordDeleted(VirtualRecord record)
		{
			// note: fails if the record has been deleted
			try
			{
				// Reading the primary key throws once the record is gone, so any exception counts
				// as deleted; the value read is not used.
				object key = record[record.VirtualRecordset.PrimaryKey];

			}
			catch
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Remove authentication data from the server
		/// </summary>
		private void RemoveAuthentications()
		{
			IList selection = this.SelectedItems;
			// Asks once for the whole selection; anything but Yes leaves everything as it was.
			DialogResult answer = MessageBoxEx.ShowQuestion(Resources.DeleteAuthenticationsTitle, Resources.DeleteAuthenticationsQst);
			if (answer != DialogResult.Yes)
			{
				return;
			}
			AuthenticationDeleteProgressForm progress = new AuthenticationDeleteProgressForm();
			progress.Maximum = selection.Count;
			progress.Minimum = 0;
			progress.Show(this);
			try
			{
				foreach (VirtualRecord currentRecord in selection)
				{
					// note: this can happen if the selection includes both the LicenseKey &
					// and it's Authentication objects e.g. the user Select All. In this
					// case we need to skip over subsequent references to record that have
					// already been deleted
					if (!RecordDeleted(currentRecord))
					{
						progress.Message = string.Format(Resources.AuthenticationDeleteProgressMsg, currentRecord);
						// The conditions short-circuit in order: a cancel stops before any server
						// call, then a key removes all its authentications and an Authentication
						// removes only that computer; a false result stops the loop. Other record
						// types only step the bar.
						if (progress.Cancelled ||
							(currentRecord is LicenseKey && !RemoveAllAuthentications(currentRecord as LicenseKey)) ||
							(currentRecord is Authentication && !RemoveAuthentications(currentRecord as Authentication)))
						{
							break;
						}
					}
					progress.PerformStep();
				}
			}
			finally
			{
				RefreshData();
				progress.Close();
			}
		}
		#endregion

		/// <summary>
		/// Open the selected item
		/// </summary>
		private void OpenSelectedItem()
		{
			VirtualRecord currentItem = this.SelectedItem;

			// Only customers, sales, products and distributors open a dialog; for other types,
			// such as license keys, nothing opens but the data is still refreshed.
			if (currentItem is Customer)
			{
				CustomerDialog customerDialog = new CustomerDialog();
				customerDialog.ShowDialog(currentItem as Customer);
			}
			else if (currentItem is Sale)
			{
				SaleDialog saleDialog = new SaleDialog();
				saleDialog.ShowDialog(currentItem as Sale);
			}
			else if (currentItem is Product)
			{
				ProductDialog productDialog = new ProductDialog();
				productDialog.ShowDialog(currentItem as Product);
			}
			else if (currentItem is Distributor)
			{
				DistributorDialog distributorDialog = new DistributorDialog();
				distributorDialog.ShowDialog(currentItem as Distributor);
			}
			RefreshData();
		}

		/// <summary>
		/// Delete the selected item
		/// </summary>
		private void DeleteSelectedItems()
		{
			// get copy so we don't have a collection changed exception when deleting
			IList selection = this.SelectedItems;
			// The confirmation shows the number of selected items.
			DialogResult answer = MessageBoxEx.ShowQuestion(Resources.DeleteTitle, Resources.DeleteQst, selection.Count);
			if (answer != DialogResult.Yes)
			{
				return;
			}
			this.Cursor = Cursors.WaitCursor;
			// this should improve performance as we only want to refresh the records at the end
			foreach (VirtualRecord record in selection)
			{
				// Change notification is suspended on each record's recordset, which may be the
				// same one many times, and resumed the same way after the loop, so the trees are
				// not refreshed once per deletion.
				record.VirtualRecordset.SuspendChangeNotification();
			}
			// Three states for assigned keys: None until first asked, then Yes or No reused for
			// every later assigned key. E.g. three assigned keys and No: none is deleted, while
			// unassigned keys still are.
			DialogResult deleteAuthorized = System.Windows.Forms.DialogResult.None;
			bool authenticationDeleted = false;
			foreach (VirtualRecord record in selection)
			{
				bool deleteRecord = CanDelete(record);

				// check for assigned key
				if ((record is LicenseKey))
				{
					LicenseKey key = record as LicenseKey;
					try
					{
						// A Customer_ID of zero means the key is unassigned and is deleted without
						// asking; if anything in this block throws, deleteRecord keeps the value
						// CanDelete gave, true for a key.
						if (key.Customer_ID != 0)
						{
							// ask the user if they are sure if the key has been assigned to the customer
							if (deleteAuthorized == DialogResult.None)
							{
								deleteAuthorized = MessageBoxEx.ShowQuestion(Resources.DeleteAssignedKeysTitle, Resources.DeleteAssignedKeysMsg);
							}
							deleteRecord = (deleteAuthorized == DialogResult.Yes);
						}
					}
					catch
					{
						// do nothing as customer has already been deleted
					}
					// Authenticated keys also need their server authentications removed;
					// RemoveAuthentications works over the whole selection with its own
					// confirmation and progress form, so the flag limits it to one call per
					// delete.
					if (key.LicenseType == LicenseType.AuthenticatedLicense)
					{
						// delete all authentication
						if (!authenticationDeleted)
						{
							// just call RemoveAuthentications once, as it handles deleting all selected items
							RemoveAuthentications();
							authenticationDeleted = true;
						}
					}
				}

				if (record is Authentication)
				{
					if (!authenticationDeleted)
					{
						// just call RemoveAuthentications once, as it handles deleting all selected items
						RemoveAuthentications();
						authenticationDeleted = true;
					}
				}

				if (deleteRecord)
				{
					record.Delete(/* deleteChildren */ false);
				}
			}

			foreach (VirtualRecord record in selection)
			{
				// Resumed without a per-recordset refresh, since RefreshData below reloads
				// everything once.
				record.VirtualRecordset.ResumeChangeNotification(/* refresh */ false);
			}

			// The selection is cleared so no deleted row stays selected while the trees reload.
			ActiveTree.SelectedRows.Clear();
			// note: this also updates the status bar so the message remains correct
			RefreshData();
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Update the state of the menu and buttons
		/// </summary>
		private void UpdateMenus()
		{
			// Menu state depends on the selection count and on the type of SelectedItem alone;
			// with several rows selected, only that one item's type is tested.
			int selectionCount = this.SelectedItems.Count;
			object selectedItem = this.SelectedItem;

			// update the open, goto and delete commands
			bool openEnabled = ((selectionCount == 1) &&
				((selectedItem is Customer) || (selectedItem is Sale) || (selectedItem is Product) || (selectedItem is Distributor)));

			// Delete is offered when anything is selected and SelectedItem is not a
			// DistributorProduct.
			bool deleteEnabled = selectionCount > 0 && CanDelete(selectedItem);
			_copyMenu.Enabled = (selectedItem != null);
			// Context menu items are hidden rather than disabled, so the popup lists only the
			// commands that apply.
			_copyContextMenu.Visible = _copyMenu.Enabled;
			_copyAddressesMenu.Enabled = selectedItem is Customer || selectedItem is Sale;
			// Go to customer needs exactly one selected sale or license key.
			_gotoMenu.Enabled = ((selectedItem is LicenseKey) || (selectedItem is Sale)) && selectionCount == 1;
			_gotoContextMenu.Visible = _gotoMenu.Enabled;
			// Removing authentications works on keys or single authentications; setting limits
			// works only on keys.
			_authenticationsRemoveMenu.Enabled = selectedItem is LicenseKey || selectedItem is Authentication;
			_authenticationsLimitsMenu.Enabled = selectedItem is LicenseKey;
			_deleteMenu.Enabled = deleteEnabled;
			_deleteContextMenu.Visible = deleteEnabled;
			_openMenu.Enabled = openEnabled;
			_openContextMenu.Visible = openEnabled;
			_expandMenu.Enabled = selectionCount > 0;
			_collapseMenu.Enabled = selectionCount > 0;
			_newProductVariantMenu.Enabled = selectedItem is Product;
		}

		/// <summary>
		/// Return a list of the email addresses of the selected customers
		/// </summary>
		private IList GetSelectedEmailAddresses()
		{
			// determine email addresses of all selected items
			ArrayList addresses = new ArrayList();
			// Customers give their own email and sales the customer email stored on the sale;
			// other types add nothing. Nulls and duplicates are dropped, so two sales to one
			// customer yield a single address.
			foreach (VirtualRecord record in SelectedItems)
			{
				string email = null;
				if (record is Customer)
				{
					email = (record as Customer).Email;
				}
				else if (record is Sale)
				{
					email = (record as Sale).CustomerEmail;
				}
				if (email != null && !addresses.Contains(email))
				{
					addresses.Add(email);
				}
			}
			return addresses;
		}

		/// <summary>
		/// Return the email addresses of the selected customers as a string
		/// </summary>
		private string GetAddressString(IList addresses)
		{ 
			System.Text.StringBuilder targets = new System.Text.StringBuilder();
			foreach (string address in addresses)
			{
				// Addresses are joined with "; ", e.g. x and y give "x; y", with no separator at
				// the start or end.
				if (targets.Length > 0)
				{
					targets.Append("; ");
				}
				targets.Append(address);
			}
			return targets.ToString();
		}

		/// <summary>
		/// Add the selected items as BCC recipients to the mail message
		/// </summary>
		private void AddEmailRecipients(MailItem msg)
		{
			IList addresses = GetSelectedEmailAddresses();
			// Several addresses go to BCC so recipients do not see one another; a single address
			// goes to To; with none, the message gets no recipients.
			if (addresses.Count > 1)
			{
				msg.BCC = GetAddressString(addresses);
			}
			else if (addresses.Count == 1)
			{
				msg.To = GetAddressString(addresses);
			}
		}

		/// <summary>
		/// Forward a mail message to all selected customers
		/// </summary>
		private void ForwardEmail()
		{
			// Outlook access goes through OutlookIntegration.Application; when that is null the
			// command simply ends.
			Microsoft.Office.Interop.Outlook.Application app = OutlookIntegration.Application;
			if (app == null)
			{
				return;
			}
			// The dialog lists mail items to choose from; anything but OK ends the command.
			ForwardMailSelectDialog dlg = new ForwardMailSelectDialog(true /* connect */);
			dlg.ShowDialog();
			if (dlg.DialogResult != DialogResult.OK)
			{
				return;
			}
			// Forward builds a new message from the chosen one, and its subject is then set back
			// to the chosen mail's subject.
			MailItem item = dlg.SelectedMailItem;

			// create a new mail item
			MailItem newMessage = item.Forward();

			// set the subject
			newMessage.Subject = item.Subject;
			AddEmailRecipients(newMessage);
			// Shown non-modally, so the message window and this form are both usable.
			newMessage.Display(/* modal */ false);
		}

		/// <summary>
		/// Create a new email to all selected customers
		/// </summary>
		private void NewEmail()
		{
			Microsoft.Office.Interop.Outlook.Application app = OutlookIntegration.Application;
			if (app == null)
			{
				return;
			}
			// CreateItem returns a general object, so the result is cast to MailItem.
			MailItem newMessage = (MailItem) app.CreateItem(OlItemType.olMailItem);

			AddEmailRecipients(newMessage);
			newMessage.Display(/* modal */ false);
		}

		/// <summary>
		/// Return a list of all unique importers that are enabled for outlook import
		/// </summary>
		/// <returns></returns>
		private IList GetSaleImporters()
		{
			// A distributor contributes its sale importer, its evaluation importer, both or
			// neither, depending on whether each exists and has an email subject set.
			ArrayList result = new ArrayList();
			DistributorRecordset distributorRecords = new DistributorRecordset();
			foreach (Distributor distributor in distributorRecords)
			{
				Importer importer = distributor.SaleImporter;
				if (importer != null && !string.IsNullOrEmpty(importer.EmailSubject))
				{
					result.Add(importer);
				}
				importer = distributor.EvaluationImporter;
				if (importer != null && !string.IsNullOrEmpty(importer.EmailSubject))
				{
					result.Add(importer);
				}
			}
			return result;
		}


		/// <summary>
		/// Return the folder with the specified path
		/// </summary>
		private MAPIFolder GetFolder(NameSpace ns, string path)
		{
			// Splits on backslashes and drops empty parts, so "\A\B" and "A\B" both walk the
			// top-level folder A and then its subfolder B.
			string[] folderNames = path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
			MAPIFolder result = null;
			try
			{
				Folders folders = ns.Folders;
				foreach (string folderName in folderNames)
				{
					// Each step looks the name up in the current level's Folders collection; a
					// missing name throws and lands in the catch.
					result = folders[folderName];
					folders = result.Folders;
				}
			}
			catch
			{
				// The error names the configured path; the caller gets the folder reached before
				// the failure, which is null when the first name was not found.
				MessageBoxEx.ShowError(Resources.InvalidEmailFolderTitle, Resources.InvalidEmailFolderMsg, path);
			}
			return result;
		}

		/// <summary>
		/// Import sales from microsoft outlook
		/// </summary>
		private void ImportSalesFromOutlook()
		{
			// first get a list of all importers that are enabled for outlook import
			IList importerList = GetSaleImporters();
			// With no importer set up for email, the command ends without showing anything.
			if (importerList.Count == 0)
			{
				return;
			}
			// now go off to outlook and get the required emails
			SaleImportProgressForm importProgress = new SaleImportProgressForm();
			importProgress.Show();
			// Refresh paints the progress form at once, before the Outlook calls keep the UI
			// thread busy.
			importProgress.Refresh();
			try
			{
				Microsoft.Office.Interop.Outlook.Application app = OutlookIntegration.Application;
				if (app == null)
				{
					// Returning here still runs the finally block, which closes the progress form.
					return;
				}
				NameSpace ns = app.GetNamespace("MAPI");
				// get a temporary file to save the attachment into
				string fileName = Path.GetTempFileName();
				// Counts attachments handed to an importer, not sales: a mail with two attachments
				// adds two. A single temporary file serves every attachment.
				int salesImported = 0;
				foreach (Importer importer in importerList)
				{
					MAPIFolder inbox = null;
					// An importer without a folder reads the default inbox; one whose folder path
					// cannot be found is skipped.
					if (string.IsNullOrEmpty(importer.EmailFolder))
					{
						inbox = ns.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
					}
					else
					{
						inbox = GetFolder(ns, importer.EmailFolder);
						if (inbox == null)
						{
							continue;
						}
					}
					// Outlook collections are indexed from 1, so the loop runs from 1 to Count
					// inclusive; items that are not mail items are skipped.
					for (int i = 1; i <= inbox.Items.Count; i++)
					{
						MailItem item = inbox.Items[i] as MailItem;
						if (item != null)
						{
							try
							{
								if (importer.Matches(item))
								{
									// Cancel is checked only for matching mails, and the break
									// leaves only this importer's loop; the next importer still
									// runs.
									if (importProgress.Cancelled)
									{
										break;
									}
									foreach (Attachment attachment in item.Attachments)
									{
										// Each attachment of a matching mail is saved over the
										// same temporary file and imported before the next one
										// overwrites it.
										attachment.SaveAsFile(fileName);
										importer.Import(fileName, importProgress);
										salesImported++;
									}
								}
							}
							finally
							{
								// Each MailItem is released straight away rather than waiting for
								// garbage collection. Only a COM object can be released: Mono throws
								// for any other object, such as the Outlook stand-in's mails.
								if (System.Runtime.InteropServices.Marshal.IsComObject(item))
									System.Runtime.InteropServices.Marshal.ReleaseComObject(item);
							}
						}
					}
				}
				// The temporary file is removed at the end, and any error in removing it is
				// ignored.
				try
				{
					File.Delete(fileName);
				}
				catch
				{
					// do nothing
				}
				// With nothing imported a message is shown; otherwise the trees are reloaded.
				if (salesImported == 0)
				{
					MessageBoxEx.ShowMessage(Resources.NothingToImportTitle, Resources.NothingToImportMsg);
				}
				else
				{
					RefreshData();
				}
			}
			finally
			{
				importProgress.Close();
			}
		}

		/// <summary>
		/// Return a virtual tree print document for the active tree
		/// </summary>
		private VirtualTreePrintDocument GetPrintDocument()
		{
			// Each call builds a fresh document for the active tree but shares one PrinterSettings
			// object, taken from the first document made.
			VirtualTreePrintDocument document = new VirtualTreePrintDocument(ActiveTree);
			if (_printerSettings == null)
			{
				_printerSettings = document.PrinterSettings;
			}
			else
			{
				document.PrinterSettings = _printerSettings; 
			}
				
			return document;
		}
		/// <summary>
		/// Quick print using the default printer and settings
		/// </summary>
		private void QuickPrint()
		{
			VirtualTreePrintDocument document = GetPrintDocument();
			// Prints straight away with the shared settings and no dialog.
			document.Print();
		}
		
		/// <summary>
		/// Print the list of tabs
		/// </summary>
		private void Print()
		{
			PrintDialog dialog = new PrintDialog();
			dialog.Document = this.GetPrintDocument();
			// The dialog edits the shared settings object, so a printer chosen here is also used
			// by later quick prints.
			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				dialog.Document.Print();
			}
		}

		/// <summary>
		/// Show a print preview of the tab list
		/// </summary>
		private void PrintPreview()
		{
			PrintPreviewDialog previewDialog = new PrintPreviewDialog();
			PrintDialog printDialog = new PrintDialog();
			printDialog.Document = this.GetPrintDocument();
			// Print options are chosen before the preview is shown; a cancel shows no preview.
			if (printDialog.ShowDialog() == DialogResult.OK)
			{
				// for Mono: its PrintDialog leaves a printing controller on the document, through
				// which the preview would print instead of showing the pages
				printDialog.Document.PrintController = new StandardPrintController();
				previewDialog.Document = printDialog.Document;
				previewDialog.ShowDialog(this);
			}
		}

		/// <summary>
		/// Quick print preview using the default printer and settings
		/// </summary>
		private void QuickPrintPreview()
		{
			PrintPreviewDialog previewDialog = new PrintPreviewDialog();
			previewDialog.Document = GetPrintDocument();
			previewDialog.ShowDialog(this);
		}

		/// <summary>
		/// Retrieve the selected customer (for the selected customer, sale, license key)
		/// </summary>
		private Customer GetSelectedCustomer()
		{
			// Zero stands for no customer. A Customer selection is returned as is, a sale or
			// license key is resolved through its Customer_ID, and anything else or an unassigned
			// key gives null.
			int customerID = 0;
			object selectedObject = this.SelectedItem;
			if (selectedObject is Customer)
			{
				return selectedObject as Customer;
			}
			else if (selectedObject is Sale)
			{
				customerID = (selectedObject as Sale).Customer_ID;
			}
			else if (selectedObject is LicenseKey)
			{
				customerID = (selectedObject as LicenseKey).Customer_ID;
			}
			if (customerID != 0)
			{
				// show the customer for license keys and sales
				return Customer.GetCustomer(customerID);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Goto the selected customer (for the selected customer, sale, license key)
		/// </summary>
		private void GotoCustomer()
		{
			Customer customer = GetSelectedCustomer();
			if (customer != null)
			{
				// Switching tab raises SelectedIndexChanged, which points ActiveTree at the
				// customer tree before the next line selects the customer there.
				this._tabControl.SelectedTab = _customerTab;
				this.ActiveTree.SelectedItem = customer;
			}
		}

		/// <summary>
		/// Copy the selected items to the clipboard
		/// </summary>
		private void CopyToClipboard()
		{
			IList items = SelectedItems;
			// The capacity is only a starting size; the builder grows as needed.
			StringBuilder builder = new StringBuilder(2000);
			int count = items.Count;
			for (int i = 0; i < count; i++)
			{
				object item = items[i];
				string text = "";
				// One text block per item: the key string, a formatted authentication line, a
				// customer address or a sale summary; other types, such as products, add an empty
				// entry.
				if (item is LicenseKey)
				{
					text = (item as LicenseKey).Key;
				}
				else if (item is Authentication)
				{
					Authentication authentication = item as Authentication;
					text = string.Format(Resources.AuthenticationClipboardFormat, authentication.Computer, authentication.IPAddress, authentication.AuthenticationDate);  
				}
				else if (item is Customer)
				{
					Customer customer = item as Customer;
					// When Company is empty the format skips argument 1, so the address has no
					// blank company line; both formats end with a line break.
					string formatText = string.IsNullOrEmpty(customer.Company) ?
					"{0}\r\n{2}\r\n{3}, {4}\r\n{5} {6}\r\n" :
					"{0}\r\n{1}\r\n{2}\r\n{3}, {4}\r\n{5} {6}\r\n";
					text = string.Format(formatText, customer.FullName, customer.Company, customer.Street,
						customer.City, customer.State, customer.Country, customer.ZIP);
				}
				else if (item is Sale)
				{
					Sale sale = item as Sale;
					text = string.Format("{0}: {1}, {2}", sale.CustomerName, sale.ProductName, sale.Date);
				}
				builder.Append(text);
				// Items are separated by Environment.NewLine with none after the last, e.g. two
				// keys give the first key, a newline, then the second key.
				if (i < (count - 1))
				{
					builder.Append(Environment.NewLine);
				}
			}
			Clipboard.SetDataObject(builder.ToString());
		}

		/// <summary>
		/// Copy a list of email addresses for the selected items to the clipboard
		/// </summary>
		private void CopyEmailAddressesToClipboard()
		{
			// determine email addresses of all selected items
			IList addresses = GetSelectedEmailAddresses();
			// Same "; " join as GetAddressString, with the builder sized at about 20 characters
			// per address.
			StringBuilder builder = new StringBuilder(addresses.Count * 20);
			foreach (string address in addresses)
			{
				if (builder.Length > 0)
				{
					builder.Append("; ");
				}
				builder.Append(address);
			}
			Clipboard.SetDataObject(builder.ToString());
		}

		/// <summary>
		/// Select all items
		/// </summary>
		private void SelectAll()
		{
			ActiveTree.SelectAllRows();
		}


		/// <summary>
		/// Expand the selected items
		/// </summary>
		private void ExpandSelectedItems()
		{
			VirtualTree tree = this.ActiveTree;
			// Layout is suspended while every selected row changes, then resumed once.
			tree.SuspendLayout();
			foreach (Row row in tree.SelectedRows)
			{
				row.Expand();
			}
			tree.ResumeLayout();
		}

		/// <summary>
		/// Collapse selected items
		/// </summary>
		private void CollapseSelectedItems()
		{
			VirtualTree tree = this.ActiveTree;
			tree.SuspendLayout();
			foreach (Row row in tree.SelectedRows)
			{
				row.Expanded = false;
			}
			tree.ResumeLayout();
		}

		#endregion
		#region Help

		/// <summary>
		///  Launch the help file
		/// </summary>
		private void HelpReference()
		{
			try
			{
				// The help file is looked for in the parent of the folder the program starts from;
				// Process.Start opens it with its associated viewer, and any error, such as a
				// missing file, is shown instead of thrown.
				DirectoryInfo parentDirectory = Directory.GetParent(Application.StartupPath);

				string helpFile = Path.Combine(parentDirectory.FullName, "ILS.chm");
				System.Diagnostics.Process.Start(helpFile);
			}
			catch (Exception ex)
			{
				MessageBoxEx.ShowError(Resources.HelpErrorTitle, Resources.HelpErrorMsg, ex.Message);                                                             
			}
		}

		/// <summary>
		/// Show the About dialog
		/// </summary>
		private void HelpAbout()
		{
			AboutDialog dlg = new AboutDialog();           
			dlg.ShowDialog(this);
		}
		#endregion

		#region Sales and Revenue

		/// <summary>
		/// Update the sales total and revenue total in the status bar
		/// </summary>
		private void UpdateSalesAndRevenue()
		{			
			// When the option is off, both panels are cleared instead.
			if (Settings.Instance.ShowSalesTotals)
			{
				// determine total sales and revenue for current tab
				string sql =
				"SELECT Sum(Sale.Price) AS SumOfPrice, Sum(Sale.Quantity) as SumOfQuantity " +
				"FROM ((Sale LEFT JOIN Customer ON Sale.Customer_ID=Customer.ID) LEFT JOIN Distributor ON Sale.Distributor_ID=Distributor.ID) LEFT JOIN Product ON Sale.Product_ID=Product.ID";

				// A one-row aggregate query on the report connection sums Price and Quantity over
				// sales; the joins let the sales filter's where clause, copied in on the sales
				// tab, use customer, distributor and product columns.
				VirtualRecordset recordSet = new VirtualRecordset(LicenseDatabase.ReportConnection, "Sale", null, sql);
					
				string revenueFormat = Resources.TotalRevenueText;
				string salesFormat = Resources.TotalSalesText;
				// On any tab other than sales, the totals cover all sales and use the total texts.
				if (this._tabControl.SelectedTab == _saleTab)
				{
					// only apply the filter of the sales view
					recordSet.WhereClause = this._saleView.Sales.WhereClause;
					// On the sales tab the totals follow the current sales filter and use the
					// matching texts.
					revenueFormat = Resources.MatchingRevenueText;
					salesFormat = Resources.MatchingSalesText;
				}
				recordSet.Refresh(false);
				// Sums over no rows come back null and are shown as 0.0M and 0, e.g. a filter
				// matching nothing shows zero revenue and zero sales.
				if (recordSet.Count > 0)
				{
					VirtualRecord record = recordSet[0];
					object rev = record["SumOfPrice"];
					object qty = record["SumOfQuantity"];
					object revenue = rev == null ? 0.0M : rev;
					object quantity = qty == null ? 0 : qty;
					_revenuePanel.Text = string.Format(revenueFormat, revenue);
					_salesPanel.Text =  string.Format(salesFormat, quantity);
				}
			}
			else
			{
				_revenuePanel.Text = "";
				_salesPanel.Text = "";
			}
		}
		#endregion

		#region IPN Settings

		/// <summary>
		/// Configure the ipn.settings file
		/// </summary>
		private void ConfigureIpnSettings()
		{
			// A null path ends the command without any message.
			string settingsFile = FileUtilities.GetIpnSettingsFile();
			if (settingsFile != null)
			{
				ProductRecordset recordSet = new ProductRecordset();
				// Only products with an IPN item number take part; each updates the loaded XML
				// document, which is saved once at the end, so an error before Save leaves the
				// file unchanged.
				recordSet.WhereClause = "IpnItemNumber IS NOT NULL";
				try
				{
					XmlDocument settings = new XmlDocument();
					settings.Load(settingsFile);
					foreach (Product product in recordSet)
					{
						product.ConfigureIpnSettings(settings);
					}
					settings.Save(settingsFile);
					MessageBoxEx.ShowMessage(Resources.IpnSettingsTitle, Resources.ConfigureSuccessMsg);
				}
				catch (Exception ex)
				{
					MessageBoxEx.ShowError(Resources.ErrorTitle, Resources.ConfigureErrorMsg, ex.Message);                                                             
				}
			}
		}

		/// <summary>
		/// Configure the authentication settings file
		/// </summary>
		private void ConfigureAuthenticationSettings()
		{
			string settingsFile = FileUtilities.GetAuthenticationSettingsFile();
			if (settingsFile != null)
			{
				ProductRecordset recordSet = new ProductRecordset();
				// Only authenticated products are loaded; those whose parameters are not
				// AuthenticatedLicenseParameters are skipped, and any error stops the loop and is
				// reported.
				recordSet.WhereClause = string.Format("LicenseType = {0}", (int)LicenseType.AuthenticatedLicense);
				try
				{
					foreach (Product product in recordSet)
					{
						AuthenticatedLicenseParameters parameters = product.GetLicenseParameters() as AuthenticatedLicenseParameters;
						if (parameters != null)
						{
							parameters.ConfigureServerSettings(settingsFile);
						}
					}
					MessageBoxEx.ShowMessage(Resources.AuthenticationSettingsTitle, Resources.ConfigureSuccessMsg);
				}
				catch (Exception ex)
				{
					MessageBoxEx.ShowError(Resources.ErrorTitle, Resources.ConfigureErrorMsg, ex.Message);
				}
			}
		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// Handle create new customer event
		/// </summary>
		private void _newCustomerMenu_Click(object sender, EventArgs e)
		{
			// Like most handlers in this region, returns at once in preview so designer
			// interaction runs no command.
			if (_preview)
				return;
			NewCustomer();
		}

		/// <summary>
		/// Handle create new sale event
		/// </summary>
		private void _newSaleMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			NewSale(false);
		}

		/// <summary>
		/// Handle create new evaluation event
		/// </summary>
		private void _newEvaluationMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			NewSale(true);
		}

		private void _newProductMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			NewProduct();
		}

		/// <summary>
		/// Handle create new child product
		/// </summary>
		private void _newProductVariantMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			NewChildProduct();
		}

		/// <summary>
		/// Handle create new distributor event
		/// </summary>
		private void _newDistributorMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			NewDistributor();
		}

		/// <summary>
		/// Handle open event
		/// </summary>
		private void _openMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			OpenSelectedItem();
		}

		/// <summary>
		/// Handle delete event
		/// </summary>
		private void _deleteMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			DeleteSelectedItems();
		}

		private void _importKeysMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			ImportKeys();
		}

		private void _newKeysMenuClick(object sender, EventArgs e)
		{
			if (_preview)
				return;
			GenerateKeys();
		}

		/// <summary>
		/// Handle selection changed event - update the menus
		/// </summary>
		private void OnSelectionChanged(object sender, EventArgs e)
		{
			if (_preview)
				return;
			UpdateStatus();
			UpdateMenus();
		}

		/// <summary>
		/// Handle tree double click
		/// </summary>
		private void OnTreeDoubleClick(object sender, EventArgs e)
		{
			if (_preview)
				return;
			OpenSelectedItem();
		}

		/// <summary>
		/// Update the tree as needed
		/// </summary>
		private void _tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_preview)
				return;
			// note: UpdateActiveView MUST be called before UpdateMenus as it updates the current VirtualTree
			UpdateActiveView();
			// UpdateStatus and UpdateSalesAndRevenue also depend on the new tab, the first through
			// ActiveTree and the second through the selected tab.
			UpdateStatus();
			UpdateSalesAndRevenue();
			UpdateMenus();
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _refreshMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			RefreshData();
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _importSalesMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			ImportSales();
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _importEvaluationsMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			ImportEvaluations();
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _newEmailMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			// Deferred through the wait timer so the wait cursor shows while Outlook starts or
			// responds.
			StartWaitProcess(NewEmail);
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _forwardEmailMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			StartWaitProcess(ForwardEmail);
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _outlookImportMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			// The Outlook import also runs through the wait timer, behind the wait cursor.
			StartWaitProcess(ImportSalesFromOutlook);
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _printMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			Print();
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _printPreviewMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			PrintPreview();
		}

		private void _filterCustomersMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			ShowCustomerFilterDialog();
		}

		private void _filterSalesMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			ShowSalesFilterDialog();
		}

		private void _filterKeysMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			ShowLicenseKeyFilterDialog();
		}


		private void _referenceMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			HelpReference();
		}

		private void _aboutMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			HelpAbout();
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _exitMenu_Click(object sender, EventArgs e)
		{
			// Closing the form saves the settings in OnClosed; this handler does not check the
			// preview flag.
			this.Close();
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _copyMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			CopyToClipboard();
		}


		/// <summary>
		/// Handle event
		/// </summary>
		private void _copyAddressesMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			CopyEmailAddressesToClipboard();
		}



		/// <summary>
		/// Handle event
		/// </summary>
		private void _selectAllMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			SelectAll();
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _gotoMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			GotoCustomer();
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _expandMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			// Expanding many rows also runs through the wait timer, so the wait cursor shows
			// first.
			StartWaitProcess(ExpandSelectedItems);
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _collapseMenuItem_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			StartWaitProcess(CollapseSelectedItems);			
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _printButton_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			QuickPrint();
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _printPreviewButton_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			QuickPrintPreview();
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _trendsMenuItem_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			ShowSalesTrendReport();
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _salesByProductMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			ShowSalesBreakdownReport(BreakdownType.Product);
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _salesByCountryMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			ShowSalesBreakdownReport(BreakdownType.Country);
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _salesByDistributorMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			ShowSalesBreakdownReport(BreakdownType.Distributor);
		}


		/// <summary>
		/// Handle event
		/// </summary>
		private void _salesTotalsMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			// CheckOnClick flips Checked before Click is raised, so this reads the new state.
			Settings.Instance.ShowSalesTotals = _salesTotalsMenu.Checked;
			UpdateSalesAndRevenue();
		}

		/// <summary>
		/// Determine whether or not the expanded state of the records is to be maintained
		/// after a sort has occured.
		/// </summary>
		private void _maintainStateOnSortMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			Settings.Instance.MaintainStateOnSort = _maintainStateOnSortMenu.Checked;
			// The new value is stored in Settings and applied to every tree.
			SetMaintainStateOnSort(Settings.Instance.MaintainStateOnSort);
		}

		/// <summary>
		/// Invoked when the items being displayed has changed
		/// </summary>
		private void OnItemsChanged(object sender, ListChangedEventArgs e)
		{
			// No preview check is needed: this is hooked only by UpdateActiveView, which never
			// runs in preview.
			UpdateStatus();
			UpdateSalesAndRevenue();
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _installLicenseMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			Program.InstallLicense();
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _authenticationsImportMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			ImportAuthentications();
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _authenticationsExportMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			ExportAuthentications();
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _authenticationsLimitsMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			SetAuthenticationLimits();
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _authenticationsRemoveMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			// The same selection-wide removal DeleteSelectedItems uses, with its own confirmation.
			RemoveAuthentications();
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _authenticateLicenseFileMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			AuthenticateLicenseFile();
		}
		// handle the dialogs being closed
		/// <summary>
		/// Handle event
		/// </summary>
		private void OnSaleFilterDialogClosed(object sender, FormClosedEventArgs e)
		{
			// Forgetting the closed dialog lets ShowSalesFilterDialog build a new one next time
			// instead of bringing a disposed one to the front.
			_saleFilterDialog = null;
		}
		/// <summary>
		/// Handle event
		/// </summary>
		private void OnCustomerFilterDialogClosed(object sender, FormClosedEventArgs e)
		{
			_customerFilterDialog = null;
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void OnLicenseKeyFilterDialogClosed(object sender, FormClosedEventArgs e)
		{
			_licenseKeyFilterDialog = null;
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void OnFilterChanged(object sender, EventArgs e)
		{
			// FilterClear is read from each dialog type, so all three toolbar buttons are updated
			// whichever filter changed; a pressed button means that filter is active.
			_filterCustomersButton.Checked = !CustomerFilterDialog.FilterClear;
			_filterSalesButton.Checked = !SaleFilterDialog.FilterClear;
			_filterKeysButton.Checked = !LicenseKeyFilterDialog.FilterClear;
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _authenticationConfigureMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			ConfigureAuthenticationSettings();
		}

		/// <summary>
		/// Handle event
		/// </summary>
		private void _ipnConfigureMenu_Click(object sender, EventArgs e)
		{
			if (_preview)
				return;
			ConfigureIpnSettings();
		}

		#endregion


	}
}
