/*
 * Holds a currency name and a Position string, both as plain text.
 */
using System;

namespace Eldatix.TorvaNia.Stock.Contracts.Administration.Views
{
    public class Currency
    {
        public String Name { get; set; }
        public String Position { get; set; }
    }
}
