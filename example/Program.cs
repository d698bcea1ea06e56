/*
 * Main takes the catalog location and log path from its arguments and builds a CatalogClass that
 * shares one LogClass. Only when GetCatalogVersions and then ReadCatalogFromFile both return true
 * does it walk product lines, families and models, passing each model row to PrintProductModel.
 * PrintProductModel chooses between the legacy calls, keyed by row ids alone, and the split calls,
 * which also need a collection index obtained after the model's detail database loads. The exit
 * code is 0 only when the whole walk finishes without an exception.
 */
using System;
using System.Data;
using System.IO;
using IXVEVO.Libraries.SDMCatalog;
using IXVEVO.Libraries.TextLog;

namespace IXVEVO.Examples.CatalogExample
{
    // Reads a product catalog and prints its versions and its tree down to each latest SoftPaq
    // Usage: CatalogExample [catalog folder, or a legacy ProductCatalog.xml] [log file]
    public class Program
    {
        public static int Main(string[] args)
        {
            string strRoutine = "Main()";
            // Without a first argument the catalog is looked for in a "catalog" folder beside the
            // executable, not in the working directory.
            string strCatalogDirectory = (args.Length > 0) ? args[0] : Path.Combine(AppContext.BaseDirectory, "catalog");
            // GetFullPath resolves the relative default against the current working directory, so
            // the path printed at the end is absolute.
            string strLogFilename = Path.GetFullPath((args.Length > 1) ? args[1] : "CatalogExample.log");
            LogClass logClass = new LogClass(strLogFilename);
            // Starts as failure and becomes 0 only after every model has been printed.
            int iExitCode = 1;

            try
            {
                CatalogClass catalogClass = new CatalogClass(strCatalogDirectory, logClass);
                catalogClass.OverrideCatalogFilename(catalogClass.OriginalCatalogFilename);
                catalogClass.AdjustForSplitCatalog("");

                // The && short-circuits, so ReadCatalogFromFile runs only when GetCatalogVersions
                // returned true, and either false leads to the else branch.
                if ((catalogClass.GetCatalogVersions() == true) && (catalogClass.ReadCatalogFromFile() == true))
                {
                    Console.WriteLine("Catalog version {0:s}, schema version {1:s}, released {2:yyyy-MM-dd}",
                                      catalogClass.CatalogVersion, catalogClass.SchemaVersion, catalogClass.DateReleased);

                    foreach (DataRow drProductLine in catalogClass.GetProductLineRows())
                    {
                        Console.WriteLine("{0}", drProductLine["Name"]);
                        // Each level's children are fetched with the parent's id column, such as
                        // ProductLine_Id, not its Name.
                        foreach (DataRow drProductFamily in catalogClass.GetProductFamilyRowsUnderProductLine(drProductLine["ProductLine_Id"].ToString()))
                        {
                            Console.WriteLine("  {0}", drProductFamily["Name"]);
                            foreach (DataRow drProductModel in catalogClass.GetProductModelRowsUnderProductFamily(drProductFamily["ProductFamily_Id"].ToString()))
                            {
                                Console.WriteLine("    {0}", drProductModel["Name"]);
                                PrintProductModel(catalogClass, drProductModel);
                            }
                        }
                    }
                    iExitCode = 0;
                }
                else
                {
                    Console.WriteLine("The catalog could not be read from [{0:s}]", strCatalogDirectory);
                }
            }
            catch (Exception ex)
            {
                // An exception anywhere in the walk, including inside PrintProductModel, skips
                // setting the exit code to 0, so Main returns 1 after logging the message tagged
                // with the routine name.
                logClass.LogException(string.Format("[{0:s}] - {1:s}", strRoutine, ex.Message));
                Console.WriteLine("The catalog could not be read: {0:s}", ex.Message);
            }

            // Printed on every path so the log can be found after a failure too.
            Console.WriteLine("Log: [{0:s}]", strLogFilename);
            return iExitCode;
        }

        // Walks one model's OS > language > latest SoftPaqs, through the legacy or the split calls
        private static void PrintProductModel(CatalogClass catalogClass, DataRow drProductModel)
        {
            // -1 remains only on the legacy path, which never uses it, because the split calls run
            // only after LoadModelDetailDatabase returned true.
            int iCollectionIndex = -1;
            DataRow[] drOSRows = null;

            // The legacy path keys the model by its ProductModel_Id column, while the split path
            // uses its Id column.
            if (catalogClass.IsLegacyCatalog == true)
            {
                drOSRows = catalogClass.GetOSRowsUnderProductModel(drProductModel["ProductModel_Id"].ToString());
            }
            else if (catalogClass.LoadModelDetailDatabase(drProductModel["Id"].ToString()) == true)
            {
                iCollectionIndex = catalogClass.GetIndexFromModelId(drProductModel["Id"].ToString());
                drOSRows = catalogClass.GetOSRowsUnderProductModel(iCollectionIndex);
            }

            // drOSRows is null when LoadModelDetailDatabase returned false, so this model is
            // reported and skipped and the walk continues.
            if (drOSRows == null)
            {
                Console.WriteLine("      (no model details)");
                return;
            }

            foreach (DataRow drOS in drOSRows)
            {
                // The display name is looked up by the row's Id column, but child rows are found
                // by its OS_Id column.
                Console.WriteLine("      {0:s}", catalogClass.GetOperatingSystemName(drOS["Id"].ToString()));
                string strOS_Id = drOS["OS_Id"].ToString();
                // The legacy overloads take only the parent key, and the split overloads also take
                // the loaded model's collection index.
                DataRow[] drLangRows = (catalogClass.IsLegacyCatalog == true) ? catalogClass.GetLangRowsUnderOS(strOS_Id) : catalogClass.GetLangRowsUnderOS(iCollectionIndex, strOS_Id);

                foreach (DataRow drLang in drLangRows)
                {
                    Console.WriteLine("        {0:s}", catalogClass.GetLanguageName(drLang["Id"].ToString()));
                    string strLang_Id = drLang["Lang_Id"].ToString();
                    DataRow[] drSPRows = (catalogClass.IsLegacyCatalog == true) ? catalogClass.GetSPRowsUnderLang(strLang_Id, true) : catalogClass.GetSPRowsUnderLang(iCollectionIndex, strLang_Id, true);

                    foreach (DataRow drSP in drSPRows)
                    {
                        string strName, strVersion, strPurpose, strCategory, strSupportedOS, strSupportedLanguages, strUrl, strSilentInstall;
                        long lSize;
                        DateTime dtDateReleased;
                        bool bSSMCompliant, bDPBCompliant;

                        // When GetSoftPaqRecordFromId returns false the SoftPaq is skipped without
                        // output, and of the returned fields only the name, version and URL are
                        // printed.
                        if (catalogClass.GetSoftPaqRecordFromId(drSP["Id"].ToString(), out strName, out strVersion, out strPurpose, out strCategory, out lSize,
                                                                out strSupportedOS, out strSupportedLanguages, out dtDateReleased, out bSSMCompliant,
                                                                out bDPBCompliant, out strUrl, out strSilentInstall) == true)
                        {
                            // {0,-8} left-aligns the id in an eight-character column.
                            Console.WriteLine("          {0,-8} {1:s} {2:s}  {3:s}", drSP["Id"], strName, strVersion, strUrl);
                        }
                    }
                }
            }
        }
    }
}
