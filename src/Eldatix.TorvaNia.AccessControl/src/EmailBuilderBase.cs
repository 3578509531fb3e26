/*
 * Wraps a title and body text into a fixed HTML5 document through string.Format, and strips user
 * names down to what follows the first backslash.
 */
using System;

namespace Eldatix.TorvaNia.AccessControl
{
	public class EmailBuilderBase
	{
		private string _bodyHtml = "<!DOCTYPE html><html lang=\"en\" xmlns=\"http://www.w3.org/1999/xhtml\"><head><meta charset=\"utf-8\" /><title>{0}</title></head><body>{1}</body></html>";

		protected string FormatBody(string title, string bodyText)
		{
			return string.Format(_bodyHtml, title, bodyText);
		}

		protected string ParseUserName(string name)
		{
			return name.Substring(name.IndexOf('\\') + 1);
		}
	}
}
