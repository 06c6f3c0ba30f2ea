// Stand-in for a MongoDB server (not MongoDB itself): an in-memory server of the MongoDB wire protocol on
// 127.0.0.1. It answers the handshake and the find, insert, update ($set) and delete commands that MongoDB.Driver
// sends for MongoController, with equality filters; no auth, TLS, sessions, cursors or indexes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoServer
{
    public class MongoStandIn
    {
        readonly Dictionary<string, List<BsonDocument>> collections = new();
        readonly List<TcpClient> clients = new();
        readonly TcpListener listener;
        int connections, requests;

        // Seed: Extended JSON of the form { database: { collection: [documents] } }.
        public MongoStandIn(int port = 0, string seedFile = null)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            if (seedFile == null)
                return;
            foreach (var database in BsonDocument.Parse(File.ReadAllText(seedFile)))
                foreach (var collection in database.Value.AsBsonDocument)
                    Add(database.Name, collection.Name, collection.Value.AsBsonArray.Select(d => d.AsBsonDocument).ToList());
        }

        public TextWriter Log { get; set; } = Console.Out;
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        // A copy of the documents of a collection.
        public List<BsonDocument> Documents(string database, string collection)
        {
            lock (collections)
                return Collection(database, collection).Select(d => d.DeepClone().AsBsonDocument).ToList();
        }

        public void Start()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            lock (clients)
                clients.ForEach(c => c.Close());
        }

        void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (clients)
                    clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            var connection = Interlocked.Increment(ref connections);
            try
            {
                var stream = client.GetStream();
                var header = new byte[16];
                while (true)
                {
                    stream.ReadExactly(header);
                    var body = new byte[BitConverter.ToInt32(header, 0) - 16];
                    stream.ReadExactly(body);
                    var opCode = BitConverter.ToInt32(header, 12);
                    var reply = new MemoryStream();
                    reply.Write(new byte[16]);
                    if (opCode == 2004)
                    {
                        // OP_QUERY: flags, collection name, skip, count, command; answered by OP_REPLY.
                        var nameEnd = Array.IndexOf(body, (byte)0, 4);
                        var database = Encoding.UTF8.GetString(body, 4, nameEnd - 4).Split('.')[0];
                        var command = BsonSerializer.Deserialize<BsonDocument>(body.AsSpan(nameEnd + 9).ToArray());
                        reply.Write(new byte[20]);
                        BitConverter.TryWriteBytes(reply.GetBuffer().AsSpan(32), 1);
                        reply.Write(Run(command, database, connection).ToBson());
                    }
                    else
                    {
                        reply.Write(new byte[5]);
                        reply.Write(Run(ReadMessage(body), null, connection).ToBson());
                    }
                    var bytes = reply.ToArray();
                    BitConverter.TryWriteBytes(bytes.AsSpan(0), bytes.Length);
                    BitConverter.TryWriteBytes(bytes.AsSpan(4), Interlocked.Increment(ref requests));
                    BitConverter.TryWriteBytes(bytes.AsSpan(8), BitConverter.ToInt32(header, 4));
                    BitConverter.TryWriteBytes(bytes.AsSpan(12), opCode == 2004 ? 1 : 2013);
                    stream.Write(bytes);
                }
            }
            catch (Exception e) when (e is IOException or ObjectDisposedException)
            {
            }
            finally
            {
                client.Close();
            }
        }

        // OP_MSG: flags, then sections: kind 0 is the command, kind 1 a named sequence of documents.
        static BsonDocument ReadMessage(byte[] body)
        {
            var end = (BitConverter.ToUInt32(body, 0) & 1) == 1 ? body.Length - 4 : body.Length;
            BsonDocument command = null;
            var sequences = new List<BsonElement>();
            for (var at = 4; at < end;)
            {
                var size = BitConverter.ToInt32(body, at + 1);
                if (body[at] == 0)
                    command = BsonSerializer.Deserialize<BsonDocument>(body.AsSpan(at + 1, size).ToArray());
                else
                {
                    var nameEnd = Array.IndexOf(body, (byte)0, at + 5);
                    var documents = new BsonArray();
                    for (var doc = nameEnd + 1; doc < at + 1 + size; doc += BitConverter.ToInt32(body, doc))
                        documents.Add(BsonSerializer.Deserialize<BsonDocument>(body.AsSpan(doc, BitConverter.ToInt32(body, doc)).ToArray()));
                    sequences.Add(new BsonElement(Encoding.UTF8.GetString(body, at + 5, nameEnd - at - 5), documents));
                }
                at += 1 + size;
            }
            sequences.ForEach(s => command[s.Name] = s.Value);
            return command;
        }

        BsonDocument Run(BsonDocument command, string database, int connection)
        {
            var name = command.GetElement(0).Name;
            database = command.GetValue("$db", database).AsString;
            var collection = command[0].IsString ? command[0].AsString : null;
            lock (collections)
                switch (name.ToLowerInvariant())
                {
                    case "hello":
                    case "ismaster":
                        return new BsonDocument { { "ismaster", true }, { "isWritablePrimary", true }, { "helloOk", true }, { "maxWireVersion", 21 }, { "minWireVersion", 0 }, { "connectionId", connection }, { "ok", 1 } };
                    case "find":
                        var filter = command.GetValue("filter", new BsonDocument()).AsBsonDocument;
                        // Only the filter is applied: sort, skip, limit and projection are
                        // ignored, and every match goes in firstBatch with cursor id 0, whereas
                        // MongoDB applies them and can leave more results for getMore.
                        var found = new BsonArray(Collection(database, collection).Where(d => Matches(d, filter)));
                        return new BsonDocument { { "cursor", new BsonDocument { { "firstBatch", found }, { "id", 0L }, { "ns", database + "." + collection } } }, { "ok", 1 } };
                    case "insert":
                        // Documents are stored even when their _id is already in the collection,
                        // whereas MongoDB rejects them with a duplicate key error.
                        var documents = command["documents"].AsBsonArray.Select(d => d.AsBsonDocument).ToList();
                        Add(database, collection, documents);
                        Print(database, collection, name, command["documents"]);
                        return new BsonDocument { { "n", documents.Count }, { "ok", 1 } };
                    case "update":
                        int matched = 0, modified = 0;
                        // An update that matches nothing inserts nothing, even with upsert true,
                        // and only the $set part of u is applied, unlike MongoDB, which upserts on
                        // request and also takes other operators and replacement documents.
                        foreach (var update in command["updates"].AsBsonArray.Select(u => u.AsBsonDocument))
                            foreach (var document in Collection(database, collection).Where(d => Matches(d, update["q"].AsBsonDocument)).Take(update.GetValue("multi", false).AsBoolean ? int.MaxValue : 1))
                            {
                                matched++;
                                var changes = update["u"]["$set"].AsBsonDocument.Where(e => !document.Contains(e.Name) || document[e.Name] != e.Value).ToList();
                                changes.ForEach(e => document[e.Name] = e.Value);
                                modified += changes.Count > 0 ? 1 : 0;
                            }
                        Print(database, collection, name, command["updates"]);
                        return new BsonDocument { { "n", matched }, { "nModified", modified }, { "ok", 1 } };
                    case "delete":
                        var deleted = 0;
                        foreach (var delete in command["deletes"].AsBsonArray.Select(d => d.AsBsonDocument))
                        {
                            var documentsOf = Collection(database, collection);
                            var gone = documentsOf.Where(d => Matches(d, delete["q"].AsBsonDocument)).Take(delete["limit"].ToInt32() == 1 ? 1 : int.MaxValue).ToList();
                            gone.ForEach(d => documentsOf.Remove(d));
                            deleted += gone.Count;
                        }
                        Print(database, collection, name, command["deletes"]);
                        return new BsonDocument { { "n", deleted }, { "ok", 1 } };
                    default:
                        return new BsonDocument { { "ok", 0 }, { "errmsg", "no such command: '" + name + "'" }, { "code", 59 }, { "codeName", "CommandNotFound" } };
                }
        }

        /// <summary>
        /// Each filter value is compared whole: {tags: "a"} does not match tags ["a", "b"], and
        /// {$gt: 1} is compared as a literal document, whereas MongoDB matches array elements and
        /// evaluates operators.
        /// </summary>
        static bool Matches(BsonDocument document, BsonDocument filter) =>
            filter.All(e => document.TryGetValue(e.Name, out var value) && value == e.Value);

        List<BsonDocument> Collection(string database, string collection)
        {
            var key = database + "." + collection;
            if (!collections.TryGetValue(key, out var documents))
                collections[key] = documents = new List<BsonDocument>();
            return documents;
        }

        // As a server does, a document without an _id gets one.
        void Add(string database, string collection, List<BsonDocument> documents)
        {
            foreach (var document in documents.Where(d => !d.Contains("_id")))
                document.InsertAt(0, new BsonElement("_id", ObjectId.GenerateNewId()));
            Collection(database, collection).AddRange(documents);
        }

        void Print(string database, string collection, string command, BsonValue documents) =>
            Log?.WriteLine($"{database}.{collection} {command} {documents.ToJson()}");
    }
}
