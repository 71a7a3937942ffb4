// Stand-in for a MongoDB server (no registry serves one here). It speaks the part of the wire
// protocol that MongoDB.Driver uses for the calls the DB components make: the handshake (OP_QUERY
// or OP_MSG), then OP_MSG commands with BSON bodies, answered by Store from documents kept in memory.
// Start: dotnet run --project stubs/MongoServer -- --port 27017 (listens on 127.0.0.1).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoServer
{
    public static class Program
    {
        private const int OpReply = 1, OpQuery = 2004, OpMsg = 2013;
        private static int requestIds;

        public static void Main(string[] args)
        {
            int port = 27017;
            for (int i = 0; i + 1 < args.Length; ++i)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
            }
            TcpListener listener = Start(port);
            Console.WriteLine($"MongoDB stand-in listening on 127.0.0.1:{((IPEndPoint) listener.LocalEndpoint).Port}");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Listens on 127.0.0.1 (port 0 picks a free one) and serves each connection on its own task.</summary>
        public static TcpListener Start(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Store store = new Store();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(client, store));
                }
            });
            return listener;
        }

        private static async Task Serve(TcpClient client, Store store)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    byte[] header = new byte[16];
                    while (true)
                    {
                        await stream.ReadExactlyAsync(header);
                        int length = BitConverter.ToInt32(header, 0);
                        int requestId = BitConverter.ToInt32(header, 4);
                        int opCode = BitConverter.ToInt32(header, 12);
                        byte[] body = new byte[length - 16];
                        await stream.ReadExactlyAsync(body);
                        // Opcodes other than OP_MSG and OP_QUERY, OP_COMPRESSED among them, throw
                        // an exception that is not caught here, so the task ends and the
                        // connection closes; a real server also takes compressed messages once
                        // compression is agreed.
                        byte[] reply = opCode switch
                        {
                            OpMsg => HandleMsg(body, requestId, store),
                            OpQuery => HandleQuery(body, requestId, store),
                            _ => throw new InvalidDataException($"opCode {opCode} not served"),
                        };
                        if (reply != null)
                        {
                            await stream.WriteAsync(reply);
                        }
                    }
                }
                catch (Exception e) when (e is EndOfStreamException || e is IOException)
                {
                }
            }
        }

        /// <summary>OP_MSG: flag bits, then a body section (kind 0) and document sequences (kind 1) that join the body as arrays.</summary>
        private static byte[] HandleMsg(byte[] msg, int requestId, Store store)
        {
            uint flags = BitConverter.ToUInt32(msg, 0);
            int end = (flags & 1) != 0 ? msg.Length - 4 : msg.Length;
            BsonDocument command = null;
            List<(string, BsonArray)> sequences = new List<(string, BsonArray)>();
            int pos = 4;
            while (pos < end)
            {
                byte kind = msg[pos++];
                int size = BitConverter.ToInt32(msg, pos);
                if (kind == 0)
                {
                    command = ReadDocument(msg, pos, size);
                    pos += size;
                    continue;
                }
                int sequenceEnd = pos + size;
                pos += 4;
                int nameEnd = Array.IndexOf(msg, (byte) 0, pos);
                string name = System.Text.Encoding.UTF8.GetString(msg, pos, nameEnd - pos);
                BsonArray documents = new BsonArray();
                for (pos = nameEnd + 1; pos < sequenceEnd; pos += BitConverter.ToInt32(msg, pos))
                {
                    documents.Add(ReadDocument(msg, pos, BitConverter.ToInt32(msg, pos)));
                }
                sequences.Add((name, documents));
            }
            foreach ((string name, BsonArray documents) in sequences)
            {
                command[name] = documents;
            }

            BsonDocument result = store.Run(command);
            if ((flags & 2) != 0)
            {
                return null; // moreToCome: the client waits for no answer.
            }
            byte[] doc = result.ToBson();
            MemoryStream output = Begin(requestId, OpMsg);
            output.Write(BitConverter.GetBytes(0u));
            output.WriteByte(0);
            output.Write(doc);
            return Finish(output);
        }

        /// <summary>OP_QUERY, which the driver uses only for the first hello on a connection; answered with OP_REPLY.</summary>
        private static byte[] HandleQuery(byte[] msg, int requestId, Store store)
        {
            // The full collection name that OP_QUERY carries is skipped and never checked, so
            // every OP_QUERY is run as a command, whatever collection it names.
            int pos = Array.IndexOf(msg, (byte) 0, 4) + 1 + 8;
            BsonDocument query = ReadDocument(msg, pos, BitConverter.ToInt32(msg, pos));
            if (query.Contains("$query"))
            {
                query = query["$query"].AsBsonDocument;
            }
            byte[] doc = store.Run(query).ToBson();
            MemoryStream output = Begin(requestId, OpReply);
            output.Write(BitConverter.GetBytes(0));
            output.Write(BitConverter.GetBytes(0L));
            output.Write(BitConverter.GetBytes(0));
            output.Write(BitConverter.GetBytes(1));
            output.Write(doc);
            return Finish(output);
        }

        private static BsonDocument ReadDocument(byte[] bytes, int offset, int size)
        {
            return BsonSerializer.Deserialize<BsonDocument>(new MemoryStream(bytes, offset, size));
        }

        private static MemoryStream Begin(int responseTo, int opCode)
        {
            MemoryStream output = new MemoryStream();
            output.Write(BitConverter.GetBytes(0));
            output.Write(BitConverter.GetBytes(Interlocked.Increment(ref requestIds)));
            output.Write(BitConverter.GetBytes(responseTo));
            output.Write(BitConverter.GetBytes(opCode));
            return output;
        }

        private static byte[] Finish(MemoryStream output)
        {
            byte[] bytes = output.ToArray();
            BitConverter.GetBytes(bytes.Length).CopyTo(bytes, 0);
            return bytes;
        }
    }
}
