/*
 * Describes the data store operations that DdsReader provides, which are registered as a scoped
 * service and also exposed by the static factory. Its overloads look items up by an indexed string
 * key, a full Identity, a numeric store id or an external Guid.
 */
using EPiServer.Data;
using EPiServer.Data.Dynamic;
using System;
using System.Collections.Generic;
using Ralmevan.ReplacementTokens.Data.Models;

namespace Ralmevan.ReplacementTokens.Repositories.Readers
{
    public interface IDdsReader
    {
        DynamicDataStore GetStore<T>() where T : IDynamicData;
        DynamicDataStore GetStore(string name);
        void DeleteStore(Type storeType, bool deleteItems = true);
        bool DeleteItem<T>(T item) where T : IDynamicData;
        bool SaveItem<T>(T item) where T : IDynamicData;
        /// <summary>
        /// Returns null when the store cannot be obtained or the type has no indexed property.
        /// </summary>
        Identity SaveOrUpdate<T>(Object obj) where T : class;
        IList<T> GetAllItems<T>() where T : class;
        IList<T> GetPageItems<T>(int skip = 0, int take = 1000) where T : class;
        T GetItem<T>(string id) where T : class;
        T GetItem<T>(Identity id) where T : IDynamicData;
        T GetItem<T>(long id) where T : IDynamicData;
        T GetItem<T>(Guid id) where T : IDynamicData;
        List<ReplacementTokenDdsModel> GetAllTokenEntries();
    }
}
