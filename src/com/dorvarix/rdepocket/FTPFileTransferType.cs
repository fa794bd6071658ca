namespace com.dorvarix.rdepocket
{
	/// <summary>	
	/// File transfer types are binary (in which the data byte sequence is preserved during 
	/// transfer - pay attention to some operating systems which have non standard binary file. 
	/// formats) 
	/// ASCII (in which the data byte sequence is converted to the NVT-ASCII sequencing when it is transferred - 
	/// suitable for device independent text files)
	/// </summary>
	public enum FTPFileTransferType
	{
		/// <summary>
		/// Values start at 1, so default(FTPFileTransferType), which is 0, names no member.
		/// </summary>
		ASCII = 1,
		Binary = 2
	}
}
