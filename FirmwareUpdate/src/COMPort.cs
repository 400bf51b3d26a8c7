/*
 * Finds a particular serial device through WMI's Win32_SerialPort list, opens it at 115200 baud
 * and keeps reading it with chained asynchronous reads. Received bytes are decoded, split into
 * line pieces, raised through MessageReceivedEvent and logged through LogMessageEvent as
 * device-level messages. FindCOMPort is meant to be called repeatedly: it detects a lost or closed
 * port, disposes it, searches again and reopens. IsOpen, Name and SerialPort are shared by all of
 * these steps, and Dispose clears SerialPort at once while the old port is closed on another
 * thread.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Management;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

namespace FirmwareUpdate
{
	/// <summary>
	/// Carries one log entry to LogMessageEvent subscribers; Type separates application notices
	/// from text received from the device.
	/// </summary>
	public class LogMessageParameters
	{
		public string Message;
		public MessageType Type;
		public bool PrintTimestamp;
	}
	public class COMPort : IDisposable
	{
		public string Name { get; set; }
		public string Caption { get; set; }
		public string PNPDeviceID { get; set; }
		/// <summary>
		/// Kept apart from SerialPort.IsOpen so FindCOMPort can compare the two and notice a port
		/// that closed without this class closing it.
		/// </summary>
		public bool IsOpen { get; set; }
		public SerialPort SerialPort { get; set; }
		/// <summary>
		/// Last non-empty line piece, used to decide whether the next piece starts a new line and
		/// so gets a timestamp.
		/// </summary>
		private SerialMessage lastMessage;
		private void Port_ErrorReceived(object sender, System.IO.Ports.SerialErrorReceivedEventArgs e)
		{
		}
		public delegate void LogMessageDelegate(object sender, LogMessageParameters logMessageParameters);

		public event EventHandler<LogMessageParameters> LogMessageEvent;
		private void LogMessage(string msg, bool printTimestamp)
		{
			if (LogMessageEvent != null)
			{
				LogMessageEvent(this, new LogMessageParameters { Message = msg, Type = MessageType.ApplicationLevel, PrintTimestamp = printTimestamp });
			}
		}
		private void LogMessage(string msg)
		{
			LogMessage(msg, false);
		}
		private void LogDebugMessage(string msg, bool printTimestamp)
		{
			if (LogMessageEvent != null)
			{
				LogMessageEvent(this, new LogMessageParameters { Message = msg, Type = MessageType.DeviceLevel, PrintTimestamp = printTimestamp });
			}
		}
		private void LogDebugMessage(string msg)
		{
			LogDebugMessage(msg, false);
		}
		/// <summary>
		/// The timestamp is put into the text itself, so the forwarded entry always has
		/// PrintTimestamp false.
		/// </summary>
		public void LogDebugMessage(SerialMessage msg, bool printTimestamp)
		{
			if (printTimestamp)
			{
				LogDebugMessage(string.Format("{0}: {1}", msg.Timestamp, msg.Message));
				return;
			}
			LogDebugMessage(msg.Message);
		}
		public delegate void MessageReceivedDelegate(object sender, SerialMessage message);
		public event EventHandler<SerialMessage> MessageReceivedEvent;

		/// <summary>
		/// Returns true only when a search ran and found a port. An open port that is still listed
		/// skips the search, so the result is false, and any exception also gives false.
		/// </summary>
		public bool FindCOMPort()
		{
			try
			{
				var serialPortNames = SerialPort.GetPortNames().Distinct().ToArray();

				// Lost connection: the port was opened, but WMI no longer lists the device.
				// Dispose clears SerialPort at once and closes the old port on another thread.
				if (IsOpen && SerialPort.IsOpen && !PortExists(Name))
				{
					LogDebugMessage("---Serial connection LOST---\r\n", true);
					IsOpen = false;
					Dispose();
				}
				// Also catches a port object whose Open failed. After the block above runs,
				// SerialPort is null, so this block does not dispose twice.
				if (SerialPort != null && !SerialPort.IsOpen)
				{
					if (IsOpen)
					{
						LogDebugMessage("---Serial connection LOST---\r\n", true);
					}
					IsOpen = false;
					Dispose();
				}
				if (string.IsNullOrEmpty(Name) || !IsOpen)
				{
					string foundPortName = "";
					string foundCaption = "";
					string foundPNPDeviceID = "";
					using (var searcher = new ManagementObjectSearcher("SELECT * FROM WIN32_SerialPort"))
					{
						var ports = searcher.Get().Cast<ManagementBaseObject>().ToList();
						foreach (var port in ports)
						{
							var caption = port["Caption"].ToString();
							// Null when GetPortNames does not list the WMI DeviceID.
							var deviceId = serialPortNames.Where(x => x.Equals(port["DeviceID"])).SingleOrDefault();
							var pnpDeviceId = port["PNPDeviceID"].ToString();

							// The first match wins. A PNP ID match with a null deviceId sets Name
							// to null, so no port is opened and false is returned.
							if ((deviceId != null && caption.StartsWith("FenveVia COM Port")) || (pnpDeviceId.Contains("PID_2442") || pnpDeviceId.Contains("PID_2111")))
							{
								foundPortName = deviceId;
								foundCaption = caption;
								foundPNPDeviceID = pnpDeviceId;
								break;
							}
						}
					}

					// Overwritten even when nothing matched, so a failed search clears Name,
					// Caption and PNPDeviceID.
					Name = foundPortName;
					Caption = foundCaption;
					PNPDeviceID = foundPNPDeviceID;

					if (!IsOpen && !string.IsNullOrEmpty(Name))
					{
						OpenCOMPort();
					}
					return !string.IsNullOrEmpty(foundPortName);
				}
			}
			catch (Exception ex)
			{
			}
			return false;
		}

		public void SendData(string data)
		{
			SerialPort.Write(data);
		}

		public void OpenCOMPort()
		{
			if (string.IsNullOrEmpty(Name))
			{
				LogMessage("Cannot open serial port. Not found.");
				return;
			}
			// A new SerialPort is made on each attempt and stored before Open, so a failed open
			// leaves a closed port that FindCOMPort's second check will dispose.
			if (!IsOpen || (SerialPort != null && !SerialPort.IsOpen))
			{
				SerialPort serialPort = new System.IO.Ports.SerialPort(Name, 115200);
				serialPort.DtrEnable = false;
				serialPort.RtsEnable = false;
				SerialPort = serialPort;
				serialPort.ErrorReceived += Port_ErrorReceived;
				if (serialPort.IsOpen)
				{
					serialPort.Close();
				}
				try
				{
					serialPort.Open();
					IsOpen = true;
					LogMessage(string.Format("Serial port {0} opened successfully!", Name));
					LogDebugMessage("---Serial connection OPENED---\r\n", true);
					// Start reading...
					ReadSerial(serialPort);
				}
				catch (Exception ex)
				{
					IsOpen = false;
					LogMessage(ex.Message);
				}
			}
		}
		/// <summary>
		/// Example: "abc\r\nde" becomes "abc\r\n" and "de". The last piece gets no line ending
		/// because it may continue in the next read. A trailing "\n" yields an empty last piece,
		/// which is skipped.
		/// </summary>
		private void ReceiveSerialData(byte[] received)
		{
			string input = Encoding.Default.GetString(received);
			var lines = new string[] { input };
			if ((input.IndexOf('\n') >= 0))
			{
				lines = input.Replace("\r\n", "\n").Split('\n');
			}
			for (int i = 0; i < lines.Length; i++)
			{
				SerialMessage serialMessage = new SerialMessage(lines[i] + (i == (lines.Length - 1) ? "" : "\r\n"));
				if (serialMessage.Message.Count() > 0)
				{
					if (MessageReceivedEvent != null)
					{
						MessageReceivedEvent(this, serialMessage);
					}
					// The first message counts as starting a line. Example: "de" followed by
					// "f\r\n" gives a timestamp on "de" only, since "de" has no line ending.
					var lastMessageNewline = true;
					if (lastMessage != null)
					{
						lastMessageNewline = (lastMessage.Message.EndsWith("\n") || lastMessage.Message.EndsWith("\r"));
					}
					lastMessage = serialMessage;
					bool printTimestamp = ((!string.IsNullOrEmpty(serialMessage.Message.Replace("\r", " ").Replace("\n", "").Trim()))) && lastMessageNewline;
					LogDebugMessage(serialMessage, printTimestamp);
				}
			}
		}
		public bool PortExists(string portname)
		{
			using (var searcher = new ManagementObjectSearcher("SELECT * FROM WIN32_SerialPort"))
			{
				var ports = searcher.Get().Cast<ManagementBaseObject>().ToList();
				return ports.Any(x => x["DeviceID"].ToString().Equals(portname, StringComparison.CurrentCultureIgnoreCase));
			}
		}
		/// <summary>
		/// Each completed read copies its bytes out before the next BeginRead starts, so the one
		/// 2048-byte buffer is never overwritten while in use. Errors are caught and reading goes
		/// on. The chain stops when kickoffRead finds the port closed. Both events fire on the
		/// thread that completes the read.
		/// </summary>
		public void ReadSerial(SerialPort port)
		{
			byte[] data = new byte[2048];
			Action kickoffRead = null;
			kickoffRead = delegate
			{
				if (port.IsOpen)
				{
					lastAsyncReadResult = port.BaseStream.BeginRead(data, 0, data.Length, delegate (IAsyncResult ar)
					{
						try
						{
							int actualLength = port.BaseStream.EndRead(ar);
							byte[] received = new byte[actualLength];
							Buffer.BlockCopy(data, 0, received, 0, actualLength);
							ReceiveSerialData(received);
						}
						catch (IOException ex)
						{
							ex.ToString();
						}
						catch (Exception ex)
						{
							ex.ToString();
						}
						kickoffRead();
					}, null);
				}
				else
				{
					return;
				}
			};
			kickoffRead();
		}

		private System.IAsyncResult lastAsyncReadResult = null;
		public void Dispose()
		{
			// Closing runs on a separate thread so the caller is not blocked, and the caller
			// returns before the port is released. That thread closes the port set now: one
			// opened after this call stays.
			Thread disposeThread = new Thread(_DisposeOfCOMPort);
			disposeThread.Start(SerialPort);
			SerialPort = null;
		}
		/// <summary>
		/// Closes the port if it is open and then disposes it; a null argument does nothing.
		/// </summary>
		public void _DisposeOfCOMPort(object port)
		{
			SerialPort serialPort = (SerialPort)port;
			try
			{
				if (serialPort != null)
				{
					if (serialPort.IsOpen)
					{
						try
						{
							serialPort.Close();
						}
						catch (Exception ex)
						{

						}
					}
					serialPort.Dispose();

					GC.Collect();
				}
			}
			catch (Exception ex)
			{

			}
		}
	}
}
