/*
 * Pairs a source stream with a destination stream. Null is rejected for either one at
 * construction, and the private setters keep the pair fixed from outside afterwards.
 */
using System;
using System.IO;

namespace Eldatix.AP.RESTServer.Infrastructure.CDStorage.Controllers
{
    public class BlobStreams
    {
        public BlobStreams(Stream source, Stream destination)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }

            Source = source;
            Destination = destination;
        }

        public Stream Source { get; private set; }

        public Stream Destination { get; private set; }
    }
}
