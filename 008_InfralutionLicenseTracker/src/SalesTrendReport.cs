/*
 * Draws a bar chart of monthly sales revenue or seat counts with ZedGraph, for the same sales that
 * a given SaleRecordset shows. ShowReport stores that recordset, subscribes to its ListChanged
 * event and builds the chart. Each rebuild in ConfigureGraph runs a fresh report query with the
 * recordset's WhereClause through GetMonthlyTotals, so the chart applies the same filter as the
 * list. The revenue-or-seats choice is a static field, so it is shared by all open reports and
 * kept for the next one. The subscriptions made in the constructor and ShowReport are removed in
 * OnClosed, and the menu and toolbar commands do nothing until ShowReport has run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZedGraph;
using Infralution.VirtualData;
using Infralution.Controls;

namespace Infralution.LicenseTracker
{
    /// <summary>
    /// Shows a report of the revenue or sales (seats) in each month, for the sales that the sales
    /// filter lets through
    /// </summary>
    public class SalesTrendReport : BaseForm
    {
        #region Fields

        /// <summary>
        /// This field is static, so switching one report to seats switches the mode used by every
        /// later rebuild of any report. Its initial value of true means revenue is shown.
        /// </summary>
        private static bool _showRevenue = true;
        /// <summary>
        /// This stays null until ShowReport runs. Every command handler tests it and returns early,
        /// so the form ignores commands before it has data.
        /// </summary>
        private SaleRecordset _sales;
        /// <summary>
        /// This manager holds the form's own localized titles (RevenueTitle, SalesTitle and the
        /// axis titles), which are separate from the shared Properties.Resources strings.
        /// </summary>
        private ComponentResourceManager _resources = new ComponentResourceManager(typeof(SalesTrendReport));
        private System.ComponentModel.IContainer components;
        private ZedGraphControl _graphControl;
        private ToolStrip _toolStrip;
        private ToolStripButton _printButton;
        private ToolStripButton _printPreviewButton;
        private ToolStripButton _filterSalesButton;
        private MenuStrip _mainMenu;
        private ToolStripMenuItem _fileMenu;
        private ToolStripMenuItem _printMenu;
        private ToolStripMenuItem _printPreviewMenu;
        private ToolStripSeparator _fileSeparator;
        private ToolStripMenuItem _closeMenu;
        private ToolStripMenuItem _optionsMenu;
        private ToolStripMenuItem _revenueMenu;
        private ToolStripMenuItem _salesMenu;
        private ToolStripSeparator _optionsSeparator;
        private ToolStripMenuItem _filterSalesMenu;

        #endregion

        /// <summary>
        /// Constructs a new instance of the report form
        /// </summary>
        public SalesTrendReport()
        {
            InitializeComponent();
            // The event is static, so the subscription keeps this form referenced until OnClosed
            // removes the handler again.
            SaleFilterDialog.FilterChanged += new EventHandler(OnSalesFilterChanged);
        }

        #region Methods

        /// <summary>
        /// Shows the report for the given sales, following changes to them (such as a new filter)
        /// </summary>
        public void ShowReport(IWin32Window owner, SaleRecordset sales)
        {
            _sales = sales;
            // Any change to the recordset's list triggers a full requery and redraw through
            // OnSalesChanged.
            _sales.ListChanged += new ListChangedEventHandler(OnSalesChanged);
            // The chart is built before Show, so the form first appears with its data already
            // drawn.
            ConfigureGraph();
            this.Show(owner);
        }

        /// <summary>
        /// Returns the revenue (or seats) of each month of the filtered sales, from the first month to the last
        /// </summary>
        public SortedDictionary<DateTime, double> GetMonthlyTotals()
        {
            // This is a separate recordset on the report connection. It joins Customer,
            // Distributor and Product even though only three Sale columns are read, so that the
            // copied where clause can refer to columns of those tables.
            VirtualRecordset records = new VirtualRecordset(LicenseDatabase.ReportConnection, "Sale", null,
                "SELECT Sale.Date AS SaleDate, Sale.Price AS SalePrice, Sale.Quantity AS SaleQuantity" +
                " FROM ((Sale LEFT JOIN Customer ON Sale.Customer_ID=Customer.ID) LEFT JOIN Distributor ON Sale.Distributor_ID=Distributor.ID) LEFT JOIN Product ON Sale.Product_ID=Product.ID");
            records.WhereClause = _sales.WhereClause;
            records.Refresh(false);
            SortedDictionary<DateTime, double> totals = new SortedDictionary<DateTime, double>();
            foreach (VirtualRecord record in records)
            {
                // Convert.ToDateTime throws InvalidCastException on a DBNull value, so a sale that
                // has no date stops the whole report.
                DateTime date = Convert.ToDateTime(record["SaleDate"]);
                // Every date is reduced to the first day of its month, so all sales in the same
                // month share one key. For example, a sale on the 17th of a month is keyed to the
                // 1st.
                DateTime month = new DateTime(date.Year, date.Month, 1);
                double value = _showRevenue ? Convert.ToDouble(record["SalePrice"]) : Convert.ToDouble(record["SaleQuantity"]);
                double total;
                // When the month is new, TryGetValue leaves total at 0. For example, two sales of
                // 100 and 50 in one month give 0+100 and then 100+50, which is 150.
                totals.TryGetValue(month, out total);
                totals[month] = total + value;
            }
            // months without sales show as empty bars
            if (totals.Count > 0)
            {
                // The dictionary is sorted by key, so the last entry of the copied key list is the
                // latest month and entry 0 is the earliest.
                DateTime last = new List<DateTime>(totals.Keys)[totals.Count - 1];
                // This loop fills the gaps between the first and last months. For example, sales
                // only in January and April add February and March with 0. The month value always
                // stays on day 1, so it meets the existing keys exactly. With no sales at all the
                // dictionary stays empty and the chart has no bars.
                for (DateTime month = new List<DateTime>(totals.Keys)[0]; month < last; month = month.AddMonths(1))
                {
                    if (!totals.ContainsKey(month)) totals[month] = 0;
                }
            }
            return totals;
        }

        /// <summary>
        /// Updates the option menus
        /// </summary>
        private void UpdateMenus()
        {
            _revenueMenu.Checked = _showRevenue;
            _salesMenu.Checked = !_showRevenue;
            // The filter button appears pressed whenever any sales filter is set.
            _filterSalesButton.Checked = !SaleFilterDialog.FilterClear;
        }

        /// <summary>
        /// Recreates the bar chart from the sales data
        /// </summary>
        private void ConfigureGraph()
        {
            UpdateMenus();
            GraphPane pane = _graphControl.GraphPane;
            // The old bar is removed here; without this, each rebuild would add another bar series
            // on top of the previous ones.
            pane.CurveList.Clear();
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(SalesFilter));
            // The filter is turned into readable text by its TypeConverter, and that text fills
            // the {0} placeholder in the title format.
            string filterText = converter.ConvertToString(SaleFilterDialog.SalesFilter);
            pane.Title.Text = String.Format(_resources.GetString(_showRevenue ? "RevenueTitle" : "SalesTitle"), filterText);
            pane.XAxis.Title.Text = _resources.GetString("MonthAxisTitle");
            pane.YAxis.Title.Text = _resources.GetString(_showRevenue ? "RevenueAxisTitle" : "SalesAxisTitle");

            SortedDictionary<DateTime, double> totals = GetMonthlyTotals();
            List<string> labels = new List<string>();
            List<double> values = new List<double>();
            foreach (KeyValuePair<DateTime, double> total in totals)
            {
                // Labels and values are added in the same order, so entry n of each belongs to the
                // same month. The "MMM" part uses the current culture's short month names.
                labels.Add(total.Key.ToString("MMM yyyy"));
                values.Add(total.Value);
            }
            // No x values are given, so ZedGraph places the bars at ordinal positions. The text
            // axis then labels those positions with the month strings in order.
            BarItem bar = pane.AddBar(null, null, values.ToArray(), Color.Blue);
            bar.Bar.Fill = new Fill(Color.Blue, Color.White, Color.Blue);
            pane.XAxis.Type = AxisType.Text;
            pane.XAxis.Scale.TextLabels = labels.ToArray();
            // The month labels are drawn vertically so that many months fit under the bars.
            pane.XAxis.Scale.FontSpec.Angle = 90;

            // AxisChange recalculates the scales for the new data. RestoreScale then removes any
            // zoom the user applied, and Invalidate repaints the control.
            _graphControl.AxisChange();
            _graphControl.RestoreScale(pane);
            _graphControl.Invalidate();
        }

        /// <summary>
        /// Releases the event handlers
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // The form can close without ShowReport ever having run, and then there is no
            // recordset to unsubscribe from.
            if (_sales != null)
                _sales.ListChanged -= new ListChangedEventHandler(OnSalesChanged);
            // A new delegate with the same target and method removes the earlier one. Without this
            // line, the static event would keep the closed form alive and would go on calling its
            // handlers.
            SaleFilterDialog.FilterChanged -= new EventHandler(OnSalesFilterChanged);
            base.OnClosed(e);
        }

        #endregion

        #region Event Handlers

        private void OnSalesChanged(object sender, ListChangedEventArgs e)
        {
            ConfigureGraph();
        }

        private void OnSalesFilterChanged(object sender, EventArgs e)
        {
            // This handler only updates the menus and the filter button. The chart itself is
            // rebuilt from OnSalesChanged.
            UpdateMenus();
        }

        private void _filterSalesMenu_Click(object sender, EventArgs e)
        {
            if (_sales == null) return;
            // The filter is edited through the main form's dialog. Any change it makes reaches
            // this chart through the recordset and the two event handlers.
            Program.MainForm.ShowSalesFilterDialog();
        }

        private void _revenueMenu_Click(object sender, EventArgs e)
        {
            if (_sales == null) return;
            // The field is static, so this choice also applies to other report windows the next
            // time they rebuild.
            _showRevenue = true;
            ConfigureGraph();
        }

        private void _salesMenu_Click(object sender, EventArgs e)
        {
            if (_sales == null) return;
            _showRevenue = false;
            ConfigureGraph();
        }

        private void _printMenu_Click(object sender, EventArgs e)
        {
            if (_sales == null) return;
            PrintDialog dlg = new PrintDialog();
            dlg.Document = _graphControl.PrintDocument;
            // for Mono: a print preview leaves its own controller on the document, which its PrintDialog wraps, so this would print nothing
            dlg.Document.PrintController = new System.Drawing.Printing.StandardPrintController();
            // The page is printed only when the user confirms the dialog, with the printer
            // settings chosen in it.
            if (dlg.ShowDialog(this) == DialogResult.OK)
                dlg.Document.Print();
            dlg.Dispose();
        }

        private void _printPreviewMenu_Click(object sender, EventArgs e)
        {
            if (_sales == null) return;
            PrintDialog dlg = new PrintDialog();
            dlg.Document = _graphControl.PrintDocument;
            // The preview is shown only after the user has confirmed the print dialog, so the
            // printer settings chosen there apply to the previewed pages.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // for Mono: its PrintDialog leaves a printing controller on the document, through which the preview would print instead of showing the pages
                dlg.Document.PrintController = new System.Drawing.Printing.StandardPrintController();
                PrintPreviewDialog previewDialog = new PrintPreviewDialog();
                previewDialog.Document = dlg.Document;
                previewDialog.ShowDialog(this);
                previewDialog.Dispose();
            }
            dlg.Dispose();
        }

        private void _printButton_Click(object sender, EventArgs e)
        {
            if (_sales == null) return;
            // for Mono: a print preview leaves its own controller on the document, through which this would print nothing
            _graphControl.PrintDocument.PrintController = new System.Drawing.Printing.StandardPrintController();
            // This prints straight away, without a dialog, using the document's current printer
            // settings.
            _graphControl.PrintDocument.Print();
        }

        private void _printPreviewButton_Click(object sender, EventArgs e)
        {
            if (_sales == null) return;
            PrintPreviewDialog previewDialog = new PrintPreviewDialog();
            // The preview uses the same document that the print commands print, so it shows the
            // pages exactly as they would be printed.
            previewDialog.Document = _graphControl.PrintDocument;
            previewDialog.ShowDialog(this);
            previewDialog.Dispose();
        }

        private void _closeMenu_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container is only disposed when disposing is true. The event
            // subscriptions are not removed here; OnClosed removes them.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SalesTrendReport));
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
            this._optionsSeparator = new System.Windows.Forms.ToolStripSeparator();
            this._filterSalesMenu = new System.Windows.Forms.ToolStripMenuItem();
            this._toolStrip.SuspendLayout();
            this._mainMenu.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this._graphControl, "_graphControl");
            this._graphControl.Name = "_graphControl";
            this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._printButton,
            this._printPreviewButton,
            this._filterSalesButton});
            resources.ApplyResources(this._toolStrip, "_toolStrip");
            this._toolStrip.Name = "_toolStrip";
            this._printButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._printButton.Image = global::Infralution.LicenseTracker.Properties.Resources.Print;
            resources.ApplyResources(this._printButton, "_printButton");
            this._printButton.Name = "_printButton";
            this._printButton.Click += new System.EventHandler(this._printButton_Click);
            this._printPreviewButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._printPreviewButton.Image = global::Infralution.LicenseTracker.Properties.Resources.PrintPreview;
            resources.ApplyResources(this._printPreviewButton, "_printPreviewButton");
            this._printPreviewButton.Name = "_printPreviewButton";
            this._printPreviewButton.Click += new System.EventHandler(this._printPreviewButton_Click);
            this._filterSalesButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._filterSalesButton.Image = global::Infralution.LicenseTracker.Properties.Resources.FilterSales;
            resources.ApplyResources(this._filterSalesButton, "_filterSalesButton");
            this._filterSalesButton.Name = "_filterSalesButton";
            this._filterSalesButton.Click += new System.EventHandler(this._filterSalesMenu_Click);
            this._mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._fileMenu,
            this._optionsMenu});
            resources.ApplyResources(this._mainMenu, "_mainMenu");
            this._mainMenu.Name = "_mainMenu";
            this._fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._printMenu,
            this._printPreviewMenu,
            this._fileSeparator,
            this._closeMenu});
            this._fileMenu.Name = "_fileMenu";
            resources.ApplyResources(this._fileMenu, "_fileMenu");
            this._printMenu.Image = global::Infralution.LicenseTracker.Properties.Resources.Print;
            this._printMenu.Name = "_printMenu";
            resources.ApplyResources(this._printMenu, "_printMenu");
            this._printMenu.Click += new System.EventHandler(this._printMenu_Click);
            this._printPreviewMenu.Image = global::Infralution.LicenseTracker.Properties.Resources.PrintPreview;
            this._printPreviewMenu.Name = "_printPreviewMenu";
            resources.ApplyResources(this._printPreviewMenu, "_printPreviewMenu");
            this._printPreviewMenu.Click += new System.EventHandler(this._printPreviewMenu_Click);
            this._fileSeparator.Name = "_fileSeparator";
            this._closeMenu.Name = "_closeMenu";
            resources.ApplyResources(this._closeMenu, "_closeMenu");
            this._closeMenu.Click += new System.EventHandler(this._closeMenu_Click);
            this._optionsMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._revenueMenu,
            this._salesMenu,
            this._optionsSeparator,
            this._filterSalesMenu});
            this._optionsMenu.Name = "_optionsMenu";
            resources.ApplyResources(this._optionsMenu, "_optionsMenu");
            this._revenueMenu.Name = "_revenueMenu";
            resources.ApplyResources(this._revenueMenu, "_revenueMenu");
            this._revenueMenu.Click += new System.EventHandler(this._revenueMenu_Click);
            this._salesMenu.Name = "_salesMenu";
            resources.ApplyResources(this._salesMenu, "_salesMenu");
            this._salesMenu.Click += new System.EventHandler(this._salesMenu_Click);
            this._optionsSeparator.Name = "_optionsSeparator";
            this._filterSalesMenu.Image = global::Infralution.LicenseTracker.Properties.Resources.FilterSales;
            this._filterSalesMenu.Name = "_filterSalesMenu";
            resources.ApplyResources(this._filterSalesMenu, "_filterSalesMenu");
            this._filterSalesMenu.Click += new System.EventHandler(this._filterSalesMenu_Click);
            // 
            // SalesTrendReport
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._graphControl);
            this.Controls.Add(this._toolStrip);
            this.Controls.Add(this._mainMenu);
            this.MainMenuStrip = this._mainMenu;
            this.Name = "SalesTrendReport";
            this._toolStrip.ResumeLayout(false);
            this._toolStrip.PerformLayout();
            this._mainMenu.ResumeLayout(false);
            this._mainMenu.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
