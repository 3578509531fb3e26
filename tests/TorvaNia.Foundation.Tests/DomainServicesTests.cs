using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Model.Queries;
using Eldatix.TorvaNia.Domain.Services;
using Eldatix.TorvaNia.Domain.Services.EventSource;
using Eldatix.TorvaNia.Domain.Services.Parsers.OData;
using Eldatix.TorvaNia.Domain.Services.RateLimiting;
using Eldatix.TorvaNia.Domain.Services.Validation;
using Eldatix.TorvaNia.Infrastructure;
using Xunit;

namespace TorvaNia.Foundation.Tests
{
    public class DomainServicesTests
    {
        [Fact]
        public void FilterParserBuildsTreeWithGroupsOperatorsAndNulls()
        {
            var parser = ExpressionParser.Parse("Name eq 'Drill' and (Quantity gt 3 or Code eq null)");

            Assert.Null(parser.ParsingError);
            var tree = parser.ExpressionTree;
            Assert.Equal(3, tree.Count);
            var name = Assert.IsType<Expression>(tree[0]);
            Assert.Equal(("Name", "eq", "Drill"), (name.Key, name.Operand, name.Value));
            Assert.True(tree[1] == Operand.And);

            var group = Assert.IsType<PartList>(tree[2]);
            Assert.Equal(3, group.Count);
            var quantity = Assert.IsType<Expression>(group[0]);
            Assert.Equal(("Quantity", "gt", "3"), (quantity.Key, quantity.Operand, quantity.Value));
            Assert.True(group[1] == Operand.Or);
            var code = Assert.IsType<Expression>(group[2]);
            Assert.Equal("Code", code.Key);
            Assert.Null(code.Value);
        }

        [Fact]
        public void FilterParserSplitsOnlyOnWholeWordOperators()
        {
            var tree = ExpressionParser.Parse("Order eq 5 and Brand eq 'Sandvik'").ExpressionTree;

            Assert.Equal(3, tree.Count);
            var order = Assert.IsType<Expression>(tree[0]);
            Assert.Equal(("Order", "eq", "5"), (order.Key, order.Operand, order.Value));
            Assert.True(tree[1] == Operand.And);
            var brand = Assert.IsType<Expression>(tree[2]);
            Assert.Equal(("Brand", "eq", "Sandvik"), (brand.Key, brand.Operand, brand.Value));
        }

        [Fact]
        public void FilterParserKeepsACallFollowedByAnOperatorAsOneComparison()
        {
            var parser = ExpressionParser.Parse("tolower(Name) eq 'drill' and Quantity gt 3");

            Assert.Null(parser.ParsingError);
            var tree = parser.ExpressionTree;
            Assert.Equal(3, tree.Count);
            var name = Assert.IsType<Expression>(tree[0]);
            Assert.Equal(("tolower(Name)", "eq", "drill"), (name.Key, name.Operand, name.Value));
            Assert.True(tree[1] == Operand.And);
            var quantity = Assert.IsType<Expression>(tree[2]);
            Assert.Equal(("Quantity", "gt", "3"), (quantity.Key, quantity.Operand, quantity.Value));
        }

        [Fact]
        public void FilterParserReportsAnOperatorInsideParenthesesThatAreNotAGroup()
        {
            var parser = ExpressionParser.Parse("Name eq 'Drill (red or blue)'");

            Assert.IsType<FormatException>(parser.ParsingError);
            Assert.Empty(parser.ExpressionTree);
        }

        [Fact]
        public void OrderbyParserReadsFieldsAndDirections()
        {
            var sorts = OrderbyParser.Parse("Name desc, Created");

            Assert.Equal(new[] { "Name", "Created" }, sorts.Select(x => x.Field).ToArray());
            Assert.Equal(new[] { SortDirection.Descending, SortDirection.Ascending }, sorts.Select(x => x.Direction).ToArray());
        }

        [Fact]
        public void CronGeneratorBuildsSchedules()
        {
            Assert.Equal("0 5/15 * ? * *", CronGenerator.EveryTimeCronExpression(TimeSpan.FromMinutes(15), new TimeSpan(8, 5, 0)));
            Assert.Equal("0 30 1/2 ? * *", CronGenerator.EveryTimeCronExpression(TimeSpan.FromHours(2), new TimeSpan(9, 30, 0)));
            Assert.Equal("0 30 6 ? * MON,FRI", CronGenerator.WeeklyCronExpression(new TimeSpan(6, 30, 0), new[] { DayOfWeek.Monday, DayOfWeek.Friday }));
            Assert.Equal("9 7 14 5 MAR ?", CronGenerator.ExactCronExpression(new DateTimeOffset(2026, 3, 5, 14, 7, 9, TimeSpan.Zero)));
            Assert.Throws<ArgumentOutOfRangeException>(() => CronGenerator.EveryTimeCronExpression(TimeSpan.FromHours(25)));
        }

        [Fact]
        public async Task RateLimitingAllowsOneRequestPerWindowUntilReset()
        {
            TestSettings.Use("{ }");
            var builder = new ContainerBuilder();
            builder.RegisterModule(new RateLimitingModule());
            using (var container = builder.Build())
            {
                var limiter = container.Resolve<IRateLimitingService>();

                Assert.True((await limiter.CheckSlidingWindowAsync("Settings", "/login", 60)).IsAllowed);
                var second = await limiter.CheckSlidingWindowAsync("Settings", "/login", 60);
                Assert.False(second.IsAllowed);
                Assert.InRange(second.RetryAfterSeconds.Value, 59, 60);
                Assert.True((await limiter.CheckSlidingWindowAsync("Settings", "/reset", 60)).IsAllowed);

                await limiter.ResetSlidingWindowAsync("Settings", "/login");
                Assert.True((await limiter.CheckSlidingWindowAsync("Settings", "/login", 60)).IsAllowed);
            }
        }

        public class Tool : EntityBase
        {
        }

        private sealed class ToolRepository : IRepository<Tool>
        {
            public readonly List<Tool> Items = new List<Tool>();
            public IQueryable<Tool> Get() => Items.AsQueryable();
            public Tool Get(string id) => Items.SingleOrDefault(x => x.Id == id);
            public void Add(Tool item) => Items.Add(item);
            public bool Update(Tool item, string id) => true;
            public bool Delete(string id) => Items.RemoveAll(x => x.Id == id) > 0;
        }

        private sealed class EventLog : IEventSource
        {
            public readonly List<string> Events = new List<string>();
            public void InvalidEntityId(IIdentifyableType entity) => Events.Add(nameof(InvalidEntityId));
            public void CannotModifyNonExistentEntity(IIdentifyableType entity, Operation operation) => Events.Add(nameof(CannotModifyNonExistentEntity) + operation);
            public void CannotModifyNonExistentEntity(string entityId, Operation operation) => Events.Add(nameof(CannotModifyNonExistentEntity) + operation);
            public void CannotProcessNullEntity(Operation operation) => Events.Add(nameof(CannotProcessNullEntity));
            public void CannotAddEntityWithNonUniqueId(IIdentifyableType entity) => Events.Add(nameof(CannotAddEntityWithNonUniqueId));
            public void CannotModifyEntityIdDuringUpdate(IIdentifyableType entity) => Events.Add(nameof(CannotModifyEntityIdDuringUpdate));
        }

        private sealed class ToolValidationService : EntityValidationService<Tool>
        {
            public ToolValidationService(IRepository<Tool> repository, IEventSource log) : base(repository, log)
            {
            }
        }

        private static string Key(Eldatix.TorvaNia.Domain.Model.Validation.EntityValidationResult result) =>
            result.IsCritical ? result.Messages.Single().MessageKey : "Ok";

        [Fact]
        public void ValidationServiceRejectsBadAddsUpdatesAndDeletes()
        {
            var repository = new ToolRepository();
            repository.Items.Add(new Tool { Id = "T1" });
            var log = new EventLog();
            IEntityValidationService<Tool> validation = new ToolValidationService(repository, log);

            Assert.Equal("Ok", Key(validation.ValidateBeforeAdd(new Tool { Id = "T2" })));
            Assert.Equal("NullEntity", Key(validation.ValidateBeforeAdd(null)));
            Assert.Equal("InvalidId", Key(validation.ValidateBeforeAdd(new Tool { Id = "a\\b" })));
            Assert.Equal("HasNonUniqueId", Key(validation.ValidateBeforeAdd(new Tool { Id = "T1" })));

            Assert.Equal("Ok", Key(validation.ValidateBeforeUpdate("T1", new Tool { Id = "T1" })));
            Assert.Equal("IdCannotBeModifiedDuringUpdate", Key(validation.ValidateBeforeUpdate("T1", new Tool { Id = "T9" })));
            Assert.Equal("NotFound", Key(validation.ValidateBeforeUpdate("T9", new Tool { Id = "T9" })));
            Assert.Equal("NotFound", Key(validation.ValidateBeforeDelete("T9")));

            Assert.Equal(new[] { "CannotProcessNullEntity", "InvalidEntityId", "CannotAddEntityWithNonUniqueId",
                "CannotModifyEntityIdDuringUpdate", "CannotModifyNonExistentEntityUpdate", "CannotModifyNonExistentEntityDelete" }, log.Events);

            // The batch form is what the controllers use for mass operations.
            var many = Assert.IsAssignableFrom<IManyEntitiesValidationService<Tool>>(validation);
            var results = many.ValidateBeforeAddMany(new[] { new Tool { Id = "T3" }, new Tool { Id = "T3" }, new Tool { Id = "T1" } });
            Assert.Equal(new[] { "HasNonUniqueId", "HasNonUniqueId", "HasNonUniqueId" }, results.Values.Select(Key).ToArray());
        }
    }
}
