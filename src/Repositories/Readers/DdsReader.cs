/*
 * Wraps the CMS dynamic data store factory singleton so callers can read, save, replace and delete
 * items by their CLR type. Each method looks up the store for the item's type. GetStore<T>,
 * SaveItem and SaveOrUpdate create the store when it is missing, while the read and delete methods
 * return null, false or default instead. SaveOrUpdate and the string overload of GetItem treat the
 * first public property marked EPiServerDataIndex as a business key. The class holds no state of
 * its own, so every call goes straight to the factory.
 */
using EPiServer.Data;
using EPiServer.Data.Dynamic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using Ralmevan.ReplacementTokens.Data.Models;

namespace Ralmevan.ReplacementTokens.Repositories.Readers
{
    public class DdsReader : IDdsReader
    {
        public DynamicDataStore GetStore<T>() where T : IDynamicData
        {
            // Creating the store when the lookup yields null means the first caller for a new type
            // gets a usable store instead of null.
            var store = DynamicDataStoreFactory.Instance.GetStore(typeof(T));
            if (store == null)
                store = DynamicDataStoreFactory.Instance.CreateStore(typeof(T));

            return store;
        }

        public DynamicDataStore GetStore(string name)
        {
            return DynamicDataStoreFactory.Instance.GetStore(name);
        }

        public void DeleteStore(Type storeType, bool deleteItems = true)
        {
            DynamicDataStoreFactory.Instance.DeleteStore(storeType, deleteItems);
        }

        public bool SaveItem<T>(T item) where T : IDynamicData
        {
            // Uses the runtime type of the item, not T, so a derived instance is saved to its own
            // store.
            var store = DynamicDataStoreFactory.Instance.GetStore(item.GetType());
            if (store == null)
                store = DynamicDataStoreFactory.Instance.CreateStore(item.GetType());

            if (store == null)
                return false;

            // Save hands back the item's Identity, and a non-null result counts as success.
            return store.Save(item) != null;
        }

        public Identity SaveOrUpdate<T>(object obj) where T : class
        {
            var store = DynamicDataStoreFactory.Instance.GetStore(typeof(T));
            if (store == null)
                store = DynamicDataStoreFactory.Instance.CreateStore(typeof(T));

            if (store == null)
                return null;

            // Reflection picks the first public property carrying EPiServerDataIndex to serve as
            // the key. For ReplacementTokenDdsModel the only such property is Key. A type with no
            // indexed property makes the method return null without saving.
            var property = typeof(T).GetProperties()
                .Select(pi => new { Property = pi, Attribute = pi.GetCustomAttributes(typeof(EPiServerDataIndexAttribute), true).FirstOrDefault() as EPiServerDataIndexAttribute })
                .Where(x => x.Attribute != null)
                .ToList()
                .FirstOrDefault();
            if (property == null)
                return null;

            var value = property.Property.GetValue(obj, null);
            // An update is a delete followed by an insert. For example, saving Key "greeting"
            // twice leaves one item, and the Identity returned by the second save belongs to the
            // new item.
            var exists = store.Find<T>(property.Property.Name, value).FirstOrDefault();
            if (exists != null)
                store.Delete(exists);

            return store.Save(obj);            
        }

        public IList<T> GetAllItems<T>() where T : class
        {
            var store = DynamicDataStoreFactory.Instance.GetStore(typeof(T));
            if (store == null)
                return null;

            return store.Items<T>().ToList();
        }

        /// <summary>
        /// Returns one window of items in the order the store yields them. For example, skip 2000
        /// with the default take of 1000 returns the 2001st through 3000th items.
        /// </summary>
        public IList<T> GetPageItems<T>(int skip = 0, int take = 1000) where T: class
        {
            var store = DynamicDataStoreFactory.Instance.GetStore(typeof(T));
            if (store == null)
                return null;

            return store.Items<T>().Skip(skip).Take(take).ToList();
        }

        public bool DeleteItem<T>(T item) where T : IDynamicData
        {
            var store = DynamicDataStoreFactory.Instance.GetStore(item.GetType());
            if (store == null)
                return false;

            // Always reports true once the store exists, because the result of Delete is not
            // checked.
            store.Delete(item);
            return true;
        }

        public T GetItem<T>(string id) where T : class
        {
            var store = DynamicDataStoreFactory.Instance.GetStore(typeof(T));
            if (store == null)
                return null;

            var property = typeof(T).GetProperties()
                .Select(pi => new { Property = pi,Attribute = pi.GetCustomAttributes(typeof(EPiServerDataIndexAttribute), true).FirstOrDefault() as EPiServerDataIndexAttribute })
                .Where(x => x.Attribute != null)
                .ToList()
                .FirstOrDefault();
            if (property == null)
                return null;

            // Builds the expression tree x => x.<indexed property> == id and passes it as an
            // Expression, so the filter goes through the store's IQueryable rather than being run
            // as a compiled delegate.
            var parameter = Expression.Parameter(typeof(T));
            var expression = Expression.Lambda<Func<T, bool>>(
                Expression.Equal(
                    Expression.Property(parameter, property.Property),
                    Expression.Constant(id)
                ),
                parameter
            );

            return store.Items<T>().FirstOrDefault(expression);
        }

        public T GetItem<T>(Identity id) where T : IDynamicData
        {
            var store = DynamicDataStoreFactory.Instance.GetStore(typeof(T));
            if (store == null)
                return default;

            // Both parts of the Identity must match, unlike the long and Guid overloads, which
            // each compare only one part.
            return store.Items<T>().Where(x => x.Id.StoreId == id.StoreId && x.Id.ExternalId == id.ExternalId).FirstOrDefault();
        }

        public T GetItem<T>(long id) where T : IDynamicData
        {
            var store = DynamicDataStoreFactory.Instance.GetStore(typeof(T));
            if (store == null)
                return default;

            return store.Items<T>().Where(x => x.Id.StoreId == id).FirstOrDefault();
        }

        public T GetItem<T>(Guid id) where T : IDynamicData
        {
            var store = DynamicDataStoreFactory.Instance.GetStore(typeof(T));
            if (store == null)
                return default;

            return store.Items<T>().Where(x => x.Id.ExternalId == id).FirstOrDefault();
        }

        public List<ReplacementTokenDdsModel> GetAllTokenEntries()
        {
            // The token type's store is read directly with no null check, so this call requires
            // that the store already exists.
            return DynamicDataStoreFactory.Instance.GetStore(typeof(ReplacementTokenDdsModel)).Items<ReplacementTokenDdsModel>().ToList();
        }

    }

}
