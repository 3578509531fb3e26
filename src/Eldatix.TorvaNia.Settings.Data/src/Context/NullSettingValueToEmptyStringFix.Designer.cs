namespace Eldatix.TorvaNia.Settings.Data.Context
{
	 
	using System.CodeDom.Compiler;
	using global::System.Data.Entity.Migrations;
	using global::System.Data.Entity.Migrations.Infrastructure;
	using global::System.Resources;
	 
	[GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
	public sealed class NullSettingValueToEmptyStringFix : DbMigration, IMigrationMetadata
	{
		public override void Up()
		{
			this.Sql("update [Settings].[SettingValue] set [Value] = '' where [Value] is null", false, null);
			this.Sql("update s set s.[Id] = 'StandardCostRecalculation' from [Settings].[SettingValue] s where s.[Id] = 'StandardCostCalculation' and not exists (select * from  [Settings].[SettingValue] si WHERE si.CustomerId = s.CustomerId and si.[Id] = 'StandardCostRecalculation')", false, null);
		}
		
		public override void Down()
		{
		}

		string global::System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Id
		{
			get
			{
				return "201705091122477_NullSettingValueToEmptyStringFix";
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

		private readonly ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(NullSettingValueToEmptyStringFix));
	}
}
