using System;
using System.IO;
using System.Net;
using System.Net.Http;
using Eldatix.CD.Manager.Pkg.Verification.Exceptions;
using Microsoft.Practices.EnterpriseLibrary.TransientFaultHandling;

namespace Eldatix.CD.Manager.Pkg.Downloader.InstallationSource.RetryPolicy
{
	/// <summary>
	/// Transfer errors and a package that fails verification after download are retried; any
	/// other error fails at once.
	/// </summary>
	public class TransientErrorDetectionStrategy : ITransientErrorDetectionStrategy
	{
		public bool IsTransient(Exception ex)
		{
			return ex is IOException
			       || ex is WebException
			       || ex is HttpRequestException
			       || ex is TimeoutException
			       || ex is InvalidSignatureException;
		}
	}
}
