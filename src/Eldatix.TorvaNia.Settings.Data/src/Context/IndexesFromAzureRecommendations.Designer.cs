namespace Eldatix.TorvaNia.Settings.Data.Context
{
	 
	using System.CodeDom.Compiler;
	using global::System.Data.Entity.Migrations;
	using global::System.Data.Entity.Migrations.Infrastructure;
	using global::System.Resources;
	 
	[GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
	public sealed class IndexesFromAzureRecommendations : DbMigration, IMigrationMetadata
	{
		public override void Up()
		{
			this.Sql("  CREATE NONCLUSTERED INDEX [IXR_SettingValue_180221] \r\n                    ON [Settings].[SettingValue] ([CustomerId], [IsDeleted], [SettingGroupId], [Id]) \r\n                    INCLUDE ([AllowedValues], [CreatedBy], [CreatedOn], [DataType], [InternalId], [LastModified], [ModifiedBy], [SettingGroupInternalId], [Value], [Version]);", false, null);
		}
		
		public override void Down()
		{
		}

		string global::System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Id
		{
			get
			{
				return "201802220743091_IndexesFromAzureRecommendations";
			}
		}
		
		string global::System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Source
		{
			get
			{
				return null;
			}
		}
		
		string global::System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Target
		{
			get
			{
				return this.Resources.GetString("Target");
			}
		}

		private readonly ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(IndexesFromAzureRecommendations));
	}
}
