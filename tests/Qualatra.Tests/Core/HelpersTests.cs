/*
 * Unit checks for static helpers: Utils.Parse turning '#'-escaped text into bytes, EncryptX round
 * trips and their error messages, Utils.Distance, barcode validation, and SortHelper reading a
 * context's saved sort. SortHelper is static and is initialised from a faked IPrefsService. The
 * fake's handler receives the called method and its arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Xunit;

namespace Qualatra.Tests.Core
{
    public class HelpersTests
    {
        /// <summary>
        /// Per the rows, "##" yields one '#', and '#' followed by two hex digits yields that byte.
        /// A '#' at the end, or before an incomplete or non-hex pair, stays a literal '#' and the
        /// following characters are kept. A non-ASCII character becomes a single byte.
        /// </summary>
        [Theory]
        [InlineData("A##B", new byte[] { 65, 35, 66 })]
        [InlineData("#41#0d", new byte[] { 0x41, 0x0d })]
        [InlineData("x#", new byte[] { 120, 35 })]
        [InlineData("#4", new byte[] { 35, 52 })]
        [InlineData("#G1", new byte[] { 35, 71, 49 })]
        [InlineData("#4G", new byte[] { 35, 52, 71 })]
        [InlineData("é", new byte[] { 0xE9 })]
        public void ParseDecodesHashEscapes(string input, byte[] expected)
        {
            // The list starts with a 9 that no expected row contains, so Parse must empty the
            // target before filling it.
            var bytes = new List<byte> { 9 };
            Assert.True(Utils.Parse(input, bytes));
            Assert.Equal(expected, bytes);
        }

        [Fact]
        public void EncryptXRoundTripsWithA16CharKey()
        {
            // The second Encrypt must equal the first, so encrypting with one key is
            // deterministic. A key shorter than 16 characters, or cipher text that is not base64,
            // fails with a plain Exception carrying a fixed message.
            const string key = "0123456789abcdef", text = "Qualatra é 42";
            var cipher = EncryptX.Encrypt(key, text);
            Assert.NotEqual(text, cipher);
            Assert.Equal(cipher, EncryptX.Encrypt(key, text));
            Assert.Equal(text, EncryptX.Decrypt(key, cipher));
            Assert.Equal("Error while Decrypting", Assert.Throws<Exception>(() => EncryptX.Decrypt(key, "not base64!")).Message);
            Assert.Equal("Encryption exception", Assert.Throws<Exception>(() => EncryptX.Encrypt("short", text)).Message);
        }

        [Fact]
        public void DistanceBetweenOnePlaceAndItselfIsZero()
            => Assert.Equal(0.0, (double)Utils.Distance(5.32, 3.1, 5.32, 3.1).Data);

        [Theory]
        [InlineData(Constants.BarcodeType.CODE39, "*AB12-Z*")]
        [InlineData(Constants.BarcodeType.GS1_DATABAR_OMNIDIRECTIONAL, "0123456789012")]
        public void ValidBarcodesOfEachCharacterSetPass(Constants.BarcodeType type, string barcode)
            => Assert.True(DataValidator.ValidateBarcode(type, barcode).Success);

        const string Ctx = "MaintenanceProduitVM";

        /// <summary>
        /// With nothing saved, the sort is 1 on "Id" and the expression reads Id. A saved "Code"
        /// returns that field and an expression reading Code. A field with no known expression
        /// still comes back as the id, but its expression is null.
        /// </summary>
        [Theory]
        [InlineData(null, null, 1, "Id", 4)]
        [InlineData(0, "Code", 0, "Code", "C4")]
        [InlineData(0, "Gone", 0, "Gone", null)]
        public void GetSortInfosReadsTheContextsSavedChoice(int? sort, string field, int expSort, string expField, object expValue)
        {
            var saved = new Dictionary<string, object>();
            if (sort != null) saved[Ctx + ConstantsKey.Suffix_Sort] = sort.Value;
            if (field != null) saved[Ctx + ConstantsKey.Suffix_SortField] = field;
            // The fake looks the key up in saved and otherwise returns the default passed as the
            // second argument.
            var prefs = Fake.Of<IPrefsService>((m, a) => saved.TryGetValue((string)a[0], out var v) ? v : a[1]);
            SortHelper.Init(prefs);
            // After two calls to Init there are still two sort types, so repeating Init does not
            // add duplicates.
            SortHelper.Init(prefs);
            Assert.Equal(2, SortHelper.SortTypes.Count);
            var (id, s, sortField) = SortHelper.GetSortInfos(Ctx);
            Assert.Equal((expField, expSort), (id, s));
            var value = (sortField as Expression<Func<Produit, object>>)?.Compile()(new Produit { Id = 4, Code = "C4" });
            Assert.Equal(expValue, value);
            Assert.Null(SortHelper.GetSortField("UnknownVM", "Id"));
        }
    }
}
