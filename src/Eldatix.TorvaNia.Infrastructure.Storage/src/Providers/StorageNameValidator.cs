/*
 * Checks container and blob names against fixed regular expressions. A null name throws
 * ArgumentNullException, and a name that doesn't match throws the matching CDStorageExceptions
 * error.
 */
using System;
using System.Text.RegularExpressions;

namespace Eldatix.TorvaNia.Infrastructure.Storage.Providers
{
    public static class StorageNameValidator
    {
        /// <summary>
        /// Accepts 1 to 241 characters ending in an ASCII letter or digit, with no quote,
        /// backslash, colon, pipe, angle bracket, star or question mark. For example,
        /// "logs/app.txt" passes, while "logs/../app.txt" and "app." fail.
        /// </summary>
        private static readonly Regex BlobNameRegex = new Regex(
        @"(?x)
            ^
            # no consecutive dots, slashes or dots followed/preceded by slashes
            (?!.*(//|\.\.|\./|/\.)) 

            [^""\\:|<>*?]{0,240}

            [a-zA-Z0-9] # no terminating dots dashes etc
            $
        ");

        /// <summary>
        /// Total length is 3 to 63 lowercase letters, digits or dashes, with a letter or digit at
        /// each end. "my-logs" passes, while "my--logs" and "ab" fail. The lookahead sits before ^,
        /// but ^ still pins the match to the start.
        /// </summary>
        private static readonly Regex ContainerNameRegex = new Regex(
            @"(?x)
            (?!.*--) # no consecutive dashes
            ^
            [a-z0-9] 
            [a-z0-9-]{1,61} 
            [a-z0-9] 
            $
        ");

        public static void ValidateContainerName(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (!ContainerNameRegex.IsMatch(name))
            {
                throw CDStorageExceptions.InvalidContainerName();
            }
        }

        public static void ValidateBlobName(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (!BlobNameRegex.IsMatch(name))
            {
                throw CDStorageExceptions.InvalidBlobName();
            }
        }
    }
}
