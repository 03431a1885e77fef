/*
 * Builds a plain dialog that lists the columns an import expects and turns pasted tab-separated
 * text into a grid of strings. The constructor lays out the label, text box and buttons. The OK
 * button's Click handler runs ReadRows before the modal dialog returns, so result is filled only
 * after OK and stays null after Cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ImportColumn = CYNOLOR.Module.BusinessObjects.ColumnInfo;

namespace TPS8.Module.Win.Editors
{
    /// <summary>
    /// Shows the columns an import expects and takes pasted tab-separated rows, one record a line.
    /// On OK, result holds the cells by row and column; a missing cell stays null.
    /// </summary>
    public class frmImport : Form
    {
        /// <summary>
        /// Rows by the first index and columns by the second; the column index follows the order of
        /// the list passed in.
        /// </summary>
        public string[,] result;
        private readonly IList<ImportColumn> columns;
        private readonly TextBox txtRows = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, AcceptsTab = true, Dock = DockStyle.Fill };

        public frmImport(string caption, IList<ImportColumn> columns)
        {
            this.columns = columns;
            this.Text = caption;
            this.Width = 800;
            this.Height = 500;
            var lblColumns = new Label { Dock = DockStyle.Top, Height = 40, Text = "Paste one row per line, columns separated by tabs: "
                + string.Join(", ", columns.Select(c => string.Format("{0}. {1} ({2})", c.ColumnPosition, c.Name, c.DataType))) };
            var btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            // With RightToLeft flow, Cancel is added first and sits at the right edge, with OK to
            // its left.
            var pnlButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            pnlButtons.Controls.Add(btnCancel);
            pnlButtons.Controls.Add(btnOK);
            // txtRows is added before the Top and Bottom docked controls, so it is laid out last
            // and fills only the space they leave.
            this.Controls.Add(txtRows);
            this.Controls.Add(lblColumns);
            this.Controls.Add(pnlButtons);
            this.CancelButton = btnCancel;
            btnOK.Click += (s, e) => ReadRows();
        }

        private void ReadRows()
        {
            // Blank and whitespace-only lines give no row; the other lines keep their order.
            var lines = txtRows.Lines.Where(l => l.Trim().Length > 0).ToList();
            // For example, three pasted lines against two columns give a 3 by 2 array.
            result = new string[lines.Count, columns.Count];
            for (int i = 0; i < lines.Count; i++)
            {
                var cells = lines[i].Split('\t');
                // Cells past the last column are dropped, and a short line leaves its trailing
                // cells null; "a\t\tc" gives an empty string, not null, in the middle cell.
                for (int j = 0; j < columns.Count && j < cells.Length; j++)
                    result[i, j] = cells[j].Trim();
            }
        }
    }
}
