/*
 * Renders a piece or a transaction to HTML with a Scriban template whose id comes from app
 * settings, converts that HTML to a PDF and opens the platform share sheet on the file. The public
 * share methods build an OperationResultsWithData, show its messages in a dialog if it failed, and
 * otherwise hand the HTML to Doshare. Each template gets company details, a base64 logo and either
 * the mapped piece with computed balances or the raw transaction with balance info. The piece path
 * stores its template in the _model field, which is overwritten on each call; the transaction path
 * uses a local variable instead.
 */
using AutoMapper;
using Forms9Patch;
using Scriban;
using Scriban.Runtime;
using System;
using System.Threading.Tasks;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Dto;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Helpers;
using Qualatra.Infrastructure.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Qualatra.Infrastructure.Services
{
    /// <summary>
    /// Service de partage
    /// </summary>
    /// <seealso cref="Qualatra.Core.Services.IShareService" />
    public class ShareService : IShareService
    {
        private readonly IPrintReports _printReports;
        private readonly IFileHelper _fileHelper;
        private readonly IDataService _dataService;
        private readonly IMapper _mapper;
        private readonly IAppSettings _appSettings;
        private readonly INotifUserService _notifUserService;
        /// <summary>
        /// Template model loaded by the last piece render and kept afterwards; the transaction path
        /// never reads or writes it.
        /// </summary>
        private PrintModel _model;

        public ShareService(IPrintReports printReports, IFileHelper fileHelper, IDataService dataService, IMapper mapper, IAppSettings appSettings, INotifUserService notifUserService)
        {
            _printReports = printReports;
            _fileHelper = fileHelper;
            _dataService = dataService;
            _mapper = mapper;
            _appSettings = appSettings;
            _notifUserService = notifUserService;
        }

        /// <summary>
        /// Converts the HTML to a PDF named "DATA"; on a conversion error it shows a fixed dialog
        /// and returns without sharing, otherwise r.Result is used as the path of the shared file.
        /// </summary>
        private async Task Doshare(string data)
        {
            var r = await ToPdfService.ToPdfAsync(data, "DATA");
            if (r.IsError)
            {
                await _notifUserService.DisplayDialogAsync("ERREUR DE PARTAGE", "ERREUR DE PARTAGE");
                return;
            }

            await Share.RequestAsync(new ShareFileRequest()
            {
                Title = $"DATA",
                File = new ShareFile(r.Result)
            });
        }

        public async Task SharePiece(int pieceId)
        {
            var resp = await _getPieceDataHtmlMode(pieceId);
            if (!resp.Success)
            {
                await _notifUserService.DisplayDialogAsync("HTML DATA", resp.GetAllMessagesFormatted());
                return;
            }

            // On success Data holds the rendered template text, so the cast to string matches what
            // _getPieceDataHtmlMode stores.
            await Doshare((string)resp.Data);
        }

        public Task ShareTransafert(int pieceId)
        {
            // Throws on every call; transactions are shared through ShareTransaction.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Checks run in order: setting, template model, id, then piece. Every early failure adds
        /// the same DataCannotBeNull message, so the dialog does not say which check failed.
        /// </summary>
        private async Task<OperationResultsWithData> _getPieceDataHtmlMode(int id)
        {
            var result = new OperationResultsWithData();
            var defaultmodelId = _appSettings.DefaultPieceHtmlModelId;
            if (string.IsNullOrEmpty(defaultmodelId))
            {
                result.Success = false;
                result.AddMessage(Constants.DataCannotBeNull);
                return result;
            }
            _model = _printReports.GetModel(defaultmodelId);

            if (_model == null)
            {
                result.Success = false;
                result.AddMessage(Constants.DataCannotBeNull);
                return result;
            }

            if (id <= 0)
            {
                result.Success = false;
                result.AddMessage(Constants.DataCannotBeNull);
                return result;
            }

            // Type and Tiers are loaded with the piece because the balance code below reads
            // piece.Type.IsCalcSoldeTiers and piece.Tiers.
            Piece piece = _dataService.GetById<Piece>(id, p => p.Type, p => p.Tiers);

            if (piece == null)
            {
                result.Success = false;
                result.AddMessage(Constants.DataCannotBeNull);
                return result;
            }

            PieceDto pieceDto = new PieceDto();
            // The template sees this DTO, not the entity itself.
            _mapper.Map(piece, pieceDto);

            // Any exception from parsing or rendering the template becomes the result message
            // instead of propagating to the caller.
            try
            {
                var template = Template.Parse(_model.Content);
                var companiesInfos = new CompanyInfos(_appSettings);
                // A missing or unreadable logo does not stop rendering; an empty string is passed
                // as the image.
                var encodedlogo = GetLogoAsString();

                decimal newsolde = 0.0m;
                decimal oldsolde = 0.0m;
                // Without a tiers both balances stay at zero.
                if (pieceDto.Tiers != null)
                {
                    if (piece.Type.IsCalcSoldeTiers)
                    {
                        if (piece.Tiers.Type == (int)Constants.TiersTypeEnum.Clis || piece.Tiers.Type == (int)Constants.TiersTypeEnum.ClisFrns)
                        {
                            // Customer tiers (types 2 and 3, as in PrintingService.CalculSolde) undo
                            // the piece as balance minus net plus payment, other types use the
                            // opposite signs; the new balance is old plus net for customers and old
                            // minus net for the others.
                            oldsolde = piece.Tiers.Solde - piece.Net + piece.Versement;
                            // Example for a customer with Solde 500, Net 200 and Versement 50:
                            // oldsolde = 500 - 200 + 50 = 350, newsolde = 350 + 200 = 550.
                            newsolde = oldsolde + piece.Net;
                        }
                        else
                        {
                            // Same numbers for another tiers type: oldsolde = 500 + 200 - 50 =
                            // 650, newsolde = 650 - 200 = 450.
                            oldsolde = piece.Tiers.Solde + piece.Net - piece.Versement;
                            newsolde = oldsolde - piece.Net;

                        }
                    }
                    else
                    {
                        // When the piece type does not affect the tiers balance, both values are
                        // the current balance.
                        oldsolde = piece.Tiers.Solde;
                        newsolde = piece.Tiers.Solde;
                    }
                }

                // NewSolde is the tiers balance as stored, while SoldeGlobal is the value computed
                // above, so in the customer example they are 500 and 550.
                var m = new SoldeInfos()
                {
                    NewSolde = pieceDto.Tiers?.Solde ?? 0m,
                    OldSolde = oldsolde,
                    SoldeGlobal = newsolde
                };

                // Scriban's default member renamer exposes these properties to the template in
                // snake_case, for example company_infos and solde_infos.
                var forPrint = new ForPrintPieceObj()
                {
                    CompanyInfos = companiesInfos,
                    SoldeInfos = m,
                    Piece = pieceDto,
                    Encodedimage = encodedlogo.Success ? (string)encodedlogo.Data : string.Empty
                };

                result.Data = template.Render(forPrint);
                return result;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.AddMessage(ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Reads the logo file and base64-encodes it. An empty path or any read exception returns a
        /// failed result, which callers turn into an empty image.
        /// </summary>
        private OperationResultsWithData GetLogoAsString()
        {
            var result = new OperationResultsWithData();
            try
            {
                var path = _fileHelper.GetLocLogoFullPathname();
                if (string.IsNullOrEmpty(path))
                {
                    result.Success = false;
                    result.AddMessage(Constants.DataCannotBeNull);
                    return result;
                }

                var b = System.IO.File.ReadAllBytes(path);
                result.Data = Convert.ToBase64String(b);
                return result;

            }
            catch (Exception ex)
            {
                result.Success = false;
                result.AddMessage(ex.Message);
                return result;
            }
        }

        /// <summary>
        /// Common template model shared by the piece and transaction renderings.
        /// </summary>
        private class ForPrintBaseObj
        {
            public CompanyInfos CompanyInfos { get; set; }
            public string Encodedimage { get; set; }
        }

        private class ForPrintPieceObj : ForPrintBaseObj
        {
            public SoldeInfos SoldeInfos { get; set; }

            public PieceDto Piece { get; set; }
        }

        /// <summary>
        /// Template model for a transaction; the Transact entity is exposed directly, without
        /// mapping.
        /// </summary>
        private class ForPrintTransactObj : ForPrintBaseObj
        {
            public InfosSoldeTiers Infossolde { get; set; }

            public Transact Transact { get; set; }
        }

        public async Task ShareTransaction(int transId)
        {
            // Building the HTML is synchronous here, unlike the piece path.
            var r = _getTransactDataHtmlMode(transId);
            if (!r.Success)
            {
                await _notifUserService.DisplayDialogAsync("HTML DATA", r.GetAllMessagesFormatted());
                return;
            }

            await Doshare((string)r.Data);
        }

        private OperationResultsWithData _getTransactDataHtmlMode(int id)
        {
            var result = new OperationResultsWithData();

            // Unlike the piece path, the id is checked first and reports DataMustBeGtZero.
            if (id <= 0)
            {
                result.Success = false;
                result.AddMessage(Constants.DataMustBeGtZero);
                return result;
            }

            // Only Tiers is loaded with the transaction.
            Transact transact = _dataService.GetById<Transact>(id, t=>t.Tiers);

            if (transact == null)
            {
                result.Success = false;
                result.AddMessage(Constants.DataCannotBeNull);
                return result;
            }

            var defaultmodelId = _appSettings.DefaultTransactHtmlModelId;
            if (string.IsNullOrEmpty(defaultmodelId))
            {
                result.Success = false;
                result.AddMessage(Constants.DataCannotBeNull);
                return result;
            }

            // Kept in a local variable, so _model still holds the last piece template.
            var model = _printReports.GetModel(defaultmodelId);
            if (model == null)
            {
                result.Success = false;
                // A missing template reports PrintModelNotSpecified, whereas the piece path
                // reports DataCannotBeNull in the same case.
                result.AddMessage(Constants.PrintModelNotSpecified);
                return result;
            }

            try
            {
                var template = Template.Parse(model.Content);
                var companiesInfos = new CompanyInfos(_appSettings);
                var encodedlogo = GetLogoAsString();

                // Balance figures for the transaction come from SituHelper.GetInfosSoldes, using
                // the data service.
                var infos = SituHelper.GetInfosSoldes(_dataService, transact);

                var forPrint = new ForPrintTransactObj()
                {
                    CompanyInfos = companiesInfos,
                    Infossolde = infos,
                    Transact = transact,
                    Encodedimage = encodedlogo.Success ? (string)encodedlogo.Data : string.Empty
                };

                result.Data = template.Render(forPrint);
                return result;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.AddMessage(ex.Message);
                return result;
            }
        }
    }
}
