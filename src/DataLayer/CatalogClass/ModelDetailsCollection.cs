/*
 * Keeps several loaded catalogs side by side, one per product model id, and routes queries to the
 * right one. AddModelId loads the file named after the id from a directory into a
 * ModelDetailClass, appends it to a list, and records the id with its list position in a small
 * DataTable. GetIndexFromModelId reads that position back. Callers either pass the index from
 * GetIndexFromModelId to the index-based getters, or pass the id to the DataView getters, which do
 * the lookup themselves. The list and the link table must stay in step, and since nothing removes
 * entries, a stored index stays valid.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using IXVEVO.Libraries.TextLog;

namespace IXVEVO.Libraries.SDMCatalog
{
    public class ModelDetailsCollection
    {
        LogClass m_logClass = null;
        /// <summary>
        /// List positions are the indexes stored in the link table, so entries are only ever
        /// appended.
        /// </summary>
        private List<ModelDetailClass> m_listModels = new List<ModelDetailClass>();
        /// <summary>
        /// Replaced in the constructor, where CreateModelLinkTable builds the ModelLink table with
        /// its two columns.
        /// </summary>
        private DataTable m_dtModelLink = new DataTable();
        
        public ModelDetailsCollection(LogClass logClass)
        {
            m_logClass = logClass;
            CreateModelLinkTable();
        }

        // create the hash lookup table
        private void CreateModelLinkTable()
        {
            string strMethodName = "CreateModelLinkTable()";

            try
            {
                // The table gets no primary key or unique constraint, so ids stay unique only
                // because AddModelId checks before adding.
                m_dtModelLink = new DataTable("ModelLink");

                // create a table that will have a ModelId as the primary key, and an index as the other column
                DataColumn dcModelId = new DataColumn("ModelId", Type.GetType("System.String"));
                m_dtModelLink.Columns.Add(dcModelId);

                DataColumn dcIndex = new DataColumn("Index", Type.GetType("System.Int32"));
                m_dtModelLink.Columns.Add(dcIndex);
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }
        }

        // Add row
        private bool AddModelLinkTableRecord(string strModelId, int iIndex)
        {
            string strMethodName = "AddModelLinkTableRecord()";

            bool bResult = false;
            
            try
            {
                // Returns false after logging if the row cannot be built or added. The row is
                // added as current, so later DataView lookups see it at once.
                DataRow drRow = m_dtModelLink.NewRow();

                drRow["ModelId"] = strModelId;
                drRow["Index"]   = iIndex;

                m_dtModelLink.Rows.Add(drRow);

                bResult = true;
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            return bResult;
        }

        /******************************************************************
         * This method gets the Indedx to the ModelDetail from the ModelId
         * Returns -1 if the modelId is not known
         ******************************************************************/
        public int GetIndexFromModelId(string strProductModelId)
        {
            string strMethodName = "GetIndexFromModelId()";

            int iIndex = -1;

            try
            {
                int iRow = 0;
                // A fresh view sorted on ModelId is built on each call, which lets Find
                // binary-search the key; Find returns the row position in the view or -1. Example:
                // with rows A→0 and B→1, Find("B") returns view row 1, and its Index column gives
                // 1.
                DataView dvModelLink = new DataView(m_dtModelLink, "", "ModelId", DataViewRowState.CurrentRows);

                if ((iRow = dvModelLink.Find(strProductModelId)) >= 0)
                {
                    iIndex = Convert.ToInt32(dvModelLink[iRow]["Index"]);
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            return iIndex;
        }

        /****************************************************
         * This method adds a ModelDetail to the collection
         ****************************************************/
        public bool AddModelId(string strAppDirectory, string strProductModelId)
        {
            string strMethodName = "AddModelId()";

            bool bResult = false;

            m_logClass.LogRoutineIn(strMethodName);

            try
            {
                // Returns false without reloading when the id is already known, when its file is
                // missing, or when the load fails. A failed load adds nothing to either store.
                if (GetIndexFromModelId(strProductModelId) < 0)
                {
                    // Example: a directory of cat and an id of 123 give cat/123.xml, joined with
                    // the platform's separator.
                    string strFullFilename = Path.Combine(strAppDirectory, String.Format("{0:s}.xml", strProductModelId));

                    if (File.Exists(strFullFilename))
                    {
                        ModelDetailClass oModelDetailClass = new ModelDetailClass(strFullFilename, m_logClass);
                        if (oModelDetailClass.ReadModelDetailFromFile())
                        {
                            // The model is appended before the link row, so Count - 1 is its
                            // position: with two models already held, the new one gets index 2.
                            m_listModels.Add(oModelDetailClass);
                            AddModelLinkTableRecord(strProductModelId, m_listModels.Count - 1);
                            bResult = true;
                        }
                    }                    
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            m_logClass.LogRoutineOut(strMethodName);
            return bResult;
        }

        /**************************************************************************
         * This method gets the ShortName from the ModelDetail given the ModelId
         **************************************************************************/
        public string GetShortNameFromModelId(int iCollectionIndex)
        {
            string strMethodName = "GetShortNameFromModelId()";

            string strResult = "";

            try
            {
                // The range check turns an unknown id's -1 from GetIndexFromModelId, or any other
                // out-of-range index, into an empty string instead of an exception.
                if ((0 <= iCollectionIndex) && (iCollectionIndex < m_listModels.Count))
                {
                    strResult = m_listModels[iCollectionIndex].GetShortNameFromModelId();
                }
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
        public DataRow[] GetOSRowsUnderProductModel(int iCollectionIndex)
        {
            string strMethodName = "GetOSRowsUnderProductModel()";

            DataRow[] drResult = null;

            try
            {
                // Out-of-range indexes, including -1, return null. Otherwise the result is
                // whatever the model's own getter returns, which is also null when that catalog's
                // query failed.
                if ((iCollectionIndex >= 0) && iCollectionIndex < m_listModels.Count)
                {
                    drResult = m_listModels[iCollectionIndex].GetOSRowsUnderProductModel();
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
        public DataRow[] GetLangRowsUnderOS(int iCollectionIndex, string strOS_Id)
        {
            string strMethodName = "GetLangRowsUnderOS()";

            DataRow[] drResult = null;

            try
            {
                if ((iCollectionIndex >= 0) && iCollectionIndex < m_listModels.Count)
                {
                    // Passes the OS id straight through; quoting and escaping happen in
                    // ModelDetailClass.
                    drResult = m_listModels[iCollectionIndex].GetLangRowsUnderOS(strOS_Id);
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            return drResult;
        }

        public DataRow[] GetSPRowsUnderLang(int iCollectionIndex, string strLang_Id, bool bShowLatestSoftPaqs)
        {
            string strMethodName = "GetSPRowsUnderLang()";

            DataRow[] drResult = null;

            try
            {
                if ((iCollectionIndex >= 0) && iCollectionIndex < m_listModels.Count)
                {
                    // bShowLatestSoftPaqs is forwarded unchanged and decides whether rows flagged
                    // with S equal to '1' are left out.
                    drResult = m_listModels[iCollectionIndex].GetSPRowsUnderLang(strLang_Id, bShowLatestSoftPaqs);
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            return drResult;
        }

        public DataView GetOSDataViewForProductModelId(string strProductModelId)
        {
            string strMethodName = "GetOSDataViewForProductModelId()";

            DataView dvOS = null;

            try
            {
                // A null or empty id returns null without a lookup; an unknown id also returns
                // null because its index is negative.
                if (!string.IsNullOrEmpty(strProductModelId))
                {
                    int iIndex = 0;
                    if ((iIndex = GetIndexFromModelId(strProductModelId)) >= 0)
                    {
                        dvOS = m_listModels[iIndex].GetOSDataViewForProductModelId();
                    }
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            return dvOS;
        }

        public DataView GetLangDataViewForProductModelId(string strProductModelId, string strOSId)
        {
            string strMethodName = "GetLangDataViewForProductModelId()";

            DataView dvLang = null;

            try
            {
                if (!string.IsNullOrEmpty(strProductModelId))
                {
                    int iIndex = 0;
                    if ((iIndex = GetIndexFromModelId(strProductModelId)) >= 0)
                    {
                        // The OS id is forwarded raw, and ModelDetailClass places it unquoted in
                        // the view filter.
                        dvLang = m_listModels[iIndex].GetLangDataViewForProductModelId(strOSId);
                    }
                }
            }
            catch (Exception ex)
            {
                m_logClass.LogException(string.Format("[{0:s}] - {1:s}", strMethodName, ex.Message));
            }

            return dvLang;
        }

    }
}
