/*
 * Declares the operations every database proxy implements, each generic over the document type T
 * and awaited through ETTask. Most come in pairs, one taking a lambda filter and one taking a
 * driver FilterDefinition, so callers may use either style.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using MongoDB.Driver;

namespace ETModel
{
    /// <summary>
    /// One MongoDB database (Log, Admin, Common, Charge) reached through the DB proxy.
    /// </summary>
    public abstract class IMongoDBProxy
    {
        /// <summary>
        /// None of the operations takes a database name, so this field is the only database
        /// identity a proxy carries here.
        /// </summary>
        public string Database;

        /// <summary>
        /// InsertManyAsync takes a List, so a batch must be gathered into one before the call.
        /// </summary>
        public abstract ETTask InsertAsync<T>(T value);
        public abstract ETTask InsertManyAsync<T>(List<T> values);
        public abstract ETTask<long> DeleteAsync<T>(Expression<Func<T, bool>> filter);
        public abstract ETTask<long> DeleteAsync<T>(FilterDefinition<T> filter);
        public abstract ETTask<long> DeleteManyAsync<T>(Expression<Func<T, bool>> filter);
        public abstract ETTask<long> DeleteManyAsync<T>(FilterDefinition<T> filter);
        /// <summary>
        /// Update forms do not upsert unless isUpsert is passed as true; the Replace forms below
        /// default the other way, to true.
        /// </summary>
        public abstract ETTask<long> UpdateAsync<T>(Expression<Func<T, bool>> filter, UpdateDefinition<T> update, bool isUpsert = false);
        public abstract ETTask<long> UpdateAsync<T>(FilterDefinition<T> filter, UpdateDefinition<T> update, bool isUpsert = false);
        public abstract ETTask<long> UpdateManyAsync<T>(Expression<Func<T, bool>> filter, UpdateDefinition<T> update, bool isUpsert = false);
        public abstract ETTask<long> UpdateManyAsync<T>(FilterDefinition<T> filter, UpdateDefinition<T> update, bool isUpsert = false);
        /// <summary>
        /// Replace upserts by default: with no match, the replacement is inserted unless isUpsert
        /// is false.
        /// </summary>
        public abstract ETTask<long> ReplaceAsync<T>(Expression<Func<T, bool>> filter, T replace, bool isUpsert = true);
        public abstract ETTask<long> ReplaceAsync<T>(FilterDefinition<T> filter, T replace, bool isUpsert = true);
        /// <summary>
        /// The optional sort and projection default to null.
        /// </summary>
        public abstract ETTask<T> FindAsync<T>(Expression<Func<T, bool>> filter, SortDefinition<T> sort = null, ProjectionDefinition<T> project = null);
        public abstract ETTask<T> FindAsync<T>(FilterDefinition<T> filter, SortDefinition<T> sort = null, ProjectionDefinition<T> project = null);
        /// <summary>
        /// Paging defaults to limit 500 and skip 0 unless the caller passes other values.
        /// </summary>
        public abstract ETTask<List<T>> FindManyAsync<T>(Expression<Func<T, bool>> filter, SortDefinition<T> sort = null, ProjectionDefinition<T> project = null, int limit = 500, int skip = 0);
        public abstract ETTask<List<T>> FindManyAsync<T>(FilterDefinition<T> filter, SortDefinition<T> sort = null, ProjectionDefinition<T> project = null, int limit = 500, int skip = 0);
        public abstract ETTask<long> CountAsync<T>(Expression<Func<T, bool>> filter);
        public abstract ETTask<long> CountAsync<T>(FilterDefinition<T> filter);
        /// <summary>
        /// Unlike CountAsync, takes no filter.
        /// </summary>
        public abstract ETTask<long> TotalAsync<T>();
    }
}
