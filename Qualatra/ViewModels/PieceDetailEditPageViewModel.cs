/*
 * Edits a cloned, change-tracked copy of a PieceDetail that arrives through navigation parameters.
 * Initialize loads the Taxe list and the product's Colisage list, matches the entity's current
 * items to them, and then subscribes to the entity's property changes. After that, each edited
 * field calls the PieceDetail method that recomputes the fields depending on it. A price picked on
 * the price popup comes back through CollectData as TarifIdx and PuHtInit, and these feed the same
 * handler. OnOk validates the entity and goes back with its current values; permission flags read
 * during Initialize drive CanEditPrice and IsGestionMultiTarifeEnabled.
 */
namespace Qualatra.ViewModels
{
	using ChangeTracking;
	using FluentValidation;
	using FluentValidation.Results;
	using Prism.Commands;
	using Prism.Common;
	using Prism.Navigation;
	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Linq;
	using System.Text;
	using Qualatra.Core;
	using Qualatra.Core.Entities;
	using Qualatra.Core.Extensions;
	using Qualatra.Core.Helpers;
	using Qualatra.Core.Services;
	using Qualatra.Core.Services.Data;
	using Qualatra.Infrastructure.Interfaces;
	using Qualatra.Infrastructure.Validations;
	using Qualatra.Infrastructure.ViewModels;

	public class PieceDetailEditPageViewModel : BasicEntityEditPageViewModel<PieceDetail>
	{
		private readonly IAppSettings appSettings;
		private readonly IPieceDataService pieceDataService;
		private readonly IUserManagerService userManagerService;

		private ObservableCollection<Colisage> colisages;
		private ObservableCollection<Taxe> taxes;
		private Colisage selectedColisage;
		private Taxe selectedTaxe;
		/// <summary>
		/// True when the product has at least one Colisage, as set by ReloadColisages.
		/// </summary>
		private bool isGereParColis;
		/// <summary>
		/// Permission flags read once in Initialize; canEditPriceReductionTypeDefault is what gets
		/// passed to SetQte and SetQteColis.
		/// </summary>
		private bool canUpdatePrice;
		private bool canEditPriceReductionTypeDefault;
		private bool canEditPrice;
		private DelegateCommand selectPriceCommand;
		/// <summary>
		/// Comes from UsePvsParam; without it Initialize stops before loading anything.
		/// </summary>
		private bool useMultiplePrices;

		/// <summary>
		/// Gets <see cref="Colisage"/>s.
		/// </summary>
		public ObservableCollection<Colisage> Colisages => this.colisages ??= new ObservableCollection<Colisage>();

		/// <summary>
		/// Gets <see cref="Taxe"/>s.
		/// </summary>
		public ObservableCollection<Taxe> Taxes => this.taxes ??= new ObservableCollection<Taxe>();

		/// <summary>
		/// Initializes a new instance of the <see cref="PieceDetailEditPageViewModel"/> class.
		/// </summary>
		public PieceDetailEditPageViewModel(
			IDependencyAg dependencyAg,
			IPieceDataService pieceDataService,
			PieceDetailValidator validator)
			: base(dependencyAg, validator)
		{
			this.appSettings = dependencyAg.AppSettings;
			this.pieceDataService = pieceDataService;
			this.userManagerService = dependencyAg.UserManager;
			this.Title = Constants.TitleModify;
		}

		/// <summary>
		/// Gets or sets selected <see cref="Colisage"/>.
		/// </summary>
		public Colisage SelectedColisage
		{
			get => this.selectedColisage;
			set
			{
				// A null from the view is ignored, so clearing the selection keeps both the
				// previous selection and the entity's Colisage.
				if (value == null)
				{
					return;
				}

				this.SetProperty(ref this.selectedColisage, value);
				this.UpdateSelectedColisage();
			}
		}

		/// <summary>
		/// Gets or sets selected <see cref="Taxe"/>.
		/// </summary>
		public Taxe SelectedTaxe
		{
			get => this.selectedTaxe;
			set
			{
				if (value == null)
				{
					return;
				}

				this.SetProperty(ref this.selectedTaxe, value);
				this.UpdateSelectedTaxe();
			}
		}

		private void UpdateSelectedColisage()
		{
			var entity = this.SelectedColisage;
			// When the selection has the same Id as the entity's Colisage, the entity keeps its
			// own object, so selecting the current item again changes nothing.
			if (entity is null
				|| (this.CurrentEntity.Colisage is not null && this.SelectedColisage.Id == this.CurrentEntity.Colisage.Id))
			{
				return;
			}

			this.CurrentEntity.Colisage = this.SelectedColisage;
		}

		private void UpdateSelectedTaxe()
		{
			Taxe entity = this.SelectedTaxe;
			if (entity is null
				|| (this.CurrentEntity.Taxe is not null && this.CurrentEntity.Taxe.Id == this.SelectedTaxe.Id))
			{
				return;
			}

			this.CurrentEntity.Taxe = this.SelectedTaxe;
		}

		private void ReloadTaxes()
		{
			// Clearing first means a repeated reload replaces the list instead of adding
			// duplicates.
			this.Taxes.Clear();
			this.pieceDataService
				.GetAll<Taxe>()
				.OrderBy(t => t.Label)
				.ForEach(this.AddTaxe);
		}

		private void ReloadColisages()
		{
			this.Colisages.Clear();
			this.pieceDataService
				.Get<Colisage>(c => c.ProduitOriginId == this.CurrentEntity.ProduitOrigId)
				.ForEach(this.AddColisage);
			this.IsGereParColis = this.Colisages.Any();
		}

		/// <summary>
		/// Gets or sets a value indicating whether gets gerer par Colis.
		/// </summary>
		public bool IsGereParColis
		{
			get => this.isGereParColis;
			set => this.SetProperty(ref this.isGereParColis, value);
		}

		/// <inheritdoc/>
		protected override async void OnOk()
		{
			// Every error message is joined one per line and shown in a single dialog, and the
			// page stays open.
			this.ValidationResults = await this.Validator.ValidateAsync(this.CurrentEntity);
			if (!this.ValidationResults.IsValid)
			{
				var stb = new StringBuilder();
				foreach (var error in this.ValidationResults.Errors)
				{
					stb.AppendLine(error.ErrorMessage);
				}

				await this.NotifUserService.DisplayDialogAsync(Constants.Validation, stb.ToString());
				return;
			}

			// Returns the tracked entity's current values to the previous page, so the caller's
			// original object is only replaced on OK.
			this.GoBack(this.CurrentEntity.CastToIChangeTrackable().GetCurrent());
		}

		/// <inheritdoc/>
		protected override void Initialize(INavigationParameters parameters)
		{
			if (parameters.ContainsKey(Constants.EntityDataParam))
			{
				if (parameters.ContainsKey(Constants.UsePvsParam))
				{
					// The cast expects a bool value under this key.
					this.useMultiplePrices = (bool)parameters[Constants.UsePvsParam];
					// The clone is made trackable, so edits never touch the object the caller
					// passed in.
					this.CurrentEntity = ((PieceDetail)parameters[Constants.EntityDataParam]).CloneJson().AsTrackable();
					// Both lists must be loaded before UpdateSelectedValues, because it looks up
					// the selections by Id in them.
					this.ReloadTaxes();
					this.ReloadColisages();
					this.UpdateSelectedValues();

					// The handler is attached only after the selections are synced, so anything
					// assigned during that sync does not start a recompute.
					this.CurrentEntity.CastToIChangeTrackable().PropertyChanged += this.CurrentEntity_PropertyChanged;
					this.canUpdatePrice = this.userManagerService.CanAccess("canUpdateDefaultPrice");
					this.canEditPrice = this.userManagerService.CanAccess("GestionTarifEditPrice");
				}
				else
				{
					// Without UsePvsParam the entity stays unset, and CanEditPrice then reports
					// false.
					NotifUserService.DisplayToast(Constants.DataTitle, Constants.DataCannotBeNull);
					return;
				}
			}
			else
			{
				NotifUserService.DisplayToast(Constants.DataTitle, Constants.DataCannotBeNull);
				return;
			}

			// Both getters read plain fields set above, so the view has to be told explicitly that
			// they changed.
			this.RaisePropertyChanged(nameof(this.IsGestionMultiTarifeEnabled));
			this.RaisePropertyChanged(nameof(this.CanEditPrice));
			// Evaluated after the handler is attached, but it is only read when Colisage or
			// ProduitId changes.
			this.canEditPriceReductionTypeDefault = this.useMultiplePrices
				&& appSettings.PromotionEnabled;
		}

		/// <summary>
		/// Recomputes dependent fields: a field typed in the editor runs the PieceDetail method that
		/// recomputes after its own change. The fields those methods set raise this handler again,
		/// but their Calculating guard returns at once, so no second recompute follows.
		/// </summary>
		private void CurrentEntity_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Update depended properties
			if (e.PropertyName == "QteColis")
			{
				// Passes false so a quantity typed by the user is converted without the
				// promotion-aware behaviour used when the packaging or product changes. The packs
				// typed give the quantity.
				this.CurrentEntity.SetQteColis(false);
			}

			if (e.PropertyName == "Colisage")
			{
				// A Colisage or ProduitId change passes the promotion-aware flag, while a typed
				// Qte or QteColis passes false.
				this.CurrentEntity.SetQte(this.canEditPriceReductionTypeDefault);
			}

			if (e.PropertyName == "Qte")
			{
				this.CurrentEntity.SetQte(false);
			}

			if (e.PropertyName == "ProduitId")
			{
				this.CurrentEntity.SetQteColis(this.canEditPriceReductionTypeDefault);
			}

			if (e.PropertyName == "TarifIdx")
			{
				this.CurrentEntity.SetPuHtInit();
			}

			if (e.PropertyName == "PuHtInit")
			{
				this.CurrentEntity.SetRistPourcent();
			}

			if (e.PropertyName == "RistPourcent")
			{
				this.CurrentEntity.SetRistPourcent();
			}

			if (e.PropertyName == "Rist")
			{
				this.CurrentEntity.SetPuHt();
			}

			if (e.PropertyName == "PuHt")
			{
				this.CurrentEntity.SetPuHt();
			}

			if (e.PropertyName == "Taxe")
			{
				this.CurrentEntity.SetPuTtc();
			}

			if (e.PropertyName == "PuTtc")
			{
				this.CurrentEntity.SetPuTtc();
			}

			if (e.PropertyName == "SousTotalTtc")
			{
				this.CurrentEntity.SetSousTotalTtc();
			}

			// Runs after every entity change, so command availability follows the recomputed
			// values.
			this.InvalidateCanExecuteCommands();
		}

		private void UpdateSelectedValues()
		{
			// Expects the entity to have a Taxe; an Id of 0 or less leaves the Taxe selection
			// empty.
			var taxeId = this.CurrentEntity.Taxe.Id;
			if (taxeId > 0)
			{
				var selectedTaxe = this.Taxes.FirstOrDefault(t => t.Id == taxeId);
				if (selectedTaxe is not null)
				{
					this.SelectedTaxe = selectedTaxe;
				}
			}

			if (this.CurrentEntity.Colisage is not null && this.CurrentEntity.Colisage.Id > 0)
			{
				// If no loaded Colisage matches, null is assigned, and the setter ignores it.
				this.SelectedColisage = this.Colisages.FirstOrDefault(t => t.Id == this.CurrentEntity.Colisage.Id);
			}
		}

		/// <inheritdoc/>
		protected override void CollectData(INavigationParameters parameters)
		{
			// Returning to this page without parameters leaves the entity as it is.
			if (!parameters.Any())
			{
				return;
			}

			if (parameters.ContainsKey(Constants.DataParam))
			{
				// Price information picked on the popup opened by SelectPriceFunc arrives here.
				this.CollectFromPriceInfos((PriceInfos)parameters[Constants.DataParam]);
			}
		}

		private void CollectFromPriceInfos(PriceInfos infos)
		{
			// Both assignments raise entity changes, so the handler runs SetPuHtInit and then
			// SetRistPourcent.
			this.CurrentEntity.TarifIdx = infos.TarifIdx;
			this.CurrentEntity.PuHtInit = infos.Price;
		}

		/// <summary>
		/// Gets command to select price.
		/// </summary>
		public DelegateCommand SelectPriceCommand =>
			this.selectPriceCommand ??= new DelegateCommand(SelectPriceFunc);

		private async void SelectPriceFunc()
		{
			var pvs = new NavigationParameters
			{
				{ Constants.ProduitIdParam, this.CurrentEntity.ProduitId }
			};
			// The popup is given the product id, and its choice comes back through CollectData
			// rather than as a return value.
			_ = await this.NavigationService.NavigateAsync(Pages.PopPVsPage, pvs, useModalNavigation: false, this.UseAnimation);
		}

		/// <summary>
		/// Gets a value indicating whether enable Gestion multi tarife.
		/// </summary>
		public bool IsGestionMultiTarifeEnabled =>
			this.useMultiplePrices && (this.canEditPrice || this.canUpdatePrice);

		/// <summary>
		/// Gets a value indicating whether can edit the piece detail Prix HT.
		/// </summary>
		public bool CanEditPrice
		{
			get
			{
				if (this.CurrentEntity == default)
				{
					return false;
				}

				// A line whose ProduitOrigId is 0 can always have its price edited; any other line
				// needs the GestionTarifEditPrice permission.
				if (this.CurrentEntity.ProduitOrigId != 0)
				{
					return this.canEditPrice;
				}

				return true;
			}
		}

		/// <summary>
		/// Used as a method group by ReloadTaxes and ReloadColisages with ForEach.
		/// </summary>
		private void AddTaxe(Taxe t) => this.Taxes.Add(t);

		private void AddColisage(Colisage c) => this.Colisages.Add(c);
	}
}
