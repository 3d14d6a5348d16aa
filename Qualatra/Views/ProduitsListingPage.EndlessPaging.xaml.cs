/*
 * Serves an endless-scrolling product list sorted by Libelle, one slice per call, and creates the
 * edit view model. LoadPage preloads on the first page, counts the whole query, then maps the
 * requested slice to view models.
 */
using System.Linq;
using System.Threading.Tasks;
using Qualatra.Controls;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views\\ProduitsListingPage.xaml")]
    public partial class ProduitsListingPage : ListingBasePage
    {
        IProduitService produitService;

        public ProduitsListingPage()
        {
            InitializeComponent();

            produitService = Services.GetService<IProduitService>();
        }

        Task PreloadData()
        {
            return Service.PreloadAsync();
        }

        public override async Task<IEndlessPage<ListigItemViewModel>> LoadPage(int startIndex, int itemsPerPage)
        {
            // Only the first page triggers the preload, so scrolling on does not repeat it.
            if (startIndex == 0)
                await PreloadData();

            var query = produitService.GetAll().AsNoTracking();
            var total = await query.CountAsync();
            var produitViewModels = await query
                .OrderBy(x => x.Libelle)
                .Skip(startIndex)
                .Take(itemsPerPage)
                .SelectAsync(x => new ProduitViewModel(x))
                .ToListAsync();

            // More pages remain while loaded items fall short of the total: start 20, 10 items,
            // total 30 gives 30 < 30, so paging stops.
            return new EndlessPage<ListigItemViewModel>(produitViewModels, startIndex + produitViewModels.Count < total);
        }

        public override IViewModel CreateViewModel()
        {
            return new ProduitEditViewModel();
        }
    }
}
