/*
 * Merges a newly added data version into a temporary Manage.xml, then checks that ManageXml
 * reports it as the latest normal version while the special version stays as it was. ManageXml is
 * built with the temporary root as working directory, and its static getters are read after that
 * directory is restored.
 */
using System.IO;
using Xunit;
using ZalroRo.Application.Merge;

namespace ZalroRo.Tests.AppData
{
    /// <summary>
    /// This test changes the process-wide working directory, so it shares an xUnit collection,
    /// which runs its tests one at a time, with the other tests that do.
    /// </summary>
    [Collection("CurrentDirectory")]
    public class MergeTests
    {
        [Fact]
        public void AddsAnImportedVersionToManageXmlAndManageXmlReportsItAsLatest()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string resources = Path.Combine(root, "Resources");
            string updateDir = Path.Combine(root, "A001_002");
            Directory.CreateDirectory(resources);
            Directory.CreateDirectory(updateDir);
            string manageFile = Path.Combine(resources, "Manage.xml");
            // One normal version, A001_001, and one special version, a009_001.
            File.WriteAllText(manageFile,
                "<manage><import_version file_version=\"13\" data_version=\"4\" />" +
                "<normal><data_info data_version=\"A001_001\"><import import_data=\"A001_001\" /></data_info></normal>" +
                "<special><data_info data_version=\"a009_001\"><import import_data=\"A001_001\" /></data_info></special></manage>");
            string manageTable = Path.Combine(updateDir, "ManageTable.xml");
            File.WriteAllText(manageTable,
                "<manage><data_info data_version=\"A001_002\" action=\"add\"><import import_data=\"A001_001\" /></data_info></manage>");

            Assert.True(new Merge().addToManageXml(manageFile, manageTable));

            string cwd = Directory.GetCurrentDirectory();
            try
            {
                Directory.SetCurrentDirectory(root);
                new ManageXml();
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }
            // The table added only a normal entry, so the normal version moves from A001_001 to
            // A001_002 and the special one is unchanged.
            Assert.Equal("A001_002", ManageXml.getLatestVersion());
            Assert.Equal("a009_001", ManageXml.getLatestVersionSP());
            Directory.Delete(root, true);
        }
    }
}
