/*
 * Checks GenericEmail's two steps: CreateEmailXML gathers emails, recipients and attachments into
 * three XML files, and SaveEmailXML stores them all and deletes the files. The constructor empties
 * the three email tables and sets the session values that the file names and stored rows are built
 * from.
 */
using System.Data;
using System.IO;
using System.Web.SessionState;
using Xunit;

// emails gathered in three XML files, then stored in one call to Insert_Emails
public class EmailBatchTests
{
    private readonly DBEngine oDBEngine = new DBEngine(null);
    /// <summary>
    /// The folder ends with a separator, so a file name can be appended directly.
    /// </summary>
    private static readonly string Folder = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Documents", "TempXMLLocation") + Path.DirectorySeparatorChar;

    public EmailBatchTests()
    {
        HttpSessionState session = Page.Request();
        Page.People();
        Page.Sql("delete from Trans_Emails; delete from Trans_EmailRecipients; delete from Trans_EmailAttachment");
        session["userid"] = "201";
        session["userlastsegment"] = "1";
        session["usersegid"] = "11";
        // File names take company, segment id and user id in that order: COR0000101, 11, 201 give
        // xmlEmails_COR0000101_11_201.xml.
        session["LastCompany"] = "COR0000101";
    }

    [Fact]
    public void TheBatchIsStoredAndItsFilesRemoved()
    {
        GenericEmail mail = new GenericEmail();
        mail.CreateEmailXML("EMT0000103", "1", "Contract note", "Y", new[] { "docs/cn-103.pdf" }, true, null, "frmX.aspx");
        mail.CreateEmailXML("EMT0000102", "2", "Bill", "N", null, true, null, "frmX.aspx", "bikash@erp.test", "Bikash Sen");
        // With false the given HTML is stored as the content, and the last argument is stored as
        // Emails_Segment.
        mail.CreateEmailXML("EMT0000102", "3", "Notice", "N", null, false, "<p>Holiday on Friday</p>", "frmX.aspx", "bikash@erp.test", "Bikash Sen", "Accounts");
        Assert.True(File.Exists(Folder + "xmlEmails_COR0000101_11_201.xml"));

        // The returned id is that of the first stored email.
        string id = mail.SaveEmailXML();
        DataTable emails = oDBEngine.GetDataTable("Trans_Emails", "Emails_ID, Emails_Subject, Emails_Content, Emails_Segment, Emails_SenderEmailID, Emails_CreateApplication", null, "Emails_ID");
        Assert.Equal(id, emails.Rows[0]["Emails_ID"].ToString());
        Assert.Equal(new object[] { "Contract note", "NSE-CM", "asha@erp.test", 303 }, new[] { emails.Rows[0][1], emails.Rows[0][3], emails.Rows[0][4], emails.Rows[0][5] });
        Assert.Contains("Dear Customer,", (string)emails.Rows[0]["Emails_Content"]);
        Assert.Contains("Dear Bikash Sen,", (string)emails.Rows[1]["Emails_Content"]);
        Assert.Equal(new object[] { "<p>Holiday on Friday</p>", "Accounts" }, new[] { emails.Rows[2][2], emails.Rows[2][3] });

        // The count matches the number of fields asked for; rows come back in recipient-id order,
        // one per email.
        string[,] recipients = oDBEngine.GetFieldValue("Trans_EmailRecipients", "EmailRecipients_MainID, EmailRecipients_RecipientEmailID, EmailRecipients_ContactLeadID", null, 3, "EmailRecipients_ID");
        Assert.Equal(new[,] { { id, "chitra@erp.test", "EMT0000103" }, { emails.Rows[1][0].ToString(), "bikash@erp.test", "EMT0000102" }, { emails.Rows[2][0].ToString(), "bikash@erp.test", "EMT0000102" } }, recipients);
        Assert.Equal(new[,] { { id, "docs/cn-103.pdf" } }, oDBEngine.GetFieldValue("Trans_EmailAttachment", "EmailAttachment_MainID, EmailAttachment_Path", null, 2));
        Assert.False(File.Exists(Folder + "xmlEmails_COR0000101_11_201.xml"));
        Assert.False(File.Exists(Folder + "xmlRecipient_COR0000101_11_201.xml"));
        Assert.False(File.Exists(Folder + "xmlAttachment_COR0000101_11_201.xml"));
    }

    [Fact]
    public void NothingGatheredSavesNothing()
    {
        GenericEmail mail = new GenericEmail();
        mail.CreateEmailXML("EMT9999999", "1", "Nobody", "N", null, true, null, "frmX.aspx");
        // A contact with no address given leaves nothing to store: the answer is "Error" and
        // Trans_Emails stays empty.
        Assert.Equal("Error", mail.SaveEmailXML());
        Assert.Equal(0, oDBEngine.getCount("Trans_Emails", null));
    }

    [Fact]
    public void DefaultContentGreetsTheCustomer()
    {
        GenericEmail mail = new GenericEmail();
        // A contact id with a segment gets the generic greeting; a single name is greeted by that
        // name.
        Assert.Contains(">Dear Customer,</td>", mail.DefulatAttachmentEmailContent("EMT0000102", "NSE-CM"));
        Assert.Contains(">Dear Ravi Kumar,</td>", mail.DefulatAttachmentEmailContent("Ravi Kumar"));
    }
}
