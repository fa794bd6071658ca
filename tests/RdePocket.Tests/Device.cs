using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using com.dorvarix.rdepocket;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RdePocket.Tests
{
	// The device stand-in (stubs/device) on a copy of its folder, and a working folder for the program's files
	public class Device : IDisposable
	{
		public static readonly string Host = Environment.GetEnvironmentVariable("RDE_DEVICE_HOST") ?? "127.0.0.1";
		public string Folder;
		private Process process;

		public Device()
		{
			Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName);
			Start();
		}

		public void Start()
		{
			string root = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(root, "RdePocket.csproj"))) root = Path.GetDirectoryName(root);
			ProcessStartInfo info = new ProcessStartInfo("/usr/bin/python3", Path.Combine(root, "stubs/device/device.py") + " --host " + Host);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			process = Process.Start(info);
			Folder = process.StandardOutput.ReadLine().Substring("folder: ".Length);
		}

		public void Stop()
		{
			process.Kill();
			process.WaitForExit();
		}

		public void Dispose()
		{
			Stop();
		}
	}

	[CollectionDefinition("device")]
	public class DeviceCollection : ICollectionFixture<Device>
	{
	}
}
