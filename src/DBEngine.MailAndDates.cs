/*
 * Holds several helpers of the DBEngine class: ones that queue report emails into the email
 * transaction tables, one that sends an HTML mail with attachments over SMTP, one that walks the
 * menu hierarchy, one that fills email template placeholders, ones that read the database server's
 * clock, and one that clears login session keys. Most of them read the ASP.NET session through
 * HttpContext.Current, so keys such as userid, usercontactID, userlastsegment and LastCompany must
 * already be set. Queries go through class helpers such as GetDataTable, GetReader,
 * InsurtFieldValue and EscapeSqlLiteral. The only instance state here is the menu-name accumulator
 * that getLastActivity shares across its recursive calls.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Net.Mime;

public partial class DBEngine
{
    #region Sending mail through all modules

    /// <summary>
    /// Does not send mail. It records up to two pending email entries: one for mailid, and one for
    /// the cc address of the group whose gpm_code equals last. Each entry is a header row made by
    /// the InsertTransEmail procedure plus one recipient row. It returns false if anything inside
    /// the try throws, and true otherwise, even when nothing was recorded.
    /// </summary>
    public bool SendReportBrpayout(string emailbdy, string mailid, string billdate, string Subject, string branchContact, string forgroupby, string last)
    {
        // A separate engine on the default connection string. Only the group master lookup further
        // down uses it; the other queries go through this instance.
        DBEngine oDBEngine = new DBEngine(ConfigurationSettings.AppSettings["DBConnectionDefault"]);
        string Attachment = "N";
        string Url = System.Web.HttpContext.Current.Request.Url.ToString();
        string[] UrlParts = Url.ToString().Split('/');
        DataTable dtMenu = GetDataTable(" tbl_trans_menu ", "mnu_id ", " mnu_menuLink like '%" + EscapeSqlLiteral(UrlParts[5].Split('?')[0]) + "%' and mnu_segmentid='" + HttpContext.Current.Session["userlastsegment"] + "'");
        string Application = "";
        // With no matching menu, the creating application is stored as an empty string.
        if (dtMenu.Rows.Count != 0)
        {
            Application = dtMenu.Rows[0]["mnu_id"].ToString();
        }
        else
        {
            Application = "";
        }
        // Only failures from here on become a false return. The URL and menu lookup above are not
        // covered.
        try
        {

            // An empty mailid skips the primary entry and also blocks the cc entry below.
            if (mailid != "")
            {

                string contactid = System.Web.HttpContext.Current.Session["usercontactID"].ToString();
              
                // Each Rows[0] read throws when its lookup finds no row. The catch then turns that
                // into a false return.
                DataTable dtCompany = GetDataTable(" tbl_master_company  ", "*", "cmp_id=(select emp_organization from tbl_trans_employeectc where emp_cntId='" + contactid + "' and emp_effectiveuntil is null)");
                string CompanyId = dtCompany.Rows[0]["cmp_internalid"].ToString();
                DataTable dtSegment = GetDataTable(" tbl_master_segment  ", "*", "seg_id='" + HttpContext.Current.Session["userlastsegment"].ToString() + "'");
                string segmentName = dtSegment.Rows[0]["seg_name"].ToString();
              
                DataTable dtcmpName = GetDataTable(" tbl_master_company  ", "cmp_Name", "cmp_internalid='" + HttpContext.Current.Session["LastCompany"] + "' ");
                string CmpName = dtcmpName.Rows[0]["cmp_Name"].ToString();
                string senderemail = "";

                String[,] getId = GetFieldValue(" tbl_master_user,tbl_master_email ", " eml_email  AS EmployId", " user_contactId=eml_cntId and eml_type='Official' and user_id = " + HttpContext.Current.Session["userid"], 1);
                // A first cell of "n" is taken to mean that no official address was found, and the
                // sender stays empty.
                if (getId[0, 0] != "n")
                {
                    senderemail = getId[0, 0];
                }

                // Each header insert opens its own connection on the default connection string.
                // The using block closes it even if the procedure fails.
                using (SqlConnection sqlCon = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
                {
                    
                    sqlCon.Open();


                    SqlCommand cmd = new SqlCommand("InsertTransEmail", sqlCon);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@Emails_SenderEmailID", senderemail);
                    cmd.Parameters.AddWithValue("@Emails_Subject", Subject);
                    // The stored body is an HTML table with bold rows for the company name,
                    // subject and segment, followed by the caller's body.
                    cmd.Parameters.AddWithValue("@Emails_Content", "<table width=\"100%\"><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Company Name: " + CmpName + "</td></tr><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">" + Subject + "</td></tr> <tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Segment: " + segmentName + "</td></tr><tr><td>" + emailbdy + "</td></tr></table>");
                    cmd.Parameters.AddWithValue("@Emails_HasAttachement", Attachment);
                    cmd.Parameters.AddWithValue("@Emails_CreateApplication", Application);
                    cmd.Parameters.AddWithValue("@Emails_CreateUser", System.Web.HttpContext.Current.Session["userid"]);
                    cmd.Parameters.AddWithValue("@Emails_Type", "N");
                    cmd.Parameters.AddWithValue("@Emails_CompanyID", System.Web.HttpContext.Current.Session["LastCompany"].ToString());
                    cmd.Parameters.AddWithValue("@Emails_Segment", segmentName);
                    SqlParameter Param;
                    // The procedure returns the new header's id in this output parameter. The
                    // recipient row uses that id to link back to the header.
                    Param = new SqlParameter("@result", SqlDbType.BigInt);
                    Param.Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(Param);
                    cmd.ExecuteNonQuery();
                    string returnValue = Param.Value.ToString();
                    // Builds the recipient row: header id, branch contact, address, type TO,
                    // current time in the sortable "s" pattern (yyyy-MM-ddTHH:mm:ss), and status
                    // P. Caller-supplied text is escaped before it is embedded in the literal.
                    string val = "'" + returnValue + "','" + EscapeSqlLiteral(branchContact) + "','" + EscapeSqlLiteral(mailid) + "','TO','" + System.DateTime.Now.ToString("s") + "','P'";
                    InsurtFieldValue("Trans_EmailRecipients", "EmailRecipients_MainID,EmailRecipients_ContactLeadID,EmailRecipients_RecipientEmailID,EmailRecipients_RecipientType,EmailRecipients_SendDateTime,EmailRecipients_Status", val);


                }
            }

            // Looks up the cc address by group code. This runs even when mailid was empty, but the
            // insert below needs both values to be non-empty.
            DataTable dt = oDBEngine.GetDataTable(" TBL_MASTER_GROUPMASTER ", "gpm_ccemailid", "gpm_code = '" + EscapeSqlLiteral(last) + "'");
            if (dt.Rows.Count > 0)
            {
                string ccEmailId = dt.Rows[0]["gpm_ccemailID"].ToString();
                // The cc entry repeats the whole header-plus-recipient sequence. The result is a
                // second, independent email record rather than a cc recipient on the first one.
                if (ccEmailId != "" && mailid != "")
                {

                    string contactid = System.Web.HttpContext.Current.Session["usercontactID"].ToString();

                    DataTable dtCompany = GetDataTable(" tbl_master_company  ", "*", "cmp_id=(select emp_organization from tbl_trans_employeectc where emp_cntId='" + contactid + "' and emp_effectiveuntil is null)");
                    string CompanyId = dtCompany.Rows[0]["cmp_internalid"].ToString();
                    DataTable dtSegment = GetDataTable(" tbl_master_segment  ", "*", "seg_id='" + HttpContext.Current.Session["userlastsegment"].ToString() + "'");
                    string segmentName = dtSegment.Rows[0]["seg_name"].ToString();

                    DataTable dtcmpName = GetDataTable(" tbl_master_company  ", "cmp_Name", "cmp_internalid='" + HttpContext.Current.Session["LastCompany"] + "' ");
                    string CmpName = dtcmpName.Rows[0]["cmp_Name"].ToString();
                    string senderemail = "";

                    String[,] getId = GetFieldValue(" tbl_master_user,tbl_master_email ", " eml_email  AS EmployId", " user_contactId=eml_cntId and eml_type='Official' and user_id = " + HttpContext.Current.Session["userid"], 1);
                    if (getId[0, 0] != "n")
                    {
                        senderemail = getId[0, 0];
                    }

                    using (SqlConnection sqlCon = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
                    {
                        sqlCon.Open();

                        SqlCommand cmd = new SqlCommand("InsertTransEmail", sqlCon);
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Emails_SenderEmailID", senderemail);
                        cmd.Parameters.AddWithValue("@Emails_Subject", Subject);
                        cmd.Parameters.AddWithValue("@Emails_Content", "<table width=\"100%\"><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Company Name: " + CmpName + "</td></tr><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">" + Subject + "</td></tr> <tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Segment: " + segmentName + "</td></tr><tr><td>" + emailbdy + "</td></tr></table>");
                        cmd.Parameters.AddWithValue("@Emails_HasAttachement", Attachment);
                        cmd.Parameters.AddWithValue("@Emails_CreateApplication", Application);
                        cmd.Parameters.AddWithValue("@Emails_CreateUser", System.Web.HttpContext.Current.Session["userid"]);
                        cmd.Parameters.AddWithValue("@Emails_Type", "N");
                        cmd.Parameters.AddWithValue("@Emails_CompanyID", System.Web.HttpContext.Current.Session["LastCompany"].ToString());
                        cmd.Parameters.AddWithValue("@Emails_Segment", segmentName);
                        SqlParameter Param;
                        Param = new SqlParameter("@result", SqlDbType.BigInt);
                        Param.Direction = ParameterDirection.Output;
                        cmd.Parameters.Add(Param);
                        cmd.ExecuteNonQuery();
                        string returnValue = Param.Value.ToString();
                        // The cc address is stored with recipient type TO, under its own header
                        // id.
                        string val = "'" + returnValue + "','" + EscapeSqlLiteral(branchContact) + "','" + EscapeSqlLiteral(ccEmailId) + "','TO','" + System.DateTime.Now.ToString("s") + "','P'";
                        InsurtFieldValue("Trans_EmailRecipients", "EmailRecipients_MainID,EmailRecipients_ContactLeadID,EmailRecipients_RecipientEmailID,EmailRecipients_RecipientType,EmailRecipients_SendDateTime,EmailRecipients_Status", val);


                    }
                }

            }

            // True only means that no exception occurred. It does not mean that any row was
            // inserted.
            return true;

        }
        catch (Exception)
        {
            return false;
        }


    }

    #endregion

    #region Attachment mail

    /// <summary>
    /// Builds and sends one MailMessage synchronously through SmtpClient. Send failures are
    /// swallowed and the caller gets no signal. Address parsing errors, however, happen before the
    /// try and are thrown to the caller.
    /// </summary>
    public void SendattachmentMail(string TargetIds, string sendermail, DataTable attachmentDetails, string subject, string message, string CC, string BCc, string template)
    {

        MailMessage mail = new MailMessage();
        // Recipients are comma-separated. An empty TargetIds gives one empty entry, which the
        // MailAddress constructor rejects with an exception.
        string[] Recieverids = TargetIds.Split(',');

        string email = "";
        string Username = "";

        for (int i = 0; i < Recieverids.Length; i++)
        {
            string[] split = Recieverids[i].Split('<');
            if (split.Length == 1)
            {
                email = split[0];
                Username = "";
            }
            else
            {
                // Drops the last character, expected to be the closing '>'. The name part is
                // trimmed, but the address part is not.
                email = split[1].Substring(0, split[1].Length - 1);
                Username = split[0].Trim();
            }
            mail.To.Add(new MailAddress(email, Username));
        }
        mail.From = new MailAddress(sendermail);
        // CC and BCC use the same parsing as the To list, and each is skipped entirely when it is
        // an empty string.
        if (CC != "")
        {
            string[] CCId = CC.Split(',');
            string ccids = "";
            string ccname = "";

            for (int i = 0; i < CCId.Length; i++)
            {
                string[] splitcc = CCId[i].Split('<');
                if (splitcc.Length == 1)
                {
                    ccids = splitcc[0];
                    ccname = "";
                }
                else
                {
                    ccids = splitcc[1].Substring(0, splitcc[1].Length - 1);
                    ccname = splitcc[0].Trim();
                }
                mail.CC.Add(new MailAddress(ccids, ccname));
            }
        }

        if (BCc != "")
        {
            string[] BCCid = BCc.Split(',');
            string bccids = "";
            string bccname = "";

            for (int i = 0; i < BCCid.Length; i++)
            {
                string[] splitBcc = BCCid[i].Split('<');
                if (splitBcc.Length == 1)
                {
                    bccids = splitBcc[0];
                    bccname = "";
                }
                else
                {
                    bccids = splitBcc[1].Substring(0, splitBcc[1].Length - 1);
                    bccname = splitBcc[0].Trim();
                }
                mail.Bcc.Add(new MailAddress(bccids, bccname));
            }
        }

       

        mail.Subject = subject;

        // A null table means no attachments. Otherwise each row's filepathServer value, trimmed,
        // must name a file the server can open.
        if (attachmentDetails != null)
        {
            for (int k = 0; k < attachmentDetails.Rows.Count; k++)
            {
                mail.Attachments.Add(new Attachment(attachmentDetails.Rows[k]["filepathServer"].ToString().Trim()));
            }
        }
        mail.IsBodyHtml = true;
        // The caller's message is inserted as raw HTML into the second row of a table, so any
        // markup in it is rendered by the mail client.
        mail.Body = "<table border='0' + cellpadding='3' cellspacing='3' width= '100%' font-weight= 'normal' font-size= '8pt'  color= 'black' font-style= normal font-family= 'Verdana'>";
        mail.Body += "<tr><td colspan='2' bordercolor= 'tan' borderwidth='1px' valign='top'  background-color= 'antiquewhite' text-align: 'center' >    </td></tr>";
        mail.Body = mail.Body + "<tr><td bordercolor='tan' borderwidth='1px' background-color= 'antiquewhite' text-align = 'left' > " + message + " </td></tr>";
       
        mail.Body += "</table>";

        // The host comes from the SmtpHost app setting, and the connection uses port 587 with SSL
        // enabled.
        SmtpClient smtp = new SmtpClient(ConfigurationManager.AppSettings["SmtpHost"]);
        smtp.Port = 587;
        smtp.Credentials = new System.Net.NetworkCredential("SMTP_USERNAME", "SMTP_PASSWORD");
        smtp.EnableSsl = true;
        // The message is disposed on both paths. Disposing a MailMessage also disposes its
        // attachments, which releases the open file handles.
        try
        {
            smtp.Send(mail);
            mail.Dispose();
        }
        catch (Exception)
        {
            mail.Dispose();
            return;
        }

    }

    #endregion

    #region Last activity in menu

    /// <summary>
    /// Accumulator for getLastActivity. It is kept on the instance so that the recursive calls can
    /// append to the same string.
    /// </summary>
    string lastActivityMenuNames;
    /// <summary>
    /// Walks up the menu tree from the menu id BranchId. For each level it appends the menu name
    /// plus a comma, then recurses on the parent id. The result is the accumulated name list.
    /// </summary>
    public string getLastActivity(string BranchId, string ListOfUser, int Count)
    {
        // Only an outer call with Count 0 resets the accumulator. Any other Count continues the
        // names left by an earlier call on this instance.
        if (Count == 0)
        {
            lastActivityMenuNames = "";
        }
        // Recursive calls always receive 1, so they never reset the accumulator.
        Count = 1;
        DataTable dt = GetDataTable(" tbl_trans_menu ", " mun_parentid,mnu_menuName ", " mnu_id= '" + EscapeSqlLiteral(BranchId) + "'");
        if (dt.Rows.Count != 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                ListOfUser = ListOfUser + dt.Rows[i][0].ToString() + ",";
                lastActivityMenuNames = lastActivityMenuNames + dt.Rows[i][1].ToString() + ",";

                // Example: menu 12 named Reports has parent 3 named Main, and id 3's parent
                // matches no row. The chain then returns "Reports,Main,". Recursion stops when a
                // lookup finds no row.
                getLastActivity(dt.Rows[i][0].ToString(), ListOfUser, Count);
            }
        }
        return lastActivityMenuNames;
    }

    #endregion

    #region Generic email template

    /// <summary>
    /// Fills a stored template with one contact's data. The procedure supplies the values, and
    /// master_templateDetails supplies the template text and its usage code. An empty string is
    /// returned when either lookup has no rows.
    /// </summary>
    public string GenerateGenericTemplate(string TepmlateID, string contactID)
    {
        DataSet dsTemplate = new DataSet();
        DataTable dtTemplate = new DataTable();
        using (SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["DBConnectionDefault"]))
        {
            using (SqlDataAdapter sda = new SqlDataAdapter("Fetch_TemplateReservedWord", con))
            {
                sda.SelectCommand.Parameters.AddWithValue("@TemplateID", TepmlateID);
                sda.SelectCommand.Parameters.AddWithValue("@ContactID", contactID);
                sda.SelectCommand.Parameters.AddWithValue("@CompanyID", System.Web.HttpContext.Current.Session["LastCompany"].ToString());
                sda.SelectCommand.CommandType = CommandType.StoredProcedure;
                // A connection created just above is always closed, so this opens it before Fill.
                // The using blocks close it afterwards.
                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                dsTemplate.Reset();
                sda.Fill(dsTemplate);
                // Only the first result set is used, and only its first row is read below.
                dtTemplate = dsTemplate.Tables[0];
            }
        }
        DataTable dt =
    GetDataTable("master_templateDetails", " TMPLT_USEDFOR,TMPLT_CONTENT  ", "Tmplt_ID='" + EscapeSqlLiteral(TepmlateID) + "'");
        string ReplaceContent = string.Empty;
        // Both lookups must have rows. For a usage code other than CL, EM, CD or ND, the raw
        // template text is returned unchanged.
        if (dt.Rows.Count > 0 && dtTemplate.Rows.Count > 0)
        {
            ReplaceContent = dt.Rows[0]["TMPLT_CONTENT"].ToString();

            // CL and EM templates get the full placeholder set, including the separate name parts,
            // country, dialling codes, mobile, birth date and agreement date.
            if (dt.Rows[0]["TMPLT_USEDFOR"].ToString() == "CL" || dt.Rows[0]["TMPLT_USEDFOR"].ToString() == "EM")
            {
                // Each Replace swaps every occurrence of the exact, case-sensitive marker. Markers
                // not in the text are left alone.
                ReplaceContent = ReplaceContent.ToString().Replace("#Salutation#", dtTemplate.Rows[0]["Salutation"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#FirstName#", dtTemplate.Rows[0]["FirstName"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#MiddleName#", dtTemplate.Rows[0]["MiddleName"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#LastName#", dtTemplate.Rows[0]["LastName"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#ClientID#", dtTemplate.Rows[0]["ClientCode"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#Addres1#", dtTemplate.Rows[0]["Addres1"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#Addres2#", dtTemplate.Rows[0]["Addres2"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#Addres3#", dtTemplate.Rows[0]["Addres3"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#City#", dtTemplate.Rows[0]["City"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#State#", dtTemplate.Rows[0]["State"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#Country#", dtTemplate.Rows[0]["Country"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#Pin#", dtTemplate.Rows[0]["Pin"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#ISDCode#", dtTemplate.Rows[0]["ISDCode"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#STDCode#", dtTemplate.Rows[0]["STDCode"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#TelephoneNumber#", dtTemplate.Rows[0]["TelephoneNumber"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#MobNumber#", dtTemplate.Rows[0]["MobNumber"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#DateOfBirth#", dtTemplate.Rows[0]["DateOfBirth"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#ClientAgrementDate#", dtTemplate.Rows[0]["ClientAgrementDate"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#PANNumber#", dtTemplate.Rows[0]["PANNumber"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#CurrentDate#", dtTemplate.Rows[0]["CurrentDate"].ToString());
            }
            else if (dt.Rows[0]["TMPLT_USEDFOR"].ToString() == "CD")
            {
                // In CD templates #ClientName# is filled from FirstName alone, not from the full
                // name.
                ReplaceContent = ReplaceContent.ToString().Replace("#ClientName#", dtTemplate.Rows[0]["FirstName"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#ClientID#", dtTemplate.Rows[0]["ClientCode"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#Addres1#", dtTemplate.Rows[0]["Addres1"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#Addres2#", dtTemplate.Rows[0]["Addres2"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#Addres3#", dtTemplate.Rows[0]["Addres3"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#City#", dtTemplate.Rows[0]["City"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#State#", dtTemplate.Rows[0]["State"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#Pin#", dtTemplate.Rows[0]["Pin"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#TelephoneNumber#", dtTemplate.Rows[0]["TelephoneNumber"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#PANNumber#", dtTemplate.Rows[0]["PANNumber"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#CurrentDate#", dtTemplate.Rows[0]["CurrentDate"].ToString());
            }
            else if (dt.Rows[0]["TMPLT_USEDFOR"].ToString() == "ND")
            {
                // ND handles the same markers as CD except #State#, which stays in the text.
                ReplaceContent = ReplaceContent.ToString().Replace("#ClientName#", dtTemplate.Rows[0]["FirstName"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#ClientID#", dtTemplate.Rows[0]["ClientCode"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#Addres1#", dtTemplate.Rows[0]["Addres1"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#Addres2#", dtTemplate.Rows[0]["Addres2"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#Addres3#", dtTemplate.Rows[0]["Addres3"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#City#", dtTemplate.Rows[0]["City"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#Pin#", dtTemplate.Rows[0]["Pin"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#TelephoneNumber#", dtTemplate.Rows[0]["TelephoneNumber"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#PANNumber#", dtTemplate.Rows[0]["PANNumber"].ToString());
                ReplaceContent = ReplaceContent.ToString().Replace("#CurrentDate#", dtTemplate.Rows[0]["CurrentDate"].ToString());
            }
        }
        return ReplaceContent;
    }

    #endregion
    /// <summary>
    /// Reads the current time from the database server rather than the web server. If no row comes
    /// back, or reading fails, it returns 1900-01-01.
    /// </summary>
    public DateTime GetDate()
    {
        DateTime mdate;
        mdate = Convert.ToDateTime("1900-01-01");
        string strSQLQuery = "Select Getdate()";

        // The reader is closed in the try, the catch and the finally. Any exception while reading
        // is swallowed, and the default value is returned.
        SqlDataReader reader = GetReader(strSQLQuery);
        try
        {
            while (reader.Read())
            {
                // When several rows come back, the last one wins. This query returns a single row.
                if (reader[0] != null)
                {
                    mdate = Convert.ToDateTime(reader[0].ToString());
                }
            }
            reader.Close();
        }
        catch
        {
            reader.Close();
        }
        finally { reader.Close(); }


        return mdate;
    }
    /// <summary>
    /// Returns the server time as text in SQL Server CONVERT style StringFormatNumericValue. For
    /// example, style 103 gives dd/mm/yyyy. No row, or a read error, returns an empty string.
    /// </summary>
    public string GetDate(int StringFormatNumericValue)
    {
        string mdate = string.Empty;
        // Because the parameter is an int, only digits can reach the query text.
        string strSQLQuery = "Select Convert(Varchar,Getdate()," + StringFormatNumericValue.ToString().Trim() + ")";

        SqlDataReader reader = GetReader(strSQLQuery);
        try
        {
            while (reader.Read())
            {
                if (reader[0] != null)
                {
                    mdate = reader[0].ToString();
                }
            }
            reader.Close();
        }
        catch
        {
            reader.Close();
        }
        finally { reader.Close(); }


        return mdate;
    }
    /// <summary>
    /// Converts a date string containing "UTC" on the server. The mode is chosen by the enum
    /// value's name, so any enum type with a member named UTCToDateTime, UTCToOnlyDate or
    /// UTCToOnlyTime works. A null or blank string returns empty without querying.
    /// </summary>
    public string GetDate(Enum DateConvertFrom, string DateString)
    {

        string mdate = string.Empty;
        string strSQLQuery = string.Empty;

        if (DateString != null && DateString.Trim() != string.Empty)
        {
            DateString = EscapeSqlLiteral(DateString);
            // For any other name, no query text is built before the reader call below.
            if (DateConvertFrom.ToString() == "UTCToDateTime")
            {
                // With p as the 1-based position of "UTC", the text keeps characters 5 through p-2
                // and everything from p+8 on. That drops the first four characters, the character
                // before "UTC", and the eight characters starting at "UTC". The remainder is cast
                // to DATETIME.
                strSQLQuery = @"SELECT 
            CAST(SUBSTRING('" + DateString + "', 5, CHARINDEX('UTC','" + DateString + "',1)-6) + SUBSTRING('" + DateString + "',CHARINDEX('UTC','" + DateString + "',1)+8,8000) AS DATETIME)";
            }
            else if (DateConvertFrom.ToString() == "UTCToOnlyDate")
            {
                // DATEADD(dd, 0, DATEDIFF(dd, 0, x)) counts whole days from day zero and adds them
                // back. This cuts the time to midnight while keeping the date.
                strSQLQuery = @"Select (DATEADD(dd, 0, DATEDIFF(dd, 0, CAST(SUBSTRING('" + DateString + "', 5, CHARINDEX('UTC','" + DateString + "',1)-6) + SUBSTRING('" + DateString + "',CHARINDEX('UTC','" + DateString + "',1)+8,8000) AS DATETIME))))";

            }
            else if (DateConvertFrom.ToString() == "UTCToOnlyTime")
            {
                // CONVERT style 108 formats the time as hh:mi:ss, which is why the target is
                // exactly Varchar(8).
                strSQLQuery = @"SELECT 
            Convert(Varchar(8),CAST(SUBSTRING('" + DateString + "', 5, CHARINDEX('UTC','" + DateString + "',1)-6) + SUBSTRING('" + DateString + "',CHARINDEX('UTC','" + DateString + "',1)+8,8000) AS DATETIME),108) [DateTime]";
            }

            SqlDataReader reader = GetReader(strSQLQuery);
            try
            {
                while (reader.Read())
                {
                    if (reader[0] != null)
                    {
                        mdate = reader[0].ToString();
                    }
                }
                reader.Close();
            }
            catch
            {
                reader.Close();
            }
            finally { reader.Close(); }

        }
        // Empty when the input was blank, no row came back, or reading failed.
        return mdate;
    }



    /// <summary>
    /// Sets only these login-related keys to null. Any other session values and the session itself
    /// remain. Code that later reads one of these keys with ToString() will throw.
    /// </summary>
    public void ClearAllSession()
    {
        HttpContext.Current.Session["userid"] = null;
        HttpContext.Current.Session["username"] = null;
        HttpContext.Current.Session["userpassword"] = null;
        HttpContext.Current.Session["usercontactID"] = null;
        HttpContext.Current.Session["userbranchID"] = null;
        HttpContext.Current.Session["usergoup"] = null;
        HttpContext.Current.Session["userlastsegment"] = null;
        HttpContext.Current.Session["userContactType"] = null;
        HttpContext.Current.Session["TimeForTickerDisplay"] = null;
        HttpContext.Current.Session["EmployeeID"] = null;
        HttpContext.Current.Session["EntryProfileType"] = null;
        HttpContext.Current.Session["LastCompany"] = null;
        HttpContext.Current.Session["LastFinYear"] = null;
        HttpContext.Current.Session["LastSettNo"] = null;
    }
}
