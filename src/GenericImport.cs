/*
 * Saves an uploaded Excel file to the ExportFiles folder, reads one worksheet through OLE DB into
 * a DataTable, and deletes the saved copy. The file is read only when its reported content type is
 * the .xls or .xlsx MIME type; otherwise, or when any step of the read throws, null is returned.
 */
using DevExpress.Web.ASPxUploadControl;
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Web;

public class GenericImport
{
	public GenericImport()
	{
      
    }

    /// <summary>
    /// public DataTable method to Import Excel
    /// Parameter pass value of SheetName that contain data in XL.
    /// </summary>
    /// <returns>DataTable</returns>
    public DataTable ImportExcelToDataTable(ASPxUploadControl fileUpload, string SheetName, string XLExtention)
    {
        string ConnectionString = string.Empty;
        string FileName = string.Empty;
        string XlsContentType = "application/vnd.ms-excel";
        string XlsxContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
        if (fileUpload.HasFile)
        {
            if (fileUpload.PostedFile.ContentType == XlsContentType || fileUpload.PostedFile.ContentType == XlsxContentType)
            {
                try
                {
                    
                    FileName = HttpContext.Current.Server.MapPath("../../ExportFiles/") + fileUpload.FileName;
                    
                    fileUpload.SaveAs(FileName);
                   
                    // Only the exact string "XLSX" selects the ACE provider; any other value,
                    // including "xlsx", uses the Jet provider.
                    if (XLExtention == "XLSX")
                    {
                        ConnectionString = string.Format("Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties='Excel 12.0 Xml;IMEX=1'", FileName);
                    }
                    else
                    {
                        ConnectionString = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Extended Properties='Excel 8.0;IMEX=1'", FileName);
                    }
                    using (OleDbConnection cn = new OleDbConnection(ConnectionString))
                    {
                        // Worksheets are addressed with a trailing dollar sign, e.g. SheetName
                        // "Sheet1" queries [Sheet1$].
                        using (OleDbCommand cmd = new OleDbCommand("Select * FROM [" + SheetName + "$]", cn))
                        {
                             cn.Open();
                            using (System.Data.Common.DbDataReader dr = cmd.ExecuteReader())
                            {
                               
                                DataTable tb = new DataTable();
                                tb.Load(dr);
                                // Returning here disposes the reader, command and connection
                                // before the finally block deletes the file.
                                return tb;
                            }
                           
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    System.IO.File.Delete(FileName);
                }
            }
        }
        return null;
    }
}
