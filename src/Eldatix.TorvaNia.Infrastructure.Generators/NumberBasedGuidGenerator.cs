using System;

namespace Eldatix.TorvaNia.Infrastructure.Generators
{
    /// <summary>
    /// Makes the same Guid from the same numbers: the two numbers of the generator fill its first
    /// eight bytes and the number asked for its last eight.
    /// </summary>
    public class NumberBasedGuidGenerator
    {
        private readonly int _first;
        private readonly int _second;

        public NumberBasedGuidGenerator(int first = 0, int second = 0)
        {
            _first = first;
            _second = second;
        }

        public Guid GenerateGuid(long number)
        {
            var bytes = new byte[16];
            BitConverter.GetBytes(_first).CopyTo(bytes, 0);
            BitConverter.GetBytes(_second).CopyTo(bytes, 4);
            BitConverter.GetBytes(number).CopyTo(bytes, 8);
            return new Guid(bytes);
        }
    }
}
