using System;

namespace Eldatix.AP.RESTServer.Infrastructure.Extensions
{
    public static class UriExtensions
    {
        /// <summary>
        /// Scheme, authority and path, without query and fragment. For example,
        /// http://h:1/a/b?x=1 gives http://h:1/a/b.
        /// </summary>
        public static string GetPathWithoutQuery(this Uri uri)
        {
            if (uri == null) throw new ArgumentNullException(nameof(uri));

            return uri.GetLeftPart(UriPartial.Path);
        }
    }
}
