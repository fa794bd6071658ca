/*
 * Transfers text or streams over FTP, and Open must come first: it connects the control socket and
 * logs in, sending PASS only when USER gets a 3xx reply. Each transfer then sets the type, asks
 * for passive mode, connects a data socket to the port in the reply, sends RETR or STOR, expects a
 * 1xx reply, moves the bytes, closes the data socket and waits for the final 2xx. The reply field
 * holds the last reply line, which openData parses and expect puts in its IOException.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace com.dorvarix.rdepocket
{
	/// <summary>
	/// FTP client: one control connection, a data connection for each transfer,
	/// opened in passive mode.
	/// </summary>
	public class FTPConnection
	{
		private TcpClient control;
		private StreamReader reader;
		private System.String host;
		private System.String reply; // Last reply line of the server

		public void Open(System.String aHost, int aPort, System.String aUser, System.String aPassword, FTPMode aMode)
		{
			host = aHost;
			control = new TcpClient(aHost, aPort);
			reader = new StreamReader(control.GetStream(), Encoding.ASCII);
			expect(readReply(), 2);
			int code = command("USER " + aUser);
			if (code / 100 == 3)
			{
				code = command("PASS " + aPassword);
			}
			expect(code, 2);
		}

		private int readReply()
		{
			// Lines of a multi-line reply, such as "230-Welcome", are skipped; only a line like
			// "230 Logged in", with a digit first and a space fourth, ends the reply.
			do
			{
				reply = reader.ReadLine();
				if (reply == null)
				{
					throw new IOException("FTP connection closed");
				}
			}
			while (reply.Length < 4 || reply[3] != ' ' || !Char.IsDigit(reply[0]));
			return int.Parse(reply.Substring(0, 3));
		}

		private int command(System.String aCommand)
		{
			byte[] line = Encoding.ASCII.GetBytes(aCommand + "\r\n");
			control.GetStream().Write(line, 0, line.Length);
			return readReply();
		}

		// A reply of another class than aClass (1 preliminary, 2 completed, 3 intermediate) is an error
		private void expect(int aCode, int aClass)
		{
			if (aCode / 100 != aClass)
			{
				throw new IOException(reply);
			}
		}

		private TcpClient openData(FTPFileTransferType aType, System.String aCommand)
		{
			expect(command(aType == FTPFileTransferType.ASCII ? "TYPE A" : "TYPE I"), 2);
			expect(command("PASV"), 2);
			// 227 Entering Passive Mode (h1,h2,h3,h4,p1,p2)
			System.String[] fields = reply.Substring(reply.IndexOf('(') + 1).Split(',', ')');
			// Only the last two numbers give the port, e.g. "(h1,h2,h3,h4,19,137)" gives
			// 19*256+137 = 4001; the host is the one given to Open.
			TcpClient data = new TcpClient(host, int.Parse(fields[4]) * 256 + int.Parse(fields[5]));
			expect(command(aCommand), 1);
			return data;
		}

		public System.String GetString(System.String aFile)
		{
			TcpClient data = openData(FTPFileTransferType.ASCII, "RETR " + aFile);
			System.String text = new StreamReader(data.GetStream(), Encoding.ASCII).ReadToEnd();
			data.Close();
			expect(readReply(), 2);
			return text;
		}

		public void SendString(System.String aText, System.String aFile)
		{
			SendStream(new MemoryStream(Encoding.ASCII.GetBytes(aText)), aFile, FTPFileTransferType.ASCII);
		}

		public void SendStream(Stream aStream, System.String aFile, FTPFileTransferType aType)
		{
			TcpClient data = openData(aType, "STOR " + aFile);
			aStream.CopyTo(data.GetStream());
			data.Close();
			expect(readReply(), 2);
		}

		public void Close()
		{
			try
			{
				command("QUIT");
			}
			finally
			{
				control.Close();
			}
		}
	}
}
