/*
 * Before OData parses a path, percent-encodes slashes and backslashes that sit inside quoted
 * literals so they are not read as segment separators. Only the text before '?' is rewritten, and
 * the query string is appended unchanged. Quotes are paired as %27 first, then as plain ', one
 * span per recursive step.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.AspNet.OData.Routing;
using Microsoft.OData.Edm;

public class BackslashAndSlashEscapeODataPathHandler : DefaultODataPathHandler
{
    private const string EscapedQuote = "%27";
    private const string UnescapedQuote = "'";

    public override ODataPath Parse(string serviceRoot, string odataPath, IServiceProvider requestContainer)
    {
        if (odataPath.Contains(EscapedQuote) || odataPath.Contains(UnescapedQuote))
        {
            StringBuilder pathBuilder = new StringBuilder();
            int queryStringIndex = odataPath.IndexOf('?');
            if (queryStringIndex == -1)
            {
                EscapeSlashBackslash(odataPath, pathBuilder);
            }
            else
            {
                EscapeSlashBackslash(odataPath.Substring(0, queryStringIndex), pathBuilder);
                pathBuilder.Append(odataPath.Substring(queryStringIndex));
            }

            return base.Parse(serviceRoot, pathBuilder.ToString(), requestContainer);
        }

        return base.Parse(serviceRoot, odataPath, requestContainer);
    }

    private void EscapeSlashBackslash(string uri, StringBuilder pathBuilder)
    {
        int quoteIndex = -1, endQuoteIndex = -1;
        string quoteFormat = EscapedQuote;
        quoteIndex = uri.IndexOf(quoteFormat, StringComparison.OrdinalIgnoreCase);
        if (quoteIndex > -1)
        {
            endQuoteIndex = uri.IndexOf(quoteFormat, (quoteIndex + quoteFormat.Length), StringComparison.OrdinalIgnoreCase);
        }

        // Check for unescaped quotes
        if ((quoteIndex == -1 || endQuoteIndex == -1))
        {
            // Plain quotes are tried only when no complete %27 pair exists in the remaining text,
            // so a mixed pair such as %27...' is never matched.
            quoteFormat = UnescapedQuote;
            quoteIndex = uri.IndexOf(quoteFormat, StringComparison.OrdinalIgnoreCase);
            if (quoteIndex > -1)
            {
                endQuoteIndex = uri.IndexOf(quoteFormat, (quoteIndex + quoteFormat.Length), StringComparison.OrdinalIgnoreCase);
            }
        }

        // An absent or unpaired quote copies the rest as is and ends the recursion.
        if (quoteIndex == -1 || endQuoteIndex == -1)
        {
            pathBuilder.Append(uri);
            return;
        }

        endQuoteIndex += quoteFormat.Length;
        pathBuilder.Append(uri.Substring(0, quoteIndex));
        string unEscapedPortion = uri.Substring(quoteIndex, endQuoteIndex - quoteIndex);
        // Example: 'a/b\c' becomes 'a%2Fb%5Cc'; an incoming %252F inside the span is reduced to
        // %2F.
        unEscapedPortion = unEscapedPortion.Replace("/", "%2F").Replace("\\", "%5C").Replace("%252F", "%2F");
        pathBuilder.Append(unEscapedPortion);

        // Recursion resumes after the closing quote, so each later quoted span is handled in turn.
        EscapeSlashBackslash(uri.Substring(endQuoteIndex), pathBuilder);
    }
}
