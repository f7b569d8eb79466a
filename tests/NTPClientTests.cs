/*
 * Runs NTPClient against a one-shot fake time server on loopback and checks what Connect stores in
 * SyncState, or what TimeSync.exe prints; Serve binds its socket before returning, so it must
 * start before the client sends.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using TimeSync;
using Xunit;

/// <summary>
/// These tests bind UDP 127.0.0.1:123 one at a time; no other time server may run meanwhile.
/// </summary>
[Collection("port 123")]
public class NTPClientTests
{
	static readonly DateTime Time = new DateTime(2030, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Answers one request with length bytes: header and stratum, then Time as receive and transmit timestamps.
	/// </summary>
	static Task Serve(byte header, byte stratum, int length = 48)
	{
		UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 123));
		server.Client.ReceiveTimeout = 30000;
		return Task.Run(() =>
		{
			using (server)
			{
				IPEndPoint client = null;
				server.Receive(ref client);
				byte[] reply = new byte[48];
				reply[0] = header;
				reply[1] = stratum;
				// Array.Reverse puts the BitConverter bytes in network order on a little-endian
				// machine; the fraction bytes stay zero.
				byte[] seconds = BitConverter.GetBytes((uint)(Time - new DateTime(1900, 1, 1)).TotalSeconds);
				Array.Reverse(seconds);
				seconds.CopyTo(reply, 32);
				seconds.CopyTo(reply, 40);
				server.Send(reply, length, client);
			}
		});
	}

	/// <summary>
	/// 0xE4 is 11100100: leap 3 is Alarm, mode 4 is Server and stratum 2 is SecondaryReference;
	/// 0x00 gives mode 0, so Unknown, and stratum 16 is above 15, so Reserved.
	/// </summary>
	[Theory]
	[InlineData(0xE4, 2, _LeapIndicator.Alarm, _Mode.Server, _Stratum.SecondaryReference)]
	[InlineData(0x00, 16, _LeapIndicator.NoWarning, _Mode.Unknown, _Stratum.Reserved)]
	public async Task ConnectRecordsTheReplyAndSetsTheClock(byte header, byte stratum, _LeapIndicator leap, _Mode mode, _Stratum expected)
	{
		Task served = Serve(header, stratum);
		new NTPClient("127.0.0.1").Connect(true);
		await served;
		// Both server timestamps equal Time, so Connect yields Time plus half the round trip,
		// which is well inside a second for a loopback exchange.
		Assert.InRange(SyncState.Timestamp, Time.AddSeconds(-1), Time.AddSeconds(1));
		Assert.Equal(leap, SyncState.Leap);
		Assert.Equal(mode, SyncState.Mode);
		Assert.Equal(expected, SyncState.Stratum);
	}

	[Fact]
	public async Task ConnectThrowsWithoutAFullAnswer()
	{
		// Nothing answers on port 123 yet, so either a socket error or the receive timeout passes.
		Assert.ThrowsAny<Exception>(() => new NTPClient("127.0.0.1").Connect(false));
		Task served = Serve(0xE4, 2, 47);
		Assert.Throws<InvalidOperationException>(() => new NTPClient("127.0.0.1").Connect(false));
		await served;
	}

	[Fact]
	public async Task ConsoleModeSetsTheClockFromTheFirstServer()
	{
		string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TimeSync.exe");
		ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" Console")
		{
			WorkingDirectory = Path.GetTempPath(),
			UseShellExecute = false,
			RedirectStandardInput = true,
			RedirectStandardOutput = true
		};
		Task served = Serve(0xE4, 2);
		using (Process process = Process.Start(start))
		{
			process.StandardInput.Close();
			// Reading the output to its end before WaitForExit keeps a full pipe from blocking the
			// child process.
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			await served;
			Assert.Contains("Console", output);
			Assert.Contains("SetSystemTime 2030-01-01 00:00:00", output);
		}
	}
}
