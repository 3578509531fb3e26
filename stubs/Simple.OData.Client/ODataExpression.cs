// Stand-in for the Simple.OData.Client package (not the real library).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Xml;

namespace Simple.OData.Client
{
    /// <summary>
    /// A filter condition in OData $filter syntax.
    /// </summary>
    public class ODataExpression
    {
        internal ODataExpression(string filter)
        {
            Filter = filter;
        }

        internal string Filter { get; }

        public override string ToString() => Filter;

        /// <summary>
        /// Never true nor false on its own, so <c>a || b</c> and <c>if (a)</c> go on to combine both sides.
        /// </summary>
        public static bool operator true(ODataExpression expression) => false;

        public static bool operator false(ODataExpression expression) => false;
    }

    /// <summary>
    /// A typed filter condition: a predicate over T written as an OData $filter.
    /// </summary>
    public class ODataExpression<T> : ODataExpression
    {
        public ODataExpression(Expression<Predicate<T>> predicate)
            : base(ExpressionFormatter.Format(predicate))
        {
        }

        internal ODataExpression(string filter)
            : base(filter)
        {
        }

        public static ODataExpression<T> operator |(ODataExpression<T> left, ODataExpression<T> right)
            => new ODataExpression<T>($"({left.Filter}) or ({right.Filter})");

        public static ODataExpression<T> operator &(ODataExpression<T> left, ODataExpression<T> right)
            => new ODataExpression<T>($"({left.Filter}) and ({right.Filter})");
    }

    /// <summary>
    /// A request the service refused: the status code and the body it answered with.
    /// </summary>
    public class WebRequestException : HttpRequestException
    {
        /// <summary>
        /// This stub derives from HttpRequestException, so a catch of HttpRequestException also
        /// catches it. The library's WebRequestException derives from Exception, so such a catch
        /// misses it there.
        /// </summary>
        public WebRequestException(HttpStatusCode code, string response)
            : base($"{(int)code} ({code})")
        {
            Code = code;
            Response = response;
        }

        public HttpStatusCode Code { get; }

        public string Response { get; }
    }

    /// <summary>
    /// Turns lambdas over an entity into OData text: predicates into $filter, member paths into
    /// $select/$expand. Parts that do not depend on the entity are evaluated and written as literals.
    /// </summary>
    internal static class ExpressionFormatter
    {
        public static string Format(LambdaExpression lambda) => new Formatter(lambda.Parameters[0]).Format(lambda.Body);

        public static string[] Members(LambdaExpression lambda)
        {
            var formatter = new Formatter(lambda.Parameters[0]);
            var body = StripConvert(lambda.Body);
            if (body is NewExpression newExpression)
            {
                return newExpression.Arguments.Select(a => formatter.Path(StripConvert(a))).ToArray();
            }
            return new[] { formatter.Path(body) };
        }

        private static Expression StripConvert(Expression expression)
        {
            while (expression.NodeType == ExpressionType.Convert || expression.NodeType == ExpressionType.ConvertChecked)
            {
                expression = ((UnaryExpression)expression).Operand;
            }
            return expression;
        }

        private sealed class Formatter
        {
            private readonly ParameterExpression _parameter;

            public Formatter(ParameterExpression parameter)
            {
                _parameter = parameter;
            }

            public string Format(Expression expression)
            {
                if (!DependsOnParameter(expression))
                {
                    return Literal(Evaluate(expression), null);
                }
                switch (expression.NodeType)
                {
                    case ExpressionType.AndAlso:
                    case ExpressionType.And:
                        return Logical((BinaryExpression)expression, "and");
                    case ExpressionType.OrElse:
                    case ExpressionType.Or:
                        return Logical((BinaryExpression)expression, "or");
                    case ExpressionType.Equal: return Comparison((BinaryExpression)expression, "eq");
                    case ExpressionType.NotEqual: return Comparison((BinaryExpression)expression, "ne");
                    case ExpressionType.GreaterThan: return Comparison((BinaryExpression)expression, "gt");
                    case ExpressionType.GreaterThanOrEqual: return Comparison((BinaryExpression)expression, "ge");
                    case ExpressionType.LessThan: return Comparison((BinaryExpression)expression, "lt");
                    case ExpressionType.LessThanOrEqual: return Comparison((BinaryExpression)expression, "le");
                    case ExpressionType.Not:
                        return $"not ({Format(((UnaryExpression)expression).Operand)})";
                    case ExpressionType.Convert:
                    case ExpressionType.ConvertChecked:
                        return Format(((UnaryExpression)expression).Operand);
                    case ExpressionType.MemberAccess:
                        var member = (MemberExpression)expression;
                        if (member.Member.Name == "HasValue" && IsNullable(member.Expression.Type))
                        {
                            return $"{Path(member.Expression)} ne null";
                        }
                        return Path(member);
                    case ExpressionType.Call:
                        return Call((MethodCallExpression)expression);
                }
                throw new NotSupportedException($"Expression '{expression}' cannot be written as an OData filter.");
            }

            /// <summary>
            /// The entity's property path (A/B), skipping Nullable's Value.
            /// </summary>
            public string Path(Expression expression)
            {
                var names = new List<string>();
                while (expression is MemberExpression member)
                {
                    if (!(member.Member.Name == "Value" && IsNullable(member.Expression.Type)))
                    {
                        names.Insert(0, member.Member.Name);
                    }
                    expression = member.Expression;
                }
                if (expression != _parameter)
                {
                    throw new NotSupportedException($"Expression '{expression}' is not a property path of the entity.");
                }
                return string.Join("/", names);
            }

            private string Logical(BinaryExpression expression, string op)
                => $"{Operand(expression.Left, op)} {op} {Operand(expression.Right, op)}";

            private string Operand(Expression expression, string op)
            {
                var text = Format(expression);
                var inner = expression.NodeType;
                var isOther = op == "and"
                    ? inner == ExpressionType.OrElse || inner == ExpressionType.Or
                    : inner == ExpressionType.AndAlso || inner == ExpressionType.And;
                return isOther ? $"({text})" : text;
            }

            /// <summary>
            /// The compiler compares enums as their numbers: the number on the other side is written
            /// back as the member's name.
            /// </summary>
            private string Comparison(BinaryExpression expression, string op)
            {
                var enumType = EnumTypeOf(expression.Left) ?? EnumTypeOf(expression.Right);
                return $"{Side(expression.Left, enumType)} {op} {Side(expression.Right, enumType)}";
            }

            private string Side(Expression expression, Type enumType)
                => DependsOnParameter(expression) ? Format(expression) : Literal(Evaluate(expression), enumType);

            private string Call(MethodCallExpression call)
            {
                var name = call.Method.Name;
                if (call.Method.DeclaringType == typeof(string) && call.Object != null)
                {
                    switch (name)
                    {
                        case "Contains": return $"contains({Format(call.Object)},{Format(call.Arguments[0])})";
                        case "StartsWith": return $"startswith({Format(call.Object)},{Format(call.Arguments[0])})";
                        case "EndsWith": return $"endswith({Format(call.Object)},{Format(call.Arguments[0])})";
                        case "ToLower": return $"tolower({Format(call.Object)})";
                        case "ToUpper": return $"toupper({Format(call.Object)})";
                        case "Trim": return $"trim({Format(call.Object)})";
                    }
                }
                if (name == "Contains")
                {
                    // list.Contains(x.Id) or Enumerable.Contains(list, x.Id): "Id in ('a','b')".
                    var source = call.Object ?? call.Arguments[0];
                    var item = call.Object != null ? call.Arguments[0] : call.Arguments[1];
                    if (!DependsOnParameter(source))
                    {
                        var values = ((IEnumerable)Evaluate(source)).Cast<object>().Select(v => Literal(v, EnumTypeOf(item)));
                        return $"{Format(item)} in ({string.Join(",", values)})";
                    }
                }
                throw new NotSupportedException($"Method '{call.Method}' cannot be written as an OData filter.");
            }

            private bool DependsOnParameter(Expression expression)
            {
                var finder = new ParameterFinder(_parameter);
                finder.Visit(expression);
                return finder.Found;
            }

            private static Type EnumTypeOf(Expression expression)
            {
                var type = StripConvert(expression).Type;
                type = Nullable.GetUnderlyingType(type) ?? type;
                return type.IsEnum ? type : null;
            }

            private static bool IsNullable(Type type) => Nullable.GetUnderlyingType(type) != null;

            private static object Evaluate(Expression expression)
                => expression is ConstantExpression constant ? constant.Value : Expression.Lambda(expression).Compile().DynamicInvoke();

            private static string Literal(object value, Type enumType)
            {
                if (value == null)
                {
                    return "null";
                }
                if (enumType != null && !(value is string))
                {
                    value = Enum.ToObject(enumType, value);
                }
                switch (value)
                {
                    case string s: return $"'{s.Replace("'", "''")}'";
                    case char c: return $"'{c.ToString().Replace("'", "''")}'";
                    case bool b: return b ? "true" : "false";
                    case Enum e: return $"'{e}'";
                    case DateTimeOffset dto: return dto.UtcDateTime.ToString("O", CultureInfo.InvariantCulture);
                    case DateTime dt:
                        return (dt.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(dt, DateTimeKind.Utc) : dt.ToUniversalTime())
                            .ToString("O", CultureInfo.InvariantCulture);
                    case TimeSpan ts: return $"duration'{XmlConvert.ToString(ts)}'";
                    case Guid g: return g.ToString();
                    case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                }
                return $"'{value.ToString().Replace("'", "''")}'";
            }
        }

        private sealed class ParameterFinder : ExpressionVisitor
        {
            private readonly ParameterExpression _parameter;

            public ParameterFinder(ParameterExpression parameter)
            {
                _parameter = parameter;
            }

            public bool Found { get; private set; }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                Found |= node == _parameter;
                return node;
            }
        }
    }
}
