/*
 * Reads account balances from Trans_AccountsLedger, writes signed-document records through stored
 * procedures and counts rows in a table, all as members of the DBEngine partial class. The two
 * balance readers take the financial year from session state and pass their ID lists through
 * ToInParameters. The result goes inside SQL IN (...) lists, and the name/value pairs it collects
 * are bound as command parameters. They then fill a DataTable over the shared oSqlConnection
 * prepared by GetConnection and close it afterwards. The document inserters each open their own
 * connection from the DBConnectionDefault app setting, run one stored procedure and return its
 * ExecuteNonQuery result.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web.ASPxEditors;
using System.Data.OleDb;
using System.Data.Sql;
using System.Security.Cryptography;
using System.Net.NetworkInformation;


public partial class DBEngine
{
    #region Book Functions
    /// <summary>
    /// Returns a single row with two columns for one account. cl is the credit-minus-debit total up
    /// to and including TDate, formatted as text with thousands separators through money style 1,
    /// and 0 when nothing matches. op is the opening balance as a raw number, which is NULL when no
    /// rows match because it has no isnull. The opening balance is taken from OP-type rows when
    /// FDate is the financial-year start, and otherwise from all rows dated before FDate. Every
    /// query is limited to the company, the session financial year and the given exchange segments.
    /// </summary>
    public DataTable OpeningBalanceJournal1(string MainAcID, string SubAccountID, DateTime FDate, string ExchangeSegmentID, string CompanyID, DateTime TDate)
    {
        // Both session keys must be set, or the ToString call throws. LastFinYear is bound as
        // @FinYear in every query, so the balances never reach into other years.
        String LastFinYear = HttpContext.Current.Session["LastFinYear"].ToString();
        DateTime finYearStart = Convert.ToDateTime(HttpContext.Current.Session["FinYearStart"].ToString());

        // A blank or whitespace-only sub-account is treated the same as null. This sends the call
        // to the main-account-only queries below.
        SubAccountID = (SubAccountID != null) ? ((SubAccountID.Trim() == string.Empty) ? null : SubAccountID) : SubAccountID;
        List<KeyValuePair<string, string>> inValues = new List<KeyValuePair<string, string>>();
        // Each ToInParameters result is spliced between IN ( and ). The pairs added to inValues
        // are bound after the query text is chosen, so the list order here has no effect on the
        // SQL.
        ExchangeSegmentID = ToInParameters(ExchangeSegmentID, "@ExchangeSegmentID", inValues);
        MainAcID = ToInParameters(MainAcID, "@MainAcID", inValues);

        string cSelectCommand;
        // This branch is taken only when a main account is given and no sub-account is. Every
        // other combination falls into the else branch, which always filters on @SubAccountID.
        if (SubAccountID == null && MainAcID != null)
        {
            // This is an exact DateTime comparison, so a time-of-day part on either value moves
            // the call into the before-FDate branch.
            if (finYearStart == FDate)
            {
                // In this branch cl keeps only rows whose sub-account is NULL or empty, while op
                // has no sub-account filter. op sums every row whose transaction type starts with
                // OP. For example, an OP row of 1000 Cr gives op = 1000, no matter what later rows
                // exist.
                cSelectCommand = "Select (Select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) " +
                "from Trans_AccountsLedger where AccountsLedger_MainAccountID in (" + MainAcID + ") and isnull(AccountsLedger_SubAccountID,'')='' " +
                "and AccountsLedger_CompanyID=@CompanyID and AccountsLedger_FinYear=@FinYear and AccountsLedger_TransactionDate<=@TDate and AccountsLedger_ExchangeSegmentID in (" + ExchangeSegmentID + ") ) as cl," +
                "(Select sum(accountsledger_amountCr-accountsledger_amountDr) from Trans_AccountsLedger " +
                "where AccountsLedger_MainAccountID in (" + MainAcID + ") and AccountsLedger_CompanyID=@CompanyID and " +
                "AccountsLedger_FinYear=@FinYear and AccountsLedger_TransactionType like 'OP%' and " +
                "AccountsLedger_ExchangeSegmentID in (" + ExchangeSegmentID + ") ) as op";
            }
            else
            {
                // op here sums all rows dated strictly before FDate, including OP rows. For
                // example, an OP row of 1000 Cr and an earlier-than-FDate row of 200 Dr give op =
                // 800. A row dated on FDate itself counts toward cl only.
                cSelectCommand = "Select (Select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) " +
                "from Trans_AccountsLedger where AccountsLedger_MainAccountID in (" + MainAcID + ") and isnull(AccountsLedger_SubAccountID,'')='' " +
                "and AccountsLedger_CompanyID=@CompanyID and AccountsLedger_FinYear=@FinYear and AccountsLedger_TransactionDate<=@TDate and AccountsLedger_ExchangeSegmentID in (" + ExchangeSegmentID + ") ) as cl," +
                "(Select sum(accountsledger_amountCr-accountsledger_amountDr) from Trans_AccountsLedger " +
                "where AccountsLedger_MainAccountID in (" + MainAcID + ") and AccountsLedger_CompanyID=@CompanyID and " +
                "AccountsLedger_FinYear=@FinYear and AccountsLedger_TransactionDate<@FDate and " +
                "AccountsLedger_ExchangeSegmentID in (" + ExchangeSegmentID + ") ) as op";
            }
        }
        else
        {
            // no main account: the sub-account's rows under any main account
            MainAcID = MainAcID ?? "AccountsLedger_MainAccountID";
            // This mirrors the main-account branch, but both subqueries match @SubAccountID
            // exactly. When both IDs were null, @SubAccountID is bound as an empty string, so only
            // rows stored with an empty sub-account match.
            if (finYearStart == FDate)
            {
                cSelectCommand = "Select (Select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) " +
                "from Trans_AccountsLedger where AccountsLedger_MainAccountID in (" + MainAcID + ") and " +
                "AccountsLedger_SubAccountID=@SubAccountID and AccountsLedger_CompanyID=@CompanyID and " +
                "AccountsLedger_FinYear=@FinYear and AccountsLedger_TransactionDate<=@TDate and " +
                "AccountsLedger_ExchangeSegmentID in (" + ExchangeSegmentID + ") ) as cl," +
                "(Select sum(accountsledger_amountCr-accountsledger_amountDr) from Trans_AccountsLedger where " +
                "AccountsLedger_MainAccountID in (" + MainAcID + ") and AccountsLedger_SubAccountID=@SubAccountID and " +
                "AccountsLedger_CompanyID=@CompanyID and AccountsLedger_TransactionType like 'OP%' and " +
                "AccountsLedger_FinYear=@FinYear and AccountsLedger_ExchangeSegmentID in (" + ExchangeSegmentID + ") ) as op";
            }
            else
            {
                cSelectCommand = "Select (Select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) " +
                "from Trans_AccountsLedger where AccountsLedger_MainAccountID in (" + MainAcID + ") and " +
                "AccountsLedger_SubAccountID=@SubAccountID and AccountsLedger_CompanyID=@CompanyID and " +
                "AccountsLedger_FinYear=@FinYear and AccountsLedger_TransactionDate<=@TDate and " +
                "AccountsLedger_ExchangeSegmentID in (" + ExchangeSegmentID + ") ) as cl," +
                "(Select sum(accountsledger_amountCr-accountsledger_amountDr) from Trans_AccountsLedger where " +
                "AccountsLedger_MainAccountID in (" + MainAcID + ") and AccountsLedger_SubAccountID=@SubAccountID and " +
                "AccountsLedger_CompanyID=@CompanyID and AccountsLedger_FinYear=@FinYear and " +
                "AccountsLedger_TransactionDate<@FDate and AccountsLedger_ExchangeSegmentID in (" + ExchangeSegmentID + ") ) as op";
            }
        }
        // GetConnection has to run before the adapter is built, because the adapter is handed
        // oSqlConnection as it stands at this point.
        GetConnection();
        SqlDataAdapter oDataAdapter = new SqlDataAdapter(cSelectCommand, oSqlConnection);
        oDataAdapter.SelectCommand.Parameters.AddWithValue("@CompanyID", CompanyID ?? string.Empty);
        oDataAdapter.SelectCommand.Parameters.AddWithValue("@FinYear", LastFinYear);
        // @SubAccountID, @TDate and @FDate are bound on every path, even though some query texts
        // do not use them. This lets any of the four texts run with the same parameter set.
        oDataAdapter.SelectCommand.Parameters.AddWithValue("@SubAccountID", SubAccountID ?? string.Empty);
        oDataAdapter.SelectCommand.Parameters.AddWithValue("@TDate", TDate);
        oDataAdapter.SelectCommand.Parameters.AddWithValue("@FDate", FDate);
        foreach (KeyValuePair<string, string> inValue in inValues)
            oDataAdapter.SelectCommand.Parameters.AddWithValue(inValue.Key, inValue.Value);
        DataTable dTable = new DataTable();
        // Fill runs the single SELECT and produces one row. The shared connection is then closed
        // before the table is returned.
        oDataAdapter.Fill(dTable);
        oSqlConnection.Close();
        return dTable;
    }

    /// <summary>
    /// Returns one row per sub-account under the given main accounts. Each row holds a formatted
    /// credit-minus-debit total up to TDate in an unnamed first column, and the sub-account ID
    /// second. FDate is read only for its month and day; it is not bound, so it never limits the
    /// summed rows.
    /// </summary>
    public DataTable OpeningBalanceOnlyJournalMultipleClient(string MainAcID, string SubAccountID, DateTime FDate, string ExchangeSegmentID, string CompanyID, DateTime TDate, string Selected)
    {
        String LastFinYear = HttpContext.Current.Session["LastFinYear"].ToString();
        // Only the month and day are compared with the financial-year start, and the year is
        // ignored. The outcome only changes whether the rows are ordered by sub-account.
        int month = FDate.Month;
        int days = FDate.Day;
        String finCln = HttpContext.Current.Session["FinYearStart"].ToString();
        int FinDay = Convert.ToDateTime(finCln).Day;
        int FinMonth = Convert.ToDateTime(finCln).Month;
        List<KeyValuePair<string, string>> inValues = new List<KeyValuePair<string, string>>();
        ExchangeSegmentID = ToInParameters(ExchangeSegmentID, "@ExchangeSegmentID", inValues);
        MainAcID = ToInParameters(MainAcID, "@MainAcID", inValues);
        // SubAccountID is converted even when Selected is All. Its pairs are then bound without
        // being referenced, which leaves the query unaffected.
        SubAccountID = ToInParameters(SubAccountID, "@SubAccountID", inValues);
        
        string cSelectCommand;
        if (month == FinMonth && days == FinDay)
        {
            // The comparison is ordinal and case-sensitive. Any value other than exactly All keeps
            // the sub-account IN filter.
            if (Selected == "All")
            {
                // Spaces around the stored FinYear are trimmed before comparing with the session
                // value, so padded values still match. No ORDER BY is given, so the row order is
                // whatever SQL Server returns.
                cSelectCommand = "select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1),AccountsLedger_SubAccountID from trans_accountsledger where accountsledger_MainAccountID in(" + MainAcID + ")  and AccountsLedger_TransactionDate<=@TDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID group by AccountsLedger_SubAccountID";
            }
            else
            {
                cSelectCommand = "select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1),AccountsLedger_SubAccountID from trans_accountsledger where accountsledger_MainAccountID in(" + MainAcID + ")  and AccountsLedger_SubAccountID in(" + SubAccountID + ") and AccountsLedger_TransactionDate<=@TDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID group by AccountsLedger_SubAccountID";
            }
        }
        else
        {
            if (Selected == "All")
            {
                // This is the same query as the year-start All case, plus ordering by sub-account
                // ID.
                cSelectCommand = "select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1),AccountsLedger_SubAccountID from trans_accountsledger where accountsledger_MainAccountID in(" + MainAcID + ")  and AccountsLedger_TransactionDate<=@TDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID group by AccountsLedger_SubAccountID order by AccountsLedger_SubAccountID";
            }
            else
            {
                cSelectCommand = "select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1),AccountsLedger_SubAccountID from trans_accountsledger where accountsledger_MainAccountID in(" + MainAcID + ")  and AccountsLedger_SubAccountID in(" + SubAccountID + ") and AccountsLedger_TransactionDate<=@TDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID group by AccountsLedger_SubAccountID order by AccountsLedger_SubAccountID";
            }
        }
        // The connection handling and parameter binding match OpeningBalanceJournal1, except that
        // @SubAccountID comes only from inValues.
        GetConnection();
        SqlDataAdapter oDataAdapter = new SqlDataAdapter(cSelectCommand, oSqlConnection);
        oDataAdapter.SelectCommand.Parameters.AddWithValue("@CompanyID", CompanyID ?? string.Empty);
        oDataAdapter.SelectCommand.Parameters.AddWithValue("@FinYear", LastFinYear);
        oDataAdapter.SelectCommand.Parameters.AddWithValue("@TDate", TDate);
        foreach (KeyValuePair<string, string> inValue in inValues)
            oDataAdapter.SelectCommand.Parameters.AddWithValue(inValue.Key, inValue.Value);
        DataTable dTable = new DataTable();
        oDataAdapter.Fill(dTable);
        oSqlConnection.Close();
        return dTable;
    }

    /// <summary>
    /// Calls insert_SignedDocuments on a new connection that the using block disposes. It returns
    /// the ExecuteNonQuery result, which is the count of rows the procedure reports as affected.
    /// </summary>
    public int insertSignedDocument(string CompanyID, string Segment_OR_DPID, string module, string strDate, string BranchID, string ContactID_OR_BenAccNumber, string DocumentType, string DocumentName, string DocumentPath, String Signatory, String RecipientEmailID, String LastFinYear, String user, int EmailCreateAppMenuId)
    {
        using (SqlConnection oDbConnection = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand oDbCommand;
            oDbCommand = new SqlCommand("insert_SignedDocuments", oDbConnection);
            oDbCommand.CommandType = CommandType.StoredProcedure;
            oDbCommand.Parameters.AddWithValue("@FinancialYear", LastFinYear);
            oDbCommand.Parameters.AddWithValue("@CompanyID", CompanyID);
            oDbCommand.Parameters.AddWithValue("@Segment_OR_DPID", Segment_OR_DPID);
            oDbCommand.Parameters.AddWithValue("@Segment_Name", module);
            // strDate is parsed with the current culture and sent back as dd-MMM-yyyy text rather
            // than as a DateTime. Text that cannot be parsed throws a FormatException before
            // anything runs.
            oDbCommand.Parameters.AddWithValue("@ContractDate", Convert.ToDateTime(strDate).ToString("dd-MMM-yyyy"));
            oDbCommand.Parameters.AddWithValue("@BranchID", BranchID);
            // Only the text before the first dot is sent. For example, C123.pdf is sent as C123,
            // and a value with no dot is sent unchanged. A null value throws here.
            oDbCommand.Parameters.AddWithValue("@ContactID_OR_BenAccNumber", ContactID_OR_BenAccNumber.Split('.').GetValue(0));
            oDbCommand.Parameters.AddWithValue("@DocumentType", DocumentType);
            oDbCommand.Parameters.AddWithValue("@DocumentName", DocumentName);
            oDbCommand.Parameters.AddWithValue("@DocumentPath", DocumentPath);
            oDbCommand.Parameters.AddWithValue("@user", user);
            oDbCommand.Parameters.AddWithValue("@Signatory", Signatory);
            oDbCommand.Parameters.AddWithValue("@RecipientEmailID", RecipientEmailID);
            oDbCommand.Parameters.AddWithValue("@EmailCreateAppMenuId", EmailCreateAppMenuId); 


            // A timeout of 0 lets the procedure run without a time limit.
            oDbCommand.CommandTimeout = 0;
            if (oDbConnection.State == ConnectionState.Open)
            {
                oDbConnection.Close();
            }
            oDbConnection.Open();
            int i = oDbCommand.ExecuteNonQuery();
            oDbConnection.Close();
            return i;
        }
    }

    /// <summary>
    /// Works the same way as insertSignedDocument, but calls insert_quaterlydocuments and also
    /// sends a second date.
    /// </summary>
    public int insertSignedDocument1(string CompanyID, string Segment_OR_DPID, string module, string strDate, string strDate2,string BranchID, string ContactID_OR_BenAccNumber, string DocumentType, string DocumentName, string DocumentPath, String Signatory, String RecipientEmailID, String LastFinYear, String user, int EmailCreateAppMenuId)
    {
        using (SqlConnection oDbConnection = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand oDbCommand;
            oDbCommand = new SqlCommand("insert_quaterlydocuments", oDbConnection);
            oDbCommand.CommandType = CommandType.StoredProcedure;
            oDbCommand.Parameters.AddWithValue("@FinancialYear", LastFinYear);
            oDbCommand.Parameters.AddWithValue("@CompanyID", CompanyID);
            oDbCommand.Parameters.AddWithValue("@Segment_OR_DPID", Segment_OR_DPID);
            oDbCommand.Parameters.AddWithValue("@Segment_Name", module);
            oDbCommand.Parameters.AddWithValue("@ContractDate", Convert.ToDateTime(strDate).ToString("dd-MMM-yyyy"));
            // strDate2 is parsed and formatted the same way as strDate, so both must be readable
            // under the current culture.
            oDbCommand.Parameters.AddWithValue("@ContractDate2", Convert.ToDateTime(strDate2).ToString("dd-MMM-yyyy"));
            oDbCommand.Parameters.AddWithValue("@BranchID", BranchID);
            oDbCommand.Parameters.AddWithValue("@ContactID_OR_BenAccNumber", ContactID_OR_BenAccNumber.Split('.').GetValue(0));
            oDbCommand.Parameters.AddWithValue("@DocumentType", DocumentType);
            oDbCommand.Parameters.AddWithValue("@DocumentName", DocumentName);
            oDbCommand.Parameters.AddWithValue("@DocumentPath", DocumentPath);
            oDbCommand.Parameters.AddWithValue("@user", user);
            oDbCommand.Parameters.AddWithValue("@Signatory", Signatory);
            oDbCommand.Parameters.AddWithValue("@RecipientEmailID", RecipientEmailID);
            oDbCommand.Parameters.AddWithValue("@EmailCreateAppMenuId", EmailCreateAppMenuId);


            oDbCommand.CommandTimeout = 0;
            if (oDbConnection.State == ConnectionState.Open)
            {
                oDbConnection.Close();
            }
            oDbConnection.Open();
            int i = oDbCommand.ExecuteNonQuery();
            oDbConnection.Close();
            return i;
        }
    }
    #endregion

    /// <summary>
    /// Runs SELECT COUNT(*) over the shared oSqlConnection and returns the scalar as an int.
    /// </summary>
    public int getCount(string cTableName, string cWhereClause)
    {
        String cSelectCommand = "Select Count(*) from " + cTableName;
        // A null clause counts the whole table. Any other text is appended verbatim after WHERE,
        // so it must be a complete SQL condition.
        if (cWhereClause != null)
        {
            cSelectCommand = cSelectCommand + " WHERE " + cWhereClause;
        }
        GetConnection();
        SqlCommand oCommand = new SqlCommand(cSelectCommand, oSqlConnection);
        int oInteger = (int)oCommand.ExecuteScalar();
        return oInteger;

    }
    

    public int insertSignedDocument(string CompanyID, string Segment_OR_DPID, string BranchID, string ContactID_OR_BenAccNumber, string DocumentType, string DocumentName, string DocumentPath, String Signatory, String RecipientEmailID, String LastFinYear, String user)
    {
        using (SqlConnection oDbConnection = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand oDbCommand;
            oDbCommand = new SqlCommand("insert_SignedDocuments", oDbConnection);
            oDbCommand.CommandType = CommandType.StoredProcedure;
            oDbCommand.Parameters.AddWithValue("@FinancialYear", LastFinYear);
            oDbCommand.Parameters.AddWithValue("@CompanyID", CompanyID);
            oDbCommand.Parameters.AddWithValue("@Segment_OR_DPID", Segment_OR_DPID);
            oDbCommand.Parameters.AddWithValue("@BranchID", BranchID);
            oDbCommand.Parameters.AddWithValue("@ContactID_OR_BenAccNumber", ContactID_OR_BenAccNumber.Split('.').GetValue(0));
            oDbCommand.Parameters.AddWithValue("@DocumentType", DocumentType);
            oDbCommand.Parameters.AddWithValue("@DocumentName", DocumentName);
            oDbCommand.Parameters.AddWithValue("@DocumentPath", DocumentPath);
            oDbCommand.Parameters.AddWithValue("@user", user);
            oDbCommand.Parameters.AddWithValue("@Signatory", Signatory);
            oDbCommand.Parameters.AddWithValue("@RecipientEmailID", RecipientEmailID);
            
            oDbCommand.CommandTimeout = 0;
            if (oDbConnection.State == ConnectionState.Open)
            {
                oDbConnection.Close();
            }
            oDbConnection.Open();
            int i = oDbCommand.ExecuteNonQuery();
            oDbConnection.Close();
            return i;
        }
    }
}
