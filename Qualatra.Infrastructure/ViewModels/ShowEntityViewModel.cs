/*
 * Generic view model that loads one entity of type TEntity for display. Navigation, app settings
 * and the data service all come from a single dependency aggregate. On a forward arrival,
 * Initialize reads the id under IdParam and fetches that entity together with the related data
 * named by GetIncludes.
 */
using Prism.Navigation;
using Qualatra.Core.Entities.Interfaces;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services.Data;
using System.Linq;
using System.Linq.Expressions;
using System;
using Qualatra.Core;
using Qualatra.Infrastructure.Interfaces;

namespace Qualatra.Infrastructure.ViewModels
{

    public class ShowEntityViewModel<TEntity> : NavigationViewModel where TEntity : class, IEntityEx
    {

        private readonly IDataService dataService;
        private TEntity currentEntity;
        public TEntity CurrentEntity
        {
            get => currentEntity;
            set => SetProperty(ref currentEntity, value);
        }
        public ShowEntityViewModel(IDependencyAg dependencyAg) : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            dataService = dependencyAg.DataService;
        }
        protected override void Initialize(INavigationParameters parameters)
        {
            if (!parameters.Any())
            {
                return;
            }
            if (parameters.ContainsKey(Constants.IdParam))
            {
                // This is a direct cast, so the parameter must hold a boxed int; any other type
                // throws InvalidCastException.
                var id = (int)parameters[Constants.IdParam];
                CurrentEntity = dataService.GetById<TEntity>(id, GetIncludes());

            }
        }

        /// <summary>
        /// Subclasses override this to name related properties to load with the entity. The default
        /// null is passed to GetById unchanged.
        /// </summary>
        protected virtual Expression<Func<TEntity, object>>[] GetIncludes()
        {
            return null;
        }

    }
}
