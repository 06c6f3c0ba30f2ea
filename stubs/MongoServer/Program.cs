// Starts the MongoDB stand-in: MongoServer PORT [SEED_FILE]
using System;
using System.Threading;

var server = new MongoServer.MongoStandIn(int.Parse(args[0]), args.Length > 1 ? args[1] : null);
server.Start();
Console.WriteLine($"MongoDB stand-in listening on 127.0.0.1:{server.Port}");
Thread.Sleep(Timeout.Infinite);
