/*
 * Exception raised when a brand lookup fails; GetBrand throws it for an unknown identifier. The
 * protected constructor supports serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Eldatix.CD.BrandsRepository {
  [Serializable]
  public class BrandsException : Exception {
    public BrandsException() { }
    public BrandsException(string message) : base(message) { }
    public BrandsException(string message, Exception inner) : base(message, inner) { }
    protected BrandsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }
}
