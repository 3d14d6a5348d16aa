/*
 * Runs the data services against a real LiteDB file. TempDb creates the file in a fresh temporary
 * folder through DatabaseManager, seeds entities straight into collections, fakes IAppSettings
 * from a dictionary, and deletes the folder when disposed. The tests check DataService querying
 * and sent-flag updates, PieceDataService pricing, approval and deletion against stock,
 * StockService rebuilding quantities, and SituationService computing and bounding tiers balances.
 * Each test uses its own database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.Services;
using Qualatra.Infrastructure.Services.Data;
using Qualatra.Tests.Core;
using Xunit;

namespace Qualatra.Tests.Infrastructure
{
    // A real LiteDB file in a temporary folder, opened by DatabaseManager. Its entity mapping goes to
    // LiteDB's shared mapper, so the tests that open one run one at a time (one collection).
    public sealed class TempDb : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "qdb" + Guid.NewGuid().ToString("N"));
        public readonly DatabaseManager Manager;
        public readonly Dictionary<string, object> Settings = new Dictionary<string, object>();

        public TempDb()
        {
            // The fake file helper points both the database folder and the database path into the
            // temporary folder and returns null for any other call.
            var files = Fake.Of<IFileHelper>((m, a) => m.Name == "GetDbDir" ? dir : m.Name == "GetDbFullPath" ? Path.Combine(dir, "t.db") : null);
            Manager = new DatabaseManager(files, null);
            // InitDatabase must succeed before anything uses Manager.Db; its failure messages go
            // into the assertion.
            var init = Manager.InitDatabase();
            Assert.True(init.Success, init.GetAllMessagesFormatted());
        }

        public IAppSettings AppSettings => SettingsOf(Settings);

        /// <summary>
        /// Only property getters are expected here. Substring(4) drops the "get_" prefix, so the
        /// keys are property names such as "PriceToLoad". A missing key gives the type's default: 0
        /// or false for value types, null otherwise.
        /// </summary>
        public static IAppSettings SettingsOf(IDictionary<string, object> values) => Fake.Of<IAppSettings>((m, a) =>
            values.TryGetValue(m.Name.Substring(4), out var v) ? v : m.ReturnType.IsValueType ? Activator.CreateInstance(m.ReturnType) : null);

        public static INotifUserService Notif => Fake.Of<INotifUserService>((m, a) => null);

        /// <summary>
        /// Inserts straight into the LiteDB collection, bypassing the services under test, and
        /// returns the entity with the id the insert filled in.
        /// </summary>
        public T Add<T>(T e) { Manager.Db.GetCollection<T>().Insert(e); return e; }

        public PieceType Type(Constants.EnumPieceType id, bool entree = false, bool sortie = false, bool pmp = false) =>
            Add(new PieceType { Id = (int)id, IsEntree = entree, IsSortie = sortie, UsePmp = pmp });

        /// <summary>
        /// Each line carries only a product id and a quantity, which is all the stock tests read.
        /// </summary>
        public Piece Piece(PieceType type, Tiers tiers = null, decimal net = 0, decimal vers = 0, bool chrg = false, bool approved = false, params (int prod, double qte)[] lines) =>
            Add(new Piece
            {
                Type = type, Tiers = tiers, Net = net, Versement = vers, IsChrgDechrg = chrg, IsApproved = approved,
                Details = lines.Select(l => new PieceDetail { ProduitId = l.prod, Qte = l.qte }).ToList()
            });

        public void Dispose()
        {
            // The manager is disposed before the folder is deleted so that the database file is no
            // longer open.
            Manager.Dispose();
            Directory.Delete(dir, true);
        }
    }

    [Collection(nameof(TempDb))]
    public class DataServiceTests
    {
        [Fact]
        public void GetFiltersSortsAndPages()
        {
            using var db = new TempDb();
            var ds = new DataService(db.Manager);
            foreach (var n in new[] { "c", "a", "e", "b", "d" }) ds.Add(new Tiers { Nom = n });

            // After the filter, a, b, d and e remain. Ascending order skips one and takes two,
            // giving "bd"; descending order e, d, b, a gives "db". Count applies the same filter
            // without paging and returns 4.
            string Page(Constants.Sorted s) => string.Concat(ds.Get<Tiers>(t => t.Nom != "c", 1, 2, t => t.Nom, s).Select(t => t.Nom));
            Assert.Equal("bd", Page(Constants.Sorted.ASC));
            Assert.Equal("db", Page(Constants.Sorted.DESC));
            Assert.Equal(4, ds.Count(new List<System.Linq.Expressions.Expression<Func<Tiers, bool>>> { t => t.Nom != "c" }));
        }

        [Fact]
        public void UpdateSentStatusChangesOnlyWhatDiffers()
        {
            using var db = new TempDb();
            var ds = new DataService(db.Manager);
            var ids = new[] { "a", "b", "c" }.Select(n => ds.Add(new Tiers { Nom = n })).ToList();

            // True means at least one row changed. The unknown id 999 is ignored, and repeating
            // the same change returns false. Passing no ids changes every row, and the single-id
            // overload sets just one.
            Assert.True(ds.UpdateSentStatus<Tiers>(true, new[] { ids[0], ids[1], 999 }));
            Assert.Equal(new[] { true, true, false }, ids.Select(i => ds.GetById<Tiers>(i).IsSent));
            Assert.False(ds.UpdateSentStatus<Tiers>(true, new[] { ids[0] }));
            Assert.True(ds.UpdateSentStatus<Tiers>(false));
            Assert.All(ds.GetAll<Tiers>(), t => Assert.False(t.IsSent));
            Assert.True(ds.UpdateSentStatus<Tiers>(ids[2], true));
            Assert.True(ds.GetById<Tiers>(ids[2]).IsSent);
        }

        [Fact]
        public void DeleteBulkDeletesFromTheGivenCollection()
        {
            using var db = new TempDb();
            var ds = new DataService(db.Manager);
            var ids = new[] { "a", "b" }.Select(n => ds.Add(new Tiers { Nom = n })).ToList();
            Assert.True(ds.DeleteBulk<Tiers>(new[] { ids[0] }));
            Assert.Equal(new[] { "b" }, ds.GetAll<Tiers>().Select(t => t.Nom));
        }
    }

    [Collection(nameof(TempDb))]
    public class PieceDataServiceTests
    {
        /// <summary>
        /// Only the database manager, a StockService and the faked settings are supplied; the other
        /// dependencies are null and these tests never reach them.
        /// </summary>
        static PieceDataService Service(TempDb db) =>
            new PieceDataService(db.Manager, null, new StockService(db.Manager, db.AppSettings), null, db.AppSettings, null);

        [Theory]
        [InlineData(true, 1, 3, 0, 7)]     // cost-based type, PriceToLoad 1: Dpa
        [InlineData(true, 2, 3, 0, 9)]     // cost-based type, other PriceToLoad: Pmp
        [InlineData(false, 1, 3, 3, 30)]   // customer tariff 3
        [InlineData(false, 1, 0, 1, 10)]   // no customer: tariff 1
        [InlineData(false, 1, 8, 0, 0)]    // unknown tariff
        public void GetPriceFollowsTypeAndTariff(bool usePmp, int priceToLoad, int tarif, int idx, double price)
        {
            using var db = new TempDb();
            db.Settings["PriceToLoad"] = priceToLoad;
            db.Type(Constants.EnumPieceType.Livraison, pmp: usePmp);
            var p = db.Add(new Produit { Dpa = 7, Pmp = 9, PrixVente1 = 10, PrixVente3 = 30 });
            // A tarif of 0 in the row stands for no tiers at all. The product has Dpa 7, Pmp 9,
            // PrixVente1 10 and PrixVente3 30.
            var r = Service(db).GetPrice(tarif == 0 ? null : new Tiers { TarifId = tarif }, (int)Constants.EnumPieceType.Livraison, p.Id);
            Assert.Equal((idx, (decimal)price), (r.TarifIdx, r.Price));
        }

        [Theory]
        [InlineData(true, 15)]
        [InlineData(false, 5)]
        public void ApproveMovesStockAndMarksThePiece(bool entree, double expected)
        {
            using var db = new TempDb();
            // Chargement is typed as an entry and Dechargement as an exit, so approving the 5-unit
            // line moves the stock from 10 to 15 or to 5.
            var type = db.Type(entree ? Constants.EnumPieceType.Chargement : Constants.EnumPieceType.Dechargement, entree, !entree);
            var prod = db.Add(new Produit { Qte = 10 });
            var piece = db.Piece(type, chrg: true, lines: (prod.Id, 5));
            var svc = Service(db);

            Assert.True(svc.Approve(piece.Id, true).Success);
            Assert.Equal(expected, svc.GetById<Produit>(prod.Id).Qte);
            Assert.True(svc.GetById<Piece>(piece.Id).IsApproved);
        }

        [Fact]
        public void DeleteOfAnApprovedEntryIsRefusedWhenStockWouldGoNegative()
        {
            using var db = new TempDb();
            var type = db.Type(Constants.EnumPieceType.Chargement, entree: true);
            var prod = db.Add(new Produit { Qte = 3 });
            // The approved entry of 5 had added stock. Deleting it would take the quantity from 3
            // down to −2, so both the piece and the quantity stay as they were.
            var piece = db.Piece(type, chrg: true, approved: true, lines: (prod.Id, 5));
            var svc = Service(db);

            Assert.False(svc.DeletePiece(piece.Id).Success);
            Assert.NotNull(svc.GetById<Piece>(piece.Id));
            Assert.Equal(3, svc.GetById<Produit>(prod.Id).Qte);
        }
    }

    [Collection(nameof(TempDb))]
    public class StockServiceTests
    {
        [Fact]
        public void CalcStockRebuildsQuantitiesFromCountedDocuments()
        {
            using var db = new TempDb();
            var rec = db.Type(Constants.EnumPieceType.Reception);
            var liv = db.Type(Constants.EnumPieceType.Livraison);
            var chrg = db.Type(Constants.EnumPieceType.BonEntree);
            var a = db.Add(new Produit { Qte = 99 });
            var b = db.Add(new Produit { Qte = 42 });
            // Product a: the reception adds 10, the delivery removes 4 and the approved entry adds
            // 2, giving 8, which replaces the stored 99. The unapproved loading of 100 is not
            // counted. Product b has no documents and keeps its 42.
            db.Piece(rec, lines: (a.Id, 10));
            db.Piece(liv, lines: (a.Id, 4));
            db.Piece(chrg, chrg: true, approved: true, lines: (a.Id, 2));
            db.Piece(chrg, chrg: true, approved: false, lines: (a.Id, 100));

            var svc = new StockService(db.Manager, db.AppSettings);
            Assert.True(svc.CalcStock().Success);
            Assert.Equal(8, svc.GetById<Produit>(a.Id).Qte);
            Assert.Equal(42, svc.GetById<Produit>(b.Id).Qte);
        }
    }

    [Collection(nameof(TempDb))]
    public class SituationServiceTests
    {
        [Fact]
        public async System.Threading.Tasks.Task SituationCalcAppliesTheCustomerAndSupplierFormulas()
        {
            using var db = new TempDb();
            var liv = db.Type(Constants.EnumPieceType.Livraison);
            var retCli = db.Type(Constants.EnumPieceType.RetClient);
            var rec = db.Type(Constants.EnumPieceType.Reception);
            var cli = db.Add(new Tiers { Type = (int)Constants.TiersTypeEnum.Clis, SoldeInit = 100 });
            var frn = db.Add(new Tiers { Type = (int)Constants.TiersTypeEnum.Frns });
            // Customer: initial 100 + delivery 1000 − paid 400 − return 50 − Enc transact 100 =
            // 550. Supplier: reception 1000 − paid 400 − Dec transact 150 = 450, which is stored
            // negated as −450.
            db.Piece(liv, cli, 1000, 400);
            db.Piece(retCli, cli, 50);
            db.Piece(rec, frn, 1000, 400);
            db.Add(new Transact { Tiers = cli, Type = (int)Constants.TransactType.Enc, Montant = 100 });
            db.Add(new Transact { Tiers = frn, Type = (int)Constants.TransactType.Dec, Montant = 150 });

            var svc = new SituationService(db.Manager, TempDb.Notif);
            await svc.SituationCalc(new List<int> { cli.Id, frn.Id });
            Assert.Equal(550m, svc.GetById<Tiers>(cli.Id).Solde);
            Assert.Equal(-450m, svc.GetById<Tiers>(frn.Id).Solde);
        }

        /// <summary>
        /// The balance starts at 400 for a customer and −400 for a supplier. A customer exit of 200
        /// would reach 600, above the 500 limit, and fails; an exit of 50 reaches 450 and passes;
        /// an entry of 200 passes. For a supplier, an entry of 200 would reach −600, beyond −500,
        /// and fails, while an exit passes. A max of 0 lets even 1e6 through.
        /// </summary>
        [Theory]
        [InlineData(Constants.TiersTypeEnum.Clis, 500, false, 200, false)]
        [InlineData(Constants.TiersTypeEnum.Clis, 500, false, 50, true)]
        [InlineData(Constants.TiersTypeEnum.Clis, 500, true, 200, true)]
        [InlineData(Constants.TiersTypeEnum.Frns, -500, true, 200, false)]
        [InlineData(Constants.TiersTypeEnum.Frns, -500, false, 200, true)]
        [InlineData(Constants.TiersTypeEnum.Clis, 0, false, 1e6, true)]
        public void CheckSoldeMaxBoundsTheNewBalance(Constants.TiersTypeEnum type, double max, bool entree, double net, bool ok)
        {
            using var db = new TempDb();
            var t = db.Add(new Tiers { Solde = type == Constants.TiersTypeEnum.Clis ? 400 : -400, SoldeMax = (decimal)max });
            var r = new SituationService(db.Manager, TempDb.Notif)
                .CheckSoldeMax(new ForSoldeInfos { TiersId = t.Id, TypeTiers = type, IsEntree = entree, PieceNet = (decimal)net });
            Assert.Equal(ok, r.Success);
        }
    }
}
