/*
 * Stand-in for the CMS's dynamic data store: an in-memory store per CLR type that saves, finds,
 * lists and deletes items for as long as the process runs. A store that was not created is null.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace EPiServer.Data
{
    public class Identity
    {
        public long StoreId { get; set; }
        public Guid ExternalId { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class EPiServerDataIndexAttribute : Attribute
    {
    }
}

namespace EPiServer.Data.Dynamic
{
    public interface IDynamicData
    {
        Identity Id { get; set; }
    }

    public class DynamicDataStore
    {
        private readonly List<(Identity Id, object Item)> _items = new();
        private long _lastStoreId;

        /// <summary>
        /// A new item gets a rising StoreId and a new ExternalId, set on the item where it has an
        /// Id; an item whose Id is already stored replaces the stored one.
        /// </summary>
        public Identity Save(object value)
        {
            lock (_items)
            {
                var data = value as IDynamicData;
                var id = data?.Id;
                if (id == null || id.StoreId == 0)
                {
                    id = new Identity { StoreId = ++_lastStoreId, ExternalId = id?.ExternalId ?? Guid.NewGuid() };
                    if (data != null)
                        data.Id = id;
                }
                _items.RemoveAll(entry => entry.Id.StoreId == id.StoreId);
                _items.Add((id, value));
                return id;
            }
        }

        public void Delete(object value)
        {
            lock (_items)
                _items.RemoveAll(entry => ReferenceEquals(entry.Item, value) || (value as IDynamicData)?.Id?.StoreId == entry.Id.StoreId);
        }

        public IEnumerable<T> Find<T>(string propertyName, object value)
        {
            var property = typeof(T).GetProperty(propertyName);
            return Items<T>().AsEnumerable().Where(item => Equals(property.GetValue(item), value)).ToList();
        }

        public IQueryable<T> Items<T>()
        {
            lock (_items)
                return _items.Select(entry => entry.Item).OfType<T>().ToList().AsQueryable();
        }
    }

    public class DynamicDataStoreFactory
    {
        private readonly ConcurrentDictionary<string, DynamicDataStore> _stores = new();

        public static DynamicDataStoreFactory Instance { get; } = new DynamicDataStoreFactory();

        public DynamicDataStore GetStore(Type storeType) => GetStore(storeType.FullName);

        public DynamicDataStore GetStore(string storeName) => _stores.TryGetValue(storeName, out var store) ? store : null;

        public DynamicDataStore CreateStore(Type storeType) => _stores.GetOrAdd(storeType.FullName, _ => new DynamicDataStore());

        /// <summary>
        /// The items live only in their store here, so they go with it whatever deleteItems says.
        /// </summary>
        public void DeleteStore(Type storeType, bool deleteItems) => _stores.TryRemove(storeType.FullName, out _);
    }
}
