/*
 * DataGrid text box column that turns a cell edit into a row selection, unselecting the row it
 * selected before.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Alrano.Utilities.Forms
{
    public class DataGridRowSelectColumn : DataGridTextBoxColumn
    {
		/// <summary>
		/// -1 means no row is selected yet; Edit also skips a remembered row that is past the end
		/// of the list.
		/// </summary>
		private int SelectedRow = -1;

		protected override void Edit(CurrencyManager source, int rowNum,
			Rectangle bounds, bool readOnly, string displayText, bool cellIsVisible)
		{
			if (this.SelectedRow >= 0 && this.SelectedRow < source.List.Count)
				this.DataGridTableStyle.DataGrid.UnSelect(this.SelectedRow);
			this.SelectedRow = rowNum;
			this.DataGridTableStyle.DataGrid.Select(this.SelectedRow);
		}
    }
}
