/*
 * Each test empties the email queue tables and the two depository client masters, seeds one client
 * in each master and puts a logged-in user into the session. It then calls one of DBEngine's
 * SendReport methods and reads back Trans_Emails and Trans_EmailRecipients. The session values
 * must be set before any send, because the assertions expect the queued email's creating user,
 * company and default segment to come from them. Queued joins each email row with its recipient
 * rows into one string, so a test can compare the whole queue, in insertion order, with one array.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Web.SessionState;
using Xunit;

// report emails queued in Trans_Emails with their recipients, from the page frmX.aspx of segment NSE-CM
public class EmailQueueTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this engine and the constructor's reset are
    /// fresh for each test and no queued rows leak between tests.
    /// </summary>
    private readonly DBEngine oDBEngine = new DBEngine(null);

    public EmailQueueTests()
    {
        HttpSessionState session = Page.Request();
        Page.People();
        // Emptying the tables lets Rows[0] and Queued see only what the current test sends. The
        // two inserted clients are the holders whose names and ids the depository ledger test
        // expects in the email content.
        Page.Sql("delete from Trans_Emails; delete from Trans_EmailRecipients; delete from Master_CdslClients; delete from Master_NsdlClients;" +
            "insert into Master_CdslClients values ('00012345', 'Ravi Kumar'); insert into Master_NsdlClients values ('10001234', 'Meera Iyer')");
        // The send tests expect Emails_CreateUser to be 201 and Emails_CompanyID to be COR0000101,
        // which are the userid and LastCompany values set here.
        session["userid"] = "201";
        session["userlastsegment"] = "1";
        session["usercontactID"] = "EMT0000101";
        session["LastCompany"] = "COR0000101";
    }

    // each queued email: its subject and segment, then "recipient contact" for each of its recipients
    private string[] Queued()
    {
        // Both tables are read ordered by their id columns, so the strings come out in the order
        // the emails and their recipients were queued.
        DataTable emails = oDBEngine.GetDataTable("Trans_Emails", "*", null, "Emails_ID");
        DataTable recipients = oDBEngine.GetDataTable("Trans_EmailRecipients", "*", null, "EmailRecipients_ID");
        // For each email, DataTable.Select keeps the recipients whose EmailRecipients_MainID
        // matches its Emails_ID. An empty ContactLeadID leaves a trailing space after the address,
        // as the branch test's expected strings show, and an email with no recipients would end
        // right after the colon.
        return emails.Rows.Cast<DataRow>().Select(email => email["Emails_Subject"] + " " + email["Emails_Segment"] + ": " + string.Join(", ",
            recipients.Select("EmailRecipients_MainID = " + email["Emails_ID"]).Select(r => r["EmailRecipients_RecipientEmailID"] + " " + r["EmailRecipients_ContactLeadID"]))).ToArray();
    }

    [Fact]
    public void SendReportStQueuesTheReportForTheContactsOfficialAddress()
    {
        // a server whose dates read day first
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // With en-GB, the date string "10/12/2026" is read day first, as on a server with that
        // culture.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
        try
        {
            Assert.True(oDBEngine.SendReportSt("Your bill", "EMT0000102", "10/12/2026", "Bill"));
        }
        finally
        {
            // The finally block restores the thread's culture even if the send throws, so later
            // tests on the same thread keep their own date parsing.
            Thread.CurrentThread.CurrentCulture = culture;
        }
        // Rows[0] is the email just queued, because the constructor left the table empty.
        DataRow email = oDBEngine.GetDataTable("Trans_Emails", "*", null).Rows[0];
        Assert.Equal("asha@erp.test", email["Emails_SenderEmailID"]);
        Assert.Equal(303, email["Emails_CreateApplication"]);
        Assert.Equal(201, email["Emails_CreateUser"]);
        Assert.Equal("COR0000101", email["Emails_CompanyID"]);
        Assert.Contains("Company Name: Parent Co</td>", (string)email["Emails_Content"]);
        Assert.Contains("Segment: NSE-CM</td></tr><tr><td>Your bill</td>", (string)email["Emails_Content"]);
        DataRow recipient = oDBEngine.GetDataTable("Trans_EmailRecipients", "*", null).Rows[0];
        Assert.Equal(new object[] { "TO", "P" }, new[] { recipient["EmailRecipients_RecipientType"], recipient["EmailRecipients_Status"] });
        // Only the date part is compared, so any send time that falls today passes.
        Assert.Equal(DateTime.Today, ((DateTime)recipient["EmailRecipients_SendDateTime"]).Date);
        Assert.Equal(new[] { "Bill NSE-CM: bikash@erp.test EMT0000102" }, Queued());

        // For a contact id with no record, SendReportSt returns false and queues nothing, so the
        // queue still holds the single bill.
        Assert.False(oDBEngine.SendReportSt("Your bill", "EMT9999999", "10/12/2026", "Bill"));
        Assert.Single(Queued());
    }

    [Fact]
    public void BranchAndGroupAddressesGetTheirReports()
    {
        // SendReportSt1 and SendReportSt2 take the address itself rather than a contact, so their
        // recipients carry an empty contact id. The email takes the session's segment, NSE-CM.
        Assert.True(oDBEngine.SendReportSt1("b", "kol@branch.test", "", "To branch"));
        Assert.True(oDBEngine.SendReportSt2("b", "group2@erp.test", "", "To group"));
        // For SendReportSegNew the last argument, "Accounts", becomes Emails_Segment in place of
        // the session's segment.
        Assert.True(oDBEngine.SendReportSegNew("b", "EMT0000103", "By segment", "Accounts"));
        Assert.True(oDBEngine.SendReportBrNew("b", "slt@branch.test", "Branch report", "EMT0000103", "NSE-CM"));
        // An empty address still returns true but queues nothing, which is why the expected queue
        // has no "Nobody" entry.
        Assert.True(oDBEngine.SendReportBrNew("b", "", "Nobody", "EMT0000103", "NSE-CM"));
        // A group address that is not on record returns false, unlike the empty-address case
        // above.
        Assert.False(oDBEngine.SendReportSt2("b", "nogroup@erp.test", "", "Unknown group"));
        Assert.Equal(new[] { "To branch NSE-CM: kol@branch.test ", "To group NSE-CM: group2@erp.test ", "By segment Accounts: chitra@erp.test EMT0000103",
            "Branch report NSE-CM: slt@branch.test EMT0000103" }, Queued());
    }

    [Fact]
    public void AGroupsCcAddressGetsACopy()
    {
        // Sending to a group address queues a second recipient row for that group's cc address,
        // under the same contact id.
        Assert.True(oDBEngine.SendReportBr("b", "group1@erp.test", "", "Br", "EMT0000102"));
        // The branch text "Kolkata[KOL]" is resolved to that branch's address rather than used as
        // an address.
        Assert.True(oDBEngine.SendReportBrportfolio("b", "Kolkata[KOL]", "", "Portfolio", "EMT0000102"));
        Assert.True(oDBEngine.SendReportBrportfoliogroup("b", "", "", "Group portfolio", "101"));
        // With group GRP1 the payout email also goes to the group's cc address. With GRP2, on the
        // next line, only the given address is queued.
        Assert.True(oDBEngine.SendReportBrpayout("b", "payout@erp.test", "", "Payout", "EMT0000102", "", "GRP1"));
        Assert.True(oDBEngine.SendReportBrpayout("b", "payout@erp.test", "", "No copy", "EMT0000102", "", "GRP2"));
        Assert.Equal(new[] { "Br NSE-CM: group1@erp.test EMT0000102", "Br NSE-CM: group1.cc@erp.test EMT0000102", "Portfolio NSE-CM: kol@branch.test EMT0000102",
            "Group portfolio NSE-CM: group1@erp.test 101", "Group portfolio NSE-CM: group1.cc@erp.test 101", "Payout NSE-CM: payout@erp.test EMT0000102",
            "Payout NSE-CM: group1.cc@erp.test EMT0000102", "No copy NSE-CM: payout@erp.test EMT0000102" }, Queued());
    }

    [Fact]
    public void DepositoryLedgersNameTheHolder()
    {
        // With an empty fifth argument the second argument is read as a contact id, and the
        // contact's main and cc addresses both get the ledger.
        Assert.True(oDBEngine.SendReport_NSDL_CSDLLegder("b", "EMT0000102", "", "Ledger", "", ""));
        // The fifth argument's "~CDSL Clients" part selects the CDSL master. The holder is found
        // by the last eight characters of the id, so 1201090000012345 gives 00012345.
        Assert.True(oDBEngine.SendReport_NSDL_CSDLLegder("b", "1201090000012345", "", "CDSL ledger", "SYSTM00042~CDSL Clients", ""));
        // For NSDL, the sixth argument IN300214 is the leading part of IN30021410001234, and the
        // remaining 10001234 matches the seeded NSDL client.
        Assert.True(oDBEngine.SendReport_NSDL_CSDLLegder("b", "IN30021410001234", "", "NSDL ledger", "SYSTM00043~NSDL Clients", "IN300214"));
        // An unknown contact still returns true here but queues nothing, unlike SendReportSt.
        Assert.True(oDBEngine.SendReport_NSDL_CSDLLegder("b", "EMT9999999", "", "Nobody", "", ""));
        Assert.Equal(new[] { "Ledger NSE-CM: bikash@erp.test EMT0000102", "Ledger NSE-CM: bikash.cc@erp.test EMT0000102", "CDSL ledger NSE-CM: ravi@client.test 1201090000012345",
            "NSDL ledger NSE-CM: meera@client.test IN30021410001234", "NSDL ledger NSE-CM: meera.cc@client.test IN30021410001234" }, Queued());
        // Contents are read per email in Emails_ID order, so the indexes count emails, not
        // recipients. The contact ledger is 0, the CDSL ledger 2 and the NSDL ledger 3, even
        // though Queued lists two recipients for the first email.
        string[] names = oDBEngine.GetDataTable("Trans_Emails", "Emails_Content", null, "Emails_ID").Rows.Cast<DataRow>().Select(row => (string)row[0]).ToArray();
        // The expected name keeps two spaces between its parts and ends with the contact's
        // bracketed code.
        Assert.Contains(">Name:Bikash  Sen [U102]<", names[0]);
        Assert.Contains(">Name:Ravi Kumar [00012345]<", names[2]);
        Assert.Contains(">Name:Meera Iyer [10001234]<", names[3]);
    }
}
