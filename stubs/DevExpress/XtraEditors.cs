// Stand-in for the DevExpress editors (DevExpress.XtraEditors and DevExpress.Utils), written
// over Windows Forms with only the members that the program uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.Utils
{
	/// <summary>
	/// Kinds of display format.
	/// </summary>
	public enum FormatType
	{
		Custom
	}

	/// <summary>
	/// Display format of an editor; it is only stored here.
	/// </summary>
	public class FormatInfo
	{
		public string FormatString { get; set; }

		public FormatType FormatType { get; set; }
	}
}

namespace DevExpress.XtraEditors
{
	/// <summary>
	/// A plain form.
	/// </summary>
	public class XtraForm : Form
	{
	}

	/// <summary>
	/// Shows message boxes.
	/// </summary>
	public static class XtraMessageBox
	{
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(owner, text, caption, buttons, icon);
		}

		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(text, caption, buttons, icon);
		}
	}

	/// <summary>
	/// A push button.
	/// </summary>
	public class SimpleButton : Button
	{
	}

	/// <summary>
	/// A label that sizes itself to its text.
	/// </summary>
	public class LabelControl : Label
	{
		public LabelControl()
		{
			this.AutoSize = true;
		}
	}

	/// <summary>
	/// A captioned group of controls.
	/// </summary>
	public class GroupControl : GroupBox, ISupportInitialize
	{
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}

	/// <summary>
	/// A panel of controls.
	/// </summary>
	public class PanelControl : Panel, ISupportInitialize
	{
		/// <summary>
		/// NoBorder draws no border; any other style a single line.
		/// </summary>
		public new BorderStyles BorderStyle
		{
			set { base.BorderStyle = (value == BorderStyles.NoBorder) ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}

	/// <summary>
	/// A single-line text editor.
	/// </summary>
	public class TextEdit : TextBox
	{
		private readonly RepositoryItemTextEdit properties;

		public TextEdit()
		{
			this.properties = new RepositoryItemTextEdit(this);
		}

		public RepositoryItemTextEdit Properties
		{
			get { return this.properties; }
		}
	}

	/// <summary>
	/// A multi-line text editor with a vertical scroll bar.
	/// </summary>
	public class MemoEdit : TextEdit
	{
		public MemoEdit()
		{
			this.Multiline = true;
			this.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
		}
	}

	/// <summary>
	/// A drop-down list whose text can also be typed.
	/// </summary>
	public class ComboBoxEdit : ComboBox
	{
		private readonly RepositoryItemComboBox properties;

		public ComboBoxEdit()
		{
			this.DropDownStyle = ComboBoxStyle.DropDown;
			this.properties = new RepositoryItemComboBox(this);
		}

		public RepositoryItemComboBox Properties
		{
			get { return this.properties; }
		}

		/// <summary>
		/// The text shown, whether chosen from the list or typed.
		/// </summary>
		public object EditValue
		{
			get { return this.Text; }
			set { this.Text = Convert.ToString(value); }
		}
	}

	/// <summary>
	/// A check box.
	/// </summary>
	public class CheckEdit : CheckBox
	{
		private readonly RepositoryItemCheckEdit properties;

		public CheckEdit()
		{
			this.properties = new RepositoryItemCheckEdit(this);
		}

		public RepositoryItemCheckEdit Properties
		{
			get { return this.properties; }
		}
	}
}

namespace DevExpress.XtraEditors.Controls
{
	/// <summary>
	/// Border styles of a panel.
	/// </summary>
	public enum BorderStyles
	{
		NoBorder
	}

	/// <summary>
	/// Kinds of editor button.
	/// </summary>
	public enum ButtonPredefines
	{
		DropDown
	}

	/// <summary>
	/// A button of an editor; the combo box draws its own drop-down button.
	/// </summary>
	public class EditorButton
	{
		public EditorButton(ButtonPredefines kind)
		{
			this.Kind = kind;
		}

		public ButtonPredefines Kind { get; private set; }
	}

	/// <summary>
	/// An entry of a combo box, shown as its value.
	/// </summary>
	public class ComboBoxItem
	{
		public ComboBoxItem(object value)
		{
			this.Value = value;
		}

		public object Value { get; private set; }

		public override string ToString()
		{
			return Convert.ToString(this.Value);
		}
	}
}

namespace DevExpress.XtraEditors.Repository
{
	/// <summary>
	/// Settings of an editor.
	/// </summary>
	public class RepositoryItem : Component, ISupportInitialize
	{
		public string Name { get; set; }

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}

	/// <summary>
	/// Settings of a text editor, applied to the editor itself.
	/// </summary>
	public class RepositoryItemTextEdit : RepositoryItem
	{
		private readonly TextBox owner;

		public RepositoryItemTextEdit(TextBox owner)
		{
			this.owner = owner;
		}

		public bool ReadOnly
		{
			get { return this.owner.ReadOnly; }
			set { this.owner.ReadOnly = value; }
		}

		/// <summary>
		/// Holds the editor's layout until EndUpdate.
		/// </summary>
		public void BeginUpdate()
		{
			this.owner.SuspendLayout();
		}

		public void EndUpdate()
		{
			this.owner.ResumeLayout();
		}
	}

	/// <summary>
	/// Settings of a combo box: its list and its buttons.
	/// </summary>
	public class RepositoryItemComboBox : RepositoryItem
	{
		private readonly ComboBox owner;
		private readonly List<EditorButton> buttons = new List<EditorButton>();

		public RepositoryItemComboBox(ComboBox owner)
		{
			this.owner = owner;
		}

		public ComboBox.ObjectCollection Items
		{
			get { return this.owner.Items; }
		}

		public List<EditorButton> Buttons
		{
			get { return this.buttons; }
		}
	}

	/// <summary>
	/// Settings of a check box.
	/// </summary>
	public class RepositoryItemCheckEdit : RepositoryItem
	{
		private readonly CheckBox owner;

		public RepositoryItemCheckEdit(CheckBox owner)
		{
			this.owner = owner;
		}

		public string Caption
		{
			get { return this.owner.Text; }
			set { this.owner.Text = value; }
		}
	}

	/// <summary>
	/// Settings of a progress bar, applied by the bar item that shows it.
	/// </summary>
	public class RepositoryItemProgressBar : RepositoryItem
	{
		private readonly DevExpress.Utils.FormatInfo displayFormat = new DevExpress.Utils.FormatInfo();

		public RepositoryItemProgressBar()
		{
			this.Maximum = 100;
		}

		public int Minimum { get; set; }

		public int Maximum { get; set; }

		public bool ShowTitle { get; set; }

		public DevExpress.Utils.FormatInfo DisplayFormat
		{
			get { return this.displayFormat; }
		}
	}
}
