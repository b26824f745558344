/*
 * Appends a plain-text dump of a sort order to the file path given at construction. Each entry has
 * a separator, the current time, the sort's label, field count and status, then every sort field
 * and, under it with a double dash, each of its subtotal fields. Each call opens the file and
 * closes it on return, so repeated calls add entries one after another.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using PRIVARA.PhdSql.CaseList;

namespace PRIVARA.ViewModels.SortFilter.Misc
{
	public class SortGraphWriter
	{
		private readonly string _filePath;

		public SortGraphWriter(string filePath)
		{
			_filePath = filePath;
		}

		public void WriteObjectGraph(SortOrderStruc sort)
		{
			// Passing true appends to an existing file, and the file is created if it is absent.
			using (var file = new StreamWriter(_filePath, true))
			{
				file.WriteLine();
				file.WriteLine("-----");
				file.WriteLine();
				file.WriteLine(DateTime.Now);
				file.WriteLine();
				file.WriteLine("Label: " + sort.Label);
				file.WriteLine("Field Count: " + sort.sortFields.Count);
				file.WriteLine("Status: " + sort.Status);
				file.WriteLine();

				foreach (var sortField in sort.sortFields)
				{
					file.WriteLine("- Id: " + sortField.C_ListColumnsId);
					file.WriteLine("- Label: " + sortField.ColumnLabel);
					file.WriteLine("- SubTotal Count: " + sortField.SubTotalFields.Count);
					file.WriteLine("- Status: " + sortField.Status);
					file.WriteLine();

					foreach (var subTotalField in sortField.SubTotalFields)
					{
						file.WriteLine("-- Id: " + subTotalField.C_ListColumnsId);
						file.WriteLine("-- Label: " + subTotalField.Label);
						file.WriteLine("-- Status: " + subTotalField.Status);
						file.WriteLine();
					}
				}
				file.WriteLine();
				
			}
		}
	}
}
