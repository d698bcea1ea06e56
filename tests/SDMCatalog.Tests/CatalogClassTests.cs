/*
 * Tests drive CatalogClass against two fixture layouts under the test binary's Data folder: a
 * single legacy catalog file, and a split layout where the model catalog is read first and each
 * model's detail file is then loaded by model id. xUnit builds a new instance for every test, so
 * each test gets its own LogClass writing to a fresh temp file, and log assertions see only lines
 * from that test's calls. LoadLegacyCatalog and LoadSplitCatalog hold the call order each layout
 * needs before any lookup. GetRecord and Column shorten the wide record lookup and row checks.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using IXVEVO.Libraries.SDMCatalog;
using IXVEVO.Libraries.TextLog;
using Xunit;

namespace IXVEVO.Libraries.SDMCatalog.Tests
{
    public class CatalogClassTests
    {
        /// <summary>
        /// Fixture paths are resolved from the test binary's directory, so the Data folder has to
        /// sit beside the built tests.
        /// </summary>
        private static readonly string s_strDataDirectory = Path.Combine(AppContext.BaseDirectory, "Data");
        /// <summary>
        /// Passing this file to the constructor keeps CatalogFilename on it, while passing the
        /// folder makes CatalogFilename the ProductCatalog/ModelCatalog.xml path, as
        /// FindsTheCatalogFile checks.
        /// </summary>
        private static readonly string s_strLegacyFilename = Path.Combine(s_strDataDirectory, "ProductCatalog.xml");
        /// <summary>
        /// A GUID name per instance keeps log files apart between tests, so Assert.Contains and the
        /// first-line and last-line checks on the log only see this test's entries.
        /// </summary>
        private readonly string m_strLogFilename = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".log");
        private readonly LogClass m_logClass;

        public CatalogClassTests()
        {
            m_logClass = new LogClass(m_strLogFilename);
        }

        /// <summary>
        /// A legacy catalog needs only the constructor and one read; the assert stops the calling
        /// test at once if ReadCatalogFromFile returns false, so later failures point at lookups
        /// and not at loading.
        /// </summary>
        private CatalogClass LoadLegacyCatalog()
        {
            CatalogClass catalogClass = new CatalogClass(s_strLegacyFilename, m_logClass);
            Assert.True(catalogClass.ReadCatalogFromFile());
            return catalogClass;
        }

        /// <summary>
        /// Order matters here: AdjustForSplitCatalog("") moves CatalogFilename to
        /// ModelCatalogFilename before the read, so ReadCatalogFromFile loads the model catalog,
        /// and only then is model 5001's detail file loaded; tests that read model 5001's data rely
        /// on this helper having done all three steps.
        /// </summary>
        private CatalogClass LoadSplitCatalog()
        {
            CatalogClass catalogClass = new CatalogClass(s_strDataDirectory, m_logClass);
            catalogClass.AdjustForSplitCatalog("");
            Assert.True(catalogClass.ReadCatalogFromFile());
            Assert.True(catalogClass.LoadModelDetailDatabase("5001"));
            return catalogClass;
        }

        /// <summary>
        /// Wraps GetSoftPaqRecordFromId and passes on its bool result, keeping only name, size, DPB
        /// flag and URL for the caller and dropping the other eight outputs.
        /// </summary>
        private static bool GetRecord(CatalogClass catalogClass, string strSoftPaqId, out string strName, out long lSize, out bool bDPBCompliant, out string strUrl)
        {
            string strVersion, strPurpose, strCategory, strSupportedOS, strSupportedLanguages, strSilentInstall;
            DateTime dtDateReleased;
            bool bSSMCompliant;
            return catalogClass.GetSoftPaqRecordFromId(strSoftPaqId, out strName, out strVersion, out strPurpose, out strCategory, out lSize,
                                                       out strSupportedOS, out strSupportedLanguages, out dtDateReleased, out bSSMCompliant,
                                                       out bDPBCompliant, out strUrl, out strSilentInstall);
        }

        /// <summary>
        /// Turns one column of each row into a string with ToString, in row order, so a whole
        /// result can be compared with a string array; a DBNull cell gives an empty string.
        /// </summary>
        private static string[] Column(DataRow[] drRows, string strColumn)
        {
            return drRows.Select(drRow => drRow[strColumn].ToString()).ToArray();
        }

        /// <summary>
        /// A catalog built from a folder starts on ModelCatalogFilename, while
        /// OriginalCatalogFilename names the legacy file in that same folder.
        /// </summary>
        [Fact]
        public void FindsTheCatalogFile()
        {
            CatalogClass catalogClass = new CatalogClass(s_strDataDirectory, m_logClass);
            Assert.Equal(Path.Combine(s_strDataDirectory, "ProductCatalog", "ModelCatalog.xml"), catalogClass.CatalogFilename);
            Assert.Equal(s_strLegacyFilename, catalogClass.OriginalCatalogFilename);

            // Overriding with a path that does not exist leaves CatalogFilename on
            // ModelCatalogFilename instead of that path, while overriding with the legacy file
            // takes it as given.
            catalogClass.OverrideCatalogFilename(Path.Combine(s_strDataDirectory, "Missing.xml"));
            Assert.Equal(catalogClass.ModelCatalogFilename, catalogClass.CatalogFilename);
            catalogClass.OverrideCatalogFilename(catalogClass.OriginalCatalogFilename);
            Assert.Equal(s_strLegacyFilename, catalogClass.CatalogFilename);
            catalogClass.AdjustForSplitCatalog("");
            Assert.Equal(catalogClass.ModelCatalogFilename, catalogClass.CatalogFilename);

            CatalogClass fileCatalogClass = new CatalogClass(s_strLegacyFilename, m_logClass);
            Assert.Equal(s_strLegacyFilename, fileCatalogClass.CatalogFilename);
            fileCatalogClass.AdjustForSplitCatalog("1.0.0.6");
            Assert.Equal(s_strLegacyFilename, fileCatalogClass.CatalogFilename);
            fileCatalogClass.AdjustForSplitCatalog("1.0.0.7");
            Assert.Equal(fileCatalogClass.ModelCatalogFilename, fileCatalogClass.CatalogFilename);
        }

        /// <summary>
        /// GetCatalogVersions fills CatalogVersion and SchemaVersion without a call to
        /// ReadCatalogFromFile first.
        /// </summary>
        [Fact]
        public void ReadsVersionsFromTheHeaderWithoutLoading()
        {
            CatalogClass catalogClass = new CatalogClass(s_strLegacyFilename, m_logClass);
            Assert.True(catalogClass.GetCatalogVersions());
            Assert.Equal("2.1.0.5", catalogClass.CatalogVersion);
            Assert.Equal("1.0.0.6", catalogClass.SchemaVersion);
        }

        [Fact]
        public void MissingCatalogGivesZeroVersionsAndLogsAnError()
        {
            CatalogClass catalogClass = new CatalogClass(Path.Combine(s_strDataDirectory, "NoSuchFolder"), m_logClass);
            Assert.False(catalogClass.GetCatalogVersions());
            Assert.Equal("0.0.0.0", catalogClass.CatalogVersion);
            Assert.Equal("0.0.0.0", catalogClass.SchemaVersion);
            Assert.False(catalogClass.ReadCatalogFromFile());
            Assert.Contains("[ERROR] Product Catalog: [" + catalogClass.CatalogFilename + "] does not exist", File.ReadAllText(m_strLogFilename));
        }

        [Fact]
        public void LoadsLegacyAndSplitCatalogs()
        {
            CatalogClass legacyCatalogClass = LoadLegacyCatalog();
            Assert.Equal("2.1.0.5", legacyCatalogClass.CatalogVersion);
            Assert.Equal("1.0.0.6", legacyCatalogClass.SchemaVersion);
            Assert.Equal(new DateTime(2026, 11, 2), legacyCatalogClass.DateReleased);
            Assert.True(legacyCatalogClass.IsLegacyCatalog);
            Assert.True(legacyCatalogClass.HasSsmCompliantField);
            Assert.False(legacyCatalogClass.HasDpbCompliantField);

            CatalogClass splitCatalogClass = LoadSplitCatalog();
            Assert.Equal("3.0.1.2", splitCatalogClass.CatalogVersion);
            Assert.False(splitCatalogClass.IsLegacyCatalog);
            Assert.True(splitCatalogClass.HasDpbCompliantField);
            Assert.True(splitCatalogClass.HasModelDpbCompliantField);
        }

        [Fact]
        public void LoadingAgainReplacesTheData()
        {
            CatalogClass catalogClass = LoadSplitCatalog();
            Assert.Equal("Intel Graphics Driver", catalogClass.GetSoftPaqNameFromId("sp90001"));

            // After a split load, overriding with the legacy file and reading again serves the
            // legacy records.
            catalogClass.OverrideCatalogFilename(s_strLegacyFilename);
            Assert.True(catalogClass.ReadCatalogFromFile());
            Assert.Equal("BIOS Configuration Utility", catalogClass.GetSoftPaqNameFromId("sp80003"));
            // After Reload_ProductCatalogXML the legacy state holds, and the split-only sp90001
            // gives "", so no rows from the earlier split load survive the second read.
            catalogClass.Reload_ProductCatalogXML();
            Assert.True(catalogClass.IsLegacyCatalog);
            Assert.Equal("2.1.0.5", catalogClass.CatalogVersion);
            Assert.Equal(new string[] { "sp80001", "sp80002", "sp80003" }, catalogClass.GetSoftPaqIds());
            Assert.Equal("", catalogClass.GetSoftPaqNameFromId("sp90001"));
            Assert.Equal("BIOS Configuration Utility", catalogClass.GetSoftPaqNameFromId("sp80003"));
        }

        /// <summary>
        /// The call returns true whenever both strings are accepted; the out flag is true only when
        /// the second version is newer than the first.
        /// </summary>
        [Fact]
        public void ComparesVersions()
        {
            CatalogClass catalogClass = new CatalogClass(s_strDataDirectory, m_logClass);
            bool bNewerUpdateFound;
            Assert.True(catalogClass.CompareLocalToUpdateVersions("2.1.0.5", "2.1.1.0", out bNewerUpdateFound));
            Assert.True(bNewerUpdateFound);
            Assert.True(catalogClass.CompareLocalToUpdateVersions("2.1.0.5", "2.0.9.9", out bNewerUpdateFound));
            Assert.False(bNewerUpdateFound);
            Assert.True(catalogClass.CompareLocalToUpdateVersions("2.1.0.5", "2.1.0.5", out bNewerUpdateFound));
            Assert.False(bNewerUpdateFound);
            // A fourth part that is not a number still counts as four parts: the call succeeds and
            // the update is reported as newer.
            Assert.True(catalogClass.CompareLocalToUpdateVersions("2.1.0.5", "2.1.0.beta", out bNewerUpdateFound));
            Assert.True(bNewerUpdateFound);

            Assert.True(catalogClass.IsNewerOrEqualVersion("1.0.0.10", "1.0.0.9"));
            Assert.True(catalogClass.IsNewerOrEqualVersion("1.0.0.7", "1.0.0.7"));
            Assert.False(catalogClass.IsNewerOrEqualVersion("1.0.0.6", "1.0.0.7"));
        }

        /// <summary>
        /// A three-part version makes the call return false with the flag left false and logs an
        /// ERROR; IsNewerOrEqualVersion also answers false for three parts.
        /// </summary>
        [Fact]
        public void VersionsNotInFourPartsAreAnError()
        {
            CatalogClass catalogClass = new CatalogClass(s_strDataDirectory, m_logClass);
            bool bNewerUpdateFound;
            Assert.False(catalogClass.CompareLocalToUpdateVersions("2.1.0", "2.1.0.6", out bNewerUpdateFound));
            Assert.False(bNewerUpdateFound);
            Assert.Contains("[ERROR] [CompareLocalToUpdateVersions()] - Versions not in the correct format", File.ReadAllText(m_strLogFilename));
            Assert.False(catalogClass.IsNewerOrEqualVersion("2.1.1", "2.1.0.6"));
        }

        /// <summary>
        /// The full lookup and the single-field getters read the same record; GetReleaseDateFromId
        /// gives the date as a dashed year-month-day string, and GetSoftPaqSizeFromId a number.
        /// </summary>
        [Fact]
        public void GivesSoftPaqDetailsById()
        {
            CatalogClass catalogClass = LoadLegacyCatalog();
            string strName, strVersion, strPurpose, strCategory, strSupportedOS, strSupportedLanguages, strUrl, strSilentInstall;
            long lSize;
            DateTime dtDateReleased;
            bool bSSMCompliant, bDPBCompliant;
            Assert.True(catalogClass.GetSoftPaqRecordFromId("sp80002", out strName, out strVersion, out strPurpose, out strCategory, out lSize,
                                                            out strSupportedOS, out strSupportedLanguages, out dtDateReleased, out bSSMCompliant,
                                                            out bDPBCompliant, out strUrl, out strSilentInstall));
            Assert.Equal("Realtek Audio Driver", strName);
            Assert.Equal("6.0.1.2", strVersion);
            Assert.Equal("Critical", strPurpose);
            Assert.Equal(2048, lSize);
            Assert.Equal("W10_64", strSupportedOS);
            Assert.Equal(new DateTime(2026, 3, 9), dtDateReleased);
            Assert.Equal("sp80002.exe -s", strSilentInstall);

            Assert.Equal("Realtek Audio Driver", catalogClass.GetSoftPaqNameFromId("sp80002"));
            Assert.Equal("BIOS Configuration Utility", catalogClass.GetNameFromId("sp80003"));
            Assert.Equal("2026-03-09", catalogClass.GetReleaseDateFromId("sp80002"));
            Assert.Equal("43", catalogClass.GetSoftPaqColidFromId("sp80002"));
            Assert.Equal(4096, catalogClass.GetSoftPaqSizeFromId("sp80003"));
            Assert.Equal("Driver - Audio", catalogClass.GetCategoryFromId("sp80001"));
            Assert.Equal(new string[] { "sp80001", "sp80002", "sp80003" }, catalogClass.GetSoftPaqIds());
        }

        /// <summary>
        /// An unknown id makes the full lookup return false with an empty name, and the string
        /// getters give "" rather than null.
        /// </summary>
        [Fact]
        public void UnknownSoftPaqIdGivesNothing()
        {
            CatalogClass catalogClass = LoadLegacyCatalog();
            string strName, strUrl;
            long lSize;
            bool bDPBCompliant;
            Assert.False(GetRecord(catalogClass, "sp99999", out strName, out lSize, out bDPBCompliant, out strUrl));
            Assert.Equal("", strName);
            Assert.Equal("", catalogClass.GetSoftPaqUrlFromId("sp99999"));
            Assert.Equal("", catalogClass.GetCategoryFromId("sp99999"));
        }

        /// <summary>
        /// The SSM flag is read from both layouts, true for sp80001 and sp80003 and false for
        /// sp80002 in the legacy fixture.
        /// </summary>
        [Fact]
        public void SsmCompliantAcceptsTheTrueWords()
        {
            CatalogClass legacyCatalogClass = LoadLegacyCatalog();
            Assert.True(legacyCatalogClass.GetSSMCompliantFromId("sp80001"));
            Assert.False(legacyCatalogClass.GetSSMCompliantFromId("sp80002"));
            Assert.True(legacyCatalogClass.GetSSMCompliantFromId("sp80003"));

            CatalogClass splitCatalogClass = LoadSplitCatalog();
            Assert.True(splitCatalogClass.GetSSMCompliantFromId("sp90001"));
            Assert.False(splitCatalogClass.GetSSMCompliantFromId("sp90003"));
        }

        /// <summary>
        /// A record without a CVA or release notes entry gives "" from that getter: sp80002 has no
        /// CVA and sp80001 no release notes URL.
        /// </summary>
        [Fact]
        public void GivesDownloadAddressesOverHttp()
        {
            CatalogClass catalogClass = LoadLegacyCatalog();
            Assert.Equal("http://ftp.example.com/pub/softpaq/sp80001-80500/sp80001.exe", catalogClass.GetSoftPaqUrlFromId("sp80001"));
            Assert.Equal("http://ftp.example.com/pub/softpaq/sp80001-80500/sp80001.cva", catalogClass.GetSoftPaqCvaFileUrlFromId("sp80001"));
            Assert.Equal("", catalogClass.GetSoftPaqReleaseNotesUrlFromId("sp80001"));
            Assert.Equal("", catalogClass.GetSoftPaqCvaFileUrlFromId("sp80002"));
            Assert.Equal("http://ftp.example.com/pub/softpaq/sp80001-80500/sp80002.html", catalogClass.GetSoftPaqReleaseNotesUrlFromId("sp80002"));
        }

        /// <summary>
        /// With ReplaceFtpWithHttps set, only the scheme turns from http to https; host and path
        /// stay as stored, for the full lookup and for each URL getter checked here.
        /// </summary>
        [Fact]
        public void ReplacesFtpWithHttpsWhenAsked()
        {
            CatalogClass catalogClass = LoadLegacyCatalog();
            catalogClass.ReplaceFtpWithHttps = true;
            string strName, strUrl;
            long lSize;
            bool bDPBCompliant;
            Assert.True(GetRecord(catalogClass, "sp80001", out strName, out lSize, out bDPBCompliant, out strUrl));
            Assert.Equal("https://ftp.example.com/pub/softpaq/sp80001-80500/sp80001.exe", strUrl);
            Assert.Equal(strUrl, catalogClass.GetSoftPaqUrlFromId("sp80001"));
            Assert.Equal("https://ftp.example.com/pub/softpaq/sp80001-80500/sp80001.cva", catalogClass.GetSoftPaqCvaFileUrlFromId("sp80001"));
            Assert.Equal("https://ftp.example.com/pub/softpaq/sp80001-80500/sp80002.html", catalogClass.GetSoftPaqReleaseNotesUrlFromId("sp80002"));
        }

        /// <summary>
        /// With true, "caps-softpaq/" is inserted after the "pub/" segment, and feeding the result
        /// back returns it unchanged, so the insert happens once; with false the URL comes back as
        /// given.
        /// </summary>
        [Fact]
        public void FailSafeFilenameInsertsCapsSoftPaqOnce()
        {
            CatalogClass catalogClass = new CatalogClass(s_strDataDirectory, m_logClass);
            string strUrl = "http://ftp.example.com/pub/softpaq/sp80001-80500/sp80001.exe";
            string strFailSafeUrl = catalogClass.CalculateFailSafeFilename(strUrl, true);
            Assert.Equal("http://ftp.example.com/pub/caps-softpaq/softpaq/sp80001-80500/sp80001.exe", strFailSafeUrl);
            Assert.Equal(strFailSafeUrl, catalogClass.CalculateFailSafeFilename(strFailSafeUrl, true));
            Assert.Equal(strUrl, catalogClass.CalculateFailSafeFilename(strUrl, false));
        }

        /// <summary>
        /// In the split catalog sp90002 is DPB compliant and sp90001 is not; the DPB browse chain
        /// passes each parent's ProductLine_Id or ProductFamily_Id value down, ending at model
        /// 5001.
        /// </summary>
        [Fact]
        public void ReadsDpbComplianceFromTheCatalog()
        {
            CatalogClass catalogClass = LoadSplitCatalog();
            string strName, strUrl;
            long lSize;
            bool bDPBCompliant;
            Assert.True(GetRecord(catalogClass, "sp90002", out strName, out lSize, out bDPBCompliant, out strUrl));
            Assert.True(bDPBCompliant);
            Assert.True(GetRecord(catalogClass, "sp90001", out strName, out lSize, out bDPBCompliant, out strUrl));
            Assert.False(bDPBCompliant);

            DataRowCollection drcProductLines = catalogClass.GetProductLineRowsForDPB();
            Assert.Equal(1, drcProductLines.Count);
            DataRow[] drFamilies = catalogClass.GetProductFamilyRowsUnderProductLineForDPB(drcProductLines[0]["ProductLine_Id"].ToString());
            Assert.Equal(new string[] { "EliteBook" }, Column(drFamilies, "Name"));
            DataRow[] drModels = catalogClass.GetProductModelRowsUnderProductFamilyForDPB(drFamilies[0]["ProductFamily_Id"].ToString());
            Assert.Equal(new string[] { "5001" }, Column(drModels, "Id"));
        }

        /// <summary>
        /// The legacy catalog has no DPB field, so sp80001 starts false. With
        /// DebugSimulateDpbCompliance on, sp80001, category "Driver - Audio", turns true, while
        /// sp80003 stays false; the split catalog follows the same split for sp90001 and sp90003.
        /// </summary>
        [Fact]
        public void SimulatedDpbComplianceMarksDriverCategories()
        {
            string strName, strUrl;
            long lSize;
            bool bDPBCompliant;
            CatalogClass legacyCatalogClass = LoadLegacyCatalog();
            Assert.True(GetRecord(legacyCatalogClass, "sp80001", out strName, out lSize, out bDPBCompliant, out strUrl));
            Assert.False(bDPBCompliant);
            legacyCatalogClass.DebugSimulateDpbCompliance = true;
            Assert.True(GetRecord(legacyCatalogClass, "sp80001", out strName, out lSize, out bDPBCompliant, out strUrl));
            Assert.True(bDPBCompliant);
            Assert.True(GetRecord(legacyCatalogClass, "sp80003", out strName, out lSize, out bDPBCompliant, out strUrl));
            Assert.False(bDPBCompliant);

            CatalogClass splitCatalogClass = LoadSplitCatalog();
            splitCatalogClass.DebugSimulateDpbCompliance = true;
            Assert.True(GetRecord(splitCatalogClass, "sp90001", out strName, out lSize, out bDPBCompliant, out strUrl));
            Assert.True(bDPBCompliant);
            Assert.True(GetRecord(splitCatalogClass, "sp90003", out strName, out lSize, out bDPBCompliant, out strUrl));
            Assert.False(bDPBCompliant);
        }

        /// <summary>
        /// The boolean argument picks an id over a name: system id "807C" gives model id "0".
        /// System id "8079" gives the name of model "1" when the passed name matches it, and model
        /// "0" when the name matches neither, whose id is "0". Family and line are found by name
        /// from the model upward.
        /// </summary>
        [Fact]
        public void IdentifiesTheModel()
        {
            CatalogClass catalogClass = LoadLegacyCatalog();
            Assert.Equal("840 G3", catalogClass.GetShortNameFromModelName("EliteBook 840 G3 Notebook PC"));
            Assert.Equal("850 G3", catalogClass.GetShortNameFromModelId("1"));
            Assert.Equal("0", catalogClass.GetProductModelFromSystemID("807C", "HP EliteBook 840 G3 Notebook PC", true));
            Assert.Equal("EliteBook 850 G3 Notebook PC", catalogClass.GetProductModelFromSystemID("8079", "HP EliteBook 850 G3", false));
            Assert.Equal("EliteBook 840 G3 Notebook PC", catalogClass.GetProductModelFromSystemID("8079", "HP Laptop", false));
            Assert.Equal("0", catalogClass.GetProductModelFromSystemID("8079", "HP Laptop", true));
            Assert.Equal("EliteBook", catalogClass.GetProductFamilyFromProductModel("EliteBook 850 G3 Notebook PC", false));
            Assert.Equal("Notebooks", catalogClass.GetProductLineFromProductFamily("EliteBook", false));

            // In the split catalog model 5003 has no short name and gives "", and system id "880D"
            // resolves to 5002 from the model catalog even though 5002's detail file fails to load
            // in BrowsesASplitCatalog.
            CatalogClass splitCatalogClass = LoadSplitCatalog();
            Assert.Equal("840 G8", splitCatalogClass.GetShortNameFromModelId("5001"));
            Assert.Equal("", splitCatalogClass.GetShortNameFromModelId("5003"));
            Assert.Equal("5002", splitCatalogClass.GetProductModelFromSystemID("880D", "HP EliteBook 850 G8 Notebook PC", true));
        }

        [Fact]
        public void MapsTheRunningOSOnALegacyCatalog()
        {
            CatalogClass catalogClass = LoadLegacyCatalog();
            Assert.Equal("Windows 11", catalogClass.GetOSNameFromOSMSName("Microsoft Windows 11, 64-bit", "0", false));
            Assert.Equal("", catalogClass.GetOSNameFromOSMSName("Microsoft Windows 11, 64-bit", "1", false));
            Assert.Equal("1", catalogClass.GetOSIdFromOSMSName("Microsoft Windows 11, 64-bit", "0"));
            Assert.Equal("0", catalogClass.GetOSIdFromOSMSName("WT64_2004", "0"));
            Assert.Equal("", catalogClass.GetOSNameFromOSMSName("Microsoft Windows 11, 64-bit", false));
            Assert.Contains("[WARNING] Schema version [1.0.0.6] does not support OS MS names", File.ReadAllText(m_strLogFilename));

            Assert.Equal("Windows 11", catalogClass.GetOperatingSystemName("2"));
            Assert.Equal("W10_64", catalogClass.GetSSMOSNameFromOSMSName("Microsoft Windows 10, 64-bit"));
            Assert.Equal("WIN11", catalogClass.GetOSBaseFromOSName("Windows 11"));
            Assert.Equal(2, catalogClass.GetOSRows().Count);
        }

        /// <summary>
        /// On the split catalog the overload without a model id works, and with true returns the id
        /// "2" instead of the name.
        /// </summary>
        [Fact]
        public void MapsTheRunningOSOnASplitCatalog()
        {
            CatalogClass catalogClass = LoadSplitCatalog();
            Assert.Equal("Windows 11", catalogClass.GetOSNameFromOSMSName("Microsoft Windows 11, 64-bit", "5001", false));
            Assert.Equal("2", catalogClass.GetOSNameFromOSMSName("Microsoft Windows 11, 64-bit", true));
            Assert.Equal("0", catalogClass.GetOSIdFromOSMSName("WT64_2004", "5001"));
        }

        /// <summary>
        /// "0c07" has no direct match, so a WARNING logs a retry with "0007", which finds the
        /// German entry. "0411" maps to "English - International", and with true the id "13" comes
        /// back instead of names.
        /// </summary>
        [Fact]
        public void MapsTheLanguage()
        {
            CatalogClass catalogClass = LoadLegacyCatalog();
            Assert.Equal(new string[] { "English - US" }, catalogClass.GetLangNameFromLCID("0409", false));
            Assert.Equal(new string[] { "German" }, catalogClass.GetLangNameFromLCID("0c07", false));
            Assert.Contains("[WARNING] Attempting modified LCID [0007]", File.ReadAllText(m_strLogFilename));
            Assert.Equal(new string[] { "English - International" }, catalogClass.GetLangNameFromLCID("0411", false));
            Assert.Equal(new string[] { "13" }, catalogClass.GetLangNameFromLCID("0411", true));
            Assert.Equal("1", catalogClass.GetLangIdFromLCID("0c07", "0", "0"));
            Assert.Equal("German", catalogClass.GetLanguageName("7"));
            Assert.Equal(3, catalogClass.GetLanguageRows().Count);

            CatalogClass splitCatalogClass = LoadSplitCatalog();
            Assert.Equal("0", splitCatalogClass.GetLangIdFromLCID("0409", "0", "5001"));
            Assert.Equal("2", splitCatalogClass.GetLangIdFromLCID("0411", "1", "5001"));
        }

        /// <summary>
        /// Each browse step is keyed by the parent's relation column (ProductLine_Id,
        /// ProductFamily_Id, ProductModel_Id, OS_Id, Lang_Id), not by its "Id" column. The boolean
        /// on GetSPRowsUnderLang narrows sp80001 and sp80002 to sp80002.
        /// </summary>
        [Fact]
        public void BrowsesALegacyCatalog()
        {
            CatalogClass catalogClass = LoadLegacyCatalog();
            DataRowCollection drcProductLines = catalogClass.GetProductLineRows();
            Assert.Equal(1, drcProductLines.Count);
            DataRow[] drFamilies = catalogClass.GetProductFamilyRowsUnderProductLine(drcProductLines[0]["ProductLine_Id"].ToString());
            Assert.Equal(new string[] { "EliteBook" }, Column(drFamilies, "Name"));
            DataRow[] drModels = catalogClass.GetProductModelRowsUnderProductFamily(drFamilies[0]["ProductFamily_Id"].ToString());
            Assert.Equal(new string[] { "840 G3", "850 G3" }, Column(drModels, "ShortName"));
            DataRow[] drOSRows = catalogClass.GetOSRowsUnderProductModel(drModels[0]["ProductModel_Id"].ToString());
            Assert.Equal(new string[] { "1", "2" }, Column(drOSRows, "Id"));
            DataRow[] drLangRows = catalogClass.GetLangRowsUnderOS(drOSRows[0]["OS_Id"].ToString());
            Assert.Equal(new string[] { "1", "7" }, Column(drLangRows, "Id"));
            Assert.Equal(new string[] { "sp80001", "sp80002" }, Column(catalogClass.GetSPRowsUnderLang(drLangRows[0]["Lang_Id"].ToString(), false), "Id"));
            Assert.Equal(new string[] { "sp80002" }, Column(catalogClass.GetSPRowsUnderLang(drLangRows[0]["Lang_Id"].ToString(), true), "Id"));
        }

        /// <summary>
        /// Split browsing goes through the collection index from GetIndexFromModelId; 5001 sits at
        /// 0, and loading it a second time still returns true.
        /// </summary>
        [Fact]
        public void BrowsesASplitCatalog()
        {
            CatalogClass catalogClass = LoadSplitCatalog();
            Assert.True(catalogClass.LoadModelDetailDatabase("5001"));
            int iCollectionIndex = catalogClass.GetIndexFromModelId("5001");
            Assert.Equal(0, iCollectionIndex);
            DataRow[] drOSRows = catalogClass.GetOSRowsUnderProductModel(iCollectionIndex);
            Assert.Equal(new string[] { "1", "2" }, Column(drOSRows, "Id"));
            DataRow[] drLangRows = catalogClass.GetLangRowsUnderOS(iCollectionIndex, drOSRows[1]["OS_Id"].ToString());
            Assert.Equal(new string[] { "1", "13" }, Column(drLangRows, "Id"));
            Assert.Equal(new string[] { "sp90001", "sp90002" }, Column(catalogClass.GetSPRowsUnderLang(iCollectionIndex, drLangRows[0]["Lang_Id"].ToString(), false), "Id"));
            Assert.Equal(new string[] { "sp90002" }, Column(catalogClass.GetSPRowsUnderLang(iCollectionIndex, drLangRows[0]["Lang_Id"].ToString(), true), "Id"));

            // A model whose detail file fails to load gets index -1, and passing -1 to the browse
            // methods returns null.
            Assert.False(catalogClass.LoadModelDetailDatabase("5002"));
            Assert.Equal(-1, catalogClass.GetIndexFromModelId("5002"));
            Assert.Null(catalogClass.GetOSRowsUnderProductModel(-1));
        }

        /// <summary>
        /// The string-id overloads serve only the legacy catalog and the index overloads only the
        /// split one; calling the wrong kind returns null and logs an ERROR naming the routine
        /// expected.
        /// </summary>
        [Fact]
        public void LegacyAndSplitRoutinesRefuseTheOtherCatalog()
        {
            CatalogClass splitCatalogClass = LoadSplitCatalog();
            Assert.Null(splitCatalogClass.GetOSRowsUnderProductModel("0"));
            Assert.Null(splitCatalogClass.GetLangRowsUnderOS("0"));
            Assert.Null(splitCatalogClass.GetSPRowsUnderLang("0", true));
            Assert.Contains("[ERROR] [GetSPRowsUnderLang()] - Nonlegacy routine should have been called", File.ReadAllText(m_strLogFilename));

            CatalogClass legacyCatalogClass = LoadLegacyCatalog();
            // On a legacy catalog LoadModelDetailDatabase returns true yet adds nothing, so the
            // index stays -1.
            Assert.True(legacyCatalogClass.LoadModelDetailDatabase("100"));
            Assert.Equal(-1, legacyCatalogClass.GetIndexFromModelId("100"));
            Assert.Null(legacyCatalogClass.GetOSRowsUnderProductModel(0));
            Assert.Null(legacyCatalogClass.GetLangRowsUnderOS(0, "0"));
            Assert.Null(legacyCatalogClass.GetSPRowsUnderLang(0, "0", true));
            Assert.Contains("[ERROR] [GetSPRowsUnderLang()] - Legacy routine should have been called", File.ReadAllText(m_strLogFilename));
        }

        /// <summary>
        /// The hardware lookup returns one row for each matching hardware id entry, so sp80002
        /// appears twice in the "SP" column for VEN_10EC. A record with no hardware ids gives an
        /// empty array, not null.
        /// </summary>
        [Fact]
        public void LooksUpHardwareIds()
        {
            CatalogClass catalogClass = LoadLegacyCatalog();
            Assert.Equal(new string[] { "sp80002", "sp80002" }, Column(catalogClass.GetSoftPaqsFromHardwareId("VEN_10EC"), "SP"));
            Assert.Single(catalogClass.GetSoftPaqsFromHardwareId("DEV_0295"));
            Assert.Equal(2, catalogClass.GetHardwareIdsForSoftPaq("sp80002").Length);
            Assert.Empty(catalogClass.GetHardwareIdsForSoftPaq("sp80001"));
        }

        /// <summary>
        /// Each line is a millisecond timestamp, the bracketed entry type, then the message.
        /// ReadCatalogFromFile logs ROUTINE IN first and ROUTINE OUT last, so in a fresh log they
        /// are its first and last lines.
        /// </summary>
        [Fact]
        public void CatalogCallsWriteTheirLinesToTheLogFile()
        {
            LoadLegacyCatalog();
            string[] strLines = File.ReadAllLines(m_strLogFilename);
            Assert.Matches(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}\.\d{3} \[ROUTINE IN\] ReadCatalogFromFile\(\)$", strLines[0]);
            Assert.Contains(strLines, strLine => strLine.EndsWith("[STATUS] Loading catalog file: [" + s_strLegacyFilename + "]"));
            Assert.EndsWith("[ROUTINE OUT] ReadCatalogFromFile()", strLines[strLines.Length - 1]);
        }

        /// <summary>
        /// File.AppendAllText does not create folders and throws when the folder does not exist.
        /// LogClass swallows that, so the read still succeeds and no folder is created.
        /// </summary>
        [Fact]
        public void LogThatCannotBeWrittenDoesNotStopTheCatalog()
        {
            LogClass logClass = new LogClass(Path.Combine(s_strDataDirectory, "NoSuchFolder", "Catalog.log"));
            CatalogClass catalogClass = new CatalogClass(s_strLegacyFilename, logClass);
            Assert.True(catalogClass.ReadCatalogFromFile());
            Assert.False(Directory.Exists(Path.Combine(s_strDataDirectory, "NoSuchFolder")));
        }
    }
}
