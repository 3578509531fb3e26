/*
 * Manages item categories as a tree linked by ParentId, with repository-issued ids on insert,
 * cascading deletes and a set of default categories. Inserts fill empty ids or replace the "#ID#"
 * marker from a batch of ids requested up front. Deletes first remove every descendant found in a
 * one-time snapshot of id/parent pairs, then the requested categories. CreateDefaults builds a
 * two-level tree through AddOrUpdateForDefault, which matches existing categories by name, so a
 * rerun updates categories with those names instead of inserting them again.
 */
using System.Collections.Generic;
using System.Linq;
using Eldatix.TorvaNia.Infrastructure.Data;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Infrastructure.Contracts.Repositories;

namespace Eldatix.TorvaNia.Stock.Services
{
	public class ItemCategoryService : StockEntityService<ItemCategory>, IItemCategoryService
	{
		public ItemCategoryService(IItemCategoryRepository repository, ObjectCopier copier) : base(repository, copier)
		{
		}

		public override void Add(ItemCategory item)
		{
			OnAddMany(new[] { item });
			base.Add(item);
		}

		public override void AddMany(IReadOnlyCollection<ItemCategory> entities)
		{
			OnAddMany(entities);
			base.AddMany(entities);
		}

		private void OnAddMany(IReadOnlyCollection<ItemCategory> entities)
		{
			if (entities?.Any() != true)
			{
				return;
			}

			// One id is requested per entity; an entity with a plain id keeps it, and its id goes
			// unused.
			var idsQueue = new Queue<string>(Repository.GetIds(entities.Count));

			void Add(ItemCategory item)
			{
				if (string.IsNullOrEmpty(item.Id))
				{
					item.Id = idsQueue.Dequeue();
				}
				else if (item.Id.Contains("#ID#"))
				{
					item.Id = item.Id.Replace("#ID#", idsQueue.Dequeue());
				}
			}

			foreach (var x in entities)
			{
				Add(x);
			}
		}

		public override bool Update(ItemCategory item, string id)
		{
			var apply = base.Update(item, id);
			return apply;
		}

		public override bool Delete(string id)
		{
			var category = Repository.Get(id);
			if (category == null)
			{
				return false;
			}

			// Descendants are removed before the category itself; the returned value reflects only
			// the category's own delete.
			OnDeleteMany(new[] { category });
			var result = base.Delete(category);

			return result;
		}

		public override void DeleteMany(IReadOnlyCollection<ItemCategory> entities)
		{
			OnDeleteMany(entities);
			base.DeleteMany(entities);
		}

		private void OnDeleteMany(IReadOnlyCollection<ItemCategory> entities)
		{
			if (entities?.Any() != true)
			{
				return;
			}

			// Only Id and ParentId are loaded and materialized once, then turned into tuples in
			// memory, so the recursive walk does not query the repository again.
			var existing = Repository.Get().Select(x => new { x.Id, x.ParentId }).ToArray().Select(x => (x.Id, x.ParentId)).ToArray();
			foreach (var cat in entities)
			{
				// A fresh list per category collects its whole subtree, not including the category
				// itself.
				var ids = GetDescendants(cat.Id, existing, new List<string>());
				foreach (var id in ids)
				{
					base.Delete(id);
				}
			}
		}

		/// <summary>
		/// Depth-first walk that appends each child to the shared list before descending into it.
		/// Example: with A parent of B and B parent of C, GetDescendants(A) yields [B, C].
		/// </summary>
		private IEnumerable<string> GetDescendants(string categoryId, (string, string)[] existing, List<string> children)
		{
			foreach (var item in existing.Where(x => x.Item2 == categoryId))
			{
				children.Add(item.Item1);
				this.GetDescendants(item.Item1, existing, children);
			}

			return children;
		}

		public void CreateDefaults()
		{
			// Holds the last top-level category returned by AddOrUpdateForDefault, so the holders
			// and tools entries that follow are attached to it.
			ItemCategory parentItem = null;

			var inserts = new ItemCategory
			{
				Id = GetDefaultId("Inserts"),
				Name = "Inserts"
			}; this.AddOrUpdateForDefault(inserts);

			var turning = new ItemCategory
			{
				Id = GetDefaultId("Turning"),
				Name = "Turning"
			}; parentItem = this.AddOrUpdateForDefault(turning);

			var turningHolders = new ItemCategory
			{
				Id = GetDefaultId("TurningHolders"),
				Name = "Turning holders"
			}; this.AddOrUpdateForDefault(turningHolders, parentItem);

			var turningTools = new ItemCategory
			{
				Id = GetDefaultId("TurningTools"),
				Name = "Turning tools"
			}; this.AddOrUpdateForDefault(turningTools, parentItem);

			var milling = new ItemCategory
			{
				Id = GetDefaultId("Milling"),
				Name = "Milling"
			}; parentItem = this.AddOrUpdateForDefault(milling);

			var millingHolders = new ItemCategory
			{
				Id = GetDefaultId("MillingHolders"),
				Name = "Milling holders"
			}; this.AddOrUpdateForDefault(millingHolders, parentItem);

			var millingTools = new ItemCategory
			{
				Id = GetDefaultId("MillingTools"),
				Name = "Milling tools"
			}; this.AddOrUpdateForDefault(millingTools, parentItem);

			var drilling = new ItemCategory
			{
				Id = GetDefaultId("Drilling"),
				Name = "Drilling"
			}; parentItem = this.AddOrUpdateForDefault(drilling);

			var drillingHolders = new ItemCategory
			{
				Id = GetDefaultId("DrillingHolders"),
				Name = "Drilling holders"
			}; this.AddOrUpdateForDefault(drillingHolders, parentItem);

			var drillingTools = new ItemCategory
			{
				Id = GetDefaultId("DrillingTools"),
				Name = "Drilling tools"
			}; this.AddOrUpdateForDefault(drillingTools, parentItem);

			var boring = new ItemCategory
			{
				Id = GetDefaultId("Boring"),
				Name = "Boring"
			}; parentItem = this.AddOrUpdateForDefault(boring);
			var boringHolders = new ItemCategory
			{
				Id = GetDefaultId("BoringHolders"),
				Name = "Boring holders"
			}; this.AddOrUpdateForDefault(boringHolders, parentItem);

			var boringTools = new ItemCategory
			{
				Id = GetDefaultId("BoringTools"),
				Name = "Boring tools"
			}; this.AddOrUpdateForDefault(boringTools, parentItem);

			// From here on, categories are added without a parent.
			var reaming = new ItemCategory
			{
				Id = GetDefaultId("Reaming"),
				Name = "Reaming"
			}; this.AddOrUpdateForDefault(reaming);

			var taps = new ItemCategory
			{
				Id = GetDefaultId("Taps"),
				Name = "Taps"
			}; this.AddOrUpdateForDefault(taps);

			var abrasives = new ItemCategory
			{
				Id = GetDefaultId("Abrasives"),
				Name = "Abrasives"
			}; this.AddOrUpdateForDefault(abrasives);

			var holdersAdapters = new ItemCategory
			{
				Id = GetDefaultId("HoldersAdapters"),
				Name = "Holders & adapters"
			}; this.AddOrUpdateForDefault(holdersAdapters);

			var measuring = new ItemCategory
			{
				Id = GetDefaultId("Measuring"),
				Name = "Measuring"
			}; this.AddOrUpdateForDefault(measuring);

			var spareParts = new ItemCategory
			{
				Id = GetDefaultId("SpareParts"),
				Name = "Spare parts"
			}; this.AddOrUpdateForDefault(spareParts);

			var protectiveEquipment = new ItemCategory
			{
				Id = GetDefaultId("ProtectiveEquipment"),
				Name = "Protective equipment"
			}; this.AddOrUpdateForDefault(protectiveEquipment);

			var handTools = new ItemCategory
			{
				Id = GetDefaultId("HandTools"),
				Name = "Hand tools"
			}; this.AddOrUpdateForDefault(handTools);

			var others = new ItemCategory
			{
				Id = GetDefaultId("Others"),
				Name = "Others"
			}; this.AddOrUpdateForDefault(others);

		}

		private ItemCategory AddOrUpdateForDefault(ItemCategory item, ItemCategory parentItem = null)
		{
			// ParentId comes from the returned parent, whose Id has already been resolved by the
			// earlier add or update.
			if (parentItem != null)
			{
				item.ParentId = parentItem.Id;
				item.ParentInternalId = parentItem.InternalId;
			}

			// Matching is by Name across all categories, not by Id, because every default starts
			// with the same "#ID#" template; the first match wins.
			var existing = Repository.Get().FirstOrDefault(i => i.Name == item.Name);
			if (existing != null)
			{
				// Reusing the stored Id turns this into an update of the existing record;
				// otherwise Add replaces the marker with a new repository id.
				item.Id = existing.Id;
				this.Update(item, item.Id);
			}
			else
			{
				this.Add(item);
			}

			return item;
		}

		private string GetDefaultId(string itemName)
		{
			// Every default gets the same template, so the actual id always comes from the marker
			// replacement in OnAddMany or from a stored category with the same name.
			return "Default.#ID#";
		}
	}
}
