/*
 * Wraps an IQueryable so that query composition is routed back to a subclass, while enumeration
 * and execution still run on the wrapped query. Its provider is a nested PageQueryProvider. That
 * provider forwards each CreateQuery call to the owning PageQuery's abstract CreateQuery, and each
 * Execute call to the wrapped query's own provider. Expression and ElementType come straight from
 * the wrapped query, so LINQ operators applied to this object build on the wrapped expression.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Eldatix.TorvaNia.Infrastructure
{
    /// <summary>
    /// Implements IOrderedQueryable so that ThenBy and the other operators that need an ordered
    /// source can be applied to it directly.
    /// </summary>
    internal abstract class PageQuery<T> : IOrderedQueryable<T>
    {
        protected readonly IQueryable<T> _query;
        private readonly IQueryProvider _queryProvider;

        protected abstract IQueryable<TElement> CreateQuery<TElement>(Expression expression);

        protected PageQuery(IQueryable<T> query)
        {
            _query = query;
            // The provider keeps a reference back to this instance. The constructor only stores
            // references and does not call the abstract CreateQuery.
            _queryProvider = new PageQueryProvider(this);
        }

        public Expression Expression => _query.Expression;

        public System.Type ElementType => _query.ElementType;

        public IQueryProvider Provider => _queryProvider;

        public virtual IEnumerator<T> GetEnumerator()
        {
            return _query.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private class PageQueryProvider : IQueryProvider
        {
            private readonly PageQuery<T> _query;

            public PageQueryProvider(PageQuery<T> query)
            {
                _query = query;
            }

            public IQueryable CreateQuery(Expression expression)
            {
                return _query.CreateQuery<T>(expression);
            }

            public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
            {
                return _query.CreateQuery<TElement>(expression);
            }

            /// <summary>
            /// Scalar operators such as Count or First arrive here and go straight to the wrapped
            /// provider, bypassing the subclass's CreateQuery.
            /// </summary>
            public object Execute(Expression expression)
            {
                return _query._query.Provider.Execute(expression);
            }

            public TResult Execute<TResult>(Expression expression)
            {
                return _query._query.Provider.Execute<TResult>(expression);
            }
        }
    }
}
