/*
 * The mail tests send through SMTP and read back the messages written as files into Outbox. The
 * constructor marks user 202 as left, resets the bulk-mail tables with three templates, empties
 * Outbox and builds a one-row attachments table. Each test then calls a send method and checks the
 * message headers, the body and any rows written to the database.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

// mail sent by SMTP, through the stand-in that stubs/start brings up, which writes each message to stubs/smtp/mail
public class MailTests
{
    private readonly DBEngine oDBEngine = new DBEngine(null);
    /// <summary>
    /// Outbox is four directory levels above the test binaries, under stubs/smtp/mail.
    /// </summary>
    private static readonly string Outbox = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "smtp", "mail");
    private readonly DataTable attachments = new DataTable();

    public MailTests()
    {
        Page.Request()["userid"] = "201";
        Page.People();
        // Template 1 has two subscribers, template 2 is marked send-later, and template 3 has no
        // subscribers. Each template drives one case of SendBulkMail.
        Page.Sql("update tbl_master_user set user_leavedate = true where user_id = 202;" +
            "delete from tbl_master_bulkmail; delete from tbl_trans_emailsubscriptionlist; delete from tbl_trans_BulkEmail; delete from tbl_trans_BulkAttachment;" +
            "insert into tbl_master_bulkmail (bem_id, bem_subject, bem_bodyType, bem_header, bem_body, bem_footer, bem_fromEmail, bem_fromName, bem_sendLater) values" +
            " (1, 'Diwali offer', '0', 'Offers', 'Zero brokerage this week', 'Unsubscribe any time', 'offers@erp.test', 'ERP Offers', '0')," +
            " (2, 'Later', '0', 'h', 'b', 'f', 'offers@erp.test', 'ERP Offers', '1'), (3, 'Nobody', '0', 'h', 'b', 'f', 'offers@erp.test', 'ERP Offers', '0');" +
            "insert into tbl_trans_emailsubscriptionlist (esl_masterid, esl_cntid) values (1, 'EMT0000102'), (1, 'EMT0000103'), (2, 'EMT0000102')");
        Directory.CreateDirectory(Outbox);
        // Emptying Outbox first means Sent returns only the messages from the current test.
        foreach (string file in Directory.GetFiles(Outbox)) File.Delete(file);
        // The attachments table has the two columns the send methods read. Its row gives the
        // file's full path and "0" for bodyFile.
        attachments.Columns.Add("filepathServer");
        attachments.Columns.Add("bodyFile");
        if (!File.Exists("contract-note.txt")) File.WriteAllText("contract-note.txt", "contract note");
        attachments.Rows.Add(Path.GetFullPath("contract-note.txt"), "0");
    }

    private static string[] Sent()
    {
        // Ordering by file name is what lets a test index the messages in the order they were
        // sent.
        return Directory.GetFiles(Outbox).OrderBy(file => file).Select(File.ReadAllText).ToArray();
    }

    [Fact]
    public void SendMailToUserMailsANewPassword()
    {
        string password = oDBEngine.SendMailToUser("bikash");
        // The new password is the login, then "N", then six digits, and the next line expects it
        // to be stored as the user's password.
        Assert.Matches("^bikashN[0-9]{6}$", password);
        Assert.Equal(password, oDBEngine.GetFieldValue("tbl_master_user", "user_password", "user_loginId='bikash'", 1)[0, 0]);
        string mail = Sent().Single();
        Assert.Contains("X-Envelope-To: bikash@erp.test\r\n", mail);
        // The X-Login header shows which account this mail was sent under. The attachment mail
        // expects a different value.
        Assert.Contains("X-Login: mailer@crm-mail.example", mail);
        Assert.Contains("Subject: Your Login-ID/ Password Detail", mail);
        Assert.DoesNotContain("Secret2", mail);
        Assert.Contains(password, mail);

        // An unknown login and the login "chitra" get the same reply, and neither sends a mail.
        Assert.Equal(" User ID does not exist ", oDBEngine.SendMailToUser("nobody"));
        Assert.Equal(" User ID does not exist ", oDBEngine.SendMailToUser("chitra"));
        Assert.Single(Sent());
    }

    [Fact]
    public void SendattachmentMailMailsToCcAndBccWithTheFiles()
    {
        // Addresses may carry display names, and each comma-separated list may mix both forms. The
        // to, cc and bcc lists all end up on the envelope.
        oDBEngine.SendattachmentMail("Bikash Sen <bikash@erp.test>,chitra@erp.test", "asha@erp.test", attachments, "Contract note", "Please find it attached",
            "Asha Roy <asha@erp.test>,audit@erp.test", "Compliance <compliance@erp.test>,archive@erp.test", "");
        // Null attachments and empty cc and bcc lists are accepted.
        oDBEngine.SendattachmentMail("chitra@erp.test", "asha@erp.test", null, "Plain", "No copies", "", "", "");
        string[] mails = Sent();
        Assert.Equal(2, mails.Length);
        Assert.Contains("X-Envelope-To: bikash@erp.test, chitra@erp.test, asha@erp.test, audit@erp.test, compliance@erp.test, archive@erp.test", mails[0]);
        Assert.Contains("To: \"Bikash Sen\" <bikash@erp.test>, chitra@erp.test", mails[0]);
        Assert.Contains("Cc: \"Asha Roy\" <asha@erp.test>, audit@erp.test", mails[0]);
        Assert.DoesNotContain("compliance@erp.test>", mails[0].Substring(mails[0].IndexOf("\r\n\r\n")));
        Assert.Contains("name=contract-note.txt", mails[0]);
        Assert.Contains("X-Login: SMTP_USERNAME", mails[0]);
        Assert.Contains("X-Envelope-To: chitra@erp.test\r\n", mails[1]);
    }

    [Fact]
    public void SendBulkMailMailsTheSubscribersAndRecordsIt()
    {
        // Template 1 is sent as one message to both subscribers, with the template's sender name
        // and subject.
        Assert.Equal("done", oDBEngine.SendBulkMail("1", attachments));
        string mail = Sent().Single();
        Assert.Contains("X-Envelope-To: bikash@erp.test, chitra@home.test", mail);
        Assert.Contains("From: \"ERP Offers\" <offers@erp.test>", mail);
        Assert.Contains("Subject: Diwali offer", mail);
        Assert.Contains("\"Bikash  Sen\" <bikash@erp.test>", mail);
        Assert.Contains("name=contract-note.txt", mail);
        // The send is recorded with template 1, status Y and the session's user 201 as creator,
        // and the attachment path is recorded alongside.
        Assert.Equal(new[,] { { "1", "Y", "201" } }, oDBEngine.GetFieldValue("tbl_trans_BulkEmail", "be_BulkTemplateId, be_status, be_send_createUser", null, 3));
        Assert.Equal(Path.GetFullPath("contract-note.txt"), oDBEngine.GetFieldValue("tbl_trans_BulkAttachment", "be_fileAttachment", null, 1)[0, 0]);

        // The send-later template sends nothing, returns an empty string and records status N.
        Assert.Equal("", oDBEngine.SendBulkMail("2", null));
        Assert.Equal("N", oDBEngine.GetFieldValue("tbl_trans_BulkEmail", "be_status", "be_BulkTemplateId=2", 1)[0, 0]);
        // A template with no subscribers is refused with this message, and no mail is written.
        Assert.Equal("This Template Does not have any subscription!", oDBEngine.SendBulkMail("3", null));
        Assert.Single(Sent());
    }
}
