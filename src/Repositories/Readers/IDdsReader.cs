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
    public partial interface IDdsReader
    {
        DynamicDataStore GetStore<T>() where T : IDynamicData;
        DynamicDataStore GetStore(string name);
    }
}
