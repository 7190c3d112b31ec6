/*
 * Operations on a Word document: open, save, saveAs and close. Content is added as report objects,
 * tables and images. Text is also replaced, text and images are inserted, and the table of
 * contents is updated.
 */
using System.Collections.Generic;
namespace telrara.Report
{
	public interface IWordDocument
	{
		void open(string fileName);
		void save();
		void saveAs(string fileName);
		void close();
		void InsertTextFromFile(string fileName);
		/// <summary>
		/// Several methods take a replacedText string along with the content to place.
		/// </summary>
		void replaceText(string replacedText, string newText);
		void insertImage(string fileName, string replacedText);
		void add(IReportObject reportObject);
		void addTable(CReportTable table);		
		void addImage(CReportImage image);
		void insertTableData(string replacedText, List<List<string>> tableData);
		void cloneTable(string replacedText);
		void insertText(string replacedText,string newText, int paragraphShift);
		void CopyStyle(string styleSourceText, string replacedText);
		void updateTableOfContents();		
	}
}
