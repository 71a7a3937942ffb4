using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace ETHotfix
{
	/// <summary>
	/// Runs the admin's DB requests (DBQueryRequest.cs) on the DB server through its find, update
	/// and replace messages, and checks their answers.
	/// </summary>
	public static class DBProxyHelper
	{
		/// <summary>
		/// The account data (User, ServerInfo, ServerRole and the account index) is shared by every
		/// dist, so it is taken to live in the common database (guessed).
		/// </summary>
		private static string Database => Mongo.Common.Database;

		private static Session Session => App.GetSession(Mongo.DBProxy.Address);

		private static string IdFilter(BsonValue id) => new BsonDocument("_id", id).ToJson();

		public static async ETTask<DBQueryJsonResponse> QueryAsync(DBQueryJsonRequest request)
		{
			DBFindManyResponse response = (DBFindManyResponse) await Session.Call(new DBFindManyRequest
			{
				Database = Database, Collection = request.CollectionName,
				FilterJson = request.Filter, ProjectJson = request.Projection, Limit = 500,
			});
			List<BsonDocument> documents = MongoList<BsonDocument>.FromBson(response.Documents) ?? new List<BsonDocument>();
			return new DBQueryJsonResponse { JsonList = documents.Select(d => d.ToJson()).ToList() };
		}

		/// <summary>
		/// The pair's row is keyed by its server role id (the server id followed by the role id) and
		/// replaced, or created, whole.
		/// </summary>
		public static async ETTask<DBReplaceResponse> QueryAsync(ServerIndexUpsertRequest request)
		{
			ServerAccountToRole pair = request.Pair;
			pair.ServerId = request.ServerId;
			pair.Id = long.Parse($"{request.ServerId}{pair.RoleId}");
			return (DBReplaceResponse) await Session.Call(new DBReplaceRequest
			{
				Database = Database, Collection = nameof(ServerAccountToRole),
				FilterJson = IdFilter(pair.Id), Document = MongoValue<ServerAccountToRole>.ToBson(pair), IsUpsert = true,
			});
		}

		/// <summary>
		/// The requests run one after another, each answered in its place.
		/// </summary>
		public static async ETTask<List<DBResponse>> Query(DBQueryRequest request)
		{
			List<DBResponse> responses = new List<DBResponse>();
			foreach (IRequest item in request.Requests)
			{
				responses.Add(await Query(item));
			}

			return responses;
		}

		public static async ETTask<DBResponse> Query(IRequest request)
		{
			switch (request)
			{
				case DBQueryByIdRequest byId:
					return new DBResponse { Document = await FindById(byId.CollectionName, byId.Id) };
				case DBIncreaseByIdRequest increase:
					await Session.Call(new DBUpdateRequest
					{
						Database = Database, Collection = increase.CollectionName, FilterJson = IdFilter(increase.Id),
						UpdateJson = new BsonDocument("$inc", new BsonDocument(increase.FieldName, increase.Amount)).ToJson(),
						IsUpsert = increase.AutoCreate,
					});
					DBIncreaseByIdResponse response = new DBIncreaseByIdResponse
					{
						FieldName = increase.FieldName, Document = await FindById(increase.CollectionName, increase.Id)
					};
					if (response.Document == null)
					{
						response.Error = ErrorCode.ERR_DBNotFound;
						response.Message = $"{increase.CollectionName} {increase.Id} not found";
					}

					return response;
				default:
					throw new ArgumentException($"not a DB request: {request.GetType().Name}");
			}
		}

		private static async ETTask<BsonDocument> FindById(string collection, BsonValue id)
		{
			DBFindResponse response = (DBFindResponse) await Session.Call(new DBFindRequest
			{
				Database = Database, Collection = collection, FilterJson = IdFilter(id),
			});
			return MongoValue<BsonDocument>.FromBson(response.Document);
		}

		public static void CheckResponseError(this IResponse response)
		{
			if (response.Error != ErrorCode.ERR_Success)
			{
				throw new RpcException(response.Error, response.Message);
			}
		}

		public static DBResponse CheckResError(this DBResponse response)
		{
			response.CheckResponseError();
			return response;
		}

		/// <summary>
		/// The answered document as T, or default when none was found.
		/// </summary>
		public static T CheckResError<T>(this DBResponse response)
		{
			response.CheckResponseError();
			return response.Document == null ? default : BsonSerializer.Deserialize<T>(response.Document);
		}

		public static T ToObject<T>(this string json)
		{
			return BsonSerializer.Deserialize<T>(json);
		}
	}
}
