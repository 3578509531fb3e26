/*
 * Soft-deletes device assignments that still point at a soft-deleted item, matching item and
 * assignment on both internal id and customer id; Down is empty, so a rollback keeps these rows
 * marked deleted.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    
    public partial class RemoveItemDeviceAssignmentForRemovedItems : DbMigration
    {
        public override void Up()
        {
            // Only assignments with IsDeleted = 0 are touched, so running the statement again
            // changes nothing, and Version is raised on each changed row.
            this.Sql(@"
                    UPDATE [Stock].[ItemDeviceAssignment] 
                    SET IsDeleted = 1, Version = Version + 1
                    WHERE InternalId IN(
                        SELECT assignment.InternalId
                        FROM[Stock].[ItemDeviceAssignment] assignment
                        INNER JOIN[Stock].[Item] item
                            ON
                                item.InternalId = assignment.ItemInternalId
                                AND
                                item.CustomerId = assignment.CustomerId
                        WHERE
                            item.IsDeleted = 1
                            AND
                            assignment.IsDeleted = 0
                        );
                ");
        }
        
        public override void Down()
        {
        }
    }
}
