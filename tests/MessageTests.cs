/*
 * The constructor seeds messages 501–506 as two reply chains, 501←502←503 and 504←505←506, linked
 * by msg_parent_msg_Id. messageTableUpdate writes a new message whose text is built from its
 * arguments. transfertDataToXml archives a message and all of its ancestors into the session
 * user's XML file, and transferToBackupMessage moves them to the backup table. Deleting the
 * archive file first lets each test start from an empty archive.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;

// messages written, archived to the user's XML file, and moved to the backup table
public class MessageTests
{
    private readonly DBEngine oDBEngine = new DBEngine(null);
    /// <summary>
    /// The archive is named after the session's userid, 201.
    /// </summary>
    private static readonly string File201 = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Messages", "201.xml");

    public MessageTests()
    {
        Page.Request()["userid"] = "201";
        Page.People();
        // Removing earlier rows for target 203 leaves 504 as the only seeded one, which the first
        // test excludes by id.
        Page.Sql("delete from tbl_master_message where msg_Id between 501 and 599; delete from tbl_master_message_backup where msg_Id between 501 and 599;" +
            "delete from tbl_master_message where msg_targetuser = 203;" +
            "insert into tbl_master_message (msg_Id, msg_createuser, msg_createdate, msg_targetuser, msg_content, msg_parent_msg_Id) values" +
            " (501, 201, '2026-12-01 09:00', 202, 'Please call the client', null)," +
            " (502, 202, '2026-12-03 10:00', 201, 'Called, he wants a visit', 501)," +
            " (503, 201, '2026-12-08 11:00', 202, 'Visit on Friday', 502)," +
            " (504, 201, '2026-12-09 12:00', 203, 'Unrelated', null)," +
            " (505, 203, '2026-12-09 13:00', 201, 'Noted', 504), (506, 203, '2026-12-09 14:00', 201, 'And thanks', 505)");
        File.Delete(File201);
    }

    [Fact]
    public void MessageTableUpdateWritesTheMessageText()
    {
        // The first message keeps the creator 201 and embeds the type, times, priority and note in
        // a fixed sentence. The note's apostrophes are stored unchanged.
        oDBEngine.messageTableUpdate("203", "201", "Call", "10:00", "11:00", "High", "Bring O'Brien's file", "0", "message");
        oDBEngine.messageTableUpdate("203", "201", "Visit", "12:00", "13:00", "Low", "Meet at 'Noon Cafe'", "77", "activity");
        string[,] rows = oDBEngine.GetFieldValue("tbl_master_message", "msg_createuser, msg_sourceid, msg_content", "msg_targetuser = 203 and msg_Id <> 504", 3, "msg_Id");
        Assert.Equal("201", rows[0, 0]);
        Assert.Equal("Hello Chitra Das ! Asha Roy Has allotted a New [ Call ] type of activity to you, to be started by 10:00 and finished by 11:00"
            + " with High priority.  Have a great day !! Note :- Bring O'Brien's file", rows[0, 2]);
        // With kind "activity" and source "77", the stored creator is "0" and the source id is
        // "77".
        Assert.Equal(new[] { "0", "77" }, new[] { rows[1, 0], rows[1, 1] });
        Assert.Contains("[ Visit ]", rows[1, 2]);
        Assert.EndsWith("Note :- Meet at 'Noon Cafe'", rows[1, 2]);
    }

    [Fact]
    public void TransfertDataToXmlArchivesTheMessageAndItsParents()
    {
        // Archiving 503 also archives 502 and 501. Each message sits under D{month.day.year} of
        // its creation date, then U{creator}, then M{id}, so 503 of 8 December goes under
        // D12.08.2026/U202/M503.
        Assert.Equal("Done", oDBEngine.transfertDataToXml("503"));
        XmlDocument archive = new XmlDocument();
        archive.Load(File201);
        Assert.Equal("Visit on Friday", archive.SelectSingleNode("/Message/D12.08.2026/U202/M503/Content").InnerText);
        Assert.Equal("502", archive.SelectSingleNode("/Message/D12.08.2026/U202/M503/ParentId").InnerText);
        Assert.Equal("Called, he wants a visit", archive.SelectSingleNode("/Message/D12.03.2026/U201/M502/Content").InnerText);
        // A message with no parent gets ParentId "0".
        Assert.Equal("0", archive.SelectSingleNode("/Message/D12.01.2026/U202/M501/ParentId").InnerText);

        // The second chain is added to the same file, giving four date nodes (01, 03, 08 and 09
        // December). D12.09.2026 has two children because 505 and 506 share creator 201 and 504
        // has creator 203.
        Assert.Equal("Done", oDBEngine.transfertDataToXml("506"));
        archive.Load(File201);
        Assert.Equal("Unrelated", archive.SelectSingleNode("/Message/D12.09.2026/U203/M504/Content").InnerText);
        Assert.Equal("Noted", archive.SelectSingleNode("/Message/D12.09.2026/U201/M505/Content").InnerText);
        Assert.Equal("505", archive.SelectSingleNode("/Message/D12.09.2026/U201/M506/ParentId").InnerText);
        Assert.Equal(4, archive.DocumentElement.ChildNodes.Count);
        Assert.Equal(2, archive.SelectSingleNode("/Message/D12.09.2026").ChildNodes.Count);

        // an id that is not there ends the chain: no rows, and no chain left over from the calls above
        Assert.Equal("", oDBEngine.transfertDataToXml("599"));
    }

    [Fact]
    public void TransferToBackupMessageMovesTheMessageAndItsParents()
    {
        // A missing id moves nothing and returns an empty string. Moving 502 also moves its parent
        // 501 and leaves its reply 503 where it is.
        Assert.Equal("", oDBEngine.transferToBackupMessage("599"));
        Assert.Equal("Done", oDBEngine.transferToBackupMessage("502"));
        Assert.Equal(2, oDBEngine.getCount("tbl_master_message_backup", "msg_Id in (501, 502)"));
        Assert.Equal(0, oDBEngine.getCount("tbl_master_message", "msg_Id in (501, 502)"));
        Assert.Equal(1, oDBEngine.getCount("tbl_master_message", "msg_Id = 503"));
    }
}
