/*
 * Offers a fixed choice of two transaction types and hands the selected one back to the calling
 * page. InitData runs from the constructor and fills TransactsTypes with Id 1 (the popupTitleEnc
 * row, BookArrowLeft icon) and Id 2 (the popupTitleDec row, BookArrowRight icon). Writing
 * SelectedTypeTransact from the view calls PickedType, which navigates back with the row's Id
 * under Constants.TransactTypeId.
 */
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Net.Http.Headers;
using System.Timers;
using Qualatra.Core.Entities;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.Validations;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    /// <summary>
    /// Display row for one transaction type; only Id goes back to the caller, and the other
    /// properties set how the list item looks.
    /// </summary>
    public class TypeTransaction
    {
        public int Id { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string IconColor { get; set; }
    }
    public class PopTypeTransactionPageViewModel : NavigationViewModel
    {
        #region Fieds
        ObservableCollection<TypeTransaction> transactsTypes;

        TypeTransaction selectedTypeTransact;
        #endregion

        #region Properties
        public ObservableCollection<TypeTransaction> TransactsTypes
        {
            // Created on first read, so InitData can add to it with no separate setup step.
            get { return transactsTypes ??= new ObservableCollection<TypeTransaction>(); }

        }
        #region Command
        #endregion

        public TypeTransaction SelectedTypeTransact
        {
            get { return selectedTypeTransact; }
            set
            {
                SetProperty(ref selectedTypeTransact, value);
                // Called on every assignment, whether or not SetProperty saw a change.
                PickedType();
            }
        }
        #endregion

        #region Constructors
        public PopTypeTransactionPageViewModel(IDependencyAg dependencyAg) :
            base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            Title = Constants.TitleTransacttype;
            InitData();
        }
        #endregion

        #region IC
        void InitData()
        {

            // Clearing first keeps the list at exactly two entries if InitData runs again.
            TransactsTypes.Clear();
            TransactsTypes.Add(new TypeTransaction()
            {
                Id = 1,
                Label = Constants.popupTitleEnc,
                Icon = MaterialDesignIcons.Launcher.GetIcon(MaterialDesignName.BookArrowLeft),
                IconColor = Constants.EncTextIconColor
            });
            TransactsTypes.Add(new TypeTransaction()
            {
                Id = 2,
                Label = Constants.popupTitleDec,
                Icon = MaterialDesignIcons.Launcher.GetIcon(MaterialDesignName.BookArrowRight),
                IconColor = Constants.DecTextIconColor
            });

        }


        #endregion 

        #region Methods
        async void PickedType()
        {
            // Null selections are skipped, so clearing the selection never closes the popup.
            if (SelectedTypeTransact != null)
            {
                var param = new NavigationParameters()
                {
                    { Constants.TransactTypeId, SelectedTypeTransact.Id }
                };

                await NavigationService.GoBackAsync(param);
            }
        }
        #endregion
    }
}
