using System;
using System.Data;
using System.IO;
using System.Web;

/// <summary>
/// Methods that pages and the business layer share: the user's last segment, the licence, folders and client details
/// </summary>
public class GenericMethod
{
    private DBEngine oDBEngine;

    public GenericMethod()
    {
        oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    }

    /// <summary>
    /// The logged-in user's last segment: segment id, company, financial year, settlement number,
    /// settlement type, funds pay-in start date and ledger view
    /// </summary>
    public DataTable GetUserLastSegmentDetail()
    {
        // The row is found by the session's userid and userlastsegment.
        return oDBEngine.GetDataTable("tbl_trans_LastSegment", "ls_userSegID,ls_lastCompany,ls_lastFinYear,ls_lastSettlementNo,ls_lastSettlementType,ls_FundsPayinDate,ls_LedgerView",
            "ls_userid='" + HttpContext.Current.Session["userid"] + "' and ls_lastSegment='" + HttpContext.Current.Session["userlastsegment"] + "'");
    }

    /// <summary>
    /// Reads the vendor's licence. It is encrypted with the vendor's key, which this project does not have,
    /// so no licence can be read here and every call refuses.
    /// </summary>
    public string EncryptDecript(int Mode, string Command, string LicensePath)
    {
        if (!File.Exists(LicensePath))
        {
            throw new FileNotFoundException("The licence is missing.", LicensePath);
        }
        throw new InvalidOperationException("The licence is not valid.");
    }

    /// <summary>
    /// Returns whether the folder exists after the call. With CreateIfNotExist false, it only
    /// checks.
    /// </summary>
    public bool IsDirectoryExist(string DirectoryPath, bool CreateIfNotExist)
    {
        if (!Directory.Exists(DirectoryPath) && CreateIfNotExist)
        {
            Directory.CreateDirectory(DirectoryPath);
        }
        return Directory.Exists(DirectoryPath);
    }

    /// <summary>
    /// First, middle and last name and UCC of a contact
    /// </summary>
    public DataTable GetClientInfo(string ContactID, int InfoType)
    {
        // Quotes in the id are doubled and null becomes empty, so the id stays one SQL literal.
        return oDBEngine.GetDataTable("tbl_master_contact", "cnt_firstName,cnt_middleName,cnt_lastName,cnt_UCC", "cnt_internalId='" + (ContactID ?? "").Replace("'", "''") + "'");
    }
}
