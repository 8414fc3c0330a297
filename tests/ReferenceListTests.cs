/*
 * Checks company and product lists that depend on an exchange segment, given as a number or read
 * from the session's ExchangeSegmentID. The constructor empties every exchange, company-exchange
 * and product table and inserts a small fixed set, so each list below follows from those rows.
 * Padded values such as 'COR0000102  ', ' Equity ', ' IDX ' and 'Large cap ' check that results
 * come back trimmed. Column sorts a column's text, so no assertion depends on query order.
 */
using System.Data;
using System.Linq;
using Xunit;

// the companies on each exchange segment, and the product lists of a segment
public class ReferenceListTests
{
    private readonly DBEngine oDBEngine = new DBEngine(null);

    public ReferenceListTests()
    {
        Page.Request();
        Page.People();
        // The company names asserted below, Parent Co and Child Co, come from the People.sql rows
        // loaded just before, not from these inserts.
        Page.Sql("delete from Tbl_Master_Exchange; delete from Tbl_Master_CompanyExchange; delete from Master_ProductTypes; delete from Master_ProductSubTypes;" +
            "delete from Master_Products; delete from Master_Equity; delete from Master_Commodity;" +
            "insert into Tbl_Master_Exchange values ('EXC0000001', 'NSE'), ('EXC0000002', 'MCX');" +
            "insert into Tbl_Master_CompanyExchange values (11, 'COR0000101', 'EXC0000001', 'CM', '12345678', 'Clearing member')," +
            " (12, 'COR0000101', 'EXC0000001', 'FO', 'TM02', 'Trading member'), (13, 'COR0000102  ', 'EXC0000001', 'CM', 'TM03', 'Trading member')," +
            " (14, 'COR0000102', 'EXC0000002', 'COMM', 'TM04', 'Trading member');" +
            "insert into Master_ProductTypes values (1, ' Equity ', 'EQ'), (4, 'Equity Futures', 'EQF'), (5, 'Index', ' IDX '), (6, 'Index Futures', 'IDXF')," +
            " (8, 'Currency', 'CUR'), (9, 'Currency Futures', 'CURF'), (10, 'Commodity', 'COM'), (11, 'Commodity Futures', 'COMF');" +
            "insert into Master_ProductSubTypes values (1, 'Large cap ', 1), (2, 'Nifty', 5), (3, 'Bullion', 10), (4, 'Stock futures', 4), (5, 'Index futures', 6)," +
            " (6, 'Gold futures', 11), (7, 'USD', 8), (8, 'USD futures', 9);" +
            "insert into Master_Products values (1, 'Infosys', 1, 1), (2, 'Nifty 50', 5, 5), (3, 'Gold', 10, 10), (4, 'Gold Dec', 11, 11), (5, 'Infosys Dec', 4, 4);" +
            "insert into Master_Equity values (21, 2, 'INFY', 'FUT', '2026-12-31', 0), (22, 2, 'INFY', 'CE', '2026-12-31', 1500.5), (23, 1, 'TCS', 'EQ', null, 0);" +
            "insert into Master_Commodity values ('GOLD-DEC', 7, 3, 'GOLD', 'FUTCOM', 'DEC', null, '2026-12-05'), ('GOLD-JAN', 10, 3, 'GOLD', 'FUTCOM', 'JAN', 0, '2027-01-05')," +
            " ('SILVER-JAN', 10, 4, 'SILVER', 'FUTCOM', 'JAN', 0, '2027-01-05')");
    }

    private static string[] Column(DataTable table, int column)
    {
        // Values are sorted as strings, so '10' comes before '5', and '11' before '6' and '9'.
        return table.Rows.Cast<DataRow>().Select(row => row[column].ToString()).OrderBy(value => value).ToArray();
    }

    [Fact]
    public void GetCompanyDetailListsTheCompaniesOnEachSegment()
    {
        Assert.Equal(3, oDBEngine.GetCompanyDetail().Rows.Count);
        // Segment 101 without the flag lists both companies; with true it gives a single row.
        DataTable cm = oDBEngine.GetCompanyDetail("101", false);
        Assert.Equal(new[] { "COR0000101", "COR0000102" }, Column(cm, 0));
        Assert.Equal(new[] { "Child Co", "Parent Co" }, Column(cm, 1));
        Assert.Single(oDBEngine.GetCompanyDetail("101", true).Rows);
        Assert.Equal(new[] { "101", "102" }, Column(oDBEngine.GetCompanyDetail("COR0000101"), 2));
        // Past its first two columns, the row for company-exchange 12 reads 102, 12, NSE, FO.
        DataTable fo = oDBEngine.GetCompanyDetail("COR0000101", "12");
        Assert.Equal(new object[] { 102, 12, "NSE", "FO" }, fo.Rows[0].ItemArray.Skip(2).ToArray());
    }

    [Fact]
    public void AnEightCharacterSegmentIdIsATradingMemberCode()
    {
        // '12345678' has eight characters and equals row 11's member code, so it is looked up as
        // that code rather than as an id. The session segment then comes back null.
        DataTable member = oDBEngine.GetCompanyDetail("COR0000101", "12345678");
        Assert.Equal("Parent Co", member.Rows[0]["Company"]);
        Assert.Equal("Clearing member", member.Rows[0]["Exh_ShortName"]);
        Assert.Equal(System.DBNull.Value, member.Rows[0]["Session_UserSegID"]);
    }

    [Fact]
    public void ProductTypesAndSubTypesFollowTheSegment()
    {
        // Each numeric segment selects its own type ids: 2 gives Equity (1) and Index (5), and 10
        // gives types 5, 8 and 10. Derivative types pair with them; segment 5, for example, gives
        // Equity Futures (4) and Index Futures (6).
        Assert.Equal(new[] { "1" }, Column(oDBEngine.GetProductType_UnderLyingAssets(1), 0));
        Assert.Equal(new[] { "Equity", "Index" }, Column(oDBEngine.GetProductType_UnderLyingAssets(2), 1));
        Assert.Equal(new[] { "EQ", "IDX" }, Column(oDBEngine.GetProductType_UnderLyingAssets(2), 2));
        Assert.Equal(new[] { "10" }, Column(oDBEngine.GetProductType_UnderLyingAssets(7), 0));
        Assert.Equal(new[] { "10", "5", "8" }, Column(oDBEngine.GetProductType_UnderLyingAssets(10), 0));
        Assert.Equal(new[] { "4", "6" }, Column(oDBEngine.GetProductType_DerivativeOnAssets(5), 0));
        Assert.Equal(new[] { "11", "6", "9" }, Column(oDBEngine.GetProductType_DerivativeOnAssets(22), 0));
        Assert.Equal(new[] { "Large cap", "Nifty" }, Column(oDBEngine.GetProductSubType_UnderLyingAssets(2), 1));
        Assert.Equal(new[] { "Bullion" }, Column(oDBEngine.GetProductSubType_UnderLyingAssets(14), 1));
        Assert.Equal(new[] { "Gold futures", "Index futures", "USD futures" }, Column(oDBEngine.GetProductSubType_DerivativeOnAssets(10), 1));
        // Underlying asset names carry their product type in brackets.
        Assert.Equal(new[] { "Gold [Commodity]" }, Column(oDBEngine.GetUnderLyingAssets(7), 0));
    }

    [Fact]
    public void TheSessionsSegmentChoosesTheLists()
    {
        // Page.Request starts a new session, so the segment is set on the session it returns
        // before the no-argument overloads read it.
        Page.Request()["ExchangeSegmentID"] = "2";
        Assert.Equal(new[] { "1", "5" }, Column(oDBEngine.GetProductType_UnderLyingAssets(), 0));
        Assert.Equal(new[] { "4", "6" }, Column(oDBEngine.GetProductType_DerivativeOnAssets(), 0));
        Assert.Equal(new[] { "Large cap", "Nifty" }, Column(oDBEngine.GetProductSubType_UnderLyingAssets(), 1));
        Assert.Equal(new[] { "Index futures", "Stock futures" }, Column(oDBEngine.GetProductSubType_DerivativeOnAssets(), 1));
        Assert.Equal(new[] { "Infosys [Equity]", "Nifty 50 [Index]" }, Column(oDBEngine.GetUnderLyingAssets(), 0));
        // Equity derivatives show expiry as dd MMM yy and the strike with two decimals. A zero
        // strike is left out, as for the FUT row.
        Assert.Equal(new[] { "INFY CE 31 Dec 26 1500.50", "INFY FUT 31 Dec 26" }, Column(oDBEngine.GetDerivativeOnAssets(3), 0));
    }

    [Fact]
    public void CommodityDerivativesNarrowToTheExchangeOnSomeSegments()
    {
        Page.Request()["ExchangeSegmentID"] = "7";
        // Segment 7 lists only GOLD-DEC. Its null strike shows as 0.00 and its expiry as dd MMM
        // yyyy, with fields two spaces apart.
        Assert.Equal(new[] { "GOLD  FUTCOM  DEC  0.00  05 Dec 2026" }, Column(oDBEngine.GetDerivativeOnAssets(3), 0));
        Page.Request()["ExchangeSegmentID"] = "10";
        // Segment 10 keeps GOLD-JAN and drops SILVER-JAN, whose third value is 4 rather than the 3
        // asked for.
        Assert.Equal(new[] { "GOLD-JAN" }, Column(oDBEngine.GetDerivativeOnAssets(3), 1));
        Page.Request()["ExchangeSegmentID"] = "1";
        // This segment gives null rather than an empty table.
        Assert.Null(oDBEngine.GetDerivativeOnAssets(3));
    }
}
