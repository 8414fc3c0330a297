/*
 * Checks that DBEngine writes the system accounts' main and sub-account rows as date nodes into
 * per-user XML files under Documents, and that each call adds to a file instead of replacing it.
 * The constructor reseeds both account tables and deletes both files, so each test begins with no
 * file and known rows.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;

// the system accounts written into the user's XML files under today's date node
public class AccountXmlTests
{
    private readonly DBEngine oDBEngine = new DBEngine(null);
    /// <summary>
    /// An XML element name can't begin with a digit, so the expected node name puts D ahead of the
    /// MM.dd.yyyy date.
    /// </summary>
    private readonly string today = "D" + DateTime.Now.ToString("MM.dd.yyyy");
    private static readonly string Documents = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Documents");

    public AccountXmlTests()
    {
        // The user id 201 names both files and comes back as CreateUser in the written nodes.
        Page.Request()["userid"] = "201";
        Page.Sql("delete from Master_SubAccount; delete from Master_MainAccount;" +
            "insert into Master_MainAccount (MainAccount_ReferenceID, MainAccount_AccountType, MainAccount_AccountCode, MainAccount_Name, MainAccount_TDSRate, MainAccount_Nature) values" +
            " (601, 'Asset', 'SYSTM00001', 'Cash in hand', 1.50, 'Dr'), (602, 'Liability', 'SYSTM00002', 'Clients', null, 'Cr'), (603, 'Asset', 'BANK00001', 'Bank', null, 'Dr');" +
            "insert into Master_SubAccount (SubAccount_MainAcReferenceID, SubAccount_Code, SubAccount_Name, CreateUser) values" +
            " (602, 'CL001', 'First client', 201), (603, 'BK001', 'Bank sub-account', 201)");
        File.Delete(Path.Combine(Documents, "201.xml"));
        // This name begins with a space. File.Delete raises no error for a missing file, so a
        // first run needs no files.
        File.Delete(Path.Combine(Documents, " Sub 201.xml"));
    }

    [Fact]
    public void MainAccountsGoUnderTodaysDateNodes()
    {
        Assert.Equal("Done", oDBEngine.transfertDataToXmlforMainAcc());
        XmlDocument file = new XmlDocument();
        file.Load(Path.Combine(Documents, "201.xml"));
        XmlNodeList days = file.SelectNodes("/Message/" + today);
        // Three main accounts are seeded but only two nodes are expected, one for each SYSTM
        // account; BANK00001 is not written.
        Assert.Equal(2, days.Count);
        Assert.Equal("Cash in hand", days[0]["MainAccount_Name"].InnerText);
        Assert.Equal("1.50", days[0]["MainAccount_TDSRate"].InnerText);
        Assert.Equal("201", days[1]["CreateUser"].InnerText);

        // The second call adds two more nodes to the same file, giving 4.
        Assert.Equal("Done", oDBEngine.transfertDataToXmlforMainAcc());
        file.Load(Path.Combine(Documents, "201.xml"));
        Assert.Equal(4, file.SelectNodes("/Message/" + today).Count);
    }

    [Fact]
    public void SubAccountsOfSystemAccountsGoToTheSubFile()
    {
        // Of the two sub-accounts only CL001, under SYSTM00002, is written, so two calls give two
        // nodes and days[1] is the second call's.
        Assert.Equal("Done", oDBEngine.transfertDataToXmlforSubAcc());
        Assert.Equal("Done", oDBEngine.transfertDataToXmlforSubAcc());
        XmlDocument file = new XmlDocument();
        file.Load(Path.Combine(Documents, " Sub 201.xml"));
        XmlNodeList days = file.SelectNodes("/Message/" + today);
        Assert.Equal(2, days.Count);
        Assert.Equal("CL001", days[1]["SubAccount_Code"].InnerText);
        Assert.Equal("602", days[1]["SubAccount_MainAcReferenceID"].InnerText);
    }
}
