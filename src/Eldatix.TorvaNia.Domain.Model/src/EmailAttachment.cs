/*
 * An attachment's content as a Stream, plus its MIME ContentType and its file name.
 */
using System;
using System.IO;
using System.Net.Mime;

namespace Eldatix.TorvaNia.Domain.Model
{
	public class EmailAttachment
	{
		#region Properties

		public Stream Stream { get; set; }

		public ContentType Type { get; set; }

        public string FileName { get; set; }
		#endregion
	}
}
