using System.IO;
using DevExpress.Web.ASPxUploadControl;
using Xunit;

// an uploaded Excel sheet is saved beside the site and read through the Jet/ACE OLE DB provider, a Windows component;
// under Mono System.Data.OleDb is not implemented, so it stops at new OleDbConnection(...) before any provider is looked up,
// returns null and deletes the saved upload
public class ImportTests
{
    [Fact]
    public void AnExcelUploadIsSavedThenReadByTheProviderWhichIsMissingHere()
    {
        Page.Request("/ERP/management/import/frmImport.aspx");
        string saved = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "ERP", "ExportFiles", "clients.xls");
        // The upload is saved into this folder, so the folder must exist before the call.
        Directory.CreateDirectory(Path.GetDirectoryName(saved));
        ASPxUploadControl upload = new ASPxUploadControl();
        upload.PostedFile = new UploadedFile("clients.xls", "application/vnd.ms-excel", new byte[] { 0xD0, 0xCF, 0x11, 0xE0 });
        // The upload is saved first and the OleDb connection fails next, so the call returns null
        // and deletes the saved file.
        Assert.Null(new GenericImport().ImportExcelToDataTable(upload, "Sheet1", "XLS"));
        // Nothing from the failed read is left in ExportFiles.
        Assert.False(File.Exists(saved));

        // A second upload with another name and type still yields null under the same "XLS"
        // argument.
        upload.PostedFile = new UploadedFile("clients.csv", "text/csv", new byte[] { 0x41 });
        Assert.Null(new GenericImport().ImportExcelToDataTable(upload, "Sheet1", "XLS"));
    }
}
