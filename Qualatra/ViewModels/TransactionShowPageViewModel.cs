/*
 * Sets the transaction detail page title and asks the base view model to bring each shown
 * transaction's Tiers along with it through an include expression.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Entities.Filters;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;
using static Qualatra.Core.Helpers.Constants;

namespace Qualatra.ViewModels
{
    public class TransactionShowPageViewModel : ShowEntityViewModel<Transact>
    {
        public TransactionShowPageViewModel(IDependencyAg dependencyAg) : base(dependencyAg)
        {
            Title = TitleTransact;
        }

        protected override Expression<Func<Transact, object>>[] GetIncludes()
        {
            // Tiers is the only related entity requested here.
            return new Expression<Func<Transact, object>>[]
            {
                d => d.Tiers
            };
        }
    }
}
