/*
 * Draws a pie chart of sales grouped by product, country or distributor, sized by summed revenue
 * or by summed quantity. ShowReport must run first: it stores the sales recordset whose
 * WhereClause limits the query, hooks its ListChanged event and calls ConfigureGraph. Every menu
 * and toolbar handler returns early while no recordset is set. ConfigureGraph rebuilds the whole
 * chart from a grouped SQL query each time, so the first display, option changes and list changes
 * all go through it. OnClosed removes the handlers on the recordset and on the static
 * SaleFilterDialog.FilterChanged event.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ZedGraph;
using Infralution.VirtualData;
using Infralution.Controls;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Shows a report breaking down revenue or sales by category 
    /// </summary>
    public class SalesBreakdownReport : BaseForm
    {
        #region Fields ...
        /// <summary>
        /// These options are static, so every report window shares them and the last choice is kept
        /// when the report is opened again. The breakdown type belongs to each window.
        /// </summary>
        private static bool _showRevenue = true;
        /// <summary>
        /// Set by ShowReport and fixed for the window afterwards; only the Product value offers the
        /// upgrades option and splits slices by upgrade.
        /// </summary>
        private BreakdownType _breakdownType = BreakdownType.Product;
        private static bool _showUpgrades = false;
        /// <summary>
        /// Recordset supplied by ShowReport; it is null before then, and the handlers use that as
        /// their guard.
        /// </summary>
        private SaleRecordset _sales;
        private System.ComponentModel.IContainer components;
        private ZedGraphControl _graphControl;
        private ToolStrip _toolStrip;
        private ToolStripButton _printButton;
        private ToolStripButton _filterSalesButton;
        private MenuStrip _mainMenu;
        private ToolStripMenuItem _fileMenu;
        private ToolStripMenuItem _printMenu;
        private ToolStripSeparator _fileSeparator;
        private ToolStripMenuItem _closeMenu;
        private ToolStripMenuItem _optionsMenu;
        private ToolStripMenuItem _upgradesMenu;
        private ToolStripMenuItem _printPreviewMenu;
        private ToolStripMenuItem _salesMenu;
        private ToolStripSeparator _upgradesSeparator;
        private ToolStripSeparator _filterSalesSeparator;
        private ToolStripMenuItem _filterSalesMenu;
        private ToolStripButton _printPreviewButton;
        private ToolStripMenuItem _revenueMenu;
        #endregion

        #region Constructors ...

        /// <summary>
        /// Constructs a new instance of the sales report form
        /// </summary>
        public SalesBreakdownReport()
        {
            InitializeComponent();
            // FilterChanged is static, so this subscription keeps the form reachable from the
            // dialog class until OnClosed removes it.
            SaleFilterDialog.FilterChanged += new EventHandler(OnSalesFilterChanged);
        }
        #endregion

        #region Methods ...
        /// <summary>
        /// shows the report
        /// </summary>
        public void ShowReport(IWin32Window owner, SaleRecordset sales, BreakdownType breakdownType)
        {
            _sales = sales;
            _sales.ListChanged += new ListChangedEventHandler(OnSalesChanged);
            _breakdownType = breakdownType;
            ConfigureGraph();
            this.Show(owner);
        }
        #endregion

        #region Methods ...

        /// <summary>
        /// Releases event handlers
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            if (_sales != null)
                _sales.ListChanged -= new ListChangedEventHandler(OnSalesChanged);
            // A new delegate with the same target and method compares equal, so this removes the
            // handler added in the constructor.
            SaleFilterDialog.FilterChanged -= new EventHandler(OnSalesFilterChanged);
            base.OnClosed(e);
        }

        /// <summary>
        /// Updates the radio menu buttons based on the current 
        /// options
        /// </summary>
        private void UpdateMenus()
        {
            _revenueMenu.Checked = _showRevenue;
            _salesMenu.Checked = !_showRevenue;
            _upgradesMenu.Checked = _showUpgrades;
            // Upgrades can only be split for the product breakdown, so the option and its
            // separator are hidden otherwise.
            _upgradesMenu.Visible = _breakdownType == BreakdownType.Product;
            _upgradesSeparator.Visible = _breakdownType == BreakdownType.Product;
            // The filter button shows as pressed whenever a filter is set.
            _filterSalesButton.Checked = !SaleFilterDialog.FilterClear;
        }

        /// <summary>
        /// Recreates a pie chart based on the sales data
        /// </summary>
        private void ConfigureGraph()
        {
            // configure the categories to display based on the options selected
            UpdateMenus();
            GraphPane pane = _graphControl.GraphPane;
            // Each call rebuilds the chart, so the old slices are removed first; otherwise slices
            // would pile up on every refresh.
            pane.CurveList.Clear();
            
            // The title text comes from the type converters of SalesFilter and BreakdownType.
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(SalesFilter));
            string filterText = converter.ConvertToString(SaleFilterDialog.SalesFilter);
            converter = TypeDescriptor.GetConverter(typeof(BreakdownType));
            string breakdownText = converter.ConvertToString(_breakdownType);   
            string groupColumn = null;
            // Maps the breakdown type to the column used both as GroupName and as the GROUP BY
            // clause; with any other value groupColumn stays null.
            switch (_breakdownType)
            {
                case BreakdownType.Product :
                    groupColumn = "Product.Name";
                    break;
                case BreakdownType.Country: 
                    groupColumn = "Customer.Country";
                    break;
                case BreakdownType.Distributor: 
                    groupColumn = "Distributor.Name";
                    break;
            }
            // Formats the caption with the breakdown name. Once a placeholder has been replaced,
            // later rebuilds leave the caption unchanged.
            this.Text = String.Format(this.Text, breakdownText);
            if (_showRevenue)
            {
                pane.Title.Text = String.Format(
                     Properties.Resources.RevenueBreakdownTitle, 
                     filterText, 
                     breakdownText);
             }
            else
            {
                pane.Title.Text = String.Format(
                    Properties.Resources.SalesBreakdownTitle, 
                    filterText, 
                    breakdownText);
            }
    
            // The LEFT JOINs keep sales that have no matching customer, distributor or product in
            // the totals.
            string joinClause = " FROM ((Sale LEFT JOIN Customer ON Sale.Customer_ID=Customer.ID) LEFT JOIN Distributor ON Sale.Distributor_ID=Distributor.ID) LEFT JOIN Product ON Sale.Product_ID=Product.ID";
            string sqlString;
            string groupBy;
            // With upgrades shown, IsUpgrade is selected and grouped as well, so one product can
            // yield two rows: one for full sales and one for upgrades.
            if (_breakdownType == BreakdownType.Product && _showUpgrades)
            {
                sqlString = "SELECT Product.Name AS GroupName, IsUpgrade, Sum(Sale.Price) AS SumOfPrice, Sum(Sale.Quantity) AS SumOfQuantity";
                groupBy = "Product.Name, IsUpgrade";
            }
            else
            {
                sqlString = "SELECT {0} AS GroupName, Sum(Sale.Price) AS SumOfPrice, Sum(Sale.Quantity) AS SumOfQuantity";
                sqlString = String.Format(sqlString, groupColumn);
                groupBy = groupColumn;
            }

            // query the group total data from the database
            VirtualRecordset records = new VirtualRecordset(LicenseDatabase.ReportConnection, "Sale", null,
                    sqlString + joinClause);
            // Reusing the recordset's WHERE clause makes the chart cover the same filtered sales
            // as the list.
            records.WhereClause = _sales.WhereClause;
            records.GroupByClause = groupBy;
            records.Refresh(false);

            // add any pie slices to the chart
            Color[] colors = new Color[] 
            {   
                Color.Blue, Color.Green, Color.Red, Color.Yellow, Color.Purple, 
                Color.Tan, Color.DodgerBlue, Color.Orange, Color.Olive, 
                Color.HotPink, Color.Chocolate, Color.Lime, Color.LightBlue, Color.Honeydew,
                Color.DarkTurquoise, Color.Gray, Color.Tomato, Color.Wheat, Color.DarkRed,
            };
            // colorIndex walks the 19 colors and wraps to zero, so the 20th slice reuses blue.
            int colorIndex = 0;
            double total = 0;
            foreach (VirtualRecord record in records)
            {
                decimal price = Convert.ToDecimal(record["SumOfPrice"]);
                int quantity = Convert.ToInt32(record["SumOfQuantity"]);
                string name = (string)record["GroupName"];
                // Reads IsUpgrade only under the same condition that put it in the SELECT list.
                // Upgrade rows are labeled through the UpgradeText resource.
                if (_breakdownType == BreakdownType.Product && _showUpgrades && ((bool)record["IsUpgrade"]))
                {
                    name = String.Format(Properties.Resources.UpgradeText, name);
                }
                // Example: revenue sums of 300 and 100 give slices of 300 and 100 and a total of
                // 400. In sales mode the summed quantities are used instead.
                double slice = _showRevenue ? (double)price : quantity;
                total += slice;
                // Each slice gets a gradient from its color to white at 45 degrees, no
                // displacement, and the group name as its label.
                pane.AddPieSlice(slice, colors[colorIndex], Color.White, 45F, 0, name);
                colorIndex++;
                if (colorIndex >= colors.Length) colorIndex = 0;
            }

            // add a text object saying total
            pane.GraphObjList.Clear();
            // The text object list is cleared just above for the same reason as the curves. The
            // label format depends on the revenue or sales mode and receives the total as a
            // double.
            string totalFormat = _showRevenue ? Properties.Resources.BreakdownRevenueText : Properties.Resources.BreakdownSalesText;
            // The position is given in chart-fraction coordinates, so the text keeps its relative
            // place when the window is resized.
            TextObj totalText = new TextObj(String.Format(totalFormat, total), 0.05F, 0.98F, CoordType.ChartFraction);
            totalText.Location.AlignH = AlignH.Left;
            totalText.Location.AlignV = AlignV.Top;
            totalText.FontSpec.Border.IsVisible = false;
            totalText.FontSpec.Fill = new Fill(Color.White, Color.FromArgb(255, 100, 100), 45.0F);
            totalText.FontSpec.StringAlignment = StringAlignment.Center;
            pane.GraphObjList.Add(totalText);
            // The shadow is a copy of the total text with a black fill, shifted by a small chart
            // fraction in X and Y.
            TextObj shadowText = new TextObj(totalText);
            shadowText.FontSpec.Fill = new Fill(Color.Black);
            shadowText.Location.X += 0.008F;
            shadowText.Location.Y += 0.01F;
            pane.GraphObjList.Add(shadowText);

            // update the display
            _graphControl.AxisChange();
            // AxisChange and RestoreScale recompute the pane for the new curve list, and
            // Invalidate triggers the repaint.
            _graphControl.RestoreScale(pane);
            _graphControl.Invalidate();
        }

        #endregion

        #region Event Handlers ...
        /// <summary>
        /// Called when the sales change e.g. to update the report
        /// </summary>
        private void OnSalesChanged(object sender, ListChangedEventArgs e)
        {
            // Any change to the sales list rebuilds the chart from the database.
            ConfigureGraph();
        }

        /// <summary>
        /// Shows the sales filter dialog
        /// </summary>
        private void _filterSalesMenu_Click(object sender, EventArgs e)
        {
            if (_sales == null) return;
            // Opens the filter dialog through the main form; a filter change then reaches this
            // window through OnSalesFilterChanged.
            Program.MainForm.ShowSalesFilterDialog();
        }

        /// <summary>
        /// Switches the report to display revenue 
        /// </summary>
        private void _revenueMenu_Click(object sender, EventArgs e)
        {
            if (_sales == null) return;
            // _showRevenue is static, so this choice also applies to other open report windows the
            // next time they rebuild.
            _showRevenue = true;
            ConfigureGraph();
        }

        /// <summary>
        /// Switches the report to display sales in number of seats
        /// </summary>
        private void _salesMenu_Click(object sender, EventArgs e)
        {
            if (_sales == null) return;
            _showRevenue = false;
            ConfigureGraph();
        }

        /// <summary>
        /// Switches the report to display whether sales are
        /// full sales or updates
        /// </summary>
        private void _upgradesMenu_Click(object sender, EventArgs e)
        {
            if (_sales == null) return;
            // This toggle is static as well; it only affects the query when the breakdown is by
            // product.
            _showUpgrades = !_showUpgrades;
            ConfigureGraph();
        }

        /// <summary>
        /// Displays a dialog to select a printer and then
        /// prints the report
        /// </summary>
        private void _printMenu_Click(object sender, EventArgs e)
        {
            if (_sales == null) return;
            PrintDialog dlg = new PrintDialog();
            dlg.Document = _graphControl.PrintDocument;
            // for Mono: a print preview leaves its own controller on the document, which its
            // PrintDialog wraps, so this would print nothing
            dlg.Document.PrintController = new System.Drawing.Printing.StandardPrintController();
            // The document prints only if the user confirms the printer dialog.
            if (dlg.ShowDialog(this) == DialogResult.OK)
                dlg.Document.Print();
            dlg.Dispose();
        }

        /// <summary>
        /// Displays a dialog to select a printer and then
        /// shows a print preview of the report
        /// </summary>
        private void _printPreviewMenu_Click(object sender, EventArgs e)
        {
            if (_sales == null) return;
            PrintPreviewDialog previewDialog = new PrintPreviewDialog();
            PrintDialog dlg = new PrintDialog();
            dlg.Document = _graphControl.PrintDocument;
            // The preview uses the printer chosen here. Cancelling skips the preview, but both
            // dialogs are still disposed.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // for Mono: its PrintDialog leaves a printing controller on the document, through
                // which the preview would print instead of showing the pages
                dlg.Document.PrintController = new System.Drawing.Printing.StandardPrintController();
                previewDialog.Document = dlg.Document;
                previewDialog.ShowDialog(this);
            }
            previewDialog.Dispose();
            dlg.Dispose();
        }

        /// <summary>
        /// Prints the report
        /// </summary>
        private void _printButton_Click(object sender, EventArgs e)
        {
            if (_sales == null) return;
            // for Mono: a print preview leaves its own controller on the document, through which
            // this would print nothing
            _graphControl.PrintDocument.PrintController = new System.Drawing.Printing.StandardPrintController();
            _graphControl.PrintDocument.Print();
        }

        /// <summary>
        /// Previews the chart with the graph control's current print settings, without asking for a
        /// printer.
        /// </summary>
        private void _printPreviewButton_Click(object sender, EventArgs e)
        {
            if (_sales == null) return;
            PrintPreviewDialog previewDialog = new PrintPreviewDialog();
            previewDialog.Document = _graphControl.PrintDocument;
            previewDialog.ShowDialog(this);
            previewDialog.Dispose();
        }

        /// <summary>
        /// Closes the report
        /// </summary>
        private void _closeMenu_Click(object sender, EventArgs e)
        {
            // Closing runs OnClosed, which unhooks this window's event handlers.
            this.Close();
        }

        /// <summary>
        /// Called when the filter settings change because the user selected a new
        /// filter dialog
        /// </summary>
        private void OnSalesFilterChanged(object sender, EventArgs e)
        {
            // Only refreshes the menu and button state; the chart itself is rebuilt through
            // OnSalesChanged or the option handlers.
            UpdateMenus();
        }
        #endregion
#region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SalesBreakdownReport));
            this._graphControl = new ZedGraph.ZedGraphControl();
            this._toolStrip = new System.Windows.Forms.ToolStrip();
            this._printButton = new System.Windows.Forms.ToolStripButton();
            this._printPreviewButton = new System.Windows.Forms.ToolStripButton();
            this._filterSalesButton = new System.Windows.Forms.ToolStripButton();
            this._mainMenu = new System.Windows.Forms.MenuStrip();
            this._fileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this._printMenu = new System.Windows.Forms.ToolStripMenuItem();
            this._printPreviewMenu = new System.Windows.Forms.ToolStripMenuItem();
            this._fileSeparator = new System.Windows.Forms.ToolStripSeparator();
            this._closeMenu = new System.Windows.Forms.ToolStripMenuItem();
            this._optionsMenu = new System.Windows.Forms.ToolStripMenuItem();
            this._revenueMenu = new System.Windows.Forms.ToolStripMenuItem();
            this._salesMenu = new System.Windows.Forms.ToolStripMenuItem();
            this._upgradesSeparator = new System.Windows.Forms.ToolStripSeparator();
            this._upgradesMenu = new System.Windows.Forms.ToolStripMenuItem();
            this._filterSalesSeparator = new System.Windows.Forms.ToolStripSeparator();
            this._filterSalesMenu = new System.Windows.Forms.ToolStripMenuItem();
            _toolStrip.SuspendLayout();
            _mainMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // _graphControl
            // 
            resources.ApplyResources(this._graphControl, "_graphControl");
            this._graphControl.Name = "_graphControl";
            this._graphControl.ScrollGrace = 0;
            this._graphControl.ScrollMaxX = 0;
            this._graphControl.ScrollMaxY = 0;
            this._graphControl.ScrollMaxY2 = 0;
            this._graphControl.ScrollMinX = 0;
            this._graphControl.ScrollMinY = 0;
            this._graphControl.ScrollMinY2 = 0;
            // 
            // _toolStrip
            // 
            this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._printButton,
            this._printPreviewButton,
            this._filterSalesButton});
            resources.ApplyResources(this._toolStrip, "_toolStrip");
            this._toolStrip.Name = "_toolStrip";
            // 
            // _printButton
            // 
            this._printButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._printButton.Image = global::Infralution.LicenseTracker.Properties.Resources.Print;
            resources.ApplyResources(this._printButton, "_printButton");
            this._printButton.Name = "_printButton";
            this._printButton.Click += new System.EventHandler(this._printButton_Click);
            // 
            // _printPreviewButton
            // 
            this._printPreviewButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._printPreviewButton.Image = global::Infralution.LicenseTracker.Properties.Resources.PrintPreview;
            resources.ApplyResources(this._printPreviewButton, "_printPreviewButton");
            this._printPreviewButton.Name = "_printPreviewButton";
            this._printPreviewButton.Click += new System.EventHandler(this._printPreviewButton_Click);
            // 
            // _filterSalesButton
            // 
            this._filterSalesButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._filterSalesButton.Image = global::Infralution.LicenseTracker.Properties.Resources.FilterSales;
            resources.ApplyResources(this._filterSalesButton, "_filterSalesButton");
            this._filterSalesButton.Name = "_filterSalesButton";
            this._filterSalesButton.Click += new System.EventHandler(this._filterSalesMenu_Click);
            // 
            // _mainMenu
            // 
            this._mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._fileMenu,
            this._optionsMenu});
            resources.ApplyResources(this._mainMenu, "_mainMenu");
            this._mainMenu.Name = "_mainMenu";
            // 
            // _fileMenu
            // 
            this._fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._printMenu,
            this._printPreviewMenu,
            this._fileSeparator,
            this._closeMenu});
            this._fileMenu.Name = "_fileMenu";
            resources.ApplyResources(this._fileMenu, "_fileMenu");
            // 
            // _printMenu
            // 
            this._printMenu.Image = global::Infralution.LicenseTracker.Properties.Resources.Print;
            this._printMenu.Name = "_printMenu";
            resources.ApplyResources(this._printMenu, "_printMenu");
            this._printMenu.Click += new System.EventHandler(this._printMenu_Click);
            // 
            // _printPreviewMenu
            // 
            this._printPreviewMenu.Image = global::Infralution.LicenseTracker.Properties.Resources.PrintPreview;
            this._printPreviewMenu.Name = "_printPreviewMenu";
            resources.ApplyResources(this._printPreviewMenu, "_printPreviewMenu");
            this._printPreviewMenu.Click += new System.EventHandler(this._printPreviewMenu_Click);
            // 
            // _fileSeparator
            // 
            this._fileSeparator.Name = "_fileSeparator";
            resources.ApplyResources(this._fileSeparator, "_fileSeparator");
            // 
            // _closeMenu
            // 
            this._closeMenu.Name = "_closeMenu";
            resources.ApplyResources(this._closeMenu, "_closeMenu");
            this._closeMenu.Click += new System.EventHandler(this._closeMenu_Click);
            // 
            // _optionsMenu
            // 
            this._optionsMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._revenueMenu,
            this._salesMenu,
            this._upgradesSeparator,
            this._upgradesMenu,
            this._filterSalesSeparator,
            this._filterSalesMenu});
            this._optionsMenu.Name = "_optionsMenu";
            resources.ApplyResources(this._optionsMenu, "_optionsMenu");
            // 
            // _revenueMenu
            // 
            this._revenueMenu.CheckOnClick = true;
            this._revenueMenu.Name = "_revenueMenu";
            resources.ApplyResources(this._revenueMenu, "_revenueMenu");
            this._revenueMenu.Click += new System.EventHandler(this._revenueMenu_Click);
            // 
            // _salesMenu
            // 
            this._salesMenu.CheckOnClick = true;
            this._salesMenu.Name = "_salesMenu";
            resources.ApplyResources(this._salesMenu, "_salesMenu");
            this._salesMenu.Click += new System.EventHandler(this._salesMenu_Click);
            // 
            // _upgradesSeparator
            // 
            this._upgradesSeparator.Name = "_upgradesSeparator";
            resources.ApplyResources(this._upgradesSeparator, "_upgradesSeparator");
            // 
            // _upgradesMenu
            // 
            this._upgradesMenu.CheckOnClick = true;
            this._upgradesMenu.Name = "_upgradesMenu";
            resources.ApplyResources(this._upgradesMenu, "_upgradesMenu");
            this._upgradesMenu.Click += new System.EventHandler(this._upgradesMenu_Click);
            // 
            // _filterSalesSeparator
            // 
            this._filterSalesSeparator.Name = "_filterSalesSeparator";
            resources.ApplyResources(this._filterSalesSeparator, "_filterSalesSeparator");
            // 
            // _filterSalesMenu
            // 
            this._filterSalesMenu.Image = global::Infralution.LicenseTracker.Properties.Resources.FilterSales;
            this._filterSalesMenu.Name = "_filterSalesMenu";
            resources.ApplyResources(this._filterSalesMenu, "_filterSalesMenu");
            this._filterSalesMenu.Click += new System.EventHandler(this._filterSalesMenu_Click);
            // 
            // SalesBreakdownReport
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._graphControl);
            this.Controls.Add(this._toolStrip);
            this.Controls.Add(this._mainMenu);
            this.Name = "SalesBreakdownReport";
            _toolStrip.ResumeLayout(false);
            _toolStrip.PerformLayout();
            _mainMenu.ResumeLayout(false);
            _mainMenu.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
