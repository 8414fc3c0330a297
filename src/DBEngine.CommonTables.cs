public partial class DBEngine
{
    /// <summary>
    /// Returns one row with two text columns. cl is the net credit-minus-debit balance of all
    /// ledger rows dated up to and including TDate. op is the opening balance as of FDate. Both
    /// sums are limited to the session's financial year, the given company and the listed exchange
    /// segments, and optionally to main and sub accounts. Each sum is wrapped in isnull, so no
    /// matching rows gives 0. It is then cast to money and converted with style 1, so 1234.5 comes
    /// back as the string "1,234.50".
    /// </summary>
    public System.Data.DataTable OpeningBalanceOnlyJournal(string MainAcID, string SubAccountID, System.DateTime FDate, string ExchangeSegmentID, string CompanyID, System.DateTime TDate,int CurrencyID)
    {
        // The financial-year filter comes from the session, not from the dates passed in, and both
        // subqueries compare it against the trimmed AccountsLedger_FinYear. A missing LastFinYear
        // entry throws on ToString before any SQL is built.
        string finYear = System.Web.HttpContext.Current.Session["LastFinYear"].ToString();
        string strSql;

        // Gathers the parameter names and values that ToInParameters produces for each
        // comma-separated ID list. They are added to the command only after the SQL text has been
        // chosen.
        System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> inValues = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
        // From here on ExchangeSegmentID holds parameter names rather than IDs. For example, "1,3"
        // becomes "@ExchangeSegmentID0,@ExchangeSegmentID1", and every branch below splices that
        // text into its IN clause.
        ExchangeSegmentID = ToInParameters(ExchangeSegmentID, "@ExchangeSegmentID", inValues);
        // MainAcID is expanded only when present, because a null MainAcID is what selects the
        // branches that have no main-account filter.
        if (MainAcID != null)
            MainAcID = ToInParameters(MainAcID, "@MainAcID", inValues);

        // Only the day and month of FDate are compared with the financial-year start, and the year
        // is ignored. Any FDate on that calendar day therefore takes the opening-entry form of the
        // op subquery.
        int openingDay = FDate.Day;
        int openingMonth = FDate.Month;

        // Example: FinYearStart parses to day 1 of month 4. If FDate is day 1 of month 4, op sums
        // only rows of type 'OpeningBalance' dated on or before FDate. If FDate is day 15 of month
        // 6, op sums every row dated strictly before FDate. Convert.ToDateTime parses the session
        // string with the current culture.
        string strDate = System.Web.HttpContext.Current.Session["FinYearStart"].ToString();
        int finDOB = System.Convert.ToDateTime(strDate).Day;
        int finMOB = System.Convert.ToDateTime(strDate).Month;

        // This branch handles a main account with no sub account: both subqueries add
        // accountsledger_mainaccountid IN the expanded parameter list.
        if (SubAccountID == null && MainAcID != null)
        {
            // On the financial-year start day, op counts only OpeningBalance rows up to and
            // including FDate. Ordinary postings made that day are left out of the opening figure
            // and appear only in cl.
            if (openingMonth == finMOB && openingDay == finDOB)
            {
                // cl ignores transaction type and counts every row up to TDate. A row with 500
                // credit and 200 debit adds 300 to it.
                strSql = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where  AccountsLedger_TransactionDate<=@TDate"
                    + " and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID  and accountsledger_mainaccountid in(" + MainAcID + ")) as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where  AccountsLedger_TransactionDate<=@FDate"
                    + " and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID and accountsledger_mainaccountid in(" + MainAcID
                    + ")   and AccountsLedger_TransactionType='OpeningBalance') as op";
            }
            else
            {
                // On any other day, op takes every transaction type dated strictly before FDate.
                // Postings dated FDate itself therefore count toward cl but not op.
                strSql = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where  AccountsLedger_TransactionDate<=@TDate"
                     + " and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID  and accountsledger_mainaccountid in(" + MainAcID + ")) as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where" +
                     "  AccountsLedger_TransactionDate<@FDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID and accountsledger_mainaccountid in(" + MainAcID
                     + ")) as op";
            }
        }
        else
            if (SubAccountID == null && MainAcID == null)
            {
                // With neither account given, the sums cover the whole company and segment list
                // with no account filter.
                if (openingMonth == finMOB && openingDay == finDOB)
                {
                    strSql = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where  AccountsLedger_TransactionDate<=@TDate"
                    + " and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID ) as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where  AccountsLedger_TransactionDate<=" +
                        "@FDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID    and AccountsLedger_TransactionType='OpeningBalance') as op";
                }
                else
                {
                    // This is the non-opening-day form without an account filter: op stops before
                    // FDate, and cl runs through TDate.
                    strSql = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where  AccountsLedger_TransactionDate<=@TDate"
                     + " and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID ) as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where" +
                     "  AccountsLedger_TransactionDate<@FDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID  ) as op";
                }
            }
            else
                if (MainAcID == null)
                {
                    // Only a sub account was passed here. An empty SubAccountID string is treated
                    // like no account at all: the inner else branches drop the sub-account filter
                    // and produce the same SQL as the no-account case.
                    if (openingMonth == finMOB && openingDay == finDOB)
                    {
                        // SubAccountID is already a string, so ToString returns the same text. A
                        // non-empty value adds AccountsLedger_SubAccountID=@SubAccountID to both
                        // subqueries.
                        if (SubAccountID.ToString() != "")
                        {
                            strSql = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where  AccountsLedger_SubAccountID=@SubAccountID"
                                + " and AccountsLedger_TransactionDate<=@TDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID) as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where" +
                                " AccountsLedger_SubAccountID=@SubAccountID and AccountsLedger_TransactionDate<=@FDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear  and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID"
                                + "   and AccountsLedger_TransactionType='OpeningBalance') as op";
                        }
                        else
                        {
                            // This text matches the no-account opening-day query, because an empty
                            // sub account imposes no filter.
                            strSql = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where  AccountsLedger_TransactionDate<=@TDate and ltrim(rtrim(AccountsLedger_FinYear))=" +
                                "@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID) as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where" +
                                " AccountsLedger_TransactionDate<=@FDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear  and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=" +
                                "@CompanyID   and AccountsLedger_TransactionType='OpeningBalance') as op";
                        }
                    }
                    else
                    {
                        // This is the non-opening-day counterpart of the split above: op uses rows
                        // strictly before FDate, with or without the sub-account equality.
                        if (SubAccountID.ToString() != "")
                        {
                            strSql = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where  AccountsLedger_SubAccountID=@SubAccountID"
                                + " and AccountsLedger_TransactionDate<=@TDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID) as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where" +
                                " AccountsLedger_SubAccountID=@SubAccountID and AccountsLedger_TransactionDate<@FDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear  and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID) as op";
                        }
                        else
                        {
                            // This matches the no-account non-opening-day query.
                            strSql = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where  AccountsLedger_TransactionDate<=@TDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear"
                                + " and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID) as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where" +
                                " AccountsLedger_TransactionDate<@FDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear  and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=" +
                                "@CompanyID) as op";
                        }
                    }
                }
                else
                {
                    // Both accounts are supplied here. The main-account IN list is always applied,
                    // and the sub-account equality is added only when SubAccountID is non-empty,
                    // so a row must satisfy both.
                    if (openingMonth == finMOB && openingDay == finDOB)
                    {
                        if (SubAccountID.ToString() != "")
                        {
                            // Both cl and op repeat the main-account list and the sub-account
                            // filter, keeping the two figures over the same set of accounts.
                            strSql = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where accountsledger_MainAccountID in(" + MainAcID + ")  and AccountsLedger_SubAccountID=@SubAccountID"
                                + " and AccountsLedger_TransactionDate<=@TDate and ltrim(rtrim(AccountsLedger_FinYear))=" +
                                "@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID) as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where accountsledger_MainAccountID in(" + MainAcID + ") and AccountsLedger_SubAccountID="
                                + "@SubAccountID and AccountsLedger_TransactionDate<=@FDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear  and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID"
                                + "   and AccountsLedger_TransactionType='OpeningBalance') as op";
                        }
                        else
                        {
                            // With an empty SubAccountID, this equals the main-account-only
                            // opening-day query.
                            strSql = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where accountsledger_MainAccountID in(" + MainAcID + ")"
                                + " and AccountsLedger_TransactionDate<=@TDate and ltrim(rtrim(AccountsLedger_FinYear))=" +
                                "@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID) as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where accountsledger_MainAccountID in(" + MainAcID + ")  and AccountsLedger_TransactionDate<=" +
                                "@FDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear  and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=" +
                                "@CompanyID   and AccountsLedger_TransactionType='OpeningBalance') as op";
                        }
                    }
                    else
                    {
                        if (SubAccountID.ToString() != "")
                        {
                            // In this non-opening-day form with both filters, op excludes rows
                            // dated FDate.
                            strSql = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where accountsledger_MainAccountID in(" + MainAcID + ")  and AccountsLedger_SubAccountID=@SubAccountID"
                            + " and AccountsLedger_TransactionDate<=@TDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID) as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where" +
                            " accountsledger_MainAccountID in(" + MainAcID + ") and AccountsLedger_SubAccountID=@SubAccountID and AccountsLedger_TransactionDate<@FDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear  and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID) as op";
                        }
                        else
                        {
                            // With an empty SubAccountID, this equals the main-account-only
                            // non-opening-day query.
                            strSql = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where accountsledger_MainAccountID in(" + MainAcID + ")"
                            + " and AccountsLedger_TransactionDate<=@TDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID) as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where" +
                            " accountsledger_MainAccountID in(" + MainAcID + ") and AccountsLedger_TransactionDate<@FDate and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear  and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID) as op";
                        }
                    }
                }

        // The adapter built next is bound to oSqlConnection, so this call comes first.
        this.GetConnection();
        System.Data.SqlClient.SqlDataAdapter odaSql = new System.Data.SqlClient.SqlDataAdapter(strSql, oSqlConnection);
        // The dates go in as typed parameters, so the SQL comparison does not depend on any
        // date-to-string formatting.
        odaSql.SelectCommand.Parameters.AddWithValue("@TDate", TDate);
        odaSql.SelectCommand.Parameters.AddWithValue("@FDate", FDate);
        odaSql.SelectCommand.Parameters.AddWithValue("@FinYear", finYear);
        // A null CompanyID or SubAccountID is sent as an empty string, because SqlClient treats a
        // parameter whose value is a C# null as not supplied. @SubAccountID is added on every
        // branch, even where the chosen SQL text never mentions it.
        odaSql.SelectCommand.Parameters.AddWithValue("@CompanyID", CompanyID ?? string.Empty);
        odaSql.SelectCommand.Parameters.AddWithValue("@SubAccountID", SubAccountID ?? string.Empty);
        // This adds one string parameter per list item, named to match the placeholders already
        // spliced into the IN clauses.
        foreach (System.Collections.Generic.KeyValuePair<string, string> inValue in inValues)
            odaSql.SelectCommand.Parameters.AddWithValue(inValue.Key, inValue.Value);
        System.Data.DataTable odtSql= new System.Data.DataTable();
        // Fill opens the connection itself if it is closed, and runs the single two-subquery
        // select that yields the cl/op row.
        odaSql.Fill(odtSql);
        oSqlConnection.Close();
        return odtSql;
    }

    private static string ToInParameters(string list, string prefix, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> values)
    {
        if (list == null)
            return null;
        string[] items = list.Split(',');
        string[] names = new string[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            // Names are the prefix plus the item index, so two lists sharing one values collection
            // need different prefixes to avoid duplicate parameter names.
            names[i] = prefix + i;
            values.Add(new System.Collections.Generic.KeyValuePair<string, string>(names[i], items[i].Trim().Trim('\'')));
        }
        return string.Join(",", names);
    }


    #region Get CommonTable
   
    #region Get Company Details

    /// <summary>
    /// Returns every company-exchange link with these columns: the trimmed company ID, the company
    /// name looked up in Tbl_Master_Company, the ExchangeSegment_ID found by exchange and segment
    /// code, Exch_InternalID as Session_UserSegID, the short name, and the segment code.
    /// </summary>
    public System.Data.DataTable GetCompanyDetail()
    {
        System.Data.DataTable odt = new System.Data.DataTable();
        // The inner select over Tbl_Master_Exchange and Tbl_Master_CompanyExchange, joined on
        // Exh_CntId=Exch_ExchID, opens inside the column argument and closes inside the condition
        // argument. The parentheses across these three strings must therefore be edited together.
        odt = GetDataTable("Tbl_Master_Exchange,Tbl_Master_CompanyExchange"
            , "Ltrim(Rtrim(Exch_CompID)) as CompanyID," +
            "(Select Ltrim(RTrim(Cmp_Name)) from Tbl_Master_Company Where Cmp_InternalID=Exch_CompID) as Company," +
           "(Select ExchangeSegment_ID From Master_ExchangeSegments Where ExchangeSegment_ExchangeID=Exchange_ID \n" +
						"and ExchangeSegment_Code=Exch_SegmentID) as [Session_ExchangeSegmentID],\n" +
						"Exch_InternalID as [Session_UserSegID],Exh_ShortName,Exch_SegmentID from\n" +
						"(Select Exch_CompID,Exch_InternalID,Exh_ShortName,Exch_SegmentID","Exh_CntId=Exch_ExchID) as T1,Master_Exchange\n" +
						"Where Exchange_ShortName=Exh_ShortName");
        return odt;
    }

    /// <summary>
    /// Wraps the same projection as derived table T1 and keeps rows whose Session_ExchangeSegmentID
    /// equals a quoted literal. Single quotes in the input are doubled so the value stays inside
    /// the literal. A null ExchangeSegmentID throws before any query runs.
    /// </summary>
    public System.Data.DataTable GetCompanyDetail(string ExchangeSegmentID, bool IsTopOne)
    {
        System.Data.DataTable odt = new System.Data.DataTable();
        // When IsTopOne is false, every matching row is returned. When it is true, the query asks
        // for "Top 1 *" without an ORDER BY, so which matching row comes back is left to SQL
        // Server.
        if (IsTopOne == false)
        {
            odt = GetDataTable("(Select Ltrim(Rtrim(Exch_CompID)) as CompanyID," +
           "(Select Ltrim(RTrim(Cmp_Name)) from Tbl_Master_Company Where Cmp_InternalID=Exch_CompID) as Company," +
           "(Select ExchangeSegment_ID From Master_ExchangeSegments Where ExchangeSegment_ExchangeID=Exchange_ID \n" +
						"and ExchangeSegment_Code=Exch_SegmentID) as [Session_ExchangeSegmentID],\n" +
						"Exch_InternalID as [Session_UserSegID],Exh_ShortName,Exch_SegmentID from\n" +
						"(Select Exch_CompID,Exch_InternalID,Exh_ShortName,Exch_SegmentID from Tbl_Master_Exchange,Tbl_Master_CompanyExchange WHERE Exh_CntId=Exch_ExchID) as T1,Master_Exchange\n" +
						"Where Exchange_ShortName=Exh_ShortName) T1", "*", "Session_ExchangeSegmentID='" + ExchangeSegmentID.ToString().Replace("'", "''") + "'");
        }
        else
        {
            odt = GetDataTable("(Select Ltrim(Rtrim(Exch_CompID)) as CompanyID," +
           "(Select Ltrim(RTrim(Cmp_Name)) from Tbl_Master_Company Where Cmp_InternalID=Exch_CompID) as Company," +
           "(Select ExchangeSegment_ID From Master_ExchangeSegments Where ExchangeSegment_ExchangeID=Exchange_ID \n" +
						"and ExchangeSegment_Code=Exch_SegmentID) as [Session_ExchangeSegmentID],\n" +
						"Exch_InternalID as [Session_UserSegID],Exh_ShortName,Exch_SegmentID from\n" +
						"(Select Exch_CompID,Exch_InternalID,Exh_ShortName,Exch_SegmentID from Tbl_Master_Exchange,Tbl_Master_CompanyExchange WHERE Exh_CntId=Exch_ExchID) as T1,Master_Exchange\n" +
						"Where Exchange_ShortName=Exh_ShortName) T1", "Top 1 *", "Session_ExchangeSegmentID='" + ExchangeSegmentID.Replace("'", "''") + "'");
        }
        return odt;
    }

    /// <summary>
    /// Uses the same derived-table projection, filtered on the trimmed, quote-escaped CompanyID. A
    /// null CompanyID throws on Trim.
    /// </summary>
    public System.Data.DataTable GetCompanyDetail(string CompanyID)
    {
        System.Data.DataTable odt = new System.Data.DataTable();
        odt = GetDataTable("(Select Ltrim(Rtrim(Exch_CompID)) as CompanyID," +
           "(Select Ltrim(RTrim(Cmp_Name)) from Tbl_Master_Company Where Cmp_InternalID=Exch_CompID) as Company," +
           "(Select ExchangeSegment_ID From Master_ExchangeSegments Where ExchangeSegment_ExchangeID=Exchange_ID and ExchangeSegment_Code=Exch_SegmentID) as [Session_ExchangeSegmentID],\n" +
						"Exch_InternalID as [Session_UserSegID],Exh_ShortName,Exch_SegmentID from\n" +
						"(Select Exch_CompID,Exch_InternalID,Exh_ShortName,Exch_SegmentID from Tbl_Master_Exchange,Tbl_Master_CompanyExchange \n" +
						"Where Exh_CntId=Exch_ExchID) as T1,Master_Exchange\n" +
						"Where Exchange_ShortName=Exh_ShortName) as T1", "*", "CompanyID='" + CompanyID.Trim().Replace("'", "''") + "'");
        return odt;
    }


    /// <summary>
    /// Looks up the company row for a user segment, and the length of UserSegID decides which table
    /// and key are used.
    /// </summary>
    public System.Data.DataTable GetCompanyDetail(string CompanyID, string UserSegID)
    {
        System.Data.DataTable odt = new System.Data.DataTable();
        // A UserSegID of any length other than 8 is matched against Exch_InternalID, exposed as
        // Session_UserSegID, through the joined projection. Exactly 8 characters, for example
        // "12345678", is matched against exch_TMCode on tbl_master_companyExchange alone.
        if (UserSegID.Length != 8)
        {
            odt = GetDataTable("(Select Ltrim(Rtrim(Exch_CompID)) as CompanyID," +
                "(Select Ltrim(RTrim(Cmp_Name)) from Tbl_Master_Company Where Cmp_InternalID=Exch_CompID) as Company," +
                "(Select ExchangeSegment_ID From Master_ExchangeSegments Where ExchangeSegment_ExchangeID=Exchange_ID and ExchangeSegment_Code=Exch_SegmentID) as [Session_ExchangeSegmentID],\n" +
                "Exch_InternalID as [Session_UserSegID],Exh_ShortName,Exch_SegmentID from\n" +
                "(Select Exch_CompID,Exch_InternalID,Exh_ShortName,Exch_SegmentID from Tbl_Master_Exchange,Tbl_Master_CompanyExchange \n" +
                "Where Exh_CntId=Exch_ExchID) as T1,Master_Exchange\n" +
                "Where Exchange_ShortName=Exh_ShortName) as T1", "*", "CompanyID='" + CompanyID.Trim().Replace("'", "''") + "'\n" +
                "and Session_UserSegID='" + UserSegID.Replace("'", "''") + "'");
        }
        else
        {
            // This branch returns the same column names as the other one, so callers can read
            // either result alike. The segment columns come back null, and Exh_ShortName carries
            // exch_membershipType. CompanyID is quote-escaped here but not trimmed.
            odt = GetDataTable("tbl_master_companyExchange", "Ltrim(Rtrim(Exch_CompID)) as CompanyID," +
                "(Select Ltrim(RTrim(Cmp_Name)) from Tbl_Master_Company Where Cmp_InternalID=Exch_CompID) as Company," +
                "null as [Session_ExchangeSegmentID],\n" +
                "null as [Session_UserSegID], exch_membershipType as Exh_ShortName,null as Exch_SegmentID", "exch_compId='" + CompanyID.Replace("'", "''") + "' and exch_TMCode='" + UserSegID.Replace("'", "''") + "'");
        }
        return odt;
    }

    #endregion

    #region Get Criteria Details

    /// <summary>
    /// Picks a ProductType_ID list for the session's exchange segment and returns those rows from
    /// Master_ProductTypes. The session value goes through Convert.ToInt32, so a non-numeric value
    /// throws FormatException.
    /// </summary>
    public System.Data.DataTable GetProductType_UnderLyingAssets()
    {
        string strProductTypeIDS = string.Empty;
        int ExchangeSegmentID = System.Convert.ToInt32(System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString());
        // The four checks are not exclusive and run in order, so a later match overwrites an
        // earlier one. Segment 1 gives "1", and 2 or 5 give "1,5". Segment 10 matches the third
        // check and then the fourth, ending as "5,8,10". Segments matched by none, such as 4, 15,
        // 16, 19, 20, 28 or anything above 58, leave the list empty.
        if (ExchangeSegmentID == 1)
        {
            strProductTypeIDS = "1";
        }
        if (ExchangeSegmentID == 2 || ExchangeSegmentID == 5)
        {
            strProductTypeIDS = "1,5";
        }
        // This broad set is 3, 6 through 14, 17, 18, 21 through 27 and 29 through 58. Some values
        // appear more than once in the condition.
        if (ExchangeSegmentID == 7 || ExchangeSegmentID == 9 || ExchangeSegmentID == 3 || ExchangeSegmentID == 6 || ExchangeSegmentID == 8 || ExchangeSegmentID == 13 || ExchangeSegmentID == 14 || (ExchangeSegmentID >= 10 && ExchangeSegmentID <= 13) || ExchangeSegmentID == 17 || ExchangeSegmentID == 18 || (ExchangeSegmentID >= 21 && ExchangeSegmentID <= 27) || (ExchangeSegmentID >= 29 && ExchangeSegmentID <= 58))
        {
            strProductTypeIDS = "10";
        }
        // This narrower set lies entirely inside the broad one. Broad-set values missing here (3,
        // 6 to 9, 11 to 14, 17, 24, 50 and 51) keep "10", while 25 or 52 end as "5,8,10".
        if (ExchangeSegmentID == 10 || ExchangeSegmentID == 18 || ExchangeSegmentID == 21 || ExchangeSegmentID == 22 || ExchangeSegmentID == 23 || (ExchangeSegmentID >= 25 && ExchangeSegmentID <= 27) || (ExchangeSegmentID >= 29 && ExchangeSegmentID <= 49) || (ExchangeSegmentID >= 52 && ExchangeSegmentID <= 58))
        {
            strProductTypeIDS = "5,8,10";
        }
        // The name and code columns carry no alias, so the adapter names them itself and callers
        // reach them by position. Code gets the same whitespace trimming as name.
        System.Data.DataTable oDt = GetDataTable("Master_ProductTypes", "ProductType_ID,Ltrim(Rtrim(ProductType_Name)),Ltrim(Rtrim(Ltrim(ProductType_Code)))", "ProductType_ID in (" + strProductTypeIDS + ")");
        return oDt;
    }

    /// <summary>
    /// Uses the same segment mapping and override order as the session overload, but the method
    /// takes the segment from its argument and does not read the session itself.
    /// </summary>
    public System.Data.DataTable GetProductType_UnderLyingAssets(int Param_ExchangeSegmentID)
    {
        string strProductTypeIDS = string.Empty;
        int ExchangeSegmentID = Param_ExchangeSegmentID;
        if (ExchangeSegmentID == 1)
        {
            strProductTypeIDS = "1";
        }
        if (ExchangeSegmentID == 2 || ExchangeSegmentID == 5)
        {
            strProductTypeIDS = "1,5";
        }
        if (ExchangeSegmentID == 7 || ExchangeSegmentID == 9 || ExchangeSegmentID == 3 || ExchangeSegmentID == 6 || ExchangeSegmentID == 8 || ExchangeSegmentID == 13 || ExchangeSegmentID == 14 || (ExchangeSegmentID >= 10 && ExchangeSegmentID <= 13) || ExchangeSegmentID == 17 || ExchangeSegmentID == 18 || (ExchangeSegmentID >= 21 && ExchangeSegmentID <= 27) || (ExchangeSegmentID >= 29 && ExchangeSegmentID <= 58))
        {
            strProductTypeIDS = "10";
        }
        if (ExchangeSegmentID == 10 || ExchangeSegmentID == 18 || ExchangeSegmentID == 21 || ExchangeSegmentID == 22 || ExchangeSegmentID == 23 || (ExchangeSegmentID >= 25 && ExchangeSegmentID <= 27) || (ExchangeSegmentID >= 29 && ExchangeSegmentID <= 49) || (ExchangeSegmentID >= 52 && ExchangeSegmentID <= 58))
        {
            strProductTypeIDS = "5,8,10";
        }
        System.Data.DataTable oDt = GetDataTable("Master_ProductTypes", "ProductType_ID,Ltrim(Rtrim(ProductType_Name)),Ltrim(Rtrim(Ltrim(ProductType_Code)))", "ProductType_ID in (" + strProductTypeIDS + ")");
        return oDt;
    }

    /// <summary>
    /// Uses the same segment checks and override order as the underlying-asset version, but with
    /// derivative type lists. Segment 1 gives "1", 2 or 5 give "4,6", the broad set gives "11", and
    /// the narrow subset ends as "6,9,11". For example, 10 passes through "11" and finishes at
    /// "6,9,11", while 24 stays at "11".
    /// </summary>
    public System.Data.DataTable GetProductType_DerivativeOnAssets()
    {
        string strProductTypeIDS = string.Empty;
        int ExchangeSegmentID = System.Convert.ToInt32(System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString());
        if (ExchangeSegmentID == 1)
        {
            strProductTypeIDS = "1";
        }
        if (ExchangeSegmentID == 2 || ExchangeSegmentID == 5)
        {
            strProductTypeIDS = "4,6";
        }
        if (ExchangeSegmentID == 7 || ExchangeSegmentID == 9 || ExchangeSegmentID == 3 || ExchangeSegmentID == 6 || ExchangeSegmentID == 8 || ExchangeSegmentID == 13 || ExchangeSegmentID == 14 || (ExchangeSegmentID >= 10 && ExchangeSegmentID <= 13) || ExchangeSegmentID == 17 || ExchangeSegmentID == 18 || (ExchangeSegmentID >= 21 && ExchangeSegmentID <= 27) || (ExchangeSegmentID >= 29 && ExchangeSegmentID <= 58))
        {
            strProductTypeIDS = "11";
        }
        if (ExchangeSegmentID == 10 || ExchangeSegmentID == 18 || ExchangeSegmentID == 21 || ExchangeSegmentID == 22 || ExchangeSegmentID == 23 || (ExchangeSegmentID >= 25 && ExchangeSegmentID <= 27) || (ExchangeSegmentID >= 29 && ExchangeSegmentID <= 49) || (ExchangeSegmentID >= 52 && ExchangeSegmentID <= 58))
        {
            strProductTypeIDS = "6,9,11";
        }
        System.Data.DataTable oDt = GetDataTable("Master_ProductTypes", "ProductType_ID,Ltrim(Rtrim(ProductType_Name)),Ltrim(Rtrim(Ltrim(ProductType_Code)))", "ProductType_ID in (" + strProductTypeIDS + ")");
        return oDt;
    }

    /// <summary>
    /// This is the argument-driven form of the derivative mapping, and it returns the same columns
    /// from Master_ProductTypes.
    /// </summary>
    public System.Data.DataTable GetProductType_DerivativeOnAssets(int Param_ExchangeSegmentID)
    {
        string strProductTypeIDS = string.Empty;
        int ExchangeSegmentID = Param_ExchangeSegmentID;
        if (ExchangeSegmentID == 1)
        {
            strProductTypeIDS = "1";
        }
        if (ExchangeSegmentID == 2 || ExchangeSegmentID == 5)
        {
            strProductTypeIDS = "4,6";
        }
        if (ExchangeSegmentID == 7 || ExchangeSegmentID == 9 || ExchangeSegmentID == 3 || ExchangeSegmentID == 6 || ExchangeSegmentID == 8 || ExchangeSegmentID == 13 || ExchangeSegmentID == 14 || (ExchangeSegmentID >= 10 && ExchangeSegmentID <= 13) || ExchangeSegmentID == 17 || ExchangeSegmentID == 18 || (ExchangeSegmentID >= 21 && ExchangeSegmentID <= 27) || (ExchangeSegmentID >= 29 && ExchangeSegmentID <= 58))
        {
            strProductTypeIDS = "11";
        }
        if (ExchangeSegmentID == 10 || ExchangeSegmentID == 18 || ExchangeSegmentID == 21 || ExchangeSegmentID == 22 || ExchangeSegmentID == 23 || (ExchangeSegmentID >= 25 && ExchangeSegmentID <= 27) || (ExchangeSegmentID >= 29 && ExchangeSegmentID <= 49) || (ExchangeSegmentID >= 52 && ExchangeSegmentID <= 58))
        {
            strProductTypeIDS = "6,9,11";
        }
        System.Data.DataTable oDt = GetDataTable("Master_ProductTypes", "ProductType_ID,Ltrim(Rtrim(ProductType_Name)),Ltrim(Rtrim(Ltrim(ProductType_Code)))", "ProductType_ID in (" + strProductTypeIDS + ")");
        return oDt;
    }

    /// <summary>
    /// Uses the same segment-to-list mapping as GetProductType_UnderLyingAssets, but the list
    /// filters Master_ProductSubTypes on ProductSubType_ApplicableType. Segment 2, for example,
    /// returns the sub types whose applicable type is 1 or 5.
    /// </summary>
    public System.Data.DataTable GetProductSubType_UnderLyingAssets()
    {
        string strProductTypeIDS = string.Empty;
        int ExchangeSegmentID = System.Convert.ToInt32(System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString());
        if (ExchangeSegmentID == 1)
        {
            strProductTypeIDS = "1";
        }
        if (ExchangeSegmentID == 2 || ExchangeSegmentID == 5)
        {
            strProductTypeIDS = "1,5";
        }
        if (ExchangeSegmentID == 7 || ExchangeSegmentID == 9 || ExchangeSegmentID == 3 || ExchangeSegmentID == 6 || ExchangeSegmentID == 8 || ExchangeSegmentID == 13 || ExchangeSegmentID == 14 || (ExchangeSegmentID >= 10 && ExchangeSegmentID <= 13) || ExchangeSegmentID == 17 || ExchangeSegmentID == 18 || (ExchangeSegmentID >= 21 && ExchangeSegmentID <= 27) || (ExchangeSegmentID >= 29 && ExchangeSegmentID <= 58))
        {
            strProductTypeIDS = "10";
        }
        if (ExchangeSegmentID == 10 || ExchangeSegmentID == 18 || ExchangeSegmentID == 21 || ExchangeSegmentID == 22 || ExchangeSegmentID == 23 || (ExchangeSegmentID >= 25 && ExchangeSegmentID <= 27) || (ExchangeSegmentID >= 29 && ExchangeSegmentID <= 49) || (ExchangeSegmentID >= 52 && ExchangeSegmentID <= 58))
        {
            strProductTypeIDS = "5,8,10";
        }
        // Only the trimmed name is unaliased. ProductSubType_ID keeps its own name, and the
        // applicable type comes back as ProductTypeID, so callers can relate each sub type to the
        // product-type lists above.
        System.Data.DataTable oDt = GetDataTable("Master_ProductSubTypes", "ProductSubType_ID,LTRIM(Rtrim(ProductSubType_Name)),ProductSubType_ApplicableType as ProductTypeID", " ProductSubType_ApplicableType in (" + strProductTypeIDS + ")");
        return oDt;
    }
    #endregion

    #endregion
}
