/*
 * Client side of the database RPC: each typed call becomes a request sent to the DB server at
 * Address and is answered through a pending ETTask. A public call increments Cookie, stores a new
 * task in Tasks under that key, starts the matching Inner coroutine without awaiting it and
 * returns the task at once. The Inner method opens a session, awaits the response, and completes
 * the task through SetResult or SetException, both of which remove the key. Filter overloads chain
 * from expression to FilterDefinition to JSON string, and the collection name is always
 * typeof(T).Name. Unload waits until Tasks is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ETModel;
using MongoDB.Driver;

namespace ETHotfix
{
	[ObjectSystem]
	public class DBProxyComponentSystem : AwakeSystem<DBProxyComponent>
	{
		/// <summary>
		/// Creation hook: delegates to the Awake extension below, which loads settings and
		/// registers this component as Mongo.DBProxy.
		/// </summary>
		public override void Awake(DBProxyComponent self)
		{
			self.Awake();
		}
	}

	[ObjectSystem]
	public class DBProxyComponentLoadSystem : LoadSystem<DBProxyComponent>
	{
		/// <summary>
		/// Load hook: delegates to the Load extension, so Address and the four database objects are
		/// set again whenever this event fires.
		/// </summary>
		public override void Load(DBProxyComponent self)
		{
			self.Load();
		}
	}

	/// <summary>
	/// 数据库代理
	/// </summary>
	public static class DBProxyComponentEx
	{
		/// <summary>
		/// Load runs first so that Address and the database objects are in place before the
		/// component becomes reachable through Mongo.DBProxy.
		/// </summary>
		public static void Awake(this DBProxyComponent self)
		{
			self.Load();
			Mongo.DBProxy = self;
		}

		public static void Load(this DBProxyComponent self)
		{
			// Every Inner method opens its session with this address, so a new value takes effect
			// on the next request sent.
			self.Address = App.Config.MongoServer.InnerIPPort;

			//初始化不同类型的数据库
			Mongo.Log = new MongoLogDB();//日志数据
			Mongo.Admin = new MongoAdminDB();//Admin数据
			Mongo.Common = new MongoCommonDB();//公共数据
			Mongo.Charge = new MongoChargeDB();//充值数据
		}

		/// <summary>
		/// Polls every 100 ms while any request is still pending in Tasks and returns right away
		/// when none are; it keeps waiting as long as any entry remains.
		/// </summary>
		public static async ETTask Unload(this DBProxyComponent self)
		{
			Log.Info("等待MongoDB任务写入。");
			while (self.Tasks.Count > 0)
			{
				await TimerComponent.Instance.WaitAsync(100);
			}
			Log.Info("MongoDB任务已全部写入。");
		}

		/// <summary>
		/// Completes a valueless task. The key is removed before completion so continuations and
		/// Unload see it gone; an unknown or already removed key is ignored, so a second completion
		/// for the same key does nothing.
		/// </summary>
		private static void SetResult(this DBProxyComponent self, long key)
		{
			if (self.Tasks.TryGetValue(key, out ETTask task))
			{
				self.Tasks.Remove(key);
				task.SetResult();
			}
		}
		
		/// <summary>
		/// Completes a typed task; the stored ETTask is cast to ETTask&lt;T&gt;, so T must be the
		/// type the task was created with (long for counts, List&lt;T&gt; for FindMany), otherwise
		/// the cast throws.
		/// </summary>
		private static void SetResult<T>(this DBProxyComponent self, long key, T value)
		{
			if (self.Tasks.TryGetValue(key, out ETTask task))
			{
				self.Tasks.Remove(key);
				((ETTask<T>)task).SetResult(value);
			}
		}

		/// <summary>
		/// Fails the pending task with the caught exception, removing its key first; keys no longer
		/// in Tasks are ignored.
		/// </summary>
		private static void SetException(this DBProxyComponent self, long key, Exception exception)
		{
			if (self.Tasks.TryGetValue(key, out ETTask task))
			{
				self.Tasks.Remove(key);
				task.SetException(exception);
			}
		}

		#region 插入

		public static ETTask InsertAsync<T>(this DBProxyComponent self, string database, T document)
		{
			// Cookie is pre-incremented to give a fresh key, e.g. 41 becomes 42 and the task is
			// stored under 42.
			++self.Cookie;
			long key = self.Cookie;
			ETTask task = ETTask.Create(true);
			// The task is registered before the coroutine starts so that a completion coming from
			// InsertInner finds its key.
			self.Tasks.Add(key, task);
			// Coroutine starts InsertInner without awaiting it; the caller receives the task
			// before the request has been answered.
			self.InsertInner(key, database, document).Coroutine();
			return task;
		}
		
		/// <summary>
		/// Sends the document as BSON to the collection named after T, e.g. a class named Player
		/// goes to collection "Player". The response body is not read; a returned call alone
		/// completes the task.
		/// </summary>
		private static async ETVoid InsertInner<T>(this DBProxyComponent self, long key, string database, T document)
		{
			try
			{
				// Failures from opening the session or from the call are caught below and passed
				// to the caller's task instead of escaping the coroutine.
				Session session = App.GetSession(self.Address);
				DBInsertResponse response = (DBInsertResponse) await session.Call(new DBInsertRequest
				{
					Database = database, Collection = typeof (T).Name, 
					Document = MongoValue<T>.ToBson(document)
				});
				self.SetResult(key);
			}
			catch (Exception e)
			{
				self.SetException(key, e);
			}
		}

		#endregion

		#region 批量插入

		/// <summary>
		/// Same pending-task pattern as InsertAsync; the whole list is serialized with MongoList
		/// and sent in a single request.
		/// </summary>
		public static ETTask InsertManyAsync<T>(this DBProxyComponent self, string database, List<T> insert)
		{
			++self.Cookie;
			long key = self.Cookie;
			ETTask task = ETTask.Create(true);
			self.Tasks.Add(key, task);
			self.InsertManyInner(key, database, insert).Coroutine();
			return task;
		}
		
		private static async ETVoid InsertManyInner<T>(this DBProxyComponent self, long key, string database, List<T> documents)
		{
			try
			{
				Session session = App.GetSession(self.Address);
				DBInsertManyResponse response = (DBInsertManyResponse) await session.Call(new DBInsertManyRequest
				{
					Database = database, Collection = typeof (T).Name, 
					Documents = MongoList<T>.ToBson(documents)
				});
				self.SetResult(key);
			}
			catch (Exception e)
			{
				self.SetException(key, e);
			}
		}

		#endregion

		#region 删除

		/// <summary>
		/// Serializes the filter to JSON and forwards to the string overload, which is where the
		/// task is registered.
		/// </summary>
		public static ETTask<long> DeleteAsync<T>(this DBProxyComponent self, string database,
			FilterDefinition<T> filter)
		{
			return self.DeleteAsync<T>(database, Mongo.ToJson(filter));
		}

		/// <summary>
		/// Wraps the expression in an ExpressionFilterDefinition, then goes through the
		/// FilterDefinition overload to reach JSON.
		/// </summary>
		public static ETTask<long> DeleteAsync<T>(this DBProxyComponent self, string database,
			Expression<Func<T, bool>> filter)
		{
			return self.DeleteAsync(database, new ExpressionFilterDefinition<T>(filter));
		}

		public static ETTask<long> DeleteAsync<T>(this DBProxyComponent self, string database,
			string filterJson)
		{
			++self.Cookie;
			long key = self.Cookie;
			ETTask<long> task = ETTask.Create<long>(true);
			self.Tasks.Add(key, task);
			self.DeleteInner<T>(key, database, filterJson).Coroutine();
			return task;
		}
		
		private static async ETVoid DeleteInner<T>(this DBProxyComponent self, long key, string database, string filterJson)
		{
			try
			{
				Session session = App.GetSession(self.Address);
				DBDeleteResponse response = (DBDeleteResponse) await session.Call(new DBDeleteRequest
				{
					Database = database, Collection = typeof (T).Name, 
					FilterJson = filterJson
				});
				// The task resolves to the long that the delete handler put in response.Result.
				self.SetResult(key, response.Result);
			}
			catch (Exception e)
			{
				self.SetException(key, e);
			}
		}

		#endregion

		#region 批量删除

		/// <summary>
		/// Delete-many mirrors the delete overloads; only the request and response types differ.
		/// </summary>
		public static ETTask<long> DeleteManyAsync<T>(this DBProxyComponent self, string database,
			FilterDefinition<T> filter)
		{
			return self.DeleteManyAsync<T>(database, Mongo.ToJson(filter));
		}

		public static ETTask<long> DeleteManyAsync<T>(this DBProxyComponent self, string database,
			Expression<Func<T, bool>> filter)
		{
			return self.DeleteManyAsync(database, new ExpressionFilterDefinition<T>(filter));
		}

		public static ETTask<long> DeleteManyAsync<T>(this DBProxyComponent self, string database,
			string filterJson)
		{
			++self.Cookie;
			long key = self.Cookie;
			ETTask<long> task = ETTask.Create<long>(true);
			self.Tasks.Add(key, task);
			self.DeleteManyInner<T>(key, database, filterJson).Coroutine();
			return task;
		}
		
		private static async ETVoid DeleteManyInner<T>(this DBProxyComponent self, long key, string database, string filterJson)
		{
			try
			{
				Session session = App.GetSession(self.Address);
				DBDeleteManyResponse response = (DBDeleteManyResponse) await session.Call(new DBDeleteManyRequest
				{
					Database = database, Collection = typeof (T).Name, 
					FilterJson = filterJson
				});
				self.SetResult(key, response.Result);
			}
			catch (Exception e)
			{
				self.SetException(key, e);
			}
		}

		#endregion

		#region 更新

		/// <summary>
		/// Both filter and update definitions are turned into JSON; isUpsert is passed through
		/// unchanged to the request.
		/// </summary>
		public static ETTask<long> UpdateAsync<T>(this DBProxyComponent self, string database,
			FilterDefinition<T> filter, UpdateDefinition<T> update, bool isUpsert = false)
		{
			return self.UpdateAsync<T>(database, Mongo.ToJson(filter), Mongo.ToJson(update), isUpsert);
		}

		/// <summary>
		/// Expression filters are wrapped and sent through the FilterDefinition overload; the
		/// update stays a definition until then.
		/// </summary>
		public static ETTask<long> UpdateAsync<T>(this DBProxyComponent self, string database,
			Expression<Func<T, bool>> filter, UpdateDefinition<T> update, bool isUpsert = false)
		{
			return self.UpdateAsync(database, new ExpressionFilterDefinition<T>(filter), update, isUpsert);
		}

		public static ETTask<long> UpdateAsync<T>(this DBProxyComponent self, string database,
			string filterJson, string updateJson, bool isUpsert = false)
		{
			++self.Cookie;
			long key = self.Cookie;
			ETTask<long> task = ETTask.Create<long>(true);
			self.Tasks.Add(key, task);
			self.UpdateInner<T>(key, database, filterJson, updateJson, isUpsert).Coroutine();
			return task;
		}
		
		private static async ETVoid UpdateInner<T>(this DBProxyComponent self, long key, string database, string filterJson, string updateJson, bool isUpsert = false)
		{
			try
			{
				Session session = App.GetSession(self.Address);
				DBUpdateResponse response = (DBUpdateResponse) await session.Call(new DBUpdateRequest
				{
					Database = database, Collection = typeof (T).Name, 
					FilterJson = filterJson, UpdateJson = updateJson, IsUpsert = isUpsert,
				});
				// Resolves to response.Result, which the update handler sets from
				// DBComponentSystem.UpdateAsync.
				self.SetResult(key, response.Result);
			}
			catch (Exception e)
			{
				self.SetException(key, e);
			}
		}

		#endregion

		#region 批量更新

		/// <summary>
		/// Same path as UpdateAsync but with DBUpdateManyRequest, answered by the update-many
		/// handler.
		/// </summary>
		public static ETTask<long> UpdateManyAsync<T>(this DBProxyComponent self, string database,
			FilterDefinition<T> filter, UpdateDefinition<T> update, bool isUpsert = false)
		{
			return self.UpdateManyAsync<T>(database, Mongo.ToJson(filter), Mongo.ToJson(update), isUpsert);
		}

		public static ETTask<long> UpdateManyAsync<T>(this DBProxyComponent self, string database,
			Expression<Func<T, bool>> filter, UpdateDefinition<T> update, bool isUpsert = false)
		{
			return self.UpdateManyAsync(database, new ExpressionFilterDefinition<T>(filter), update, isUpsert);
		}

		public static ETTask<long> UpdateManyAsync<T>(this DBProxyComponent self, string database,
			string filterJson, string updateJson, bool isUpsert = false)
		{
			++self.Cookie;
			long key = self.Cookie;
			ETTask<long> task = ETTask.Create<long>(true);
			self.Tasks.Add(key, task);
			self.UpdateManyInner<T>(key, database, filterJson, updateJson, isUpsert).Coroutine();
			return task;
		}
		
		private static async ETVoid UpdateManyInner<T>(this DBProxyComponent self, long key, string database, string filterJson, string updateJson, bool isUpsert = false)
		{
			try
			{
				Session session = App.GetSession(self.Address);
				DBUpdateManyResponse response = (DBUpdateManyResponse) await session.Call(new DBUpdateManyRequest
				{
					Database = database, Collection = typeof (T).Name, 
					FilterJson = filterJson, UpdateJson = updateJson, IsUpsert = isUpsert,
				});
				self.SetResult(key, response.Result);
			}
			catch (Exception e)
			{
				self.SetException(key, e);
			}
		}

		#endregion

		#region 替换

		/// <summary>
		/// Only the filter becomes JSON; the replacement document stays typed until ReplaceInner
		/// encodes it with MongoValue.
		/// </summary>
		public static ETTask<long> ReplaceAsync<T>(this DBProxyComponent self, string database,
			FilterDefinition<T> filter, T replace, bool isUpsert = false)
		{
			return self.ReplaceAsync<T>(database, Mongo.ToJson(filter), replace, isUpsert);
		}

		public static ETTask<long> ReplaceAsync<T>(this DBProxyComponent self, string database,
			Expression<Func<T, bool>> filter, T replace, bool isUpsert = false)
		{
			return self.ReplaceAsync(database, new ExpressionFilterDefinition<T>(filter), replace, isUpsert);
		}

		public static ETTask<long> ReplaceAsync<T>(this DBProxyComponent self, string database,
			string filterJson, T replace, bool isUpsert = false)
		{
			++self.Cookie;
			long key = self.Cookie;
			ETTask<long> task = ETTask.Create<long>(true);
			self.Tasks.Add(key, task);
			self.ReplaceInner<T>(key, database, filterJson, replace, isUpsert).Coroutine();
			return task;
		}
		
		private static async ETVoid ReplaceInner<T>(this DBProxyComponent self, long key, string database, string filterJson, T document, bool isUpsert = false)
		{
			try
			{
				Session session = App.GetSession(self.Address);
				// The replace handler decodes Document back into a BsonDocument before replacing.
				DBReplaceResponse response = (DBReplaceResponse)await session.Call(new DBReplaceRequest
				{
					Database = database, Collection = typeof(T).Name, 
					FilterJson = filterJson, Document = MongoValue<T>.ToBson(document), IsUpsert = isUpsert,
				});
				self.SetResult(key, response.Result);
			}
			catch (Exception e)
			{
				self.SetException(key, e);
			}
		}
		#endregion

		#region 查询

		/// <summary>
		/// Sort and projection default to null and are passed on to Mongo.ToJson the same way as
		/// the filter.
		/// </summary>
		public static ETTask<T> FindAsync<T>(this DBProxyComponent self, string database,
			Expression<Func<T, bool>> filter, SortDefinition<T> sort = null, ProjectionDefinition<T> project = null)
		{
			return self.FindAsync(database, new ExpressionFilterDefinition<T>(filter), sort, project);
		}

		public static ETTask<T> FindAsync<T>(this DBProxyComponent self, string database,
			FilterDefinition<T> filter, SortDefinition<T> sort = null, ProjectionDefinition<T> project = null)
		{
			return self.FindAsync<T>(database, Mongo.ToJson(filter), Mongo.ToJson(sort), Mongo.ToJson(project));
		}

		/// <summary>
		/// The task is typed ETTask&lt;T&gt;, matching the SetResult&lt;T&gt; call in FindInner
		/// that delivers the decoded document.
		/// </summary>
		public static ETTask<T> FindAsync<T>(this DBProxyComponent self, string database,
			string filterJson, string sortJson = null, string projectJson = null)
		{
			++self.Cookie;
			long key = self.Cookie;
			ETTask<T> task = ETTask.Create<T>(true);
			self.Tasks.Add(key, task);
			self.FindInner<T>(key, database, filterJson, sortJson, projectJson).Coroutine();
			return task;
		}
		
		private static async ETVoid FindInner<T>(this DBProxyComponent self, long key, string database, string filterJson, string sortJson, string projectJson)
		{
			try
			{
				Session session = App.GetSession(self.Address);
				DBFindResponse response = (DBFindResponse) await session.Call(new DBFindRequest
				{
					Database = database, Collection = typeof(T).Name,
					FilterJson = filterJson, SortJson = sortJson, ProjectJson = projectJson,
				});
				// The server encodes its single document with MongoValue<BsonDocument>; decoding
				// here with MongoValue<T> turns it into the caller's type.
				T document = MongoValue<T>.FromBson(response.Document);
				self.SetResult(key, document);
			}
			catch (Exception e)
			{
				self.SetException(key, e);
			}
		}

		#endregion

		#region 批量查询

		/// <summary>
		/// By default at most 500 documents are requested, starting at offset 0; both values travel
		/// in the request to the server.
		/// </summary>
		public static ETTask<List<T>> FindManyAsync<T>(this DBProxyComponent self, string database,
			Expression<Func<T, bool>> filter, SortDefinition<T> sort = null, ProjectionDefinition<T> project = null,
			int limit = 500, int skip = 0)
		{
			return self.FindManyAsync(database, new ExpressionFilterDefinition<T>(filter), sort, project, limit,
				skip);
		}

		public static ETTask<List<T>> FindManyAsync<T>(this DBProxyComponent self, string database,
			FilterDefinition<T> filter, SortDefinition<T> sort = null, ProjectionDefinition<T> project = null,
			int limit = 500, int skip = 0)
		{
			return self.FindManyAsync<T>(database, Mongo.ToJson(filter), Mongo.ToJson(sort),Mongo.ToJson(project), limit, skip);
		}

		public static ETTask<List<T>> FindManyAsync<T>(this DBProxyComponent self, string database,
			string filterJson, string sortJson = null, string projectJson = null, int limit = 500, int skip = 0)
		{
			++self.Cookie;
			long key = self.Cookie;
			ETTask<List<T>> task = ETTask.Create<List<T>>(true);
			self.Tasks.Add(key, task);
			self.FindManyInner<T>(key, database, filterJson, sortJson, projectJson, limit, skip).Coroutine();
			return task;
		}
		
		private static async ETVoid FindManyInner<T>(this DBProxyComponent self, long key, string database, string filterJson, string sortJson, string projectJson, int limit, int skip)
		{
			try
			{
				Session session = App.GetSession(self.Address);
				DBFindManyResponse response = (DBFindManyResponse) await session.Call(new DBFindManyRequest
				{
					Database = database, Collection = typeof(T).Name, 
					FilterJson = filterJson, SortJson = sortJson, ProjectJson = projectJson, Limit = limit, Skip = skip,
				});
				// Decodes the list that the find-many handler packed with
				// MongoList<BsonDocument>.ToBson.
				List<T> documents = MongoList<T>.FromBson(response.Documents);
				self.SetResult(key, documents);
			}
			catch (Exception e)
			{
				self.SetException(key, e);
			}
		}

		#endregion

		#region 统计文档数

		/// <summary>
		/// Count overloads follow the delete pattern: expression to definition to JSON, then a
		/// DBCountRequest.
		/// </summary>
		public static ETTask<long> CountAsync<T>(this DBProxyComponent self, string database, FilterDefinition<T> filter)
		{
			return self.CountAsync<T>(database, Mongo.ToJson(filter));
		}

		public static ETTask<long> CountAsync<T>(this DBProxyComponent self, string database, Expression<Func<T, bool>> filter)
		{
			return self.CountAsync(database, new ExpressionFilterDefinition<T>(filter));
		}

		public static ETTask<long> CountAsync<T>(this DBProxyComponent self, string database, string filterJson)
		{
			++self.Cookie;
			long key = self.Cookie;
			ETTask<long> task = ETTask.Create<long>(true);
			self.Tasks.Add(key, task);
			self.CountInner<T>(key, database, filterJson).Coroutine();
			return task;
		}
		
		private static async ETVoid CountInner<T>(this DBProxyComponent self, long key, string database, string filterJson)
		{
			try
			{
				Session session = App.GetSession(self.Address);
				DBCountResponse response = (DBCountResponse) await session.Call(new DBCountRequest
				{
					Database = database, Collection = typeof(T).Name,
					FilterJson = filterJson,
				});
				self.SetResult(key, response.Result);
			}
			catch (Exception e)
			{
				self.SetException(key, e);
			}
		}
		
		/// <summary>
		/// Counts without a filter: the request carries only database and collection, and the task
		/// resolves to response.Result.
		/// </summary>
		public static ETTask<long> TotalAsync<T>(this DBProxyComponent self, string database)
		{
			++self.Cookie;
			long key = self.Cookie;
			ETTask<long> task = ETTask.Create<long>(true);
			self.Tasks.Add(key, task);
			self.TotalInner<T>(key, database).Coroutine();
			return task;
		}
		
		private static async ETVoid TotalInner<T>(this DBProxyComponent self, long key, string database)
		{
			try
			{
				Session session = App.GetSession(self.Address);
				DBTotalResponse response = (DBTotalResponse) await session.Call(new DBTotalRequest
				{
					Database = database, Collection = typeof(T).Name,
				});
				self.SetResult(key, response.Result);
			}
			catch (Exception e)
			{
				self.SetException(key, e);
			}
		}

		#endregion
	}
}
