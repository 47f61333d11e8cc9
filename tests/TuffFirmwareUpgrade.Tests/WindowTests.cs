/*
 * Drives MainForm's menus by click and checks the window title and menu texts, the About list, the
 * communication options dialog and what Exit stores in the settings. Menu clicks that open a
 * dialog go through Ui.Begin; the dialog is then found with Ui.WaitFor before its controls are
 * read and it is closed. Settings are checked after another Ui.Start under the same name.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using TuffFirmwareUpgrade.HelpModel;
using TuffFirmwareUpgrade.IniFileModel;
using TuffFirmwareUpgrade.SerialPortModel;

namespace TuffFirmwareUpgrade.Tests
{
	/// <summary>
	/// The jobs of the main window: start, About, communication options and Exit, each clicked
	/// as a user clicks it.
	/// </summary>
	public class WindowTests
	{
		[Fact]
		public void StartShowsTheTitledWindowWithItsMenusAndSeedsTheSettings()
		{
			Ui.Start("start");
			MainForm form = Ui.Main();

			// The settings file exists right after start and carries the current write version.
			Assert.True(File.Exists(Ui.SettingsFile("start")));
			Assert.Equal(IniFile.WRITE_VERSION, IniFile.ReadVersion);
			Ui.Run(() =>
			{
				Assert.Equal("Tuff Firmware Upgrade Utility", form.Text);
				Assert.Equal("Exit", Ui.MenuItem(form, "Application", "Exit").Text);
				Assert.Equal("About", Ui.MenuItem(form, "Application", "About").Text);
				Assert.Equal("Communication", Ui.MenuItem(form, "Instrument", "Communication").Text);
			});
		}

		[Fact]
		public void AboutListsTheApplicationAndItsVersion()
		{
			MainForm form = Ui.Main();
			Ui.Begin(() => Ui.MenuItem(form, "Application", "About").PerformClick());
			AboutForm about = Ui.WaitFor<AboutForm>();

			string[][] rows = Ui.Run(() =>
			{
				ListView list = (ListView)Ui.Call(about, "infoList");
				string[][] texts = list.Items.Cast<ListViewItem>().Select(row => row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(cell => cell.Text).ToArray()).ToArray();
				// The dialog is closed in the same call that reads its rows.
				about.Close();
				return texts;
			});
			Assert.Equal(new string[] { "Application", "TuffFirmwareUpgrade" }, rows[0]);
			Assert.Equal(new string[] { "Version", "197.126-02" }, rows[1]);
		}

		/// <summary>
		/// Opens the options from the menu, checks what it shows, edits it and closes it with the
		/// button given.
		/// </summary>
		private void EditOptions(MainForm form, string button)
		{
			Ui.Begin(() => Ui.MenuItem(form, "Instrument", "Communication").PerformClick());
			SerialOptionForm options = Ui.WaitFor<SerialOptionForm>();
			Ui.Run(() =>
			{
				ComboBox ports = (ComboBox)Ui.Call(options, "serialPorts");
				CheckBox autoDetect = (CheckBox)Ui.Call(options, "autoDetect");
				// The combo box lists exactly SystemPorts, in that order.
				StringCollection system = form.Port.SystemPorts;
				Assert.Equal(system.Cast<string>(), ports.Items.Cast<object>().Select(item => item.ToString()));
				// It shows the port set before the dialog opened, with auto-detect unchecked to
				// match "N".
				Assert.Equal("/dev/ttyS7", ports.Text);
				Assert.False(autoDetect.Checked);
				Assert.True(ports.Enabled);

				ports.Text = "/dev/ttyUSB3";
				// Checking auto-detect disables the port list.
				autoDetect.Checked = true;
				Assert.False(ports.Enabled);
				((Button)Ui.Call(options, button)).PerformClick();
			});
			// Waits until no options form is open, so the caller sees the settings as the dialog
			// left them.
			Ui.WaitUntil(() => !Application.OpenForms.OfType<SerialOptionForm>().Any());
		}

		[Fact]
		public void CommunicationOptionsStoreTheEditedPortOnOkOnly()
		{
			MainForm form = Ui.Main();
			form.Port.CommunicationSettings = new string[] { "/dev/ttyS7", "N" };

			// Cancel leaves the settings as they were.
			this.EditOptions(form, "cancel");
			Assert.Equal(new string[] { "/dev/ttyS7", "N" }, form.Port.CommunicationSettings);

			// OK stores the typed port, and the checked auto-detect box becomes "Y".
			this.EditOptions(form, "ok");
			Assert.Equal(new string[] { "/dev/ttyUSB3", "Y" }, form.Port.CommunicationSettings);
		}

		[Fact]
		public void ExitSavesTheImagePathAndTheCommunicationSettings()
		{
			Ui.Start("exit");
			MainForm form = Ui.Run(() =>
			{
				// A window of its own, since Exit disposes it, as the assert below shows.
				MainForm window = new MainForm();
				window.Show();
				return window;
			});
			Ui.Run(() =>
			{
				form.Port.CommunicationSettings = new string[] { "/dev/ttyS7", "N" };
				Ui.Set(form, "ImageFilePathText", "/tmp/yt-109-v09-00.bin");
				Ui.MenuItem(form, "Application", "Exit").PerformClick();
			});

			Assert.True(Ui.Run(() => form.IsDisposed));
			Ui.Start("exit");
			// The image path is kept under mainForm/path.
			Assert.Equal("/tmp/yt-109-v09-00.bin", IniFile.ReadString("mainForm", "path", null));
			// The two communication settings are stored joined by a comma under
			// communications/settings.
			Assert.Equal("/dev/ttyS7,N", IniFile.ReadString("communications", "settings", null));
		}
	}
}
