/*
 * Opens, maps, indexes, seeds, backs up, restores, cleans, compacts and recreates a single
 * password-protected LiteDB file whose paths come from the file helper. All work goes through the
 * Db property. InitDatabase sets it, and Dispose checkpoints, closes and nulls it, so InitDatabase
 * must run before the methods that use Db without a null check: CleanDatabase, ShrinkDb,
 * InitPieceType, EnsureIndexes and ReCreateDatabase. Most public operations catch exceptions and
 * return an OperationResults with Success false and the exception message instead of throwing.
 * Restore and ReCreateDatabase close the connection before touching the file, then reopen it
 * through InitDatabase.
 */
using System;
using System.Collections.Generic;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services;
using Qualatra.Infrastructure.Interfaces;
using LiteDB;
using LiteDB.Engine;
using System.IO;
using System.Linq;

namespace Qualatra.Infrastructure.Services
{
    /// <summary>
    /// Database Manager
    /// </summary>
    public class DatabaseManager : IDatabaseManager, IDisposable
    {
        /// <summary>
        /// Interface <see cref="IFileHelper"/>
        /// </summary>
        private readonly IFileHelper _fileHelper;

        /// <summary>
        /// Interface <see cref="IPermissionServiceEx"/>
        /// </summary>
        private readonly IPermissionServiceEx _permissionService;

        /// <summary>
        /// Cross-platform database. Supports file/memory database (thread safe).
        /// </summary>
        private ILiteDatabase _db;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseManager" /> class.
        /// </summary>
        /// <param name="fileHelper">The file helper.</param>
        /// <param name="permissionService">Interface <see cref="IPermissionServiceEx"/></param>
        public DatabaseManager(IFileHelper fileHelper, IPermissionServiceEx permissionService)
        {
            // The constructor only stores dependencies and opens nothing, so Db stays null until
            // InitDatabase succeeds.
            _fileHelper = fileHelper;
            _permissionService = permissionService;
        }

        /// <inheritdoc />
        public ILiteDatabase Db
        {
            // Returns the live connection, which is null before InitDatabase and after Dispose or
            // Restore's InitDb.
            get => _db;
            // The setter is private, so only this class can replace or clear the connection.
            private set => _db = value;
        }

        /// <inheritdoc />
        public OperationResults InitDatabase()
        {
            // Success and the messages are changed only in the catch block, so on success the
            // caller receives the object as OperationResults constructs it.
            var result = new OperationResults();
            try
            {
                // The password is the same constant later given to RebuildOptions in Backup and
                // ShrinkDb, so the rebuilt file keeps the same encryption and stays readable by
                // this connection string.
                var connectionString = new ConnectionString
                {
                    Password = Constants.DbPassword,
                    Filename = _fileHelper.GetDbFullPath(),
                };
                // The folder is created first because LiteDB creates a missing data file but not
                // its missing parent directory, so a first run would otherwise fail to open the
                // file.
                if (!System.IO.Directory.Exists(_fileHelper.GetDbDir())) System.IO.Directory.CreateDirectory(_fileHelper.GetDbDir());

                // Db is assigned before mapping and checkpointing. If either of those later steps
                // throws, the failed result still leaves a non-null Db behind.
                Db = new LiteDatabase(connectionString);
                // Entity mappings are registered right after opening, before any collection is
                // read or written. Registering them first means documents are serialized with the
                // configured ids and references from the first use.
                MapEntities();
                // Checkpoint copies committed pages from the log into the data file, so the file
                // on disk is current right after opening.
                Db.Checkpoint();
            }
            catch (Exception e)
            {
                // Every exception, from directory creation through checkpoint, is turned into a
                // failed result carrying only the exception message.
                result.Success = false;
                result.AddMessage(e.Message);
                return result;
            }

            return result;
        }

        /// <summary>
        /// Dispose Db connection and make reference null on instance
        /// </summary>
        private void InitDb()
        {
            // This delegates fully to Dispose, which checkpoints, closes the file and sets Db to
            // null. That release is what lets Restore overwrite the data file.
            Dispose();
        }

        /// <summary>
        /// Map Classes to External Referencies
        /// </summary>
        private void MapEntities()
        {
            //Map class to Custom bussiness Key
            Db.Mapper.Entity<Preference>().Id(r => r.Id, true);

            // The second argument of Id is autoId. With false, LiteDB generates no id, so the
            // caller must set Id before inserting. For example, InitPieceType supplies 1 to 14, 23
            // and 24 explicitly because PieceType is mapped this way.
            Db.Mapper.Entity<Taxe>().Id(r => r.Id, false);
            Db.Mapper.Entity<Promotion>().Id(r => r.Id, false);
            // With autoId true, a Produit inserted with an empty Id gets a generated value from
            // LiteDB. An Id already set is kept.
            Db.Mapper.Entity<Produit>().Id(r => r.Id, true);
            Db.Mapper.Entity<Famille>().Id(r => r.Id, false);
            Db.Mapper.Entity<Emplacement>().Id(r => r.Id, false);
            Db.Mapper.Entity<Statut>().Id(r => r.Id, false);
            Db.Mapper.Entity<Colisage>().Id(r => r.Id, false);
            Db.Mapper.Entity<CodeSupp>().Id(r => r.Id, false);
            Db.Mapper.Entity<PieceType>().Id(r => r.Id, false);
            // DbRef stores only a reference ($id and $ref) to the Tiers, PieceType and Mode
            // documents in their own collections, not an embedded copy. Reading the full objects
            // back requires Include on the query.
            Db.Mapper.Entity<Piece>()
                .Id(r => r.Id, true)
                .DbRef(r => r.Tiers)
                .DbRef(r => r.Type)
                .DbRef(r => r.ModePaiement);
            // When autoId is not given, Id defaults to true, so Tiers ids are generated when left
            // empty.
            Db.Mapper.Entity<Tiers>().Id(r => r.Id);
            Db.Mapper.Entity<Inventaire>().Id(r => r.Id, true);
            // Each detail stores references to its Produit and its parent Inventaire, so an edit
            // to either document is seen through the reference rather than a stale embedded copy.
            Db.Mapper.Entity<InventaireDetail>()
                .Id(r => r.Id, true)
                .DbRef(r => r.Produit)
                .DbRef(r => r.Inventaire);
            Db.Mapper.Entity<Transact>()
                .Id(r => r.Id, true)
                .DbRef(r => r.Tiers);
            Db.Mapper.Entity<Visite>()
                .Id(r => r.Id, true)
                .DbRef(r => r.Tiers)
                .DbRef(r => r.StatutVisite);
            Db.Mapper.Entity<StatutVisite>().Id(r => r.Id, false);
            Db.Mapper.Entity<SousFamille>().Id(r => r.Id);
            Db.Mapper.Entity<Marque>().Id(r => r.Id);
            Db.Mapper.Entity<Statut>().Id(r => r.Id, true);
            Db.Mapper.Entity<Mode>().Id(r => r.Id, false);
            Db.Mapper.Entity<Piece>().DbRef(x => x.ModePaiement);
            Db.Mapper.Entity<HistoPrice>().Id(r => r.Id, true);
        }

        /// <inheritdoc />
        public OperationResults Backup(string filename = null)
        {
            // When a name is given, it passes through ToUrlString and gets the backup extension.
            // When HasValue is false, as with the null default, the name is built from the current
            // local time in the configured format, an underscore, the database file name and the
            // extension.
            if (filename.HasValue()) filename = filename.ToUrlString() + Constants.ExtBackupDatabaseFilename;
            else filename = DateTime.Now.ToString(Constants.FormatBackupDatabaseFilename) + "_" + Constants.DbFilename + Constants.ExtBackupDatabaseFilename;
            // If CopyFile runs, this instance is replaced by the helper's result, so the helper's
            // messages and Success flag are what the caller sees.
            var result = new OperationResults();
            try
            {
                #region Flush Data

                // Rebuild compacts the file before copying, with the same password so the backup
                // opens with the normal connection string. The null-conditional lets a backup run
                // with no open connection, in which case the file is copied as it is on disk.
                Db?.Rebuild(new RebuildOptions { Password = Constants.DbPassword });

                //Without flushing data ( will cause data inconsistency and not backing up actual data )
                Db?.Checkpoint();

                #endregion

                // The source is the live data file path and the destination comes from
                // GetDbBackupDir for the computed name. This copy is why the rebuild and
                // checkpoint must finish first.
                var dbFileSource = _fileHelper.GetDbFullPath();
                var dbBackupPathFolder = _fileHelper.GetDbBackupDir(filename);
                result = _fileHelper.CopyFile(dbFileSource, dbBackupPathFolder, true);
                // A failed copy is returned as the helper reported it, without the success
                // message.
                if (!result.Success) return result;

                // The success message is appended to the copy result, so any message CopyFile
                // already added stays in front of it.
                result.AddMessage(Constants.BackupDoneSuccessfully);
                return result;
            }
            catch (Exception e)
            {
                // Exceptions from Rebuild, Checkpoint or the helper calls end up here. Any copy
                // result already assigned to result also gets the message and is marked failed.
                result.AddMessage(e.Message);
                result.Success = false;
                return result;
            }
        }

        /// <inheritdoc />
        public OperationResults Restore(string filename)
        {
            // The connection must be closed before the data file is overwritten. From here Db is
            // null, and it stays null if the copy below fails, until InitDatabase is called again.
            InitDb();
            // Unlike Backup, filename here is used directly as the source path of the copy. The
            // target is the live data file path.
            var operationResult = _fileHelper.CopyFile(filename, _fileHelper.GetDbFullPath(), true);
            if (!operationResult.Success)
            {
                operationResult.Success = false;
                return operationResult;
            }

            // Reopening re-applies the mappings and checkpoints the restored file. Its result,
            // success or failure, becomes Restore's result.
            return InitDatabase();
        }

        /// <inheritdoc />
        public OperationResults CleanDatabase(bool shrinkDb = false)
        {
            // The whole body is in try, so a null Db before InitDatabase is reported as a failed
            // result rather than thrown.
            var result = new OperationResults();
            try
            {
                #region Clean Collections

                // DropCollection empties every collection whose name has no underscore. Documents
                // are deleted, but the collections and their indexes remain, and the freed pages
                // are not returned to the file unless shrinkDb is true.
                Db.GetCollectionNames().ForEach(DropCollection);

                #endregion

                #region DeFragment Database

                // Shrinking is optional because Rebuild rewrites the whole file. Without it the
                // file keeps its size after the deletes.
                if (shrinkDb)
                {
                    // ShrinkDb's result replaces the local one, so on success its compact message
                    // comes before the cleaned message added below.
                    result = ShrinkDb();
                    if (!result.Success)
                    {
                        result.Success = false;
                        // On failure the compact-problem message is appended after ShrinkDb's own
                        // exception message.
                        result.AddMessage(Constants.PbWhenCompact);
                        return result;
                    }
                }

                #endregion

                //Save changes to avoid Recovery after proccess crcashed 
                Db.Checkpoint();
                // Success is set explicitly, so the result reports success whatever ShrinkDb or
                // the constructor left in it.
                result.Success = true;
                result.AddMessage(Constants.BddCleanedSuccessfully);
                return result;
            }
            catch (Exception e)
            {
                result.Success = false;
                result.AddMessage(e.Message);
                return result;
            }
        }

        /// <inheritdoc />
        public OperationResults ShrinkDb()
        {
            // Exceptions, including a null Db before InitDatabase, come back as a failed result.
            var result = new OperationResults();
            try
            {
                #region DeFragment Database

                // Rebuild writes the live data into a new file without free pages and keeps the
                // same password, so the existing connection string still opens it.
                Db.Rebuild(new RebuildOptions { Password = Constants.DbPassword });
                result.AddMessage(Constants.BddCompactSuccessfully);

                #endregion
                return result;
            }
            catch (Exception e)
            {
                result.Success = false;
                result.AddMessage(e.Message);
                return result;
            }
        }

        /// <inheritdoc />
        public void InitPieceType()
        {
            // Every existing piece type is deleted first, so calling this more than once leaves
            // exactly the 16 rows below and no duplicate-key conflict. The method has no try
            // block, so any exception, including from a null Db, reaches the caller.
            Db.GetCollection<PieceType>().DeleteMany(c => true);
            var listData = new List<PieceType>
            {
                new PieceType
                {
                    // Ids are fixed because PieceType is mapped with autoId false. Across the 16
                    // entries, each sets exactly one of UsePmp and UsePvs. At most one of IsEntree
                    // and IsSortie is true, with ids 11 and 12 setting neither. IsCalcSoldeTiers
                    // is true only for ids 5 to 8, and IsSpecial only for 13, 14, 23 and 24.
                    Id = 1,
                    Abr = Constants.PieceTypeAbrLabelFa,
                    Label = Constants.PieceTypeFullLabelFa,
                    IsPieceFisc = true,
                    IsStock = false,
                    IsEntree = true,
                    IsSortie = false,
                    IsSpecial = false,
                    UsePmp = true,
                    UsePvs = false,
                    IsCalcSoldeTiers = false
                },
                new PieceType
                {
                    Id = 2,
                    Abr = Constants.PieceTypeAbrLabelFv,
                    Label = Constants.PieceTypeFullLabelFv,
                    IsPieceFisc = true,
                    IsStock = false,
                    IsEntree = false,
                    IsSortie = true,
                    IsSpecial = false,
                    UsePmp = false,
                    UsePvs = true,
                    IsCalcSoldeTiers = false
                },
                new PieceType
                {
                    Id = 3,
                    Abr = Constants.PieceTypeAbrLabelAf,
                    Label = Constants.PieceTypeFullLabelAf,
                    IsPieceFisc = true,
                    IsStock = false,
                    IsEntree = false,
                    IsSortie = true,
                    IsSpecial = false,
                    UsePmp = true,
                    UsePvs = false,
                    IsCalcSoldeTiers = false
                },
                new PieceType
                {
                    Id = 4,
                    Abr = Constants.PieceTypeAbrLabelAc,
                    Label = Constants.PieceTypeFullLabelAc,
                    IsPieceFisc = true,
                    IsStock = false,
                    IsEntree = true,
                    IsSortie = false,
                    IsSpecial = false,
                    UsePmp = false,
                    UsePvs = true,
                    IsCalcSoldeTiers = false
                },
                new PieceType
                {
                    Id = 5,
                    Abr = Constants.PieceTypeAbrLabelBr,
                    Label = Constants.PieceTypeFullLabelBr,
                    IsPieceFisc = false,
                    IsStock = true,
                    IsEntree = true,
                    IsSortie = false,
                    IsSpecial = false,
                    UsePmp = true,
                    UsePvs = false,
                    IsCalcSoldeTiers = true
                },
                new PieceType
                {
                    Id = 6,
                    Abr = Constants.PieceTypeAbrLabelBL,
                    Label = Constants.PieceTypeFullLabelBL,
                    IsPieceFisc = false,
                    IsStock = true,
                    IsEntree = false,
                    IsSortie = true,
                    IsSpecial = false,
                    UsePmp = false,
                    UsePvs = true,
                    IsCalcSoldeTiers = true
                },
                new PieceType
                {
                    Id = 7,
                    Abr = Constants.PieceTypeAbrLabelBrf,
                    Label = Constants.PieceTypeFullLabelBrf,
                    IsPieceFisc = false,
                    IsStock = true,
                    IsEntree = false,
                    IsSortie = true,
                    IsSpecial = false,
                    UsePmp = true,
                    UsePvs = false,
                    IsCalcSoldeTiers = true
                },
                new PieceType
                {
                    Id = 8,
                    Abr = Constants.PieceTypeAbrLabelBrc,
                    Label = Constants.PieceTypeFullLabelBrc,
                    IsPieceFisc = false,
                    IsStock = true,
                    IsEntree = true,
                    IsSortie = false,
                    IsSpecial = false,
                    UsePmp = false,
                    UsePvs = true,
                    IsCalcSoldeTiers = true
                },
                new PieceType
                {
                    Id = 9,
                    Abr = Constants.PieceTypeAbrLabelDpf,
                    Label = Constants.PieceTypeFullLabelDpf,
                    IsPieceFisc = false,
                    IsStock = false,
                    IsEntree = true,
                    IsSortie = false,
                    IsSpecial = false,
                    UsePmp = true,
                    UsePvs = false,
                    IsCalcSoldeTiers = false
                },
                new PieceType
                {
                    Id = 10,
                    Abr = Constants.PieceTypeAbrLabelPc,
                    Label = Constants.PieceTypeFullLabelPc,
                    IsPieceFisc = false,
                    IsStock = false,
                    IsEntree = false,
                    IsSortie = true,
                    IsSpecial = false,
                    UsePmp = false,
                    UsePvs = true,
                    IsCalcSoldeTiers = false
                },
                new PieceType
                {
                    Id = 11,
                    Abr = Constants.PieceTypeAbrLabelBcf,
                    Label = Constants.PieceTypeFullLabelBcf,
                    IsPieceFisc = false,
                    IsStock = false,
                    IsEntree = false,
                    IsSortie = false,
                    IsSpecial = false,
                    UsePmp = true,
                    UsePvs = false,
                    IsCalcSoldeTiers = false
                },
                new PieceType
                {
                    Id = 12,
                    Abr = Constants.PieceTypeAbrLabelBcc,
                    Label = Constants.PieceTypeFullLabelBcc,
                    IsPieceFisc = false,
                    IsStock = false,
                    IsEntree = false,
                    IsSortie = false,
                    IsSpecial = false,
                    UsePmp = false,
                    UsePvs = true,
                    IsCalcSoldeTiers = false
                },
                new PieceType
                {
                    Id = 13,
                    Abr = Constants.PieceTypeAbrLabelBe,
                    Label = Constants.PieceTypeFullLabelBe,
                    IsPieceFisc = false,
                    IsStock = true,
                    IsEntree = true,
                    IsSortie = false,
                    IsSpecial = true,
                    UsePmp = true,
                    UsePvs = false,
                    IsCalcSoldeTiers = false
                },
                new PieceType
                {
                    Id = 14,
                    Abr = Constants.PieceTypeAbrLabelBs,
                    Label = Constants.PieceTypeFullLabelBs,
                    IsPieceFisc = false,
                    IsStock = true,
                    IsEntree = false,
                    IsSortie = true,
                    IsSpecial = true,
                    UsePmp = true,
                    UsePvs = false,
                    IsCalcSoldeTiers = false
                },
              new PieceType
                {
                    Id = 23,
                    Abr = Constants.PieceTypeAbrLabelChrg,
                    Label = Constants.PieceTypeFullLabelChrg,
                    IsPieceFisc = false,
                    IsStock = true,
                    IsEntree = true,
                    IsSortie = false,
                    IsSpecial = true,
                    UsePmp = true,
                    UsePvs = false,
                    IsCalcSoldeTiers = false
                },
                new PieceType
                {
                    Id = 24,
                    Abr = Constants.PieceTypeAbrLabelDechrg,
                    Label = Constants.PieceTypeFullLabelDechrg,
                    IsPieceFisc = false,
                    IsStock = true,
                    IsEntree = false,
                    IsSortie = true,
                    IsSpecial = true,
                    UsePmp = true,
                    UsePvs = false,
                    IsCalcSoldeTiers = false
                }
            };
            // The collection was emptied above, so inserting these explicit ids cannot collide
            // with earlier rows.
            Db.GetCollection<PieceType>().InsertBulk(listData);
        }

        /// <inheritdoc />
        public OperationResults EnsureIndexes()
        {
            // This is the public entry that turns any exception from index creation into a failed
            // result.
            var result = new OperationResults();
            try
            {
                // Indexes are created one after another. The first exception stops the rest, while
                // the indexes already created stay in the file.
                EnsureFields();
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.AddMessage(ex.Message);
                return result;
            }

            return result;
        }

        /// <inheritdoc />
        public OperationResults ReCreateDatabase(bool importConfigs = true)
        {
            var result = new OperationResults();
            // Preferences are kept in memory here because the file they live in is deleted below.
            var databaseparam = new List<Preference>();

            // This runs outside the try block, so a null Db throws to the caller instead of
            // producing a failed result.
            Db.Checkpoint();
            if (importConfigs)
            {
                //Save database parameter
                databaseparam.AddAll(Db.GetCollection<Preference>().FindAll().ToList());
            }
            try
            {
                //close and delete db file
                Db.Dispose();

                //delete database file
                var operationResult = _fileHelper.DeleteFile(_fileHelper.GetDbFullPath());
                // The delete result becomes the method's result. On failure it is returned as-is,
                // after the connection has already been disposed.
                result = operationResult;

                //create new database file
                if (result.Success)
                {
                    // InitDatabase opens a new empty file and maps entities. It does not create
                    // indexes or seed piece types, so EnsureIndexes and InitPieceType must still
                    // be called for the new file.
                    InitDatabase();
                    //reimport database parameter
                    Db.GetCollection<Preference>().InsertBulk(databaseparam);
                    // The checkpoint writes the reinserted preferences into the data file. Their
                    // existing Ids are kept because InsertBulk only generates ids that are empty.
                    // For example, a preference saved with Id 5 comes back with Id 5.
                    Db.Checkpoint();
                }
                else return result;

                // Success is set explicitly before the recreated message, whatever state
                // DeleteFile left it in.
                result.Success = true;
                result.AddMessage(Constants.DatabaseRecreated);
                return result;
            }
            catch (Exception e)
            {
                // Exceptions after the connection is disposed land here, and the database may then
                // be closed or missing.
                result.Success = false;
                result.AddMessage(e.Message);
                return result;
            }
        }

        /// <summary>
        /// Ensure presence of indexes and fields in database tables
        /// </summary>
        private void EnsureFields()
        {
            // With no custom names configured, LiteDB names each collection after the type.
            // EnsureIndex creates an index only when it is absent and leaves an existing one as it
            // is, so this can run on every start.
            var colParameters = Db.GetCollection<Preference>();
            var colProduits = Db.GetCollection<Produit>();
            var colCodeBarres = Db.GetCollection<Colisage>();
            var colCodeSupps = Db.GetCollection<CodeSupp>();
            var colFamilles = Db.GetCollection<Famille>();
            var colSousFamilles = Db.GetCollection<SousFamille>();
            var colsEmplacements = Db.GetCollection<Emplacement>();
            var colDocuments = Db.GetCollection<Piece>();
            var colTiers = Db.GetCollection<Tiers>();
            var colTransacts = Db.GetCollection<Transact>();
            var colVisites = Db.GetCollection<Visite>();
            var colMarques = Db.GetCollection<Marque>();
            var colStatuts = Db.GetCollection<Statut>();
            var colInventairesDetail = Db.GetCollection<InventaireDetail>();
            var colInventairees = Db.GetCollection<Inventaire>();

            // Preferences are indexed by PrefName, the field a lookup by name can use.
            colParameters.EnsureIndex(r => r.PrefName);

            //produit
            colProduits = Db.GetCollection<Produit>();
            colProduits.EnsureIndex(s => s.OriginId);
            colProduits.EnsureIndex(r => r.EmplKey);
            colProduits.EnsureIndex(r => r.FamKey);
            // Indexes built on ToLower expressions store lowercased values. A query must use the
            // same lowercased expression to use them, which is how the Code, Reference, CodeBarre
            // and Designation lookups become case-insensitive.
            colProduits.EnsureIndex(s => s.Code.ToLower());
            colProduits.EnsureIndex(s => s.Reference.ToLower());
            colProduits.EnsureIndex(s => s.CodeBarre.ToLower());
            colProduits.EnsureIndex(s => s.Designation.ToLower());
            // Flags such as IsSelected and IsDirty are indexed so filters on them can use the
            // index rather than scan every product.
            colProduits.EnsureIndex(c => c.IsSelected);
            colProduits.EnsureIndex(d => d.Qte);
            colProduits.EnsureIndex(d => d.Pmp);
            colProduits.EnsureIndex(d => d.SousFamKey);
            colProduits.EnsureIndex(d => d.MarqueKey);
            colProduits.EnsureIndex(d => d.StatutKey);
            colProduits.EnsureIndex(d => d.IsDirty);
            //colisage
            colCodeBarres = Db.GetCollection<Colisage>();
            // Colisage rows are linked to products through ProduitOriginId. Indexing it serves
            // lookups of all packagings for one product.
            colCodeBarres.EnsureIndex(c => c.ProduitOriginId);
            colCodeBarres.EnsureIndex(n => n.Code.ToLower());

            //codesupp
            colCodeSupps = Db.GetCollection<CodeSupp>();
            colCodeSupps.EnsureIndex(c => c.Id);
            colCodeSupps.EnsureIndex(c => c.ProduitOriginId);
            colCodeSupps.EnsureIndex(c => c.Code.ToLower());

            //famille
            colFamilles = Db.GetCollection<Famille>();
            colFamilles.EnsureIndex(c => c.Id);
            colFamilles.EnsureIndex(c => c.Code.ToLower());
            colFamilles.EnsureIndex(n => n.Label.ToLower());

            //sousfamille
            colSousFamilles = Db.GetCollection<SousFamille>();
            colSousFamilles.EnsureIndex(c => c.Id);
            // ParentId is indexed so the sub-families of one family can be found without a scan.
            colSousFamilles.EnsureIndex(c => c.ParentId);
            colSousFamilles.EnsureIndex(n => n.Label.ToLower());
            colSousFamilles.EnsureIndex(n => n.Code.ToLower());

            //emplacement
            colsEmplacements = Db.GetCollection<Emplacement>();
            colsEmplacements.EnsureIndex(s => s.Id);
            colsEmplacements.EnsureIndex(s => s.Code.ToLower());
            colsEmplacements.EnsureIndex(s => s.Label.ToLower());

            //document
            colDocuments = Db.GetCollection<Piece>();
            colDocuments.EnsureIndex(d => d.Tiers);
            colDocuments.EnsureIndex(d => d.Type.Id);
            colDocuments.EnsureIndex(d => d.IsChrgDechrg);
            colDocuments.EnsureIndex(d => d.Type);
            colDocuments.EnsureIndex(d => d.Type.IsEntree);
            colDocuments.EnsureIndex(d => d.Type.IsSortie);
            colDocuments.EnsureIndex(d => d.ReVisit);
            // PieceDetail is not configured in MapEntities, so it uses the mapper's default
            // conventions. Its collection is still indexed by ProduitId.
            var colDocumentLignes = Db.GetCollection<PieceDetail>();
            colDocumentLignes.EnsureIndex(s => s.ProduitId);

            //tiers
            colTiers = Db.GetCollection<Tiers>();
            // Tiers get lowercased Code and Nom indexes like the product lookups, plus indexes on
            // the flag and type fields used to filter them.
            colTiers.EnsureIndex(s => s.Code.ToLower());
            colTiers.EnsureIndex(c => c.Nom.ToLower());
            colTiers.EnsureIndex(s => s.Type);
            colTiers.EnsureIndex(s => s.RegionId);
            colTiers.EnsureIndex(s => s.IsSpecial);
            colTiers.EnsureIndex(s => s.ReVisit);
            colTiers.EnsureIndex(s => s.IsDirty);

            //transact
            colTransacts = Db.GetCollection<Transact>();
            colTransacts.EnsureIndex(s => s.Type);
            colTransacts.EnsureIndex(s => s.Tiers);


            //visite
            colVisites = Db.GetCollection<Visite>();
            colVisites.EnsureIndex(s => s.Type);
            colVisites.EnsureIndex(s => s.StatutVisite);
            colVisites.EnsureIndex(s => s.Tiers);

            //marque
            colMarques = Db.GetCollection<Marque>();
            colMarques.EnsureIndex(s => s.Id);
            colMarques.EnsureIndex(c => c.Label.ToLower());
            colMarques.EnsureIndex(c => c.Code.ToLower());

            //statut
            colStatuts = Db.GetCollection<Statut>();
            colStatuts.EnsureIndex(s => s.Id);
            colStatuts.EnsureIndex(c => c.Label.ToLower());
            colStatuts.EnsureIndex(c => c.Code.ToLower());


            //inventaire
            colInventairesDetail = Db.GetCollection<InventaireDetail>();
            colInventairesDetail.EnsureIndex(s => s.Inventaire.Id);
            colInventairesDetail.EnsureIndex(d => d.Edited);

            colInventairees = Db.GetCollection<Inventaire>();
            // Inventories are indexed by Valeur and Date, for filters and sorts on those fields.
            colInventairees.EnsureIndex(s => s.Valeur);
            colInventairees.EnsureIndex(s => s.Date);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // The checkpoint writes pending log pages into the data file before closing. The
            // null-conditionals let Dispose run before InitDatabase or twice in a row.
            Db?.Checkpoint();
            Db?.Dispose();
            // Clearing the reference makes the null-conditional calls in Backup and Dispose skip
            // the closed connection. It also makes the methods without a null check fail until
            // InitDatabase runs again.
            Db = null;
        }

        /// <summary>
        /// Delete collection Excluding systems in LiteDB internal. Used By Clean Db Method
        /// </summary>
        /// <param name="collectionName">Name of the collection to empty</param>
        private void DropCollection(string collectionName)
        {
            //preserve system collections
            if (!collectionName.Contains("_"))
            {
                // The untyped GetCollection works on raw BSON documents, so any collection name
                // can be emptied without a mapped entity type. Any name containing an underscore
                // anywhere is left untouched.
                var col = Db.GetCollection(collectionName);
                // Deleting with an always-true predicate removes every document but keeps the
                // collection and its indexes, so EnsureIndexes does not have to run again.
                col.DeleteMany(c => true);
            }
        }
    }
}
