/*
 * Callback that receives imported order records and returns import responses through its out
 * array.
 */
using System.Collections.Generic;

namespace Galrito.CompactTalk.Framework.ERP
{
    public delegate void OnNewOrders(List<OrderImportRecord> records, out ImportResponse[] response);
}
