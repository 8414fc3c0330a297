/*
 * Computes credit-minus-debit ledger balances for one currency by building a single-row SQL query
 * over trans_accountsledger and filling a DataTable with the columns cl and op. Both methods read
 * the financial year and its start date from the ASP.NET session. They pass the segment list, and
 * in the journal variant the main-account list, through ToInParameters so the values are bound
 * rather than spliced in. Each then picks one of several query texts, depending on which account
 * IDs are present and whether the from-date falls on the year start. Finally it gets the shared
 * oSqlConnection through GetConnection, binds every parameter, fills the table and closes the
 * connection. A positive balance means credits exceed debits, for example credits of 500 and
 * debits of 200 give 300.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

public partial class DBEngine
{
    #region GeneralMethods

    /// <summary>
    /// Returns one row in which cl is the Cash_Bank total up to TDate and op is the opening figure
    /// as of FDate. Both are formatted by SQL Server convert style 1 as text such as 1,234.50.
    /// Ledger rows with a null currency count as TradeCurrencyID, so with TradeCurrencyID 1 they
    /// are included when CurrencyID is 1 and left out when it is 2. Session LastFinYear and
    /// FinYearStart must be set, or ToString throws on the missing key.
    /// </summary>
    public DataTable OpeningBalance(string MainAcID, string SubAccountID, DateTime FDate, string ExchangeSegmentID, string CompanyID
        , DateTime TDate, int CurrencyID, int TradeCurrencyID)
    {

        // FinYear is compared with the ledger's financial-year column after that column is trimmed
        // on the SQL side.
        string FinYear = HttpContext.Current.Session["LastFinYear"].ToString();
        string SSQL = null;

        // Only the day and month of FDate are compared with the year start, so the year of FDate
        // plays no part in choosing the query.
        int fday = FDate.Day;
        int fMonth = FDate.Month;
        string FinYearStart = HttpContext.Current.Session["FinYearStart"].ToString();
        DateTime oFinYearStart = Convert.ToDateTime(FinYearStart);
        int StartDay = oFinYearStart.Day;
        int StartMonth = Convert.ToDateTime(FinYearStart).Month;
        List<KeyValuePair<string, string>> inValues = new List<KeyValuePair<string, string>>();
        // The returned text goes inside in(...), and the name/value pairs added to inValues are
        // bound as parameters once the query is built. CurrencyID and TradeCurrencyID are ints, so
        // they are concatenated directly as numbers.
        ExchangeSegmentID = ToInParameters(ExchangeSegmentID, "@ExchangeSegmentID", inValues);

        // A null SubAccountID selects the main-account-only queries, whatever MainAcID holds. A
        // null MainAcID with a sub-account filters on the sub-account alone. Otherwise both IDs
        // must match.
        if (SubAccountID == null)
        {
            // Example: with a year start of 1 April, FDate 1 April makes op only the
            // OpeningBalance rows dated on or before FDate. FDate 15 May makes op every
            // non-journal row dated before 15 May, which already includes those opening rows.
            if (fMonth == StartMonth && fday == StartDay)
            {
                // cl is limited to Cash_Bank rows up to TDate. op here keeps only OpeningBalance
                // rows, so ordinary postings on the first day of the year are not part of the
                // opening figure.
                SSQL = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) " +
                        " from trans_accountsledger where " +
                        " AccountsLedger_TransactionDate<=@TDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and" +
                        " AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ")" +
                        " and AccountsLedger_CompanyID=@CompanyID" +
                        " and AccountsLedger_TransactionType='Cash_Bank' and accountsledger_mainaccountid=@MainAcID" +
                        " and isnull(accountsLedger_Currency," + TradeCurrencyID + ")=" + CurrencyID.ToString().Trim() + ") as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) " +
                        "from trans_accountsledger where " +
                        " AccountsLedger_TransactionDate<=@FDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and " +
                        "AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ")" +
                        " and AccountsLedger_CompanyID=@CompanyID " +
                        "and AccountsLedger_TransactionType<>'journal' and accountsledger_mainaccountid=@MainAcID " +
                        " and AccountsLedger_TransactionType='OpeningBalance' and isnull(accountsLedger_Currency," + TradeCurrencyID + ")=" + CurrencyID.ToString().Trim() + ") as op";


            }
            else
            {
                // On any other day op uses a strict less-than on FDate, so postings dated FDate
                // itself are left out of the opening figure.
                SSQL = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) " +
                        " from trans_accountsledger where " +
                        " AccountsLedger_TransactionDate<=@TDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and" +
                        " AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ")" +
                        " and AccountsLedger_CompanyID=@CompanyID" +
                        " and AccountsLedger_TransactionType='Cash_Bank' and accountsledger_mainaccountid=@MainAcID" +
                        " and isnull(accountsLedger_Currency," + TradeCurrencyID + ")=" + CurrencyID.ToString().Trim() + ") as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) " +
                        "from trans_accountsledger where " +
                        " AccountsLedger_TransactionDate<@FDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and " +
                        "AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ")" +
                        " and AccountsLedger_CompanyID=@CompanyID " +
                        "and AccountsLedger_TransactionType<>'journal' and accountsledger_mainaccountid=@MainAcID " +
                        " and isnull(accountsLedger_Currency," + TradeCurrencyID + ")=" + CurrencyID.ToString().Trim() + ") as op";

            }
        }
        else if (SubAccountID == null && MainAcID == null)
        {

            if (fMonth == StartMonth && fday == StartDay)
            {
                SSQL = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) " +
                        " from trans_accountsledger where " +
                        " AccountsLedger_TransactionDate<=@TDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and" +
                        " AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ")" +
                        " and AccountsLedger_CompanyID=@CompanyID" +
                        " and AccountsLedger_TransactionType='Cash_Bank' and accountsledger_mainaccountid=@MainAcID" +
                        " and isnull(accountsLedger_Currency," + TradeCurrencyID + ")=" + CurrencyID.ToString().Trim() + ") as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) " +
                        "from trans_accountsledger where " +
                        " AccountsLedger_TransactionDate<=@FDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and " +
                        "AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ")" +
                        " and AccountsLedger_CompanyID=@CompanyID " +
                        "and AccountsLedger_TransactionType<>'journal' and accountsledger_mainaccountid=@MainAcID " +
                        " and AccountsLedger_TransactionType='OpeningBalance' and isnull(accountsLedger_Currency," + TradeCurrencyID + ")=" + CurrencyID.ToString().Trim() + ") as op";


            }
            else
            {
                SSQL = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) " +
                        " from trans_accountsledger where " +
                        " AccountsLedger_TransactionDate<=@TDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and" +
                        " AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ")" +
                        " and AccountsLedger_CompanyID=@CompanyID" +
                        " and AccountsLedger_TransactionType='Cash_Bank' and accountsledger_mainaccountid=@MainAcID " +
                        " and isnull(accountsLedger_Currency," + TradeCurrencyID + ")=" + CurrencyID.ToString().Trim() + ") as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) " +
                        "from trans_accountsledger where " +
                        " AccountsLedger_TransactionDate<@FDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and " +
                        "AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ")" +
                        " and AccountsLedger_CompanyID=@CompanyID " +
                        "and AccountsLedger_TransactionType<>'journal' and accountsledger_mainaccountid=@MainAcID " +
                        " and isnull(accountsLedger_Currency," + TradeCurrencyID + ")=" + CurrencyID.ToString().Trim() + ") as op";

            }
        }
        else if (MainAcID == null)
        {
            // Rows are matched on AccountsLedger_SubAccountID alone, so the same sub-account under
            // several main accounts is summed together. @MainAcID is still bound, as an empty
            // string, but this text does not use it.
            if (fMonth == StartMonth && fday == StartDay)
            {
                SSQL = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) " +
                    " from trans_accountsledger where " +
                    "AccountsLedger_TransactionType='Cash_Bank' and AccountsLedger_SubAccountID=@SubAccountID and" +
                    " AccountsLedger_TransactionDate<=@TDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and" +
                    " AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ")" +
                    " and AccountsLedger_CompanyID=@CompanyID and isnull(accountsLedger_Currency," + TradeCurrencyID + ")=" + CurrencyID.ToString().Trim() + ") as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) " +
                    "from trans_accountsledger where " +
                    " AccountsLedger_SubAccountID=@SubAccountID and" +
                    " AccountsLedger_TransactionDate<=@FDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and " +
                    "AccountsLedger_TransactionType<>'journal' and " +
                    "AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ")" +
                    " and AccountsLedger_CompanyID=@CompanyID " +
                    " and AccountsLedger_TransactionType='OpeningBalance' and isnull(accountsLedger_Currency," + TradeCurrencyID + ")=" + CurrencyID.ToString().Trim() + ") as op";
            }
            else
            {
                // This uses the same split as the main-account queries: Cash_Bank rows up to TDate
                // for cl, and non-journal rows before FDate for op.
                SSQL = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) " +
                    " from trans_accountsledger where " +
                    "AccountsLedger_TransactionType='Cash_Bank' and AccountsLedger_SubAccountID=@SubAccountID and" +
                    " AccountsLedger_TransactionDate<=@TDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and" +
                    " AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ")" +
                    " and AccountsLedger_CompanyID=@CompanyID and isnull(accountsLedger_Currency," + TradeCurrencyID + ")=" + CurrencyID.ToString().Trim() + ") as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) " +
                    "from trans_accountsledger where " +
                    " AccountsLedger_SubAccountID=@SubAccountID and" +
                    " AccountsLedger_TransactionDate<@FDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and " +
                    "AccountsLedger_TransactionType<>'journal' and " +
                    "AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ")" +
                    " and AccountsLedger_CompanyID=@CompanyID" +
                    " and isnull(accountsLedger_Currency," + TradeCurrencyID + ")=" + CurrencyID.ToString().Trim() + ") as op";
            }
        }
        else
        {

            if (fMonth == StartMonth && fday == StartDay)
            {

                // With both IDs given, each subquery requires the exact main-account and
                // sub-account pair. In every other respect the conditions match the sub-account
                // form.
                SSQL = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) " +
                      " from trans_accountsledger where " +
                      "accountsledger_MainAccountID=@MainAcID and AccountsLedger_TransactionType='Cash_Bank' and AccountsLedger_SubAccountID=@SubAccountID and" +
                      " AccountsLedger_TransactionDate<=@TDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and" +
                      " AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and isnull(accountsLedger_Currency," + TradeCurrencyID + ")=" + CurrencyID.ToString().Trim() + " and AccountsLedger_CompanyID=@CompanyID) as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) " +
                      "from trans_accountsledger where " +
                      "accountsledger_MainAccountID=@MainAcID and AccountsLedger_SubAccountID=@SubAccountID and" +
                      " AccountsLedger_TransactionDate<=@FDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and " +
                      "AccountsLedger_TransactionType<>'journal' " +
                      "and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID " +
                      " and AccountsLedger_TransactionType='OpeningBalance' and isnull(accountsLedger_Currency," + TradeCurrencyID + ")=" + CurrencyID.ToString().Trim() + ") as op";
            }
            else
            {
                SSQL = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) " +
                    " from trans_accountsledger where " +
                    "accountsledger_MainAccountID=@MainAcID and AccountsLedger_TransactionType='Cash_Bank' and AccountsLedger_SubAccountID=@SubAccountID and" +
                    " AccountsLedger_TransactionDate<=@TDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and" +
                    " AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and isnull(accountsLedger_Currency," + TradeCurrencyID + ")=" + CurrencyID.ToString().Trim() + " and AccountsLedger_CompanyID=@CompanyID) as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) " +
                    "from trans_accountsledger where " +
                    "accountsledger_MainAccountID=@MainAcID and AccountsLedger_SubAccountID=@SubAccountID and" +
                    " AccountsLedger_TransactionDate<@FDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and " +
                    "AccountsLedger_TransactionType<>'journal' " +
                    "and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID " +
                    " and isnull(accountsLedger_Currency," + TradeCurrencyID + ")=" + CurrencyID.ToString().Trim() + ") as op";

            }
        }
        // GetConnection prepares oSqlConnection, which the adapter uses and which is closed again
        // once Fill returns.
        GetConnection();
        SqlDataAdapter SqlOpenDA = new SqlDataAdapter(SSQL, oSqlConnection);
        SqlOpenDA.SelectCommand.Parameters.AddWithValue("@FinYear", FinYear);
        // Null IDs become empty strings because SqlClient does not send a parameter whose Value is
        // a C# null, and a query that names it would then fail. Binding a parameter that the
        // chosen text does not use causes no error.
        SqlOpenDA.SelectCommand.Parameters.AddWithValue("@CompanyID", CompanyID ?? string.Empty);
        SqlOpenDA.SelectCommand.Parameters.AddWithValue("@MainAcID", MainAcID ?? string.Empty);
        SqlOpenDA.SelectCommand.Parameters.AddWithValue("@SubAccountID", SubAccountID ?? string.Empty);
        SqlOpenDA.SelectCommand.Parameters.AddWithValue("@TDate", TDate);
        SqlOpenDA.SelectCommand.Parameters.AddWithValue("@FDate", FDate);
        // These are the parameters whose names ToInParameters placed in the segment in(...) list.
        // Without them that clause would refer to undeclared variables.
        foreach (KeyValuePair<string, string> inValue in inValues)
            SqlOpenDA.SelectCommand.Parameters.AddWithValue(inValue.Key, inValue.Value);
        DataTable OpenDT = new DataTable();
        // Each subquery is an aggregate wrapped in isnull, so the table always holds exactly one
        // row with cl and op. When no ledger rows match, both read 0.00.
        SqlOpenDA.Fill(OpenDT);
        oSqlConnection.Close();
        return OpenDT;
    }

    /// <summary>
    /// Journal variant of the opening balance. Unlike OpeningBalance, it does not exclude journal
    /// or non-Cash_Bank rows, and it puts main accounts through an IN list. It also takes the trade
    /// currency from the session rather than from a parameter. The single row holds cl as formatted
    /// text and op as an unformatted numeric sum, which is zero when no rows match.
    /// </summary>
    public DataTable OpeningBalanceJournal1(string MainAcID, string SubAccountID, DateTime FDate, string ExchangeSegmentID, string CompanyID
        , DateTime TDate, int CurrencyID)
    {
        string FinYear = HttpContext.Current.Session["LastFinYear"].ToString();
        DateTime FinYearStart = Convert.ToDateTime(HttpContext.Current.Session["FinYearStart"].ToString());
        // The trade currency is the part of Session ActiveCurrency before the first '~', so a
        // value such as 1~X yields 1. Ledger rows with a null currency are treated as this
        // currency.
        string TcurrencyId = HttpContext.Current.Session["ActiveCurrency"].ToString().Split('~')[0];
        // Blank or whitespace-only sub-account IDs are turned into null so they take the
        // main-account branch below. Non-blank values keep their original spacing.
        SubAccountID = SubAccountID != null ? SubAccountID.Trim() == "" ? null : SubAccountID : SubAccountID;
        List<KeyValuePair<string, string>> inValues = new List<KeyValuePair<string, string>>();
        ExchangeSegmentID = ToInParameters(ExchangeSegmentID, "@ExchangeSegmentID", inValues);
        // MainAcID goes into in(...) through the same conversion as the segments, so here it is
        // never bound as a single @MainAcID parameter as it is in OpeningBalance.
        MainAcID = ToInParameters(MainAcID, "@MainAcID", inValues);
        string SSQL;
        // Main account without a sub-account: cl counts only rows whose sub-account is null or an
        // empty string.
        if (SubAccountID == null && MainAcID != null)
        {
            // This compares the full DateTime, year and time included, with the session's year
            // start. FDate at midnight on the start date matches; the same day with a time part,
            // or in another year, does not.
            if (FinYearStart == FDate)
            {
                // At the year start op has no date bound. It sums every row of the listed main
                // accounts in that financial year whose transaction type begins with OP, across
                // all their sub-accounts. cl covers all transaction types up to TDate.
                SSQL = @"select isnull((select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) 
                from Trans_AccountsLedger where AccountsLedger_MainAccountID in (" + MainAcID + ") and isnull(AccountsLedger_SubAccountID,'')='' and AccountsLedger_CompanyID=@CompanyID" +
                @" and AccountsLedger_FinYear=@FinYear and 
                AccountsLedger_TransactionDate<=@TDate and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ")" +
                @" and   isnull(AccountsLedger_Currency,@TradeCurrency)=" + CurrencyID + "),'0.00') as cl," +
                @"isnull((select sum(accountsledger_amountCr-accountsledger_amountDr) 
                from Trans_AccountsLedger where AccountsLedger_MainAccountID in (" + MainAcID + ") and AccountsLedger_CompanyID=@CompanyID and AccountsLedger_FinYear=@FinYear " +
                " and AccountsLedger_TransactionType like 'OP%'  and " +
                "AccountsLedger_ExchangeSegmentID in (" + ExchangeSegmentID + ") and " +
                "isnull(AccountsLedger_Currency,@TradeCurrency)=" + CurrencyID + "),'0.00') as op";




            }
            else
            {
                // On later dates op takes every row dated before FDate, all transaction types
                // included. With FDate 15 May at midnight, that is the year's opening rows plus
                // all postings through 14 May.
                SSQL = @"select isnull((select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) 
                from Trans_AccountsLedger where AccountsLedger_MainAccountID in (" + MainAcID + ") and isnull(AccountsLedger_SubAccountID,'')='' and AccountsLedger_CompanyID=@CompanyID" +
                @" and AccountsLedger_FinYear=@FinYear and 
                AccountsLedger_TransactionDate<=@TDate and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ")" +
                @" and   isnull(AccountsLedger_Currency,@TradeCurrency)=" + CurrencyID + "),'0.00') as cl," +
                @"isnull((select sum(accountsledger_amountCr-accountsledger_amountDr) 
                from Trans_AccountsLedger where AccountsLedger_MainAccountID in (" + MainAcID + ") and AccountsLedger_CompanyID=@CompanyID and AccountsLedger_FinYear=@FinYear and AccountsLedger_TransactionDate<@FDate and " +
                @"AccountsLedger_ExchangeSegmentID in (" + ExchangeSegmentID + ") and " +
                @"isnull(AccountsLedger_Currency,@TradeCurrency)=" + CurrencyID + "),'0.00') as op";
            }
        }
        else
        {
            // no main account: the sub-account's rows under any main account
            MainAcID = MainAcID ?? "AccountsLedger_MainAccountID";
            // Substituting the column name makes the condition compare the column with itself,
            // which is true for every non-null main account. Rows with a null main account still
            // drop out because NULL IN (NULL) is not true. When both IDs are null, the sub-account
            // filter matches only rows whose sub-account is an empty string.
            if (FinYearStart == FDate)
            {
                // Here both cl and op require the sub-account to equal @SubAccountID. At the year
                // start op again means only OP-type rows, with no date limit.
                SSQL = @"select isnull((select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from 
                Trans_AccountsLedger where AccountsLedger_MainAccountID in (" + MainAcID + @") and AccountsLedger_SubAccountID=@SubAccountID 
                and AccountsLedger_CompanyID=@CompanyID and AccountsLedger_FinYear=@FinYear and " +
                @"AccountsLedger_TransactionDate<=@TDate and " +
                @"AccountsLedger_ExchangeSegmentID in (" + ExchangeSegmentID + ")" +
                @"and   isnull(AccountsLedger_Currency,@TradeCurrency)=" + CurrencyID + "),'0.00') as cl," +
                @"isnull((select sum(accountsledger_amountCr-accountsledger_amountDr) 
                from Trans_AccountsLedger where AccountsLedger_MainAccountID in (" + MainAcID + @") and AccountsLedger_SubAccountID=@SubAccountID and AccountsLedger_CompanyID=@CompanyID 
                and AccountsLedger_FinYear=@FinYear " +
                " and AccountsLedger_TransactionType like 'OP%'  and " +
                @"AccountsLedger_ExchangeSegmentID in (" + ExchangeSegmentID + ") and " +
                @"isnull(AccountsLedger_Currency,@TradeCurrency)=" + CurrencyID + "),'0.00') as op";



            }
            else
            {
                // Same as the year-start text, except that op sums every row dated before FDate
                // instead of only OP-type rows.
                SSQL = @"select isnull((select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from 
                Trans_AccountsLedger where AccountsLedger_MainAccountID in (" + MainAcID + @") and AccountsLedger_SubAccountID=@SubAccountID 
                and AccountsLedger_CompanyID=@CompanyID and AccountsLedger_FinYear=@FinYear and " +
                @"AccountsLedger_TransactionDate<=@TDate and " +
                @"AccountsLedger_ExchangeSegmentID in (" + ExchangeSegmentID + ")" +
                @"and   isnull(AccountsLedger_Currency,@TradeCurrency)=" + CurrencyID + "),'0.00') as cl," +
                @"isnull((select sum(accountsledger_amountCr-accountsledger_amountDr) 
                from Trans_AccountsLedger where AccountsLedger_MainAccountID in (" + MainAcID + @") and AccountsLedger_SubAccountID=@SubAccountID and AccountsLedger_CompanyID=@CompanyID 
                and AccountsLedger_FinYear=@FinYear and AccountsLedger_TransactionDate<@FDate and " +
                @"AccountsLedger_ExchangeSegmentID in (" + ExchangeSegmentID + ") and " +
                @"isnull(AccountsLedger_Currency,@TradeCurrency)=" + CurrencyID + "),'0.00') as op";
            }
        }


        // Parameters mirror OpeningBalance, with @TradeCurrency added for the null-currency
        // default. The main-account values arrive through inValues instead of a direct @MainAcID
        // binding.
        GetConnection();
        SqlDataAdapter SqlOpenDA = new SqlDataAdapter(SSQL, oSqlConnection);
        SqlOpenDA.SelectCommand.Parameters.AddWithValue("@FinYear", FinYear);
        SqlOpenDA.SelectCommand.Parameters.AddWithValue("@CompanyID", CompanyID ?? string.Empty);
        SqlOpenDA.SelectCommand.Parameters.AddWithValue("@SubAccountID", SubAccountID ?? string.Empty);
        SqlOpenDA.SelectCommand.Parameters.AddWithValue("@TradeCurrency", TcurrencyId);
        SqlOpenDA.SelectCommand.Parameters.AddWithValue("@TDate", TDate);
        SqlOpenDA.SelectCommand.Parameters.AddWithValue("@FDate", FDate);
        foreach (KeyValuePair<string, string> inValue in inValues)
            SqlOpenDA.SelectCommand.Parameters.AddWithValue(inValue.Key, inValue.Value);
        DataTable OpenDT = new DataTable();
        // Both columns are scalar aggregates, so Fill yields one row. The connection is then
        // closed as in OpeningBalance.
        SqlOpenDA.Fill(OpenDT);
        oSqlConnection.Close();
        return OpenDT;
    }
    #endregion
}
