/*
 * Reads remote files over HTTP and writes them over FTP to the same host, optionally wrapping the
 * content in a single-entry zip archive. Most operations lock the instance, open a connection into
 * the ftp or httpStream field, do the transfer and close the connection in a finally block, so
 * those fields hold a connection only for the length of one call. The FTP credentials are static,
 * shared by every instance, and must be set through FtpLogin and FtpPassword before any FTP
 * operation. Failures are rethrown as IOException carrying only the original message.
 */
namespace com.dorvarix.rdepocket
{
	using System;
	using System.IO;
	using System.Text;
	using System.Net;
	using ICSharpCode.SharpZipLib;
	using ICSharpCode.SharpZipLib.Zip;
	using ICSharpCode.SharpZipLib.Checksum;
	
	public class FileManager
	{
		/// <summary>
		/// Shared by all instances; connectFtp refuses to connect while either value is null.
		/// </summary>
		private static System.String USER=null;
		private static System.String PASSWORD=null;
		private System.String host;
		private int port;
		private System.String fileName;
		private FTPConnection ftp;
		private System.IO.Stream httpStream;
		/// <summary>
		/// Downloads fileName over FTP as a string; the connection is closed even when the read
		/// fails.
		/// </summary>
		virtual public System.String FtpFile
		{
			get
			{
				System.String buf;
				lock(this)
				{
					try
					{
						connectFtp();
						buf = ftp.GetString(fileName);
					}
					catch(System.Exception e)
					{
						throw new System.IO.IOException(e.Message);
					}
					finally
					{
						disconnectFtp();
					}
				}
				return buf;
			}

		}
		
		/// <summary>
		/// Opens fileName over HTTP and wraps the response without closing it, so the caller owns
		/// the returned stream and, through it, the HTTP connection.
		/// </summary>
		private ZipInputStream ZipInputStream
		{
			get
			{
				ZipInputStream zipInputStream;
				lock(this)
				{
					try
					{
						connectHttp(fileName);
						zipInputStream = new ZipInputStream(httpStream);
					}
					catch(System.Exception e)
					{
						throw new System.IO.IOException(e.Message);
					}
				}
				return zipInputStream;
			}

		}
		public static System.String FtpLogin
		{
			set
			{
				USER = value;
			}
			
		}
		public static System.String FtpPassword
		{
			set
			{
				PASSWORD = value;
			}
			
		}
		
		public FileManager(System.String aHost, int aPort, System.String aFileName)
		{
			host = aHost;
			port = aPort;
			fileName = aFileName;
		}
		
		/// <summary>
		/// Uses localhost on port 80 for HTTP; FTP calls go to port 21 of the same host.
		/// </summary>
		public FileManager(System.String aFileName)
		{
			host = "localhost";
			port = 80;
			fileName = aFileName;
		}
		
		virtual public void  putAsciiFile(System.String buffer)
		{
			lock(this)
			{
				try
				{
					connectFtp();
					ftp.SendString(buffer,fileName);
				}
				catch(System.Exception e)
				{
					throw new System.IO.IOException(e.Message);
				}
				finally
				{
					disconnectFtp();
				}
			}
		}
		
		virtual public System.String getAsciiFile()
		{
			System.String res;
			
			lock(this)
			{
				try
				{
					connectHttp(fileName);
					res = new StreamReader(httpStream, Encoding.ASCII).ReadToEnd();
				}
				finally
				{
					disconnectHttp();
				}
			}
			return res;
		}
		
		/// <summary>
		/// Leaves the HTTP response stream open and stored in httpStream, so the caller must close
		/// the returned stream.
		/// </summary>
		virtual public System.IO.Stream getStream()
		{
			connectHttp(fileName);
			return httpStream;
		}
		
		/// <summary>
		/// Builds the archive fully in memory first. The entry's size and CRC-32 are set before it
		/// is written, and Finish writes the archive's closing records. The stream is then rewound
		/// to 0 so the upload starts at its first byte, and the result is sent as fileName in
		/// binary mode.
		/// </summary>
		virtual public void  putZipEntry(System.String aZipEntry, System.Text.StringBuilder content)
		{
			lock(this)
			{
				ZipOutputStream zipOutputStream = null;
				MemoryStream memStream = null;
				Crc32 crc = new Crc32();

				try
				{
					memStream = new MemoryStream();
					zipOutputStream = new ZipOutputStream(memStream);

					ZipEntry tag = new ZipEntry(aZipEntry);
					tag.DateTime = System.DateTime.Now;
					crc.Reset();
					byte[] buf = SupportClass.ToByteArray(content.ToString());
					crc.Update(buf);
					tag.Size = buf.Length;
					tag.Crc = crc.Value;
					zipOutputStream.PutNextEntry(tag);
					zipOutputStream.Write(buf,0,buf.Length);
					zipOutputStream.Flush();
					zipOutputStream.Finish();
					memStream.Seek(0,System.IO.SeekOrigin.Begin);

					connectFtp();
					ftp.SendStream(memStream ,fileName, FTPFileTransferType.Binary );
				}
				catch(System.Exception e)
				{
					throw new System.IO.IOException(e.Message);
				}
				finally
				{
					if (memStream != null) memStream.Close();
					if (zipOutputStream != null) zipOutputStream.Close();
					disconnectFtp();
				}
			}
		}
		
		/// <summary>
		/// Streams the archive over HTTP and returns the first entry whose name matches exactly as
		/// a MemoryStream, or null if none matches; the finally block closes the zip and HTTP
		/// streams on both paths.
		/// </summary>
		virtual public System.IO.Stream getZipEntry(System.String aZipEntry)
		{
			System.IO.Stream stream;
			lock(this)
			{
				ZipInputStream zipInputStream = null;

				try
				{
					connectHttp(fileName);
					zipInputStream = new ZipInputStream(httpStream);

					ZipEntry zipEntry;
					while ((zipEntry = zipInputStream.GetNextEntry()) != null)
					{
						if (zipEntry.Name.Equals(aZipEntry))
						{
							int size = (int)zipEntry.Size;

							// A size of -1 means the entry does not record its length, so reading
							// starts with an 8192-byte buffer.
							if (size == - 1)
							{
								size = 8192;
							}

							byte[] buffer = new byte[size];
							int offset = 0;
							int len = 0;

							// The buffer doubles after every read that returns data. For a
							// 100-byte entry the first read fills 100 bytes, size becomes 200 and
							// offset 100; the next read returns 0, so the stream covers 100 bytes.
							while ((len = zipInputStream.Read(buffer, offset, size - offset)) > 0)
							{
								size *= 2;

								byte[] biggerBuf = new byte[size];

								System.Array.Copy(buffer, 0, biggerBuf, 0, offset + len);

								buffer = biggerBuf;

								offset += len;
							}

							stream = new MemoryStream(buffer, 0, offset + len);
							return stream;
						}
					}
					stream = null;
				}
				finally
				{
					if (zipInputStream != null)
						zipInputStream.Close();
					disconnectHttp();
				}
			}
			return stream;
		}
		
		/// <summary>
		/// Opens a new passive-mode FTP session on port 21; on failure the partial connection is
		/// closed before the IOException is thrown.
		/// </summary>
		private void  connectFtp()
		{
			if (USER == null || PASSWORD == null)
			{
				throw new System.SystemException("ftp login and password not set");
			}

			try
			{
				ftp = new FTPConnection();
				ftp.Open(host  ,21 ,USER,PASSWORD,FTPMode.Passive );
			}
			catch(System.Exception e)
			{
				disconnectFtp();
				throw new System.IO.IOException(e.Message);
			}
		}
		
		/// <summary>
		/// Close errors are ignored and the field is always cleared, so this can run from a finally
		/// block after any failure.
		/// </summary>
		private void  disconnectFtp()
		{
			try
			{
				if (ftp != null)
				{
					ftp.Close();
				}
			}
			catch(System.Exception)
			{
			}
			ftp = null;
		}
		
		/// <summary>
		/// Adds a leading slash if one is missing, so a.zip is requested as /a.zip on host and
		/// port; both success and failure are reported through Form1.rde.message.
		/// </summary>
		private void connectHttp(System.String aFileName)
		{
			System.String fileName = aFileName;
			if (fileName[0] != '/')
				fileName = '/' + fileName;
			System.String url = "http://" + host + ":" + port + fileName;

			try
			{
				System.Net.HttpWebRequest request=(HttpWebRequest)HttpWebRequest.Create(url);
				System.Net.HttpWebResponse response=(HttpWebResponse) request.GetResponse();
				httpStream=response.GetResponseStream();
				Form1.rde.message("connection to " + url + " ok");

			}
			catch(System.Exception e)
			{
				disconnectHttp();
				Form1.rde.message("connection to " + url + " not ok: " + e.Message);
				throw new System.IO.IOException(e.Message);
			}
		}
		
		private void  disconnectHttp()
		{
			try
			{
				if (httpStream != null)
				{
					httpStream.Close();
				}
			}
			catch(System.Exception)
			{
			}
			httpStream = null;
		}
	}
}
