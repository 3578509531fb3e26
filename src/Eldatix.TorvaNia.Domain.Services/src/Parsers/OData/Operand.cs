using System;

namespace Eldatix.TorvaNia.Domain.Services.Parsers.OData
{
    /// <summary>
    /// Operand class
    /// </summary>
    /// <seealso cref="Eldatix.TorvaNia.Domain.Services.Parsers.OData.IPart" />
    public class Operand : IPart
    {
        /// <summary>
        /// The and
        /// </summary>
        public static readonly Operand And = new Operand { Name = "And" };
        /// <summary>
        /// The or
        /// </summary>
        public static readonly Operand Or = new Operand { Name = "Or" };
        /// <summary>
        /// The equal
        /// </summary>
        public static readonly Operand Equal = new Operand { Name = "eq" };
        /// <summary>
        /// The not equal
        /// </summary>
        public static readonly Operand NotEqual = new Operand { Name = "ne" };
        /// <summary>
        /// The less than
        /// </summary>
        public static readonly Operand LessThan = new Operand { Name = "lt" };
        /// <summary>
        /// The less than or equal
        /// </summary>
        public static readonly Operand LessThanOrEqual = new Operand { Name = "le" };
        /// <summary>
        /// The greater than
        /// </summary>
        public static readonly Operand GreaterThan = new Operand { Name = "gt" };
        /// <summary>
        /// The greater than or equal
        /// </summary>
        public static readonly Operand GreaterThanOrEqual = new Operand { Name = "ge" };

        /// <summary>
        /// The name
        /// </summary>
        public string Name;

        #region IPart Members

        /// <summary>
        /// Gets or sets a value indicating whether this IPart is operand.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this IPart is operand; otherwise, <c>false</c>.
        /// </value>
        public bool IsOperand
        {
            // Operators are the only parts that report true; Expression and PartList report false.
            get { return true; }
        }

        #endregion

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="first">The first operand to operator.</param>
        /// <param name="second">The second operand to operator.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(Operand first, Operand second)
        {
            // Compares names ignoring case. A null Operand has a null name, so two nulls are
            // equal. This is why operand != null in the parser holds for every operand that has a
            // name.
            return string.Equals(first?.Name, second?.Name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="first">The first operand to operator.</param>
        /// <param name="second">The second operand to operator.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(Operand first, Operand second)
        {
            return !string.Equals(first?.Name, second?.Name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" /> is equal to the current <see cref="System.Object" />.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with the current <see cref="System.Object" />.</param>
        /// <returns>true if the specified <see cref="System.Object" /> is equal to the current <see cref="System.Object" />; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (obj is Operand o)
            {
                return string.Equals(Name, o.Name, StringComparison.OrdinalIgnoreCase);
            }

            // A plain string also compares equal by name: Operand.And.Equals("AND") is true. The
            // reverse, "AND".Equals(Operand.And), is false.
            if (obj is string s)
            {
                return string.Equals(Name, s, StringComparison.OrdinalIgnoreCase);
            }

            // Any other type falls back to reference equality.
            return base.Equals(obj);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // A null or blank name falls back to the reference hash.
            if (!string.IsNullOrWhiteSpace(Name))
            {
                return Name.GetHashCode();
            }

            return base.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return Name;
        }
    }
}
