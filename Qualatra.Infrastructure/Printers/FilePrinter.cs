/*
 * Writes the given bytes to a file named order.pdf in the directory returned by the file helper.
 * Any exception from building the path or writing the file is caught and returned as a failed
 * OperationResults carrying the exception message.
 */
using System;
using System.IO;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services;

namespace Qualatra.Infrastructure.Printers
{
    public class FilePrinter : IFilePrinter
    {
        private readonly IFileHelper _fileHelper;

        public FilePrinter(IFileHelper fileHelper)
        {
            _fileHelper = fileHelper;
        }

        public OperationResults PrintData(byte[] data, PrintParams printParams)
        {
            var results = new OperationResults();
            try
            {
                var filePath = Path.Combine(_fileHelper.GetExternalPublicAppDir(null), "order.pdf");
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));

                // Any existing order.pdf is deleted first, so each call replaces the previous file
                // rather than adding to it.
                if (File.Exists(filePath))
                    File.Delete(filePath);
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));

                File.WriteAllBytes(filePath, data);
            }
            catch (Exception ex)
            {
                // Failures are reported through the result and are not thrown to the caller.
                results.Success = false;
                results.AddMessage(ex.Message);
                return results;
            }
            
            return results;
        }
    }
}
