/*
 * Keeps a singleton that survives scene loads, plus static helpers that fetch, delete and update
 * BsonDocuments in a named collection. Every helper goes through ReturnCollection, which asks
 * MongoSettings for the database and uses the override name when one is set. Instance must exist
 * before any static call.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Generic;
using UnityEngine;

namespace WeldeRen.MongoDB
{
    public class MongoController : MonoBehaviour
    {
        public static MongoController Instance;

        [Header("Mongo Settings")]
        [SerializeField] private MongoSettings mongoSettings;
        private string _overrideDatabaseName = null;

        private void Awake()
        {
            // A newer controller replaces the existing one by destroying the old one's GameObject.
            if (Instance) {
                Destroy(Instance.gameObject);
            }
            
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public static void SetOverrideDatabaseName(string overrideDatabaseName)
        {
            // Applies to every later ReturnCollection call; null or empty falls back to the
            // configured name.
            Instance._overrideDatabaseName = overrideDatabaseName;
        }

        public static IMongoCollection<BsonDocument> ReturnCollection(string collectionName)
        {
            // A new MongoClient is built on each call through MongoSettings.ReturnDatabase.
            var mongoDatabase = Instance.mongoSettings.ReturnDatabase(Instance._overrideDatabaseName);
            return mongoDatabase.GetCollection<BsonDocument>(collectionName);
        }
        
        public static List<BsonDocument> ReturnCollectionValues(string collectionName)
        {
            // The always-true filter returns every document in the collection.
            return ReturnCollection(collectionName).Find(_ => true).ToList();
        }

        public static void DeleteDocument(string collectionName, string key, string value, bool deleteAll)
        {
            var collection = ReturnCollection(collectionName);
            // Equality filter on one field, compared against the string value.
            var filter = Builders<BsonDocument>.Filter.Eq(key, value);
            if (deleteAll)
            {
                // deleteAll removes every match; otherwise DeleteOne removes at most one.
                collection.DeleteMany(filter);
                return;
            }
            collection.DeleteOne(filter);
        }
        
        public static void UpdateOneField(string collectionName, string fkey, string fvalue, string setKey, object setValue)
        {
            var collection = ReturnCollection(collectionName);
            var filter = Builders<BsonDocument>.Filter.Eq(fkey, fvalue);
            var updater = Builders<BsonDocument>.Update.Set(setKey, setValue);
            // Changes only the first matching document. With no match nothing is written; a
            // missing setKey field is added by $set.
            collection.UpdateOne(filter, updater);
        }
    }
}
