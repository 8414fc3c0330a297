/*
 * Queues report emails in the database rather than sending them. Each method does the same steps.
 * It finds a menu id from the current page URL, reads the sender's official address and the
 * company and segment names, and calls the InsertTransEmail stored procedure to create an email
 * row. It then inserts a matching row into Trans_EmailRecipients keyed by the id that the
 * procedure returns. The four methods differ only in how they find the recipient address and the
 * segment. All of them depend on HttpContext.Current and on the session keys userid,
 * usercontactID, LastCompany and, for some, userlastsegment.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Windows.Forms;


public partial class DBEngine
{

    /// <summary>
    /// Queues one email to the address in contactid, but only if that address exists as gpm_emailid
    /// in tbl_master_groupmaster. The segment comes from Session["userlastsegment"]. Returns true
    /// when the rows were written or when the stored address is empty. Returns false if any step
    /// inside the try throws. The billdate argument is not read.
    /// </summary>
    public bool SendReportSt2(string emailbdy, string contactid, string billdate, string Subject)
    {
        String HasAttch = "N";
        string URL = HttpContext.Current.Request.Url.ToString();
        string[] UrlParts = URL.ToString().Split('/');
        System.Data.DataTable dtModuleID;
        // This lookup runs before the try block, so any exception here reaches the caller instead
        // of turning into false. The page name is matched with LIKE, so the first menu row whose
        // link contains it wins.
        dtModuleID = GetDataTable(" tbl_trans_menu ", "mnu_id ", " mnu_menuLink like '%" + EscapeSqlLiteral(UrlParts[5].Split('?')[0]) + "%' and mnu_segmentid='" + HttpContext.Current.Session["userlastsegment"] + "'");
        string strModuleID = "";
        // When no menu row matches, an empty string is passed as @Emails_CreateApplication.
        if (dtModuleID.Rows.Count != 0)
            strModuleID = dtModuleID.Rows[0]["mnu_id"].ToString();
        else
            strModuleID = "";
        // Every failure from here on is swallowed, including a missing session value or an empty
        // lookup table, and the method returns false. Rows already written by earlier steps are
        // kept.
        try
        {
            System.Data.DataTable dtReceiver;
            // If no group row matches, Rows[0] throws and the method returns false.
            dtReceiver = GetDataTable(" tbl_master_groupmaster ", "top 1 *", "gpm_emailid='" + EscapeSqlLiteral(contactid) + "' ");
            string ReceiverEmailID = dtReceiver.Rows[0]["gpm_emailid"].ToString();

            // An empty stored address skips all inserts but still returns true.
            if (ReceiverEmailID != "")
            {
                string contactID = HttpContext.Current.Session["usercontactID"].ToString();
                // The company is found through the current user's employee row that has no
                // emp_effectiveuntil. If there is no such row, indexing Rows[0] throws.
                System.Data.DataTable dtCompany = GetDataTable(" tbl_master_company  ", "*", "cmp_id=(select emp_organization from tbl_trans_employeectc where emp_cntId='" + contactID + "' and emp_effectiveuntil is null)");
                string CompanyId = dtCompany.Rows[0]["cmp_internalid"].ToString();

                // Turns the segment id kept in session into the display name. That name is used
                // both in the email header and as @Emails_Segment.
                System.Data.DataTable dtSegment = GetDataTable(" tbl_master_segment  ", "*", "seg_id='" + HttpContext.Current.Session["userlastsegment"].ToString() + "'");
                string SegmentName = dtSegment.Rows[0]["seg_name"].ToString();

                // The company name shown in the email header comes from Session["LastCompany"],
                // not from the employee's company found above.
                System.Data.DataTable dtcompanyName = GetDataTable(" tbl_master_company  ", "cmp_Name", "cmp_internalid='" + HttpContext.Current.Session["LastCompany"] + "' ");
                string companyname = dtcompanyName.Rows[0]["cmp_Name"].ToString();

                string FROM_ID = "";
                // Reads the logged-in user's Official email address, joining the user table to the
                // email table on the contact id, and asks for one value.
                string[,] localdata = GetFieldValue(" tbl_master_user,tbl_master_email ", " eml_email  AS EmployId", " user_contactId=eml_cntId and eml_type='Official' and user_id = " + HttpContext.Current.Session["userid"], 1);
                // When the first cell holds "n", FROM_ID stays an empty string and is still passed
                // to the procedure.
                if (localdata[0, 0] != "n")
                    FROM_ID = localdata[0, 0];

                // Opens a separate connection from the DBConnectionDefault app setting. The using
                // blocks close it even when the procedure or the recipient insert throws.
                using (SqlConnection opcnn = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
                {
                    opcnn.Open();
                    using (SqlCommand opcmd = new SqlCommand("InsertTransEmail", opcnn))
                    {
                        opcmd.CommandType = CommandType.StoredProcedure;
                        opcmd.Parameters.AddWithValue("@Emails_SenderEmailID", FROM_ID);

                        opcmd.Parameters.AddWithValue("@Emails_Subject", Subject);

                        // Wraps the body in a full-width table. Three bold 12px rows show the
                        // company name, the subject and the segment, and the last row holds
                        // emailbdy exactly as given.
                        opcmd.Parameters.AddWithValue("@Emails_Content", "<table width=\"100%\"><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Company Name: " + companyname + "</td></tr><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">" + Subject + "</td></tr> <tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Segment: " + SegmentName + "</td></tr><tr><td>" + emailbdy + "</td></tr></table>");

                        opcmd.Parameters.AddWithValue("@Emails_HasAttachement", HasAttch);
                        opcmd.Parameters.AddWithValue("@Emails_CreateApplication", strModuleID);
                        opcmd.Parameters.AddWithValue("@Emails_CreateUser", HttpContext.Current.Session["userid"]);
                        opcmd.Parameters.AddWithValue("@Emails_Type", "N");
                        opcmd.Parameters.AddWithValue("@Emails_CompanyID", HttpContext.Current.Session["LastCompany"].ToString());
                        opcmd.Parameters.AddWithValue("@Emails_Segment", SegmentName);
                        // The procedure fills this BigInt output with the id of the new email row.
                        // Its value can only be read after ExecuteNonQuery returns.
                        SqlParameter pEmailId = new SqlParameter("@result", SqlDbType.BigInt);
                        pEmailId.Direction = ParameterDirection.Output;
                        opcmd.Parameters.Add(pEmailId);
                        opcmd.ExecuteNonQuery();

                        // The new email id becomes EmailRecipients_MainID, which ties the
                        // recipient row to the email row. A DBNull output would turn into an empty
                        // string here.
                        string strid = pEmailId.Value.ToString();

                        // Builds a comma-separated list of single-quoted values for
                        // InsurtFieldValue. The order must match the column list on the next line.
                        // The "s" format writes local time as yyyy-MM-ddTHH:mm:ss, and every
                        // recipient is stored with type 'TO' and status 'P'.
                        String RECEPIENTS_ID = "'" + strid + "','" + EscapeSqlLiteral(ReceiverEmailID) + "','TO','" + System.DateTime.Now.ToString("s") + "','P'";
                        // This variant leaves out EmailRecipients_ContactLeadID, so it gives five
                        // values for five columns.
                        InsurtFieldValue("Trans_EmailRecipients", "EmailRecipients_MainID,EmailRecipients_RecipientEmailID,EmailRecipients_RecipientType,EmailRecipients_SendDateTime,EmailRecipients_Status", RECEPIENTS_ID);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            return false;
        }
        return true;

    }

    /// <summary>
    /// Queues one email to the Official address of the contact id in contactid. The segment is
    /// given by name instead of being read from session. All lookups go through a new DBEngine
    /// instance built from the app setting rather than through this instance.
    /// </summary>
    public bool SendReportSegNew(string emailbdy, string contactid, string Subject, string segment)
    {
        // The connection string comes from the older ConfigurationSettings API. Both this instance
        // and the connection opened below use the same DBConnectionDefault key.
        DBEngine objengine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);

        String HasAttch = "N";
        string URL = HttpContext.Current.Request.Url.ToString();
        string[] UrlParts = URL.ToString().Split('/');
        System.Data.DataTable dtModuleID;
        // The segment name is turned into an id by a subquery. If the name is unknown, the
        // subquery yields nothing, no menu row matches, and strModuleID stays empty.
        dtModuleID = objengine.GetDataTable(" tbl_trans_menu ", "mnu_id ", " mnu_menuLink like '%" + EscapeSqlLiteral(UrlParts[5].ToString().Split('?')[0]) + "%' and mnu_segmentid=(select seg_id from tbl_master_segment where seg_name='" + EscapeSqlLiteral(segment) + "')");
        string strModuleID = "";
        if (dtModuleID.Rows.Count != 0)
            strModuleID = dtModuleID.Rows[0]["mnu_id"].ToString();
        else
            strModuleID = "";
        try
        {
            System.Data.DataTable dtReceiver;
            // Takes the first Official email row for the contact. A contact with no such row makes
            // Rows[0] throw, and the method returns false.
            dtReceiver = objengine.GetDataTable(" tbl_master_email ", "top 1 *", "eml_cntId='" + EscapeSqlLiteral(contactid) + "' and eml_type='Official'");
            string ReceiverEmailID = dtReceiver.Rows[0]["eml_email"].ToString();

            if (ReceiverEmailID != "")
            {
                string contactID = HttpContext.Current.Session["usercontactID"].ToString();
                System.Data.DataTable dtCompany = objengine.GetDataTable(" tbl_master_company  ", "*", "cmp_id=(select emp_organization from tbl_trans_employeectc where emp_cntId='" + contactID + "' and emp_effectiveuntil is null)");
                string CompanyId = dtCompany.Rows[0]["cmp_internalid"].ToString();

                // The segment name passed in is used as is, for both the header and
                // @Emails_Segment, without checking that it exists.
                string SegmentName = segment;

                System.Data.DataTable dtcompanyName = objengine.GetDataTable(" tbl_master_company  ", "cmp_Name", "cmp_internalid='" + HttpContext.Current.Session["LastCompany"] + "' ");
                string companyname = dtcompanyName.Rows[0]["cmp_Name"].ToString();

                string FROM_ID = "";
                string[,] localdata = objengine.GetFieldValue(" tbl_master_user,tbl_master_email ", " eml_email  AS EmployId", " user_contactId=eml_cntId and eml_type='Official' and user_id = " + HttpContext.Current.Session["userid"], 1);
                if (localdata[0, 0] != "n")
                    FROM_ID = localdata[0, 0];

                // The same configuration key is read again for the connection that runs the stored
                // procedure.
                string Connection = System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"];

                using (SqlConnection opcnn = new SqlConnection(Connection))
                {
                    opcnn.Open();
                    using (SqlCommand opcmd = new SqlCommand("InsertTransEmail", opcnn))
                    {
                        opcmd.CommandType = CommandType.StoredProcedure;
                        opcmd.Parameters.AddWithValue("@Emails_SenderEmailID", FROM_ID);

                        opcmd.Parameters.AddWithValue("@Emails_Subject", Subject);

                        opcmd.Parameters.AddWithValue("@Emails_Content", "<table width=\"100%\"><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Company Name: " + companyname + "</td></tr><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">" + Subject + "</td></tr> <tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Segment: " + segment + "</td></tr><tr><td>" + emailbdy + "</td></tr></table>");

                        opcmd.Parameters.AddWithValue("@Emails_HasAttachement", HasAttch);
                        opcmd.Parameters.AddWithValue("@Emails_CreateApplication", strModuleID);
                        opcmd.Parameters.AddWithValue("@Emails_CreateUser", HttpContext.Current.Session["userid"]);
                        opcmd.Parameters.AddWithValue("@Emails_Type", "N");
                        opcmd.Parameters.AddWithValue("@Emails_CompanyID", HttpContext.Current.Session["LastCompany"].ToString());
                        opcmd.Parameters.AddWithValue("@Emails_Segment", segment);
                        SqlParameter pEmailId = new SqlParameter("@result", SqlDbType.BigInt);
                        pEmailId.Direction = ParameterDirection.Output;
                        opcmd.Parameters.Add(pEmailId);
                        opcmd.ExecuteNonQuery();

                        string strid = pEmailId.Value.ToString();

                        // Unlike SendReportSt2, the contact id is also stored, as
                        // EmailRecipients_ContactLeadID. That gives six values matching six
                        // columns.
                        String RECEPIENTS_ID = "'" + strid + "','" + EscapeSqlLiteral(contactid) + "','" + EscapeSqlLiteral(ReceiverEmailID) + "','TO','" + System.DateTime.Now.ToString("s") + "','P'";
                        objengine.InsurtFieldValue("Trans_EmailRecipients", "EmailRecipients_MainID,EmailRecipients_ContactLeadID,EmailRecipients_RecipientEmailID,EmailRecipients_RecipientType,EmailRecipients_SendDateTime,EmailRecipients_Status", RECEPIENTS_ID);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Queues one email to the address mailid, recording branchContact as the recipient contact.
    /// The segment is given by name, and lookups go through a new DBEngine instance.
    /// </summary>
    public bool SendReportBrNew(string emailbdy, string mailid, string Subject, string branchContact, string segment)
    {
        DBEngine objengine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);

        String HasAttch = "N";
        string URL = HttpContext.Current.Request.Url.ToString();
        string[] UrlParts = URL.ToString().Split('/');
        System.Data.DataTable dtModuleID;
        dtModuleID = objengine.GetDataTable(" tbl_trans_menu ", "mnu_id ", " mnu_menuLink like '%" + EscapeSqlLiteral(UrlParts[5].ToString().Split('?')[0]) + "%' and mnu_segmentid=(select seg_id from tbl_master_segment where seg_name='" + EscapeSqlLiteral(segment) + "')");
        string strModuleID = "";
        if (dtModuleID.Rows.Count != 0)
            strModuleID = dtModuleID.Rows[0]["mnu_id"].ToString();
        else
            strModuleID = "";

        try
        {
            // An empty mailid queues nothing and returns true. A null mailid passes this test and
            // reaches the inserts.
            if (mailid != "")
            {
                string contactID = HttpContext.Current.Session["usercontactID"].ToString();
                System.Data.DataTable dtCompany = objengine.GetDataTable(" tbl_master_company  ", "*", "cmp_id=(select emp_organization from tbl_trans_employeectc where emp_cntId='" + contactID + "' and emp_effectiveuntil is null)");
                string CompanyId = dtCompany.Rows[0]["cmp_internalid"].ToString();

                // Resolves the name to an id and reads the row back, so SegmentName is the stored
                // seg_name. An unknown name leaves the table empty, Rows[0] throws, and the method
                // returns false.
                System.Data.DataTable dtSegment = objengine.GetDataTable(" tbl_master_segment  ", "*", "seg_id=(select seg_id from tbl_master_segment where seg_name='" + EscapeSqlLiteral(segment) + "')");
                string SegmentName = dtSegment.Rows[0]["seg_name"].ToString();

                System.Data.DataTable dtcompanyName = objengine.GetDataTable(" tbl_master_company  ", "cmp_Name", "cmp_internalid='" + HttpContext.Current.Session["LastCompany"] + "' ");
                string companyname = dtcompanyName.Rows[0]["cmp_Name"].ToString();

                string FROM_ID = "";
                string[,] localdata = objengine.GetFieldValue(" tbl_master_user,tbl_master_email ", " eml_email  AS EmployId", " user_contactId=eml_cntId and eml_type='Official' and user_id = " + HttpContext.Current.Session["userid"], 1);
                if (localdata[0, 0] != "n")
                    FROM_ID = localdata[0, 0];

                string Connection = System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"];

                using (SqlConnection opcnn = new SqlConnection(Connection))
                {
                    opcnn.Open();
                    using (SqlCommand opcmd = new SqlCommand("InsertTransEmail", opcnn))
                    {
                        opcmd.CommandType = CommandType.StoredProcedure;
                        opcmd.Parameters.AddWithValue("@Emails_SenderEmailID", FROM_ID);

                        opcmd.Parameters.AddWithValue("@Emails_Subject", Subject);

                        opcmd.Parameters.AddWithValue("@Emails_Content", "<table width=\"100%\"><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Company Name: " + companyname + "</td></tr><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">" + Subject + "</td></tr> <tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Segment: " + SegmentName + "</td></tr><tr><td>" + emailbdy + "</td></tr></table>");

                        opcmd.Parameters.AddWithValue("@Emails_HasAttachement", HasAttch);
                        opcmd.Parameters.AddWithValue("@Emails_CreateApplication", strModuleID);
                        opcmd.Parameters.AddWithValue("@Emails_CreateUser", HttpContext.Current.Session["userid"]);
                        opcmd.Parameters.AddWithValue("@Emails_Type", "N");
                        opcmd.Parameters.AddWithValue("@Emails_CompanyID", HttpContext.Current.Session["LastCompany"].ToString());
                        opcmd.Parameters.AddWithValue("@Emails_Segment", SegmentName);
                        SqlParameter pEmailId = new SqlParameter("@result", SqlDbType.BigInt);
                        pEmailId.Direction = ParameterDirection.Output;
                        opcmd.Parameters.Add(pEmailId);
                        opcmd.ExecuteNonQuery();

                        string strid = pEmailId.Value.ToString();

                        // branchContact fills EmailRecipients_ContactLeadID and mailid fills
                        // EmailRecipients_RecipientEmailID, in the same order as the column list
                        // below.
                        String RECEPIENTS_ID = "'" + strid + "','" + EscapeSqlLiteral(branchContact) + "','" + EscapeSqlLiteral(mailid) + "','TO','" + System.DateTime.Now.ToString("s") + "','P'";
                        objengine.InsurtFieldValue("Trans_EmailRecipients", "EmailRecipients_MainID,EmailRecipients_ContactLeadID,EmailRecipients_RecipientEmailID,EmailRecipients_RecipientType,EmailRecipients_SendDateTime,EmailRecipients_Status", RECEPIENTS_ID);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Queues an email to mailid for branchContact, like SendReportBrNew, but takes the segment
    /// from Session["userlastsegment"]. If mailid is also a group master address that has a cc
    /// address, it queues a second email to that cc address. The billdate argument is not read.
    /// </summary>
    public bool SendReportBr(string emailbdy, string mailid, string billdate, string Subject, string branchContact)
    {
        DBEngine objengine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);

        String HasAttch = "N";
        string URL = HttpContext.Current.Request.Url.ToString();
        string[] UrlParts = URL.ToString().Split('/');
        System.Data.DataTable dtModuleID;
        // The menu, company, segment and sender lookups use this instance. Only the group master
        // lookup further down goes through objengine.
        dtModuleID = GetDataTable(" tbl_trans_menu ", "mnu_id ", " mnu_menuLink like '%" + EscapeSqlLiteral(UrlParts[5].Split('?')[0]) + "%' and mnu_segmentid='" + HttpContext.Current.Session["userlastsegment"] + "'");
        string strModuleID = "";
        if (dtModuleID.Rows.Count != 0)
            strModuleID = dtModuleID.Rows[0]["mnu_id"].ToString();
        else
            strModuleID = "";

        try
        {
            // When mailid is empty, the first email is skipped but the cc step below still runs.
            if (mailid != "")
            {
                string contactID = HttpContext.Current.Session["usercontactID"].ToString();
                System.Data.DataTable dtCompany = GetDataTable(" tbl_master_company  ", "*", "cmp_id=(select emp_organization from tbl_trans_employeectc where emp_cntId='" + contactID + "' and emp_effectiveuntil is null)");
                string CompanyId = dtCompany.Rows[0]["cmp_internalid"].ToString();

                System.Data.DataTable dtSegment = GetDataTable(" tbl_master_segment  ", "*", "seg_id='" + HttpContext.Current.Session["userlastsegment"].ToString() + "'");
                string SegmentName = dtSegment.Rows[0]["seg_name"].ToString();

                System.Data.DataTable dtcompanyName = GetDataTable(" tbl_master_company  ", "cmp_Name", "cmp_internalid='" + HttpContext.Current.Session["LastCompany"] + "' ");
                string companyname = dtcompanyName.Rows[0]["cmp_Name"].ToString();

                string FROM_ID = "";
                string[,] localdata = GetFieldValue(" tbl_master_user,tbl_master_email ", " eml_email  AS EmployId", " user_contactId=eml_cntId and eml_type='Official' and user_id = " + HttpContext.Current.Session["userid"], 1);
                if (localdata[0, 0] != "n")
                    FROM_ID = localdata[0, 0];

                using (SqlConnection opcnn = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
                {
                    opcnn.Open();
                    using (SqlCommand opcmd = new SqlCommand("InsertTransEmail", opcnn))
                    {
                        opcmd.CommandType = CommandType.StoredProcedure;
                        opcmd.Parameters.AddWithValue("@Emails_SenderEmailID", FROM_ID);

                        opcmd.Parameters.AddWithValue("@Emails_Subject", Subject);

                        opcmd.Parameters.AddWithValue("@Emails_Content", "<table width=\"100%\"><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Company Name: " + companyname + "</td></tr><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">" + Subject + "</td></tr> <tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Segment: " + SegmentName + "</td></tr><tr><td>" + emailbdy + "</td></tr></table>");

                        opcmd.Parameters.AddWithValue("@Emails_HasAttachement", HasAttch);
                        opcmd.Parameters.AddWithValue("@Emails_CreateApplication", strModuleID);
                        opcmd.Parameters.AddWithValue("@Emails_CreateUser", HttpContext.Current.Session["userid"]);
                        opcmd.Parameters.AddWithValue("@Emails_Type", "N");
                        opcmd.Parameters.AddWithValue("@Emails_CompanyID", HttpContext.Current.Session["LastCompany"].ToString());
                        opcmd.Parameters.AddWithValue("@Emails_Segment", SegmentName);
                        SqlParameter pEmailId = new SqlParameter("@result", SqlDbType.BigInt);
                        pEmailId.Direction = ParameterDirection.Output;
                        opcmd.Parameters.Add(pEmailId);
                        opcmd.ExecuteNonQuery();

                        string strid = pEmailId.Value.ToString();

                        String RECEPIENTS_ID = "'" + strid + "','" + EscapeSqlLiteral(branchContact) + "','" + EscapeSqlLiteral(mailid) + "','TO','" + System.DateTime.Now.ToString("s") + "','P'";
                        InsurtFieldValue("Trans_EmailRecipients", "EmailRecipients_MainID,EmailRecipients_ContactLeadID,EmailRecipients_RecipientEmailID,EmailRecipients_RecipientType,EmailRecipients_SendDateTime,EmailRecipients_Status", RECEPIENTS_ID);
                    }
                }
            }

            // The cc phase runs after the first email is already stored. It matches the trimmed
            // mailid against gpm_emailID, while the first phase used mailid without trimming.
            System.Data.DataTable dtReceiver;
            dtReceiver = objengine.GetDataTable(" TBL_MASTER_GROUPMASTER ", "top 1 *", "gpm_emailID='" + EscapeSqlLiteral(mailid.ToString().Trim()) + "' ");
            // No matching group row means there is no cc email, and the method returns true.
            if (dtReceiver.Rows.Count > 0)
            {
                // The column gpm_ccemailID holds a single address, and it is used as a whole as
                // one recipient.
                string ccReceiverEmailID = dtReceiver.Rows[0]["gpm_ccemailID"].ToString();
                // Both addresses must be non-empty, so an empty mailid never produces a cc email,
                // even if a group row matched it.
                if (ccReceiverEmailID != "" && mailid != "")
                {
                    string contactID = HttpContext.Current.Session["usercontactID"].ToString();
                    // The company, segment, name and sender lookups are repeated in full for the
                    // cc email rather than reused from the first block.
                    System.Data.DataTable dtCompany = GetDataTable(" tbl_master_company  ", "*", "cmp_id=(select emp_organization from tbl_trans_employeectc where emp_cntId='" + contactID + "' and emp_effectiveuntil is null)");
                    string CompanyId = dtCompany.Rows[0]["cmp_internalid"].ToString();

                    System.Data.DataTable dtSegment = GetDataTable(" tbl_master_segment  ", "*", "seg_id='" + HttpContext.Current.Session["userlastsegment"].ToString() + "'");
                    string SegmentName = dtSegment.Rows[0]["seg_name"].ToString();

                    System.Data.DataTable dtcompanyName = GetDataTable(" tbl_master_company  ", "cmp_Name", "cmp_internalid='" + HttpContext.Current.Session["LastCompany"] + "' ");
                    string companyname = dtcompanyName.Rows[0]["cmp_Name"].ToString();

                    string FROM_ID = "";
                    string[,] localdata = GetFieldValue(" tbl_master_user,tbl_master_email ", " eml_email  AS EmployId", " user_contactId=eml_cntId and eml_type='Official' and user_id = " + HttpContext.Current.Session["userid"], 1);
                    if (localdata[0, 0] != "n")
                        FROM_ID = localdata[0, 0];

                    // Opens its own connection and creates a second, separate email row with its
                    // own id. If anything here throws, the method returns false even though the
                    // first email stays stored.
                    using (SqlConnection opcnn = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
                    {
                        opcnn.Open();
                        using (SqlCommand opcmd = new SqlCommand("InsertTransEmail", opcnn))
                        {
                            opcmd.CommandType = CommandType.StoredProcedure;
                            opcmd.Parameters.AddWithValue("@Emails_SenderEmailID", FROM_ID);
                            opcmd.Parameters.AddWithValue("@Emails_Subject", Subject);
                            opcmd.Parameters.AddWithValue("@Emails_Content", "<table width=\"100%\"><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Company Name: " + companyname + "</td></tr><tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">" + Subject + "</td></tr> <tr><td align=\"left\" style=\"font-weight:bold;font-size:12px;\">Segment: " + SegmentName + "</td></tr><tr><td>" + emailbdy + "</td></tr></table>");

                            opcmd.Parameters.AddWithValue("@Emails_HasAttachement", HasAttch);
                            opcmd.Parameters.AddWithValue("@Emails_CreateApplication", strModuleID);
                            opcmd.Parameters.AddWithValue("@Emails_CreateUser", HttpContext.Current.Session["userid"]);
                            opcmd.Parameters.AddWithValue("@Emails_Type", "N");
                            opcmd.Parameters.AddWithValue("@Emails_CompanyID", HttpContext.Current.Session["LastCompany"].ToString());
                            opcmd.Parameters.AddWithValue("@Emails_Segment", SegmentName);
                            SqlParameter pEmailId = new SqlParameter("@result", SqlDbType.BigInt);
                            pEmailId.Direction = ParameterDirection.Output;
                            opcmd.Parameters.Add(pEmailId);
                            // The second procedure call returns a new id, so the cc address gets
                            // its own email rather than joining the first one.
                            opcmd.ExecuteNonQuery();

                            string strid = pEmailId.Value.ToString();

                            // The cc address is stored with recipient type 'TO' under the new
                            // email id, together with the same branchContact.
                            String RECEPIENTS_ID = "'" + strid + "','" + EscapeSqlLiteral(branchContact) + "','" + EscapeSqlLiteral(ccReceiverEmailID) + "','TO','" + System.DateTime.Now.ToString("s") + "','P'";
                            InsurtFieldValue("Trans_EmailRecipients", "EmailRecipients_MainID,EmailRecipients_ContactLeadID,EmailRecipients_RecipientEmailID,EmailRecipients_RecipientType,EmailRecipients_SendDateTime,EmailRecipients_Status", RECEPIENTS_ID);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            return false;
        }
        return true;
    }
}
