/*
 * Exception for backup failures with a settable ErrorType, which defaults to GeneralException when
 * left unset.
 */
namespace Eldatix.CD.Backup.Exceptions
{
    using Eldatix.CD.Backup.Contracts;
    using System;

    public class BackupException : Exception
    {
        public BackupException()
        {
        }

        public BackupException(string message)
            : base(message)
        {
        }

        public BackupErrorEnum ErrorType { get; set; }
    }
}
