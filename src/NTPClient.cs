using System;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TimeSync
{
	/// <summary>
	/// SNTP client (RFC 4330): asks one time server for the time and sets the computer's clock from it.
	/// </summary>
	internal class NTPClient
	{
		/// <summary>
		/// NTP timestamps count seconds from 1900-01-01 UTC.
		/// </summary>
		static readonly DateTime Epoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		readonly string TimeServer;

		/// <summary>
		/// The Windows SYSTEMTIME that SetSystemTime takes, in UTC.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		struct SYSTEMTIME
		{
			public ushort wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
		}

		[DllImport("kernel32.dll", SetLastError = true)]
		[MethodImpl(MethodImplOptions.NoInlining)]
		static extern bool SetSystemTime(ref SYSTEMTIME time);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public NTPClient(string host)
		{
			TimeServer = host;
		}

		/// <summary>
		/// Asks the server for the time and records its reply in SyncState; sets the clock when
		/// UpdateSystemTime is true. Throws when the server can't be reached or answers short.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Connect(bool UpdateSystemTime)
		{
			byte[] data = new byte[48];
			data[0] = 0x1B;    // leap 0, version 3, mode 3 (Client)
			DateTime sent, received;
			using (UdpClient client = new UdpClient())
			{
				client.Client.ReceiveTimeout = 5000;
				client.Connect(TimeServer, 123);
				sent = DateTime.UtcNow;
				WriteTimestamp(data, 40, sent);
				client.Send(data, data.Length);
				IPEndPoint server = null;
				data = client.Receive(ref server);
				received = DateTime.UtcNow;
			}
			if (data.Length < 48)
				throw new InvalidOperationException("The time server's reply is shorter than 48 bytes.");

			int mode = data[0] & 7;
			SyncState.Leap = (_LeapIndicator)(data[0] >> 6);
			SyncState.Mode = mode >= 1 && mode <= 5 ? (_Mode)(mode - 1) : _Mode.Unknown;
			SyncState.Stratum = data[1] == 0 ? _Stratum.Unspecified : data[1] == 1 ? _Stratum.PrimaryReference
				: data[1] <= 15 ? _Stratum.SecondaryReference : _Stratum.Reserved;
			// offset = ((T2 - T1) + (T3 - T4)) / 2, from the server's receive and transmit timestamps
			long offset = ((ReadTimestamp(data, 32) - sent) + (ReadTimestamp(data, 40) - received)).Ticks / 2;
			SyncState.Timestamp = received.AddTicks(offset);

			if (UpdateSystemTime)
			{
				DateTime t = SyncState.Timestamp;
				SYSTEMTIME time = new SYSTEMTIME
				{
					wYear = (ushort)t.Year, wMonth = (ushort)t.Month, wDayOfWeek = (ushort)t.DayOfWeek, wDay = (ushort)t.Day,
					wHour = (ushort)t.Hour, wMinute = (ushort)t.Minute, wSecond = (ushort)t.Second, wMilliseconds = (ushort)t.Millisecond
				};
				if (!SetSystemTime(ref time))
					throw new Win32Exception(Marshal.GetLastWin32Error());
			}
		}

		/// <summary>
		/// Reads the 64-bit NTP timestamp (seconds, then 32 bits of fraction) at offset.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static DateTime ReadTimestamp(byte[] data, int offset)
		{
			ulong value = 0;
			for (int i = 0; i < 8; i++)
				value = value << 8 | data[offset + i];
			return Epoch.AddTicks((long)((value >> 32) * TimeSpan.TicksPerSecond + ((value & 0xFFFFFFFF) * TimeSpan.TicksPerSecond >> 32)));
		}

		/// <summary>
		/// Writes time as a 64-bit NTP timestamp at offset.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static void WriteTimestamp(byte[] data, int offset, DateTime time)
		{
			ulong ticks = (ulong)(time - Epoch).Ticks;
			ulong value = ticks / TimeSpan.TicksPerSecond << 32 | (ticks % TimeSpan.TicksPerSecond << 32) / TimeSpan.TicksPerSecond;
			for (int i = 7; i >= 0; i--, value >>= 8)
				data[offset + i] = (byte)value;
		}
	}
}
