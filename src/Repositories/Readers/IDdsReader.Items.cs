/*
 * Declares the data access contract for the dynamic data store behind the token screen: removing a
 * store, saving and deleting items, fetching one item by string, Identity, long or Guid id,
 * listing all items or a page of them, save-or-update, and a token-specific listing. The
 * controller reaches an implementation through DdsReaderFactory.Instance and uses only
 * GetAllItems, GetItem by long, SaveItem and DeleteItem. Save, delete and the Identity, long and
 * Guid lookups require T to implement IDynamicData, while the string-id lookup, the listings and
 * SaveOrUpdate only require a class. GetPageItems defaults to skip 0 and take 1000, so a call
 * without arguments asks for at most the first 1000 items.
 */
using EPiServer.Data;
using EPiServer.Data.Dynamic;
using System;
using System.Collections.Generic;
using Ralmevan.ReplacementTokens.Data.Models;

namespace Ralmevan.ReplacementTokens.Repositories.Readers
{
    /// <summary>
    /// Read Dynamic Data Store (DDS) Items from dynamic data store repository
    /// </summary>
    public partial interface IDdsReader
    {
        /// <summary>
        /// When deleteItems is not given it is true, so the store is removed together with its
        /// items.
        /// </summary>
        void DeleteStore(Type storeType, bool deleteItems = true);

        /// <summary>
        /// Save an object as a DDS item
        /// </summary>
        bool SaveItem<T>(T item)
            where T : IDynamicData;

        /// <summary>
        /// Remove an item from DDS
        /// </summary>
        bool DeleteItem<T>(T item)
            where T : IDynamicData;

        /// <summary>
        /// Gets an item from a DDS
        /// </summary>
        /// <param name="id"><see cref="Identity"/> Id for a DDS item</param>
        /// <returns>DDS item requested</returns>
        T GetItem<T>(string id) where T : class;

        /// <summary>
        /// Gets an item from a DDS
        /// </summary>
        /// <param name="id"><see cref="Identity"/> Id for a DDS item</param>
        /// <returns>DDS item requested</returns>
        T GetItem<T>(Identity id)
            where T : IDynamicData;

        /// <summary>
        /// Gets an item from a DDS
        /// </summary>
        /// <param name="id"><see cref="Identity"/> Id for a DDS item</param>
        /// <returns>DDS item requested</returns>
        T GetItem<T>(long id)
            where T : IDynamicData;

        /// <summary>
        /// Gets an item from a DDS
        /// </summary>
        /// <param name="id">Unique identifier of DDS item</param>
        /// <returns>DDS item requested</returns>
        T GetItem<T>(Guid id)
            where T : IDynamicData;

        /// <summary>
        /// Gets all items for a store
        /// </summary>
        /// <returns>All items for specified store.</returns>
        IList<T> GetAllItems<T>() where T : class;

        /// <summary>
        /// Gets a paged list of items between skip and take
        /// </summary>
        /// <param name="skip">Index to start, this is a start at parameter</param>
        /// <param name="take">Amount to take</param>
        /// <returns>Paged list of a store</returns>
        IList<T> GetPageItems<T>(int skip = 0, int take = 1000) where T : class;

        /// <summary>
        /// Saves or updates a DDS store object
        /// Returns null when the store cannot be obtained or the type has no indexed property.
        /// </summary>
        /// <param name="obj">Object to be saved or updated</param>
        /// <returns>The identity (not used for update)</returns>
        Identity SaveOrUpdate<T>(object obj) where T : class;
        /// <summary>
        /// Returns a concrete List typed to the token model, whereas the generic GetAllItems
        /// returns an IList; the controller lists tokens through GetAllItems.
        /// </summary>
        List<ReplacementTokenDdsModel> GetAllTokenEntries();
    }
}
