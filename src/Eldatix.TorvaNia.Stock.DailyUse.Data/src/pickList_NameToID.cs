namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class pickList_NameToID : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(pickList_NameToID));

        string IMigrationMetadata.Id
        {
            get { return "201909301355402_pickList_NameToID"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        public override void Up()
        {
            Sql(@"UPDATE [Stock].[PickList] SET [Id] = [Name] WHERE [IsDeleted] = 0

                  UPDATE [Stock].[PickListItemRelation] SET [PickListId] = (SELECT [Id] FROM [Stock].[PickList] WHERE [InternalId] = [PickListInternalId]) WHERE [IsDeleted] = 0
                  UPDATE [Stock].[PickListCARelation] SET [PickListId] = (SELECT [Id] FROM [Stock].[PickList] WHERE [InternalId] = [PickListInternalId]) WHERE [IsDeleted] = 0
                  UPDATE [Stock].[PickListUserRelation] SET [PickListId] = (SELECT [Id] FROM [Stock].[PickList] WHERE [InternalId] = [PickListInternalId]) WHERE [IsDeleted] = 0
                  UPDATE [Stock].[PickListUserGroupRelation] SET [PickListId] = (SELECT [Id] FROM [Stock].[PickList] WHERE [InternalId] = [PickListInternalId]) WHERE [IsDeleted] = 0
                  UPDATE [Stock].[Pick] SET [PickListId] = (SELECT [Id] FROM [Stock].[PickList] WHERE [InternalId] = [PickListInternalId]) WHERE [IsDeleted] = 0");
        }

        public override void Down() {}
    }
}
