/*
 * Matches URL text against a case-insensitive pattern whose scheme list is filled in per call, for
 * FTP-family or HTTP-family schemes.
 */
using System.Text.RegularExpressions;

namespace Eldatix.TorvaNia.Infrastructure.Url
{
    public static class UrlHelper
    {
	    private static bool IsUrlValid(string testUrl, string[] protocols)
	    {
		    // The scheme is optional, so "example.com" passes for both kinds; the pattern accepts
		    // optional user:password@, a host name, IPv4-style or IPv6 address, a port, path
		    // segments with ;parameters, a query and a fragment.
		    Regex regex = new Regex(@"^((%PROTOCOLS%):\/\/)?([a-z0-9\-._]+:[a-z0-9.!\-_:%~*`()]+@)?(([a-z0-9]+([\-\.]{1}[a-z0-9]+)*(\.[a-z]{2,5})?)|(\d{1,3}.\d{1,3}.\d{1,3}.\d{1,3})|((?!.*::.*::)(:{2})?[a-f0-9]{1,4}(:{1,2}[a-f0-9]{1,4})*(:{2})?)|(\[(?!.*::.*::)(:{2})?[a-f0-9]{1,4}(:{1,2}[a-f0-9]{1,4})*(:{2})?\]))(:[0-9]{1,5})?(\/[a-z0-9.!\-_:%~*`()]*(;[a-z0-9.!\-_:%~*`()]+(=[a-z0-9.!\-_:%~*`()]+)?)*)*(#[a-z0-9.!\-_:%~*`()]+)?(\?[a-z0-9.!\-_:%~*`()]+(=[a-z0-9.!\-_:%~*`()]+)?(&[a-z0-9.!\-_:%~*`()]+(=[a-z0-9.!\-_:%~*`()]+)?)*)*(#[a-z0-9.!\-_:%~*`()]+)?$".Replace("%PROTOCOLS%", string.Join("|", protocols)), RegexOptions.Compiled | RegexOptions.IgnoreCase);

		    return regex.IsMatch(testUrl);
	    }

        public static bool IsFtpUrlValid(string testUrl)
        {
	        return IsUrlValid(testUrl, new []{"ftp", "sftp", "ftps" });
        }

        public static bool IsHttpUrlValid(string testUrl)
	    {
		    return IsUrlValid(testUrl, new[] { "http", "https" });
	    }
    }
}
