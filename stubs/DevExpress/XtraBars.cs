// Stand-in for the DevExpress ribbon and bar items (DevExpress.XtraBars and
// DevExpress.XtraBars.Ribbon), written over Windows Forms: the ribbon is a menu bar and the
// ribbon status bar a status strip.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
	/// <summary>
	/// How an item is painted; it is only stored here.
	/// </summary>
	public enum BarItemPaintStyle
	{
		CaptionGlyph
	}

	/// <summary>
	/// Whether an item's links are shown.
	/// </summary>
	public enum BarItemVisibility
	{
		Always,
		Never
	}

	public class ItemClickEventArgs : EventArgs
	{
	}

	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	/// <summary>
	/// A collection that tells its owner of each item added.
	/// </summary>
	public class BarCollection<T> : Collection<T>
	{
		private readonly Action<T> added;

		public BarCollection(Action<T> added)
		{
			this.added = added;
		}

		public void AddRange(T[] items)
		{
			foreach (T item in items)
			{
				this.Add(item);
			}
		}

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			if (this.added != null)
			{
				this.added(item);
			}
		}
	}

	/// <summary>
	/// An item that is shown through its links in menus and status bars. Its caption, enabled
	/// state and visibility show on every link.
	/// </summary>
	public abstract class BarItem : Component
	{
		#region Variables
		private string caption;
		private bool enabled = true;
		private BarItemVisibility visibility = BarItemVisibility.Always;
		internal readonly List<ToolStripItem> links = new List<ToolStripItem>();
		#endregion

		#region Properties
		public int Id { get; set; }

		public string Name { get; set; }

		/// <summary>
		/// Caption, Enabled and Visibility refresh the links only when they change, because the
		/// program sets them on every idle.
		/// </summary>
		public string Caption
		{
			get { return this.caption; }
			set { if (this.caption != value) { this.caption = value; this.Refresh(); } }
		}

		public bool Enabled
		{
			get { return this.enabled; }
			set { if (this.enabled != value) { this.enabled = value; this.Refresh(); } }
		}

		public BarItemVisibility Visibility
		{
			get { return this.visibility; }
			set { if (this.visibility != value) { this.visibility = value; this.Refresh(); } }
		}
		#endregion

		#region Links
		/// <summary>
		/// Makes the tool strip items that show this item in a menu or in a status bar.
		/// </summary>
		protected abstract ToolStripItem[] MakeLinks(bool inStatusBar);

		internal ToolStripItem[] CreateLinks(bool inStatusBar)
		{
			ToolStripItem[] made = this.MakeLinks(inStatusBar);
			foreach (ToolStripItem link in made)
			{
				link.Tag = this;
				this.links.Add(link);
			}
			this.Refresh();
			return made;
		}

		/// <summary>
		/// Shows the item's state on its links.
		/// </summary>
		protected virtual void Refresh()
		{
			bool shown = (this.visibility != BarItemVisibility.Never);
			foreach (ToolStripItem link in this.links)
			{
				if (!(link is ToolStripProgressBar))
				{
					link.Text = this.caption;
				}
				link.Enabled = this.enabled;
				link.Available = shown;
				ToolStripControlHost host = link as ToolStripControlHost;
				if (host != null)
				{
					host.Control.Visible = shown;
				}
				if (link.Owner != null)
				{
					link.Owner.Invalidate();
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// A button: a menu item in a menu, a button in a status bar.
	/// </summary>
	public class BarButtonItem : BarItem
	{
		public event ItemClickEventHandler ItemClick;

		public Image LargeGlyph { get; set; }

		public BarItemPaintStyle PaintStyle { get; set; }

		protected override ToolStripItem[] MakeLinks(bool inStatusBar)
		{
			ToolStripItem link = inStatusBar ? (ToolStripItem)new ToolStripButton() : new ToolStripMenuItem();
			if (!inStatusBar)
			{
				link.Image = this.LargeGlyph;
			}
			link.Click += new EventHandler(this.link_Click);
			return new ToolStripItem[] { link };
		}

		private void link_Click(object sender, EventArgs e)
		{
			if (this.ItemClick != null)
			{
				this.ItemClick(this, new ItemClickEventArgs());
			}
		}
	}

	/// <summary>
	/// An editor in a bar: its caption, then a progress bar when its editor is one.
	/// </summary>
	public class BarEditItem : BarItem
	{
		private object editValue;
		private int updateCount;

		public RepositoryItem Edit { get; set; }

		public int Width { get; set; }

		public object EditValue
		{
			get { return this.editValue; }
			set { this.editValue = value; this.Refresh(); }
		}

		public void BeginUpdate()
		{
			this.updateCount++;
		}

		public void EndUpdate()
		{
			this.updateCount--;
			this.Refresh();
		}

		protected override ToolStripItem[] MakeLinks(bool inStatusBar)
		{
			if (this.Edit is RepositoryItemProgressBar)
			{
				ToolStripProgressBar bar = new ToolStripProgressBar();
				bar.Size = new Size(this.Width, bar.Height);
				return new ToolStripItem[] { new ToolStripStatusLabel(), bar };
			}
			return new ToolStripItem[] { new ToolStripStatusLabel() };
		}

		/// <summary>
		/// Shows the range and the value on the progress bars once no update is open.
		/// </summary>
		protected override void Refresh()
		{
			if (this.updateCount > 0)
			{
				return;
			}
			base.Refresh();
			RepositoryItemProgressBar edit = this.Edit as RepositoryItemProgressBar;
			foreach (ToolStripItem link in this.links)
			{
				ToolStripProgressBar bar = link as ToolStripProgressBar;
				if (bar != null && edit != null)
				{
					bar.Minimum = edit.Minimum;
					bar.Maximum = Math.Max(edit.Minimum, edit.Maximum);
					int value = (this.editValue == null) ? edit.Minimum : Convert.ToInt32(this.editValue);
					bar.Value = Math.Min(Math.Max(value, bar.Minimum), bar.Maximum);
				}
			}
		}
	}
}

namespace DevExpress.XtraBars.Ribbon
{
	/// <summary>
	/// A form with a ribbon and a status bar.
	/// </summary>
	public class RibbonForm : DevExpress.XtraEditors.XtraForm
	{
		private RibbonControl ribbon;

		public RibbonControl Ribbon
		{
			get { return this.ribbon; }
			set { this.ribbon = value; this.MainMenuStrip = value; }
		}

		public RibbonStatusBar StatusBar { get; set; }
	}

	/// <summary>
	/// The ribbon, shown as a menu bar: one menu a page, holding the item links of the page's
	/// groups with a separator between groups.
	/// </summary>
	public class RibbonControl : MenuStrip
	{
		private readonly BarCollection<BarItem> items = new BarCollection<BarItem>(null);
		private readonly BarCollection<RibbonPage> pages;
		private readonly BarCollection<RepositoryItem> repositoryItems = new BarCollection<RepositoryItem>(null);

		public RibbonControl()
		{
			this.pages = new BarCollection<RibbonPage>(page => base.Items.Add(page.menu));
		}

		public new BarCollection<BarItem> Items
		{
			get { return this.items; }
		}

		public BarCollection<RibbonPage> Pages
		{
			get { return this.pages; }
		}

		public BarCollection<RepositoryItem> RepositoryItems
		{
			get { return this.repositoryItems; }
		}

		public string ApplicationButtonKeyTip { get; set; }

		public Image ApplicationIcon { get; set; }

		public int MaxItemId { get; set; }

		public RibbonPage SelectedPage { get; set; }

		public RibbonStatusBar StatusBar { get; set; }

		public bool Minimized { get; set; }

		/// <summary>
		/// Keeps the menu bar at its own height whatever size it is given.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			base.SetBoundsCore(x, y, width, this.GetPreferredSize(Size.Empty).Height, specified);
		}
	}

	/// <summary>
	/// A page of the ribbon, shown as a menu.
	/// </summary>
	public class RibbonPage
	{
		internal readonly ToolStripMenuItem menu = new ToolStripMenuItem();
		private readonly BarCollection<RibbonPageGroup> groups;

		public RibbonPage()
		{
			this.groups = new BarCollection<RibbonPageGroup>(group => { group.page = this; this.Rebuild(); });
		}

		public BarCollection<RibbonPageGroup> Groups
		{
			get { return this.groups; }
		}

		public string Text
		{
			get { return this.menu.Text; }
			set { this.menu.Text = value; }
		}

		public string Name { get; set; }

		public string KeyTip { get; set; }

		/// <summary>
		/// Fills the menu anew from the groups' item links.
		/// </summary>
		internal void Rebuild()
		{
			foreach (ToolStripItem old in this.menu.DropDownItems)
			{
				BarItem item = old.Tag as BarItem;
				if (item != null)
				{
					item.links.Remove(old);
				}
			}
			this.menu.DropDownItems.Clear();

			foreach (RibbonPageGroup group in this.groups)
			{
				if (this.menu.DropDownItems.Count > 0 && group.ItemLinks.Count > 0)
				{
					this.menu.DropDownItems.Add(new ToolStripSeparator());
				}
				foreach (BarItem item in group.ItemLinks)
				{
					this.menu.DropDownItems.AddRange(item.CreateLinks(false));
				}
			}
		}
	}

	/// <summary>
	/// A group of item links in a page.
	/// </summary>
	public class RibbonPageGroup
	{
		internal RibbonPage page;
		private readonly BarCollection<BarItem> itemLinks;

		public RibbonPageGroup()
		{
			this.itemLinks = new BarCollection<BarItem>(item => { if (this.page != null) { this.page.Rebuild(); } });
		}

		public BarCollection<BarItem> ItemLinks
		{
			get { return this.itemLinks; }
		}

		public string Text { get; set; }

		public string Name { get; set; }

		public string KeyTip { get; set; }
	}

	/// <summary>
	/// The status bar below the ribbon, showing its item links.
	/// </summary>
	public class RibbonStatusBar : StatusStrip
	{
		private readonly BarCollection<BarItem> itemLinks;

		public RibbonStatusBar()
		{
			this.itemLinks = new BarCollection<BarItem>(item => base.Items.AddRange(item.CreateLinks(true)));
		}

		public BarCollection<BarItem> ItemLinks
		{
			get { return this.itemLinks; }
		}

		public RibbonControl Ribbon { get; set; }
	}
}
