/*
 * Mutable holder for the system, pending and unit codes of a status query.
 */
namespace TorvaNia.VendingMachines.Adapters.Lista
{
  internal class Status
  {
    public uint System;
    public uint Pending;
    public uint Unit;
  }

}
