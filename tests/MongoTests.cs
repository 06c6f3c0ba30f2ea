using System;
using System.IO;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using WeldeRen.MongoDB;
using Xunit;

namespace Tests
{
    public class MongoTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own freshly
        /// seeded server.
        /// </summary>
        readonly MongoStandIn server = new(0, Path.Combine(AppContext.BaseDirectory, "seed.json")) { Log = null };

        public MongoTests()
        {
            Engine.Reset();
            server.Start();
        }

        /// <summary>
        /// xUnit calls Dispose after each test, which stops that test's server.
        /// </summary>
        public void Dispose() => server.Stop();

        // The persistent MongoController with its settings, as the splash scene holds it.
        void Load(string url, string password = "", string databaseName = "")
        {
            // A settings asset is built in memory; tests that omit the password or database name
            // pass empty strings.
            var settings = ScriptableObject.CreateInstance<MongoSettings>().Set("url", url).Set("password", password).Set("databaseName", databaseName);
            Engine.AddScene("Splash", () => new GameObject("Mongo").AddComponent<MongoController>().Set("mongoSettings", settings));
            // Index 0 is the splash scene registered just above; one 1/60 s step runs it before
            // any static call.
            SceneManager.LoadScene(0);
            Engine.Step(1 / 60f);
        }

        string Url => $"mongodb://127.0.0.1:{server.Port}";

        [Fact]
        public void ReturnCollectionValuesReadsTheOverriddenDatabase()
        {
            Load(Url);
            MongoController.SetOverrideDatabaseName("Survival");
            var players = MongoController.ReturnCollectionValues("PlayerAccount");
            // The seed data holds these three players in this order in the Survival database.
            Assert.Equal(new[] { "Ava", "Ben", "Cleo" }, players.Select(p => p["playerName"].AsString));
            MongoController.SetOverrideDatabaseName("Other");
            // A database with no matching documents gives an empty list.
            Assert.Empty(MongoController.ReturnCollectionValues("PlayerAccount"));
        }

        [Fact]
        public void TheOverrideWinsOverADatabaseNameSetInTheSettings()
        {
            Load(Url, databaseName: "Other");
            // Before any override, the controller uses the settings' database, "Other", where
            // LinkAccount is empty.
            Assert.Empty(MongoController.ReturnCollectionValues("LinkAccount"));
            MongoController.SetOverrideDatabaseName("Survival");
            Assert.Single(MongoController.ReturnCollectionValues("LinkAccount"));
        }

        [Fact]
        public void DeleteDocumentRemovesOneMatchOrAll()
        {
            Load(Url);
            MongoController.SetOverrideDatabaseName("Test");
            MongoController.ReturnCollection("Links").InsertMany(new[] { "a", "a", "a", "b" }.Select(k => new BsonDocument("key", k)));
            // With false, only one of the three "a" documents is removed, so four documents drop
            // to three; true then removes the remaining two.
            MongoController.DeleteDocument("Links", "key", "a", false);
            Assert.Equal(3, MongoController.ReturnCollectionValues("Links").Count);
            MongoController.DeleteDocument("Links", "key", "a", true);
            Assert.Equal(new[] { "b" }, MongoController.ReturnCollectionValues("Links").Select(d => d["key"].AsString));
        }

        [Fact]
        public void UpdateOneFieldSetsTheFieldOfTheFirstMatchOnly()
        {
            Load(Url);
            MongoController.SetOverrideDatabaseName("Test");
            MongoController.ReturnCollection("Links").InsertMany(new[] { "a", "a" }.Select(k => new BsonDocument { { "key", k }, { "linked", false } }));
            MongoController.UpdateOneField("Links", "key", "a", "linked", true);
            // This reads from the server directly, in insertion order: only the first "a" document
            // became true.
            Assert.Equal(new[] { true, false }, server.Documents("Test", "Links").Select(d => d["linked"].AsBoolean));
        }

        [Fact]
        public void ThePasswordIsPutIntoTheUrl()
        {
            // The URL carries a "<password>" placeholder, and the test expects the settings
            // password to appear in the client's parsed credential.
            Load($"mongodb://admin:<password>@127.0.0.1:{server.Port}", "s3cret");
            MongoController.SetOverrideDatabaseName("Survival");
            var credential = MongoController.ReturnCollection("PlayerAccount").Database.Client.Settings.Credential;
            Assert.Equal(("admin", "s3cret"), (credential.Username, credential.Password));
        }
    }
}
