using System;

namespace com.dorvarix.rdepocket
{
	
	/// <summary>
	/// Summary description for IView.
	/// </summary>
	public interface IView
	{
		/// <summary>
		/// obtenir la valeur de la cellule a la ligne aRow et a la colonne aColumn
		/// de l'imgae a l'ecran (Java swing ou C1FlexGrid)
		/// </summary>
		/// <param name="aRow">la ligne de la valeur a obtenir.</param>
		/// <param name="aColumn">la colonnne de la valeur a obtenir.</param>
		/// <return>la valeur</return>
		string getViewCellValue(int aRow, int aColumn);

		/// <summary>
		/// Uses the same row and column indexing as getViewCellValue. It writes to the on-screen
		/// grid, not to the model.
		/// </summary>
		void setViewCellValue(int aRow, int aColumn,string aValue);

		void displayStats(string stat1, string stat2, string stat3);
		void message(Exception e);

		void message(string aMessage);

		void messageDialog(string aMessage);

		/// <summary>
		/// Same as the single-argument form, plus a dialog title.
		/// </summary>
		void messageDialog(string aTitle,string aMessage);



		string getGoodFormat(int aRow, string aValue);
	}
}
