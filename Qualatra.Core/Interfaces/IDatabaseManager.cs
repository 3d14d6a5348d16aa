/*
 * Contract that owns the LiteDB database handle and its lifecycle: it initialises, backs up,
 * restores, cleans, shrinks, indexes and recreates the database, and each step reports
 * OperationResults.
 */
using LiteDB;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Interfaces
{
    public interface IDatabaseManager
    {
        ILiteDatabase Db { get; }
        OperationResults InitDatabase();
        OperationResults Backup(string filename = null);
        OperationResults Restore(string filename);
        OperationResults CleanDatabase(bool shrinkDb = false);
        OperationResults ShrinkDb();
        void InitPieceType();
        OperationResults EnsureIndexes();
        /// <summary>
        /// By default, recreating the database also imports the configurations.
        /// </summary>
        OperationResults ReCreateDatabase(bool importConfigs = true);
    }
}
