/*
 * Models a cost allocation tree and flattens it into its leaves. Each ClientCostAllocationInstance
 * nests its children in Instances. GetLeafNodes walks that nesting depth first and returns one
 * ClientCostAllocationParentTrackingInstance for each leaf. Each returned node's Parent chain
 * leads back to its root and carries only Value and StepType at each level.
 */
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.TorvaNia.Stock.Contracts.Views
{
	public class ClientCostAllocationInstance
	{
		public string Id { get; set; }

		public string ParentId { get; set; }

		public string DefinitionName { get; set; }

		public string LevelType { get; set; }

		public string Value { get; set; }
		
		public string StepType { get; set; }
		public IEnumerable<ClientCostAllocationInstanceRelations> Items { get; set; }
		public IEnumerable<ClientCostAllocationInstanceRelations> Users { get; set; }
		public IEnumerable<ClientCostAllocationInstanceRelations> UserGroups { get; set; }

		public IEnumerable<ClientCostAllocationInstance> Instances { get; set; }
	}

	public class ClientCostAllocationInstanceRelations
	{
		public string Id { get; set; }
	}

	public static class ClientCostAllocationInstanceExtension
	{
		/// <summary>
		/// Each root becomes a tracked node with no Parent, and a root with null or empty Instances
		/// is itself a leaf. Example: roots A (children B and C, where C holds D) and E give [B, D,
		/// E], with D.Parent = C, C.Parent = A, and A.Parent and E.Parent null. The sequence and
		/// its entries must be non-null.
		/// </summary>
		public static IEnumerable<ClientCostAllocationParentTrackingInstance> GetLeafNodes(this IEnumerable<ClientCostAllocationInstance> instances)
		{
			List<ClientCostAllocationParentTrackingInstance> leafs = new List<ClientCostAllocationParentTrackingInstance>();

			foreach (ClientCostAllocationInstance instance in instances)
			{
				ClientCostAllocationParentTrackingInstance parent = new ClientCostAllocationParentTrackingInstance()
				{
					Value = instance.Value,
					StepType = instance.StepType,
				};
				if (instance.Instances == null || instance.Instances.Count() == 0)
				{
					leafs.Add(parent);
					continue;
				}
				GetLeafNodes(instance, parent, leafs);
			}
			return leafs;
		}

		/// <summary>
		/// Adds leaves to the shared list in child order. Recursion depth equals tree depth, and
		/// ParentId is never read; only the nested Instances drive the walk.
		/// </summary>
		private static void GetLeafNodes(ClientCostAllocationInstance instance, ClientCostAllocationParentTrackingInstance parent, List<ClientCostAllocationParentTrackingInstance> leafs)
		{
			foreach (var child in instance.Instances)
			{
				ClientCostAllocationParentTrackingInstance trackedChild = new ClientCostAllocationParentTrackingInstance()
				{
					Value = child.Value,
					StepType = child.StepType,
					Parent = parent,
				};

				if (child.Instances == null || child.Instances.Count() == 0)
				{
					leafs.Add(trackedChild);
					continue;
				}
				GetLeafNodes(child, trackedChild, leafs);
			}
		}
	}

	public class ClientCostAllocationParentTrackingInstance
	{
		public string Value { get; set; }
		
		public string StepType { get; set; }

		public ClientCostAllocationParentTrackingInstance Parent { get; set; }

	}
}
