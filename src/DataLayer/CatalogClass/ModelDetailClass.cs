/*
 * Wraps one catalog XML file for a single product model. GetModelDetailVersions scans the raw text
 * for the ProductCatalog header line to learn its versions without a full load, while
 * ReadModelDetailFromFile loads the whole file into a DataSet. Once that load succeeds, the
 * version properties stop using the header-parsed fields and read the DataSet instead. The row and
 * view getters all query the OS, Lang and SP tables of that one shared DataSet, so until a load
 * has run they return null, empty results or logged failures. The methods log and swallow their
 * exceptions and report failure through return values; the properties do not catch.
 */
using System;
using System.IO;
using System.Data;
using IXVEVO.Libraries.TextLog;

namespace IXVEVO.Libraries.SDMCatalog
{
    public class ModelDetailClass
    {
        /// <summary>
        /// Holds the loaded catalog. It is null until ReadModelDetailFromFile first finds the file,
        /// and every table-backed getter reads from it.
        /// </summary>
        DataSet m_dsModel = null;
        LogClass m_logClass = null;
        /// <summary>
        /// Set only after a complete DataSet load and never cleared. It decides whether
        /// CatalogVersion and SchemaVersion read the DataSet or the header-parsed strings.
        /// </summary>
        private bool m_bCatalogLoaded = false;
        private string m_strCatalogVersion = "";
        private string m_strSchemaVersion = "";
        private string m_strModelDetailFilename = "";

        public string CatalogVersion
        {
            get
            {
                if (m_bCatalogLoaded)
                {
                    // Reads the first row of the ProductCatalog table, so the loaded file must
                    // contain that element. This value is trimmed; the header-parsed fallback is
                    // not.
                    return m_dsModel.Tables["ProductCatalog"].Rows[0]["CatalogVersion"].ToString().Trim();
                }
                else
                {
                    return m_strCatalogVersion;
                }
            }
        }

        public string SchemaVersion
        {
            get
            {
                if (m_bCatalogLoaded)
                {
                    return m_dsModel.Tables["ProductCatalog"].Rows[0]["SchemaVersion"].ToString().Trim();
                }
                else
                {
                    return m_strSchemaVersion;
                }
            }
        }

        public DateTime DateReleased
        {
            get
            {
                // Has no loaded check, so it expects ReadModelDetailFromFile to have succeeded.
                // Otherwise m_dsModel is null and the getter throws instead of logging.
                return Convert.ToDateTime(m_dsModel.Tables["ProductCatalog"].Rows[0]["DateReleased"]);
            }
        }

        public string ModelDetailFilename
        {
            get
            {
                return m_strModelDetailFilename;
            }
        }

        public ModelDetailClass(string strModelDetailFilename, LogClass logClass)
        {
            m_strModelDetailFilename = strModelDetailFilename;
            m_logClass = logClass;
        }

        // reads the catalog, schema and tool versions from the model detail file header
        public bool GetModelDetailVersions()
        {
            string strMethodName = "GetModelDetailVersions()";
            bool bRetVal = false;
            m_logClass.LogRoutineIn(strMethodName);

            // ----- load doc 
            string strCatalogVersion = "";
            string strSchemaVersion = "";
            string strToolVersion = "";
            StreamReader sr = null;

            try
            {
                // A missing file is not treated as an exception here: it is logged, the loop is
                // skipped and the defaults below apply, so the method returns false with versions
                // of 0.0.0.0.
                if (File.Exists(m_strModelDetailFilename))
                {
                    sr = new StreamReader(m_strModelDetailFilename);
                    string strLine;
                    // Stops reading at the first line that matched the header, because bRetVal
                    // turns true there; a file with no such line is read to the end.
                    while ((strLine = sr.ReadLine()) != null && !bRetVal)
                    {
                        if (strLine.IndexOf("<ProductCatalog CatalogVersion=") >= 0)
                        {
                            // Example: for a line containing CatalogVersion="1.2"
                            // SchemaVersion="3", the first Substring starts at CatalogVersion=".
                            // The second skips that 16-character prefix (the quote sits at index
                            // 15, plus one). The third cuts at the next quote, leaving 1.2.
                            strCatalogVersion = strLine.Substring(strLine.IndexOf("CatalogVersion=\""));
                            strCatalogVersion = strCatalogVersion.Substring("CatalogVersion=\"".IndexOf("\"") + 1);
                            strCatalogVersion = strCatalogVersion.Substring(0, strCatalogVersion.IndexOf('"'));
                            m_strCatalogVersion = strCatalogVersion;

                            // The same three steps run for each attribute, so all three must sit
                            // on the header line. If one is absent, IndexOf gives -1, Substring
                            // throws, and the catch logs it; the method then returns false,
                            // keeping any version already stored.
                            strSchemaVersion = strLine.Substring(strLine.IndexOf("SchemaVersion=\""));
                            strSchemaVersion = strSchemaVersion.Substring("SchemaVersion=\"".IndexOf("\"") + 1);
                            strSchemaVersion = strSchemaVersion.Substring(0, strSchemaVersion.IndexOf('"'));
                            m_strSchemaVersion = strSchemaVersion;

                            strToolVersion = strLine.Substring(strLine.IndexOf("ToolVersion=\""));
                            strToolVersion = strToolVersion.Substring("ToolVersion=\"".IndexOf("\"") + 1);
                            strToolVersion = strToolVersion.Substring(0, strToolVersion.IndexOf('"'));

                            bRetVal = true;
                        }
                    }
                }
                else
                {
                    m_logClass.LogError(String.Format("Product Catalog: [{0:s}] does not exist", m_strModelDetailFilename));
                    m_logClass.LogStatus(String.Format("Product Catalog will be downloaded"));
                }

                // A file without the header line, or a missing file, reaches here with an empty
                // catalog version.
                if (strCatalogVersion == "")
                {
                    m_strCatalogVersion = "0.0.0.0";
                    m_logClass.LogError(String.Format("No catalog version found, setting to {0:s}", m_strCatalogVersion));
                }

                // With no schema found, the schema falls back to the catalog version, which by
                // this point is either the parsed value or 0.0.0.0.
                if (strSchemaVersion == "")
                {
                    m_strSchemaVersion = m_strCatalogVersion;
                    m_logClass.LogError(String.Format("No schema version found, setting to {0:s}", m_strSchemaVersion));
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(String.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            // Closing after the try/catch releases the reader on both the success and the
            // exception path, because the catch never rethrows.
            if (sr != null)
            {
                sr.Close();
            }

            m_logClass.LogRoutineOut(strMethodName);
            return bRetVal;
        }

        public bool ReadModelDetailFromFile()
        {
            // Loads the whole file into m_dsModel in two passes, schema then data, and then sets
            // the loaded flag. It returns false when the file does not exist (without logging) or
            // when any step throws.
            string strMethodName = "ReadModelDetailFromFile()";

            bool bResult = false;

            try
            {
                if (File.Exists(m_strModelDetailFilename))
                {
                    // The first call creates the DataSet; later calls reuse it after emptying it
                    // through ClearModelDataSet.
                    if (null == m_dsModel)
                    {
                        m_dsModel = new DataSet();
                    }
                    else
                    {
                        // clean up the Dataset here
                        ClearModelDataSet();
                    }
                    m_dsModel.Clear();

                    m_logClass.LogStatus(string.Format("Loading catalog file schema: [{0:s}]", m_strModelDetailFilename));

                    // Building the tables and columns from the same file first gives the later
                    // ReadXml a defined structure to fill.
                    m_dsModel.ReadXmlSchema(m_strModelDetailFilename);

                    m_logClass.LogStatus(string.Format("Loading catalog file: [{0:s}]", m_strModelDetailFilename));

                    // BeginLoadData suspends notifications, index upkeep and constraint checks on
                    // each table during ReadXml. EndLoadData below turns them back on and can
                    // throw if the loaded rows break a constraint; that lands in the catch with
                    // the flag left unchanged.
                    foreach (DataTable oTable in m_dsModel.Tables)
                    {
                        oTable.BeginLoadData();
                    }

                    m_dsModel.ReadXml(m_strModelDetailFilename);

                    foreach (DataTable oTable in m_dsModel.Tables)
                    {
                        oTable.EndLoadData();
                    }

                    m_bCatalogLoaded = true;
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            return bResult;
        }

        // this procedure cleans up the model dataset
        public void ClearModelDataSet()
        {
            string strMethodName = "ClearModelDataSet()";

            // Expects m_dsModel to be non-null. A null DataSet throws at the Count check and is
            // only logged by the outer catch.
            m_logClass.LogRoutineIn(strMethodName);

            try
            {
                // Repeats the whole teardown while any table remains, so a failed Tables.Clear
                // gets another pass; every inner failure is swallowed silently.
                while (m_dsModel.Tables.Count > 0)
                {
                    try
                    {
                        foreach (DataTable oTable in m_dsModel.Tables)
                        {
                            try
                            {
                                // Relations where this table is the child are removed before its
                                // constraints, since a foreign-key constraint owned by a relation
                                // cannot be dropped while the relation exists. The pair is retried
                                // while any constraint is left.
                                while (oTable.Constraints.Count > 0)
                                {
                                    try
                                    {
                                        oTable.ParentRelations.Clear();
                                        oTable.Constraints.Clear();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }

                                // Rows are cleared first and then the table object is disposed,
                                // though it stays in Tables until the Clear below.
                                oTable.Clear();
                                oTable.Dispose();
                            }
                            catch (Exception)
                            {
                            }
                        }
                        m_dsModel.Tables.Clear();
                        m_dsModel.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }
        }

        /**************************************************************************
         * This method gets the ShortName from the ModelDetail given the ModelId
         **************************************************************************/
        public string GetShortNameFromModelId()
        {
            string strMethodName = "GetShortNameFromModelId()";

            string strResult = "";

            try
            {
                // Takes no id: it returns the ShortName of the first ProductModel row. Any
                // failure, such as no load, no table or no rows, is logged and gives an empty
                // string.
                strResult = m_dsModel.Tables["ProductModel"].Rows[0]["ShortName"].ToString();
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            return strResult;
        }


        /**************************************************************************
         * This method gets the OS Rows from the ModelDetail given the ModelId
         **************************************************************************/
        public DataRow[] GetOSRowsUnderProductModel()
        {
            string strMethodName = "GetOSRowsUnderProductModel()";

            DataRow[] drResult = null;

            try
            {
                if (m_dsModel != null)
                {
                    // Select with no filter returns every OS row. A missing OS table makes the
                    // indexer give null, and the resulting exception leaves the result null, the
                    // same as an unloaded DataSet.
                    drResult = m_dsModel.Tables["OS"].Select();
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            return drResult;
        }

        /**************************************************************************
         * This method gets the Lang Rows from the ModelDetail given the ModelId
         **************************************************************************/
        public DataRow[] GetLangRowsUnderOS(string strOS_Id)
        {
            string strMethodName = "GetLangRowsUnderOS()";

            DataRow[] drResult = null;

            try
            {
                if (m_dsModel != null)
                {
                    // The id is quoted and escaped, so a value such as a'b becomes the filter
                    // OS_Id = 'a''b'. Matches come back ordered by Id ascending, and no match
                    // gives an empty array rather than null.
                    drResult = m_dsModel.Tables["Lang"].Select(string.Format("OS_Id = '{0:s}'", EscapeFilterValue(strOS_Id)), "Id ASC");
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            return drResult;
        }

        public DataRow[] GetSPRowsUnderLang(string strLang_Id, bool bShowLatestSoftPaqs)
        {
            string strMethodName = "GetSoftPaqRows()";

            DataRow[] drResult = null;

            try
            {
                if (m_dsModel != null)
                {
                    // With bShowLatestSoftPaqs true and a Lang_Id of 7, the filter is Lang_Id =
                    // '7' AND ISNULL(S, '0') <> '1'. That drops rows whose S is '1' and keeps rows
                    // where S is null; with the flag false, only the language filter applies.
                    string strFilter = string.Format("Lang_Id = '{0:s}'{1:s}",
                                           EscapeFilterValue(strLang_Id),
                                           bShowLatestSoftPaqs ? " AND ISNULL(S, '0') <> '1'" : "");

                    drResult = m_dsModel.Tables["SP"].Select(strFilter,"Id ASC");
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            return drResult;
        }

        public DataView GetOSDataViewForProductModelId()
        {
            string strMethodName = "GetOSDataViewForProductModelId()";

            DataView dvOS = null;

            try
            {
                // An empty filter and an Id sort give a view of every current OS row. Unlike the
                // row getters there is no null check, so an unloaded DataSet throws, is logged,
                // and yields null.
                dvOS = new DataView(m_dsModel.Tables["OS"],"","Id",DataViewRowState.CurrentRows);
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            return dvOS;
        }

        public DataView GetLangDataViewForProductModelId(string strOSId)
        {
            string strMethodName = "GetLangDataViewForProductModelId()";

            DataView dvLang = null;

            try
            {
                // The id is appended as is, without quotes, so an id of 3 gives OS_Id = 3. An
                // empty id leaves an incomplete expression that throws and yields null.
                dvLang = new DataView(m_dsModel.Tables["Lang"], "OS_Id = " + strOSId, "Id", DataViewRowState.CurrentRows);
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            return dvLang;
        }

        // doubles single quotes so a value can be placed inside a quoted filter literal
        private static string EscapeFilterValue(string strValue)
        {
            // Null passes through as null, which string.Format then renders as an empty literal
            // between the quotes.
            return strValue == null ? null : strValue.Replace("'", "''");
        }

    }
}
