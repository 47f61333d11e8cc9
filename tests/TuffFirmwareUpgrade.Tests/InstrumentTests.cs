/*
 * Runs MainForm's upgrade job against a separate Instrument.exe process over a socat
 * pseudo-terminal pair: the form uses end A and the process answers on end B. Pty starts socat and
 * waits for both link paths to appear. Instrument adds the mono child process and collects its
 * standard output lines, which tests read through WaitForLines as the device's report of what it
 * received. Image builds a firmware file whose size and checksum headers are valid, so checking,
 * sending and single-byte corruption can be tested. InstrumentTests shares one Instrument across
 * its tests through the xUnit class fixture, and each constructor points a new form at end A
 * again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using TuffFirmwareUpgrade.CommandLineModel;

namespace TuffFirmwareUpgrade.Tests
{
	/// <summary>
	/// A socat pseudo-terminal pair, ends A and B, in a folder of its own.
	/// </summary>
	public class Pty : IDisposable
	{
		private readonly Process socat;
		/// <summary>
		/// A new GUID per instance keeps link paths apart when a test opens a second Pty or
		/// Instrument while the fixture's pair is alive; image files are written here too.
		/// </summary>
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "tuff-pty-" + Guid.NewGuid());

		public Pty()
		{
			Directory.CreateDirectory(this.Folder);
			// Two pty addresses in raw mode with echo off, so bytes pass unaltered, each published
			// as a symlink at A or B.
			this.socat = Process.Start("socat", "pty,raw,echo=0,link=" + this.A + " pty,raw,echo=0,link=" + this.B);
			// Polls up to 100 times at 50 ms, about five seconds; if the links never appear the
			// constructor still returns and the failure surfaces when a port is opened.
			for (int i = 0; i < 100 && !(File.Exists(this.A) && File.Exists(this.B)); i++)
			{
				Thread.Sleep(50);
			}
		}

		public string A
		{
			get { return Path.Combine(this.Folder, "A"); }
		}

		public string B
		{
			get { return Path.Combine(this.Folder, "B"); }
		}

		/// <summary>
		/// Virtual so Instrument can stop its own process first and then let this kill socat.
		/// </summary>
		public virtual void Dispose()
		{
			this.socat.Kill();
			// Waiting after Kill makes sure the process has exited before the test goes on.
			this.socat.WaitForExit();
		}
	}

	/// <summary>
	/// The instrument's stand-in, version 109.08-45 with 5.12 volts unless told otherwise, on end
	/// B of a pair.
	/// </summary>
	public class Instrument : Pty
	{
		private readonly Process process;
		/// <summary>
		/// Filled from the output-reading thread; WaitForLines and the handler lock on this list
		/// itself.
		/// </summary>
		public readonly List<string> Lines = new List<string>();

		public Instrument() : this("5.12")
		{
		}

		internal Instrument(string volts)
		{
			// Arguments are end B, the firmware version the process reports and the battery
			// voltage; the exe path is quoted so a folder with spaces stays one argument.
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Instrument.exe") + "\" " + this.B + " 109.08-45 " + volts);
			// Shell execute must be off for standard output to be redirected.
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			this.process = Process.Start(start);
			// The handler is attached before reading starts so no line is lost; a null Data marks
			// the end of the stream and is dropped.
			this.process.OutputDataReceived += (sender, e) => { lock (this.Lines) { if (e.Data != null) this.Lines.Add(e.Data); } };
			this.process.BeginOutputReadLine();
			// The constructor returns only after the process has printed its first line; the
			// low-battery test relies on that single line being there.
			this.WaitForLines(1);
		}

		/// <summary>
		/// count is a total, not a number of new lines: the returned snapshot holds every line so
		/// far, so callers skip earlier ones themselves. After 100 polls of 50 ms it throws with
		/// the collected lines as the message.
		/// </summary>
		public string[] WaitForLines(int count)
		{
			for (int i = 0; i < 100; i++)
			{
				lock (this.Lines)
				{
					if (this.Lines.Count >= count)
					{
						return this.Lines.ToArray();
					}
				}
				Thread.Sleep(50);
			}
			throw new TimeoutException(string.Join("\n", this.Lines));
		}

		public override void Dispose()
		{
			// The child process is stopped before base.Dispose kills socat.
			this.process.Kill();
			this.process.WaitForExit();
			base.Dispose();
		}
	}

	/// <summary>
	/// An image file in the layout that CheckFile reads: boot code at 48, base code at 8240 with
	/// its closing checksum word, pages from 45056, 0x5000 apart, each with a header of size,
	/// checksum and (first header) page count as decimal text at 5, 11 and 17.
	/// </summary>
	public class Image
	{
		public readonly byte[] Bytes;
		public readonly List<byte[]> Areas = new List<byte[]>();

		public Image(int pages)
		{
			// Seeded with the page count, so the same pages value always gives the same bytes.
			Random random = new Random(pages);
			// For 2 pages: 45056 + 2 × 20480 = 86016 bytes.
			this.Bytes = new byte[45056 + pages * 0x5000];
			this.Area(0, 48, 300, random);
			// The page count goes into the first header as four digits, e.g. "0002".
			this.Header(0, "{0:D4}", pages, 17);
			byte[] baseCode = this.Area(8192, 8240, 1000, random);
			// The base checksum covers bytes 0–1, 4–125 and 512–999 of the base code and leaves
			// out 2–3 and 126–511.
			int sum = Sum(baseCode, 0, 2) + Sum(baseCode, 4, 122) + Sum(baseCode, 512, 488);
			// The 16-bit two's complement of that sum, so sum + closing wraps to 0; a sum of
			// 0x1234 gives 0xEDCC.
			int closing = (0x10000 - (sum & 0xFFFF)) & 0xFFFF;
			// Stored low byte first as the last word of 32768 bytes from 8240.
			this.Bytes[8240 + 32766] = (byte)closing;
			this.Bytes[8240 + 32767] = (byte)(closing >> 8);
			for (int page = 0; page < pages; page++)
			{
				// Page n has its header at 45056 + n × 0x5000 and code 48 bytes later, 200 + 100n
				// long, so page 0 is 200 bytes and page 1 is 300.
				this.Area(45056 + page * 0x5000, 45104 + page * 0x5000, 200 + 100 * page, random);
			}
		}

		/// <summary>
		/// Fills size random bytes at start, writes their size and Sum as five-digit decimal text
		/// at header + 5 and + 11, and appends the code to Areas, so Areas runs boot, base, then
		/// pages.
		/// </summary>
		private byte[] Area(int header, int start, int size, Random random)
		{
			byte[] code = new byte[size];
			random.NextBytes(code);
			code.CopyTo(this.Bytes, start);
			this.Header(header, "{0:D5}", size, 5);
			this.Header(header, "{0:D5}", Sum(code, 0, size), 11);
			this.Areas.Add(code);
			return code;
		}

		private void Header(int header, string format, int value, int offset)
		{
			System.Text.Encoding.ASCII.GetBytes(string.Format(format, value)).CopyTo(this.Bytes, header + offset);
		}

		/// <summary>
		/// Adds little-endian 16-bit words from start and wraps to 16 bits after each add; bytes 01
		/// 02 03 04 give 0x0201 + 0x0403 = 0x0604. Every call here passes an even length.
		/// </summary>
		public static int Sum(byte[] data, int start, int length)
		{
			int sum = 0;
			for (int i = start; i < start + length; i += 2)
			{
				sum = (sum + data[i] + (data[i + 1] << 8)) & 0xFFFF;
			}
			return sum;
		}

		/// <summary>
		/// Writes the image, with one byte changed when asked, under a name that carries version
		/// 109.09-00.
		/// </summary>
		public string Write(string folder, int changedByte = -1)
		{
			// Works on a copy so Bytes stays intact for later writes and for expected sums.
			byte[] bytes = (byte[])this.Bytes.Clone();
			if (changedByte >= 0)
			{
				// XOR with a nonzero value always changes the byte.
				bytes[changedByte] ^= 0x5A;
			}
			// The name is fixed, so each write replaces the last file in that folder.
			string path = Path.Combine(folder, "YT109V01.09-00.bin");
			File.WriteAllBytes(path, bytes);
			return path;
		}
	}

	/// <summary>
	/// The upgrade job, through MainForm as the program joins it, against the stand-in.
	/// </summary>
	public class InstrumentTests : IClassFixture<Instrument>
	{
		private readonly Instrument instrument;
		private readonly MainForm form;

		public InstrumentTests(Instrument instrument)
		{
			this.instrument = instrument;
			this.form = Ui.Main();
			// The second entry "N" matches the options form with auto-detect unchecked, as
			// WindowTests shows.
			this.form.Port.CommunicationSettings = new string[] { instrument.A, "N" };
		}

		private bool CheckFile(string path)
		{
			// The path text is set before the form's CheckFile is called by name, inside the same
			// Ui.Run.
			return (bool)Ui.Run(() =>
			{
				Ui.Set(this.form, "ImageFilePathText", path);
				return Ui.Call(this.form, "CheckFile", path);
			});
		}

		[Fact]
		public void FindingTheInstrumentReadsItsFirmwareAndBattery()
		{
			Assert.Equal("109.08-45", this.form.ReadFirmware());
			Assert.Equal(5.12, this.form.ReadBatteryVoltage());

			// A fresh pair with nothing on its B end gives no answer, so the reads fall back to
			// null and double.MinValue.
			using (Pty nothing = new Pty())
			{
				this.form.Port.CommunicationSettings = new string[] { nothing.A, "N" };
				Assert.Null(this.form.ReadFirmware());
				Assert.Equal(double.MinValue, this.form.ReadBatteryVoltage());
			}
		}

		/// <summary>
		/// Clicks Perform upgrade for the image as a user does, once the button is enabled, waits
		/// until the worker is idle again and hands back the status history's lines.
		/// </summary>
		private string[] PerformUpgrade(string path)
		{
			Ui.Run(() => Ui.Set(this.form, "ImageFilePathText", path));
			Button button = (Button)Ui.Call(this.form, "performUpgrade");
			Ui.WaitUntil(() => button.Enabled, 600);
			Ui.Run(() => button.PerformClick());
			// The upgrade counts as finished once the worker's CommunicationMode reads IDLE.
			Ui.WaitUntil(() => Ui.Call(Ui.Call(this.form, "communicationWorkerThread"), "CommunicationMode").ToString() == "IDLE", 600);
			return Ui.Run(() => ((Control)Ui.Call(this.form, "statusHistory")).Text).Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
		}

		[Fact]
		public void UpgradeSendsTheImageThatTheInstrumentReceives()
		{
			// Two pages make four areas: boot, base, page 0 and page 1.
			Image image = new Image(2);
			// Both counts are taken first so only lines and messages from this upgrade are
			// checked.
			int before = this.instrument.Lines.Count;
			int asked = Ui.Messages.Count;

			string[] status = this.PerformUpgrade(image.Write(this.instrument.Folder));

			// Exactly one message, the confirmation that the 109.09-00 image is newer than the
			// reported 109.08-45.
			Assert.StartsWith("You are about to upgrade using a newer version", Ui.Messages.Skip(asked).Single());
			Assert.Equal(new string[] { "Checking image file.", "Looking for tuff.", "Sending restart to boot code.", "Sending start bootstrap to boot code.", "Sending boot code.", "Executing boot code.", "Sending base code.", "Sending page: 0.", "Sending page: 1.", "Eeprom to Flash", "Upgrade Success" }, status);
			// The report header plus one line per area.
			string[] report = this.instrument.WaitForLines(before + 5).Skip(before).ToArray();
			Assert.Equal("eeprom to flash: 4 areas", report[0]);
			int[] starts = { 48, 8240, 45104, 45104 + 0x5000 };
			for (int area = 0; area < 4; area++)
			{
				// Areas are counted in 128-byte blocks rounded up, and the sum runs over the whole
				// blocks in the image: the 300-byte boot area gives 3 blocks, so 384 bytes from 48
				// are summed.
				int blocks = (image.Areas[area].Length + 127) / 128;
				int sum = Image.Sum(image.Bytes, starts[area], blocks * 128);
				Assert.EndsWith(string.Format(": {0} blocks, sum {1:X4}", blocks, sum), report[area + 1]);
			}
		}

		[Fact]
		public void ALowBatteryStopsTheUpgradeUnlessEngineering()
		{
			// An own Instrument at 4.50 volts on its own pair, leaving the fixture untouched.
			using (Instrument low = new Instrument("4.50"))
			{
				this.form.Port.CommunicationSettings = new string[] { low.A, "N" };
				string path = new Image(1).Write(low.Folder);

				string[] status = this.PerformUpgrade(path);
				Assert.Equal("The tuff is indicating a low battery below the usable limit of 4.88 volts.", status.Last());
				// After the pause the low instrument still has only its first line, so it reported
				// nothing received.
				Thread.Sleep(500);
				Assert.Single(low.Lines);

				try
				{
					// CommandLine is static; /engineering lets the same upgrade through, and the
					// finally clears the switches for other tests.
					CommandLine.Process(new string[] { "/engineering" });
					Assert.Equal("Upgrade Success", this.PerformUpgrade(path).Last());
				}
				finally
				{
					CommandLine.Process(null);
				}
			}
		}

		[Fact]
		public void CheckFileRejectsAChangedByteInBootBaseOrPage()
		{
			Image image = new Image(1);
			Assert.True(this.CheckFile(image.Write(this.instrument.Folder)));
			// One offset inside each of the boot, base and page 0 code areas; every changed copy
			// must fail.
			foreach (int changed in new int[] { 48 + 10, 8240 + 600, 45104 + 20 })
			{
				Assert.False(this.CheckFile(image.Write(this.instrument.Folder, changed)));
			}
		}

		[Fact]
		public void CancelFailsTheUpgrade()
		{
			Assert.True(this.CheckFile(new Image(1).Write(this.instrument.Folder)));
			// With CancelClicked set, UpgradeFirmware returns false; the flag is reset even if the
			// assert fails.
			this.form.CancelClicked = true;
			try
			{
				Assert.False(this.form.UpgradeFirmware());
			}
			finally
			{
				this.form.CancelClicked = false;
			}
		}
	}
}
