/*
 * Wraps a LiteDB database for generic reads, writes, deletes and counts on the collection LiteDB
 * picks for each entity type T. Every method reaches the database through Context, which reads the
 * injected manager's Db on each access. Most query methods start from Query(), add any Include
 * paths and then each predicate to the same query builder, and only then order, skip, limit or
 * count. The methods that update sent status read entities through GetById and Get and write them
 * back through UpdateBulk, which calls Update once per entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using LiteDB;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Interfaces;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services.Data;

namespace Qualatra.Infrastructure.Services.Data
{
    /// <summary>
    /// Generic data access over LiteDB with no per-type configuration; the collection is resolved
    /// from T on every call.
    /// </summary>
    public class DataService : IDataService
    {
        readonly IDatabaseManager _databaseManager;

        /// <summary>
        /// Not cached here, so each call runs against whatever database the manager holds at that
        /// moment.
        /// </summary>
        protected ILiteDatabase Context => _databaseManager.Db;

        public DataService(IDatabaseManager databaseManager)
        {
            _databaseManager = databaseManager;
        }


        public T GetById<T>(string id, params Expression<Func<T, object>>[] includes)
        {
            ILiteQueryable<T> query = Context.GetCollection<T>().Query();
            // Include calls change the query builder in place, so their return values can be
            // discarded; null or empty includes leave references unresolved.
            if (includes != null && includes.Any())
                includes.ForEach(a => query.Include(a));
            return query.Where("_id = @0", id).FirstOrDefault();
        }

        /// <summary>
        /// Uses the int primary key directly through FindById, with no reference loading.
        /// </summary>
        public T GetById<T>(int id)
        {
            return Context.GetCollection<T>().FindById(id);
        }

        public T GetById<T>(int id, params Expression<Func<T, object>>[] includes)
        {
            ILiteQueryable<T> query = Context.GetCollection<T>().Query();
            if (includes != null && includes.Any())
                includes.ForEach(a => query.Include(a));
            return query.Where("_id = @0", id).FirstOrDefault();
        }

        public IEnumerable<T> Get<T>(Expression<Func<T, bool>> predicate, bool includeAll = false)
        {
            // Skip 0 with a limit of int.MaxValue returns every matching document.
            return Context.GetCollection<T>().Find(predicate, 0, int.MaxValue);
        }

        public IEnumerable<T> Get<T>(Expression<Func<T, bool>> predicate, int skip, int limit)
        {
            return Context.GetCollection<T>().Find(predicate, skip, limit);
        }

        public IEnumerable<T> Get<T>(Expression<Func<T, bool>> predicate, int skip, int limit,
            Expression<Func<T, string>> orderBy, Constants.Sorted sort)
        {
            // Only ASC sorts ascending; any other Sorted value falls through to descending order.
            if (sort == Constants.Sorted.ASC)
                return Context.GetCollection<T>().Query().Where(predicate).OrderBy(orderBy).Skip(skip).Limit(limit)
                    .ToList();
            return Context.GetCollection<T>().Query().Where(predicate).OrderByDescending(orderBy).Skip(skip)
                .Limit(limit).ToList();
        }

        /// <summary>
        /// All predicates are added to one query and must all match; ordering is applied before
        /// Skip and Limit, so paging follows the sort order.
        /// </summary>
        public IEnumerable<T> Get<T>(IList<Expression<Func<T, bool>>> predicates, Expression<Func<T, object>> orderBy,
            Constants.Sorted sort, int skip, int limit, params Expression<Func<T, object>>[] includes)
        {
            ILiteQueryable<T> query = Context.GetCollection<T>().Query();
            if (includes?.Any() == true)
                includes.ForEach(a => query.Include(a));

            if (sort == Constants.Sorted.ASC)
            {
                predicates.ForEach(a => query.Where(a));
                query.OrderBy(orderBy);
            }
            else
            {
                predicates.ForEach(a => query.Where(a));
                query.OrderByDescending(orderBy);
            }

            // Returns a sequence rather than a list, unlike the overloads that call ToList.
            return query.Skip(skip).Limit(limit).ToEnumerable();
        }

        public IEnumerable<T> Get<T>(IList<Expression<Func<T, bool>>> predicates,
            params Expression<Func<T, object>>[] includes)
        {
            ILiteQueryable<T> query = Context.GetCollection<T>().Query();
            if (includes?.Any() == true)
                includes.ForEach(a => query.Include(a));
            predicates.ForEach(a => query.Where(a));
            return query.ToEnumerable();
        }

        /// <summary>
        /// Has the same steps and result as the Get overload above that takes predicates and
        /// includes.
        /// </summary>
        public IEnumerable<T> GetWithInclude<T>(IList<Expression<Func<T, bool>>> predicates,
            params Expression<Func<T, object>>[] includes)
        {
            ILiteQueryable<T> query = Context.GetCollection<T>().Query();
            if (includes?.Any() == true)
                includes.ForEach(a => query.Include(a));
            predicates.ForEach(a => query.Where(a));
            return query.ToEnumerable();
        }


        public IEnumerable<T> Get<T>(IList<Expression<Func<T, bool>>> predicates)
        {
            ILiteQueryable<T> query = Context.GetCollection<T>().Query();
            // A null or empty predicate list returns the whole collection as a list.
            if (predicates?.Any() == true)
                predicates.ForEach(a => query.Where(a));
            return query.ToList();
        }

        public IEnumerable<T> Get<T>(IList<Expression<Func<T, bool>>> predicates, int skip, int limit)
        {
            ILiteQueryable<T> query = Context.GetCollection<T>().Query();
            predicates.ForEach(a => query.Where(a));
            return query.Skip(skip).Limit(limit).ToEnumerable();
        }


        public IEnumerable<T> GetAll<T>()
        {
            return Context.GetCollection<T>().FindAll();
        }

        public IEnumerable<T> GetAll<T>(params Expression<Func<T, object>>[] includes)
        {
            ILiteQueryable<T> query = Context.GetCollection<T>().Query();
            if (includes != null && includes.Any())
                includes.ForEach(a => query.Include(a));
            return query.ToList();
        }


        public int Add<T>(T entity)
        {
            // Insert returns the new id as a BsonValue; the cast expects the collection's ids to
            // be Int32.
            return (int) Context.GetCollection<T>().Insert(entity);
        }

        public int AddBulk<T>(IEnumerable<T> entities)
        {
            // Returns how many documents InsertBulk wrote.
            return Context.GetCollection<T>().InsertBulk(entities);
        }

        public bool Update<T>(T entity)
        {
            // LiteDB returns false when no document with the entity's id exists.
            return Context.GetCollection<T>().Update(entity);
        }

        public bool Upsert<T>(T entity)
        {
            // LiteDB returns true when the entity was inserted and false when an existing document
            // was replaced.
            return Context.GetCollection<T>().Upsert(entity);
        }

        public bool UpdateBulk<T>(IEnumerable<T> entities)
        {
            // Null and empty input both count as success with nothing written.
            if (entities == null)
                return true;

            List<T> ents = entities.ToList();
            if (!ents.Any())
                return true;

            // Each entity is written by its own Update call, and the result is true whichever of
            // them found a document.
            ents.ForEach(_ => { Update(_); });
            return true;
        }


        public bool DeleteById<T>(int id)
        {
            return Context.GetCollection<T>().Delete(id);
        }

        public int Delete<T>(Expression<Func<T, bool>> predicate)
        {
            return Context.GetCollection<T>().DeleteMany(predicate);
        }

        public bool DeleteBulk<T>(IEnumerable<int> ids)
        {
            // An empty id list returns true without touching the collection.
            List<int> list = ids.ToList();
            if (!list.Any())
                return true;
            List<int> _ = list;
            var col = Context.GetCollection<T>();
            _.ForEach(a => col.Delete(a));
            return true;
        }


        public int DeleteAll<T>()
        {
            // Builds the lambda c => true, so DeleteMany matches every document and returns how
            // many it removed; for a collection of 5 documents it returns 5.
            var param = Expression.Parameter(typeof(T), "c");
            return Context.GetCollection<T>()
                .DeleteMany(Expression.Lambda<Func<T, bool>>(Expression.Constant(true), param));
        }

        public virtual bool UpdateSentStatus<T>(int id, bool sent) where T : ISentable
        {
            // Wraps the single id in a list so that the overload taking many ids does the work.
            var ents = new List<int> {id};
            return UpdateSentStatus<T>(sent, ents);
        }

        public bool UpdateSentStatus<T>(bool sent, IEnumerable<int> ids = null) where T : ISentable
        {
            // Collects only the entities whose IsSent differs from sent, so entities that already
            // hold the wanted value are not rewritten.
            List<T> _ = new List<T>();
            if (ids == null)
            {
                // With no ids, the whole collection is searched; the condition is true exactly
                // when IsSent != sent.
                Get<T>(z => z.IsSent && !sent || !z.IsSent && sent, false)
                    .ForEach(_.Add);
            }
            else
                ids.ForEach(a =>
                {
                    T b = GetById<T>(a);
                    // Ids with no matching document are skipped without error.
                    if (b == null) return;
                    if (b.IsSent && !sent || !b.IsSent && sent) _.Add(b);
                });

            // Example with sent = true and ids {1, 2, 3}, where 1 is already sent and 3 does not
            // exist: only entity 2 is changed and the result is true; if all were already sent,
            // the result is false.
            if (_.Any())
            {
                _.ForEach(a => a.IsSent = sent);
                return UpdateBulk(_);
            }

            return false;
        }

        public int ItemsCount<T>()
        {
            // Query.All() matches every document, so this is the collection's total size.
            return Context.GetCollection<T>().Count(Query.All());
        }

        public int ItemsCount<T>(Expression<Func<T, bool>> predicate)
        {
            // Counted over the documents Find returns, as Get finds them: LiteDB's Count loads only
            // the fields it sees in the predicate, and it sees none inside an invoked lambda
            // (PredicateBuilder.And/Or), so such a predicate would count nothing.
            return Context.GetCollection<T>().Find(predicate).Count();
        }

        /// <summary>
        /// Predicates are combined so that all must match; null or empty predicates count the whole
        /// collection.
        /// </summary>
        public int Count<T>(IList<Expression<Func<T, bool>>> predicates)
        {
            var query = Context.GetCollection<T>().Query();
            if (predicates?.Any() == true)
                predicates.ForEach(a => query.Where(a));
            return query.Count();
        }

        public int Count<T>(IList<Expression<Func<T, bool>>> predicates,
            params Expression<Func<T, object>>[] includes)
        {
            var query = Context.GetCollection<T>().Query();
            if (includes != null && includes.Any())
                includes.ForEach(a => query.Include(a));
            if (predicates?.Any() == true)
                predicates.ForEach(a => query.Where(a));
            return query.Count();
        }


        public void Checkpoint()
        {
            // Copies committed changes from LiteDB's log file into the data file.
            Context.Checkpoint();
        }

        /// <summary>
        /// With no searchField, finds the entity by its Id; otherwise reads the named property from
        /// entt and finds the first document whose field of that name is equal to it. For example,
        /// a searchField of "Number" with entt.Number = 42 runs Query.EQ("Number", 42).
        /// </summary>
        public T TryGetEntity<T>(T entt, string searchField) where T : IEntityEx
        {
            try
            {
                if (string.IsNullOrEmpty(searchField)) return Context.GetCollection<T>().FindById(entt.Id);

                // The value is unboxed to int, so the property must hold an int; any exception in
                // either path returns default(T).
                int id = (int) DryIoc.ReflectionTools.Property(entt.GetType(), searchField, false).GetValue(entt);
                return Context.GetCollection<T>().Find(Query.EQ(searchField, id)).FirstOrDefault();
            }
            catch
            {
                return default(T);
            }
        }
    }
}
