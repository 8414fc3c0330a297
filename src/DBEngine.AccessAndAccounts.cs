/*
 * Moves message rows into a backup table, builds comma lists of employee and user ids along
 * reporting and replacement links, works out page access rights from the user's groups, writes
 * system main and sub accounts to per-user XML files, and computes ledger balances. The methods
 * read the current request's session (userid, userlastsegment, LastFinYear, FinYearStart) and
 * write DataTable_MenuAccess and PageAccess back into it, so they need an ASP.NET request with a
 * logged-in session. Database work goes through the shared connection field opened by
 * GetConnection and through helpers such as GetDataTable, GetFieldValue and ToInParameters. Id
 * lists pass between the employee methods as strings in which ids are followed by commas, and each
 * callee appends to the string it receives. Page access runs Call_CheckPageaccessebility, then
 * CheckPageAccessebility, which first reloads the group rights through getAccessPages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using System.Xml;
using System.IO;
using System.Web;

/// <summary>
/// This is ENGINE class for all basic functionalities in ERP
/// </summary>
public partial class DBEngine
{
    /// <summary>
    /// Moves each listed message, with the ids GetparentIdList returns for it, from
    /// tbl_master_message into tbl_master_message_backup by copying the rows and then deleting
    /// them. Returns "Done" once any id's delete removed rows. The value is not reset between ids,
    /// so a later id that moves nothing leaves it as it was. It stays "" when nothing was moved.
    /// Database errors are not caught; they leave the method after the finally block closes the
    /// connection.
    /// </summary>
    public string transferToBackupMessage(string messageID)
        {
            // The input is a comma-separated id list such as "4,9", and each piece gets its own
            // pass. An empty string still gives one pass with an empty id.
            string[] splitMsgid = messageID.Split(',');
            string retValue = "";
            for (int i = 0; i < splitMsgid.Length; i++)
            {
                // The related ids come back as a comma list without the current id, so the current
                // id is appended after a comma. When nothing is related, the list is just the id.
                // Example: related "2,3" for id 4 gives "2,3,4".
                string msgidLst = GetparentIdList(splitMsgid[i], "");
                if(msgidLst != "")
                {
                    msgidLst = msgidLst + ',' + splitMsgid[i];
                }
                else
                {
                    msgidLst = splitMsgid[i];
                }

                List<KeyValuePair<string, string>> msgIds = new List<KeyValuePair<string, string>>();
                // Replaces the id list with parameter placeholders built from the given prefix,
                // and fills msgIds with the name/value pairs that must be bound to the command
                // below.
                msgidLst = ToInParameters(msgidLst, "@msg_Id", msgIds);
                string mainqry = "INSERT INTO tbl_master_message_backup (msg_Id,msg_createuser,msg_createdate,msg_targetuser,msg_content,msg_messageread,msg_sourceid," +
                    "msg_updateddate,msg_parent_msg_Id,CreateDate,CreateUser,LastModifyDate,LastModifyUser) " +
                    "select msg_Id,msg_createuser,msg_createdate,msg_targetuser,msg_content,msg_messageread,msg_sourceid,msg_updateddate,msg_parent_msg_Id," +
                    "CreateDate,CreateUser,LastModifyDate,LastModifyUser from tbl_master_message where msg_id in (" + msgidLst + ")";
                // Opens the shared connection for this pass. The finally block closes it again, so
                // every id gets its own open and close.
                GetConnection();
                try
                {
                    SqlCommand pcmd = new SqlCommand(mainqry, oSqlConnection);
                    // The placeholders in the query text are bound here. The same parameter
                    // collection stays on the command and is reused by the delete.
                    foreach (KeyValuePair<string, string> msgId in msgIds)
                        pcmd.Parameters.AddWithValue(msgId.Key, msgId.Value);
                    int k = pcmd.ExecuteNonQuery();
                    // The delete runs only after the copy reported rows, so a message is not
                    // removed when no backup row was written.
                    if (k > 0)
                    {
                        // Uses the same placeholders and parameters as the insert, so the delete
                        // targets exactly the id set that was copied.
                        pcmd.CommandText = "Delete from tbl_master_message Where msg_id in (" + msgidLst + ")";
                        k = pcmd.ExecuteNonQuery();
                        if (k > 0)
                        {
                            retValue = "Done";
                        }
                    }
                }
                finally
                {
                    oSqlConnection.Close();
                }
            }
            return retValue;
        }

    /// <summary>
    /// Builds a comma list of user ids reachable from the given user through the employee tables,
    /// and ends it with UserId itself. temp is an incoming list of employee ids; when it is not
    /// empty it must end with a comma. It is extended through getUser and getxEmployee, then each
    /// employee id in it is translated to the matching user id. When the user has no employee row,
    /// only the incoming temp is translated.
    /// </summary>
    public string getChildUser_for_AllEmployee(string UserId, string temp)
    {
        // Finds the employee id and contact id for the given user. A null UserId is sent as "", so
        // the query simply finds no row.
        DataTable dt = PopulateData("Select emp_id,emp_contactid from tbl_master_employee INNER JOIN tbl_master_user ON tbl_master_employee.emp_contactId = tbl_master_user.user_contactId WHERE user_id=@UserId", new SqlParameter("@UserId", UserId ?? "")).Tables[0];
        if (dt != null && dt.Rows.Count != 0)
        {
            // getUser receives the employee id and the current list and returns the extended list.
            // That list must end with a comma, because the employee id is concatenated straight
            // after it below.
            temp = getUser(dt.Rows[0][0].ToString(), temp);
            actual = "";
            // Selects employees whose replacement user is in the list or is this employee.
            // Example: temp "3,5," and employee 7 give the condition emp_replaceuser in (3,5,7).
            DataTable dtep = GetDataTable("tbl_master_employee", "emp_id", " emp_replaceuser in (" + temp + dt.Rows[0][0].ToString() + ")");
            for (int i = 0; i < dtep.Rows.Count; i++)
            {

                // For each such employee, adds the employees who report to them and whose CTC
                // effective-until value differs from the one on that employee's latest CTC row,
                // the row with the highest emp_id.
                DataTable dtepi = GetDataTable("tbl_trans_employeeCTC INNER JOIN tbl_master_employee ON tbl_trans_employeeCTC.emp_cntId = tbl_master_employee.emp_contactId", "tbl_master_employee.emp_id", " (tbl_trans_employeeCTC.emp_reportTo = "  + dtep.Rows[i]["emp_id"].ToString() + ") AND (tbl_trans_employeeCTC.emp_effectiveuntil <> (SELECT top 1 emp_effectiveuntil FROM tbl_trans_employeectc WHERE emp_cntid = (select emp_contactid from tbl_master_employee where emp_id=" + dtep.Rows[i]["emp_id"].ToString() + ") ORDER BY emp_id DESC))");
                for (int j = 0; j < dtepi.Rows.Count; j++)
                {
                    // Each id is followed by a comma, which keeps the trailing-comma form that
                    // getxEmployee needs.
                    temp = temp + dtepi.Rows[j]["emp_id"].ToString() + ",";
                }
            }
            // getxEmployee appends the employee id, a comma and its own findings, so the result
            // always ends with a comma. Example: "3,5," with employee 7 and a finding of 12
            // returns "3,5,7,12,".
            temp = getxEmployee(dt.Rows[0][0].ToString(),temp);
        }
        if (temp != "")
        {
            string[] str = temp.Split(',');
            temp = "";
            // The loop stops one short of the split length because the list ends with a comma and
            // its last piece is empty. With "3,5,7,12," it covers 3, 5, 7 and 12. Ids without a
            // user row are dropped, and repeated ids give repeated user ids.
            for (int n = 0; n < str.Length - 1; n++)
            {
                DataTable dt1 = GetDataTable("tbl_master_employee INNER JOIN tbl_master_user ON tbl_master_employee.emp_contactId = tbl_master_user.user_contactId", "tbl_master_user.user_id", " tbl_master_employee.emp_id ='" + str.GetValue(n).ToString() + "'");
                if (dt1 != null && dt1.Rows.Count != 0)
                {
                    temp = temp + dt1.Rows[0][0].ToString() + ",";
                }

            }
        }
        // The caller's user id always closes the list. When nothing matched, the result is just
        // UserId.
        temp += UserId;
        return temp;
    }

    /// <summary>
    /// Extends a comma list of employee ids with employees who report into it. UserId here is an
    /// employee id that is appended to temp, so temp must be empty or end with a comma. The method
    /// collects two sources into data. The first is employees who report to any listed id and have
    /// a date of leaving. The second, for every employee whose replacement user is one of the
    /// listed ids, is the employees reporting to UserId whose CTC effective-until differs from that
    /// replaced employee's value. It returns temp, a comma and data, and removes no duplicates.
    /// </summary>
    public string getxEmployee(string UserId,string temp)
    {
        string data = "";

        temp += UserId;
        // The leaving-date condition keeps only rows where emp_dateofleaving is set and not empty.
        DataTable dte = GetDataTable("tbl_trans_employeeCTC INNER JOIN tbl_master_employee ON tbl_trans_employeeCTC.emp_cntId = tbl_master_employee.emp_contactId", "tbl_master_employee.emp_id", " tbl_trans_employeeCTC.emp_reportTo in (" + temp + ") and tbl_master_employee.emp_dateofleaving <> '' and tbl_master_employee.emp_dateofleaving is not null");
        if (dte != null)
        {
            for (int k = 0; k < dte.Rows.Count; k++)
            {
                data = data + dte.Rows[k][0].ToString() + ",";
            }
        }
        // The split pieces include UserId, which is always the last piece because it was appended
        // without a trailing comma.
        string[] str = temp.Split(',');
        for (int n = 0; n < str.Length; n++)
        {
            DataTable dt1 = GetDataTable("tbl_master_employee", "emp_id,emp_contactid", " emp_replaceUser='" + str.GetValue(n).ToString() + "'");
            for (int m = 0; m < dt1.Rows.Count; m++)
            {
                string lastWorkingdate = "";
                // Reads the effective-until value for the replaced employee's contact. A first
                // cell of "n" is treated as no value, which leaves lastWorkingdate empty, so the
                // next query compares against ''.
                string[,] employeeClosingDate = GetFieldValue("tbl_trans_employeectc", "emp_effectiveuntil", " emp_cntid='" + dt1.Rows[m][1].ToString() + "'", 1);
                if (employeeClosingDate[0, 0] != "n")
                {
                    lastWorkingdate = employeeClosingDate[0, 0];
                }
                // Filters on UserId rather than on the replaced employee, so the same reportees
                // are added again for every replaced employee found.
                DataTable dt = GetDataTable("tbl_trans_employeeCTC INNER JOIN tbl_master_employee ON tbl_trans_employeeCTC.emp_cntId = tbl_master_employee.emp_contactId INNER JOIN tbl_master_contact ON tbl_master_employee.emp_contactId = tbl_master_contact.cnt_internalId", "tbl_master_employee.emp_id", " tbl_trans_employeeCTC.emp_reportTo=" + UserId + " and tbl_trans_employeeCTC.emp_effectiveuntil <> '" + lastWorkingdate + "'");
                if (dt != null)
                {
                    for (int k = 0; k < dt.Rows.Count; k++)
                    {
                        data = data + dt.Rows[k][0].ToString() + ",";
                    }
                }
            }
        }

        // Example: temp "3," and UserId 7 become "3,7". With data "12,15," the result is
        // "3,7,12,15,", and with no data it is "3,7,".
        temp += "," + data;
        return temp;
    }


    /// <summary>
    /// Loads the access rights of the user's groups into the SESSION and looks up the page in them
    /// If found it returns the view access of the page, or All if none is set
    /// If not found it returns N
    /// </summary>
    /// <param name="PageNameWithDefaultQueryString"></param> 
    /// <returns></returns>
    public string CheckPageAccessebility(string PageNameWithDefaultQueryString)
    {


        // Reloads the group rights into the session on every call, so changes to the user's groups
        // or segment take effect on the next check.
        getAccessPages();
        DataTable dt = (DataTable)HttpContext.Current.Session["DataTable_MenuAccess"];

        // Builds a DataTable.Select LIKE filter. A single quote is doubled, and * and % are
        // wrapped in brackets so they match literally, while the outer % signs make this a
        // substring match. Example: "Page.aspx" gives url like '%Page.aspx%', which also matches
        // any longer url that contains it.
        string cond = " url like '%" + PageNameWithDefaultQueryString.Replace("'", "''").Replace("*", "[*]").Replace("%", "[%]") + "%'";

        DataRow[] foundRows;
        foundRows = dt.Select(cond);



        // Only the first matching row is used, so when several rows match, the row order of the
        // table decides which acc_view comes back. A null acc_view reads as "" and therefore
        // yields "All".
        if (foundRows.Length > 0)
        {
            if (foundRows[0]["acc_view"].ToString() != "")
            {
                return foundRows[0]["acc_view"].ToString();
            }
            else
            {
                return "All";
            }

        }
        else
        {
            return "N";
        }
    }

    /// <summary>
    /// Stores in Session["DataTable_MenuAccess"] the distinct menu ids, view rights and menu links
    /// granted to the user's groups in the current segment. Session["userid"] and
    /// Session["userlastsegment"] must be set first. The stored table is what
    /// CheckPageAccessebility filters.
    /// </summary>
    public void getAccessPages()
    {
            // The user_group value is placed inside an IN list, so it holds the user's group ids
            // separated by commas.
            string[,] user_group = GetFieldValue(" tbl_master_user ", " user_group ", " user_id=" + HttpContext.Current.Session["userid"], 1);
            string cond = "  grp_segmentId =" + HttpContext.Current.Session["userlastsegment"] + " AND grp_id IN (" + user_group[0, 0] + ")";
            // Keeps only the groups that belong to the last used segment. The first cell of the
            // result then serves as the group id list for the access query.
            string[,] grp_id = GetFieldValue(" tbl_master_userGroup ", " grp_id ", cond, 1);
            // The url column comes from a subquery on tbl_trans_menu, so a menu id without a menu
            // row gets a null url, which the LIKE filter never matches.
            HttpContext.Current.Session["DataTable_MenuAccess"] = GetDataTable(" tbl_trans_access ", " Distinct acc_menuId,acc_view,(select mnu_menuLink from tbl_trans_menu where mnu_id=acc_menuId ) as url ", " acc_userGroupId in (" + grp_id[0, 0] + ")");
    }





    /// <summary>
    /// Writes every main account whose code starts with SYSTM into the per-user file
    /// ~/Documents/{userid}.xml, under its Message root, with one date-named element per account.
    /// The first row creates the file when it is missing, and later rows load it and append to it.
    /// Returns "" when no account matches, "Error" if any row failed, and otherwise "Done".
    /// </summary>
    public string transfertDataToXmlforMainAcc()
    {
        string retValue = "";
        DataTable dt1;
        int jk;
        dt1 = GetDataTable(" Master_MainAccount ", " * ", " MainAccount_AccountCode like 'SYSTM%' ");
        if (dt1.Rows.Count > 0)
        {
            for (jk = 0; jk < dt1.Rows.Count; jk++)
            {
                XmlDocument myDocumentFirstTime = new XmlDocument();
                XmlDocument XmlDoc = new XmlDocument();
                XmlDeclaration rootDec = XmlDoc.CreateXmlDeclaration("1.0", "utf-8", "yes");
                Converter cc = new Converter();
                // The date is converted for every row. Slashes become dots and a leading D is
                // added, because an XML element name cannot start with a digit or contain a slash.
                string today_date = cc.DateConverter_d_m_y(DateTime.Now.ToString(), "mm/dd/yyyy");
                today_date = 'D' + today_date.Replace('/', '.');
                try
                {
                    // Whether the file exists decides between appending to the loaded document and
                    // building a new one. Once the first row is saved the file exists, so every
                    // later row takes the append branch.
                    if (System.IO.File.Exists(HttpContext.Current.Server.MapPath("~/Documents/" + HttpContext.Current.Session["userid"].ToString() + ".xml")))
                    {

                        string filePathForFirstTime = HttpContext.Current.Server.MapPath("~/Documents/" + HttpContext.Current.Session["userid"].ToString() + ".xml");
                        myDocumentFirstTime.Load(filePathForFirstTime);

                        // Expects a Message root in the loaded file, as the other branch writes
                        // it. Without one, the append throws and the row is counted as an error.
                        XmlElement messageNodeFirstTime = (XmlElement)myDocumentFirstTime.SelectSingleNode("Message");

                        // Rows written on the same day become sibling elements with the same date
                        // name, each holding one account.
                        XmlElement nodeFirstTime = myDocumentFirstTime.CreateElement(today_date);
                        messageNodeFirstTime.AppendChild(nodeFirstTime);

                        XmlElement Referencekeyfirsttime = myDocumentFirstTime.CreateElement("MainAccount_ReferenceID");
                        Referencekeyfirsttime.InnerText = dt1.Rows[jk]["MainAccount_ReferenceID"].ToString().Trim();
                        nodeFirstTime.AppendChild(Referencekeyfirsttime);

                        XmlElement AccountTypefirstTime = myDocumentFirstTime.CreateElement("MainAccount_AccountType");
                        AccountTypefirstTime.InnerText = dt1.Rows[jk]["MainAccount_AccountType"].ToString().Trim();
                        nodeFirstTime.AppendChild(AccountTypefirstTime);

                        XmlElement BankCashTypefirstTime = myDocumentFirstTime.CreateElement("MainAccount_BankCashType");
                        BankCashTypefirstTime.InnerText = dt1.Rows[jk]["MainAccount_BankCashType"].ToString().Trim();
                        nodeFirstTime.AppendChild(BankCashTypefirstTime);

                        XmlElement BankAccountTypefirstTime = myDocumentFirstTime.CreateElement("MainAccount_BankAccountType");
                        BankAccountTypefirstTime.InnerText = dt1.Rows[jk]["MainAccount_BankAccountType"].ToString().Trim();
                        nodeFirstTime.AppendChild(BankAccountTypefirstTime);

                        XmlElement ExchangeSegmentfirsttime = myDocumentFirstTime.CreateElement("MainAccount_ExchangeSegment");
                        ExchangeSegmentfirsttime.InnerText = dt1.Rows[jk]["MainAccount_ExchangeSegment"].ToString().Trim();
                        nodeFirstTime.AppendChild(ExchangeSegmentfirsttime);

                        XmlElement AccountCodefirstTime = myDocumentFirstTime.CreateElement("MainAccount_AccountCode");
                        AccountCodefirstTime.InnerText = dt1.Rows[jk]["MainAccount_AccountCode"].ToString().Trim();
                        nodeFirstTime.AppendChild(AccountCodefirstTime);

                        XmlElement AccountGroupfirsttime = myDocumentFirstTime.CreateElement("MainAccount_AccountGroup");
                        AccountGroupfirsttime.InnerText = dt1.Rows[jk]["MainAccount_AccountGroup"].ToString().Trim();
                        nodeFirstTime.AppendChild(AccountGroupfirsttime);

                        XmlElement Namefirsttime = myDocumentFirstTime.CreateElement("MainAccount_Name");
                        Namefirsttime.InnerText = dt1.Rows[jk]["MainAccount_Name"].ToString().Trim();
                        nodeFirstTime.AppendChild(Namefirsttime);

                        XmlElement BankAcNumberfirsttime = myDocumentFirstTime.CreateElement("MainAccount_BankAcNumber");
                        BankAcNumberfirsttime.InnerText = dt1.Rows[jk]["MainAccount_BankAcNumber"].ToString().Trim();
                        nodeFirstTime.AppendChild(BankAcNumberfirsttime);

                        XmlElement Subledgerfirsttime = myDocumentFirstTime.CreateElement("MainAccount_SubLedgerType");
                        Subledgerfirsttime.InnerText = dt1.Rows[jk]["MainAccount_SubLedgerType"].ToString().Trim();
                        nodeFirstTime.AppendChild(Subledgerfirsttime);

                        XmlElement ISTDSfirsttime = myDocumentFirstTime.CreateElement("MainAccount_IsTDS");
                        ISTDSfirsttime.InnerText = dt1.Rows[jk]["MainAccount_IsTDS"].ToString().Trim();
                        nodeFirstTime.AppendChild(ISTDSfirsttime);

                        XmlElement TDSRatefirsttime = myDocumentFirstTime.CreateElement("MainAccount_TDSRate");
                        TDSRatefirsttime.InnerText = dt1.Rows[jk]["MainAccount_TDSRate"].ToString().Trim();
                        nodeFirstTime.AppendChild(TDSRatefirsttime);

                        XmlElement IsFBTfirsttime = myDocumentFirstTime.CreateElement("MainAccount_IsFBT");
                        IsFBTfirsttime.InnerText = dt1.Rows[jk]["MainAccount_IsFBT"].ToString().Trim();
                        nodeFirstTime.AppendChild(IsFBTfirsttime);

                        XmlElement FBTRatefirsttime = myDocumentFirstTime.CreateElement("MainAccount_FBTRate");
                        FBTRatefirsttime.InnerText = dt1.Rows[jk]["MainAccount_FBTRate"].ToString().Trim();
                        nodeFirstTime.AppendChild(FBTRatefirsttime);

                        XmlElement RateOfIntrestfirsttime = myDocumentFirstTime.CreateElement("MainAccount_RateOfInterest");
                        RateOfIntrestfirsttime.InnerText = dt1.Rows[jk]["MainAccount_RateOfInterest"].ToString().Trim();
                        nodeFirstTime.AppendChild(RateOfIntrestfirsttime);

                        XmlElement ContactIDfirsttime = myDocumentFirstTime.CreateElement("MainAccount_ContactID");
                        ContactIDfirsttime.InnerText = dt1.Rows[jk]["MainAccount_ContactID"].ToString().Trim();
                        nodeFirstTime.AppendChild(ContactIDfirsttime);

                        XmlElement Naturefirsttime = myDocumentFirstTime.CreateElement("MainAccount_Nature");
                        Naturefirsttime.InnerText = dt1.Rows[jk]["MainAccount_Nature"].ToString().Trim();
                        nodeFirstTime.AppendChild(Naturefirsttime);

                        XmlElement CreateDatefirsttime = myDocumentFirstTime.CreateElement("CreateDate");
                        // CreateDate and CreateUser record the export time and the session user,
                        // not values from the account row.
                        CreateDatefirsttime.InnerText = DateTime.Now.ToString().Trim();
                        nodeFirstTime.AppendChild(CreateDatefirsttime);

                        XmlElement CreateUserfirsttime = myDocumentFirstTime.CreateElement("CreateUser");
                        CreateUserfirsttime.InnerText = HttpContext.Current.Session["userid"].ToString();
                        nodeFirstTime.AppendChild(CreateUserfirsttime);





                        string pathCollectCatalog = HttpContext.Current.Server.MapPath("~/Documents/" + HttpContext.Current.Session["userid"].ToString() + ".xml");

                        myDocumentFirstTime.Save(pathCollectCatalog.Trim());

                        // A row that succeeds does not clear an earlier "Error", so a single
                        // failure decides the final result.
                        if (retValue != "Error") retValue = "Done";


                    }

                    else
                    {
                        // Builds a new document with the declaration, the Message root and the
                        // first date element, which is the layout the load branch expects.
                        XmlElement messageNodefirstTime = XmlDoc.CreateElement("Message");
                        XmlDoc.InsertBefore(rootDec, XmlDoc.DocumentElement);
                        XmlDoc.AppendChild(messageNodefirstTime);
                        XmlElement firsttime = XmlDoc.CreateElement(today_date);
                        messageNodefirstTime.AppendChild(firsttime);

                        XmlElement Referencekeytime = XmlDoc.CreateElement("MainAccount_ReferenceID");
                        Referencekeytime.InnerText = dt1.Rows[jk]["MainAccount_ReferenceID"].ToString().Trim();
                        firsttime.AppendChild(Referencekeytime);

                        XmlElement AccountTypetime = XmlDoc.CreateElement("MainAccount_AccountType");
                        AccountTypetime.InnerText = dt1.Rows[jk]["MainAccount_AccountType"].ToString().Trim();
                        firsttime.AppendChild(AccountTypetime);

                        XmlElement BankCashTypetime = XmlDoc.CreateElement("MainAccount_BankCashType");
                        BankCashTypetime.InnerText = dt1.Rows[jk]["MainAccount_BankCashType"].ToString().Trim();
                        firsttime.AppendChild(BankCashTypetime);

                        XmlElement BankAccountTypetime = XmlDoc.CreateElement("MainAccount_BankAccountType");
                        BankAccountTypetime.InnerText = dt1.Rows[jk]["MainAccount_BankAccountType"].ToString().Trim();
                        firsttime.AppendChild(BankAccountTypetime);

                        XmlElement ExchangeSegmenttime = XmlDoc.CreateElement("MainAccount_ExchangeSegment");
                        ExchangeSegmenttime.InnerText = dt1.Rows[jk]["MainAccount_ExchangeSegment"].ToString().Trim();
                        firsttime.AppendChild(ExchangeSegmenttime);

                        XmlElement AccountCodetime = XmlDoc.CreateElement("MainAccount_AccountCode");
                        AccountCodetime.InnerText = dt1.Rows[jk]["MainAccount_AccountCode"].ToString().Trim();
                        firsttime.AppendChild(AccountCodetime);

                        XmlElement AccountGrouptime = XmlDoc.CreateElement("MainAccount_AccountGroup");
                        AccountGrouptime.InnerText = dt1.Rows[jk]["MainAccount_AccountGroup"].ToString().Trim();
                        firsttime.AppendChild(AccountGrouptime);

                        XmlElement Nametime = XmlDoc.CreateElement("MainAccount_Name");
                        Nametime.InnerText = dt1.Rows[jk]["MainAccount_Name"].ToString().Trim();
                        firsttime.AppendChild(Nametime);

                        XmlElement BankAcNumbertime = XmlDoc.CreateElement("MainAccount_BankAcNumber");
                        BankAcNumbertime.InnerText = dt1.Rows[jk]["MainAccount_BankAcNumber"].ToString().Trim();
                        firsttime.AppendChild(BankAcNumbertime);

                        XmlElement Subledgertime = XmlDoc.CreateElement("MainAccount_SubLedgerType");
                        Subledgertime.InnerText = dt1.Rows[jk]["MainAccount_SubLedgerType"].ToString().Trim();
                        firsttime.AppendChild(Subledgertime);

                        XmlElement ISTDStime = XmlDoc.CreateElement("MainAccount_IsTDS");
                        ISTDStime.InnerText = dt1.Rows[jk]["MainAccount_IsTDS"].ToString().Trim();
                        firsttime.AppendChild(ISTDStime);

                        XmlElement TDSRatetime = XmlDoc.CreateElement("MainAccount_TDSRate");
                        TDSRatetime.InnerText = dt1.Rows[jk]["MainAccount_TDSRate"].ToString().Trim();
                        firsttime.AppendChild(TDSRatetime);

                        XmlElement IsFBTtime = XmlDoc.CreateElement("MainAccount_IsFBT");
                        IsFBTtime.InnerText = dt1.Rows[jk]["MainAccount_IsFBT"].ToString().Trim();
                        firsttime.AppendChild(IsFBTtime);

                        XmlElement FBTRatetime = XmlDoc.CreateElement("MainAccount_FBTRate");
                        FBTRatetime.InnerText = dt1.Rows[jk]["MainAccount_FBTRate"].ToString().Trim();
                        firsttime.AppendChild(FBTRatetime);

                        XmlElement RateOfIntresttime = XmlDoc.CreateElement("MainAccount_RateOfInterest");
                        RateOfIntresttime.InnerText = dt1.Rows[jk]["MainAccount_RateOfInterest"].ToString().Trim();
                        firsttime.AppendChild(RateOfIntresttime);

                        XmlElement ContactIDtime = XmlDoc.CreateElement("MainAccount_ContactID");
                        ContactIDtime.InnerText = dt1.Rows[jk]["MainAccount_ContactID"].ToString().Trim();
                        firsttime.AppendChild(ContactIDtime);

                        XmlElement Naturetime = XmlDoc.CreateElement("MainAccount_Nature");
                        Naturetime.InnerText = dt1.Rows[jk]["MainAccount_Nature"].ToString().Trim();
                        firsttime.AppendChild(Naturetime);

                        XmlElement CreateDatetime = XmlDoc.CreateElement("CreateDate");
                        CreateDatetime.InnerText = DateTime.Now.ToString().Trim();
                        firsttime.AppendChild(CreateDatetime);

                        XmlElement CreateUsertime = XmlDoc.CreateElement("CreateUser");
                        CreateUsertime.InnerText = HttpContext.Current.Session["userid"].ToString();
                        firsttime.AppendChild(CreateUsertime);

                        string pathToCollectCatalog = HttpContext.Current.Server.MapPath("~/Documents/" + HttpContext.Current.Session["userid"].ToString() + ".xml");

                        // Saving creates the file, so the next row takes the append branch.
                        XmlDoc.Save(pathToCollectCatalog.Trim());

                        if (retValue != "Error") retValue = "Done";

                    }
                }
                catch (Exception)
                {
                    // Any failure for a row, such as a file access problem or a missing column, is
                    // swallowed and recorded, and the loop moves on to the next account.
                    retValue = "Error";
                }
            }
        }

        return retValue;
    }


    /// <summary>
    /// Runs the same export as transfertDataToXmlforMainAcc for sub accounts whose main account
    /// code starts with SYSTM, and writes them to "~/Documents/ Sub {userid}.xml". The return
    /// values follow the same rules: "" for no rows, "Error" if any row failed, and otherwise
    /// "Done".
    /// </summary>
    public string transfertDataToXmlforSubAcc()
    {
        string retValue = "";
        DataTable dt1;
        int jk;
        dt1 = GetDataTable(" master_subaccount ", " * ", " subaccount_mainacreferenceid in(select mainaccount_referenceid from master_mainaccount where mainaccount_accountcode like 'SYSTM%') ");
        if (dt1.Rows.Count > 0)
        {
            for (jk = 0; jk < dt1.Rows.Count; jk++)
            {
                XmlDocument myDocumentFirstTime = new XmlDocument();
                XmlDocument XmlDoc = new XmlDocument();
                XmlDeclaration rootDec = XmlDoc.CreateXmlDeclaration("1.0", "utf-8", "yes");
                Converter cc = new Converter();
                string today_date = cc.DateConverter_d_m_y(DateTime.Now.ToString(), "mm/dd/yyyy");
                today_date = 'D' + today_date.Replace('/', '.');
                try
                {
                    // The file name begins with a space, then Sub, then another space before the
                    // user id. The existence check, the load and both saves build it the same way
                    // and must stay in step.
                    if (System.IO.File.Exists(HttpContext.Current.Server.MapPath("~/Documents/ Sub " + HttpContext.Current.Session["userid"].ToString() + ".xml")))
                    {

                        string filePathForFirstTime = HttpContext.Current.Server.MapPath("~/Documents/ Sub " + HttpContext.Current.Session["userid"].ToString() + ".xml");
                        myDocumentFirstTime.Load(filePathForFirstTime);

                        XmlElement messageNodeFirstTime = (XmlElement)myDocumentFirstTime.SelectSingleNode("Message");

                        XmlElement nodeFirstTime = myDocumentFirstTime.CreateElement(today_date);
                        messageNodeFirstTime.AppendChild(nodeFirstTime);

                        XmlElement Referencekeyfirsttime = myDocumentFirstTime.CreateElement("SubAccount_ReferenceID");
                        Referencekeyfirsttime.InnerText = dt1.Rows[jk]["SubAccount_ReferenceID"].ToString().Trim();
                        nodeFirstTime.AppendChild(Referencekeyfirsttime);

                        XmlElement MainAcReferenceIDfirstTime = myDocumentFirstTime.CreateElement("SubAccount_MainAcReferenceID");
                        MainAcReferenceIDfirstTime.InnerText = dt1.Rows[jk]["SubAccount_MainAcReferenceID"].ToString().Trim();
                        nodeFirstTime.AppendChild(MainAcReferenceIDfirstTime);

                        XmlElement CodefirstTime = myDocumentFirstTime.CreateElement("SubAccount_Code");
                        CodefirstTime.InnerText = dt1.Rows[jk]["SubAccount_Code"].ToString().Trim();
                        nodeFirstTime.AppendChild(CodefirstTime);

                        XmlElement NamefirstTime = myDocumentFirstTime.CreateElement("SubAccount_Name");
                        NamefirstTime.InnerText = dt1.Rows[jk]["SubAccount_Name"].ToString().Trim();
                        nodeFirstTime.AppendChild(NamefirstTime);

                        XmlElement IsTDSfirsttime = myDocumentFirstTime.CreateElement("SubAccount_IsTDS");
                        IsTDSfirsttime.InnerText = dt1.Rows[jk]["SubAccount_IsTDS"].ToString().Trim();
                        nodeFirstTime.AppendChild(IsTDSfirsttime);

                        XmlElement TDSRatefirstTime = myDocumentFirstTime.CreateElement("SubAccount_TDSRate");
                        TDSRatefirstTime.InnerText = dt1.Rows[jk]["SubAccount_TDSRate"].ToString().Trim();
                        nodeFirstTime.AppendChild(TDSRatefirstTime);

                        XmlElement IsFBTfirsttime = myDocumentFirstTime.CreateElement("SubAccount_IsFBT");
                        IsFBTfirsttime.InnerText = dt1.Rows[jk]["SubAccount_IsFBT"].ToString().Trim();
                        nodeFirstTime.AppendChild(IsFBTfirsttime);

                        XmlElement FBTRatefirsttime = myDocumentFirstTime.CreateElement("SubAccount_FBTRate");
                        FBTRatefirsttime.InnerText = dt1.Rows[jk]["SubAccount_FBTRate"].ToString().Trim();
                        nodeFirstTime.AppendChild(FBTRatefirsttime);

                        XmlElement RateOfInterestfirsttime = myDocumentFirstTime.CreateElement("SubAccount_RateOfInterest");
                        RateOfInterestfirsttime.InnerText = dt1.Rows[jk]["SubAccount_RateOfInterest"].ToString().Trim();
                        nodeFirstTime.AppendChild(RateOfInterestfirsttime);

                        XmlElement ContactIDfirsttime = myDocumentFirstTime.CreateElement("SubAccount_ContactID");
                        ContactIDfirsttime.InnerText = dt1.Rows[jk]["SubAccount_ContactID"].ToString().Trim();
                        nodeFirstTime.AppendChild(ContactIDfirsttime);

                        XmlElement CreateDatefirsttime = myDocumentFirstTime.CreateElement("CreateDate");
                        // Unlike the main account export, CreateDate and CreateUser are copied
                        // from the sub account row.
                        CreateDatefirsttime.InnerText = dt1.Rows[jk]["CreateDate"].ToString().Trim();
                        nodeFirstTime.AppendChild(CreateDatefirsttime);

                        XmlElement CreateUserfirsttime = myDocumentFirstTime.CreateElement("CreateUser");
                        CreateUserfirsttime.InnerText = dt1.Rows[jk]["CreateUser"].ToString().Trim();
                        nodeFirstTime.AppendChild(CreateUserfirsttime);





                        string pathCollectCatalog = HttpContext.Current.Server.MapPath("~/Documents/ Sub " + HttpContext.Current.Session["userid"].ToString() + ".xml");

                        myDocumentFirstTime.Save(pathCollectCatalog.Trim());

                        if (retValue != "Error") retValue = "Done";


                    }

                    else
                    {
                        // Builds a new file with the declaration and the Message root that the
                        // load branch relies on.
                        XmlElement messageNodefirstTime = XmlDoc.CreateElement("Message");
                        XmlDoc.InsertBefore(rootDec, XmlDoc.DocumentElement);
                        XmlDoc.AppendChild(messageNodefirstTime);
                        XmlElement firsttime = XmlDoc.CreateElement(today_date);
                        messageNodefirstTime.AppendChild(firsttime);

                        XmlElement Referencekeytime = XmlDoc.CreateElement("SubAccount_ReferenceID");
                        Referencekeytime.InnerText = dt1.Rows[jk]["SubAccount_ReferenceID"].ToString().Trim();
                        firsttime.AppendChild(Referencekeytime);

                        XmlElement MainAcReferenceIDtime = XmlDoc.CreateElement("SubAccount_MainAcReferenceID");
                        MainAcReferenceIDtime.InnerText = dt1.Rows[jk]["SubAccount_MainAcReferenceID"].ToString().Trim();
                        firsttime.AppendChild(MainAcReferenceIDtime);

                        XmlElement Codetime = XmlDoc.CreateElement("SubAccount_Code");
                        Codetime.InnerText = dt1.Rows[jk]["SubAccount_Code"].ToString().Trim();
                        firsttime.AppendChild(Codetime);

                        XmlElement Nametime = XmlDoc.CreateElement("SubAccount_Name");
                        Nametime.InnerText = dt1.Rows[jk]["SubAccount_Name"].ToString().Trim();
                        firsttime.AppendChild(Nametime);

                        XmlElement IsTDStime = XmlDoc.CreateElement("SubAccount_IsTDS");
                        IsTDStime.InnerText = dt1.Rows[jk]["SubAccount_IsTDS"].ToString().Trim();
                        firsttime.AppendChild(IsTDStime);

                        XmlElement TDSRatetime = XmlDoc.CreateElement("SubAccount_TDSRate");
                        TDSRatetime.InnerText = dt1.Rows[jk]["SubAccount_TDSRate"].ToString().Trim();
                        firsttime.AppendChild(TDSRatetime);

                        XmlElement IsFBTtime = XmlDoc.CreateElement("SubAccount_IsFBT");
                        IsFBTtime.InnerText = dt1.Rows[jk]["SubAccount_IsFBT"].ToString().Trim();
                        firsttime.AppendChild(IsFBTtime);

                        XmlElement FBTRatetime = XmlDoc.CreateElement("SubAccount_FBTRate");
                        FBTRatetime.InnerText = dt1.Rows[jk]["SubAccount_FBTRate"].ToString().Trim();
                        firsttime.AppendChild(FBTRatetime);

                        XmlElement RateOfInteresttime = XmlDoc.CreateElement("SubAccount_RateOfInterest");
                        RateOfInteresttime.InnerText = dt1.Rows[jk]["SubAccount_RateOfInterest"].ToString().Trim();
                        firsttime.AppendChild(RateOfInteresttime);

                        XmlElement ContactIDtime = XmlDoc.CreateElement("SubAccount_ContactID");
                        ContactIDtime.InnerText = dt1.Rows[jk]["SubAccount_ContactID"].ToString().Trim();
                        firsttime.AppendChild(ContactIDtime);

                        XmlElement CreateDatetime = XmlDoc.CreateElement("CreateDate");
                        CreateDatetime.InnerText = dt1.Rows[jk]["CreateDate"].ToString().Trim();
                        firsttime.AppendChild(CreateDatetime);

                        XmlElement CreateUsertime = XmlDoc.CreateElement("CreateUser");
                        CreateUsertime.InnerText = dt1.Rows[jk]["CreateUser"].ToString().Trim();
                        firsttime.AppendChild(CreateUsertime);

                        string pathToCollectCatalog = HttpContext.Current.Server.MapPath("~/Documents/ Sub " + HttpContext.Current.Session["userid"].ToString() + ".xml");

                        XmlDoc.Save(pathToCollectCatalog.Trim());

                        if (retValue != "Error") retValue = "Done";

                    }
                }
                catch (Exception)
                {
                    // Failures are recorded per row and the loop continues with the next sub
                    // account.
                    retValue = "Error";
                }
            }
        }

        return retValue;
    }






    /// <summary>
    /// Checks the requested page against the user's menu rights and stores the answer in
    /// Session["PageAccess"]. When the piece at index 4 is SignOff.aspx, the session is left
    /// unchanged.
    /// </summary>
    public void Call_CheckPageaccessebility(string URL)
    {
        string[] URLontainer = URL.ToString().Split('/');
        if (URLontainer[4] != "SignOff.aspx")
        {
            // Uses the last piece with its query string removed, so "List.aspx?id=3" becomes
            // "List.aspx".
            string strRetValMenuAccess = CheckPageAccessebility(URLontainer[URLontainer.Length - 1].Split('?')[0]);
            // Both branches store the returned value. "N" means the page was not found among the
            // user's rights.
            if (strRetValMenuAccess != "N")
            {
                HttpContext.Current.Session["PageAccess"] = strRetValMenuAccess;
            }
            else
            {
                HttpContext.Current.Session["PageAccess"] = "N";
            }

        }
    }

    /// <summary>
    /// Returns a one-row table with two text columns. cl is net credit minus debit up to and
    /// including Date, and op is the balance before Date. Both are limited to the session's
    /// LastFinYear, the company, the given exchange segments and the main account, plus the sub
    /// account when one is given. Sums use SQL Server money style 1, so 1234.5 becomes "1,234.50",
    /// and no entries give "0.00".
    /// </summary>
    public DataTable OpeningBalance(string MainAcID, string SubAccountID, DateTime Date, string ExchangeSegmentID, string CompanyID)
    {

        string LastFinYear = HttpContext.Current.Session["LastFinYear"].ToString();
        string sqlpop = null;
        // Only day and month are compared with the financial year start held in the session, so
        // the year part of Date does not affect which query is chosen.
        int date1 = Date.Day;
        int Month1 = Date.Month;
        string dates = HttpContext.Current.Session["FinYearStart"].ToString();
        int finday = Convert.ToDateTime(dates).Day;
        int fnmonth = Convert.ToDateTime(dates).Month;
        List<KeyValuePair<string, string>> inValues = new List<KeyValuePair<string, string>>();
        // The comma-separated segment list becomes placeholders for the IN clauses, and their
        // values are collected in inValues to be bound later.
        ExchangeSegmentID = ToInParameters(ExchangeSegmentID, "@ExchangeSegmentID", inValues);

        // A null SubAccountID selects the queries without a sub account filter. @SubAccountID is
        // still bound as "" but is not referenced by them.
        if (SubAccountID == null)
        {
            // On the financial year's start day, op counts only OpeningBalance entries up to and
            // including Date. Example: opening entries of Cr 500 and Dr 200 plus a Cr 100 on that
            // day give op "300.00" and cl "400.00".
            if (Month1 == fnmonth && date1 == finday)
            {
                sqlpop = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where  AccountsLedger_TransactionDate<=@Date and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID and accountsledger_mainaccountid=@MainAcID) as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where  AccountsLedger_TransactionDate<=@Date and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID and accountsledger_mainaccountid=@MainAcID and AccountsLedger_TransactionType='OpeningBalance') as op";
            }
            else
            {
                // On any other day, op sums every entry dated strictly before Date, so it includes
                // any OpeningBalance entries dated earlier.
                sqlpop = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where  AccountsLedger_TransactionDate<=@Date and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID and accountsledger_mainaccountid=@MainAcID) as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where  AccountsLedger_TransactionDate<@Date and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID and accountsledger_mainaccountid=@MainAcID) as op";
            }
        }
        else
        {
            if (Month1 == fnmonth && date1 == finday)
            {
                sqlpop = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where accountsledger_MainAccountID=@MainAcID and AccountsLedger_SubAccountID=@SubAccountID and AccountsLedger_TransactionDate<=@Date and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID) as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where accountsledger_MainAccountID=@MainAcID and AccountsLedger_SubAccountID=@SubAccountID and AccountsLedger_TransactionDate<=@Date and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID and AccountsLedger_TransactionType='OpeningBalance') as op";
            }
            else
            {
                sqlpop = "select (select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where accountsledger_MainAccountID=@MainAcID and AccountsLedger_SubAccountID=@SubAccountID and AccountsLedger_TransactionDate<=@Date and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID) as cl,(select convert(varchar(50),cast(isnull(sum(accountsledger_amountCr-accountsledger_amountDr),0) as money),1) from trans_accountsledger where accountsledger_MainAccountID=@MainAcID and AccountsLedger_SubAccountID=@SubAccountID and AccountsLedger_TransactionDate<@Date and ltrim(rtrim(AccountsLedger_FinYear))=@FinYear and AccountsLedger_ExchangeSegmentID in(" + ExchangeSegmentID + ") and AccountsLedger_CompanyID=@CompanyID) as op";
            }
        }

        GetConnection();
        SqlDataAdapter sda_pos = new SqlDataAdapter(sqlpop, oSqlConnection);
        sda_pos.SelectCommand.Parameters.AddWithValue("@MainAcID", MainAcID ?? "");
        sda_pos.SelectCommand.Parameters.AddWithValue("@SubAccountID", SubAccountID ?? "");
        sda_pos.SelectCommand.Parameters.AddWithValue("@Date", Date);
        // The ledger's fin-year column is trimmed before it is compared with this session value.
        sda_pos.SelectCommand.Parameters.AddWithValue("@FinYear", LastFinYear);
        sda_pos.SelectCommand.Parameters.AddWithValue("@CompanyID", CompanyID ?? "");
        foreach (KeyValuePair<string, string> inValue in inValues)
            sda_pos.SelectCommand.Parameters.AddWithValue(inValue.Key, inValue.Value);
        DataTable dt_pos = new DataTable();
        sda_pos.Fill(dt_pos);
        // Fill leaves the connection in the state it found it, so it is closed explicitly here.
        oSqlConnection.Close();
        return dt_pos;


    }
}
