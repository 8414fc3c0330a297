/*
 * Builds per-user temporary XML files describing outgoing emails, their recipients and their
 * attachments, then passes all three to a stored procedure in one call. Each CreateEmailXML
 * overload looks up the logged-in user's official sender address and the menu ID of the calling
 * page. It then adds one Emails row, one or more EmailRecipients rows and optional EmailAttachment
 * rows, each stamped with the caller's relKeyID. The three file paths come from the session's
 * LastCompany, usersegid and userid values, so a later SaveEmailXML in the same session reads what
 * the CreateEmailXML calls wrote and then discards those files. The constructor, CreateEmailXML
 * and SaveEmailXML read HttpContext.Current, so they work only inside a live request.
 */
using System;
using System.Data;
using System.Web.Configuration;

public class GenericEmail
{
    /// <summary>
    /// Built from the DBConnectionDefault app setting and shared by all three CreateEmailXML
    /// overloads for their sender and menu lookups, and in two of them the segment lookup.
    /// </summary>
    private DBEngine oDBEngine;
    GenericMethod genericMethod;
    /// <summary>
    /// Reads HttpContext.Current.Server, so constructing this class outside a request throws
    /// NullReferenceException. IsDirectoryExist is called on the same TempXMLLocation folder that
    /// every file path below is built in.
    /// </summary>
    public GenericEmail()
	{
        oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
        genericMethod = new GenericMethod();
        genericMethod.IsDirectoryExist(System.Web.HttpContext.Current.Server.MapPath("~/Documents/TempXMLLocation/"), true);
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. "O'Neil"
    /// becomes "O''Neil"; null becomes an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return (value ?? string.Empty).Replace("'", "''");
    }

    /// <summary>
    /// Looks up every address of contact customerID whose eml_status is not 'N' (null counts as
    /// 'Y') and writes one recipient row per address. Nothing is written when the user has no
    /// official sender address or the contact has no such address.
    /// </summary>
    public void CreateEmailXML(string customerID, string relKeyID, string emailSubject, string isAttachment, string[] dbAttachmentPaths, Boolean isDefualtAttachmentContent, string customContent, string whichPagePath)
    {
        GenericXML oGenericXML = new GenericXML();

        string PathLocation = System.Web.HttpContext.Current.Server.MapPath("~/Documents/TempXMLLocation/");

        // The same three paths are rebuilt in every overload and in SaveEmailXML. Changing the
        // naming in one place but not the others would make SaveEmailXML read different files.
        // Example: LastCompany "C1", usersegid 2 and userid 15 give xmlEmails_C1_2_15.xml.
        string pathEmail = PathLocation + "xmlEmails_" + System.Web.HttpContext.Current.Session["LastCompany"] + "_" + System.Web.HttpContext.Current.Session["usersegid"] + "_" + System.Web.HttpContext.Current.Session["userid"] + ".xml";
        string pathEmailRecipient = PathLocation + "xmlRecipient_" + System.Web.HttpContext.Current.Session["LastCompany"] + "_" + System.Web.HttpContext.Current.Session["usersegid"] + "_" + System.Web.HttpContext.Current.Session["userid"] + ".xml";
        string pathEmailAttachment = PathLocation + "xmlAttachment_" + System.Web.HttpContext.Current.Session["LastCompany"] + "_" + System.Web.HttpContext.Current.Session["usersegid"] + "_" + System.Web.HttpContext.Current.Session["userid"] + ".xml";

        string[,] senderEmail = oDBEngine.GetFieldValue(" tbl_master_email ", " eml_email  ", " eml_cntId in (select user_contactId from tbl_master_user where user_id=" + System.Web.HttpContext.Current.Session["userid"] + ") and eml_type='Official'", 1);
        // Finds the menu entry whose link contains whichPagePath within the user's last segment.
        // The next line reads Rows[0], so at least one match is required, or it throws before any
        // file is written. When several rows match, the first one returned is used.
        DataTable _dt = oDBEngine.GetDataTable(" tbl_trans_menu ", "mnu_id ", " mnu_menuLink like '%" + EscapeSql(whichPagePath) + "%' and mnu_segmentid='" + System.Web.HttpContext.Current.Session["userlastsegment"] + "'");
        string menuID = Convert.ToString(_dt.Rows[0]["mnu_id"]);
        // Although queried here, the segment row is only read at Rows[0] after both the sender and
        // recipient checks succeed, so a missing segment throws only in that case.
        DataTable dt_seg = oDBEngine.GetDataTable(" tbl_master_segment  ", "*", "seg_id='" + System.Web.HttpContext.Current.Session["userlastsegment"].ToString() + "'");
        // The code treats "n" in the first cell as no result; the method then returns without
        // calling Add_XML.
        if (senderEmail[0, 0] != "n")
        {
            // Two columns are requested: index 0 holds the address and index 1 the contact ID,
            // both read back in the loop below.
            string[,] recipientEmail = oDBEngine.GetFieldValue("tbl_master_email", "eml_email,eml_cntId ", "isnull(eml_status,'Y')<>'N' and eml_cntId='" + EscapeSql(customerID) + "'", 2);
           

            if (recipientEmail[0, 0] != "n")
            {
                string ExchSegName = dt_seg.Rows[0]["seg_name"].ToString();

                string Emails_SenderEmailID = senderEmail[0, 0];
                string Emails_Subject = emailSubject;
                // With the default template, customContent is ignored; otherwise the template is
                // not built at all.
                string Emails_Content = isDefualtAttachmentContent ? DefulatAttachmentEmailContent(customerID, ExchSegName) : customContent;
                string Emails_HasAttachement = isAttachment;
                string Emails_CreateApplication = menuID;
                string Emails_CreateUser = Convert.ToString(System.Web.HttpContext.Current.Session["userid"]);
                string Emails_CreateDateTime = "";
                string Emails_Type = "N";
                string Emails_CompanyID = System.Web.HttpContext.Current.Session["LastCompany"].ToString();
                string Emails_Segment = ExchSegName;

                // columns, inputTypes and values are parallel arrays of 11 entries; a new field
                // has to be added at the same index in all three.
                string[] columns = new string[11] { "RelKeyID", "Emails_SenderEmailID", "Emails_Subject", "Emails_Content", "Emails_HasAttachement", "Emails_CreateApplication", "Emails_CreateUser", "Emails_CreateDateTime", "Emails_Type", "Emails_CompanyID", "Emails_Segment" };
                string[] inputTypes = new string[11] { "I", "S", "S", "S", "S", "I", "I", "S", "S", "S", "S" };
                string[] values = new string[11] { relKeyID, Emails_SenderEmailID, Emails_Subject, Emails_Content, Emails_HasAttachement, Emails_CreateApplication, Emails_CreateUser, Emails_CreateDateTime, Emails_Type, Emails_CompanyID, Emails_Segment };
                string tableName = "Emails";
                oGenericXML.Add_XML(pathEmail, columns, inputTypes, values, tableName);

                string[] columns2 = new string[11] { "RelKeyID", "EmailRecipients_MainID", "EmailRecipients_ContactLeadID", "EmailRecipients_ActivityID", "EmailRecipients_RecipientEmailID", "EmailRecipients_RecipientType", "EmailRecipients_SendDateTime", "EmailRecipients_Status", "EmailRecipients_SentDateTime", "EmailRecipients_AttemptNumber", "EmailRecipients_LastUpdateDateTime" };
                string[] inputTypes2 = new string[11] { "I", "I", "S", "S", "S", "S", "S", "S", "S", "I", "S" };

                // Length on a two-dimensional array counts every cell, so dividing by the two
                // columns gives the row count, e.g. 3 addresses give 6 cells and 3 iterations.
                for (int i = 0; i < recipientEmail.Length / 2; i++)
                {
                    String id = recipientEmail[i, 0];
                    String internalId = recipientEmail[i, 1];
                    // Every recipient row gets MainID "0", the menu ID as activity, type "TO",
                    // status "P" and attempt count "0"; only the address and contact ID vary
                    // between rows.
                    string[] values2 = new string[11] { relKeyID, "0", internalId, menuID, id, "TO", "", "P", "", "0", "" };
                    string tableName2 = "EmailRecipients";

                    oGenericXML.Add_XML(pathEmailRecipient, columns2, inputTypes2, values2, tableName2);
                }

                string[] columnsAttachment = new string[3] { "RelKeyID", "EmailAttachment_MainID", "EmailAttachment_Path" };
                string[] InputTypesAttachment = new string[3] { "I", "I", "S" };
                // Attachments are written only when isAttachment is exactly "Y". dbAttachmentPaths
                // is then enumerated, so a null array throws NullReferenceException after the
                // Add_XML calls for the email and recipients.
                if (isAttachment == "Y")
                {
                   
                    foreach (string Filename in dbAttachmentPaths)
                    {
                        string[] valuesAttachment = new string[3] { relKeyID, "0", Filename };
                        string tableNameAttachment = "EmailAttachment";
                        oGenericXML.Add_XML(pathEmailAttachment, columnsAttachment, InputTypesAttachment, valuesAttachment, tableNameAttachment);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles a single recipient supplied by the caller, so no recipient lookup is made and the
    /// only condition for writing is a sender address. InternalID is stored as the recipient's
    /// contact ID, and RecipientName goes into the default greeting.
    /// </summary>
    public void CreateEmailXML(string InternalID, string relKeyID, string emailSubject, string isAttachment, string[] dbAttachmentPaths, Boolean isDefualtAttachmentContent, string customContent, string whichPagePath, string RecipientEmailID, string RecipientName)
    {
        GenericXML oGenericXML = new GenericXML();

        string PathLocation = System.Web.HttpContext.Current.Server.MapPath("~/Documents/TempXMLLocation/");
        string pathEmail = PathLocation + "xmlEmails_" + System.Web.HttpContext.Current.Session["LastCompany"] + "_" + System.Web.HttpContext.Current.Session["usersegid"] + "_" + System.Web.HttpContext.Current.Session["userid"] + ".xml";
        string pathEmailRecipient = PathLocation + "xmlRecipient_" + System.Web.HttpContext.Current.Session["LastCompany"] + "_" + System.Web.HttpContext.Current.Session["usersegid"] + "_" + System.Web.HttpContext.Current.Session["userid"] + ".xml";
        string pathEmailAttachment = PathLocation + "xmlAttachment_" + System.Web.HttpContext.Current.Session["LastCompany"] + "_" + System.Web.HttpContext.Current.Session["usersegid"] + "_" + System.Web.HttpContext.Current.Session["userid"] + ".xml";

        string[,] senderEmail = oDBEngine.GetFieldValue(" tbl_master_email ", " eml_email  ", " eml_cntId in (select user_contactId from tbl_master_user where user_id=" + System.Web.HttpContext.Current.Session["userid"] + ") and eml_type='Official'", 1);
        DataTable _dt = oDBEngine.GetDataTable(" tbl_trans_menu ", "mnu_id ", " mnu_menuLink like '%" + EscapeSql(whichPagePath) + "%' and mnu_segmentid='" + System.Web.HttpContext.Current.Session["userlastsegment"] + "'");
        string menuID = Convert.ToString(_dt.Rows[0]["mnu_id"]);
        // The segment name is used only inside the sender check below, where Rows[0] throws if the
        // user's last segment has no row.
        DataTable dt_seg = oDBEngine.GetDataTable(" tbl_master_segment  ", "*", "seg_id='" + System.Web.HttpContext.Current.Session["userlastsegment"].ToString() + "'");
        if (senderEmail[0, 0] != "n")
        {
            string ExchSegName = dt_seg.Rows[0]["seg_name"].ToString();

            string Emails_SenderEmailID = senderEmail[0, 0];
            string Emails_Subject = emailSubject;
            // Uses the one-argument template, which greets RecipientName by name.
            string Emails_Content = isDefualtAttachmentContent ? DefulatAttachmentEmailContent(RecipientName) : customContent;
            string Emails_HasAttachement = isAttachment;
            string Emails_CreateApplication = menuID;
            string Emails_CreateUser = Convert.ToString(System.Web.HttpContext.Current.Session["userid"]);
            string Emails_CreateDateTime = "";
            string Emails_Type = "N";
            string Emails_CompanyID = System.Web.HttpContext.Current.Session["LastCompany"].ToString();
            string Emails_Segment = ExchSegName;

            string[] columns = new string[11] { "RelKeyID", "Emails_SenderEmailID", "Emails_Subject", "Emails_Content", "Emails_HasAttachement", "Emails_CreateApplication", "Emails_CreateUser", "Emails_CreateDateTime", "Emails_Type", "Emails_CompanyID", "Emails_Segment" };
            string[] inputTypes = new string[11] { "I", "S", "S", "S", "S", "I", "I", "S", "S", "S", "S" };
            string[] values = new string[11] { relKeyID, Emails_SenderEmailID, Emails_Subject, Emails_Content, Emails_HasAttachement, Emails_CreateApplication, Emails_CreateUser, Emails_CreateDateTime, Emails_Type, Emails_CompanyID, Emails_Segment };
            string tableName = "Emails";
            oGenericXML.Add_XML(pathEmail, columns, inputTypes, values, tableName);

            string[] columns2 = new string[11] { "RelKeyID", "EmailRecipients_MainID", "EmailRecipients_ContactLeadID", "EmailRecipients_ActivityID", "EmailRecipients_RecipientEmailID", "EmailRecipients_RecipientType", "EmailRecipients_SendDateTime", "EmailRecipients_Status", "EmailRecipients_SentDateTime", "EmailRecipients_AttemptNumber", "EmailRecipients_LastUpdateDateTime" };
            string[] inputTypes2 = new string[11] { "I", "I", "S", "S", "S", "S", "S", "S", "S", "I", "S" };
            // Exactly one recipient row is written per call, with the same fixed status fields as
            // the looping overload.
            string[] values2 = new string[11] { relKeyID, "0", InternalID, menuID, RecipientEmailID, "TO", "", "P", "", "0", "" };
            string tableName2 = "EmailRecipients";

            oGenericXML.Add_XML(pathEmailRecipient, columns2, inputTypes2, values2, tableName2);

            string[] columnsAttachment = new string[3] { "RelKeyID", "EmailAttachment_MainID", "EmailAttachment_Path" };
            string[] InputTypesAttachment = new string[3] { "I", "I", "S" };
            if (isAttachment == "Y")
            {
                
                foreach (string Filename in dbAttachmentPaths)
                {
                    string[] valuesAttachment = new string[3] { relKeyID, "0", Filename };
                    string tableNameAttachment = "EmailAttachment";
                    oGenericXML.Add_XML(pathEmailAttachment, columnsAttachment, InputTypesAttachment, valuesAttachment, tableNameAttachment);
                }
            }
        }
    }

    /// <summary>
    /// Same as the ten-argument version except that the segment name is taken from ExchSegName, so
    /// tbl_master_segment is not queried.
    /// </summary>
    public void CreateEmailXML(string InternalID, string relKeyID, string emailSubject, string isAttachment, string[] dbAttachmentPaths, Boolean isDefualtAttachmentContent, string customContent, string whichPagePath, string RecipientEmailID, string RecipientName, string ExchSegName)
    {
        GenericXML oGenericXML = new GenericXML();

        string PathLocation = System.Web.HttpContext.Current.Server.MapPath("~/Documents/TempXMLLocation/");
        string pathEmail = PathLocation + "xmlEmails_" + System.Web.HttpContext.Current.Session["LastCompany"] + "_" + System.Web.HttpContext.Current.Session["usersegid"] + "_" + System.Web.HttpContext.Current.Session["userid"] + ".xml";
        string pathEmailRecipient = PathLocation + "xmlRecipient_" + System.Web.HttpContext.Current.Session["LastCompany"] + "_" + System.Web.HttpContext.Current.Session["usersegid"] + "_" + System.Web.HttpContext.Current.Session["userid"] + ".xml";
        string pathEmailAttachment = PathLocation + "xmlAttachment_" + System.Web.HttpContext.Current.Session["LastCompany"] + "_" + System.Web.HttpContext.Current.Session["usersegid"] + "_" + System.Web.HttpContext.Current.Session["userid"] + ".xml";
        
        string[,] senderEmail = oDBEngine.GetFieldValue(" tbl_master_email ", " eml_email  ", " eml_cntId in (select user_contactId from tbl_master_user where user_id=" + System.Web.HttpContext.Current.Session["userid"] + ") and eml_type='Official'", 1);
        DataTable _dt = oDBEngine.GetDataTable(" tbl_trans_menu ", "mnu_id ", " mnu_menuLink like '%" + EscapeSql(whichPagePath) + "%' and mnu_segmentid='" + System.Web.HttpContext.Current.Session["userlastsegment"] + "'");
        string menuID = Convert.ToString(_dt.Rows[0]["mnu_id"]);
        if (senderEmail[0, 0] != "n")
        {
            string Emails_SenderEmailID = senderEmail[0, 0];
            string Emails_Subject = emailSubject;
            string Emails_Content = isDefualtAttachmentContent ? DefulatAttachmentEmailContent(RecipientName) : customContent;
            string Emails_HasAttachement = isAttachment;
            string Emails_CreateApplication = menuID;
            string Emails_CreateUser = Convert.ToString(System.Web.HttpContext.Current.Session["userid"]);
            string Emails_CreateDateTime = "";
            string Emails_Type = "N";
            string Emails_CompanyID = System.Web.HttpContext.Current.Session["LastCompany"].ToString();
            string Emails_Segment = ExchSegName;

            string[] columns = new string[11] { "RelKeyID", "Emails_SenderEmailID", "Emails_Subject", "Emails_Content", "Emails_HasAttachement", "Emails_CreateApplication", "Emails_CreateUser", "Emails_CreateDateTime", "Emails_Type", "Emails_CompanyID", "Emails_Segment" };
            string[] inputTypes = new string[11] { "I", "S", "S", "S", "S", "I", "I", "S", "S", "S", "S" };
            string[] values = new string[11] { relKeyID, Emails_SenderEmailID, Emails_Subject, Emails_Content, Emails_HasAttachement, Emails_CreateApplication, Emails_CreateUser, Emails_CreateDateTime, Emails_Type, Emails_CompanyID, Emails_Segment };
            string tableName = "Emails";
            oGenericXML.Add_XML(pathEmail, columns, inputTypes, values, tableName);

            string[] columns2 = new string[11] { "RelKeyID", "EmailRecipients_MainID", "EmailRecipients_ContactLeadID", "EmailRecipients_ActivityID", "EmailRecipients_RecipientEmailID", "EmailRecipients_RecipientType", "EmailRecipients_SendDateTime", "EmailRecipients_Status", "EmailRecipients_SentDateTime", "EmailRecipients_AttemptNumber", "EmailRecipients_LastUpdateDateTime" };
            string[] inputTypes2 = new string[11] { "I", "I", "S", "S", "S", "S", "S", "S", "S", "I", "S" };
            string[] values2 = new string[11] { relKeyID, "0", InternalID, menuID, RecipientEmailID, "TO", "", "P", "", "0", "" };
            string tableName2 = "EmailRecipients";

            oGenericXML.Add_XML(pathEmailRecipient, columns2, inputTypes2, values2, tableName2);

            string[] columnsAttachment = new string[3] { "RelKeyID", "EmailAttachment_MainID", "EmailAttachment_Path" };
            string[] InputTypesAttachment = new string[3] { "I", "I", "S" };
            if (isAttachment == "Y")
            {
                
                foreach (string Filename in dbAttachmentPaths)
                {
                    string[] valuesAttachment = new string[3] { relKeyID, "0", Filename };
                    string tableNameAttachment = "EmailAttachment";
                    oGenericXML.Add_XML(pathEmailAttachment, columnsAttachment, InputTypesAttachment, valuesAttachment, tableNameAttachment);
                }
            }
        }
    }

    /// <summary>
    /// Reads the three files into DataSets, passes their XML to the Insert_Emails procedure, and
    /// returns the first cell of its first result table. Returns "Error" when the procedure yields
    /// no rows, and null when any step throws, because the empty catch swallows the exception. The
    /// finally block calls Discard_XML on all three files in every case, including after a
    /// successful return.
    /// </summary>
    public string SaveEmailXML()
    {
        string PathLocation = System.Web.HttpContext.Current.Server.MapPath("~/Documents/TempXMLLocation/");

        string path = PathLocation + "xmlEmails_" + System.Web.HttpContext.Current.Session["LastCompany"] + "_" + System.Web.HttpContext.Current.Session["usersegid"] + "_" + System.Web.HttpContext.Current.Session["userid"] + ".xml";
        string pathEmailRecipient = PathLocation + "xmlRecipient_" + System.Web.HttpContext.Current.Session["LastCompany"] + "_" + System.Web.HttpContext.Current.Session["usersegid"] + "_" + System.Web.HttpContext.Current.Session["userid"] + ".xml";
        string pathEmailAttachment = PathLocation + "xmlAttachment_" + System.Web.HttpContext.Current.Session["LastCompany"] + "_" + System.Web.HttpContext.Current.Session["usersegid"] + "_" + System.Web.HttpContext.Current.Session["userid"] + ".xml";

        GenericXML oGenericXML = new GenericXML();

        DataSet emailsDataSet = new DataSet();
        DataSet recipientsDataSet = new DataSet();
        DataSet attachmentsDataSet = new DataSet();

        try
        {
           
            emailsDataSet = oGenericXML.GetDataSet(path);
            recipientsDataSet = oGenericXML.GetDataSet(pathEmailRecipient);
            attachmentsDataSet = oGenericXML.GetDataSet(pathEmailAttachment);
            // paraName, paramType and paraValue are matched by index, so the Emails, Recipients
            // and Attachments XML must stay in this order.
            string[] paraName = new string[3] { "EmailsXML", "RecipientsXML", "AttachmentsXML" };
            string[] paramType = new string[3] { "X", "X", "X" };
            string[] paraValue = new string[3] { emailsDataSet.GetXml(), recipientsDataSet.GetXml(), attachmentsDataSet.GetXml() };

            DataSet _dsInsert = new DataSet();
            _dsInsert = oGenericXML.Save_Records("Insert_Emails", paraName, paraValue, paramType);

            // Both the table count and the row count are checked, so an empty result returns
            // "Error" instead of throwing at Rows[0].
            if (_dsInsert.Tables.Count > 0 && _dsInsert.Tables[0].Rows.Count > 0)
            {
                return Convert.ToString(_dsInsert.Tables[0].Rows[0][0]);
            }
            return "Error";


        }
        catch { }
        finally
        {
            oGenericXML.Discard_XML(path);
            oGenericXML.Discard_XML(pathEmailRecipient);
            oGenericXML.Discard_XML(pathEmailAttachment);
        }
        return null;
    }
    
    public string DefulatAttachmentEmailContent(string customerID, string segmentName)
    {
        string ClientName = string.Empty;
        DataTable dt_ClientInfo = new DataTable();
        // When GetClientInfo returns rows, the first row's trimmed first, middle and last names
        // are joined with spaces, followed by the UCC in brackets. Example: "Ann", "", "Lee" and
        // "X1" give "Ann  Lee[X1]", with two spaces because the middle name is empty.
        dt_ClientInfo = genericMethod.GetClientInfo(customerID, 1);
        if (dt_ClientInfo.Rows.Count > 0)
        {

            ClientName = Convert.ToString(dt_ClientInfo.Rows[0]["cnt_firstName"]).Trim() + " " + Convert.ToString(dt_ClientInfo.Rows[0]["cnt_middleName"]).Trim() + " "
                + Convert.ToString(dt_ClientInfo.Rows[0]["cnt_lastName"]).Trim() + "[" + Convert.ToString(dt_ClientInfo.Rows[0]["cnt_UCC"]).Trim() + "]";

        }
        String Content = String.Empty;

         Content = @"<table width=""100 % ""><tr><td><table width=""100 % ""><tr><td align=""left"" style=""font - weight:bold; font - size:12px; "">Dear Customer,</td></tr><tr><td align=""left"" style=""font - weight:bold; font - size:12px; "">Please find Document Attached with this email.</td></tr></table></td></tr></table>";
        

        return Content; ;
    }

    public string DefulatAttachmentEmailContent(string RecipientName)
    {
        String Content = String.Empty;

        // RecipientName is concatenated as-is into the greeting cell, so a null name produces
        // "Dear ,".
        Content = @"<table width=""100 % ""><tr><td><table width=""100 % ""><tr><td align=""left"" style=""font - weight:bold; font - size:12px; "">Dear " + RecipientName + @",</td></tr><tr><td align=""left"" style=""font - weight:bold; font - size:12px; "">Please find Document Attached with this email.</td></tr></table></td></tr></table>";

        return Content; ;
    }
}
