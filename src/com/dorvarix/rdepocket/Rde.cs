/*
 * Sets the row limit and server paths for the table editor, and checks each grid row's name and
 * address before the row is accepted. checkValues reads a row's name and address cells and sends
 * the address through checkAddress to GetTypeFromAddress. If anything throws, it shows the message
 * and marks the row's first cell with an error image. GetTypeFromAddress maps a %M-style or plain
 * numeric address to BOOL, INT or DINT, and throws for anything it cannot map.
 */
namespace com.dorvarix.rdepocket
{
	using System;
	
	public class Rde : RdeAbstract
	{
		protected internal override int MaxLine
		{
			get
			{
				// Upper bound on rows per table: the base class pre-creates this many rows and
				// refuses a new one once the last row has a name.
				return 32;
			}
			
		}
		protected internal override System.String FtpLogin
		{
			get
			{
				return "<FTP_LOGIN>";
			}
		}
		protected internal override System.String FtpPassword
		{
			get
			{
				return "<FTP_PASSWORD>";
			}
		}
		/// <summary>
		/// Model column positions; grid cells sit one column to the right, so the name is read from
		/// grid column 1 and the address from grid column 2.
		/// </summary>
		public const int NAME_COLUMN = 0;
		public const int ADDRESS_COLUMN = 1;
		public const int TYPE_COLUMN = 2;
		public const int VALUE_COLUMN = 3;
		
		public Rde():base()
		{
		}
		
		public  override bool checkValues()
		{
			return checkValues(tableView.Row);
		}
		
		public override bool checkValues(int aRow)  {
			// Clears any earlier error mark first, so a row that now passes shows no image.
			tableView.SetCellImage(aRow, 0, null);
			
			//  :::::  Taken Variables  :::::
			
			System.String name;
			System.String address;
			bool nameMissing = false;
			message("");
			try
			{
				//  :  Taken name from the indicated row  :
				
				name = ((System.String) tableView[aRow, 1]);
				if (name != null && !name.Equals(""))
				{
					checkSymboleSyntaxe(name);
				}
				else
				{
					// An empty name is allowed only with an empty address, which marks the row as
					// unused.
					nameMissing = true; 
				}
				
				//  :  Taken address from the indicated row  :
				
				address = ((System.String) tableView[aRow, 2]);
				if (address != null && !address.Equals(""))
				{
					checkAddress(address);
				}
				else
				{
					if (!nameMissing)
					{
						throw new System.Exception("Address missing");
					}
					// For an unused row, the type and value cells are cleared so data left by an
					// earlier address does not remain.
					if (!"".Equals(tableView[aRow, 3]))
					{
						tableView[aRow, 3] = "";
						tableView[aRow, 4] = "";
					}
				}
			}
			catch (System.Exception e)
			{
				// Every validation failure ends here, including one thrown by checkAddress: the
				// reason goes to the status line and the row is flagged.
				message(e.Message);
				tableView.SetCellImage(aRow, 0, Form1.self.imageList.Images[0]);
				return false;
			}
			
			return true;
		}
		
		private void  checkSymboleSyntaxe(System.String valueString)
		{
		}
		
		public virtual bool validName(System.String aSymbolName)
		{
			try
			{
				message("");
				
				// we verify the symbol
				checkSymboleSyntaxe(aSymbolName);
			}
			catch (System.Exception aEx)
			{
				message("Invalid name : " + aEx.Message);
				tableView.SetCellImage(tableView.Row, 0, Form1.self.imageList.Images[0]);
				return false;
			}
			return true;
		}

		public virtual bool validAddress(System.String aAddress)
		{
			try
			{
				message("");
				
				// we verify the symbol
				checkAddress(aAddress);
			}
			catch (System.Exception aEx)
			{
				message(aEx.Message);
				tableView.SetCellImage(tableView.Row, 0, Form1.self.imageList.Images[0]);
				return false;
			}
			return true;
		}

		public static System.String GetTypeFromAddress(System.String aAddress) {
			if (aAddress == null || aAddress.Equals(""))
			{
				throw new System.Exception("Invalid address");
			}
			// Upper-casing lets %mw10 and %MW10 match the same prefixes.
			aAddress = aAddress.ToUpper();

			if (aAddress.StartsWith("%MW"))
			{
				System.String address = aAddress.Substring(3);
				try
				{
					System.Int32.Parse(address);
				}
				catch (System.Exception)
				{
					throw new System.Exception("Invalid address " + aAddress);
				}
				return "INT";
			}
			if (aAddress.StartsWith("%MD"))
			{
				System.String address = aAddress.Substring(3);
				try
				{
					System.Int32.Parse(address);
				}
				catch (System.Exception)
				{
					throw new System.Exception("Invalid address " + aAddress);
				}
				return "DINT";
			}
			if (aAddress.StartsWith("%MF"))
			{
				throw new System.Exception("Address not supported " + aAddress);
			}
			// Tested after %MW, %MD and %MF because all of them also start with %M; for example
			// %M12 gives BOOL and %MF3 throws.
			if (aAddress.StartsWith("%M"))
			{
				System.String address = aAddress.Substring(2);
				try
				{
					System.Int32.Parse(address);
				}
				catch (System.Exception)
				{
					throw new System.Exception("Invalid address " + aAddress);
				}
				return "BOOL";
			}

			double addressNumber;

			// on cherche dans les %MW  
			int index = 0;
			// Numeric form: leading zeros are skipped before parsing, so 000010 parses as 10 and
			// gives BOOL.
			for (; index < aAddress.Length && aAddress[index] == '0'; index++);
			try
			{
				addressNumber = System.Int32.Parse(aAddress.Substring(index));
				// Accepted ranges are 1 to 99999 and 400001 to 499999; for example 0 and 150000
				// are both rejected.
				if (addressNumber < 1 || (addressNumber > 99999 && addressNumber < 400001 || addressNumber > 499999))
				{
					throw new System.Exception("Address not supported");
				}
			} 
			catch (System.Exception)
			{
				throw new System.Exception("Invalid address " + aAddress);
			}
			if (addressNumber <= 99999)
				return "BOOL";
			// In the upper range the first character must be 4, so 400123 gives INT.
			if (aAddress[0] == '4')
			{
				if (addressNumber < 400001)
				{
					throw new System.Exception("Address not supported");
				}

				return "INT";

			}
			
			throw new System.Exception("Address not supported");
		}

		/// <summary>
		/// Used only for validation: the type name is discarded, and a bad address shows up as the
		/// thrown exception.
		/// </summary>
		public static void  checkAddress(System.String aAddress) 
		{
			GetTypeFromAddress(aAddress);
		}

		public override System.String getHttpRoot(System.String aHost)
		{
			// For localhost the root is empty, and appendFtpPathToFile then returns the file path
			// unchanged.
			if (aHost.Equals("localhost")) {
				return "";
			}
			return "wwwroot/";
		}

		public override System.String getDefaultRootNamespace(System.String aHost)
		{
			if (aHost.Equals("localhost")) {
				return "";
			}
			return "rdt/";
		}

		protected internal override System.String getPasswordFile(System.String aHost)
		{
			// The same password file is used for every host.
			return "rdt/password.rde";
		}
		
		public override System.String getDefaultUnitId()
		{
			return "1";
		}
		
		protected internal override bool convert(System.String aHost, int aPort)
		{
			return false;
		}
	}
}
