/*
 * Generic repository contract over stored entities of any type T. It covers lookups by id or by
 * predicate expressions, with optional include expressions that load related entities, and with
 * sorting and paging; single and bulk add, update and delete; counts; and a sent flag on ISentable
 * entities. Predicates are passed as expression trees rather than compiled delegates, which lets
 * an implementation turn them into a store query.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Qualatra.Core.Entities.Interfaces;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Services.Data
{
    public interface IDataService
    {
        T GetById<T>(int id);
        T GetById<T>(int id, params Expression<Func<T, object>>[] includes);
        IEnumerable<T> Get<T>(Expression<Func<T, bool>> predicate, bool includeAll = false);
        /// <summary>
        /// skip and limit pick one page of the results, which are ordered by orderBy in the
        /// direction given by sort.
        /// </summary>
        IEnumerable<T> Get<T>(IList<Expression<Func<T, bool>>> predicates, Expression<Func<T, object>> orderBy,
            Constants.Sorted sort, int skip, int limit, params Expression<Func<T, object>>[] includes);
        IEnumerable<T> Get<T>(IList<Expression<Func<T, bool>>> predicates,
            params Expression<Func<T, object>>[] includes);
        IEnumerable<T> GetWithInclude<T>(IList<Expression<Func<T, bool>>> predicates,
            params Expression<Func<T, object>>[] includes);
        IEnumerable<T> Get<T>(IList<Expression<Func<T, bool>>> predicates);
        IEnumerable<T> GetAll<T>();
        int Add<T>(T entity);
        int AddBulk<T>(IEnumerable<T> entities);
        bool Update<T>(T entity);
        bool UpdateBulk<T>(IEnumerable<T> entities);
        bool DeleteById<T>(int id);
        int Delete<T>(Expression<Func<T, bool>> predicate);
        int DeleteAll<T>();
        /// <summary>
        /// Only types implementing ISentable can have their sent flag changed, either for one id or
        /// for a list of ids.
        /// </summary>
        bool UpdateSentStatus<T>(int id, bool sent) where T : ISentable;
        bool UpdateSentStatus<T>(bool sent, IEnumerable<int> ids = null) where T : ISentable;
        int ItemsCount<T>();
        int ItemsCount<T>(Expression<Func<T, bool>> predicate);
        int Count<T>(IList<Expression<Func<T, bool>>> predicates);
        int Count<T>(IList<Expression<Func<T, bool>>> predicates,
            params Expression<Func<T, object>>[] includes);
        void Checkpoint();
        T TryGetEntity<T>(T entt, string searchField) where T : IEntityEx;
    }
}
