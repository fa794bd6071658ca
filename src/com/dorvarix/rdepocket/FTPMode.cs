namespace com.dorvarix.rdepocket
{
	/// <summary>
	/// Active/Passive FTP Modes of Operation
	/// 
	/// An FTP mode determines of which side of the connection gets incoming TCP 
	/// connections of which side of the connection initiates outgoing TCP 
	/// connections. It has nothing to do with the data transfer method (from 
	/// client to server using a PUT request or reverse with a GET). A user 
	/// interface may hide these differences.
	/// 
	/// Active FTP
	/// In active FTP, the client contacts the server on the FTP control port 
	/// (normally port 21). The client then commences listening on a random 
	/// unprivileged port number (N > 1024), and sends the port command 
	/// to the remote server (on the FTP Control Port - normally 21), telling it 
	/// which port number it is listening out on.
	/// The server then connects back to the client's specified data port from 
	/// its local data port, which is port 20. (Port 20 is specified and reserved 
	/// for FTP as the Data Port).
	/// 
	/// Passive FTP
	/// In passive FTP, the client contacts the server on the FTP control port (normally port 21), 
	/// and gets the address and port number to connect the data port from the server. The client 
	/// then opens any random unprivileged port number (N > 1024) and connects that port to server's 
	/// data port using the address information that the server provided ().
	/// This mode was created to accommodate FTP clients behind firewalls where the firewall would 
	/// block the incoming connection of Active FTP. 
	/// </summary>
	public enum FTPMode
	{
		/// <summary>
		/// Explicit values start at 1, so an unset field or default(FTPMode) holds 0, which matches
		/// neither Passive nor Active. Switches on this type need a branch for that case.
		/// </summary>
		Passive =1,
		Active =2
	}
}
