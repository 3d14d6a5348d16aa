/*
 * Drives a page for picking one Tiers record: it reads a fiscal type, a special flag and starting
 * keywords from navigation parameters, then pages through matching records from the tiers data
 * service, sorted by Nom ascending. Initialize stores these filters and sets the titles before
 * calling the base initialization. GetItems and GetItemCount share one TiersSearchParams object,
 * so the count uses whatever keywords, skip and predicates are on it at that moment. SearchCommand
 * calls Load.
 */
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;
using Prism.Navigation;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Qualatra.ViewModels
{
    public class TiersFinderPageViewModel : EntityFinderBase<Tiers>
    {
        /// <summary>
        /// Both filters stay null when the parameter is absent or holds another type, because the
        /// as cast yields null, and a null filter adds no predicate.
        /// </summary>
        bool? _isSpecial;
        int? _fiscalType;

        private readonly ITiersDataServiceEx _tiersDataService;
        private readonly IUserManagerService _userManagerService;

        private readonly TiersSearchParams _searchParams;
        private string _typeTiersText;

        protected override string AddPageName => string.Empty;

        protected override string EditPageName => string.Empty;

        protected override string ShowPageName => string.Empty;

        protected override Constants.SrcSynch DataToSynch 
        {
            get => Constants.SrcSynch.Tiers;
        }


        public TiersFinderPageViewModel(IDependencyAg dependencyAg, ITiersDataServiceEx tiersDataService) 
            : base(dependencyAg)
        {
            _tiersDataService = tiersDataService;
            _userManagerService = dependencyAg.UserManager;
            _searchParams = new TiersSearchParams();
        }

        protected override void Initialize(INavigationParameters parameters)
        {
            if (parameters.ContainsKey(Constants.TiersTypeId))
                _fiscalType = parameters[Constants.TiersTypeId] as int?;

            if (parameters.ContainsKey(Constants.IsTiersSpecialParam))
                _isSpecial = parameters[Constants.IsTiersSpecialParam] as bool?;

            if (parameters.ContainsKey(Constants.FinderKeywordParam))
                Keywords = parameters[Constants.FinderKeywordParam] as string;

            // Init_Page must come after the parameter reads because it depends on _fiscalType.
            Init_Page();
            base.Initialize(parameters);
        }

        protected override int GetItemCount()
        {
            return _tiersDataService.Count(_searchParams);
        }

        /// <summary>
        /// start is how many records to skip, and Limit caps the page at Constants.PageSize. For
        /// example, start 40 skips the first 40 records by Nom.
        /// </summary>
        protected override IEnumerable<Tiers> GetItems(int start = 0)
        {
            _searchParams.SearchKeywords = Keywords;
            _searchParams.Skip = start;
            _searchParams.Limit = Constants.PageSize;
            if(_isSpecial.HasValue)
                _searchParams.Predicates.Add(tiers => tiers.IsSpecial == _isSpecial);
            // A fiscal type filter also accepts tiers whose Type is ClisFrns, so either specific
            // type still lists those records.
            if (_fiscalType.HasValue)
                _searchParams.Predicates.Add(tiers => tiers.Type == _fiscalType || tiers.Type == (int)Constants.TiersTypeEnum.ClisFrns);
            return _tiersDataService.GetTiers(_searchParams, tiers => tiers.Nom, Constants.Sorted.ASC);
        }

        private Prism.Commands.DelegateCommand _searchCommand;
        /// <summary>Runs the search bar's keywords (GetItems reads Keywords).</summary>
        public Prism.Commands.DelegateCommand SearchCommand => _searchCommand ??= new Prism.Commands.DelegateCommand(Load);

        public string TypeTiersText
        {
            get { return _typeTiersText; }
            set { SetProperty(ref _typeTiersText, value); }
        }

        private void Init_Page()
        {
            // Without a fiscal type, neither TypeTiersText nor Title is set here.
            if (!_fiscalType.HasValue) return;

            switch ((Constants.TiersTypeEnum)_fiscalType.Value)
            {
                case Constants.TiersTypeEnum.Frns:
                    TypeTiersText = Constants.TitleFournisseur;
                    break;
                case Constants.TiersTypeEnum.Clis:
                    TypeTiersText = Constants.TitleClient;
                    break;
                // Any other value, ClisFrns included, gets the generic TitleTiers.
                default:
                    TypeTiersText = Constants.TitleTiers;
                    break;
            }
            // For the Clis type, the title is ChooseOne, a space, then TitleClient.
            Title = Constants.ChooseOne + " " + TypeTiersText;
        }
    }
}
