/*
 * Loads an XML product catalog into a DataSet and answers lookups on it: SoftPaq records and URLs,
 * the product line, family and model hierarchy, operating systems, languages and hardware ids. The
 * constructor fixes the candidate file paths. GetCatalogVersions can read the header versions
 * straight from the file text without loading it, and OverrideCatalogFilename or
 * AdjustForSplitCatalog may then repoint the file. ReadCatalogFromFile loads the DataSet and sets
 * the schema-dependent flags that many lookups branch on. For a split catalog, per-model OS,
 * language and SoftPaq data comes from a ModelDetailsCollection filled through
 * LoadModelDetailDatabase; a legacy catalog keeps it in the OS, Lang and SP tables of the same
 * DataSet. Most methods catch exceptions, log them through the shared LogClass and return an empty
 * string, null, false or -1 instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using IXVEVO.Libraries.TextLog;

namespace IXVEVO.Libraries.SDMCatalog
{
    public class CatalogClass
    {
        /// <summary>
        /// Cached view of the Softpaq table sorted on Id, so DataView.Find can look a SoftPaq up by
        /// id. The SoftPaq lookups build it on first use, Reload_ProductCatalogXML rebuilds it, and
        /// ClearProductDataSet sets it back to null because it would otherwise point at a disposed
        /// table.
        /// </summary>
        private DataView dvSoftPaq;

        private string m_strAppDirectory = "";
        private string m_strCatalogVersion = "";
        private string m_strSchemaVersion = "";
        private string m_strCatalogFilename = "";
        private string m_strSampleCatalogFilename = "";
        /// <summary>
        /// Holds the whole loaded catalog. It stays null until the first successful
        /// ReadCatalogFromFile, which is why the row-returning methods check it for null before
        /// touching any table.
        /// </summary>
        private DataSet m_dsProducts = null;

        private string m_strLatestCatalogFilename = "";
        private LogClass m_logClass = null;
        /// <summary>
        /// Set to true by ReadCatalogFromFile only after the XML has been read. The version getters
        /// check it to decide whether they may read the ProductCatalog table.
        /// </summary>
        private bool m_bCatalogLoaded = false;
        /// <summary>
        /// Per-model detail store used only for split catalogs. GetIndexFromModelId reports -1 for
        /// a model that has not been added yet, and the int-index overloads further down read from
        /// it by that index.
        /// </summary>
        private ModelDetailsCollection m_mdcModelDetailsCollection = null;

        /// <summary>
        /// Folder that holds the split catalog's model file, next to the app data directory;
        /// LoadModelDetailDatabase passes the app directory on to the collection once
        /// AdjustForSplitCatalog has pointed it here.
        /// </summary>
        private string m_strModelCatalogDirectory = "";
        private string m_strModelCatalogFilename = "";
        private string m_strTempCatalogFilename = "";
        /// <summary>
        /// These three flags, and m_bHasModelDpbCompliantField, are recomputed on every
        /// ReadCatalogFromFile by comparing the loaded schema version with the thresholds below.
        /// Before the first load they are false, so IsLegacyCatalog reports true.
        /// </summary>
        private bool m_bIsSplitCatalog = false;
        private bool m_bHasSsmCompliantField = false;
        private bool m_bHasDpbCompliantField = false;

        private const string constCatalogFilename = "ProductCatalog.xml";
        private const string constSampleCatalogFilename = "SampleProductCatalog.xml";
        private const string constTempCatalogFilename = "ProductCatalog.tmp";
        private const string constCatalogDirectory = "ProductCatalog";
        private const string constModelCatalogFilename = "ModelCatalog.xml";
        private const string constSchemaVersion_AddedSsmCompliantField = "1.0.0.4";
        private const string constSchemaVersion_IsSplitCatalog = "1.0.0.7";
        private const string constSchemaVersion_AddedDpbCompliantField = "1.0.0.8";
        private const string constSchemaVersion_AddedProductDpbCompliantField = "1.0.0.9";

        /// <summary>
        /// Scheme prefixes used by the URL getters, which rewrite every occurrence of the ftp
        /// prefix in a URL with plain string replacement.
        /// </summary>
        private const string constFtpString = "ftp://";
        private const string constHttpString = "http://";
        private const string constHttpsString = "https://";

        /// <summary>
        /// Choose how ftp URLs from the catalog are rewritten. The https flag wins whenever it is
        /// set: http is used only when this flag is true and the https flag is false, and when both
        /// are false URLs come back unchanged.
        /// </summary>
        private bool m_bReplaceFtpWithHttp = true;
        private bool m_bReplaceFtpWithHttps = false;
        /// <summary>
        /// The root ProductCatalog.xml path, captured by the constructor before
        /// m_strCatalogFilename is repointed to the model catalog, so callers can still find the
        /// single-file location.
        /// </summary>
        private string m_strOriginalCatalogFilename = "";

        private bool m_bDebugSimulateDpbCompliance = false;     // Debug not used in production!
        private bool m_bHasModelDpbCompliantField = false;

        private bool m_bDebugSimulateProductDpbCompliance = false;  // Debug not used in production!



        /// <summary>
        /// Derives every file path from strAppDataDirectory, but reads no file. For an argument of
        /// "C:\Data" the original catalog path is "C:\Data\ProductCatalog.xml", the model catalog
        /// path is "C:\Data\ProductCatalog\ModelCatalog.xml", and the working catalog path ends up
        /// as the model catalog path.
        /// </summary>
        public CatalogClass(string strAppDataDirectory, LogClass logClass)
        {
            m_strAppDirectory = strAppDataDirectory;
            m_logClass = logClass;

            m_mdcModelDetailsCollection = new ModelDetailsCollection(logClass);

            // Build standard path and filename for software database
            m_strCatalogFilename = Path.Combine(strAppDataDirectory, CatalogClass.constCatalogFilename);
            // Must run before the next assignment replaces m_strCatalogFilename, otherwise the
            // root catalog path would be lost.
            m_strOriginalCatalogFilename = m_strCatalogFilename;
            m_strSampleCatalogFilename = Path.Combine(strAppDataDirectory, CatalogClass.constSampleCatalogFilename);
            m_strTempCatalogFilename = Path.Combine(strAppDataDirectory, CatalogClass.constTempCatalogFilename);
            m_strModelCatalogDirectory = Path.Combine(strAppDataDirectory, CatalogClass.constCatalogDirectory);
            m_strModelCatalogFilename = Path.Combine(m_strModelCatalogDirectory, CatalogClass.constModelCatalogFilename);

            // Overwrite filename if the app data directory is really a database
            m_strCatalogFilename = m_strModelCatalogFilename;
            // The argument may name a catalog file rather than a folder. In that case the file
            // itself becomes the working catalog, while the other paths are still built as if the
            // argument were a folder, and m_strAppDirectory keeps the file path.
            if (File.Exists(strAppDataDirectory) == true)
            {
                m_strCatalogFilename = strAppDataDirectory;
            }
        }

        public bool GetCatalogVersions()
        {
            string strRoutine = "GetCatalogVersions()";
            bool bHasVersions = false;
            m_logClass.LogRoutineIn(strRoutine);

            string strCatalogVersion = "";
            string strSchemaVersion = "";
            string strToolVersion = "";

            StreamReader sReader = null;
            try
            {
                if (File.Exists(m_strCatalogFilename) == true)
                {
                    sReader = new StreamReader(m_strCatalogFilename);

                    // Parse string to get versions
                    string strLine;
                    // The non-short-circuit & evaluates ReadLine before testing bHasVersions, so
                    // one more line is read after the tag is found. The loop still stops there,
                    // and the result is unchanged.
                    while ((strLine = sReader.ReadLine()) != null & !bHasVersions)
                    {
                        if (strLine.IndexOf("<ProductCatalog CatalogVersion=") >= 0)
                        {
                            strCatalogVersion = strLine.Substring(strLine.IndexOf("CatalogVersion=\""));
                            strCatalogVersion = strCatalogVersion.Substring("CatalogVersion=\"".IndexOf("\"") + 1);
                            strCatalogVersion = strCatalogVersion.Substring(0, strCatalogVersion.IndexOf('"'));
                            m_strCatalogVersion = strCatalogVersion;

                            // Same cut for SchemaVersion: the quote sits at index 14 of its
                            // prefix, so 15 characters are skipped. If the tag line has no such
                            // attribute, IndexOf returns -1, Substring throws, and the catch logs
                            // it with bHasVersions still false.
                            strSchemaVersion = strLine.Substring(strLine.IndexOf("SchemaVersion=\""));
                            strSchemaVersion = strSchemaVersion.Substring("SchemaVersion=\"".IndexOf("\"") + 1);
                            strSchemaVersion = strSchemaVersion.Substring(0, strSchemaVersion.IndexOf('"'));
                            m_strSchemaVersion = strSchemaVersion;

                            // The quote in "ToolVersion=\"" is at index 12, so 13 characters are
                            // skipped. The value is parsed but kept only in the local variable.
                            strToolVersion = strLine.Substring(strLine.IndexOf("ToolVersion=\""));
                            strToolVersion = strToolVersion.Substring("ToolVersion=\"".IndexOf("\"") + 1);
                            strToolVersion = strToolVersion.Substring(0, strToolVersion.IndexOf('"'));

                            // Only a fully parsed tag sets this. It also ends the loop, so later
                            // lines with the same tag are ignored.
                            bHasVersions = true;
                        }
                    }
                }
                else
                {
                    m_logClass.LogError(string.Format("Product Catalog: [{0:s}] does not exist", m_strCatalogFilename));
                    m_logClass.LogStatus(string.Format("Product Catalog will be downloaded"));
                }

                if (strCatalogVersion == "")
                {
                    m_strCatalogVersion = "0.0.0.0";
                    m_logClass.LogError(string.Format("No catalog version found, setting to {0:s}", m_strCatalogVersion));
                }
                if (strSchemaVersion == "")
                {
                    m_strSchemaVersion = "0.0.0.0";
                    m_logClass.LogError(string.Format("No schema version found, setting to {0:s}", m_strSchemaVersion));
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            // The reader is closed after the try and catch rather than in a finally, so it is
            // released both on success and after a caught exception.
            if (sReader != null)
            {
                sReader.Close();
            }

            m_logClass.LogRoutineOut(strRoutine);
            return bHasVersions;
        }

        #region *** CatalogClass Public Methods ***

        /// <summary>
        /// Before a catalog is loaded, returns whatever GetCatalogVersions cached. After loading,
        /// the trimmed CatalogVersion of the first ProductCatalog row always replaces the cached
        /// value, so the loaded file wins over the header scan.
        /// </summary>
        public string CatalogVersion
        {
            get
            {
                if (m_bCatalogLoaded == true)
                {
                    string strCatalogVersion = m_dsProducts.Tables["ProductCatalog"].Rows[0]["CatalogVersion"].ToString().Trim();
                    // Both branches assign the same loaded value; the effect is that any cached
                    // value other than an equal one is overwritten.
                    if (string.IsNullOrEmpty(m_strCatalogVersion) || m_strCatalogVersion == "0.0.0.0")
                    {
                        m_strCatalogVersion = strCatalogVersion;
                    }
                    else if (m_strCatalogVersion != strCatalogVersion)
                    {
                        m_strCatalogVersion = strCatalogVersion;
                    }
                    return m_strCatalogVersion;
                }
                return m_strCatalogVersion;
            }
        }

        /// <summary>
        /// Same rule as CatalogVersion, for the SchemaVersion column. ReadCatalogFromFile relies on
        /// this getter already returning the loaded value when it computes the feature flags.
        /// </summary>
        public string SchemaVersion
        {
            get
            {
                if (m_bCatalogLoaded == true)
                {
                    string strSchemaVersion = m_dsProducts.Tables["ProductCatalog"].Rows[0]["SchemaVersion"].ToString().Trim();
                    if (string.IsNullOrEmpty(m_strSchemaVersion) || m_strSchemaVersion == "0.0.0.0")
                    {
                        m_strSchemaVersion = strSchemaVersion;
                    }
                    else if (m_strSchemaVersion != strSchemaVersion)
                    {
                        m_strSchemaVersion = strSchemaVersion;
                    }
                    return m_strSchemaVersion;
                }
                return m_strSchemaVersion;
            }
        }

        /// <summary>
        /// Reads the first ProductCatalog row directly, with no loaded-state check, so it needs a
        /// successful ReadCatalogFromFile first.
        /// </summary>
        public DateTime DateReleased
        {
            get
            {
                return Convert.ToDateTime(m_dsProducts.Tables["ProductCatalog"].Rows[0]["DateReleased"]);
            }
        }

        public string CatalogFilename
        {
            get
            {
                return m_strCatalogFilename;
            }
        }

        public string SampleCatalogFilename
        {
            get
            {
                return m_strSampleCatalogFilename;
            }
        }

        public string LatestCatalogFilename
        {
            get
            {
                return m_strLatestCatalogFilename;
            }
        }

        public string TempCatalogFilename
        {
            get
            {
                return m_strTempCatalogFilename;
            }
        }

        public string ModelCatalogDirectory
        {
            get
            {
                return m_strModelCatalogDirectory;
            }
        }

        public string ModelCatalogFilename
        {
            get
            {
                return m_strModelCatalogFilename;
            }
        }

        public bool IsLegacyCatalog
        {
            get
            {
                return m_bIsSplitCatalog == false;
            }
        }

        /// <summary>
        /// Reflects only whether the schema is new enough to carry the field; it says nothing about
        /// the value in any SoftPaq row.
        /// </summary>
        public bool HasSsmCompliantField
        {
            get
            {
                return m_bHasSsmCompliantField;
            }
        }

        public bool HasDpbCompliantField
        {
            get
            {
                return m_bHasDpbCompliantField;
            }
        }

        /// <summary>
        /// Read by every URL getter at call time, so a change takes effect on the next lookup
        /// without reloading.
        /// </summary>
        public bool ReplaceFtpWithHttp
        {
            get { return m_bReplaceFtpWithHttp; }
            set { m_bReplaceFtpWithHttp = value; }
        }

        public bool ReplaceFtpWithHttps
        {
            get { return m_bReplaceFtpWithHttps; }
            set { m_bReplaceFtpWithHttps = value; }
        }

        public string OriginalCatalogFilename
        {
            get
            {
                return m_strOriginalCatalogFilename;
            }
        }

        /// <summary>
        /// When set, GetSoftPaqRecordFromId ignores the catalog's DPBCompliant column and marks any
        /// SoftPaq whose category contains "driver", in any case, as compliant.
        /// </summary>
        public bool DebugSimulateDpbCompliance
        {
            get
            {
                return m_bDebugSimulateDpbCompliance;
            }
            set
            {
                m_bDebugSimulateDpbCompliance = value;
            }
        }

        public bool HasModelDpbCompliantField
        {
            get
            {
                return m_bHasModelDpbCompliantField;
            }
        }

        public bool DebugSimulateProductDpbCompliance
        {
            get
            {
                return m_bDebugSimulateProductDpbCompliance;
            }
            set
            {
                m_bDebugSimulateProductDpbCompliance = value;
            }
        }

        /// <summary>
        /// Loads the file named by m_strCatalogFilename into m_dsProducts and recomputes the schema
        /// feature flags. It returns true only if the file exists and the whole read succeeds. When
        /// the file is missing it returns false and leaves any previously loaded data and flags
        /// untouched.
        /// </summary>
        public bool ReadCatalogFromFile()
        {
            string strRoutine = "ReadCatalogFromFile()";
            bool bSuccess = false;
            m_logClass.LogRoutineIn(strRoutine);

            try
            {
                if (File.Exists(m_strCatalogFilename) == true)
                {
                    // The first load creates the DataSet; a reload first tears down the old
                    // tables, relations and constraints through ClearProductDataSet so the schema
                    // can be read again into the same object.
                    if (m_dsProducts == null)
                    {
                        m_dsProducts = new DataSet();
                    }
                    else
                    {
                        ClearProductDataSet();
                    }
                    m_dsProducts.Clear();

                    m_logClass.LogStatus(string.Format("Loading catalog file schema: [{0:s}]", m_strCatalogFilename));
                    // The table structure is read from the file before its data, so the tables
                    // exist and BeginLoadData can be called on each of them.
                    m_dsProducts.ReadXmlSchema(m_strCatalogFilename);

                    m_logClass.LogStatus(string.Format("Loading catalog file: [{0:s}]", m_strCatalogFilename));
                    // BeginLoadData suspends notifications, index maintenance and constraint
                    // checks for every table while ReadXml fills them.
                    foreach (DataTable dataTable in m_dsProducts.Tables)
                    {
                        dataTable.BeginLoadData();
                    }
                    m_dsProducts.ReadXml(m_strCatalogFilename);

                    // Must be set before the flag lines below, because the SchemaVersion getter
                    // reads the loaded header row only when this is true; otherwise the flags
                    // would be computed from the header-scan value.
                    m_bCatalogLoaded = true;
                    m_bHasSsmCompliantField = IsNewerOrEqualVersion(SchemaVersion, CatalogClass.constSchemaVersion_AddedSsmCompliantField);
                    // This flag decides throughout the class whether OS, language and SoftPaq
                    // details come from the model collection or from the legacy OS, Lang and SP
                    // tables.
                    m_bIsSplitCatalog = IsNewerOrEqualVersion(SchemaVersion, CatalogClass.constSchemaVersion_IsSplitCatalog);
                    m_bHasDpbCompliantField = IsNewerOrEqualVersion(SchemaVersion, CatalogClass.constSchemaVersion_AddedDpbCompliantField);
                    m_bHasModelDpbCompliantField = IsNewerOrEqualVersion(SchemaVersion, CatalogClass.constSchemaVersion_AddedProductDpbCompliantField);


                    bSuccess = true;
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            m_logClass.LogRoutineOut(strRoutine);
            return bSuccess;
        }

        /// <summary>
        /// Repoints the catalog to the given file only if that file exists; otherwise the current
        /// path is kept without an error being logged. Nothing is reloaded, so ReadCatalogFromFile
        /// must be called afterwards.
        /// </summary>
        public void OverrideCatalogFilename(string strCatalogFilename)
        {
            string strRoutine = "OverrideCatalogFilename()";
            m_logClass.LogRoutineIn(strRoutine);

            try
            {
                if (File.Exists(strCatalogFilename) == true)
                {
                    m_strCatalogFilename = strCatalogFilename;
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            m_logClass.LogRoutineOut(strRoutine);
        }

        public void AdjustForSplitCatalog(string strUpdateSchemaVersion)
        {
            string strRoutine = "OverrideCatalogFilename()";
            m_logClass.LogRoutineIn(strRoutine);

            try
            {
                if (((string.IsNullOrEmpty(strUpdateSchemaVersion) == false) && (IsNewerOrEqualVersion(strUpdateSchemaVersion, CatalogClass.constSchemaVersion_IsSplitCatalog) == true)) || (File.Exists(m_strModelCatalogFilename) == true))
                {
                    m_strCatalogFilename = m_strModelCatalogFilename;
                    // Moves m_strAppDirectory to the model catalog folder, which is the directory
                    // LoadModelDetailDatabase hands to the model collection when it adds a model.
                    m_strAppDirectory = Path.GetDirectoryName(m_strCatalogFilename);
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            m_logClass.LogRoutineOut(strRoutine);
        }

        /// <summary>
        /// For a split catalog, makes sure the detail data for one model is in the collection,
        /// adding it from m_strAppDirectory only if its index is still negative. It returns true
        /// when the model was already present or was added. Legacy catalogs return true at once,
        /// since their details are already in the DataSet.
        /// </summary>
        public bool LoadModelDetailDatabase(string strProductModelId)
        {
            string strRoutine = "LoadModelDetailDatabase()";
            bool bSuccess = false;
            m_logClass.LogRoutineIn(strRoutine);

            try
            {
                if (m_bIsSplitCatalog == true)
                {
                    // Check if model detail database is already loaded
                    if (m_mdcModelDetailsCollection.GetIndexFromModelId(strProductModelId) < 0)
                    {
                        if (m_mdcModelDetailsCollection.AddModelId(m_strAppDirectory, strProductModelId) == true)
                        {
                            bSuccess = true;
                        }
                    }
                    else
                    {
                        bSuccess = true;
                    }
                }
                else
                {
                    bSuccess = true;        // Everything is just fine on legacy catalogs
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            m_logClass.LogRoutineOut(strRoutine);
            return bSuccess;
        }

        /// <summary>
        /// Thin wrapper over the collection's lookup. It returns -1 when the model has not been
        /// added or when the lookup throws, and that index is what the int overloads of the row
        /// methods expect.
        /// </summary>
        public int GetIndexFromModelId(string strProductModelId)
        {
            string strRoutine = "GetIndexFromModelId()";
            int iCollectionIndex = -1;
            try
            {
                iCollectionIndex = m_mdcModelDetailsCollection.GetIndexFromModelId(strProductModelId);
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return iCollectionIndex;
        }

        public bool CompareLocalToUpdateVersions(string strLocalVersion, string strUpdateVersion, out bool bNewerUpdateFound)
        {
            string strRoutine = "CompareLocalToUpdateVersions()";
            bool bSuccess = false;
            bNewerUpdateFound = false;
            try
            {
                string[] strLocalArray = strLocalVersion.Split(new char[] {'.'});
                string[] strUpdateArray = strUpdateVersion.Split(new char[] {'.'});

                if ((strLocalArray.Length == strUpdateArray.Length) && (strLocalArray.Length == 4))
                {
                    // The loop stops as soon as a newer part is seen, and the break stops it when
                    // the local part is larger, so lower-order parts never override a higher-order
                    // decision.
                    for (int i = 0; ((i < 4) && !bNewerUpdateFound); i++)
                    {
                        try
                        {
                            int iLocal = Convert.ToInt32(strLocalArray[i]);
                            int iUpdate = Convert.ToInt32(strUpdateArray[i]);
                            if (iLocal > iUpdate)
                            {
                                break;
                            }
                            else if (iLocal < iUpdate)
                            {
                                bNewerUpdateFound = true;
                            }
                            // equal versions just continue processing
                        }
                        catch (Exception)
                        {
                            // Assume there is a newer catalog if there are character values
                            bNewerUpdateFound = true;
                        }
                    }
                    // A true return with bNewerUpdateFound false means the versions are equal or
                    // the local one is newer.
                    bSuccess = true;
                }
                else
                {
                    m_logClass.LogError(string.Format("[{0:s}] - Versions not in the correct format... Local [{1:s}] Update [{2:s}]", strRoutine, strLocalVersion, strUpdateVersion));
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return bSuccess;
        }

        public bool IsNewerOrEqualVersion(string strVersion1, string strVersion2)
        {
            string strRoutine = "IsNewerOrEqualVersion()";
            bool bIsNewerOrEqualVersion = false;

            try
            {
                // Identical strings short-circuit to true without parsing, so even non-numeric
                // equal versions count as equal.
                if (strVersion1 != strVersion2)
                {
                    string[] strLocalArray = strVersion1.Split(new char[] { '.' });
                    string[] strUpdateArray = strVersion2.Split(new char[] { '.' });

                    if ((strLocalArray.Length == strUpdateArray.Length) && (strLocalArray.Length == 4))
                    {
                        // A part that fails to parse as an integer sets the result to true, which
                        // also ends the loop, so any text part makes the first version count as
                        // newer or equal.
                        for (int i = 0; ((i < 4) && !bIsNewerOrEqualVersion); i++)
                        {
                            try
                            {
                                int iLocal = Convert.ToInt32(strLocalArray[i]);
                                int iUpdate = Convert.ToInt32(strUpdateArray[i]);
                                if (iLocal > iUpdate)
                                {
                                    bIsNewerOrEqualVersion = true;
                                    break;
                                }
                                else if (iLocal < iUpdate)
                                {
                                    break;
                                }
                                // equal versions just continue processing
                            }
                            catch (Exception)
                            {
                                // Assume there is a newer catalog if there are character values
                                bIsNewerOrEqualVersion = true;
                            }
                        }
                    }
                }
                else
                {
                    bIsNewerOrEqualVersion = true;
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return bIsNewerOrEqualVersion;
        }

        /// <summary>
        /// Empties and disposes every table and then the DataSet itself, so that
        /// ReadCatalogFromFile can read a fresh schema into it. Errors at each level are swallowed
        /// so one stubborn table does not stop the rest. Only an exception outside the loop, such
        /// as the DataSet being null, is logged.
        /// </summary>
        public void ClearProductDataSet()
        {
            string strRoutine = "ClearProductDataSet()";
            m_logClass.LogRoutineIn(strRoutine);

            try
            {
                // The outer loop repeats the whole pass until the table collection is empty.
                while (m_dsProducts.Tables.Count > 0)
                {
                    try
                    {
                        // Remove the tables within the data set
                        foreach (DataTable dataTable in m_dsProducts.Tables)
                        {
                            try
                            {
                                // Remove any constraints within the tables.
                                while (dataTable.Constraints.Count > 0)
                                {
                                    try
                                    {
                                        // Parent relations are cleared before constraints because
                                        // ADO.NET refuses to remove a constraint that a relation
                                        // still depends on.
                                        dataTable.ParentRelations.Clear();
                                        dataTable.Constraints.Clear();
                                    }
                                    catch (Exception)
                                    {
                                        // continue processing
                                    }
                                }
                                dataTable.Clear();
                                dataTable.Dispose();
                            }
                            catch (Exception)
                            {
                                // Ignore this entry and continue
                            }
                        }
                        // The collection is cleared after the foreach over it has finished, since
                        // changing a collection while enumerating it would throw.
                        m_dsProducts.Tables.Clear();
                        m_dsProducts.Dispose();
                    }
                    catch (Exception)
                    {
                        // Just return and allow a new dataset to be created
                    }
                }
                // Clearing the cached view here forces the next SoftPaq lookup to rebuild it
                // against the newly loaded Softpaq table.
                dvSoftPaq = null;       // the SoftPaq view was on the cleared table
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }
        }

        /// <summary>
        /// Rebuilds the Id-sorted SoftPaq view from the current DataSet without any exception
        /// handling. It is meant to be called after a reload, and it throws if no catalog is
        /// loaded.
        /// </summary>
        public void Reload_ProductCatalogXML()
        {
            dvSoftPaq = new DataView(m_dsProducts.Tables["Softpaq"], "", "Id", DataViewRowState.CurrentRows);

        }

        /// <summary>
        /// Looks up one SoftPaq by id in the cached view and returns its DateReleased text. An
        /// unknown id gives an empty string, and so does a missing table, whose error is logged.
        /// </summary>
        public string GetReleaseDateFromId(string strSoftPaqId)
        {
            string strRoutine = "GetReleaseDateFromId()";
            string strReleaseDate = "";
            try
            {
                // Lazy creation: the view costs a sort of the whole table, so it is built once and
                // then shared by every SoftPaq getter until ClearProductDataSet resets it.
                if (dvSoftPaq == null)
                {
                    dvSoftPaq = new DataView(m_dsProducts.Tables["Softpaq"], "", "Id", DataViewRowState.CurrentRows);
                }

                // Find searches on the view's sort key, Id, and returns -1 when no row matches,
                // which is why each getter tests for a non-negative index.
                int iRowIndex = dvSoftPaq.Find(strSoftPaqId);
                if (iRowIndex >= 0)
                {
                    strReleaseDate = dvSoftPaq[iRowIndex]["DateReleased"].ToString();
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return strReleaseDate;
        }

        /// <summary>
        /// Same lookup pattern as the release date, returning the Colid column as text, or an empty
        /// string when the id is not found.
        /// </summary>
        public string GetSoftPaqColidFromId(string strSoftPaqId)
        {
            string strRoutine = "GetSoftPaqColidFromId()";
            string strColid = "";
            try
            {
                if (dvSoftPaq == null)
                {
                    dvSoftPaq = new DataView(m_dsProducts.Tables["Softpaq"], "", "Id", DataViewRowState.CurrentRows);
                }

                int iRowIndex = dvSoftPaq.Find(strSoftPaqId);
                if (iRowIndex >= 0)
                {
                    strColid = dvSoftPaq[iRowIndex]["Colid"].ToString();
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return strColid;
        }

        /// <summary>
        /// Same lookup pattern, returning the Name column as text. GetNameFromId further down
        /// reaches the same column through the full record reader instead.
        /// </summary>
        public string GetSoftPaqNameFromId(string strSoftPaqId)
        {
            string strRoutine = "GetSoftPaqNameFromId()";
            string strName = "";
            try
            {
                if (dvSoftPaq == null)
                {
                    dvSoftPaq = new DataView(m_dsProducts.Tables["Softpaq"], "", "Id", DataViewRowState.CurrentRows);
                }

                int iRowIndex = dvSoftPaq.Find(strSoftPaqId);
                if (iRowIndex >= 0)
                {
                    strName = dvSoftPaq[iRowIndex]["Name"].ToString();
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return strName;
        }

        public string GetSoftPaqUrlFromId(string strSoftPaqId)
        {
            string strRoutine = "GetSoftPaqUrlFromId()";
            string strURL = "";
            try
            {
                if (dvSoftPaq == null)
                {
                    dvSoftPaq = new DataView(m_dsProducts.Tables["Softpaq"], "", "Id", DataViewRowState.CurrentRows);
                }

                int iRowIndex = dvSoftPaq.Find(strSoftPaqId);
                if (iRowIndex >= 0)
                {
                    strURL = dvSoftPaq[iRowIndex]["Url"].ToString();
                    // The two conditions are exclusive, so at most one rewrite runs: when https is
                    // set the http branch is skipped and the https branch runs.
                    if ((m_bReplaceFtpWithHttp == true) && (m_bReplaceFtpWithHttps == false))
                    {
                        strURL = strURL.Replace(CatalogClass.constFtpString, CatalogClass.constHttpString);
                    }
                    if (m_bReplaceFtpWithHttps == true)
                    {
                        strURL = strURL.Replace(CatalogClass.constFtpString, CatalogClass.constHttpsString);
                    }

                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return strURL;
        }

        /// <summary>
        /// Returns the CvaFileUrl with the same ftp rewrite as the main Url.
        /// </summary>
        public string GetSoftPaqCvaFileUrlFromId(string strSoftPaqId)
        {
            string strRoutine = "GetSoftPaqCvaFileUrlFromId()";
            string strCvaFileURL = "";
            try
            {
                if (dvSoftPaq == null)
                {
                    dvSoftPaq = new DataView(m_dsProducts.Tables["Softpaq"], "", "Id", DataViewRowState.CurrentRows);
                }

                int iRowIndex = dvSoftPaq.Find(strSoftPaqId);
                // A stored value of "none", in any letter case, is treated as no URL and returned
                // as an empty string.
                if ((iRowIndex >= 0) && (string.Compare(dvSoftPaq[iRowIndex]["CvaFileUrl"].ToString(), "none", StringComparison.OrdinalIgnoreCase) != 0))
                {
                    strCvaFileURL = dvSoftPaq[iRowIndex]["CvaFileUrl"].ToString();
                    if ((m_bReplaceFtpWithHttp == true) && (m_bReplaceFtpWithHttps == false))
                    {
                        strCvaFileURL = strCvaFileURL.Replace(CatalogClass.constFtpString, CatalogClass.constHttpString);
                    }
                    if (m_bReplaceFtpWithHttps == true)
                    {
                        strCvaFileURL = strCvaFileURL.Replace(CatalogClass.constFtpString, CatalogClass.constHttpsString);
                    }
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return strCvaFileURL;
        }

        /// <summary>
        /// Same pattern for ReleaseNotesUrl, including the "none" check and the ftp rewrite.
        /// </summary>
        public string GetSoftPaqReleaseNotesUrlFromId(string strSoftPaqId)
        {
            string strRoutine = "GetSoftPaqReleaseNotesUrlFromId()";
            string strReleaseNotesURL = "";
            try
            {
                if (dvSoftPaq == null)
                {
                    dvSoftPaq = new DataView(m_dsProducts.Tables["Softpaq"], "", "Id", DataViewRowState.CurrentRows);
                }

                int iRowIndex = dvSoftPaq.Find(strSoftPaqId);
                if ((iRowIndex >= 0) && (string.Compare(dvSoftPaq[iRowIndex]["ReleaseNotesUrl"].ToString(), "none", StringComparison.OrdinalIgnoreCase) != 0))
                {
                    strReleaseNotesURL = dvSoftPaq[iRowIndex]["ReleaseNotesUrl"].ToString();
                    if ((m_bReplaceFtpWithHttp == true) && (m_bReplaceFtpWithHttps == false))
                    {
                        strReleaseNotesURL = strReleaseNotesURL.Replace(CatalogClass.constFtpString, CatalogClass.constHttpString);
                    }
                    if (m_bReplaceFtpWithHttps == true)
                    {
                        strReleaseNotesURL = strReleaseNotesURL.Replace(CatalogClass.constFtpString, CatalogClass.constHttpsString);
                    }
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return strReleaseNotesURL;
        }

        /// <summary>
        /// Reads the full record of one SoftPaq into the out parameters and returns true only if
        /// every field was read. Outs start at empty, -1, DateTime.MinValue or false, so an unknown
        /// id returns false with those defaults. A conversion failure part way, such as a null Size
        /// or DateReleased, also returns false, but with the fields read before it already filled.
        /// </summary>
        public bool GetSoftPaqRecordFromId(string strSoftPaqId, out string strName, out string strVersion,
                                            out string strPurpose, out string strCategory, out long iSize,
                                            out string strSupportedOS, out string strSupportedLanguages,
                                            out DateTime dtDateReleased, out bool bSSMCompliant, out bool bDPBCompliant,
                                            out string strUrl, out string SilentInstall)
        {
            string strRoutine = "GetSoftPaqRecordFromId()";
            bool bAllValuesSucceeded = false;

            strName = "";
            strVersion = "";
            strPurpose = "";
            strCategory = "";
            iSize = -1;
            strSupportedLanguages = "";
            strSupportedOS = "";
            dtDateReleased = DateTime.MinValue;
            bSSMCompliant = false;
            SilentInstall = "";
            bDPBCompliant = false;
            strUrl = "";

            try
            {
                if (dvSoftPaq == null)
                {
                    dvSoftPaq = new DataView(m_dsProducts.Tables["Softpaq"], "", "Id", DataViewRowState.CurrentRows);
                }

                int iRowIndex = dvSoftPaq.Find(strSoftPaqId);
                if (iRowIndex >= 0)
                {
                    strName = dvSoftPaq[iRowIndex]["Name"].ToString();
                    strVersion = dvSoftPaq[iRowIndex]["Version"].ToString();
                    strPurpose = dvSoftPaq[iRowIndex]["Purpose"].ToString();
                    strCategory = dvSoftPaq[iRowIndex]["Category"].ToString();
                    // Convert.ToInt64 and Convert.ToDateTime throw on a DBNull value, which sends
                    // the method to its catch with the later outs still at their defaults.
                    iSize = Convert.ToInt64(dvSoftPaq[iRowIndex]["Size"]);
                    strSupportedLanguages = dvSoftPaq[iRowIndex]["SupportedLanguages"].ToString();
                    strSupportedOS = dvSoftPaq[iRowIndex]["SupportedOS"].ToString();
                    dtDateReleased = Convert.ToDateTime(dvSoftPaq[iRowIndex]["DateReleased"]);
                    SilentInstall = dvSoftPaq[iRowIndex]["SilentInstall"].ToString();

                    // Added queries for following fields, but they could be blank for legacy catalogs
                    string strSsmCompliant = dvSoftPaq[iRowIndex]["SSMCompliant"].ToString();
                    // A blank field keeps the false default. Otherwise true, t, yes, y or 1, in
                    // any case, count as compliant, and every other text counts as false.
                    if (string.IsNullOrEmpty(strSsmCompliant) == false)
                    {
                        bSSMCompliant = string.Compare(strSsmCompliant, "true", StringComparison.OrdinalIgnoreCase) == 0 ||
                                       string.Compare(strSsmCompliant, "t", StringComparison.OrdinalIgnoreCase) == 0 ||
                                       string.Compare(strSsmCompliant, "yes", StringComparison.OrdinalIgnoreCase) == 0 ||
                                       string.Compare(strSsmCompliant, "y", StringComparison.OrdinalIgnoreCase) == 0 ||
                                       string.Compare(strSsmCompliant, "1", StringComparison.OrdinalIgnoreCase) == 0;
                    }

                    // Used to fake DPB being true for all driver softpaqs
                    if (m_bHasDpbCompliantField == true)
                    {
                        // With the debug flag set, the category text decides DPB compliance
                        // whether or not the schema has the column; for example the category
                        // "Driver - Audio" gives true.
                        if (m_bDebugSimulateDpbCompliance == true)
                        {
                            bDPBCompliant = strCategory.ToUpper().Contains("DRIVER");        // Checking for "Driver" to cover "Driver - x"
                        }
                        else
                        {
                            // catalog file supports DPB and will read it
                            string strDpbCompliant = dvSoftPaq[iRowIndex]["DPBCompliant"].ToString();
                            if (string.IsNullOrEmpty(strDpbCompliant) == false)
                            {
                                bDPBCompliant = string.Compare(strDpbCompliant, "true", StringComparison.OrdinalIgnoreCase) == 0 ||
                                                string.Compare(strDpbCompliant, "t", StringComparison.OrdinalIgnoreCase) == 0 ||
                                                string.Compare(strDpbCompliant, "yes", StringComparison.OrdinalIgnoreCase) == 0 ||
                                                string.Compare(strDpbCompliant, "y", StringComparison.OrdinalIgnoreCase) == 0 ||
                                                string.Compare(strDpbCompliant, "1", StringComparison.OrdinalIgnoreCase) == 0;
                            }
                        }
                    }
                    else
                    {
                        // catalog file does not support DPB
                        if (m_bDebugSimulateDpbCompliance == true)
                        {
                            // Without the schema field and without the debug flag, bDPBCompliant
                            // stays false.
                            bDPBCompliant = strCategory.ToUpper().Contains("DRIVER");        // Checking for "Driver" to cover "Driver - x"
                        }
                    }

                    // The Url goes through the same ftp rewrite as GetSoftPaqUrlFromId.
                    strUrl = dvSoftPaq[iRowIndex]["Url"].ToString();
                    if ((m_bReplaceFtpWithHttp == true) && (m_bReplaceFtpWithHttps == false))
                    {
                        strUrl = strUrl.Replace(CatalogClass.constFtpString, CatalogClass.constHttpString);
                    }
                    if (m_bReplaceFtpWithHttps == true)
                    {
                        strUrl = strUrl.Replace(CatalogClass.constFtpString, CatalogClass.constHttpsString);
                    }

                    bAllValuesSucceeded = true;
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return bAllValuesSucceeded;
        }

        // Routine assumes the catalog is a legacy catalog
        public string GetShortNameFromModelName(string strModelName)
        {
            // Finds a model by its exact Name in the ProductModel table and returns its ShortName,
            // or an empty string when no row matches. A fresh view sorted on Name is built on each
            // call.
            string strRoutine = "GetShortNameFromModelName()";
            string strShortName = "";
            try
            {
                DataView dvProductModel = new DataView(m_dsProducts.Tables["ProductModel"], "", "Name", DataViewRowState.CurrentRows);
                int iRowIndex = dvProductModel.Find(strModelName);
                if (iRowIndex >= 0)
                {
                    strShortName = dvProductModel[iRowIndex]["ShortName"].ToString();
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return strShortName;
        }

        // Routine uses legacy ProductModel_Id or new id depending on catalog type to match Model Short Name
        public string GetShortNameFromModelId(string strModelId)
        {
            // Returns the model ShortName for a model id. Split catalogs read it from the model
            // collection, which needs the model loaded first through LoadModelDetailDatabase;
            // legacy catalogs search ProductModel on ProductModel_Id.
            string strRoutine = "GetShortNameFromModelId()";
            string strShortName = "";
            try
            {
                if (m_bIsSplitCatalog == true)
                {
                    // A negative index means the model's details were never added, and the method
                    // then returns an empty string.
                    int iCollectionIndex = m_mdcModelDetailsCollection.GetIndexFromModelId(strModelId);
                    if (iCollectionIndex >= 0)
                    {
                        strShortName = m_mdcModelDetailsCollection.GetShortNameFromModelId(iCollectionIndex);
                    }
                }
                else
                {
                    DataView dvProductModel = new DataView(m_dsProducts.Tables["ProductModel"], "", "ProductModel_Id", DataViewRowState.CurrentRows);
                    int iRowIndex = dvProductModel.Find(strModelId);
                    if (iRowIndex >= 0)
                    {
                        strShortName = dvProductModel[iRowIndex]["ShortName"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return strShortName;
        }

        /// <summary>
        /// Returns a SoftPaq's size by reusing the full record reader. A found record with a
        /// negative size is raised to 0. When the record is not found or fails to read, the
        /// reader's -1 default is returned unchanged.
        /// </summary>
        public long GetSoftPaqSizeFromId(string strSoftPaqId)
        {
            string strRoutine = "GetSoftPaqSizeFromId()";
            long lSize = 0;
            try
            {
                string strName;
                string strVersion;
                string strPurpose;
                string strCategory;
                string strSupportedOS;
                string strSupportedLanguages;
                DateTime dtDateReleased;
                bool bSSMCompliant;
                bool bDPBCompliant;
                string strUrl;
                string SilentInstall;

                // lSize is passed as an out argument, so the reader always overwrites the 0 set
                // above, starting with -1.
                if (GetSoftPaqRecordFromId(strSoftPaqId, out strName, out strVersion, out strPurpose, out strCategory,
                                            out lSize, out strSupportedOS, out strSupportedLanguages,
                                            out dtDateReleased, out bSSMCompliant, out bDPBCompliant,
                                            out strUrl, out SilentInstall) == true)
                {
                    if (lSize < 0)
                    {
                        lSize = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return lSize;
        }

        /// <summary>
        /// Returns only the SSM flag from the full record; an unknown id or a failed read yields
        /// false.
        /// </summary>
        public bool GetSSMCompliantFromId(string strSoftPaqId)
        {
            string strRoutine = "GetSSMCompliantFromId()";
            bool bSSMCompliant = false;
            try
            {
                string strName;
                string strVersion;
                string strPurpose;
                string strCategory;
                long iSize;
                string strSupportedOS;
                string strSupportedLanguages;
                DateTime dtDateReleased;
                bool bDPBCompliant;
                string strUrl;
                string SilentInstall;

                GetSoftPaqRecordFromId(strSoftPaqId, out strName, out strVersion, out strPurpose, out strCategory,
                                            out iSize, out strSupportedOS, out strSupportedLanguages,
                                            out dtDateReleased, out bSSMCompliant, out bDPBCompliant,
                                            out strUrl, out SilentInstall);
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }
            return bSSMCompliant;
        }

        /// <summary>
        /// Returns only the category from the full record. When the id is not found, the reader's
        /// empty-string default is returned.
        /// </summary>
        public string GetCategoryFromId(string strSoftPaqId)
        {
            string strRoutine = "GetCategoryFromId()";
            string strCategory = "";
            try
            {
                string strName;
                string strVersion;
                string strPurpose;
                long iSize;
                string strSupportedOS;
                string strSupportedLanguages;
                DateTime dtDateReleased;
                bool bSSMCompliant = false;
                bool bDPBCompliant = false;
                string strUrl;
                string SilentInstall;

                GetSoftPaqRecordFromId(strSoftPaqId, out strName, out strVersion, out strPurpose, out strCategory,
                                            out iSize, out strSupportedOS, out strSupportedLanguages,
                                            out dtDateReleased, out bSSMCompliant, out bDPBCompliant,
                                            out strUrl, out SilentInstall);
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }
            return strCategory;
        }

        /// <summary>
        /// Returns only the name from the full record, or an empty string when the id is not found.
        /// </summary>
        public string GetNameFromId(string strSoftPaqId)
        {
            string strRoutine = "GetNameFromId()";
            string strName = "";
            string strVersion = "";
            string strPurpose = "";
            string strCategory = "";
            string strSupportedOS = "";
            string strSupportedLanguages = "";
            DateTime dtDateReleased = DateTime.MinValue;
            string strUrl = "";
            string SilentInstall = "";
            long iSize = -1;
            bool bSSMCompliant = false;
            bool bDPBCompliant = false;

            try
            {
                GetSoftPaqRecordFromId(strSoftPaqId, out strName, out strVersion, out strPurpose, out strCategory,
                                            out iSize, out strSupportedOS, out strSupportedLanguages,
                                            out dtDateReleased, out bSSMCompliant, out bDPBCompliant,
                                            out strUrl, out SilentInstall);
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }
            return strName;
        }

        /// <summary>
        /// When bFailSafe is true, inserts "/caps-softpaq" before the first "/softpaq/" segment of
        /// the URL and logs the result; otherwise it logs the URL and returns it unchanged.
        /// </summary>
        public string CalculateFailSafeFilename(string strFilename, bool bFailSafe)
        {
            string strRoutine = "CalculateFailSafeFilename()";
            string strNewFilename = strFilename;
            try
            {
                if (bFailSafe == true)
                {
                    // Insert caps-softpaq in between softpaq and sp#####.exe
                    if (strFilename.IndexOf("/caps-softpaq/") < 0)
                    {
                        string strBeforeSoftPaq = strFilename.Substring(0, strFilename.IndexOf("/softpaq/"));
                        string strFromSoftPaq = strFilename.Substring(strFilename.IndexOf("/softpaq/"));
                        strNewFilename = strBeforeSoftPaq + "/caps-softpaq" + strFromSoftPaq;
                        m_logClass.LogStatus(string.Format("FAILSAFE SoftPaq URL: [{0:s}]", strNewFilename));
                    }
                    else
                    {
                        // A URL that already holds "/caps-softpaq/" is not changed again, so
                        // repeated calls cannot stack the prefix.
                        m_logClass.LogWarning(string.Format("Failsafe location already attempted"));
                        m_logClass.LogStatus(string.Format("SoftPaq URL: [{0:s}]", strFilename));
                    }
                }
                else
                {
                    m_logClass.LogStatus(string.Format("SoftPaq URL: [{0:s}]", strFilename));
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            m_logClass.LogRoutineOut(strRoutine);
            return strNewFilename;
        }
        #endregion

        #region *** CatalogClass Private Methods ***
        /// <summary>
        /// Finds the ProductModel rows whose SystemID column contains strSystemID, ignoring case,
        /// and returns either a model id or the model Name as chosen by bReturnId. The id column is
        /// Id for split catalogs and ProductModel_Id for legacy ones. It returns an empty string
        /// when no SystemID matches.
        /// </summary>
        public string GetProductModelFromSystemID(string strSystemID, string strSystemModelName, bool bReturnId)
        {
            string strRoutine = "GetProductModelFromSystemID()";
            string strModelId = "";

            try
            {
                DataView dvProductModel = new DataView(m_dsProducts.Tables["ProductModel"], "", "SystemID", DataViewRowState.CurrentRows);
                // The loop walks the underlying table's rows in stored order, not the view's sort
                // order, so "first" and "last" below mean table order.
                foreach (DataRow dataRow in dvProductModel.Table.Rows)
                {
                    string strModelSystemID = dataRow["SystemID"].ToString();
                    if (string.IsNullOrEmpty(strModelSystemID) == false)
                    {
                        // Search Ids instead of names
                        if (strModelSystemID.IndexOf(strSystemID, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            string strShortName = dataRow["ShortName"].ToString();
                            // The first row whose SystemID matches is kept as a fallback, so a
                            // caller still gets an answer when no short name matches.
                            if (strModelId.Length == 0)     // Save first instance as a backup
                            {
                                strModelId = dataRow[bReturnId ? ((m_bIsSplitCatalog == true) ? "Id" : "ProductModel_Id") : "Name"].ToString();
                            }
                            // A row whose ShortName also appears inside strSystemModelName
                            // replaces the fallback. Every such row overwrites the last, so the
                            // last matching row in table order wins.
                            if (string.IsNullOrEmpty(strShortName) == false)
                            {
                                // Search for short name instead
                                if (strSystemModelName.IndexOf(strShortName, StringComparison.OrdinalIgnoreCase) >= 0)
                                {
                                    if (m_bIsSplitCatalog == true)
                                    {
                                        strModelId = dataRow[bReturnId ? "Id" : "Name"].ToString();
                                    }
                                    else
                                    {
                                        strModelId = dataRow[bReturnId ? "ProductModel_Id" : "Name"].ToString();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return strModelId;
        }

        /// <summary>
        /// Walks from a model Name to its family: it finds the model row, reads its
        /// ProductFamily_Id, then finds that family row and returns its id or Name. Either lookup
        /// missing gives an empty string.
        /// </summary>
        public string GetProductFamilyFromProductModel(string strProductModelName, bool bReturnId)
        {
            string strRoutine = "GetProductFamilyFromProductModel()";
            string strProductFamilyName = "";

            try
            {
                // Get the ProductFamilyid from the product model name
                string strProductFamilyId;
                int iRowIndex;
                DataView dvModels = new DataView(m_dsProducts.Tables["ProductModel"], "", "Name", DataViewRowState.CurrentRows);
                iRowIndex = dvModels.Find(strProductModelName);
                if (iRowIndex >= 0)
                {
                    // get the product family name from the productfamilyid found
                    strProductFamilyId = dvModels[iRowIndex]["ProductFamily_Id"].ToString();

                    // The family view is sorted on ProductFamily_Id so Find can match the id read
                    // from the model row.
                    DataView dvProductFamily = new DataView(m_dsProducts.Tables["ProductFamily"], "", "ProductFamily_Id", DataViewRowState.CurrentRows);
                    iRowIndex = dvProductFamily.Find(strProductFamilyId);
                    if (iRowIndex >= 0)
                    {
                        strProductFamilyName = dvProductFamily[iRowIndex][bReturnId ? "ProductFamily_Id" : "Name"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return strProductFamilyName;
        }

        /// <summary>
        /// Same two-step walk one level up: family Name, then ProductLine_Id, then the product line
        /// row's id or Name.
        /// </summary>
        public string GetProductLineFromProductFamily(string strProductFamilyName, bool bReturnId)
        {
            string strRoutine = "GetProductLineFromProductFamily()";
            string strProductLineName = "";

            try
            {
                // Get the ProductLineid from the product family name
                string strProductLineId;
                int iRowIndex;
                DataView dvProductFamily = new DataView(m_dsProducts.Tables["ProductFamily"], "", "Name", DataViewRowState.CurrentRows);
                iRowIndex = dvProductFamily.Find(strProductFamilyName);
                if (iRowIndex >= 0)
                {
                    // get the product line name from the productlineid found
                    strProductLineId = dvProductFamily[iRowIndex]["ProductLine_Id"].ToString();

                    DataView dvProductLine = new DataView(m_dsProducts.Tables["ProductLine"], "", "ProductLine_Id", DataViewRowState.CurrentRows);
                    iRowIndex = dvProductLine.Find(strProductLineId);
                    if (iRowIndex >= 0)
                    {
                        strProductLineName = dvProductLine[iRowIndex][bReturnId ? "ProductLine_Id" : "Name"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return strProductLineName;
        }

        /// <summary>
        /// Maps an exact MS operating-system name to the catalog OS, accepting it only if the given
        /// model supports that OS. It returns the OperatingSystem Id or Name, or an empty string.
        /// The first OperatingSystem row in table order that has the name and is present for the
        /// model wins.
        /// </summary>
        public string GetOSNameFromOSMSName(string strMSOSName, string strProductModelId, bool bReturnId)
        {
            string strRoutine = "GetOSNameFromOSMSName()";
            string strOSName = "";

            try
            {
                if (m_bIsSplitCatalog == true)
                {
                    DataView dvOperatingSystem = new DataView(m_dsProducts.Tables["OperatingSystem"], "", "MSName", DataViewRowState.CurrentRows);
                    // For split catalogs the per-model OS view comes from the collection, so the
                    // model must already have been added through LoadModelDetailDatabase.
                    DataView dvOS = m_mdcModelDetailsCollection.GetOSDataViewForProductModelId(strProductModelId);

                    foreach (DataRow dataRow in dvOperatingSystem.Table.Rows)
                    {
                        string strMSName = dataRow["MSName"].ToString();
                        if (strMSName == strMSOSName)
                        {
                            string strOSId = dataRow["Id"].ToString();
                            // The OperatingSystem Id is looked up on the model's OS view, which is
                            // sorted on Id for the legacy table, to check that this model carries
                            // the OS.
                            int iOSIndex = dvOS.Find(strOSId);
                            if (iOSIndex >= 0)
                            {
                                strOSName = dataRow[bReturnId == true ? "Id" : "Name"].ToString();
                                break;
                            }
                        }
                    }
                }
                else
                {
                    DataView dvOperatingSystem = new DataView(m_dsProducts.Tables["OperatingSystem"], "", "MSName", DataViewRowState.CurrentRows);
                    // Legacy catalogs filter the shared OS table to the model by placing
                    // strProductModelId directly into the filter expression, with no quotes around
                    // it.
                    DataView dvOS = new DataView(m_dsProducts.Tables["OS"], "ProductModel_Id = " + strProductModelId, "Id", DataViewRowState.CurrentRows);

                    foreach (DataRow dataRow in dvOperatingSystem.Table.Rows)
                    {
                        string strMSName = dataRow["MSName"].ToString();
                        if (strMSName == strMSOSName)
                        {
                            string strOSId = dataRow["Id"].ToString();
                            int iOSIndex = dvOS.Find(strOSId);
                            if (iOSIndex >= 0)
                            {
                                strOSName = dataRow[bReturnId == true ? "Id" : "Name"].ToString();
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return strOSName;
        }

        public string GetOSNameFromOSMSName(string strMSOSName, bool bReturnId)
        {
            string strRoutine = "GetOSNameFromOSMSName()";
            string strOSName = "";

            try
            {
                // VersionCompare returns 0 for an empty or malformed schema string, so such a
                // schema passes this check and the lookup is tried.
                if (VersionCompare(SchemaVersion, 1, 0, 0, 7) >= 0)
                {
                    DataView dvOperatingSystem = new DataView(m_dsProducts.Tables["OperatingSystem"], "", "MSName", DataViewRowState.CurrentRows);
                    int iOSIndex = dvOperatingSystem.Find(strMSOSName);
                    if (iOSIndex >= 0)
                    {
                        strOSName = dvOperatingSystem[iOSIndex][bReturnId == true ? "Id" : "Name"].ToString();
                    }
                }
                else
                {
                    m_logClass.LogWarning(string.Format("Schema version [{0:s}] does not support OS MS names", m_strSchemaVersion));
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return strOSName;
        }

        /// <summary>
        /// Turns an MS OS name into the model-specific OS_Id. First the OperatingSystem Id
        /// supported by the model is resolved, then that Id is looked up in the model's OS rows. It
        /// returns an empty string when either step fails.
        /// </summary>
        public string GetOSIdFromOSMSName(string strMSOSName, string strProductModelId)
        {
            string strRoutine = "GetOSIdFromOSMSName()";
            string strOSId = "";
            string strOSNativeId = "";
            try
            {
                strOSNativeId = GetOSNameFromOSMSName(strMSOSName, strProductModelId, true);

                // When the exact name finds nothing, names starting with WT32 or WT64 are retried
                // under fixed Windows 10 32-bit or 64-bit names, so the OS can still be resolved.
                if ((strOSNativeId.Length == 0) && (strMSOSName.StartsWith("WT32", StringComparison.OrdinalIgnoreCase) == true))
                {
                    // Version of Win10 that is sometimes returned from i
                    strOSNativeId = GetOSNameFromOSMSName("Microsoft Windows 10, 32-bit", strProductModelId, true);
                }
                if ((strOSNativeId.Length == 0) && (strMSOSName.StartsWith("WT64", StringComparison.OrdinalIgnoreCase) == true))
                {
                    // Version of Win10 that is sometimes returned from i
                    strOSNativeId = GetOSNameFromOSMSName("Microsoft Windows 10, 64-bit", strProductModelId, true);
                }

                // Split and legacy catalogs store the model's OS rows in different places, but
                // both are searched on the OperatingSystem Id found above and both return OS_Id.
                if (m_bIsSplitCatalog == true)
                {
                    DataView dvOS = m_mdcModelDetailsCollection.GetOSDataViewForProductModelId(strProductModelId);
                    int iRowIndex = dvOS.Find(strOSNativeId);
                    if (iRowIndex >= 0)
                    {
                        strOSId = dvOS[iRowIndex]["OS_Id"].ToString();
                    }
                }
                else
                {
                    DataView dvOS = new DataView(m_dsProducts.Tables["OS"], "ProductModel_Id = " + strProductModelId, "Id", DataViewRowState.CurrentRows);
                    int iRowIndex = dvOS.Find(strOSNativeId);
                    if (iRowIndex >= 0)
                    {
                        strOSId = dvOS[iRowIndex]["OS_Id"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return strOSId;
        }

        /// <summary>
        /// Returns every Language row whose LCID text matches exactly, as an array of Ids or Names.
        /// If none match and the LCID does not already start with "00", it retries once with its
        /// first two characters replaced by "00", for example "0809" becomes "0009". If nothing is
        /// found at all, it returns a one-element fixed English entry, so the result is never null.
        /// </summary>
        public string[] GetLangNameFromLCID(string strLCID, bool bReturnId)
        {
            string strRoutine = "GetLangNameFromLCID()";
            string[] strLangName = null;

            try
            {
                List<string> lsLanguages = new List<string>();
                DataView dvLanguages = new DataView(m_dsProducts.Tables["Language"]);
                // The rows are walked in table order and compared as exact strings, so "409" and
                // "0409" are different LCIDs here.
                foreach (DataRow dataRow in dvLanguages.Table.Rows)
                {
                    string strValue = dataRow["LCID"].ToString();
                    if (strValue == strLCID)
                    {
                        lsLanguages.Add(dataRow[bReturnId == true ? "Id" : "Name"].ToString());
                    }
                }

                if (lsLanguages.Count == 0)
                {
                    m_logClass.LogWarning(string.Format("LCID [{0:s}] not found in catalog", strLCID));
                    // The retried LCID starts with "00", so the recursive call cannot retry again
                    // and recursion stops at one extra level. An LCID shorter than two characters
                    // makes Substring throw, and the catch leads to the English fallback.
                    if (strLCID.Substring(0, 2) != "00")
                    {
                        strLCID = string.Format("00{0:s}", strLCID.Substring(2));
                        m_logClass.LogWarning(string.Format("Attempting modified LCID [{0:s}]", strLCID));
                        // The recursive call applies its own fallback, so when the retry also
                        // finds nothing the outer call receives the English entry.
                        strLangName = GetLangNameFromLCID(strLCID, bReturnId);
                    }
                }
                else
                {
                    strLangName = lsLanguages.ToArray();
                }

            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            // Try one more time using English hardcoded
            if (strLangName == null)
            {
                // Reached when nothing matched or an exception was caught. The fixed Name or Id
                // string is returned so callers always get one language to try.
                List<string> lsLanguages = new List<string>();
                if (bReturnId == false)
                {
                    lsLanguages.Add("English - International");
                }
                else
                {
                    lsLanguages.Add("13");
                }
                strLangName = lsLanguages.ToArray();
            }

            return strLangName;
        }

        /// <summary>
        /// Resolves an LCID to the model- and OS-specific Lang_Id. It takes each candidate language
        /// Id from GetLangNameFromLCID in order and returns the Lang_Id of the first one present
        /// for the given OS, or an empty string when none is.
        /// </summary>
        public string GetLangIdFromLCID(string strLCID, string strOSId, string strProductModelId)
        {
            string strRoutine = "GetLangIdFromLCID()";
            string strLangId = "";

            try
            {
                string[] strLangArray = GetLangNameFromLCID(strLCID, true);
                if (strLangArray != null)
                {
                    foreach (string strLangNativeId in strLangArray)
                    {
                        if (m_bIsSplitCatalog == true)
                        {
                            // For split catalogs the language view is fetched per candidate from
                            // the collection for this model and OS; the model must already have
                            // been added.
                            DataView dvLang = m_mdcModelDetailsCollection.GetLangDataViewForProductModelId(strProductModelId, strOSId);
                            int iRowIndex = dvLang.Find(strLangNativeId);
                            if (iRowIndex >= 0)
                            {
                                strLangId = dvLang[iRowIndex]["Lang_Id"].ToString();
                                break;  // We have found a match, so exit foreach loop
                            }
                        }
                        else
                        {
                            // Legacy catalogs filter the shared Lang table to the OS by placing
                            // strOSId directly into the filter expression, and sort on Id so Find
                            // can match the candidate id.
                            DataView dvLang = new DataView(m_dsProducts.Tables["Lang"], "OS_Id = " + strOSId, "Id", DataViewRowState.CurrentRows);
                            int iRowIndex = dvLang.Find(strLangNativeId);
                            if (iRowIndex >= 0)
                            {
                                strLangId = dvLang[iRowIndex]["Lang_Id"].ToString();
                                break;  // We have found a match, so exit foreach loop
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return strLangId;
        }

        // Returns OS name from OS id
        public string GetOperatingSystemName(string strOS_Id)
        {
            // Finds the OperatingSystem row by Id and returns its trimmed Name, or an empty string
            // when not found.
            string strRoutine = "GetOperatingSystemName()";
            string strOperatingSystemName = "";
            try
            {
                int iRowIndex;

                DataView dvOS = new DataView(m_dsProducts.Tables["OperatingSystem"], "", "Id", DataViewRowState.CurrentRows);
                iRowIndex = dvOS.Find(strOS_Id);
                if (iRowIndex >= 0)
                {
                    // get the operating system name from the OS id
                    strOperatingSystemName = dvOS[iRowIndex]["Name"].ToString().Trim();
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return strOperatingSystemName;
        }

        // Returns Language name from Language id
        public string GetLanguageName(string strLang_Id)
        {
            // Finds the Language row by Id and returns its trimmed Name, or an empty string when
            // not found.
            string strRoutine = "GetLanguageName()";
            string strLanguageName = "";
            try
            {
                DataView dvLanguage = new DataView(m_dsProducts.Tables["Language"], "", "Id", DataViewRowState.CurrentRows);
                int iRowIndex = dvLanguage.Find(strLang_Id);
                if (iRowIndex >= 0)
                {
                    // get the language name from the language id
                    strLanguageName = dvLanguage[iRowIndex]["Name"].ToString().Trim();
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return strLanguageName;
        }

        /// <summary>
        /// Finds the first OperatingSystem row whose MSName matches exactly, in the view's MSName
        /// order, and returns its SSMName column, or an empty string.
        /// </summary>
        public string GetSSMOSNameFromOSMSName(string strMSOSName)
        {
            string strRoutine = "GetSSMOSNameFromOSMSName()";
            string strOSName = "";

            try
            {
                DataView dvOperatingSystem = new DataView(m_dsProducts.Tables["OperatingSystem"], "", "MSName", DataViewRowState.CurrentRows);
                int iOSIndex = dvOperatingSystem.Find(strMSOSName);
                if (iOSIndex >= 0)
                {
                    strOSName = dvOperatingSystem[iOSIndex]["SSMName"].ToString();
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return strOSName;
        }
        /// <summary>
        /// Returns the OSBase of the OperatingSystem row whose Name contains the given text,
        /// comparing case-sensitively. When several rows match, the last one in table order wins;
        /// when none match, the result is empty. There is no try block, so if no catalog is loaded
        /// GetOSRows returns null and the foreach throws to the caller.
        /// </summary>
        public string GetOSBaseFromOSName(string os)
        {
            DataRowCollection rows = GetOSRows();
            string osbase = "";
            foreach (DataRow row in rows)
            {
                if (row["Name"].ToString().Contains(os))
                    osbase = row["OSBase"].ToString();
            }
            return osbase;
        }
        #endregion

        #region *** CatalogClass Routines used by Plugin For Windows ***
        /// <summary>
        /// Returns the live Rows collection of the OperatingSystem table, not a copy, or null when
        /// no catalog has been loaded or the table is missing.
        /// </summary>
        public DataRowCollection GetOSRows()
        {
            string strRoutine = "GetOSRows()";
            DataRowCollection drcReturnedRows = null;

            try
            {
                if (m_dsProducts != null)
                {
                    drcReturnedRows = m_dsProducts.Tables["OperatingSystem"].Rows;
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return drcReturnedRows;
        }

        /// <summary>
        /// Returns the live Language rows, or null when no catalog is loaded or the table is
        /// missing. Unlike its neighbours, it logs routine entry and exit.
        /// </summary>
        public DataRowCollection GetLanguageRows()
        {
            string strRoutine = "GetLanguageRows()";
            DataRowCollection drcReturnedRows = null;
            m_logClass.LogRoutineIn(strRoutine);

            try
            {
                if (m_dsProducts != null)
                {
                    drcReturnedRows = m_dsProducts.Tables["Language"].Rows;
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            m_logClass.LogRoutineOut(strRoutine);
            return drcReturnedRows;
        }

        /// <summary>
        /// Returns the live ProductLine rows, or null when no catalog is loaded.
        /// </summary>
        public DataRowCollection GetProductLineRows()
        {
            string strRoutine = "GetProductLineRows()";
            DataRowCollection drcReturnedRows = null;

            try
            {
                if (m_dsProducts != null)
                {
                    drcReturnedRows = m_dsProducts.Tables["ProductLine"].Rows;
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return drcReturnedRows;
        }

        /// <summary>
        /// Selects the families of one product line, sorted by Name. The id is placed in quotes in
        /// the filter, so it is compared as text against the ProductLine_Id column.
        /// </summary>
        public DataRow[] GetProductFamilyRowsUnderProductLine(string strProductLine_Id)
        {
            string strRoutine = "GetProductFamilyRowsUnderProductLine()";
            DataRow[] drcReturnedRows = null;

            try
            {
                if (m_dsProducts != null)
                {
                    drcReturnedRows = m_dsProducts.Tables["ProductFamily"].Select(string.Format("ProductLine_Id = '{0:s}'", strProductLine_Id), "Name ASC");
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return drcReturnedRows;
        }

        /// <summary>
        /// Selects the models of one family, sorted by Name, by comparing ProductFamily_Id with the
        /// quoted id.
        /// </summary>
        public DataRow[] GetProductModelRowsUnderProductFamily(string strProductFamily_Id)
        {
            string strRoutine = "GetProductModelRowsUnderProductFamily()";
            DataRow[] drcReturnedRows = null;

            try
            {
                if (m_dsProducts != null)
                {
                    drcReturnedRows = m_dsProducts.Tables["ProductModel"].Select(string.Format("ProductFamily_Id = '{0:s}'", strProductFamily_Id), "Name ASC");
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return drcReturnedRows;
        }

        /// <summary>
        /// Returns every ProductLine row with no DPB filter, the same rows as GetProductLineRows;
        /// only the families and models below are filtered.
        /// </summary>
        public DataRowCollection GetProductLineRowsForDPB()
        {
            string strRoutine = "GetProductFamilyRowsUnderProductLine()";
            DataRowCollection drcReturnedRows = null;

            try
            {
                if (m_dsProducts != null)
                {
                    drcReturnedRows = m_dsProducts.Tables["ProductLine"].Rows;
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return drcReturnedRows;
        }

        /// <summary>
        /// Like GetProductFamilyRowsUnderProductLine, but keeps only families whose DPBCompliant
        /// column equals 'true'.
        /// </summary>
        public DataRow[] GetProductFamilyRowsUnderProductLineForDPB(string strProductLine_Id)
        {
            string strRoutine = "GetProductFamilyRowsUnderProductLineForDPB()";
            DataRow[] drcReturnedRows = null;

            try
            {
                if (m_dsProducts != null)
                {
                    drcReturnedRows = m_dsProducts.Tables["ProductFamily"].Select(string.Format("ProductLine_Id = '{0:s}' And DPBCompliant = 'true'", strProductLine_Id), "Name ASC");
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return drcReturnedRows;
        }

        /// <summary>
        /// Like GetProductModelRowsUnderProductFamily, but keeps only models whose DPBCompliant
        /// column equals 'true'.
        /// </summary>
        public DataRow[] GetProductModelRowsUnderProductFamilyForDPB(string strProductFamily_Id)
        {
            string strRoutine = "GetProductModelRowsUnderProductFamilyForDPB()";
            DataRow[] drcReturnedRows = null;

            try
            {
                if (m_dsProducts != null)
                {
                    drcReturnedRows = m_dsProducts.Tables["ProductModel"].Select(string.Format("ProductFamily_Id = '{0:s}' And DPBCompliant = 'true'", strProductFamily_Id), "Name ASC");
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return drcReturnedRows;
        }

        /// <summary>
        /// Returns the Id of every SoftPaq row in ascending Id order, or an empty array when the
        /// table cannot be read. DataSet table lookup falls back to a case-insensitive match, so
        /// "SoftPaq" here finds the same table the cached view opens as "Softpaq".
        /// </summary>
        public string[] GetSoftPaqIds()
        {
            string strRoutine = "GetSoftPaqIds()";
            List<string> lsReturnedIds = new List<string>();

            try
            {
                foreach (DataRow dataRow in m_dsProducts.Tables["SoftPaq"].Select("", "Id ASC"))
                {
                    lsReturnedIds.Add(dataRow["Id"].ToString());
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return lsReturnedIds.ToArray();
        }

        /// <summary>
        /// Legacy-catalog overload keyed by model id: selects the model's OS rows, sorted by Id. On
        /// a split catalog it logs an error and returns null; the int-index overload serves that
        /// case.
        /// </summary>
        public DataRow[] GetOSRowsUnderProductModel(string strProductModel_Id)
        {
            string strRoutine = "GetOSRowsUnderProductModel()";
            DataRow[] drcReturnedRows = null;

            try
            {
                if (m_dsProducts != null)
                {
                    if (m_bIsSplitCatalog == true)
                    {
                        m_logClass.LogError(string.Format("[{0:s}] - Nonlegacy routine should have been called", strRoutine));
                    }
                    else
                    {
                        drcReturnedRows = m_dsProducts.Tables["OS"].Select(string.Format("ProductModel_Id = '{0:s}'", strProductModel_Id), "Id ASC");
                    }
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return drcReturnedRows;
        }

        /// <summary>
        /// Legacy overload: selects the Lang rows of one OS, sorted by Id. On a split catalog it
        /// logs an error and returns null.
        /// </summary>
        public DataRow[] GetLangRowsUnderOS(string strOS_Id)
        {
            string strRoutine = "GetLangRowsUnderOS()";
            DataRow[] drcReturnedRows = null;

            try
            {
                if (m_dsProducts != null)
                {
                    if (m_bIsSplitCatalog == true)
                    {
                        m_logClass.LogError(string.Format("[{0:s}] - Nonlegacy routine should have been called", strRoutine));
                    }
                    else
                    {
                        drcReturnedRows = m_dsProducts.Tables["Lang"].Select(string.Format("OS_Id = '{0:s}'", strOS_Id), "Id ASC");
                    }
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return drcReturnedRows;
        }

        /// <summary>
        /// Legacy overload: selects the SP rows of one language, sorted by Id. On a split catalog
        /// it logs an error and returns null.
        /// </summary>
        public DataRow[] GetSPRowsUnderLang(string strLang_Id, bool bShowLatestSoftPaqs)
        {
            string strRoutine = "GetSPRowsUnderLang()";
            DataRow[] drcReturnedRows = null;

            try
            {
                if (m_dsProducts != null)
                {
                    if (m_bIsSplitCatalog == true)
                    {
                        m_logClass.LogError(string.Format("[{0:s}] - Nonlegacy routine should have been called", strRoutine));
                    }
                    else
                    {
                        // With bShowLatestSoftPaqs the filter also drops rows whose S column is
                        // '1', and ISNULL keeps rows where S is null. For Lang_Id "5" the
                        // expression reads Lang_Id = '5' AND ISNULL(S, '0') <> '1'.
                        string strSelectTerms = string.Format("Lang_Id = '{0:s}'{1:s}", strLang_Id, bShowLatestSoftPaqs ? " AND ISNULL(S, '0') <> '1'" : "");
                        drcReturnedRows = m_dsProducts.Tables["SP"].Select(strSelectTerms, "Id ASC");
                    }
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return drcReturnedRows;
        }

        /// <summary>
        /// Split-catalog overload: reads the OS rows from the model collection at the index from
        /// GetIndexFromModelId. On a legacy catalog it logs an error and returns null.
        /// </summary>
        public DataRow[] GetOSRowsUnderProductModel(int iCollectionIndex)
        {
            string strRoutine = "GetOSRowsUnderProductModel()";
            DataRow[] drcReturnedRows = null;

            try
            {
                if (m_dsProducts != null)
                {
                    if (m_bIsSplitCatalog == true)
                    {
                        drcReturnedRows = m_mdcModelDetailsCollection.GetOSRowsUnderProductModel(iCollectionIndex);
                    }
                    else
                    {
                        m_logClass.LogError(string.Format("[{0:s}] - Legacy routine should have been called", strRoutine));
                    }
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return drcReturnedRows;
        }

        /// <summary>
        /// Split-catalog overload: reads the language rows for one OS of the model at the given
        /// collection index. On a legacy catalog it logs an error and returns null.
        /// </summary>
        public DataRow[] GetLangRowsUnderOS(int iCollectionIndex, string strOS_Id)
        {
            string strRoutine = "GetLangRowsUnderOS()";
            DataRow[] drcReturnedRows = null;

            try
            {
                if (m_dsProducts != null)
                {
                    if (m_bIsSplitCatalog == true)
                    {
                        drcReturnedRows = m_mdcModelDetailsCollection.GetLangRowsUnderOS(iCollectionIndex, strOS_Id);
                    }
                    else
                    {
                        m_logClass.LogError(string.Format("[{0:s}] - Legacy routine should have been called", strRoutine));
                    }
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return drcReturnedRows;
        }

        /// <summary>
        /// Split-catalog overload: reads the SP rows for one language from the model collection,
        /// passing the latest-only choice through. On a legacy catalog it logs an error and returns
        /// null.
        /// </summary>
        public DataRow[] GetSPRowsUnderLang(int iCollectionIndex, string strLang_Id, bool bShowLatestSoftPaqs)
        {
            string strRoutine = "GetSPRowsUnderLang()";
            DataRow[] drcReturnedRows = null;

            try
            {
                if (m_dsProducts != null)
                {
                    if (m_bIsSplitCatalog == true)
                    {
                        drcReturnedRows = m_mdcModelDetailsCollection.GetSPRowsUnderLang(iCollectionIndex, strLang_Id, bShowLatestSoftPaqs);
                    }
                    else
                    {
                        m_logClass.LogError(string.Format("[{0:s}] - Legacy routine should have been called", strRoutine));
                    }
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return drcReturnedRows;
        }

        /// <summary>
        /// Compares a four-part version string with the given parts and returns -1 when it is
        /// older, 0 when equal and 1 when newer. An empty string, or one without exactly four
        /// parts, also returns 0.
        /// </summary>
        private int VersionCompare(string strVersion, int iMajor, int iMinor, int iBuild, int iRevision)
        {
            string strRoutine = "VersionCompare()";
            int iReturned = 0;

            try
            {
                if (!string.IsNullOrEmpty(strVersion))
                {
                    string[] strSplits = strVersion.Split(new char[] { '.' });
                    if ((strSplits != null) && (strSplits.Length == 4))
                    {
                        int Major = ConvertStringToInt(strSplits[0].Trim());
                        int Minor = ConvertStringToInt(strSplits[1].Trim());
                        int Build = ConvertStringToInt(strSplits[2].Trim());
                        int Revision = ConvertStringToInt(strSplits[3].Trim());
                        // The else-if chain is a lexicographic test: a higher-order part decides
                        // before any lower one is considered, and anything neither equal nor older
                        // counts as newer.
                        if ((Major == iMajor) && (Minor == iMinor) && (Build == iBuild) && (Revision == iRevision))
                        {
                            iReturned = 0;      // Versions are equal
                        }
                        else if ((Major < iMajor) || ((Major == iMajor) && (Minor < iMinor)) ||
                                    ((Major == iMajor) && (Minor == iMinor) && (Build < iBuild)) ||
                                    ((Major == iMajor) && (Minor == iMinor) && (Build == iBuild) && (Revision < iRevision)))
                        {
                            iReturned = -1;     // First version is older that version being compared to
                        }
                        else
                        {
                            iReturned = 1;      // First version is newer that version being compared to
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return iReturned;
        }

        /// <summary>
        /// Parses the text as a hexadecimal number and returns -1, after logging the offending
        /// text, when parsing fails.
        /// </summary>
        private int ConvertStringToInt(string strNumber)
        {
            string strRoutine = "ConvertStringToInt()";
            int iNumber = -1;
            try
            {
                iNumber = Convert.ToInt32(strNumber, 16);
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
                m_logClass.LogException(string.Format("Offending number: [{0:s}]", strNumber));
            }

            return iNumber;
        }
        #endregion

        #region HPIA USE
        /// <summary>
        /// Selects HW rows whose HWID contains the given text anywhere, using LIKE with wildcards
        /// on both sides, sorted by HWID. It returns null when no catalog is loaded.
        /// </summary>
        public DataRow[] GetSoftPaqsFromHardwareId(string strHWID)
        {
            string strRoutine = "GetSoftPaqsFromHardwareId()";
            DataRow[] drcReturnedRows = null;

            try
            {
                if (m_dsProducts != null)
                {
                    string strSelectTerms = string.Format("HWID like '%{0:s}%'", strHWID);
                    drcReturnedRows = m_dsProducts.Tables["HW"].Select(strSelectTerms, "HWID ASC");
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return drcReturnedRows;
        }

        public DataRow[] GetHardwareIdsForSoftPaq(string strSoftPaqId)
        {
            string strRoutine = "GetHardwareIdsForSoftPaq()";
            DataRow[] drcReturnedRows = null;

            try
            {
                if (m_dsProducts != null)
                {
                    // Selects HW rows whose SP column equals the given SoftPaq id exactly, giving
                    // every hardware id linked to that SoftPaq.
                    string strSelectTerms = string.Format("SP = '{0:s}'", strSoftPaqId);
                    drcReturnedRows = m_dsProducts.Tables["HW"].Select(strSelectTerms, "SP ASC");
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
            }

            return drcReturnedRows;
        }
        #endregion
    }
}
