/*
 * Routes every database call for a hotfix-side proxy to the shared Mongo.DBProxy, adding this
 * proxy's Database as the first argument, so a subclass only has to supply which database it
 * targets. Each operation comes in two overloads, one taking a LINQ expression filter and one
 * taking a driver FilterDefinition, and both forward their arguments unchanged. No state is held
 * here besides Database, so ordering and error handling are whatever Mongo.DBProxy does. Every
 * call uses the null-conditional operator, so each method returns null instead of a task while
 * Mongo.DBProxy is unset.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ETModel;
using MongoDB.Driver;

namespace ETHotfix
{
    public abstract class AMongoDBProxy : IMongoDBProxy
    {
        public override ETTask InsertAsync<T>(T value)
        {
            // Awaiting callers get a null task rather than an exception here when Mongo.DBProxy is
            // null.
            return Mongo.DBProxy?.InsertAsync(this.Database, value);
        }
        
        public override ETTask InsertManyAsync<T>(List<T> values)
        {
            // The whole list goes to the shared proxy in a single call.
            return Mongo.DBProxy?.InsertManyAsync(this.Database, values);
        }

        /// <summary>
        /// Resolves to the count the shared proxy reports; DeleteManyAsync below is the separate
        /// multi-document form.
        /// </summary>
        public override ETTask<long> DeleteAsync<T>(Expression<Func<T, bool>> filter)
        {
            return Mongo.DBProxy?.DeleteAsync(this.Database, filter);
        }

        public override ETTask<long> DeleteAsync<T>(FilterDefinition<T> filter)
        {
            return Mongo.DBProxy?.DeleteAsync(this.Database, filter);
        }

        public override ETTask<long> DeleteManyAsync<T>(Expression<Func<T, bool>> filter)
        {
            return Mongo.DBProxy?.DeleteManyAsync(this.Database, filter);
        }

        public override ETTask<long> DeleteManyAsync<T>(FilterDefinition<T> filter)
        {
            return Mongo.DBProxy?.DeleteManyAsync(this.Database, filter);
        }

        /// <summary>
        /// isUpsert defaults to false for updates, so a filter that matches nothing inserts nothing
        /// unless the caller asks for it.
        /// </summary>
        public override ETTask<long> UpdateAsync<T>(Expression<Func<T, bool>> filter, UpdateDefinition<T> update,
            bool isUpsert = false)
        {
            return Mongo.DBProxy?.UpdateAsync(this.Database, filter, update, isUpsert);
        }

        public override ETTask<long> UpdateAsync<T>(FilterDefinition<T> filter, UpdateDefinition<T> update,
            bool isUpsert = false)
        {
            return Mongo.DBProxy?.UpdateAsync(this.Database, filter, update, isUpsert);
        }

        public override ETTask<long> UpdateManyAsync<T>(Expression<Func<T, bool>> filter, UpdateDefinition<T> update,
            bool isUpsert = false)
        {
            return Mongo.DBProxy?.UpdateManyAsync(this.Database, filter, update, isUpsert);
        }

        public override ETTask<long> UpdateManyAsync<T>(FilterDefinition<T> filter, UpdateDefinition<T> update,
            bool isUpsert = false)
        {
            return Mongo.DBProxy?.UpdateManyAsync(this.Database, filter, update, isUpsert);
        }

        /// <summary>
        /// Unlike the update methods, replace defaults isUpsert to true, so a missing document is
        /// created unless the caller passes false.
        /// </summary>
        public override ETTask<long> ReplaceAsync<T>(Expression<Func<T, bool>> filter, T replace, bool isUpsert = true)
        {
            return Mongo.DBProxy?.ReplaceAsync(this.Database, filter, replace, isUpsert);
        }
        
        public override ETTask<long> ReplaceAsync<T>(FilterDefinition<T> filter, T replace, bool isUpsert = true)
        {
            return Mongo.DBProxy?.ReplaceAsync(this.Database, filter, replace, isUpsert);
        }

        /// <summary>
        /// Returns a single T; sort and project are passed by name and may both stay null.
        /// </summary>
        public override ETTask<T> FindAsync<T>(Expression<Func<T, bool>> filter, SortDefinition<T> sort = null, ProjectionDefinition<T> project = null)
        {
            return Mongo.DBProxy?.FindAsync(this.Database, filter, sort: sort, project: project);
        }

        public override ETTask<T> FindAsync<T>(FilterDefinition<T> filter, SortDefinition<T> sort = null, ProjectionDefinition<T> project = null)
        {
            return Mongo.DBProxy?.FindAsync(this.Database, filter, sort: sort, project: project);
        }
        
        /// <summary>
        /// With the defaults, at most 500 documents are returned starting from the first, so larger
        /// result sets need explicit limit and skip values.
        /// </summary>
        public override ETTask<List<T>> FindManyAsync<T>(Expression<Func<T, bool>> filter, SortDefinition<T> sort = null, ProjectionDefinition<T> project = null, int limit = 500, int skip = 0)
        {
            return Mongo.DBProxy?.FindManyAsync(this.Database, filter, sort, project, limit, skip);
        }
        
        public override ETTask<List<T>> FindManyAsync<T>(FilterDefinition<T> filter, SortDefinition<T> sort = null, ProjectionDefinition<T> project = null, int limit = 500, int skip = 0)
        {
            return Mongo.DBProxy?.FindManyAsync(this.Database, filter, sort, project, limit, skip);
        }

        public override ETTask<long> CountAsync<T>(Expression<Func<T, bool>> filter)
        {
            return Mongo.DBProxy?.CountAsync(this.Database, filter);
        }

        public override ETTask<long> CountAsync<T>(FilterDefinition<T> filter)
        {
            return Mongo.DBProxy?.CountAsync(this.Database, filter);
        }

        /// <summary>
        /// Takes no filter; only the type argument and Database reach the shared proxy.
        /// </summary>
        public override ETTask<long> TotalAsync<T>()
        {
            return Mongo.DBProxy?.TotalAsync<T>(this.Database);
        }
    }
}
