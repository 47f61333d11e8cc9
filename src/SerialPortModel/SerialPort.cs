using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using TuffFirmwareUpgrade.Strings;
using DevExpress.XtraEditors;

namespace TuffFirmwareUpgrade.SerialPortModel
{
	/// <summary>
	/// Provides interface to access a serial port.
	/// </summary>
	public class SerialPort
	{
		private SciCom.PortController port = new SciCom.PortController();
		private String portName;
		/// <summary>
		/// Starts true, so a new instance reports "Y" before AutoDetectUsb is ever set.
		/// </summary>
		protected Boolean autoDetectUsb = true;
		/// <summary>
		/// Defaults to true, which suppresses the USB-not-found message box in the AutoDetectUsb
		/// setter.
		/// </summary>
		public Boolean hideWarnings = true;
		/// <summary>
		/// Guards portName, autoDetectUsb and the building of SystemPorts. The port settings, reads
		/// and writes do not take it.
		/// </summary>
		private Object locker = new Object();

		public Boolean infraRed;
		/// <summary>
		/// Counts successful Open calls not yet matched by Close, and the port closes only when it
		/// returns to zero. Example: Open, Open, Close leaves the port open with a count of 1.
		/// </summary>
		private int openCount;

		#region Initialization

		/// <summary>
		/// Constructor -- Uses default port settings supplied.
		/// </summary>
		public SerialPort()
		{
		}

		#endregion

		#region Port Configuration

		private EBaudRate  baudRate;
		/// <summary>
		/// Baud rate for the serial port.
		/// </summary>
		public EBaudRate BaudRate
		{
			// Only values with a case here reach the port. Any other value is stored but leaves
			// the port setting unchanged.
			set
			{
				this.baudRate = value;
				switch (this.baudRate)
				{
					case EBaudRate.BAUD_9600:	this.port.BaudRate = 9600;		break;
				}
			}

			get { return this.baudRate; }
		}

		private EParity  parity;
		/// <summary>
		/// Parity bit for the serial port.
		/// </summary>
		public EParity Parity
		{
			set
			{
				this.parity = value;
				switch (this.parity)
				{
					case EParity.PARITY_NONE:	this.port.Parity = SciCom.PortController.ParityValue.PARITY_NONE;	break;
				}
			}

			get { return this.parity; }
		}

		private EDataBits  dataBits;
		/// <summary>
		/// Data bits for the serial port.
		/// </summary>
		public EDataBits DataBits
		{
			set
			{
				this.dataBits = value;
				switch (this.dataBits)
				{
					case EDataBits.DATABITS_8:	this.port.DataBits = 8;				break;
				}
			}

			get { return this.dataBits; }
		}

		private EStopBits  stopBits;
		/// <summary>
		/// Stop bits for the serial port.
		/// </summary>
		public EStopBits StopBits
		{
			set
			{
				this.stopBits = value;
				switch (this.stopBits)
				{
					case EStopBits.STOPBITS_2:	this.port.StopBits = SciCom.PortController.StopBitsValue.STOPBITS_2;	break;
				}
			}

			get { return this.stopBits; }
		}

		/// <summary>
		/// List of COM ports that are installed on this machine.
		/// </summary>
		public StringCollection SystemPorts
		{
			get
			{
				lock (this.locker)
				{
					StringCollection ports = new StringCollection();

					try
					{
						string[] stringArray = System.IO.Ports.SerialPort.GetPortNames();
						if (stringArray != null)
						{
							ports.AddRange(stringArray);
						}
						//strip off any extra crap
						if (ports != null)
						{
							for (int x = 0; x < ports.Count; x++)
							{
								string port = ports[x];
								// Trims trailing non-digit characters, so "COM3x" becomes "COM3".
								// A name with no digits ends up empty.
								while (port.Length > 0)
								{
									char lastChar = port[port.Length-1];
									if (Char.IsDigit(lastChar))
									{
										break;
									}
									port = port.Substring(0, port.Length-1);
								}
								ports[x] = port;
							}
							//filter dups from list
							StringCollection tmpPorts = new StringCollection();
							// Runs after trimming, so names that differed only in trailing
							// characters collapse to one entry.
							foreach ( string port in ports)
							{
								if ( !tmpPorts.Contains(port) )
								{
									tmpPorts.Add(port);
								}
							}
							ports = tmpPorts;
						}
					}
					catch(Exception)
					{
						// Any failure yields an empty list instead of an exception.
						ports = new StringCollection();
					}
					//sort (if we have to tell the text edit to sort, it does not handle it correctly, must use our own comparer)
					ArrayList.Adapter(ports).Sort(SerialPort.ComSortAscendingComparer());
					return ports;
				}
			}
		}

		//i=0 would be COM1, i=1 would be COM2, etc
		public static System.Collections.IComparer ComSortAscendingComparer()
		{
			return new ComSortAscendingHelper();
		}

		private class ComSortAscendingHelper : System.Collections.IComparer
		{

			/// <summary>
			/// Orders by the number after the first three characters, so COM2 sorts before COM10,
			/// unlike a plain string sort. A name shorter than four characters, or one whose tail
			/// does not parse as an integer, sorts ahead of the other argument.
			/// </summary>
			int IComparer.Compare(Object a, Object b)
			{
				string topComString = (string)a;
				string bottomComString = (string)b;
				if ( topComString.Length < 4 )
				{
					return -1;
				}
				if ( bottomComString.Length < 4 )
				{
					return 1;
				}
				int top;
				try
				{
					top = Int32.Parse(topComString.Substring(3));
				}
				catch(Exception)
				{
					return -1;
				}
				int bottom;
				try
				{
					bottom = Int32.Parse(bottomComString.Substring(3));
				}
				catch(Exception)
				{
					return 1;
				}
				if ( top < bottom )
				{
					return -1;
				}
				if ( top > bottom )
				{
					return 1;
				}
				return 0;
			}
		}

		/// <summary>
		/// The RS-232 Communication Settings Comprising of Port Name and AutoDetect Status
		/// </summary>
		public string [] CommunicationSettings
		{
			get
			{
				// Index 0 holds the port name, and index 1 holds "Y" or "N" for auto-detect.
				string [] settings = new string[2];
				settings[0] = this.PortName;
				settings[1] = this.AutoDetectUsb;
				return settings;
			}
			set
			{
				// The port name is applied before AutoDetectUsb. A "Y" that finds an adapter
				// therefore replaces the name just set. The array needs at least two elements.
				if (value[0] != this.PortName)
				{
					this.PortName = value[0];
				}
				AutoDetectUsb = value[1];
			}
		}

		/// <summary>
		/// Name of the serial port.
		/// </summary>
		public String PortName
		{
			set { lock (this.locker) { this.portName = value; } }

			get { lock (this.locker) { return this.portName; } }
		}

		/// <summary>
		/// Enable Xon/Xoff flow control on serial port.
		/// </summary>
		public bool XonXoff
		{
			set { this.port.XonXoff = value; }

			get { return this.port.XonXoff; }
		}

		/// <summary>
		/// Enable DtrDsr flow control on serial port.
		/// </summary>
		public bool DtrDsr
		{
			set { this.port.DtrDsr = value; }

			get { return this.port.DtrDsr; }
		}

		/// <summary>
		/// Enable RtsCts flow control on serial port.
		/// </summary>
		public bool RtsCts
		{
			set { this.port.RtsCts = value; }

			get { return this.port.RtsCts; }
		}

		/// <summary>
		/// Set state of DTR control signal.  If false, signal is Marking (High voltage).
		/// </summary>
		public bool Dtr
		{
			set { this.port.Dtr = value; }

			get { return this.port.Dtr; }
		}

		/// <summary>
		/// Set state of RTS control signal.  If false, signal is Marking (High voltage).
		/// </summary>
		public bool Rts
		{
			set { this.port.Rts = value; }

			get { return this.port.Rts; }
		}

		/// <summary>
		/// Number of bytes in the receive queue.
		/// </summary>
		public int BytesUsedRQ
		{
			get { return this.port.BytesUsedRQ; }
		}

		/// <summary>
		/// Number of bytes in the transmit queue still to be transmitted.  (Only valid that last transmit has completed.)
		/// </summary>
		public int BytesUsedTQ
		{
			get { return this.port.BytesUsedTQ; }
		}

		#endregion

		#region Operations

		/// <summary>
		/// Open the serial port.
		/// </summary>
		/// <returns>True if the call succeeded in opening the port or the port was already opened; false on any failure</returns>
		public Boolean Open()
		{
			Boolean result = true;

			try
			{
				if (this.port.IsOpen)
				{
					// A nested Open only bumps the count and keeps any queued data. The queues are
					// cleared only on the call that actually opens the port.
					this.openCount ++;
					return true;
				}

				this.port.Open(this.portName);

                if (this.infraRed)
                {
                	// The queues are cleared after this wait, so bytes that arrive during the 250
                	// ms are discarded.
                	System.Threading.Thread.Sleep(250);
				}

				// An open that leaves the port closed without an exception is a failure too.
				result = this.port.IsOpen;
				if (this.port.IsOpen)
				{
					this.openCount ++;
					this.port.ClearTQ();
					this.port.ClearRQ();
				}
			}
			catch (Exception)
			{
				// Reached only when an exception escapes, and the count is left unchanged then.
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Closes the serial port.
		/// </summary>
		public void Close()
		{
			try
			{
				//always decrement open count
				this.openCount --;
				//if we are not balanced, we are mixing modes between auto and manual.  we cannot do that
				if (this.openCount < 0)
				{
					// An unmatched Close drives the count below zero. This throw is caught below,
					// which resets the count to zero and does not close the port.
					throw new OpenCloseSyncException();
				}
				//refcount zero means OK to close
				if (openCount == 0)
				{
					if (this.port.IsOpen)
					{
						this.port.Close();
					}
				}
			}
			catch (Exception)
			{
				//move on
				this.openCount = 0;
			}
		}

		public class OpenCloseSyncException : System.SystemException
		{
			
			/// <summary>
			/// Read from the resources when the exception is created, so it uses the culture in
			/// effect at that moment. Message and ToString both return only this text.
			/// </summary>
			String newMessage = SRGeneral.OpenCloseSyncException;

			public OpenCloseSyncException()
			{
			}
			public override string Message
			{
				get
				{
					return this.newMessage;
				}
			}
			public override string ToString()
			{
				return this.newMessage;
			}
		}

		/// <summary>
		/// Writes a set number of bytes.
		/// </summary>
		/// <param name="bytesToSend">Array containing the bytes to be written to the serial port.</param>
		/// <returns>true if the write was successful</returns>
		public bool WriteBinary(byte[] bytesToSend)
		{
			bool success = false;

			if (this.port.IsOpen)
			{
				// Succeeds only when the controller reports every byte written. A closed port
				// returns false without touching the array.
				int returnVal = this.port.WriteBinary(bytesToSend, bytesToSend.Length, -1);

				if (returnVal == bytesToSend.Length)
				{
					success = true;
				}
			}

			return success;
		}

		/// <summary>
		/// Writes a set number of bytes.
		/// </summary>
		/// <param name="bytesToSend">Array containing the bytes to be written to the serial port.</param>
		/// <param name="numberToSend">Number of bytes from array to be written to the serial port.</param>
		/// <returns>true if the write was successful</returns>
		public bool WriteBinary(byte[] bytesToSend, int numberToSend)
		{
			bool success = false;

			if (this.port.IsOpen)
			{
				int returnVal = this.port.WriteBinary(bytesToSend, numberToSend, -1);

				if (returnVal == numberToSend)
				{
					success = true;
				}
			}

			return success;
		}

		/// <summary>
		/// Reads a string from the port.
		/// </summary>
		/// <returns>An array of bytes that was read.</returns>
		public Byte[] ReadBinary()
		{
			Byte[] bytesRead = null;

			// Returns null, not an empty array, when the port is closed or nothing is queued.
			if (this.port.IsOpen && this.port.BytesUsedRQ > 0)
			{
				bytesRead = this.port.ReadBinary();
			}

			return bytesRead;
		}

		/// <summary>
		/// Writes a set number of bytes.
		/// </summary>
		/// <param name="textToSend">String to write to the serial port.</param>
		/// <returns>true if the write was successful</returns>
		public Boolean WriteString(String textToSend)
		{
			Boolean success = false;

			if (this.port.IsOpen)
			{
				int returnVal = this.port.Write(textToSend, textToSend.Length, -1);

				if (returnVal == textToSend.Length)
				{
					success = true;
				}
			}

			return success;
		}

		/// <summary>
		/// Reads a string from the port.
		/// </summary>
		/// <returns>The string that was read.</returns>
		public String ReadString()
		{
			String textRead = null;

			if (this.port.IsOpen && this.port.BytesUsedRQ > 0)
			{
				textRead = this.port.Read();
			}

			return textRead;
		}

		#endregion

		#region AutoDetect

		public string AutoDetectUsb
		{
			get
			{
				lock (this.locker)
				{
					if (this.autoDetectUsb)
					{
						return "Y";
					}
					else
					{
						return "N";
					}
				}
			}
			set
			{
				lock (this.locker)
				{
					Boolean outcome = true;
					// A null value, an empty value, or any value other than "Y" and "N" leaves
					// auto-detect on.
					if (value != null)
					{
						if( value.Length >= 1)
						{
							if (value == "Y")
							{
								outcome = true;
								String port = LocateUSBInterface();
								if (port != null)
								{
									// PortName takes the same lock. Monitor locks are reentrant on
									// one thread, so this does not deadlock.
									PortName = port;
								}
								else
								{
									// When no adapter is found, the previous port name stays in
									// place.
									if (!this.hideWarnings)
									{
										XtraMessageBox.Show
										(
											SRGeneral.USBNotFound,
											Application.ProductName + " - " + SRGeneral.Error,
											MessageBoxButtons.OK,
											MessageBoxIcon.Hand
										);
									}
								}
							}
							else
							{
								if  (value == "N")
								{
									outcome = false;
								}
							}
						}
					}

					this.autoDetectUsb = outcome;
				}
			}
		}

		/// <summary>
		/// Attempt to locate an output the FTDI (USB) interface that is connected.  Returns a exact match to
		/// the correct keyword string piped in from an OS Query.  Null Returned is a sign of no adapter
		/// or the adapter currently has it's IR Interface being powered.
		/// </summary>
		/// <returns>
		/// The detected device installed in to the bus running the IR External to the common USB.
		/// </returns>
		public string LocateUSBInterface()
		{
			//assume we fail
			string deviceName = null;
			
			//query the OS to see if we have a proper Device & Interface found where it is expected.
			RegistryKey usbPnp1Key = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Enum\USB\Vid_0403&Pid_6001");
			// Checks every instance under this device key. A later match overwrites an earlier
			// one, so the last matching instance wins. Returns null when the key is absent or when
			// no instance yields a port that GetPortNames also lists.
			if (usbPnp1Key != null)
			{
				//get list of instances of USB installed
				string[] subKeys1 = usbPnp1Key.GetSubKeyNames();
				// Closed right after reading the names, because each instance is reopened by its
				// full path below.
				usbPnp1Key.Close();
				foreach (string instance1 in subKeys1)
				{
					//derived from sample data after boot up
					//HKLM\SYSTEM\CurrentControlSet\Enum\USB\Vid_0403&Pid_6001\39121B
					usbPnp1Key = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Enum\USB\Vid_0403&Pid_6001\" + instance1);
					//discover which interface we are talking to
					string locationInfo = usbPnp1Key.GetValue("LocationInformation") as string;
					if (locationInfo != null)
					{
						//well known string                  Port_#    0002      .Hub_#    0001
						//REGEX parse "IR Interface (193200B)" Port_#(\d{4})\.Hub_#(\d{4})$   
						Match locationMatch = Regex.Match(locationInfo,@"Port_#([0-9]{1,4})\.Hub_#([0-9]{1,4})$",RegexOptions.IgnoreCase);
						// Accepts either the literal location string or one ending in
						// Port_#n.Hub_#n, where each n is one to four digits, for example
						// "Port_#0002.Hub_#0001". The $ anchors the match to the end of the
						// string.
						if ((locationInfo == "IR Interface (193200B)") || locationMatch.Success)
						{
							//get the port name
							RegistryKey usbPnp2Key = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Enum\FTDIBUS");
							if (usbPnp2Key != null)
							{
								//find our instance
								string[] subKeys2 = usbPnp2Key.GetSubKeyNames();
								usbPnp2Key.Close();
								string instanceInQuestion = "VID_0403+PID_6001+" + instance1;
								foreach (string instance2 in subKeys2)
								{
									// This is a prefix match, so the FTDIBUS key may carry a
									// suffix after the instance, such as "+A".
									if (instance2.StartsWith(instanceInQuestion))
									{
										//HKLM\SYSTEM\CurrentControlSet\Enum\FTDIBUS\VID_0403+PID_6001+39121B+A\0000\Device Parameters
										usbPnp2Key = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Enum\FTDIBUS\" + instance2 + @"\0000\Device Parameters");
										if (usbPnp2Key != null)
										{
											string portName = usbPnp2Key.GetValue("PortName") as string;
											if (portName != null)
											{
												//verify our value is present in otherwise present physical adapters
												List<string> portNames = new List<string>(System.IO.Ports.SerialPort.GetPortNames());
												// Rejects a port name that the registry remembers
												// but the system does not currently list.
												if (portNames.Contains(portName))
												{
													deviceName = portName;
												}
											}
											usbPnp2Key.Close();
										}
									}
								}
							}
						}
					}
					usbPnp1Key.Close();
				}
			}
			return deviceName;
		}
		#endregion

		#region Enumerations

		/// <summary>
		/// Baud rate values for the serial port.
		/// </summary>
		public enum EBaudRate
		{
			BAUD_9600
		}

		/// <summary>
		/// Data bit values for the serial port.
		/// </summary>
		public enum EDataBits
		{
			DATABITS_8
		}

		/// <summary>
		/// Parity bit values for the serial port.
		/// </summary>
		public enum EParity
		{
			PARITY_NONE
		}

		/// <summary>
		/// Stop bit values for the serial port.
		/// </summary>
		public enum EStopBits
		{
			STOPBITS_2
		}

		#endregion
	}
}
