/*
 * The record persisted in the dynamic data store. The middleware reads it and treats Key as the
 * lookup and index field, and Value as the replacement text.
 */
using EPiServer.Data;
using EPiServer.Data.Dynamic;

namespace Ralmevan.ReplacementTokens.Data.Models
{
    public class ReplacementTokenDdsModel : IDynamicData
    {

        public Identity Id { get; set; }

        [EPiServerDataIndex]
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
