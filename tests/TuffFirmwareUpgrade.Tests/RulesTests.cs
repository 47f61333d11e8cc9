/*
 * Tests the parts the jobs rest on: CommandLine's static switch table, the IniFile settings store,
 * MainForm's version compare and frame building reached by member name, SerialPort and Conversion.
 * CommandLine and the thread's UI culture are process-wide, so each test that changes them
 * restores them in a finally block. Settings are read back only after another Ui.Start under the
 * same name, which shows what Write stored.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;
using TuffFirmwareUpgrade.CommandLineModel;
using TuffFirmwareUpgrade.ConversionModel;
using TuffFirmwareUpgrade.IniFileModel;
using TuffFirmwareUpgrade.SerialPortModel;

namespace TuffFirmwareUpgrade.Tests
{
	/// <summary>
	/// The rules that the jobs rest on: command line, settings, version compare, frames, serial
	/// port and conversions.
	/// </summary>
	public class RulesTests
	{
		[Fact]
		public void CommandLineKeepsSlashArgumentsSplitAtTheFirstColon()
		{
			try
			{
				// Values split at the first colon only; a repeated name in any case overrides
				// ("de" beats "fr"); "/" and "/:x" leave no usable empty name; "plain" lacks the
				// slash and is ignored.
				CommandLine.Process(new string[] { "/env:a:b", "/Language:fr", "/language:de", "/", "/:x", "plain", "/engineering" });
				Assert.Equal("a:b", CommandLine.GetParameter("ENV"));
				Assert.Equal("de", CommandLine.GetParameter("language"));
				Assert.Null(CommandLine.GetParameter(""));
				Assert.Null(CommandLine.GetParameter("plain"));
				Assert.True(CommandLine.ParameterExists("engineering"));
				// A bare switch yields an empty string, not null, which keeps it apart from a
				// missing one.
				Assert.Equal(string.Empty, CommandLine.GetParameter("engineering"));
				Assert.False(CommandLine.ParameterExists("ignoreSecurity"));
			}
			finally
			{
				CommandLine.Process(null);
			}
		}

		[Fact]
		public void SettingsComeBackAfterWriteAndRefuseABadVersion()
		{
			Ui.Start("rules");
			Assert.Equal(IniFile.WRITE_VERSION, IniFile.ReadVersion);
			IniFile.WriteInt("s", "int", -7);
			// 1 << 40 lies outside int range, so the long path is really exercised.
			IniFile.WriteLong("s", "long", 1L << 40);
			IniFile.WriteBool("s", "bool", true);
			IniFile.WriteDouble("s", "double", 0.5);
			// A stored empty string comes back as empty rather than as the default.
			IniFile.WriteString("s", "empty", "");
			IniFile.WriteString("gone", "entry", "x");
			Assert.True(IniFile.Write());

			Ui.Start("rules");
			Assert.Equal(-7, IniFile.ReadInt("s", "int", 0));
			Assert.Equal(1L << 40, IniFile.ReadLong("s", "long", 0));
			Assert.True(IniFile.ReadBool("s", "bool", false));
			Assert.Equal(0.5, IniFile.ReadDouble("s", "double", 0));
			Assert.Equal(string.Empty, IniFile.ReadString("s", "empty", "default"));
			Assert.Equal("default", IniFile.ReadString("s", "missing", "default"));
			Assert.True(IniFile.Write());
			// The deletion counts only once written; after the next start the section is gone and
			// "s" remains.
			Assert.True(IniFile.DeleteSection("gone"));
			Assert.True(IniFile.Write());
			Ui.Start("rules");
			Assert.False(IniFile.TestForSection("gone"));
			Assert.True(IniFile.TestForSection("s"));

			// One file has no version section, the other declares version 2; either way its
			// section "s" is refused and reads give the default 0.
			foreach (string version in new string[] { "", "<section name=\"thisFile\"><entry name=\"version\">2</entry></section>" })
			{
				File.WriteAllText(Ui.SettingsFile("rules"), "<r>" + version + "<section name=\"s\"><entry name=\"int\">5</entry></section></r>");
				Ui.Start("rules");
				Assert.Equal(0, IniFile.ReadInt("s", "int", 0));
				Assert.False(IniFile.TestForSection("s"));
			}
			// The next-to-last message comes from the file without a version, the last from the
			// version 2 file.
			Assert.Contains("bad ini file version", Ui.Messages[Ui.Messages.Count - 2]);
			Assert.Contains("newer version of ini file", Ui.Messages[Ui.Messages.Count - 1]);
		}

		[Fact]
		public void VersionCompareReadsTheImageNameAgainstTheCurrentFirmware()
		{
			MainForm form = Ui.Main();
			// Sets the current firmware and the image path, then asks CompareVersion by name.
			Func<string, string, MainForm.EFirmwareCompareResult> compare = (current, image) => Ui.Run(() =>
			{
				form.CurrentFirmware = current;
				Ui.Set(form, "ImageFilePathText", "/images/" + image);
				return (MainForm.EFirmwareCompareResult)Ui.Call(form, "CompareVersion");
			});

			// "YT109V01.08-45.bin" yields "109.08-45": the digits after YT, then the number after
			// V01.
			Assert.Equal("109.08-45", Ui.Call(form, "ExtractVersionFromPath", "/images/YT109V01.08-45.bin"));
			Assert.Equal(MainForm.EFirmwareCompareResult.SAME, compare("109.08-45", "YT109V01.08-45.bin"));
			Assert.Equal(MainForm.EFirmwareCompareResult.OLDER, compare("109.08-45", "YT109V01.08-44.bin"));
			Assert.Equal(MainForm.EFirmwareCompareResult.OLDER, compare("109.08-45", "YT109V01.07-99.bin"));
			Assert.Equal(MainForm.EFirmwareCompareResult.NEWER, compare("109.08-45", "YT109V01.09-00.bin"));
			// A current version without a suffix, "026.35", is older than the 026.35-01 image.
			Assert.Equal(MainForm.EFirmwareCompareResult.NEWER, compare("026.35", "YT026V01.35-01.bin"));
			// A different leading number, 026 against 109, is a different type rather than older
			// or newer.
			Assert.Equal(MainForm.EFirmwareCompareResult.DIFFERENT_TYPE, compare("109.08-45", "YT026V01.08-45.bin"));
			// A name too short to parse, or no known current firmware, gives UNKNOWN.
			Assert.Equal(MainForm.EFirmwareCompareResult.UNKNOWN, compare("109.08-45", "short.bin"));
			Assert.Equal(MainForm.EFirmwareCompareResult.UNKNOWN, compare(null, "YT109V01.08-45.bin"));
		}

		[Fact]
		public void FramesCarryTheirSizeCodeAndFailTheCrcWhenChanged()
		{
			MainForm form = Ui.Main();
			// The last command is exactly 32 characters long.
			foreach (string command in new string[] { "gversion", "gdata(0)123", "a command of exactly thirty-two!" })
			{
				byte[] frame = (byte[])Ui.Call(form, "BuildCommand", command);
				int size = (byte)Ui.Call(form, "CalcBlockSizeMin", command.Length);
				// The third byte is 0x40 ORed with the size code, and CalcBufferBlockSize turns it
				// back into the block size.
				Assert.Equal(0x40 | (byte)Ui.Call(form, "CalcBlockSizeCode", size), frame[2]);
				Assert.Equal(size, Ui.Call(form, "CalcBufferBlockSize", frame[2]));
				// Five framing bytes: the three leading bytes and the two CRC bytes; "gversion"
				// gives 13 bytes with a size of 8.
				Assert.Equal(size + 5, frame.Length);
				Assert.True((bool)Ui.Call(form, "CheckBlock", frame));

				// Flipping one bit of the first data byte makes CheckBlock fail.
				frame[3] ^= 0x01;
				Assert.False((bool)Ui.Call(form, "CheckBlock", frame));
			}
			// CRC-16 with polynomial 0x1021 from 0, high byte first.
			Assert.Equal(new byte[] { 84, 1, 0x48, (byte)'g', (byte)'v', (byte)'e', (byte)'r', (byte)'s', (byte)'i', (byte)'o', (byte)'n', 0x79, 0xB4 }, (byte[])Ui.Call(form, "BuildCommand", "gversion"));
		}

		[Fact]
		public void SerialPortSortsCountsOpensAndKeepsItsSettings()
		{
			ArrayList names = new ArrayList(new string[] { "COM10", "COM2", "COM1" });
			// Sorted by the number after COM, so COM10 comes after COM2, unlike plain string
			// order.
			names.Sort(SerialPort.ComSortAscendingComparer());
			Assert.Equal(new object[] { "COM1", "COM2", "COM10" }, names.ToArray());

			SerialPort port = new SerialPort();
			port.CommunicationSettings = new string[] { "COM5", "N" };
			Assert.Equal(new string[] { "COM5", "N" }, port.CommunicationSettings);
			port.CommunicationSettings = new string[] { "COM6", "Y" };
			Assert.Equal(new string[] { "COM6", "Y" }, port.CommunicationSettings);

			using (Pty pty = new Pty())
			{
				port.PortName = pty.A;
				Assert.True(port.Open());
				// Open on a port that is already open also returns true.
				Assert.True(port.Open());
				port.Close();
				Assert.True(port.WriteString("x"));
				port.Close();
				Assert.False(port.WriteString("x"));

				port.Close();
				Assert.True(port.Open());
				port.Close();
				Assert.False(port.WriteString("x"));
			}
		}

		[Fact]
		public void ConversionsParseWithAPointTrimNulsAndKeepAHalf()
		{
			// The UI culture is thread-wide, so it is saved and put back.
			CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
			try
			{
				// German culture uses a decimal comma, so reading "5.12" as 5.12 shows the parse
				// does not follow the UI culture; trailing text such as "v" is rejected.
				Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
				double value;
				Assert.True(Conversion.ParseDoubleValueGB("5.12", out value));
				Assert.Equal(5.12, value);
				Assert.False(Conversion.ParseDoubleValueGB("5.12v", out value));
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture = culture;
			}
			// Trailing NUL bytes are dropped from the text.
			Assert.Equal("gv", Conversion.ByteArrayToString(new byte[] { (byte)'g', (byte)'v', 0, 0 }));
			// The results fit rounding down to a multiple of one half: 2.5 stays, 2.3 gives 2 and
			// -2.7 gives -3.
			Assert.Equal(2.5, Conversion.RoundToPointFive(2.5));
			Assert.Equal(2, Conversion.RoundToPointFive(2.3));
			Assert.Equal(-3, Conversion.RoundToPointFive(-2.7));
		}
	}
}
