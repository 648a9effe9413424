// Stand-in for the Realm mobile database, which no registry here serves. One store per file:
// objects are kept in memory by type and keyed by their [PrimaryKey] property, All<T>() hands out
// the stored instances, and every committed write saves the whole store to its file as JSON, which
// the next run reads back. [Ignored] properties are not saved. A file that no longer reads into the
// current classes raises RealmMigrationNeededException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Realms.Exceptions;

namespace Realms
{
    /// <summary>
    /// Every Realm opened on one DatabasePath shares that path's single cached store, so a change
    /// made through one instance shows in all of them and reaches the file when any of them next
    /// saves.
    /// </summary>
    public class RealmObject
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PrimaryKeyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IgnoredAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }

    public class RealmConfiguration
    {
        public RealmConfiguration()
        {
            DatabasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "default.realm");
        }

        public string DatabasePath { get; set; }
    }

    public class Transaction : IDisposable
    {
        readonly Realm realm;

        internal Transaction(Realm realm)
        {
            this.realm = realm;
        }

        public void Commit()
        {
            realm.Save();
        }

        /// <summary>
        /// Disposing without Commit keeps every change in memory and only skips the save, whereas
        /// Realm rolls an uncommitted transaction back.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class Realm : IDisposable
    {
        static readonly Dictionary<string, Dictionary<Type, List<RealmObject>>> stores =
            new Dictionary<string, Dictionary<Type, List<RealmObject>>>();

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new SavedMembersResolver(),
            MissingMemberHandling = MissingMemberHandling.Error,
        };

        readonly string path;
        readonly Dictionary<Type, List<RealmObject>> store;

        Realm(string path, Dictionary<Type, List<RealmObject>> store)
        {
            this.path = path;
            this.store = store;
        }

        // Read anew each time, so that the file follows the home folder of the moment.
        public static RealmConfiguration DefaultConfiguration => new RealmConfiguration();

        public static Realm GetInstance() => GetInstance(DefaultConfiguration);

        public static Realm GetInstance(RealmConfiguration config)
        {
            lock (stores)
            {
                if (!stores.TryGetValue(config.DatabasePath, out var store))
                {
                    store = Load(config.DatabasePath);
                    stores[config.DatabasePath] = store;
                }
                return new Realm(config.DatabasePath, store);
            }
        }

        public static void DeleteRealm(RealmConfiguration config)
        {
            lock (stores)
            {
                stores.Remove(config.DatabasePath);
                File.Delete(config.DatabasePath);
            }
        }

        static Dictionary<Type, List<RealmObject>> Load(string path)
        {
            var store = new Dictionary<Type, List<RealmObject>>();
            if (!File.Exists(path))
                return store;
            try
            {
                var serializer = JsonSerializer.Create(settings);
                foreach (var table in JObject.Parse(File.ReadAllText(path)).Properties())
                {
                    var type = Type.GetType(table.Name, throwOnError: true);
                    store[type] = ((JArray)table.Value).Select(o => (RealmObject)o.ToObject(type, serializer)).ToList();
                }
            }
            catch (Exception e)
            {
                throw new RealmMigrationNeededException("The file " + path + " does not match the current classes: " + e.Message, e);
            }
            return store;
        }

        internal void Save()
        {
            lock (store)
            {
                var file = new JObject();
                var serializer = JsonSerializer.Create(settings);
                foreach (var table in store)
                    file[table.Key.FullName + ", " + table.Key.Assembly.GetName().Name] = JArray.FromObject(table.Value, serializer);
                File.WriteAllText(path, file.ToString());
            }
        }

        static PropertyInfo KeyOf(Type type) =>
            type.GetProperties().FirstOrDefault(p => p.GetCustomAttribute<PrimaryKeyAttribute>() != null);

        List<RealmObject> TableOf(Type type)
        {
            if (!store.TryGetValue(type, out var table))
                store[type] = table = new List<RealmObject>();
            return table;
        }

        /// <summary>
        /// Returns a copy of the table as it is at the call, unlike Realm, whose results are live
        /// and follow later writes.
        /// </summary>
        public IQueryable<T> All<T>() where T : RealmObject
        {
            lock (store)
                return TableOf(typeof(T)).Cast<T>().ToList().AsQueryable();
        }

        /// <summary>
        /// Works outside any write and throws InvalidOperationException on a duplicate key, while
        /// Realm throws its own exceptions in both cases.
        /// </summary>
        public void Add(RealmObject obj, bool update = false)
        {
            lock (store)
            {
                var table = TableOf(obj.GetType());
                var key = KeyOf(obj.GetType());
                int index = key == null ? -1 : table.FindIndex(o => Equals(key.GetValue(o), key.GetValue(obj)));
                if (index < 0)
                    table.Add(obj);
                else if (update)
                    table[index] = obj;
                else
                    throw new InvalidOperationException("An object of " + obj.GetType().Name + " with that primary key is already stored.");
            }
        }

        public void Remove(RealmObject obj)
        {
            lock (store)
                TableOf(obj.GetType()).Remove(obj);
        }

        public void RemoveAll()
        {
            lock (store)
                store.Clear();
        }

        public void Write(Action action)
        {
            action();
            Save();
        }

        public Task WriteAsync(Action<Realm> action)
        {
            Write(() => action(this));
            return Task.CompletedTask;
        }

        public Transaction BeginWrite() => new Transaction(this);

        public void Dispose()
        {
        }

        class SavedMembersResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (member.GetCustomAttribute<IgnoredAttribute>() != null)
                    property.Ignored = true;
                return property;
            }
        }
    }
}

namespace Realms.Exceptions
{
    public class RealmMigrationNeededException : Exception
    {
        public RealmMigrationNeededException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
