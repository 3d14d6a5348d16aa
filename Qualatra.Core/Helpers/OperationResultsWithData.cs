/*
 * Adds an untyped Data payload to OperationResults. Dispose only clears that reference and does
 * not dispose the object it held.
 */
namespace Qualatra.Core.Helpers
{
    public class OperationResultsWithData : OperationResults, System.IDisposable
    {
        #region Properties and c'tors

        private object _data;

        public object Data { get => _data; set => _data = value; }

        public OperationResultsWithData() : base() => Data = null;

        // Implement IDisposable
        public void Dispose() => Data = null;

        #endregion
    }
}
