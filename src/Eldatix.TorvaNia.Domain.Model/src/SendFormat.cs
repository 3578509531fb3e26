/*
 * Nullable flags choosing XML, PDF or Excel output, with template names for PDF and Excel.
 */
namespace Eldatix.TorvaNia.Domain.Model
{
	public class SendFormat
	{
		#region Properties
        public bool? IsXml { get; set; }
        public bool? IsPdf { get; set; }
        public bool? IsExcel { get; set; }
        public string PdfTemplate { get; set; }
        public string ExcelTemplate { get; set; }
		#endregion
	}
}
