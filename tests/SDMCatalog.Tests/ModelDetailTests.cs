/*
 * Tests ModelDetailClass, which reads one model's detail file, and ModelDetailsCollection, which
 * loads such files by model id from the ProductCatalog folder and indexes them. A single file's
 * versions can be read without loading it, and then rows are browsed from OS down to language and
 * records.
 */
using System;
using System.Data;
using System.IO;
using IXVEVO.Libraries.SDMCatalog;
using IXVEVO.Libraries.TextLog;
using Xunit;

namespace IXVEVO.Libraries.SDMCatalog.Tests
{
    public class ModelDetailTests
    {
        /// <summary>
        /// Detail files are named by model id, as 5001.xml; no 5002.xml is expected here.
        /// </summary>
        private static readonly string s_strModelDirectory = Path.Combine(AppContext.BaseDirectory, "Data", "ProductCatalog");
        private readonly LogClass m_logClass = new LogClass(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".log"));

        [Fact]
        public void ReadsOneModelDetailFile()
        {
            ModelDetailClass modelDetailClass = new ModelDetailClass(Path.Combine(s_strModelDirectory, "5001.xml"), m_logClass);
            Assert.True(modelDetailClass.GetModelDetailVersions());
            Assert.Equal("3.0.1.2", modelDetailClass.CatalogVersion);
            Assert.Equal("1.0.0.9", modelDetailClass.SchemaVersion);

            Assert.True(modelDetailClass.ReadModelDetailFromFile());
            Assert.Equal(new DateTime(2026, 12, 1), modelDetailClass.DateReleased);
            Assert.Equal("840 G8", modelDetailClass.GetShortNameFromModelId());
            Assert.Equal(2, modelDetailClass.GetOSRowsUnderProductModel().Length);
            Assert.Equal(2, modelDetailClass.GetLangRowsUnderOS("1").Length);
            Assert.Equal(2, modelDetailClass.GetSPRowsUnderLang("1", false).Length);
            Assert.Single(modelDetailClass.GetSPRowsUnderLang("1", true));
        }

        /// <summary>
        /// The id is matched as a literal value, so quotes and filter text inside it must find no
        /// rows; null or an empty array both pass.
        /// </summary>
        [Fact]
        public void QuoteInTheIdDoesNotWidenTheFilter()
        {
            ModelDetailClass modelDetailClass = new ModelDetailClass(Path.Combine(s_strModelDirectory, "5001.xml"), m_logClass);
            Assert.True(modelDetailClass.ReadModelDetailFromFile());
            DataRow[] drLangRows = modelDetailClass.GetLangRowsUnderOS("1' OR OS_Id <> '1");
            Assert.True(drLangRows == null || drLangRows.Length == 0);
        }

        [Fact]
        public void MissingModelDetailFileGivesZeroVersions()
        {
            ModelDetailClass modelDetailClass = new ModelDetailClass(Path.Combine(s_strModelDirectory, "5002.xml"), m_logClass);
            Assert.False(modelDetailClass.GetModelDetailVersions());
            Assert.Equal("0.0.0.0", modelDetailClass.CatalogVersion);
            Assert.Equal("0.0.0.0", modelDetailClass.SchemaVersion);
            Assert.False(modelDetailClass.ReadModelDetailFromFile());
        }

        /// <summary>
        /// AddModelId returns true only on the first successful load. A repeat or an unreadable
        /// file returns false, indexes start at 0 in load order, and an unloaded id gives -1.
        /// </summary>
        [Fact]
        public void CollectionLoadsEachModelOnce()
        {
            ModelDetailsCollection modelDetailsCollection = new ModelDetailsCollection(m_logClass);
            Assert.True(modelDetailsCollection.AddModelId(s_strModelDirectory, "5001"));
            Assert.False(modelDetailsCollection.AddModelId(s_strModelDirectory, "5001"));
            Assert.False(modelDetailsCollection.AddModelId(s_strModelDirectory, "5002"));
            Assert.Equal(0, modelDetailsCollection.GetIndexFromModelId("5001"));
            Assert.Equal(-1, modelDetailsCollection.GetIndexFromModelId("5002"));
            Assert.Equal("840 G8", modelDetailsCollection.GetShortNameFromModelId(0));
        }
    }
}
