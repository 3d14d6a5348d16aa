/*
 * Checks the entity validators. TiersValidator and TransactValidator take their rules from
 * IAppSettings, faked with TempDb.SettingsOf, whose keys are property names. PieceValidator and
 * PieceDetailValidator judge the entity alone.
 */
using System.Collections.Generic;
using Qualatra.Core.Entities;
using Qualatra.Infrastructure.Validations;
using Xunit;

namespace Qualatra.Tests.Infrastructure
{
    public class ValidatorTests
    {
        [Theory]
        [InlineData(1, 0, null, false, true)]    // supplier: no tariff nor code needed
        [InlineData(2, 0, "C1", false, false)]   // customer without tariff
        [InlineData(2, 1, null, false, true)]    // customer code not required by the settings
        [InlineData(2, 1, null, true, false)]    // customer code required by the settings
        [InlineData(2, 1, "C1", true, true)]
        public void TiersNeedsTariffAndCodeOnlyWhenACustomerDoes(int type, int tarif, string code, bool codeRequired, bool valid)
        {
            // Only IsCodeClisRequired is set, so every other setting reads as its default.
            var settings = TempDb.SettingsOf(new Dictionary<string, object> { ["IsCodeClisRequired"] = codeRequired });
            var r = new TiersValidator(settings).Validate(new Tiers { Nom = "n", Type = type, TarifId = tarif, Code = code });
            Assert.Equal(valid, r.IsValid);
        }

        [Theory]
        [InlineData(false, false, false)]
        [InlineData(true, false, true)]
        [InlineData(false, true, true)]
        public void PieceNeedsTiersAndModeUnlessItIsALoading(bool chrg, bool withTiers, bool valid)
        {
            // When withTiers is set, the piece gets both a tiers and a payment mode. A piece that
            // is not a loading passes only with both, while a loading passes without either.
            var p = new Piece { IsChrgDechrg = chrg, Details = new List<PieceDetail> { new PieceDetail { Qte = 1 } } };
            if (withTiers) { p.Tiers = new Tiers(); p.ModePaiement = new Mode(); }
            Assert.Equal(valid, new PieceValidator().Validate(p).IsValid);
            // Whatever the kind of piece, an empty Details list makes it invalid. A line with a
            // zero quantity is also invalid on its own.
            p.Details.Clear();
            Assert.False(new PieceValidator().Validate(p).IsValid);
            Assert.False(new PieceDetailValidator().Validate(new PieceDetail { Qte = 0 }).IsValid);
        }

        [Theory]
        [InlineData(10, 3, 1, true)]
        [InlineData(0, 3, 1, false)]
        [InlineData(10, 0, 1, false)]
        [InlineData(10, 3, 0, false)]
        public void TransactNeedsAmountVendorAndMode(double montant, int vendeur, int mode, bool valid)
        {
            // The vendor comes from the settings, not from the Transact. An amount, vendor id or
            // mode id of 0 each makes it invalid on its own.
            var settings = TempDb.SettingsOf(new Dictionary<string, object> { ["VendeurId"] = vendeur });
            var r = new TransactValidator(settings).Validate(new Transact { Montant = (decimal)montant, ModeId = mode });
            Assert.Equal(valid, r.IsValid);
        }
    }
}
