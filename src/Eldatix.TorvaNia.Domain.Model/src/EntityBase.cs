/*
 * ComplexType that adds a virtual string Id and implements IEntity.
 */
using System.ComponentModel.DataAnnotations;

namespace Eldatix.TorvaNia.Domain.Model
{
    public abstract class EntityBase : ComplexType, IEntity
    {
        #region Properties

        public virtual string Id { get; set; }

        #endregion Properties
    }
}
