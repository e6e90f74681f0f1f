using System.Linq;
using EPiServer.Data;
using Ralmevan.ReplacementTokens.Data.Models;
using Ralmevan.ReplacementTokens.Repositories.Readers;
using Xunit;

// Every test shares the process-wide store, so they run one at a time from an empty store.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ralmevan.ReplacementTokens.Tests
{
    public class DdsReaderTests
    {
        private readonly DdsReader _reader = new DdsReader();

        public DdsReaderTests()
        {
            // Deleting the store drops its items with it, so no test sees tokens left by another.
            _reader.DeleteStore(typeof(ReplacementTokenDdsModel));
        }

        [Fact]
        public void GetAllItems_is_null_before_the_store_exists()
        {
            // With no store created since the constructor ran, the reader is expected to return
            // null rather than an empty list.
            Assert.Null(_reader.GetAllItems<ReplacementTokenDdsModel>());
        }

        [Fact]
        public void SaveItem_then_GetItem_finds_it_by_each_kind_of_id()
        {
            var token = new ReplacementTokenDdsModel { Key = "greeting", Value = "Hello" };
            Assert.True(_reader.SaveItem(token));

            // Reads token.Id right after SaveItem, so the save must fill in the item's Id.
            Assert.Equal("Hello", _reader.GetItem<ReplacementTokenDdsModel>(token.Id.StoreId).Value);
            Assert.Equal("Hello", _reader.GetItem<ReplacementTokenDdsModel>(token.Id.ExternalId).Value);
            Assert.Equal("Hello", _reader.GetItem<ReplacementTokenDdsModel>(token.Id).Value);
            // A string finds the token by its Key.
            Assert.Equal("Hello", _reader.GetItem<ReplacementTokenDdsModel>("greeting").Value);
            // The Identity overload needs both parts to match.
            Assert.Null(_reader.GetItem<ReplacementTokenDdsModel>(new Identity { StoreId = token.Id.StoreId, ExternalId = System.Guid.NewGuid() }));
            Assert.Null(_reader.GetItem<ReplacementTokenDdsModel>("other"));
        }

        [Fact]
        public void SaveOrUpdate_on_a_stored_key_leaves_one_item()
        {
            _reader.SaveOrUpdate<ReplacementTokenDdsModel>(new ReplacementTokenDdsModel { Key = "greeting", Value = "Hello" });
            _reader.SaveOrUpdate<ReplacementTokenDdsModel>(new ReplacementTokenDdsModel { Key = "greeting", Value = "Hi" });

            // The second save under the key greeting must replace the first, leaving one item that
            // holds Hi.
            var token = Assert.Single(_reader.GetAllItems<ReplacementTokenDdsModel>());
            Assert.Equal("Hi", token.Value);
        }

        [Fact]
        public void GetPageItems_skips_and_takes()
        {
            foreach (var key in new[] { "a", "b", "c", "d" })
                _reader.SaveItem(new ReplacementTokenDdsModel { Key = key, Value = key });

            // The four keys are kept in save order, so skipping 1 and taking 2 from a, b, c, d
            // gives b and c.
            Assert.Equal(new[] { "b", "c" }, _reader.GetPageItems<ReplacementTokenDdsModel>(1, 2).Select(token => token.Key));
        }

        [Fact]
        public void DeleteItem_removes_the_item()
        {
            var token = new ReplacementTokenDdsModel { Key = "greeting", Value = "Hello" };
            _reader.SaveItem(token);

            Assert.True(_reader.DeleteItem(token));
            // Empty, not null: deleting an item leaves the store in place.
            Assert.Empty(_reader.GetAllItems<ReplacementTokenDdsModel>());
        }
    }
}
