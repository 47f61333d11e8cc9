// Stand-in for the SciCom serial port library: a port controller written over a POSIX tty
// through libc (Linux), with only the members that the program uses.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SciCom
{
	/// <summary>
	/// Opens a tty in raw mode and reads, writes and flushes it.
	/// </summary>
	public class PortController
	{
		#region Enumerations
		public enum ParityValue
		{
			PARITY_NONE
		}

		public enum StopBitsValue
		{
			STOPBITS_1,
			STOPBITS_2
		}
		#endregion

		#region libc
		private const int O_RDWR = 0x2;
		private const int O_NOCTTY = 0x100;
		private const int TCSANOW = 0;
		private const int TCIFLUSH = 0;
		private const int TCOFLUSH = 1;
		private const uint FIONREAD = 0x541B;
		private const uint TIOCOUTQ = 0x5411;
		private const uint TIOCMBIS = 0x5416;
		private const uint TIOCMBIC = 0x5417;
		private const int TIOCM_DTR = 0x002;
		private const int TIOCM_RTS = 0x004;
		private const uint IXON = 0x400;
		private const uint IXOFF = 0x1000;
		private const uint CSIZE = 0x30;
		private const uint CSTOPB = 0x40;
		private const uint CRTSCTS = 0x80000000;

		[DllImport("libc", SetLastError = true)]
		private static extern int open(string path, int flags);

		[DllImport("libc", SetLastError = true)]
		private static extern int close(int fd);

		[DllImport("libc", SetLastError = true)]
		private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);

		[DllImport("libc", SetLastError = true)]
		private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);

		[DllImport("libc", SetLastError = true)]
		private static extern int ioctl(int fd, UIntPtr request, ref int value);

		[DllImport("libc", SetLastError = true)]
		private static extern int tcgetattr(int fd, byte[] termios);

		[DllImport("libc", SetLastError = true)]
		private static extern int tcsetattr(int fd, int action, byte[] termios);

		[DllImport("libc")]
		private static extern void cfmakeraw(byte[] termios);

		[DllImport("libc", SetLastError = true)]
		private static extern int cfsetspeed(byte[] termios, uint speed);

		[DllImport("libc", SetLastError = true)]
		private static extern int tcflush(int fd, int queue);
		#endregion

		#region Variables
		private int fd = -1;
		private bool dtr;
		private bool rts;
		#endregion

		#region Settings
		public int BaudRate { get; set; } = 9600;

		public ParityValue Parity { get; set; }

		public int DataBits { get; set; } = 8;

		public StopBitsValue StopBits { get; set; }

		public bool XonXoff { get; set; }

		public bool DtrDsr { get; set; }

		public bool RtsCts { get; set; }

		/// <summary>
		/// The DTR line; a pseudo-terminal has none and ignores it.
		/// </summary>
		public bool Dtr
		{
			get { return this.dtr; }
			set { this.dtr = value; this.SetLine(TIOCM_DTR, value); }
		}

		/// <summary>
		/// The RTS line; a pseudo-terminal has none and ignores it.
		/// </summary>
		public bool Rts
		{
			get { return this.rts; }
			set { this.rts = value; this.SetLine(TIOCM_RTS, value); }
		}
		#endregion

		#region Queues
		public bool IsOpen
		{
			get { return this.fd >= 0; }
		}

		/// <summary>
		/// Bytes waiting to be read.
		/// </summary>
		public int BytesUsedRQ
		{
			get { return this.Query(FIONREAD); }
		}

		/// <summary>
		/// Bytes written but not yet sent.
		/// </summary>
		public int BytesUsedTQ
		{
			get { return this.Query(TIOCOUTQ); }
		}

		public void ClearRQ()
		{
			tcflush(this.fd, TCIFLUSH);
		}

		public void ClearTQ()
		{
			tcflush(this.fd, TCOFLUSH);
		}
		#endregion

		#region Operations
		/// <summary>
		/// Opens the tty at the path given and sets it raw, at the baud rate, data bits, stop bits
		/// and flow control set before.
		/// </summary>
		public void Open(string portName)
		{
			int handle = open(portName, O_RDWR | O_NOCTTY);
			if (handle < 0)
			{
				throw new System.IO.IOException("open " + portName + ": error " + Marshal.GetLastWin32Error());
			}

			byte[] termios = new byte[256];
			if (tcgetattr(handle, termios) != 0)
			{
				close(handle);
				throw new System.IO.IOException(portName + " is not a tty");
			}
			cfmakeraw(termios);
			cfsetspeed(termios, Speed(this.BaudRate));
			uint iflag = BitConverter.ToUInt32(termios, 0);
			uint cflag = BitConverter.ToUInt32(termios, 8);
			iflag = this.XonXoff ? (iflag | IXON | IXOFF) : (iflag & ~(IXON | IXOFF));
			cflag = (cflag & ~CSIZE) | (uint)((this.DataBits - 5) << 4);
			cflag = (this.StopBits == StopBitsValue.STOPBITS_2) ? (cflag | CSTOPB) : (cflag & ~CSTOPB);
			cflag = this.RtsCts ? (cflag | CRTSCTS) : (cflag & ~CRTSCTS);
			BitConverter.GetBytes(iflag).CopyTo(termios, 0);
			BitConverter.GetBytes(cflag).CopyTo(termios, 8);
			tcsetattr(handle, TCSANOW, termios);
			this.fd = handle;
		}

		public void Close()
		{
			close(this.fd);
			this.fd = -1;
		}

		/// <summary>
		/// Writes count bytes and returns how many were written; timeout -1 waits as long as it
		/// takes.
		/// </summary>
		public int WriteBinary(byte[] buffer, int count, int timeout)
		{
			int written = 0;
			while (written < count)
			{
				byte[] rest = new byte[count - written];
				Array.Copy(buffer, written, rest, 0, rest.Length);
				long result = (long)write(this.fd, rest, (IntPtr)rest.Length);
				if (result <= 0)
				{
					break;
				}
				written += (int)result;
			}
			return written;
		}

		/// <summary>
		/// Reads all the bytes waiting, none when none are.
		/// </summary>
		public byte[] ReadBinary()
		{
			byte[] buffer = new byte[this.BytesUsedRQ];
			if (buffer.Length == 0)
			{
				return buffer;
			}
			long result = (long)read(this.fd, buffer, (IntPtr)buffer.Length);
			byte[] data = new byte[Math.Max(result, 0)];
			Array.Copy(buffer, data, data.Length);
			return data;
		}

		public int Write(string text, int count, int timeout)
		{
			return this.WriteBinary(Encoding.ASCII.GetBytes(text), count, timeout);
		}

		public string Read()
		{
			return Encoding.ASCII.GetString(this.ReadBinary());
		}
		#endregion

		#region Helpers
		private int Query(uint request)
		{
			int value = 0;
			ioctl(this.fd, (UIntPtr)request, ref value);
			return value;
		}

		private void SetLine(int line, bool on)
		{
			if (this.IsOpen)
			{
				ioctl(this.fd, (UIntPtr)(on ? TIOCMBIS : TIOCMBIC), ref line);
			}
		}

		/// <summary>
		/// The termios speed code of a baud rate.
		/// </summary>
		private static uint Speed(int baudRate)
		{
			switch (baudRate)
			{
				case 1200: return 9;
				case 2400: return 11;
				case 4800: return 12;
				case 19200: return 14;
				case 38400: return 15;
				case 57600: return 0x1001;
				case 115200: return 0x1002;
				// 9600 and any other rate
				default: return 13;
			}
		}
		#endregion
	}
}
