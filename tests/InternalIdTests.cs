/*
 * GetInternalId, GetInternalId_Rfa and GetInternalId_Req return the prefix followed by the next
 * number, zero-padded to 7, 3 and 5 digits respectively. The next number is one more than the
 * highest existing id with that prefix, or 1 when none exist. The constructor removes every
 * Z-prefixed contact so each test controls what exists.
 */
using Xunit;

// the next internal id of a prefix, with 7, 3 and 5 digits
public class InternalIdTests
{
    private readonly DBEngine oDBEngine = new DBEngine(null);

    public InternalIdTests()
    {
        Page.Request();
        // The constructor runs before each test, so the rows inserted by TheNextIdAfterTheHighest
        // never reach TheFirstIdWhenNoneExists.
        Page.Sql("delete from tbl_master_contact where cnt_internalId like 'Z%'");
    }

    [Fact]
    public void TheFirstIdWhenNoneExists()
    {
        Assert.Equal("ZQ0000001", oDBEngine.GetInternalId("ZQ", "tbl_master_contact", "cnt_internalId", "cnt_internalId"));
        Assert.Equal("ZQ001", oDBEngine.GetInternalId_Rfa("ZQ", "tbl_master_contact", "cnt_internalId", "cnt_internalId"));
        Assert.Equal("ZQ00001", oDBEngine.GetInternalId_Req("ZQ", "tbl_master_contact", "cnt_internalId", "cnt_internalId"));
    }

    [Fact]
    public void TheNextIdAfterTheHighest()
    {
        // ZA0000009 and ZA0000041 give 42, which is the highest plus one, not the row count plus
        // one. ZQ0000500 belongs to another prefix and does not affect ZA. ZB100 becomes ZB101,
        // and ZC00999 rolls over to ZC01000 within five digits.
        Page.Sql("insert into tbl_master_contact(cnt_internalId) values ('ZA0000009'), ('ZA0000041'), ('ZB099'), ('ZB100'), ('ZC00999'), ('ZQ0000500')");
        Assert.Equal("ZA0000042", oDBEngine.GetInternalId("ZA", "tbl_master_contact", "cnt_internalId", "cnt_internalId"));
        Assert.Equal("ZB101", oDBEngine.GetInternalId_Rfa("ZB", "tbl_master_contact", "cnt_internalId", "cnt_internalId"));
        Assert.Equal("ZC01000", oDBEngine.GetInternalId_Req("ZC", "tbl_master_contact", "cnt_internalId", "cnt_internalId"));
    }
}
