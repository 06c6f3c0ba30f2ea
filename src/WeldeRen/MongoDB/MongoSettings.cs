/*
 * Stores connection settings as a Unity asset and opens a database from them, inserting the
 * password into the URL and using an override database name when one is given.
 */
using MongoDB.Driver;
using UnityEngine;

namespace WeldeRen.MongoDB
{
    [CreateAssetMenu(fileName = "MongoSettings", menuName = "WeldeRen/Mongo/MongoSettings")]
    public class MongoSettings : ScriptableObject
    {
        [SerializeField] private string password;
        [SerializeField] private string url;
        [SerializeField] private string databaseName;

        public IMongoDatabase ReturnDatabase(string overrideDatabaseName)
        {
            // The url is expected to contain the literal <password> marker; without it, the string
            // is used unchanged.
            var connectionString = url.Replace("<password>", password);
            return new MongoClient(connectionString).GetDatabase(ReturnDatabaseName(overrideDatabaseName));
        }

        private string ReturnDatabaseName(string overrideDatabaseName)
        {
            // For example, override "Test" uses Test, while null or "" uses databaseName.
            if (!string.IsNullOrEmpty(overrideDatabaseName))
                return overrideDatabaseName;
            return databaseName;
        }
    }
}
