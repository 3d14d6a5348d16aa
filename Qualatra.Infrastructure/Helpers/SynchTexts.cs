// Names read by the synch strategies and PrintReports that no other class declares; each value is
// its own name.
namespace Qualatra.Infrastructure.Services
{
    public static class DbConstants
    {
        public static string BddFileNameJson = nameof(BddFileNameJson);
    }

    public static class SynchHelper
    {
        public static string SynchError = nameof(SynchError);
        public static string SynchNotImplemented = nameof(SynchNotImplemented);
        public static string UploadProductsSuccess = nameof(UploadProductsSuccess);
    }

    public static class AppText
    {
        public static string NoDataStorageInViewDetail = nameof(NoDataStorageInViewDetail);
    }
}
