/*
 * Exception type for package repository failures, with the usual message, inner-exception and
 * serialization constructors.
 */
using System;
using System.Runtime.Serialization;


namespace Eldatix.CD.Manager.Pkg.Repository
{
    [Serializable]
    public class PackageRepositoryException : Exception
    {
        public PackageRepositoryException()
        {
        }


        public PackageRepositoryException(string message)
            : base(message)
        {
        }


        public PackageRepositoryException(string message, Exception inner)
            : base(message, inner)
        {
        }


        /// <summary>
        /// Rebuilds an instance from serialized data, which binary serialization of a Serializable
        /// exception relies on.
        /// </summary>
        protected PackageRepositoryException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
