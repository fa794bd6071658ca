/*
 * Starts the device's Python script on a fresh temporary current folder and shares it, as an xunit
 * collection fixture, with every test class marked "device". The assembly attribute turns off
 * parallel runs, because all tests use this one process, one current folder and the same files.
 * Tests set the tables the device holds by rebuilding its zip from Table and Row strings. Service
 * gives a SOAP client on the same host. Stop and Start can be paired to silence the device and
 * bring it back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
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
		/// <summary>
		/// Used for the script's --host, the SOAP URL and the address typed into the form; the
		/// default is loopback.
		/// </summary>
		public static readonly string Host = Environment.GetEnvironmentVariable("RDE_DEVICE_HOST") ?? "127.0.0.1";
		public string Folder;
		private Process process;

		public Device()
		{
			// Relative file names the program or tests use land in this new random folder.
			Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName);
			Start();
		}

		public void Start()
		{
			// Walks up from the test binaries to the folder that holds RdePocket.csproj; if none
			// does, root becomes null and Path.Combine throws.
			string root = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(root, "RdePocket.csproj"))) root = Path.GetDirectoryName(root);
			ProcessStartInfo info = new ProcessStartInfo("/usr/bin/python3", Path.Combine(root, "stubs/device/device.py") + " --host " + Host);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			process = Process.Start(info);
			// Blocks until the script prints its first line, which must begin "folder: "; the rest
			// is the device's folder.
			Folder = process.StandardOutput.ReadLine().Substring("folder: ".Length);
		}

		// The tables saved on the device, none when null
		public void Tables(string tables)
		{
			string zip = Path.Combine(Folder, "wwwroot/rdt/rdt.zip");
			// ZipArchiveMode.Create needs a new file, so the old zip goes first; null leaves the
			// device with no zip at all.
			File.Delete(zip);
			if (tables == null) return;
			using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
			using (StreamWriter writer = new StreamWriter(archive.CreateEntry("rdt.xml").Open()))
			{
				writer.Write("<definitions>" + tables + "</definitions>");
			}
		}

		public static string Table(string name, string rows)
		{
			return "<table><column name=\"name\" type=\"name\"/><column name=\"address\" type=\"address\"/><column name=\"type\" type=\"type\"/>"
				+ "<column name=\"value\" type=\"value\"/><name>" + name + "</name><rate>1000</rate>" + rows + "<data/></table>";
		}

		public static string Row(string name, string address, string type)
		{
			return "<data><name>" + name + "</name><address>" + address + "</address><type>" + type + "</type></data>";
		}

		// The device's SOAP service, as the program reaches it
		public static com.dorvarix.rdepocket.SymbolicXmlDa.SymbolicXmlDa Service()
		{
			com.dorvarix.rdepocket.SymbolicXmlDa.SymbolicXmlDa service = new com.dorvarix.rdepocket.SymbolicXmlDa.SymbolicXmlDa();
			service.Url = "http://" + Host + "/ws/SymbolicXmlDa";
			return service;
		}

		public void Stop()
		{
			process.Kill();
			process.WaitForExit();
			// Removes the parent of the reported folder; a later Start gets a new folder.
			Directory.Delete(Path.GetDirectoryName(Folder), true);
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
