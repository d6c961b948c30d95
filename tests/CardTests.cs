/*
 * Checks card copying, uploading and loading against database files in a temporary folder, which
 * Dispose deletes with its contents. xUnit makes a new instance for each test, so each test gets
 * its own folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace PRN0N1117.Tests
{
    public class CardTests : IDisposable
    {
        private string Folder = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Directory.Delete(this.Folder, true);
        }

        private string PathOf(string Name)
        {
            return Path.Combine(this.Folder, Name);
        }

        [Fact]
        public void Copy_AddsNumbersThatLoadReadsBackInOrder()
        {
            string cards = Database.Create(this.PathOf("cards.mdb"));
            Assert.True(Card.Copy(cards, new List<string> { "0000000002", "0000000001" }));
            // Load gives the numbers in the order they were added, not sorted, so 2 comes before
            // 1.
            Assert.Equal(new[] { "0000000002", "0000000001" }, Database.Load(cards));
        }

        [Fact]
        public void Upload_IntoMissingDestination_CopiesTheSourceFile()
        {
            string source = Database.Create(this.PathOf("source.mdb"));
            Card.Copy(source, new List<string> { "0000000007" });
            SDK sdk = new SDK("unused", 9600, 0, this.PathOf("cards.mdb"));
            // A missing destination is created as a copy of the source file, and that copy then
            // loads the source's one card.
            Assert.True(sdk.Upload(source));
            Assert.True(File.Exists(this.PathOf("cards.mdb")));
            sdk.Load();
            Assert.Equal(new[] { "0000000007" }, sdk.Cards);
        }

        [Fact]
        public void Upload_IntoExistingDestination_AddsTheSourceCards()
        {
            // "MTIzNA==" is card 1234 as a card database stores it.
            string cards = Database.Create(this.PathOf("cards.mdb"), "MTIzNA==");
            string source = Database.Create(this.PathOf("source.mdb"));
            Card.Copy(source, new List<string> { "0000000005", "0000000006" });
            SDK sdk = new SDK("unused", 9600, 0, cards);
            Assert.True(sdk.Upload(source));
            sdk.Load();
            // The stored row comes first and the source cards follow in their order, so Upload
            // adds to the destination rather than replacing it.
            Assert.Equal(new[] { "1234", "0000000005", "0000000006" }, sdk.Cards);
        }

        [Fact]
        public void Copy_ReportsFalseWhenNothingCouldBeWritten()
        {
            // A missing database makes Copy report false rather than create the file, and Upload
            // from a missing source also reports false.
            Assert.False(Card.Copy(this.PathOf("missing.mdb"), new List<string> { "0000000001" }));
            SDK sdk = new SDK("unused", 9600, 0, this.PathOf("cards.mdb"));
            Assert.False(sdk.Upload(this.PathOf("source.mdb")));
        }

        [Fact]
        public void Load_GivesNullForMissingOrEmptyDatabase()
        {
            // Loading a missing path must not create the file, and a table with no rows gives null
            // rather than an empty list.
            Assert.Null(Database.Load(this.PathOf("missing.mdb")));
            Assert.False(File.Exists(this.PathOf("missing.mdb")));
            Assert.Null(Database.Load(Database.Create(this.PathOf("empty.mdb"))));
        }
    }
}
