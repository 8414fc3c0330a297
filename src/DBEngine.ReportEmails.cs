/*
 * Queues report notification emails by writing database rows, not by sending mail itself. Each
 * method here finds a recipient address from a branch, group or contact record. It then builds an
 * HTML body headed by company name, subject and segment, and calls the InsertTransEmail stored
 * procedure. Last, it inserts a Trans_EmailRecipients row keyed by the value the procedure returns
 * in @result. Every method needs a live HTTP request and session, since the menu id, segment,
 * company, user and contact all come from HttpContext.Current. Any exception inside the try block
 * gives false; a normal run gives true even when nothing was written.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class DBEngine
{
    // Doing with Email name.First Email id is not there just simple mail with notification...
    public bool SendReportBrportfolio(string emailbdy, string mailid,string  billdate,string Subject,string branchContact)
    {
        // Writes an email to a branch found by its label. Then, if a group record holds that
        // branch's address, it writes a second email to the group's cc address. The mailid
        // argument must be a branch label in the form matched below. An empty mailid writes
        // nothing and still returns true. The extra engine built here reads the same
        // DBConnectionDefault setting and is used only for the group lookup.
        DBEngine objEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);

        // Every email written by this method is marked as having no attachment.
        string HasAttachment = "N";
        string Url = System.Web.HttpContext.Current.Request.Url.ToString();
        string[] UrlParts = Url.ToString().Split('/');
        // Matches any menu link that contains the page name within the user's last segment. When
        // several links match, the first row returned supplies the id.
        DataTable dt_app = GetDataTable(" tbl_trans_menu ", "mnu_id ", " mnu_menuLink like '%" + EscapeSqlLiteral(UrlParts[5].Split('?')[0]) + "%' and mnu_segmentid='" + System.Web.HttpContext.Current.Session["userlastsegment"] + "'");
        string app;
        if (dt_app.Rows.Count != 0)
        {
            // The menu id is stored as Emails_CreateApplication on every email this call writes.
            app = dt_app.Rows[0]["mnu_id"].ToString();
        }
        else
        {
            // With no matching menu, Emails_CreateApplication is written as an empty string.
            app = "";
        }
        try
        {

            // An empty mailid skips the branch email here and the cc email below, because the cc
            // block also requires a non-empty mailid.
            if (mailid != "")
            {
                /*Email code Change From name to EmailID on 31-03-2017*/
                DataTable dt_email = GetDataTable("tbl_master_branch", "branch_cpemail", "rtrim(ltrim(branch_description)) +'['+rtrim(ltrim(branch_code))+']' = '" + EscapeSqlLiteral(mailid.ToString().Trim()) + "'");
                // The branch is matched on its trimmed description followed by its trimmed code in
                // square brackets. So a branch with description " North " and code "NB1" matches
                // mailid "North[NB1]". If no branch matches, Rows[0] throws and the method returns
                // false. mailid is then replaced by the branch contact email, and the cc lookup
                // below depends on that.
                mailid = dt_email.Rows[0]["branch_cpemail"].ToString();


                // The logged-in contact's organisation is the company whose cmp_id equals
                // emp_organization on the employee row that has no end date. The scalar subquery
                // fails if more than one open row exists, and no matching company makes Rows[0]
                // throw.
                string emp = System.Web.HttpContext.Current.Session["usercontactID"].ToString();
                DataTable dt_org = GetDataTable(" tbl_master_company  ", "*", "cmp_id=(select emp_organization from tbl_trans_employeectc where emp_cntId='" + emp + "' and emp_effectiveuntil is null)");
                string intarnalid = dt_org.Rows[0]["cmp_internalid"].ToString();
                // The segment name comes from the session's last segment. It goes into the body
                // header and also into Emails_Segment.
                DataTable dtSeg = GetDataTable(" tbl_master_segment  ", "*", "seg_id='" + System.Web.HttpContext.Current.Session["userlastsegment"].ToString() + "'");
                string Segment = dtSeg.Rows[0]["seg_name"].ToString();
                // The company name shown in the body comes from the session's LastCompany internal
                // id, which is also passed as Emails_CompanyID.
                DataTable dtCompanyName = GetDataTable(" tbl_master_company  ", "cmp_Name", "cmp_internalid='" + System.Web.HttpContext.Current.Session["LastCompany"] + "' ");
                string compnyName = dtCompanyName.Rows[0]["cmp_Name"].ToString();

                string EmployId = "";
                //Email of the employee who is logged in
                string[,] empoyid = GetFieldValue(" tbl_master_user,tbl_master_email ", " eml_email  AS EmployId", " user_contactId=eml_cntId and eml_type='Official' and user_id = " + System.Web.HttpContext.Current.Session["userid"], 1);
                // The first cell from GetFieldValue is used as the sender address unless it is
                // "n", in which case the sender stays an empty string.
                if (empoyid[0, 0] != "n")
                {
                    EmployId = empoyid[0, 0];
                }

                // A connection is opened for each email and closed when the using block ends. The
                // recipient insert goes through InsurtFieldValue only after ExecuteNonQuery has
                // returned.
                using (SqlConnection sqlConnection = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]))
                {
                    sqlConnection.Open();

                    // InsertTransEmail runs as a stored procedure with named parameters, so the
                    // subject and body are passed as values, not spliced into SQL text.
                    SqlCommand sqlCommand = new SqlCommand("InsertTransEmail", sqlConnection);
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.Parameters.AddWithValue("@Emails_SenderEmailID", EmployId);
                    sqlCommand.Parameters.AddWithValue("@Emails_Subject", Subject);
                    // The body is a one-column HTML table: company name, subject and segment in
                    // bold 12px rows, then the caller's emailbdy placed as given in the last cell.
                    // Any markup inside emailbdy therefore becomes part of the email's HTML.
                    sqlCommand.Parameters.AddWithValue("@Emails_Content", "<table width=\"100%\"><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Company Name: " + compnyName + "</td></tr><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">" + Subject + "</td></tr> <tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Segment: " + Segment + "</td></tr><tr><td>" + emailbdy + "</td></tr></table>");
                    sqlCommand.Parameters.AddWithValue("@Emails_HasAttachement", HasAttachment);
                    sqlCommand.Parameters.AddWithValue("@Emails_CreateApplication", app);
                    sqlCommand.Parameters.AddWithValue("@Emails_CreateUser", System.Web.HttpContext.Current.Session["userid"]);
                    // Every email written in this part carries type N.
                    sqlCommand.Parameters.AddWithValue("@Emails_Type", "N");
                    sqlCommand.Parameters.AddWithValue("@Emails_CompanyID", System.Web.HttpContext.Current.Session["LastCompany"].ToString());
                    sqlCommand.Parameters.AddWithValue("@Emails_Segment", Segment);
                    // @result is declared as a BigInt output. Its value after ExecuteNonQuery
                    // links the recipient row to this email through EmailRecipients_MainID.
                    SqlParameter returnParameter = new SqlParameter("@result", SqlDbType.BigInt);
                    returnParameter.Direction = ParameterDirection.Output;
                    sqlCommand.Parameters.Add(returnParameter);
                    sqlCommand.ExecuteNonQuery();

                    // If the procedure leaves @result null, Value is DBNull and ToString yields an
                    // empty string, which is then written as the main id.
                    string result = returnParameter.Value.ToString();
                    // Values follow the column order below: main id, branchContact as
                    // ContactLeadID, the branch address, recipient type TO, the current local time
                    // in sortable yyyy-MM-ddTHH:mm:ss form, and status P. Text values go through
                    // EscapeSqlLiteral before being wrapped in single quotes.
                    string emailParameters = "'" + result + "','" + EscapeSqlLiteral(branchContact) + "','" + EscapeSqlLiteral(mailid) + "','TO','" + System.DateTime.Now.ToString("s") + "','P'";
                    InsurtFieldValue("Trans_EmailRecipients", "EmailRecipients_MainID,EmailRecipients_ContactLeadID,EmailRecipients_RecipientEmailID,EmailRecipients_RecipientType,EmailRecipients_SendDateTime,EmailRecipients_Status", emailParameters);

                }
            }
            // This lookup uses mailid as it stands after the branch block, so it matches a group
            // whose gpm_emailID equals the branch contact address. If several groups share that
            // address, top 1 keeps only one of them.
            DataTable grpdt = objEngine.GetDataTable(" TBL_MASTER_GROUPMASTER ", "top 1 *", "gpm_emailID='" + EscapeSqlLiteral(mailid.ToString().Trim()) + "' ");
            if (grpdt.Rows.Count > 0)
            {
                // A group with an empty cc address adds no second email.
                string ccMail = grpdt.Rows[0]["gpm_ccemailID"].ToString();
                if (ccMail != "" && mailid != "")
                {

                    // Repeats the header, sender and procedure steps of the branch block, so the
                    // cc recipient gets its own email row and id rather than joining the first
                    // email.
                    string emp = System.Web.HttpContext.Current.Session["usercontactID"].ToString();
                    DataTable dt_org = GetDataTable(" tbl_master_company  ", "*", "cmp_id=(select emp_organization from tbl_trans_employeectc where emp_cntId='" + emp + "' and emp_effectiveuntil is null)");
                    string intarnalid = dt_org.Rows[0]["cmp_internalid"].ToString();
                    DataTable dtSeg = GetDataTable(" tbl_master_segment  ", "*", "seg_id='" + System.Web.HttpContext.Current.Session["userlastsegment"].ToString() + "'");
                    string Segment = dtSeg.Rows[0]["seg_name"].ToString();
                    DataTable dtCompanyName = GetDataTable(" tbl_master_company  ", "cmp_Name", "cmp_internalid='" + System.Web.HttpContext.Current.Session["LastCompany"] + "' ");
                    string compnyName = dtCompanyName.Rows[0]["cmp_Name"].ToString();

                    string EmployId = "";
                    //Email of the employee who is logged in
                    string[,] empoyid = GetFieldValue(" tbl_master_user,tbl_master_email ", " eml_email  AS EmployId", " user_contactId=eml_cntId and eml_type='Official' and user_id = " + System.Web.HttpContext.Current.Session["userid"], 1);
                    if (empoyid[0, 0] != "n")
                    {
                        EmployId = empoyid[0, 0];
                    }

                    using (SqlConnection sqlConnection = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]))
                    {
                        sqlConnection.Open();

                        SqlCommand sqlCommand = new SqlCommand("InsertTransEmail", sqlConnection);
                        sqlCommand.CommandType = CommandType.StoredProcedure;
                        sqlCommand.Parameters.AddWithValue("@Emails_SenderEmailID", EmployId);
                        sqlCommand.Parameters.AddWithValue("@Emails_Subject", Subject);
                        sqlCommand.Parameters.AddWithValue("@Emails_Content", "<table width=\"100%\"><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Company Name: " + compnyName + "</td></tr><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">" + Subject + "</td></tr> <tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Segment: " + Segment + "</td></tr><tr><td>" + emailbdy + "</td></tr></table>");
                        sqlCommand.Parameters.AddWithValue("@Emails_HasAttachement", HasAttachment);
                        sqlCommand.Parameters.AddWithValue("@Emails_CreateApplication", app);
                        sqlCommand.Parameters.AddWithValue("@Emails_CreateUser", System.Web.HttpContext.Current.Session["userid"]);
                        sqlCommand.Parameters.AddWithValue("@Emails_Type", "N");
                        sqlCommand.Parameters.AddWithValue("@Emails_CompanyID", System.Web.HttpContext.Current.Session["LastCompany"].ToString());
                        sqlCommand.Parameters.AddWithValue("@Emails_Segment", Segment);
                        SqlParameter returnParameter = new SqlParameter("@result", SqlDbType.BigInt);
                        returnParameter.Direction = ParameterDirection.Output;
                        sqlCommand.Parameters.Add(returnParameter);
                        sqlCommand.ExecuteNonQuery();

                        string result = returnParameter.Value.ToString();
                        // The cc row reuses branchContact as ContactLeadID and records the cc
                        // address with recipient type TO, the same type as the main recipient.
                        string emailParameters = "'" + result + "','" + EscapeSqlLiteral(branchContact) + "','" + EscapeSqlLiteral(ccMail) + "','TO','" + System.DateTime.Now.ToString("s") + "','P'";
                        InsurtFieldValue("Trans_EmailRecipients", "EmailRecipients_MainID,EmailRecipients_ContactLeadID,EmailRecipients_RecipientEmailID,EmailRecipients_RecipientType,EmailRecipients_SendDateTime,EmailRecipients_Status", emailParameters);

                    }
                }
            }
        }
        catch (Exception e)
        {
            // Any failure, such as an empty lookup or a database error, returns false. Rows
            // already written by the branch block stay in the tables.
            return false;

        }



        // A true result only means no exception was thrown, not that a row was written.
        return true;

    }


    // Sending with Email id
    public bool SendReportBrportfoliogroup(string emailbdy, string mailid, string billdate, string Subject, string branchContact)
    {
        // Writes an email to a group's own address and then to that group's cc address. Here
        // branchContact is the group id, matched against gpm_id. mailid is only a fallback: it is
        // kept when the group's gpm_emailid is blank, and it is then used for the cc lookup.
        DBEngine objEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);

        string HasAttachment = "N";
        string Url = System.Web.HttpContext.Current.Request.Url.ToString();
        string[] UrlParts = Url.ToString().Split('/');
        // Same menu lookup as in the branch method, so UrlParts[5] must exist or the exception
        // escapes before the try.
        DataTable dt_app = GetDataTable(" tbl_trans_menu ", "mnu_id ", " mnu_menuLink like '%" + EscapeSqlLiteral(UrlParts[5].Split('?')[0]) + "%' and mnu_segmentid='" + System.Web.HttpContext.Current.Session["userlastsegment"] + "'");
        string app;
        if (dt_app.Rows.Count != 0)
        {
            app = dt_app.Rows[0]["mnu_id"].ToString();
        }
        else
        {
            app = "";
        }
        try
        {
            // A group id with no matching row makes Rows[0] throw, so the method returns false
            // without writing anything.
            DataTable dt_email = GetDataTable("tbl_master_groupmaster", "gpm_emailid", "gpm_id='" + EscapeSqlLiteral(branchContact) + "'");
            // A blank or whitespace-only group address skips the first email but not the cc lookup
            // below.
            if (dt_email.Rows[0]["gpm_emailid"].ToString().Trim().Length > 0)
            {
                // mailid now holds the group's address without trimming, and this value is what
                // the cc lookup compares after its own trim.
                mailid = dt_email.Rows[0]["gpm_emailid"].ToString();

                string emp = System.Web.HttpContext.Current.Session["usercontactID"].ToString();
                DataTable dt_org = GetDataTable(" tbl_master_company  ", "*", "cmp_id=(select emp_organization from tbl_trans_employeectc where emp_cntId='" + emp + "' and emp_effectiveuntil is null)");
                string intarnalid = dt_org.Rows[0]["cmp_internalid"].ToString();
                DataTable dtSeg = GetDataTable(" tbl_master_segment  ", "*", "seg_id='" + System.Web.HttpContext.Current.Session["userlastsegment"].ToString() + "'");
                string Segment = dtSeg.Rows[0]["seg_name"].ToString();
                DataTable dtCompanyName = GetDataTable(" tbl_master_company  ", "cmp_Name", "cmp_internalid='" + System.Web.HttpContext.Current.Session["LastCompany"] + "' ");
                string compnyName = dtCompanyName.Rows[0]["cmp_Name"].ToString();

                string EmployId = "";
                //Email of the employee who is logged in
                string[,] empoyid = GetFieldValue(" tbl_master_user,tbl_master_email ", " eml_email  AS EmployId", " user_contactId=eml_cntId and eml_type='Official' and user_id = " + System.Web.HttpContext.Current.Session["userid"], 1);
                if (empoyid[0, 0] != "n")
                {
                    EmployId = empoyid[0, 0];
                }

                using (SqlConnection sqlConnection = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]))
                {
                    sqlConnection.Open();

                    SqlCommand sqlCommand = new SqlCommand("InsertTransEmail", sqlConnection);
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.Parameters.AddWithValue("@Emails_SenderEmailID", EmployId);
                    sqlCommand.Parameters.AddWithValue("@Emails_Subject", Subject);
                    sqlCommand.Parameters.AddWithValue("@Emails_Content", "<table width=\"100%\"><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Company Name: " + compnyName + "</td></tr><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">" + Subject + "</td></tr> <tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Segment: " + Segment + "</td></tr><tr><td>" + emailbdy + "</td></tr></table>");
                    sqlCommand.Parameters.AddWithValue("@Emails_HasAttachement", HasAttachment);
                    sqlCommand.Parameters.AddWithValue("@Emails_CreateApplication", app);
                    sqlCommand.Parameters.AddWithValue("@Emails_CreateUser", System.Web.HttpContext.Current.Session["userid"]);
                    sqlCommand.Parameters.AddWithValue("@Emails_Type", "N");
                    sqlCommand.Parameters.AddWithValue("@Emails_CompanyID", System.Web.HttpContext.Current.Session["LastCompany"].ToString());
                    sqlCommand.Parameters.AddWithValue("@Emails_Segment", Segment);
                    SqlParameter returnParameter = new SqlParameter("@result", SqlDbType.BigInt);
                    returnParameter.Direction = ParameterDirection.Output;
                    sqlCommand.Parameters.Add(returnParameter);
                    sqlCommand.ExecuteNonQuery();

                    string result = returnParameter.Value.ToString();
                    // The group id goes into ContactLeadID on both the main and the cc recipient
                    // rows.
                    string emailParameters = "'" + result + "','" + EscapeSqlLiteral(branchContact) + "','" + EscapeSqlLiteral(mailid) + "','TO','" + System.DateTime.Now.ToString("s") + "','P'";
                    InsurtFieldValue("Trans_EmailRecipients", "EmailRecipients_MainID,EmailRecipients_ContactLeadID,EmailRecipients_RecipientEmailID,EmailRecipients_RecipientType,EmailRecipients_SendDateTime,EmailRecipients_Status", emailParameters);

                }
            }

            // Only gpm_emailID is compared, so this can find the same group again or another group
            // with the same address. Its cc address becomes the second recipient.
            DataTable grpdt = objEngine.GetDataTable(" TBL_MASTER_GROUPMASTER ", "top 1 *", "gpm_emailID='" + EscapeSqlLiteral(mailid.ToString().Trim()) + "' ");
            if (grpdt.Rows.Count > 0)
            {
                string ccMail = grpdt.Rows[0]["gpm_ccemailID"].ToString();
                // With a blank group address and an empty mailid, the cc step is skipped and the
                // method returns true having written nothing.
                if (ccMail != "" && mailid != "")
                {

                    string emp = System.Web.HttpContext.Current.Session["usercontactID"].ToString();
                    DataTable dt_org = GetDataTable(" tbl_master_company  ", "*", "cmp_id=(select emp_organization from tbl_trans_employeectc where emp_cntId='" + emp + "' and emp_effectiveuntil is null)");
                    string intarnalid = dt_org.Rows[0]["cmp_internalid"].ToString();
                    DataTable dtSeg = GetDataTable(" tbl_master_segment  ", "*", "seg_id='" + System.Web.HttpContext.Current.Session["userlastsegment"].ToString() + "'");
                    string Segment = dtSeg.Rows[0]["seg_name"].ToString();
                    DataTable dtCompanyName = GetDataTable(" tbl_master_company  ", "cmp_Name", "cmp_internalid='" + System.Web.HttpContext.Current.Session["LastCompany"] + "' ");
                    string compnyName = dtCompanyName.Rows[0]["cmp_Name"].ToString();

                    string EmployId = "";
                    //Email of the employee who is logged in
                    string[,] empoyid = GetFieldValue(" tbl_master_user,tbl_master_email ", " eml_email  AS EmployId", " user_contactId=eml_cntId and eml_type='Official' and user_id = " + System.Web.HttpContext.Current.Session["userid"], 1);
                    if (empoyid[0, 0] != "n")
                    {
                        EmployId = empoyid[0, 0];
                    }

                    using (SqlConnection sqlConnection = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]))
                    {
                        sqlConnection.Open();

                        SqlCommand sqlCommand = new SqlCommand("InsertTransEmail", sqlConnection);
                        sqlCommand.CommandType = CommandType.StoredProcedure;
                        sqlCommand.Parameters.AddWithValue("@Emails_SenderEmailID", EmployId);
                        sqlCommand.Parameters.AddWithValue("@Emails_Subject", Subject);
                        sqlCommand.Parameters.AddWithValue("@Emails_Content", "<table width=\"100%\"><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Company Name: " + compnyName + "</td></tr><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">" + Subject + "</td></tr> <tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Segment: " + Segment + "</td></tr><tr><td>" + emailbdy + "</td></tr></table>");
                        sqlCommand.Parameters.AddWithValue("@Emails_HasAttachement", HasAttachment);
                        sqlCommand.Parameters.AddWithValue("@Emails_CreateApplication", app);
                        sqlCommand.Parameters.AddWithValue("@Emails_CreateUser", System.Web.HttpContext.Current.Session["userid"]);
                        sqlCommand.Parameters.AddWithValue("@Emails_Type", "N");
                        sqlCommand.Parameters.AddWithValue("@Emails_CompanyID", System.Web.HttpContext.Current.Session["LastCompany"].ToString());
                        sqlCommand.Parameters.AddWithValue("@Emails_Segment", Segment);
                        SqlParameter returnParameter = new SqlParameter("@result", SqlDbType.BigInt);
                        returnParameter.Direction = ParameterDirection.Output;
                        sqlCommand.Parameters.Add(returnParameter);
                        sqlCommand.ExecuteNonQuery();

                        string result = returnParameter.Value.ToString();
                        string emailParameters = "'" + result + "','" + EscapeSqlLiteral(branchContact) + "','" + EscapeSqlLiteral(ccMail) + "','TO','" + System.DateTime.Now.ToString("s") + "','P'";
                        InsurtFieldValue("Trans_EmailRecipients", "EmailRecipients_MainID,EmailRecipients_ContactLeadID,EmailRecipients_RecipientEmailID,EmailRecipients_RecipientType,EmailRecipients_SendDateTime,EmailRecipients_Status", emailParameters);

                    }
                }
            }

            
        }
        catch (Exception e)
        {
            // An error after the first email leaves that email's rows in place while the method
            // reports false.
            return false;

        }
        return true;

    }
    /// <summary>
    /// Writes an email to one contact's official address. contactid is matched against eml_cntId in
    /// tbl_master_email, and only the first Official row returned is used.
    /// </summary>
    public bool SendReportSt(string emailbdy, string contactid, string billdate, string Subject)
    {


        string HasAttachment = "N";
        string Url = System.Web.HttpContext.Current.Request.Url.ToString();
        string[] UrlParts = Url.ToString().Split('/');
        DataTable dt_app = GetDataTable(" tbl_trans_menu ", "mnu_id ", " mnu_menuLink like '%" + EscapeSqlLiteral(UrlParts[5].Split('?')[0]) + "%' and mnu_segmentid='" + System.Web.HttpContext.Current.Session["userlastsegment"] + "'");
        string app;
        if (dt_app.Rows.Count != 0)
        {
            app = dt_app.Rows[0]["mnu_id"].ToString();
        }
        else
        {
            app = "";
        }
        try
        {

            // A contact without an Official address row makes Rows[0] on the next line throw, so
            // the method returns false.
            DataTable dt_email = GetDataTable(" tbl_master_email ", "top 1 *", "eml_cntId='" + EscapeSqlLiteral(contactid) + "' and eml_type='Official'");
            // If the address row exists but eml_email is empty, nothing is written and the method
            // returns true.
            string useremail = dt_email.Rows[0]["eml_email"].ToString();


            if (useremail != "")
            {
                // The header, sender and procedure steps are the same as in the branch method;
                // only the recipient source differs.
                string emp = System.Web.HttpContext.Current.Session["usercontactID"].ToString();
                DataTable dt_org = GetDataTable(" tbl_master_company  ", "*", "cmp_id=(select emp_organization from tbl_trans_employeectc where emp_cntId='" + emp + "' and emp_effectiveuntil is null)");
                string intarnalid = dt_org.Rows[0]["cmp_internalid"].ToString();
                DataTable dtSeg = GetDataTable(" tbl_master_segment  ", "*", "seg_id='" + System.Web.HttpContext.Current.Session["userlastsegment"].ToString() + "'");
                string Segment = dtSeg.Rows[0]["seg_name"].ToString();
                DataTable dtCompanyName = GetDataTable(" tbl_master_company  ", "cmp_Name", "cmp_internalid='" + System.Web.HttpContext.Current.Session["LastCompany"] + "' ");
                string compnyName = dtCompanyName.Rows[0]["cmp_Name"].ToString();

                string EmployId = "";
                //Email of the employee who is logged in
                string[,] empoyid = GetFieldValue(" tbl_master_user,tbl_master_email ", " eml_email  AS EmployId", " user_contactId=eml_cntId and eml_type='Official' and user_id = " + System.Web.HttpContext.Current.Session["userid"], 1);
                if (empoyid[0, 0] != "n")
                {
                    EmployId = empoyid[0, 0];
                }

                using (SqlConnection sqlConnection = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]))
                {
                    sqlConnection.Open();

                    SqlCommand sqlCommand = new SqlCommand("InsertTransEmail", sqlConnection);
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.Parameters.AddWithValue("@Emails_SenderEmailID", EmployId);
                    sqlCommand.Parameters.AddWithValue("@Emails_Subject", Subject);
                    sqlCommand.Parameters.AddWithValue("@Emails_Content", "<table width=\"100%\"><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Company Name: " + compnyName + "</td></tr><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">" + Subject + "</td></tr> <tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Segment: " + Segment + "</td></tr><tr><td>" + emailbdy + "</td></tr></table>");
                    sqlCommand.Parameters.AddWithValue("@Emails_HasAttachement", HasAttachment);
                    sqlCommand.Parameters.AddWithValue("@Emails_CreateApplication", app);
                    sqlCommand.Parameters.AddWithValue("@Emails_CreateUser", System.Web.HttpContext.Current.Session["userid"]);
                    sqlCommand.Parameters.AddWithValue("@Emails_Type", "N");
                    sqlCommand.Parameters.AddWithValue("@Emails_CompanyID", System.Web.HttpContext.Current.Session["LastCompany"].ToString());
                    sqlCommand.Parameters.AddWithValue("@Emails_Segment", Segment);
                    SqlParameter returnParameter = new SqlParameter("@result", SqlDbType.BigInt);
                    returnParameter.Direction = ParameterDirection.Output;
                    sqlCommand.Parameters.Add(returnParameter);
                    sqlCommand.ExecuteNonQuery();

                    string result = returnParameter.Value.ToString();
                    // contactid is stored as ContactLeadID next to the contact's official address.
                    string emailParameters = "'" + result + "','" + EscapeSqlLiteral(contactid) + "','" + EscapeSqlLiteral(useremail) + "','TO','" + System.DateTime.Now.ToString("s") + "','P'";
                    InsurtFieldValue("Trans_EmailRecipients", "EmailRecipients_MainID,EmailRecipients_ContactLeadID,EmailRecipients_RecipientEmailID,EmailRecipients_RecipientType,EmailRecipients_SendDateTime,EmailRecipients_Status", emailParameters);

                }
            }
        }
        catch (Exception e)
        {
            // If a failure comes after the procedure call, whatever InsertTransEmail wrote stays
            // in place while false is returned.
            return false;

        }



        // A true result covers both a written email and an empty address that was skipped.
        return true;

    }
    /// <summary>
    /// Writes an email to a branch contact address given directly. contactid is compared with
    /// branch_cpemail, so the address read back is that stored value. The lookup only confirms that
    /// such a branch exists and that its address is not empty.
    /// </summary>
    public bool SendReportSt1(string emailbdy, string contactid, string billdate, string Subject)
    {

        string HasAttachment = "N";
        string Url = System.Web.HttpContext.Current.Request.Url.ToString();
        string[] UrlParts = Url.ToString().Split('/');
        DataTable dt_app = GetDataTable(" tbl_trans_menu ", "mnu_id ", " mnu_menuLink like '%" + EscapeSqlLiteral(UrlParts[5].Split('?')[0]) + "%' and mnu_segmentid='" + System.Web.HttpContext.Current.Session["userlastsegment"] + "'");
        string app;
        if (dt_app.Rows.Count != 0)
        {
            app = dt_app.Rows[0]["mnu_id"].ToString();
        }
        else
        {
            app = "";
        }
        try
        {

            // top 1 keeps a single branch even when several branches share the address.
            DataTable dt_email = GetDataTable(" tbl_master_branch ", "top 1 *", "branch_cpemail='" + EscapeSqlLiteral(contactid) + "' ");
            // If no branch has that address, this line throws and the method returns false.
            string useremail = dt_email.Rows[0]["branch_cpemail"].ToString();


            // An empty stored address skips the write and still returns true.
            if (useremail != "")
            {
                string emp = System.Web.HttpContext.Current.Session["usercontactID"].ToString();
                DataTable dt_org = GetDataTable(" tbl_master_company  ", "*", "cmp_id=(select emp_organization from tbl_trans_employeectc where emp_cntId='" + emp + "' and emp_effectiveuntil is null)");
                string intarnalid = dt_org.Rows[0]["cmp_internalid"].ToString();
                DataTable dtSeg = GetDataTable(" tbl_master_segment  ", "*", "seg_id='" + System.Web.HttpContext.Current.Session["userlastsegment"].ToString() + "'");
                string Segment = dtSeg.Rows[0]["seg_name"].ToString();
                DataTable dtCompanyName = GetDataTable(" tbl_master_company  ", "cmp_Name", "cmp_internalid='" + System.Web.HttpContext.Current.Session["LastCompany"] + "' ");
                string compnyName = dtCompanyName.Rows[0]["cmp_Name"].ToString();

                string EmployId = "";
                //Email of the employee who is logged in
                string[,] empoyid = GetFieldValue(" tbl_master_user,tbl_master_email ", " eml_email  AS EmployId", " user_contactId=eml_cntId and eml_type='Official' and user_id = " + System.Web.HttpContext.Current.Session["userid"], 1);
                if (empoyid[0, 0] != "n")
                {
                    EmployId = empoyid[0, 0];
                }

                using (SqlConnection sqlConnection = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]))
                {
                    sqlConnection.Open();

                    SqlCommand sqlCommand = new SqlCommand("InsertTransEmail", sqlConnection);
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    sqlCommand.Parameters.AddWithValue("@Emails_SenderEmailID", EmployId);
                    sqlCommand.Parameters.AddWithValue("@Emails_Subject", Subject);
                    sqlCommand.Parameters.AddWithValue("@Emails_Content", "<table width=\"100%\"><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Company Name: " + compnyName + "</td></tr><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">" + Subject + "</td></tr> <tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Segment: " + Segment + "</td></tr><tr><td>" + emailbdy + "</td></tr></table>");
                    sqlCommand.Parameters.AddWithValue("@Emails_HasAttachement", HasAttachment);
                    sqlCommand.Parameters.AddWithValue("@Emails_CreateApplication", app);
                    sqlCommand.Parameters.AddWithValue("@Emails_CreateUser", System.Web.HttpContext.Current.Session["userid"]);
                    sqlCommand.Parameters.AddWithValue("@Emails_Type", "N");
                    sqlCommand.Parameters.AddWithValue("@Emails_CompanyID", System.Web.HttpContext.Current.Session["LastCompany"].ToString());
                    sqlCommand.Parameters.AddWithValue("@Emails_Segment", Segment);
                    SqlParameter returnParameter = new SqlParameter("@result", SqlDbType.BigInt);
                    returnParameter.Direction = ParameterDirection.Output;
                    sqlCommand.Parameters.Add(returnParameter);
                    sqlCommand.ExecuteNonQuery();

                    string result = returnParameter.Value.ToString();

                    // This recipient row names five columns and leaves out ContactLeadID. Its
                    // values list therefore has one entry fewer than in the other methods: main
                    // id, address, TO, time and P.
                    string emailParameters = "'" + result + "','" + EscapeSqlLiteral(useremail) + "','TO','" + System.DateTime.Now.ToString("s") + "','P'";
                    InsurtFieldValue("Trans_EmailRecipients", "EmailRecipients_MainID,EmailRecipients_RecipientEmailID,EmailRecipients_RecipientType,EmailRecipients_SendDateTime,EmailRecipients_Status", emailParameters);

                }
            }
        }
        catch (Exception e)
        {
            // As in the other methods, any exception in the lookups, the procedure call or the
            // recipient insert becomes false.
            return false;

        }



        // A true result means every step ran without an exception, or the address was empty and
        // nothing was written.
        return true;

    }
};
