/*
 * Extension methods on DBComponent that run MongoDB collection operations (insert, delete, update,
 * replace, find, count and index management), each serialized through the component's Executor.
 * Every async operation first fills in the collection name (the type name when none is given),
 * then awaits a worker from Executor.Wait, calls the driver inside a using block and releases the
 * worker when the block exits. The overloads that take lambdas or JSON strings only wrap those
 * into driver filter, sort, projection or update definitions and forward to the FilterDefinition
 * overload. Unload relies on this holding of the Executor to know when queued writes are done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ETModel;
using MongoDB.Bson;
using MongoDB.Driver;

namespace ETHotfix
{
    public static class DBComponentSystem
    {
        /// <summary>
        /// Polls every 100 ms until the Executor reports Empty, so the task finishes only after
        /// every operation holding or waiting on a worker has released it; with nothing pending it
        /// logs both messages and returns without waiting.
        /// </summary>
        public static async ETTask Unload(this DBComponent self)
        {
            Log.Info("等待数据写入MongoDB。");
            while (!self.Executor.Empty)
            {
                await TimerComponent.Instance.WaitAsync(100);
            }
            Log.Info("数据已全部写入MongoDB。");
        }

        /// <summary>
        /// Awaits a worker from the Executor under the given name; callers must dispose the result,
        /// which the using blocks below do even when the driver call throws.
        /// </summary>
        private static ETTask<CorWorker> Wait(this DBComponent self, string name, long index = -1)
        {
            return self.Executor.Wait(name);
        }

        /// <summary>
        /// Falls back to the document type's name for a null or empty collection, so
        /// InsertAsync&lt;Player&gt;(db, p) writes to the collection "Player".
        /// </summary>
        private static string NotEmpty<T>(string collection)
        {
            return string.IsNullOrEmpty(collection) ? typeof(T).Name : collection;
        }

        /// <summary>
        /// Derives a non-negative number from the collection name's string hash; it is passed as
        /// the index argument of Wait.
        /// </summary>
        private static long INDEX(string collection)
        {
            return Math.Abs(collection.GetHashCode());
        }

        /// <summary>
        /// 插入
        /// </summary>
        public static async ETTask InsertAsync<T>(this DBComponent self, string database, T document, string collection = null)
        {
            // The collection must be resolved before INDEX is computed, because INDEX calls
            // GetHashCode on it and a null name would throw.
            collection = NotEmpty<T>(collection);

            using (await self.Wait("MongoInsertAsync", INDEX(collection)))
            {
                await self.GetCollection<T>(database, collection).InsertOneAsync(document);
            }
        }

        /// <summary>
        /// 批量插入
        /// </summary>
        public static async ETTask InsertManyAsync<T>(this DBComponent self, string database, IEnumerable<T> documents, string collection = null)
        {
            collection = NotEmpty<T>(collection);

            using (await self.Wait("MongoInsertManyAsync", INDEX(collection)))
            {
                await self.GetCollection<T>(database, collection).InsertManyAsync(documents);
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        public static async ETTask<long> DeleteAsync<T>(this DBComponent self, string database, FilterDefinition<T> filter, string collection = null)
        {
            collection = NotEmpty<T>(collection);

            using (await self.Wait("MongoDeleteAsync", INDEX(collection)))
            {
                // Deletes at most the first matching document; returns -1 rather than a count when
                // the write was not acknowledged, so callers cannot tell that case apart from a
                // real count by sign alone unless they check for negatives.
                DeleteResult t = await self.GetCollection<T>(database, collection).DeleteOneAsync(filter);
                return t.IsAcknowledged ? t.DeletedCount : -1;
            }
        }
        /// <summary>
        /// Lambda form: the expression is translated by the driver, e.g. x =&gt; x.Id == 5 becomes
        /// the filter { Id: 5 } for a mapped Id field.
        /// </summary>
        public static ETTask<long> DeleteAsync<T>(this DBComponent self, string database, Expression<Func<T, bool>> filter, string collection = null)
        {
            return self.DeleteAsync(database, new ExpressionFilterDefinition<T>(filter), collection);
        }
        /// <summary>
        /// JSON form: the string is parsed as a filter document such as "{ Level: { $lt: 10 } }".
        /// </summary>
        public static ETTask<long> DeleteAsync<T>(this DBComponent self, string database, string filterJson, string collection = null)
        {
            return self.DeleteAsync(database, new JsonFilterDefinition<T>(filterJson), collection);
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        public static async ETTask<long> DeleteManyAsync<T>(this DBComponent self, string database, FilterDefinition<T> filter, string collection = null)
        {
            collection = NotEmpty<T>(collection);

            using (await self.Wait("MongoDeleteManyAsync", INDEX(collection)))
            {
                // Removes every match; an empty filter {} removes all documents in the collection.
                DeleteResult t = await self.GetCollection<T>(database,collection).DeleteManyAsync(filter);
                return t.IsAcknowledged ? t.DeletedCount : -1;
            }
        }
        public static ETTask<long> DeleteManyAsync<T>(this DBComponent self, string database, Expression<Func<T, bool>> filter, string collection = null)
        {
            return self.DeleteManyAsync(database, new ExpressionFilterDefinition<T>(filter), collection);
        }
        public static ETTask<long> DeleteManyAsync<T>(this DBComponent self, string database, string filterJson, string collection = null)
        {
            return self.DeleteManyAsync(database, new JsonFilterDefinition<T>(filterJson), collection);
        }

        /// <summary>
        /// 更新一条
        /// </summary>
        public static async ETTask<long> UpdateAsync<T>(this DBComponent self, string database, FilterDefinition<T> filter, UpdateDefinition<T> update, bool isUpsert = false, string collection = null)
        {
            collection = NotEmpty<T>(collection);

            using (await self.Wait("MongoUpdateAsync", INDEX(collection)))
            {
                // Upserts are off by default here; with isUpsert true and no match, a new document
                // is inserted.
                UpdateResult t = await self.GetCollection<T>(database, collection).UpdateOneAsync(filter, update, new UpdateOptions { IsUpsert = isUpsert });
                // ModifiedCount counts only documents whose values actually changed, so a match
                // that already holds the new values returns 0, and an upserted insert also reports
                // 0 modified.
                return t.IsAcknowledged ? t.ModifiedCount : -1;
            }
        }
        public static ETTask<long> UpdateAsync<T>(this DBComponent self, string database, Expression<Func<T, bool>> filter, UpdateDefinition<T> update, bool isUpsert = false, string collection = null)
        {
            return self.UpdateAsync(database, new ExpressionFilterDefinition<T>(filter), update, isUpsert, collection);
        }

        public static ETTask<long> UpdateAsync<T>(this DBComponent self, string database, string filterJson, string updateJson, bool isUpsert = false, string collection = null)
        {
            // The update string is cast to an update definition, e.g. "{ $set: { Level: 2 } }".
            return self.UpdateAsync(database, new JsonFilterDefinition<T>(filterJson), (UpdateDefinition<T>)updateJson, isUpsert, collection);
        }


        /// <summary>
        /// 更新多条
        /// </summary>
        public static async ETTask<long> UpdateManyAsync<T>(this DBComponent self, string database, FilterDefinition<T> filter, UpdateDefinition<T> update, bool isUpsert = false, string collection = null)
        {
            collection = NotEmpty<T>(collection);

            using (await self.Wait("MongoUpdateManyAsync", INDEX(collection)))
            {
                // Applies the same update to every matching document; the -1 rule for
                // unacknowledged writes matches UpdateAsync.
                UpdateResult t = await self.GetCollection<T>(database, collection).UpdateManyAsync(filter, update, new UpdateOptions { IsUpsert = isUpsert });
                return t.IsAcknowledged ? t.ModifiedCount : -1;
            }
        }

        public static ETTask<long> UpdateManyAsync<T>(this DBComponent self, string database, Expression<Func<T, bool>> filter, UpdateDefinition<T> update, bool isUpsert = false, string collection = null)
        {
            return self.UpdateManyAsync(database, new ExpressionFilterDefinition<T>(filter), update, isUpsert, collection);
        }

        public static ETTask<long> UpdateManyAsync<T>(this DBComponent self, string database, string filterJson, string updateJson, bool isUpsert = false, string collection = null)
        {
            return self.UpdateManyAsync(database, new JsonFilterDefinition<T>(filterJson), (UpdateDefinition<T>)updateJson, isUpsert, collection);
        }

        /// <summary>
        /// 替换一条
        /// </summary>
        public static async ETTask<long> ReplaceAsync<T>(this DBComponent self, string database, FilterDefinition<T> filter, T replace, bool isUpsert = true, string collection = null)
        {
            // Replace defaults to upsert, unlike the update methods, so a missing document is
            // inserted whole.
            collection = NotEmpty<T>(collection);

            using (await self.Wait("MongoReplaceAsync", INDEX(collection)))
            {
                // Swaps the whole first matching document for replace; fields not present in
                // replace are lost.
                ReplaceOneResult t = await self.GetCollection<T>(database, collection).ReplaceOneAsync(filter, replace, new ReplaceOptions() {IsUpsert = isUpsert});
                return t.IsAcknowledged ? t.ModifiedCount : -1;
            }
        }
        public static ETTask<long> ReplaceAsync<T>(this DBComponent self, string database, Expression<Func<T, bool>> filter, T replace, bool isUpsert = true, string collection = null)
        {
            return self.ReplaceAsync(database, new ExpressionFilterDefinition<T>(filter), replace, isUpsert, collection);

        }

        public static ETTask<long> ReplaceAsync<T>(this DBComponent self, string database, string filterJson, T replace, bool isUpsert = true, string collection = null)
        {
            return self.ReplaceAsync(database, new JsonFilterDefinition<T>(filterJson), replace, isUpsert, collection);
        }

        public static async ETTask<T> FindAsync<T>(this DBComponent self, string database, FilterDefinition<T> filter, SortDefinition<T> sort = null, ProjectionDefinition<T, T> project = null, string collection = null)
        {
            collection = NotEmpty<T>(collection);

            using (await self.Wait("MongoFindAsync", INDEX(collection)))
            {
                // Limit 1 makes the server return at most one document; FirstOrDefaultAsync yields
                // default(T), null for class types, when nothing matches, and the sort decides
                // which match comes first.
                return await(await self.GetCollection<T>(database, collection)
                    .FindAsync(filter,new FindOptions<T>{Limit = 1, Sort = sort, Projection = project})).FirstOrDefaultAsync();
            }
        }
        public static ETTask<T> FindAsync<T>(this DBComponent self, string database, Expression<Func<T, bool>> filter, SortDefinition<T> sort = null, ProjectionDefinition<T> project = null, string collection = null)
        {
            // The projection is cast to the two-type form the core overload expects, keeping the
            // result type T.
            return self.FindAsync(database, new ExpressionFilterDefinition<T>(filter), sort, (ProjectionDefinition<T, T>)project, collection);
        }
        public static ETTask<T> FindAsync<T>(this DBComponent self, string database, string filterJson, string sortJson = null, string projectJson = null, string collection = null)
        {
            // Sort and projection JSON strings are converted through casts to driver definitions,
            // e.g. sortJson "{ Score: -1 }" sorts by Score descending.
            return self.FindAsync(database, new JsonFilterDefinition<T>(filterJson), (SortDefinition<T>)sortJson, (ProjectionDefinition<T, T>)projectJson, collection);
        }

        public static async ETTask<List<T>> FindManyAsync<T>(this DBComponent self, string database, FilterDefinition<T> filter, SortDefinition<T> sort = null, ProjectionDefinition<T, T> project = null, int limit = 500, int skip = 0, string collection = null)
        {
            collection = NotEmpty<T>(collection);

            using (await self.Wait("MongoFindManyAsync", INDEX(collection)))
            {
                // Skip is applied before limit: with the defaults 500 and 0 the first 500 matches
                // come back; skip 500 returns matches 501 to 1000 in sort order. The cursor is
                // drained into a list while the worker is still held.
                return await(await self.GetCollection<T>(database, collection)
                    .FindAsync(filter, new FindOptions<T> { Limit = limit, Skip = skip, Sort = sort, Projection = project })).ToListAsync();
            }
        }
        public static ETTask<List<T>> FindManyAsync<T>(this DBComponent self, string database, Expression<Func<T, bool>> filter, SortDefinition<T> sort = null, ProjectionDefinition<T> project = null, int limit = 500, int skip = 0, string collection = null)
        {
            return self.FindManyAsync(database, new ExpressionFilterDefinition<T>(filter), sort, (ProjectionDefinition<T, T>)project, limit, skip, collection);
        }
        public static ETTask<List<T>> FindManyAsync<T>(this DBComponent self, string database, string filterJson, string sortJson = null, string projectJson = null, int limit = 500, int skip = 0, string collection = null)
        {
            return self.FindManyAsync(database, new JsonFilterDefinition<T>(filterJson), (SortDefinition<T>)sortJson, (ProjectionDefinition<T, T>)projectJson, limit, skip, collection);
        }

        public static async ETTask<long> CountAsync<T>(this DBComponent self, string database, FilterDefinition<T> filter, string collection = null)
        {
            collection = NotEmpty<T>(collection);

            using (await self.Wait("MongoCountAsync", INDEX(collection)))
            {
                // CountDocumentsAsync counts matches exactly by running the filter on the server.
                return (await self.GetCollection<T>(database, collection).CountDocumentsAsync(filter));
            }
        }
        public static ETTask<long> CountAsync<T>(this DBComponent self, string database, Expression<Func<T, bool>> filter, string collection = null)
        {
            return self.CountAsync(database, new ExpressionFilterDefinition<T>(filter), collection);
        }
        public static ETTask<long> CountAsync<T>(this DBComponent self, string database, string filterJson, string collection = null)
        {
            return self.CountAsync(database, new JsonFilterDefinition<T>(filterJson), collection);
        }

        public static async ETTask<long> TotalAsync<T>(this DBComponent self, string database, string collection = null)
        {
            collection = NotEmpty<T>(collection);

            using (await self.Wait("MongoTotalAsync", INDEX(collection)))
            {
                // Takes no filter; EstimatedDocumentCountAsync reads collection metadata, so the
                // number can differ from an exact count.
                return (await self.GetCollection<T>(database, collection).EstimatedDocumentCountAsync());
            }
        }

        public static ETTask<string> CreateIndexAsync<T>(this DBComponent self, string database, string indexJson, string collection = null)
        {
            // The JSON string is converted to index keys, e.g. "{ Name: 1 }" for an ascending
            // index on Name; the result is the created index's name.
            return self.CreateIndexAsync<T>(database, new CreateIndexModel<T>(indexJson), collection);
        }

        public static ETTask<string> CreateIndexAsync<T>(this DBComponent self, string database, IndexKeysDefinition<T> definition, string collection = null)
        {
            return self.CreateIndexAsync<T>(database, new CreateIndexModel<T>(definition), collection);
        }

        public static async ETTask<string> CreateIndexAsync<T>(this DBComponent self, string database, CreateIndexModel<T> model, string collection = null)
        {
            collection = NotEmpty<T>(collection);

            using (await self.Wait("MongoCreateIndexAsync", INDEX(collection)))
            {
                // Creating an index that already exists with the same keys and options returns its
                // name without error.
                return await self.GetCollection<T>(database, collection).Indexes.CreateOneAsync(model);
                
            }
        }

        public static ETTask<IEnumerable<string>> CreateIndexesAsync<T>(this DBComponent self, string database, IEnumerable<string> indexJsons, string collection = null)
        {
            // Select is lazy, so the models are built only when the driver enumerates them, after
            // the worker has been acquired.
            return self.CreateIndexesAsync<T>(database, indexJsons.Select(x => new CreateIndexModel<T>(x)), collection);
        }

        public static async ETTask<IEnumerable<string>> CreateIndexesAsync<T>(this DBComponent self, string database, IEnumerable<CreateIndexModel<T>> models, string collection = null)
        {
            collection = NotEmpty<T>(collection);

            using (await self.Wait("MongoCreateIndexesAsync", INDEX(collection)))
            {
                // Returns the names of the created indexes in the order the models were given.
                return await self.GetCollection<T>(database, collection)
                    .Indexes.CreateManyAsync(models);
            }
        }

        public static async ETTask<IEnumerable<BsonDocument>> GetIndexesAsync<T>(this DBComponent self, string database, string collection = null)
        {
            collection = NotEmpty<T>(collection);

            using (await self.Wait("MongoGetIndexesAsync", INDEX(collection)))
            {
                // The index listing cursor is read fully into a list before the worker is
                // released.
                return await(await self.GetCollection<T>(database, collection)
                    .Indexes.ListAsync()).ToListAsync();
            }
        }

        public static async ETTask DropIndexAsync<T>(this DBComponent self, string database, string name, string collection = null)
        {
            collection = NotEmpty<T>(collection);

            using (await self.Wait("MongoDropIndexAsync", INDEX(collection)))
            {
                // name is the index name as returned by CreateIndexAsync, not its key JSON.
                await self.GetCollection<T>(database, collection).Indexes.DropOneAsync(name);
            }
        }

        public static async ETTask DropAllIndexAsync<T>(this DBComponent self, string database, string collection = null)
        {
            collection = NotEmpty<T>(collection);

            using (await self.Wait("MongoDropAllIndexAsync", INDEX(collection)))
            {
                // DropAllAsync removes every index except the one on _id, which MongoDB keeps.
                await self.GetCollection<T>(database, collection).Indexes.DropAllAsync();
            }
        }
    }
}
