/*
 * Checks three popups over lists: the sort page on the stock list, the filter popup's family and
 * subfamily pickers on the stock list, and the filter popup's document type on the documents
 * journal. Each test opens the popup from the list's view model and sets choices through commands,
 * pickers or properties. It then applies them and reads the list's Items once the list page is
 * current again.
 */
using System;
using System.Linq;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.ViewModels;
using Qualatra.Infrastructure.Views;
using Qualatra.ViewModels;
using Qualatra.Views;
using Xunit;

namespace Qualatra.Tests.App
{
    [Collection("app")]
    public class PopupTests
    {
        [Fact]
        public void SortOnTheStockListByDesignationDescendingOrdersIt()
        {
            var run = new AppRun();
            // Designations in code order are Bb, Cc, Aa, so only a real descending sort gives Cc,
            // Bb, Aa.
            var list = ProductTests.OpenStock(run, ("P1", "Bb", "1", 1), ("P2", "Cc", "2", 1), ("P3", "Aa", "3", 1));
            run.Press(list.ShowSortPageCommand);
            var sort = Assert.IsType<SortPageViewModel>(Assert.IsType<SortPage>(run.Page).BindingContext);
            Assert.True(sort.IsProdSortEnabled);
            run.Press(sort.SelectFieldCommand, sort.ProdsSortInfos.Single(f => f.Id == nameof(Produit.Designation)));
            run.Press(sort.SelectSortCommand, sort.SortTypes.Single(t => t.Id == (int)Constants.Sorted.DESC));
            run.Press(sort.OkCommand);
            Assert.IsType<ProduitsListingPage>(run.Page);
            Assert.Equal(new[] { "Cc", "Bb", "Aa" }, list.Items.Select(p => p.Designation));
            // The page is popped and the list reopened. The new list keeps the same order, so the
            // sort outlives the view model.
            run.Run(() => run.Page.Navigation.PopAsync());
            Assert.Equal(new[] { "Cc", "Bb", "Aa" }, ProductTests.OpenStock(run).Items.Select(p => p.Designation));
        }

        [Fact]
        public void TheFamilySetBackToAllDropsTheSubFamilyFilter()
        {
            var run = new AppRun();
            var db = run.Resolve<IDataService>();
            db.Add(new Famille { Id = 1, Code = "F1", Label = "Outillage" });
            db.Add(new SousFamille { Id = 5, Code = "S5", Label = "Pinces", ParentId = 1 });
            db.Add(new SousFamille { Id = 6, Code = "S6", Label = "Marteaux", ParentId = 1 });
            db.Add(new Produit { Code = "P1", Designation = "Pince", FamKey = 1, SousFamKey = 5 });
            db.Add(new Produit { Code = "P2", Designation = "Marteau", FamKey = 1, SousFamKey = 6 });
            AuxHelpers.InitAux(db);
            var list = ProductTests.OpenStock(run);
            run.Press(list.DisplayFilersCommand);
            var filters = Assert.IsType<PopFiltersPageViewModel>(Assert.IsType<PopFiltersPage>(run.Page).BindingContext);
            // Family, then subfamily, then family back to Tous must clear the subfamily as well.
            // Both products then show, P2 being in the other subfamily.
            SettingsTests.Choose(run, "Famille", "Outillage");
            SettingsTests.Choose(run, "SousFamille", "Pinces");
            SettingsTests.Choose(run, "Famille", "Tous");
            run.Press(filters.ApplyCommand);
            Assert.IsType<ProduitsListingPage>(run.Page);
            Assert.Equal(new[] { "P1", "P2" }, list.Items.Select(p => p.Code).OrderBy(c => c));
        }

        [Fact]
        public void FilterOnTheDocumentsJournalByTypeNarrowsIt()
        {
            var run = new AppRun();
            var db = run.Resolve<IDataService>();
            // Piece types are created first, so GetById finds the Livraison and Reception types
            // used below.
            run.Resolve<Qualatra.Core.Interfaces.IDatabaseManager>().InitPieceType();
            AuxHelpers.InitAux(db);
            // Two deliveries and one reception, all dated today, so the journal starts with three
            // documents.
            foreach (var t in new[] { Constants.EnumPieceType.Livraison, Constants.EnumPieceType.Reception, Constants.EnumPieceType.Livraison })
                db.Add(new Piece { Date = DateTime.Today, Type = db.GetById<PieceType>((int)t) });
            var journal = run.Open<PieceJournalPageViewModel>(Pages.PieceJournalPage);
            Assert.Equal(3, journal.Items.Count);
            run.Press(journal.DisplayFilersCommand);
            var filters = Assert.IsType<PopFiltersPageViewModel>(Assert.IsType<PopFiltersPage>(run.Page).BindingContext);
            run.Run(() => filters.SelectedTypePiece = filters.PieceTypes.Single(t => t.Id == (int)Constants.EnumPieceType.Reception));
            run.Press(filters.ApplyCommand);
            Assert.IsType<PieceJournalPage>(run.Page);
            // After applying, only the reception remains.
            Assert.Equal((int)Constants.EnumPieceType.Reception, Assert.Single(journal.Items).Type.Id);
        }
    }
}
