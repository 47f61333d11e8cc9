// Stand-in for the DevExpress tree list (DevExpress.XtraTreeList), written over a Windows Forms
// list view in details view: each appended node is a row.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraTreeList
{
	/// <summary>
	/// View options; they are only stored here.
	/// </summary>
	public class TreeListOptionsView
	{
		public bool ShowIndicator { get; set; }

		public bool ShowRoot { get; set; }
	}

	/// <summary>
	/// A list of rows under column headers.
	/// </summary>
	public class TreeList : ListView, ISupportInitialize
	{
		private readonly TreeListOptionsView optionsView = new TreeListOptionsView();

		public TreeList()
		{
			this.View = System.Windows.Forms.View.Details;
			this.FullRowSelect = true;
		}

		public TreeListOptionsView OptionsView
		{
			get { return this.optionsView; }
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public void BeginUnboundLoad()
		{
			this.BeginUpdate();
		}

		/// <summary>
		/// Shows the rows loaded, each column as wide as its texts.
		/// </summary>
		public void EndUnboundLoad()
		{
			this.EndUpdate();
			this.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
		}

		/// <summary>
		/// Adds a row holding the values, one a column.
		/// </summary>
		public void AppendNode(object[] nodeData, int parentNodeId)
		{
			string[] texts = Array.ConvertAll(nodeData, value => Convert.ToString(value));
			this.Items.Add(new ListViewItem(texts));
		}
	}
}

namespace DevExpress.XtraTreeList.Data
{
	/// <summary>
	/// Types of unbound column; it is only stored here.
	/// </summary>
	public enum UnboundColumnType
	{
		String
	}
}

namespace DevExpress.XtraTreeList.Columns
{
	/// <summary>
	/// Column options; they are only stored here.
	/// </summary>
	public class TreeListOptionsColumn
	{
		public bool AllowEdit { get; set; }

		public bool AllowFocus { get; set; }
	}

	/// <summary>
	/// A column of the tree list, captioned in its header.
	/// </summary>
	public class TreeListColumn : ColumnHeader
	{
		private readonly TreeListOptionsColumn optionsColumn = new TreeListOptionsColumn();

		public string Caption
		{
			get { return this.Text; }
			set { this.Text = value; }
		}

		public string FieldName { get; set; }

		public bool Visible { get; set; }

		/// <summary>
		/// The column's place among the shown columns.
		/// </summary>
		public int VisibleIndex
		{
			get { return this.DisplayIndex; }
			set { this.DisplayIndex = value; }
		}

		public TreeListOptionsColumn OptionsColumn
		{
			get { return this.optionsColumn; }
		}

		public DevExpress.XtraTreeList.Data.UnboundColumnType UnboundType { get; set; }
	}
}
