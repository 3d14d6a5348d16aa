/*
 * Turns stored records into raw byte streams for a receipt or label printer and sends them to the
 * printer chosen in the settings. Each public print method loads a record by id, picks a print
 * model (the one in the print params, else the matching default from the settings) and fills the
 * model's template by plain string replacement of %...% tokens with company settings and record
 * fields. Label, barcode and piece templates are then scanned for image, barcode and QR
 * placeholders: the text between them goes through Utils.Parse, each placeholder becomes its own
 * printer command bytes, and all parts are joined in template order. Piece printing also builds a
 * column table from the model's detail layout, which is held in the content field between
 * ReplaceContentTokens and the per-line formatting. Each public method that succeeds hands its
 * bytes to Print, which routes them to the Bluetooth, network or file printer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Qualatra.Core;
using Qualatra.Core.Helpers;
using Qualatra.Core.Entities;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services;
using static Qualatra.Core.Helpers.Constants;
using Qualatra.Core.Entities.Extra;
using Qualatra.Infrastructure.ImagePrinting;
using Qualatra.Core.Services.Data;
using Qualatra.Core.Extensions;
using Qualatra.Core.Entities.Dto;
using App.Resources;

namespace Qualatra.Infrastructure.Services
{
    /// <summary>
    /// Service for printing documents/reports
    /// </summary>
    public class PrintingService : IPrintingService
    {
        readonly IFileHelper fileHelper;
        readonly IPrintReports printReports;
        readonly IDataService dataService;
        readonly Diacritics.IDiacriticsMapper diacriticsMapper;
        readonly IMapper mapper;
        readonly INetworkPrinter networkPrinter;
        readonly IBluetoothPrinter bluetoothPrinter;
        readonly IFilePrinter filePrinter;
        readonly IAppSettings appSettings;

        /// <summary>
        /// Model loaded by PrintPiece or GetContentForPrintCodeBarre and read later in the same
        /// operation by GetContentForPrintPiece, which takes no model parameter. It keeps whichever
        /// model was loaded last until the next load.
        /// </summary>
        PrintModel printModel;

        public PrintingService(IFileHelper fileHelper, IPrintReports printReports, IDataService dataService, Diacritics.IDiacriticsMapper diacriticsMapper, IMapper mapper, INetworkPrinter networkPrinter, IBluetoothPrinter bluetoothPrinter,
             IFilePrinter filePrinter, IAppSettings appSettings)
        {
            this.fileHelper = fileHelper;
            this.printReports = printReports;
            this.dataService = dataService;
            this.diacriticsMapper = diacriticsMapper;
            this.mapper = mapper;
            this.networkPrinter = networkPrinter;
            this.bluetoothPrinter = bluetoothPrinter;
            this.filePrinter = filePrinter;
            this.appSettings = appSettings;
        }

        public OperationResults PrintTransact(int id, PrintParams printParams)
        {
            // Errors from loading the record or the model are returned unchanged, so the caller
            // sees their messages.
            var opResults = GetContentForPrintTransact(id, printParams);

            if (!opResults.Success) return opResults;

            // Transaction templates are filled as text only and converted in one Utils.Parse call.
            // Unlike labels and pieces, they are not scanned for image, barcode or QR
            // placeholders.
            var result = new List<byte>();

            // Utils.Parse fills the list and reports failure through its return value. A failed
            // conversion returns a failed result with a message, and nothing is sent to the
            // printer.
            if (!Utils.Parse(opResults.Data as string, result))
            {
                opResults.Success = false;
                opResults.AddMessage("générer les bytes à imprimer");
                return opResults;
            }

            return this.Print(result.ToArray(), printParams);
        }

        /// <summary>
        /// Validates the id, loads the transaction with its Tiers included (needed for the code and
        /// name tokens), resolves the model and returns the filled template text in Data. A missing
        /// record gives DataCannotBeNull; a missing model gives PrintModelNotSpecified.
        /// </summary>
        private OperationResultsWithData GetContentForPrintTransact(int id, PrintParams printParams)
        {
            var opResults = new OperationResultsWithData();

            // Ids of zero or below are rejected before any lookup in the data service.
            if (id <= 0)
            {
                opResults.Success = false;
                opResults.AddMessage(DataMustBeGtZero);
                return opResults;
            }

            var entity = dataService.GetById<Transact>(id, x => x.Tiers);

            if (entity != null)
            {
                // A model id in the print params, as judged by HasValue(1), takes precedence over
                // the default transaction model from the settings.
                var modelId = printParams.ModelId.HasValue(1) ? printParams.ModelId : this.appSettings.DefaultTransactModelId;
                var cpModel = this.printReports.GetModel(modelId);

                if (cpModel == null)
                {
                    opResults.Success = false;
                    opResults.AddMessage(PrintModelNotSpecified);
                    return opResults;
                }


                opResults.Data = ReplaceContentTokensTransact(cpModel.Content, entity);
                return opResults;
            }

            opResults.Success = false;
            opResults.AddMessage(DataCannotBeNull);

            return opResults;
        }

        /// <summary>
        /// These are const because PopulatePiece uses them as switch case labels, which must be
        /// constants. The readonly tokens below are only used as Replace arguments.
        /// </summary>
        const string CodeToken = "%code%", DesignToken = "%design%", RefToken = "%ref%", QteColisToken = "%qtecolis%", QteToken = "%qte%", TaxeToken = "%taxe%", TaxeTauxToken = "%taxetaux%", StTvaToken = "%sttva%",
            PuToken = "%prixu%", PuTtcToken = "%prixuttc%", StHtToken = "%stht%", StTtcToken = "%stttc%";

        /// <summary>
        /// Resolved once per instance from ResourceStrings, so a template must contain exactly that
        /// resource text for the company name to be inserted.
        /// </summary>
        readonly string RaisonSocialeToken = ResourceStrings.GetString(13198);

        /// <summary>
        /// Expression-bodied, so the setting is read again at each use rather than captured when
        /// the service is built.
        /// </summary>
        string raisonSocialeEntreprise => this.appSettings.RaisonSociale;
        string CodePageToken => "%codepage%";

        readonly string EmailToken = "%email%", TelToken = "%tel%", FaxToken = "%fax%", SiteWebToken = "%siteweb%", RepToken = "%rep%",
            AdresseToken = "%adresse%", Line2Token = "%line2%", NetToken = "%net%", DateToken = "%date%", DescriptionToken = "%desc%",
            TotalInitialToken = "%initial%", VersementToken = "%vers%",
            NouveauToken = "%new%", Footer1Token = "%footer1%", Footer2Token = "%footer2%", Footer3Token = "%footer3%", SoldeToken = "%solde%", Table1Token = "%table1%", TableToken = "%table%";

        /// <summary>
        /// Title and header tokens also come from ResourceStrings, and they are matched literally
        /// against the template text.
        /// </summary>
        readonly string TitleToken = ResourceStrings.GetString(3286), HeaderToken = ResourceStrings.GetString(13074);

        private string ReplaceContentTokensTransact(string currentContent, Transact transact)
        {
            // Amounts are right-aligned in a 12-character field by PadLeft. A 7-character amount
            // gets 5 leading spaces, and an amount longer than 12 characters is inserted whole,
            // since PadLeft never truncates.
            int digitNumberPerLine = 12;
            // Old balance, payments and new balance come from SituHelper, computed through the
            // data service, rather than from the transaction's own fields.
            var infosSolde = Infrastructure.Helpers.SituHelper.GetInfosSoldes(this.dataService, transact);
            // Text fields go through Prepare for diacritic removal and upper-casing, while phone
            // and fax are inserted as stored. Each Replace runs on the previous result, so an
            // inserted value that happens to contain a later token's text is replaced as well.
            return currentContent.Replace(RaisonSocialeToken, Prepare(this.raisonSocialeEntreprise))
                .Replace(Line2Token, Prepare(this.appSettings.Line2))
                .Replace(EmailToken, Prepare(this.appSettings.Email))
                .Replace(SiteWebToken, Prepare(this.appSettings.SiteWeb))
                .Replace(TelToken, this.appSettings.Tel)
                .Replace(FaxToken, this.appSettings.Fax)
                .Replace(AdresseToken, Prepare(this.appSettings.Adresse))
                .Replace(DateToken, transact.Date.ToString("dd/MM/yyyy HH:mm"))
                .Replace(TitleToken, Prepare(GetDocLabel(transact)))
                .Replace(CodeToken, Prepare(transact.Tiers == null ? string.Empty : transact.Tiers.Code))
                .Replace(RepToken, Prepare(transact.Tiers == null ? string.Empty : transact.Tiers.Nom))
                .Replace(DescriptionToken, Prepare(transact.Description))
                .Replace(VersementToken, Utils.DecimalToText(infosSolde.Versements).PadLeft(digitNumberPerLine))
                .Replace(TotalInitialToken, Utils.DecimalToText(infosSolde.AncienSolde).PadLeft(digitNumberPerLine))
                .Replace(NouveauToken, Utils.DecimalToText(infosSolde.NouveauSolde).PadLeft(digitNumberPerLine));
        }

        /// <summary>
        /// A positive amount gets popupTitleEnc; zero and negative amounts both get popupTitleDec.
        /// </summary>
        private string GetDocLabel(Transact transact)
        {
            if (transact.Montant > 0) return Constants.popupTitleEnc;

            return Constants.popupTitleDec;
        }

        public OperationResults PrintLabel(int id, PrintParams printParams)
        {
            var opResults = GetContentForPrintLabel(id, printParams);

            if (!opResults.Success) return opResults;

            // GetContentForPrintLabel stores a List<byte> in Data; it is read through IList<byte>
            // and copied to an array for Print.
            return Print(((IList<byte>)opResults.Data).ToArray(), printParams);
        }

        public OperationResults PrintPiece(int id, PrintParams printParams)
        {
            var opResults = new OperationResults();

            // The model is loaded into the shared printModel before the id is checked, because
            // GetContentForPrintPiece reads it from that field. So a missing model is reported
            // ahead of an invalid id.
            var modelId = printParams.ModelId.HasValue(1) ? printParams.ModelId : this.appSettings.DefaultPieceModelId;
            this.printModel = this.printReports.GetModel(modelId);

            if (this.printModel == null)
            {
                opResults.Success = false;
                opResults.AddMessage(PrintModelNotSpecified);
                return opResults;
            }

            if (id <= 0)
            {
                opResults.Success = false;
                opResults.AddMessage(DataMustBeGtZero);
                return opResults;
            }

            var opResults1 = GetContentForPrintPiece(id, printParams);

            if (!opResults1.Success) return opResults1;

            // Data is the List<byte> built by GetContentForPrintPiece.
            return Print(((List<byte>)opResults1.Data).ToArray(), printParams);
        }

        public OperationResults TestPrinter(PrintParams printParams)
        {
            var opResults = GetContentForTestPrinter();

            if (!opResults.Success) return opResults;

            // The test content is already a byte array, while the other paths return byte lists.
            return Print(opResults.Data as byte[], printParams);
        }

        /// <summary>
        /// Prints the test page on the chosen printer.
        /// </summary>
        public OperationResults SendFileToPrinter() => TestPrinter(new PrintParams());

        /// <summary>
        /// Same flow as the transaction path, but for a product and its label model. The filled
        /// text is then split around any image, barcode or QR placeholders, and Data holds a
        /// List&lt;byte&gt;.
        /// </summary>
        private OperationResultsWithData GetContentForPrintLabel(int id, PrintParams printParams)
        {
            var opResults = new OperationResultsWithData();

            if (id <= 0)
            {
                opResults.Success = false;
                opResults.AddMessage(DataMustBeGtZero);
                return opResults;
            }

            var entity = dataService.GetById<Produit>(id);

            if (entity != null)
            {
                // Falls back to the default display-label model from the settings when the params
                // carry no model id.
                var modelId = printParams.ModelId.HasValue(1) ? printParams.ModelId : this.appSettings.DefaultEtalageModelId;
                var cpModel = printReports.GetModel(modelId);

                if (cpModel == null)
                {
                    opResults.Success = false;
                    opResults.AddMessage(PrintModelNotSpecified);
                    return opResults;
                }
                var content = this.ReplaceContentTokensLabel(cpModel.Content, entity);
                var metaBars = new List<meta>();
                var outputByteArray = new List<byte>();
                // Each ExtractElt call appends its matches to the same metaBars list and returns
                // how many it found. If all three counts are zero the text is parsed whole;
                // otherwise it is cut around the placeholders.
                var tmp2 = this.ExtractElt(content, metaBars, HolderType.img);
                var tmp3 = this.ExtractElt(content, metaBars, HolderType.bc);
                var tmp4 = this.ExtractElt(content, metaBars, HolderType.qrCode);

                if (tmp3 == 0 && tmp2 == 0 && tmp4 == 0)
                    Utils.Parse(content, outputByteArray);
                else
                    this.ReplaceImageOrQrOrStuff(content, metaBars, outputByteArray);

                opResults.Data = outputByteArray;
                return opResults;
            }

            opResults.Success = false;
            opResults.AddMessage(DataCannotBeNull);
            return opResults;
        }

        private string ReplaceContentTokensLabel(string content, Produit cp)
        {
            // The code page token is replaced first with the default code page from the settings,
            // written as text.
            var cp1 = this.appSettings.DefaultCodePage.ToString();

            // Text fields go through Prepare, but the five sale prices are inserted as
            // DecimalToText gives them, without padding.
            return content.Replace(this.CodePageToken, cp1).Replace(RaisonSocialeToken, Prepare(this.raisonSocialeEntreprise))
                .Replace("%lib%", Prepare(cp.Designation))
                .Replace("%code%", Prepare(cp.Code))
                .Replace("%ref%", Prepare(cp.Reference))
                .Replace("%codebarre%", Prepare(cp.CodeBarre))
                .Replace("%pvht1%", Utils.DecimalToText(cp.PrixVente1))
                .Replace("%pvht2%", Utils.DecimalToText(cp.PrixVente2))
                .Replace("%pvht3%", Utils.DecimalToText(cp.PrixVente3))
                .Replace("%pvht4%", Utils.DecimalToText(cp.PrixVente4))
                .Replace("%pvht5%", Utils.DecimalToText(cp.PrixVente5));
        }

        /// <summary>
        /// Rebuilds the output by cutting content into literal text gaps and the placeholders found
        /// by ExtractElt, then converting each piece in start order. It indexes normalizeList[0]
        /// unconditionally, so it needs at least one placeholder; its callers only call it when a
        /// count is non-zero.
        /// </summary>
        private void ReplaceImageOrQrOrStuff(string content, List<meta> metaBars, List<byte> outputByteArray)
        {
            // The list may already hold bytes from the caller, so it is emptied before the pieces
            // are appended.
            outputByteArray.Clear();

            // Matches were collected kind by kind (images, then barcodes, then QR codes), so they
            // are sorted by position before the gaps are computed.
            var normalizeList = metaBars.OrderBy(c => c.StartIdx).ToList();

            // n placeholders leave n + 1 gaps: before the first, between each pair and after the
            // last. A gap can be empty, for example when the template starts with a placeholder,
            // since Substring(0, 0) gives "".
            var newSize = metaBars.Count + 1;
            var tmp = new List<meta>();

            for (var i = 0; i < newSize; i++)
            {
                if (i == 0)
                {
                    // The first gap runs from index 0 up to, but not including, the first
                    // placeholder.
                    var newStart = normalizeList[i].StartIdx;
                    tmp.Add(new meta
                    {
                        Data = content.Substring(0, newStart),
                        FullContent = content.Substring(0, newStart),
                        LenWithSymbol = content.Substring(0, newStart).Length,
                        DataLen = content.Substring(0, newStart).Length,
                        StartIdx = 0,
                        EndIdx = content.Substring(0, newStart).Length - 1,
                        HldrType = HolderType.str
                    });
                }
                else if (i == newSize - 1)
                {
                    // The last gap starts just after the last placeholder's inclusive end. In a
                    // 7-character content with one placeholder covering indexes 2 to 4, newStart
                    // is 5 and len is 7 - 4 - 1 = 2.
                    var newStart = normalizeList[i - 1].EndIdx + 1;
                    var len = content.Length - normalizeList[i - 1].EndIdx - 1;

                    tmp.Add(new meta()
                    {
                        Data = content.Substring(newStart, len),
                        FullContent = content.Substring(newStart, len),
                        LenWithSymbol = content.Substring(newStart, len).Length,
                        DataLen = content.Substring(newStart, len).Length,
                        StartIdx = newStart,
                        EndIdx = content.Length - 1,
                        HldrType = HolderType.str
                    });
                }
                else
                {
                    // A middle gap starts just after the previous placeholder and runs up to the
                    // next one's start.
                    var normalizeEnd = normalizeList[i - 1].EndIdx + 1;
                    var len = normalizeList[i].StartIdx - normalizeEnd;

                    tmp.Add(new meta
                    {
                        Data = content.Substring(normalizeEnd, len),
                        FullContent = content.Substring(normalizeEnd, len),
                        LenWithSymbol = content.Substring(normalizeEnd, len).Length,
                        DataLen = content.Substring(normalizeEnd, len).Length,
                        StartIdx = normalizeEnd,
                        EndIdx = normalizeList[i].StartIdx,
                        HldrType = HolderType.str
                    });
                }
            }

            // Gaps and placeholders are merged into one list and sorted again, so the output
            // follows the template's order.
            normalizeList.AddRange(tmp);

            var outputByteArrayTmp = new List<byte>();

            // A null result from the barcode, image or QR builder adds nothing, so one bad
            // placeholder is dropped while the rest of the document still prints.
            normalizeList.OrderBy(c => c.StartIdx).ToList().ForEach(x =>
           {
               switch (x.HldrType)
               {
                   case HolderType.str:
                       if (Utils.Parse(x.Data, outputByteArrayTmp))
                           outputByteArray.AddRange(outputByteArrayTmp);
                       break;
                   case HolderType.bc:
                       // Data holds only the placeholder's inner group 1 text, not its delimiters.
                       var barcodeBytes = this._getBarcodeBytes(x.Data);
                       if (barcodeBytes != null)
                           outputByteArray.AddRange(barcodeBytes.ToList());
                       break;
                   case HolderType.img:
                       var imageBytes = this._getImageBytes(x.Data);
                       if (imageBytes != null)
                           outputByteArray.AddRange(imageBytes.ToList());
                       break;
                   case HolderType.qrCode:
                       var qrBytes = _getQrBytes(x.Data);

                       if (qrBytes != null)
                           outputByteArray.AddRange(qrBytes.ToList());
                       break;
                   default: throw new ArgumentNullException();
               }
           });
        }

        /// <summary>
        /// Finds every placeholder of one kind in content and appends a meta for each to metaBars,
        /// returning the number found. Kinds without a pattern (such as str) return 0 and add
        /// nothing.
        /// </summary>
        private int ExtractElt(string content, List<meta> metaBars, HolderType holderType)
        {
            // Each kind's pattern comes from ResourceStrings. Group 0 is the whole placeholder and
            // group 1 must capture its inner data.
            var regexp = holderType switch
            {
                HolderType.bc => new Regex(ResourceStrings.GetString(3073)),
                HolderType.qrCode => new Regex(ResourceStrings.GetString(3095)),
                HolderType.img => new Regex(ResourceStrings.GetString(3083)),
                _ => null,
            };

            if (regexp == null)
                return 0;

            var match = regexp.Matches(content);
            var counter = 0;

            foreach (Match match2 in match.Cast<Match>().ToList())
            {
                // EndIdx is inclusive: a 9-character match at index 20 gives StartIdx 20 and
                // EndIdx 28.
                metaBars.Add(new meta
                {
                    StartIdx = match2.Index,
                    EndIdx = match2.Index + match2.Groups[0].Value.Length - 1,
                    DataLen = match2.Groups[1].Value.Length,
                    LenWithSymbol = match2.Groups[0].Value.Length,
                    FullContent = match2.Groups[0].Value,
                    HldrType = holderType,
                    Data = match2.Groups[1].Value
                });
                counter++;
            }

            return counter;
        }

        /// <summary>
        /// Converts an image file named in a placeholder into printer image bytes, or returns null
        /// for an empty name.
        /// </summary>
        private byte[] _getImageBytes(string content)
        {
            try
            {
                if (string.IsNullOrEmpty(content))
                    return null;
                // The placeholder holds a name relative to the app's private directory.
                var path = Path.Combine(this.fileHelper.GetInternalPrivateAppDir(), content);
                var resultEPSONPrint = new ImagePrinting.EPSON();
                var imgBytes = File.ReadAllBytes(path);

                // The EPSON helper turns the raw file bytes into printer bytes; the two flags are
                // passed as fixed values.
                return resultEPSONPrint.PrintImage(imgBytes, false, true);
            }
            catch (Exception)
            {
                // Any exception, such as a missing or unreadable file, returns null, so the caller
                // skips the image instead of aborting the print.
                return null;
            }
        }

        /// <summary>
        /// Builds a barcode command from a "data,type" placeholder. Empty input, a split that does
        /// not give exactly two parts, or data that DataValidator rejects for that type all give
        /// null.
        /// </summary>
        private byte[] _getBarcodeBytes(string content)
        {
            if (string.IsNullOrEmpty(content))
                return null;

            var array = content.Split(',');
            var len = array.Count();
            if (len != 2)
                return null;
            var lineWordMode = Utils.GetBarcodeTypeFromText(array[1]);
            var barcodeData = array[0];
            if (DataValidator.ValidateBarcode(lineWordMode, barcodeData).Success == false)
                return null;
            var codeMod = BarcodeCode.CODE_B;

            // For CODE128 the data is prefixed with '{' and the CODE_B character, and that prefix
            // counts toward the length byte, so "ABC" becomes 5 characters.
            if (lineWordMode == BarcodeType.CODE128)
            {
                barcodeData = string.Concat($"{{{(char)codeMod}", barcodeData);
            }

            // A fixed two-byte command prefix, then the barcode type and the data length, each as
            // one byte, followed by each data character cast to a byte.
            var buf = new List<byte>
            {
                0x1d, 0x6b, (byte)lineWordMode, (byte) barcodeData.Length
            };

            buf.AddRange(barcodeData.ToCharArray().Select(a => (byte)a));

            return buf.ToArray();
        }

        /// <summary>
        /// Builds a QR command sequence from a ':'-separated placeholder. Elements without a comma
        /// are the data to encode, and "key,value" elements set options.
        /// </summary>
        public static byte[] _getQrBytes(string content)
        {
            var matchedElts = content.Split(new[] { ":" }, StringSplitOptions.None);

            if (matchedElts == null || matchedElts.Length == 0)
                return null;

            // Defaults used when the matching option is absent.
            byte[] cmdSize = new byte[] { 0x1d, 0x28, 0x6b, 0x04, 0x00, 0x31, 0x41, 0x31, 0x00 };
            byte[] cmdOriginal = new byte[] { 0x1d, 0x28, 0x6b, 0x03, 0x00, 0x31, 0x43, 0x04 };
            byte[] cmdErrorCorrectionLevel = new byte[] { 0x1d, 0x28, 0x6b, 0x03, 0x00, 0x31, 0x45, 0x30 };
            string qrData = null;

            foreach (var elt in matchedElts)
            {
                var matchedOption = elt.Split(new[] { "," }, StringSplitOptions.None);

                // A lone element is the data, and a later lone element overrides an earlier one.
                // An empty element, as left by a leading, trailing or doubled ':', makes the whole
                // QR null.
                if (matchedOption.Length == 1)
                {
                    if (string.IsNullOrEmpty(matchedOption[0]))
                        return null;

                    qrData = matchedOption[0];
                    continue;
                }

                // Option keys are matched case-insensitively. Unknown keys, and elements with more
                // than one comma, are ignored.
                if (matchedOption.Length == 2)
                {
                    switch (matchedOption[0].ToLower())
                    {
                        case @"size":
                            var sz = GetSize(matchedOption[1]);
                            cmdSize = new byte[] { 0x1d, 0x28, 0x6b, 0x04, 0x00, 0x31, 0x41, (byte)sz, 0x00 };
                            break;

                        case @"correction":
                            var crc = GetErrorCorrectionLevel(matchedOption[1]);
                            cmdErrorCorrectionLevel = new byte[] { 0x1d, 0x28, 0x6b, 0x03, 0x00, 0x31, 0x45, (byte)crc };
                            break;

                        case @"original":
                            var o = GetOriginal(matchedOption[1]);
                            cmdOriginal = new byte[] { 0x1d, 0x28, 0x6b, 0x03, 0x00, 0x31, 0x43, (byte)o };
                            break;
                        default: break;
                    }
                }

            }

            // Options alone, with no data element, produce no QR.
            if (qrData == null) return null;

            var encodedContent = Encoding.UTF8.GetBytes(qrData);

            // The length field holds the UTF-8 data length plus 3, split into low and high bytes.
            // For 300 data bytes that is 303, so low is 47 and high is 1; for "hello" it is 8 and
            // 0.
            var cmdLenLow = (encodedContent.Length + 3) % 256;
            var cmdLenHigh = (encodedContent.Length + 3) / 256;

            var cmdData = new byte[] { 0x1d, 0x28, 0x6b, (byte)cmdLenLow, (byte)cmdLenHigh, 0x31, 0x50, 0x30 };

            var cmdPrintIt = new byte[] { 0x1d, 0x28, 0x6b, 0x03, 0x00, 0x31, 0x51, 0x30 };

            // Sent in order: size, the original option, error correction, data header, data bytes,
            // then the print command.
            return cmdSize.Add(new[] { cmdOriginal, cmdErrorCorrectionLevel, cmdData, encodedContent, cmdPrintIt });
        }

        /// <summary>
        /// "L", "M", "Q" and "H" map to 48 to 51. Matching is case-sensitive, and any other value
        /// falls back to the same value as "L".
        /// </summary>
        private static int GetErrorCorrectionLevel(string value)
        {
            return value switch
            {
                @"L" => 48,
                @"M" => 49,
                @"Q" => 50,
                @"H" => 51,
                _ => 48
            };
        }

        /// <summary>
        /// "0", "90", "180" and "270" map to 2 to 5. Any other text gives 4, the same as "180".
        /// </summary>
        private static int GetOriginal(string value)
        {
            return value switch
            {
                @"0" => 2,
                @"90" => 3,
                @"180" => 4,
                @"270" => 5,
                _ => 4
            };
        }

        /// <summary>
        /// Only two resource-defined values are recognized, giving 49 or 50. Anything else gives
        /// 49, the same as the first.
        /// </summary>
        private static int GetSize(string value)
        {
            if (value == ResourceStrings.GetString(3532))
                return 49;
            if (value == ResourceStrings.GetString(3534))
                return 50;

            return 49;
        }

        private string Prepare(string text)
        {
            // Null or empty text is returned as is, so missing settings or fields insert an empty
            // value.
            if (string.IsNullOrEmpty(text)) return text;

            var result = text;

            // Diacritics are removed before upper-casing, and each step applies only when its
            // setting is on.
            if (this.appSettings.RemoveDiacritics)
                result = this.diacriticsMapper.RemoveDiacritics(result);

            if (this.appSettings.AlwaysPrintInUppercase)
                result = result.ToUpper();

            return result;
        }

        /// <summary>
        /// Loads the piece with its Type and Tiers, maps it to a PieceDto, fills the header tokens,
        /// builds the sorted line table, then splits the result around placeholders like the label
        /// path. It relies on printModel already being set by PrintPiece.
        /// </summary>
        private OperationResultsWithData GetContentForPrintPiece(int id, PrintParams printParams)
        {
            var sTab = new StringBuilder();
            var opResults = new OperationResultsWithData();

            var entity = dataService.GetById<Piece>(id, x => x.Type, x => x.Tiers);

            if (entity == null)
            {
                opResults.Success = false;
                opResults.AddMessage(DataCannotBeNull);
                return opResults;
            }

            // Works on the mapped PieceDto. Grouping below rewrites its Details list.
            var dtoMapped = this.mapper.Map<Piece, PieceDto>(entity);

            // With UseGrp the product lines are replaced by one line per family, status and unit
            // price before anything is formatted.
            if (printModel.UseGrp)
            {
                dtoMapped = FlattenDetailsRecap(dtoMapped);
            }

            // Besides filling the header, this loads the model's detail layout into the content
            // field, which GetPieceDetailText reads below; it must run first.
            var sContent = ReplaceContentTokens(printModel, dtoMapped);

            // Sorting defaults to the designation column when the params give no field.
            var orderBy = printParams.OrderBy.HasValue(1) ? printParams.OrderBy : "Désignation";

            // Only Sorted.ASC sorts ascending; any other TypeSort value sorts descending.
            if (printParams.TypeSort == Sorted.ASC)
            {
                dtoMapped.Details.OrderBy(GetOrderByFunction(orderBy)).ToList().ForEach(x => sTab.Append(GetPieceDetailText(x)));
            }
            else
            {
                dtoMapped.Details.OrderByDescending(GetOrderByFunction(orderBy)).ToList().ForEach(x => sTab.Append(GetPieceDetailText(x)));
            }
            // The line table is inserted after the header tokens have been replaced, so it is
            // inserted as formatted, without Prepare.
            sContent = sContent.Replace(TableToken, sTab.ToString());

            var metaBars = new List<meta>();
            var outputByteArray = new List<byte>();

            // Placeholder scanning runs on the complete text, table included, so line data that
            // matches a placeholder pattern is also converted.
            var tmp1 = this.ExtractElt(sContent, metaBars, HolderType.img);

            var tmp2 = ExtractElt(sContent, metaBars, HolderType.bc);

            var tmp3 = ExtractElt(sContent, metaBars, HolderType.qrCode);

            if (tmp2 == 0 && tmp1 == 0 && tmp3 == 0)
                Utils.Parse(sContent, outputByteArray);
            else
                this.ReplaceImageOrQrOrStuff(sContent, metaBars, outputByteArray);

            opResults.Data = outputByteArray;
            return opResults;
        }

        /// <summary>
        /// Maps a sort field name to a key selector. The name is compared in lower case, and empty
        /// or unknown names sort by Id.
        /// </summary>
        private Func<PieceDetailDto, object> GetOrderByFunction(string orderBy)
        {
            if (string.IsNullOrEmpty(orderBy)) return c => c.Id;

            var lowerCase = orderBy.ToLower();

            return lowerCase switch
            {
                // The fields offered by the print options (SortHelper.PrintPieceSortFields).
                @"désignation" => c => c.ProduitDesign,
                @"code" => c => c.ProduitCode,
                @"référence" => c => c.ProduitRef,
                @"code barre" => c => c.ProduitCb,
                @"qté" => c => c.Qte,
                @"prix" => c => c.PuHt,
                _ => c => c.Id
            };
        }

        /// <summary>
        /// Collapses the lines into one line per "family_status" label and unit price. For two
        /// lines with the same label at price 5 and quantities 2 and 3, one line remains with
        /// quantity 5 and subtotal 25.
        /// </summary>
        private PieceDto FlattenDetailsRecap(PieceDto pieceDto)
        {
            var flatDetail = new List<FlatDetail>();

            foreach (var detail in pieceDto.Details)
            {
                // Family and status are looked up in AuxHelpers by the line's keys. A missing one
                // leaves its part of the label empty, so family "A" without a status gives "A_".
                var famille = Qualatra.Core.Helpers.AuxHelpers.Familles.FirstOrDefault(a => a.Id == detail.ProduitFamKey);
                var status = Qualatra.Core.Helpers.AuxHelpers.Statuts.FirstOrDefault(a => a.Id == detail.ProdStatusKey);

                var tmp = new FlatDetail()
                {
                    Design = famille?.Label + "_" + status?.Label,
                    CFam = famille?.Code,
                    Statut = status?.Label,
                    Pu = detail.PuHt,
                    Qte = detail.Qte,
                    SubTotal = (detail.PuHt * (decimal)detail.Qte)
                };

                flatDetail.Add(tmp);
            }

            // Ordering by family code before grouping makes groups come out in the order of their
            // first line in that order. The subtotal is recomputed as price times the summed
            // quantity.
            var recapLines = from a in flatDetail.OrderBy(a => a.CFam).Select(a => a)
                              group a by new { a.Design, a.Pu } into g
                              select new GrpResult { label = g.Key.Design, Qte = g.Sum(a => a.Qte), Pu = g.Key.Pu, SubTotal = g.Key.Pu * (decimal)g.Sum(a => a.Qte) };

            // The details are cleared and refilled with the recap lines, which carry only
            // designation, unit price, quantity and HT subtotal.
            pieceDto.Details.Clear();

            foreach (var r in recapLines)
            {
                pieceDto.Details.Add(new PieceDetailDto
                {
                    ProduitDesign = r.label,
                    PuHt = r.Pu,
                    SousTotalHt = r.SubTotal,
                    Qte = r.Qte
                });
            }

            return pieceDto;
        }

        /// <summary>
        /// Fills the piece model's header and footer tokens and returns the text, leaving
        /// TableToken for the caller. It also stores the model's detail layout in the content field
        /// for the line formatter.
        /// </summary>
        private string ReplaceContentTokens(PrintModel printModel, PieceDto pieceDto)
        {
            // Must be set before GetDetailHeader, which builds the column header from it.
            this.content = printModel.Detail;

            var header = this.GetDetailHeader();

            var digitNumberPerLine = 12;

            // Old and new balances come from CalculSolde, per its rules for the party type.
            var soldes = this.CalculSolde(pieceDto);
            var sumQte = 0d;
            // The total quantity feeds Table1Token as "QTE: " followed by the sum; after grouping
            // it is the sum of the recap lines.
            pieceDto.Details.ForEach(a => sumQte += a.Qte);

            // Amounts are right-aligned in 12-character fields as in the transaction path. A
            // missing party gives a balance of 0 for SoldeToken.
            return printModel.Content.Replace(RaisonSocialeToken, Prepare(this.raisonSocialeEntreprise))
                .Replace(Line2Token, Prepare(this.appSettings.Line2))
                .Replace(EmailToken, Prepare(this.appSettings.Email))
                .Replace(SiteWebToken, Prepare(this.appSettings.SiteWeb))
                .Replace(TelToken, this.appSettings.Tel)
                .Replace(FaxToken, this.appSettings.Fax)
                .Replace(AdresseToken, Prepare(this.appSettings.Adresse))
                .Replace(DateToken, pieceDto.Date.ToString("dd/MM/yyyy hh:mm"))
                .Replace(TitleToken, Prepare(this.GetDocLabel(pieceDto)))
                .Replace(CodeToken, Prepare(pieceDto.Tiers == null ? string.Empty : pieceDto.Tiers.Code))
                .Replace(RepToken, Prepare(pieceDto.Tiers == null ? string.Empty : pieceDto.Tiers.Nom))
                .Replace(HeaderToken, Prepare(header))
                .Replace(Table1Token, string.Format("QTE: {0}", sumQte))
                .Replace(NetToken, Utils.DecimalToText(pieceDto.Net).PadLeft(digitNumberPerLine))
                .Replace(TotalInitialToken, Utils.DecimalToText(soldes.Item1).PadLeft(digitNumberPerLine))
                .Replace(NouveauToken, Utils.DecimalToText(soldes.Item2).PadLeft(digitNumberPerLine))
                .Replace(VersementToken, Utils.DecimalToText(pieceDto.Versement).PadLeft(digitNumberPerLine))
                .Replace(SoldeToken, Utils.DecimalToText(pieceDto.Tiers?.Solde ?? 0).PadLeft(digitNumberPerLine))
                .Replace(Footer1Token, Prepare(this.appSettings.Footer1))
                .Replace(Footer2Token, Prepare(this.appSettings.Footer2))
                .Replace(Footer3Token, Prepare(this.appSettings.Footer3));
        }

        /// <summary>
        /// Returns the old and new balances for the party. Without a party both are 0. When the
        /// type does not affect the party balance, both are the current balance. For party types 2
        /// and 3 the document's net is subtracted and the payment added back. For other types it is
        /// the reverse. For example, a balance of 100, a net of 30 and a payment of 10 give an old
        /// balance of 80 for type 2, then a new balance of 80 + 30 = 110; for other types the new
        /// balance is the old one minus the net.
        /// </summary>
        private (decimal, decimal) CalculSolde(PieceDto pieceDto)
        {
            var solde = 0.0m;
            var nouveauSolde = 0.0m;

            if (pieceDto.Tiers == null) return (solde, nouveauSolde);

            if (!pieceDto.Type.IsCalcSoldeTiers)
                return (pieceDto.Tiers.Solde, pieceDto.Tiers.Solde);

            solde = (pieceDto.Tiers.Type == 2 || pieceDto.Tiers.Type == 3)
                ? pieceDto.Tiers.Solde - pieceDto.Net + pieceDto.Versement
                : pieceDto.Tiers.Solde + pieceDto.Net - pieceDto.Versement;

            return (solde, (pieceDto.Tiers.Type == 2 || pieceDto.Tiers.Type == 3) ? solde + pieceDto.Net : solde - pieceDto.Net);
        }

        private string GetDocLabel(PieceDto pieceDto)
        {
            // Loading and unloading pieces get a fixed label: type id 13 gives ChargementLabel,
            // any other type gives DechargementLabel. Other pieces show their type's abbreviation.
            if (pieceDto.IsChrgDechrg)
            {
                if (pieceDto.Type.Id == 13)
                    return ChargementLabel;

                return DechargementLabel;
            }

            return pieceDto.Type.Abr;
        }

        /// <summary>
        /// Formats one table line from the detail layout in content, a comma-separated list of
        /// "Header|%token%" cells. The header text's length sets the column width, so
        /// "Designation_____|%design%" gives a 16-character column.
        /// </summary>
        private string GetPieceDetailText(PieceDetailDto pc)
        {
            if (pc == null) return null;

            // A null line returns null, which StringBuilder.Append ignores, so it adds nothing to
            // the table.
            var result = this.content.Split(',');

            return result.Aggregate(new StringBuilder(), (acc, current) =>
               acc.Append(this.PopulatePiece(current.Split('|')[1], current.Split('|')[0].Length, pc))).ToString();
        }

        /// <summary>
        /// Fits one value to its column. SafeSubString cuts it to the width, then text is
        /// left-aligned, quantities are centred by PadBoth and amounts are right-aligned.
        /// format.Replace(format, ...) just yields the value itself.
        /// </summary>
        private string PopulatePiece(string format, int length, PieceDetailDto pc)
        {
            switch (format)
            {
                case DesignToken:
                    return format.Replace(format, Qualatra.Core.Extensions.StringExtensions.SafeSubString(pc.ProduitDesign, length)).PadRight(length);
                case CodeToken:
                    return format.Replace(format, Qualatra.Core.Extensions.StringExtensions.SafeSubString(pc.ProduitCode, length)).PadRight(length);
                case RefToken:
                    return format.Replace(format, Qualatra.Core.Extensions.StringExtensions.SafeSubString(pc.ProduitRef, length)).PadRight(length);
                case QteColisToken:
                    return format.Replace(format, Qualatra.Core.Extensions.StringExtensions.SafeSubString(Utils.DoubleToText(pc.QteColis), length)).PadBoth(length);
                case QteToken:
                    // Without AlwaysPrintQteWithDecPoint the quantity is cast to int, which
                    // truncates toward zero, so 2.7 prints as "2".
                    var qteRslt = this.appSettings.AlwaysPrintQteWithDecPoint ? Utils.DoubleToText(pc.Qte) : Utils.IntToText((int)pc.Qte);
                    return format.Replace(format, Qualatra.Core.Extensions.StringExtensions.SafeSubString(qteRslt, length)).PadBoth(length);
                case PuToken:
                    return format.Replace(format, Qualatra.Core.Extensions.StringExtensions.SafeSubString(Utils.DecimalToText(pc.PuHt), length)).PadLeft(length);
                case PuTtcToken:
                    return format.Replace(format, Qualatra.Core.Extensions.StringExtensions.SafeSubString(Utils.DecimalToText(pc.PuTtc), length)).PadLeft(length);
                case TaxeToken:
                    return format.Replace(format, Qualatra.Core.Extensions.StringExtensions.SafeSubString(pc.Taxe.Label, length)).PadLeft(length);
                case TaxeTauxToken:
                    return format.Replace(format, Qualatra.Core.Extensions.StringExtensions.SafeSubString(Utils.DecimalToText(pc.Taxe.Taux), length)).PadLeft(length);
                case StTvaToken:
                    return format.Replace(format, Qualatra.Core.Extensions.StringExtensions.SafeSubString(Utils.DecimalToText(pc.SousTotalTva), length)).PadLeft(length);
                case StHtToken:
                    return format.Replace(format, Qualatra.Core.Extensions.StringExtensions.SafeSubString(Utils.DecimalToText(pc.SousTotalHt), length)).PadLeft(length);
                case StTtcToken:
                    return format.Replace(format, Qualatra.Core.Extensions.StringExtensions.SafeSubString(Utils.DecimalToText(pc.SousTotalTtc), length)).PadLeft(length);
                // An unrecognized token returns null and the column prints as nothing, without
                // padding.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Detail layout of the current piece model, set by ReplaceContentTokens and read by
        /// GetDetailHeader and GetPieceDetailText.
        /// </summary>
        string content;

        /// <summary>
        /// Builds the column header from the left side of each layout cell, with '_' turned into
        /// spaces. Because those underscores also set the column widths, the header lines up with
        /// the rows.
        /// </summary>
        string GetDetailHeader()
        {
            var result = this.content.Split(',');
            var sContent = new StringBuilder();
            result.ToList().ForEach(x =>
            {
                var first = x.Split('|');

                sContent.Append(first[0].Replace('_', ' '));
            });

            return sContent.ToString();
        }

        /// <summary>
        /// The test page: the company name and the footers, as the printing settings set them.
        /// </summary>
        Qualatra.Core.Helpers.OperationResultsWithData GetContentForTestPrinter()
        {
            var bytes = new List<byte>();
            // The joined text goes through Prepare as one string, so upper-casing and diacritic
            // removal from the settings apply to the company name and all three footers.
            Utils.Parse(Prepare($"{this.raisonSocialeEntreprise}\n{this.appSettings.Footer1}\n{this.appSettings.Footer2}\n{this.appSettings.Footer3}\n"), bytes);
            return new Qualatra.Core.Helpers.OperationResultsWithData { Success = true, Data = bytes.ToArray() };
        }

        /// <summary>
        /// Chooses the printer from the PrinterType setting and passes it the bytes and params.
        /// Missing connection details or an unknown type give a failed result without printing. It
        /// is protected virtual, so a derived class can replace the delivery step.
        /// </summary>
        protected virtual OperationResults Print(byte[] data, PrintParams printParams)
        {
            var opResults = new OperationResults();
            var type = (PrinterType)this.appSettings.PrinterType;
            var ipAdress = this.appSettings.PrinterIpAddress;
            Qualatra.Core.Interfaces.ISdvPrinter tmp;

            switch (type)
            {
                case PrinterType.BluetoothPrinter:
                    tmp = this.bluetoothPrinter;
                    // A device id in the params takes precedence over the Bluetooth address from
                    // the settings; an empty result stops the print.
                    var bluetoothId = printParams.DeviceId.HasValue(1) ? printParams.DeviceId : this.appSettings.BluetoothDeviceAddress;
                    var bluetoothSuccess = !string.IsNullOrEmpty(bluetoothId);

                    if (!bluetoothSuccess)
                    {
                        opResults.Success = false;
                        opResults.AddMessage(PeriphBluetoothNotSpecified);
                        return opResults;
                    }
                    break;

                case PrinterType.NetworkPrinter:
                    tmp = this.networkPrinter;
                    // For a network printer only the presence of an IP address in the settings is
                    // checked here.
                    var networkSuccess = !string.IsNullOrEmpty(ipAdress);

                    if (!networkSuccess)
                    {
                        opResults.Success = false;
                        opResults.AddMessage(IpAdrMustSpecified);
                        return opResults;
                    }
                    break;

                case PrinterType.FilePrinter:
                    // The file printer needs no connection details.
                    tmp = this.filePrinter;
                    break;

                default:
                    opResults.Success = false;
                    opResults.AddMessage(UknownPrinter);
                    return opResults;
            }

            // tmp is assigned on every path that reaches here; the other branches return first.
            return tmp.PrintData(data, printParams);
        }

        /// <summary>
        /// Same flow as PrintLabel, with the barcode model and its tokens.
        /// </summary>
        public OperationResults PrintCodeBarre(int id, PrintParams printParams)
        {
            var opResults = GetContentForPrintCodeBarre(id, printParams);

            if (!opResults.Success) return opResults;

            return Print(((IList<byte>)opResults.Data).ToArray(), printParams);
        }

        private OperationResultsWithData GetContentForPrintCodeBarre(int id, PrintParams printParams)
        {
            var opResults = new OperationResultsWithData();

            if (id <= 0)
            {
                opResults.Success = false;
                opResults.AddMessage(DataMustBeGtZero);
                return opResults;
            }

            var entity = dataService.GetById<Produit>(id);

            if (entity != null)
            {
                // Falls back to the default barcode model from the settings when the params carry
                // no model id.
                var modelId = printParams.ModelId.HasValue(1) ? printParams.ModelId : this.appSettings.DefaultCodeBarreModelId;
                // Stored in the shared printModel field, replacing any model a previous piece
                // print left there.
                this.printModel = printReports.GetModel(modelId);

                if (this.printModel == null)
                {
                    opResults.Success = false;
                    opResults.AddMessage(PrintModelNotSpecified);
                    return opResults;
                }
                var content = this.ReplaceContentTokensCodeBarre(this.printModel.Content, entity);
                var metaBars = new List<meta>();
                var outputByteArray = new List<byte>();
                var tmp2 = this.ExtractElt(content, metaBars, HolderType.img);
                var tmp3 = this.ExtractElt(content, metaBars, HolderType.bc);
                var tmp4 = this.ExtractElt(content, metaBars, HolderType.qrCode);

                if (tmp3 == 0 && tmp2 == 0 && tmp4 == 0)
                    Utils.Parse(content, outputByteArray);
                else
                    this.ReplaceImageOrQrOrStuff(content, metaBars, outputByteArray);

                opResults.Data = outputByteArray;
                return opResults;
            }

            opResults.Success = false;
            opResults.AddMessage(DataCannotBeNull);
            return opResults;
        }

        /// <summary>
        /// Same replacements as the label path, but the designation, code, reference and barcode
        /// tokens come from ResourceStrings rather than literals.
        /// </summary>
        private string ReplaceContentTokensCodeBarre(string content, Produit cp)
        {
            return content.Replace(this.CodePageToken, this.appSettings.DefaultCodePage.ToString()).Replace(RaisonSocialeToken, Prepare(this.raisonSocialeEntreprise))
                .Replace(ResourceStrings.GetString(3329), Prepare(cp.Designation))
                .Replace(ResourceStrings.GetString(3336), Prepare(cp.Code))
                .Replace(ResourceStrings.GetString(3345), Prepare(cp.Reference))
                .Replace(ResourceStrings.GetString(3351), Prepare(cp.CodeBarre))
                .Replace("%pvht1%", Utils.DecimalToText(cp.PrixVente1))
                .Replace("%pvht2%", Utils.DecimalToText(cp.PrixVente2))
                .Replace("%pvht3%", Utils.DecimalToText(cp.PrixVente3))
                .Replace("%pvht4%", Utils.DecimalToText(cp.PrixVente4))
                .Replace("%pvht5%", Utils.DecimalToText(cp.PrixVente5));
        }
    }
}
