/*
 * Checks the closing and opening figures DBEngine's balance methods return for the nine seeded
 * ledger rows, a balance being credit minus debit. Every test starts from the same rows, and the
 * last two, of another financial year and another company, are in no expected total. The methods
 * return formatted text, so each expected value carries its method's thousands separators or their
 * absence.
 */
using System;
using System.Data;
using System.Web.SessionState;
using Xunit;

// closing (cl) and opening (op) balances of a main account, a sub-account or both, as the code's queries sum them
public class BalanceTests
{
    private readonly DBEngine oDBEngine = new DBEngine(null);
    private const string Company = "COR0000101";
    private static readonly DateTime YearStart = new DateTime(2026, 4, 1);

    public BalanceTests()
    {
        HttpSessionState session = Page.Request();
        session["LastFinYear"] = "2026-2027";
        session["FinYearStart"] = "2026-04-01";
        session["ActiveCurrency"] = "1~INR";
        // The first row's year has a trailing space yet its 10,000 is in every SYSTM00001 total,
        // as SQL Server ignores trailing blanks when it compares strings.
        Page.Sql("delete from Trans_AccountsLedger;" +
            "insert into Trans_AccountsLedger (AccountsLedger_TransactionDate, AccountsLedger_FinYear, AccountsLedger_CompanyID, AccountsLedger_ExchangeSegmentID," +
            " AccountsLedger_MainAccountID, AccountsLedger_SubAccountID, AccountsLedger_TransactionType, AccountsLedger_AmountCr, AccountsLedger_AmountDr, AccountsLedger_Currency) values" +
            " ('2026-04-01', '2026-2027 ', 'COR0000101', 1, 'SYSTM00001', null, 'OpeningBalance', 10000, 0, null)," +
            " ('2026-05-10', '2026-2027', 'COR0000101', 1, 'SYSTM00001', null, 'Cash_Bank', 0, 2500.50, null)," +
            " ('2026-06-15', '2026-2027', 'COR0000101', 1, 'SYSTM00001', null, 'Journal', 1200.25, 0, null)," +
            " ('2026-04-01', '2026-2027', 'COR0000101', 1, 'SYSTM00002', 'CL01', 'OpeningBalance', 0, 3000, 1)," +
            " ('2026-05-20', '2026-2027', 'COR0000101', 1, 'SYSTM00002', 'CL01', 'Cash_Bank', 1500, 0, 1)," +
            " ('2026-06-01', '2026-2027', 'COR0000101', 2, 'SYSTM00002', 'CL02', 'Journal', 750.75, 0, 1)," +
            " ('2026-07-01', '2026-2027', 'COR0000101', 1, 'SYSTM00002', 'CL02', 'Cash_Bank', 0, 400, 2)," +
            " ('2026-05-01', '2025-2026', 'COR0000101', 1, 'SYSTM00001', null, 'Cash_Bank', 999, 0, null)," +
            " ('2026-05-01', '2026-2027', 'COR0000102', 1, 'SYSTM00001', null, 'Cash_Bank', 888, 0, null)");
    }

    /// <summary>
    /// Closing comes first, then opening, the order of every expected pair below.
    /// </summary>
    private static string[] Balances(DataTable table)
    {
        return new[] { table.Rows[0]["cl"].ToString(), table.Rows[0]["op"].ToString() };
    }

    [Fact]
    public void OpeningBalanceOfAMainAccountOrASubAccount()
    {
        // Op is everything before the date, 10,000 − 2,500.50 = 7,499.50; cl adds the entry on the
        // date, + 1,200.25 = 8,699.75.
        Assert.Equal(new[] { "8,699.75", "7,499.50" }, Balances(oDBEngine.OpeningBalance("SYSTM00001", null, new DateTime(2026, 6, 15), "1", Company)));
        // On the year's first day op already holds that day's OpeningBalance entry, so op and cl
        // are both 10,000.
        Assert.Equal(new[] { "10,000.00", "10,000.00" }, Balances(oDBEngine.OpeningBalance("SYSTM00001", null, YearStart, "1", Company)));
        Assert.Equal(new[] { "-1,500.00", "-3,000.00" }, Balances(oDBEngine.OpeningBalance("SYSTM00002", "CL01", new DateTime(2026, 5, 20), "1,2", Company)));
        Assert.Equal(new[] { "-3,000.00", "-3,000.00" }, Balances(oDBEngine.OpeningBalance("SYSTM00002", "CL01", YearStart, "1,2", Company)));
    }

    [Fact]
    public void OpeningBalanceByCurrencyCountsCashAndBankForTheClose()
    {
        DateTime to = new DateTime(2026, 6, 30);
        // Here cl counts only Cash_Bank entries up to the to date, without the opening: −2,500.50
        // is the one payment, even though it falls before the from date, and the 1,200.25 journal
        // is left out.
        Assert.Equal(new[] { "-2,500.50", "7,499.50" }, Balances(oDBEngine.OpeningBalance("SYSTM00001", null, new DateTime(2026, 5, 15), "1", Company, to, 1, 1)));
        Assert.Equal(new[] { "-2,500.50", "10,000.00" }, Balances(oDBEngine.OpeningBalance("SYSTM00001", null, YearStart, "1", Company, to, 1, 1)));
        Assert.Equal(new[] { "-400.00", "0.00" }, Balances(oDBEngine.OpeningBalance(null, "CL02", new DateTime(2026, 6, 1), "1,2", Company, new DateTime(2026, 7, 31), 2, 1)));
        // The cl of 1,500 is CL01's Cash_Bank credit alone; its −3,000 opening stays in op.
        Assert.Equal(new[] { "1,500.00", "-3,000.00" }, Balances(oDBEngine.OpeningBalance("SYSTM00002", "CL01", new DateTime(2026, 5, 1), "1", Company, to, 1, 1)));
    }

    [Fact]
    public void OpeningBalanceJournal1SplitsMainAccountOnlyFromSubAccounts()
    {
        DateTime to = new DateTime(2026, 6, 30);
        // This method gives op without separators. A blank sub-account answers as null does in the
        // next line: op 10,000 before the date, cl 10,000 − 2,500.50 + 1,200.25 = 8,699.75.
        Assert.Equal(new[] { "8,699.75", "10000.00" }, Balances(oDBEngine.OpeningBalanceJournal1("'SYSTM00001'", " ", new DateTime(2026, 5, 1), "1", Company, to)));
        Assert.Equal(new[] { "8,699.75", "10000.00" }, Balances(oDBEngine.OpeningBalanceJournal1("'SYSTM00001'", null, YearStart, "1", Company, to)));
        Assert.Equal(new[] { "-1,500.00", "-1500.00" }, Balances(oDBEngine.OpeningBalanceJournal1("'SYSTM00002'", "CL01", new DateTime(2026, 5, 21), "1", Company, to)));
        Assert.Equal(new[] { "-1,500.00", "-3000.00" }, Balances(oDBEngine.OpeningBalanceJournal1("'SYSTM00002'", "CL01", YearStart, "1", Company, to)));
        // no main account: the sub-account under any main account
        Assert.Equal(new[] { "-1,500.00", "-1500.00" }, Balances(oDBEngine.OpeningBalanceJournal1(null, "CL01", new DateTime(2026, 5, 21), "1", Company, to)));
        Assert.Equal(new[] { "-1,500.00", "-1500.00" }, Balances(oDBEngine.OpeningBalanceJournal1(null, "CL01", new DateTime(2026, 5, 21), "1", Company, to, 1)));

        Assert.Equal(new[] { "8,699.75", "10000.00" }, Balances(oDBEngine.OpeningBalanceJournal1("'SYSTM00001'", null, new DateTime(2026, 5, 1), "1", Company, to, 1)));
        // The cl of −400 is CL02's currency-2 debit alone; the 750.75 credit, in currency 1 and
        // segment 2, is not in it.
        Assert.Equal(new[] { "-400.00", "0.00" }, Balances(oDBEngine.OpeningBalanceJournal1("'SYSTM00002'", "CL02", YearStart, "1,2", Company, new DateTime(2026, 7, 31), 2)));
    }

    [Fact]
    public void OpeningBalanceOnlyJournalForMainSubBothOrAll()
    {
        DateTime to = new DateTime(2026, 6, 30);
        Assert.Equal(new[] { "8,699.75", "7,499.50" }, Balances(oDBEngine.OpeningBalanceOnlyJournal("'SYSTM00001'", null, new DateTime(2026, 6, 1), "1", Company, to, 1)));
        // With neither account, every company row of segments 1 and 2 counts: op is the two
        // openings, 10,000 − 3,000 = 7,000, and cl adds −2,500.50 + 1,200.25 + 1,500 + 750.75 =
        // 7,950.50; the 400 debit falls after the to date.
        Assert.Equal(new[] { "7,950.50", "7,000.00" }, Balances(oDBEngine.OpeningBalanceOnlyJournal(null, null, YearStart, "1,2", Company, to, 1)));
        // an empty sub-account is every sub-account, for the opening as for the closing
        Assert.Equal(new[] { "7,950.50", "7,000.00" }, Balances(oDBEngine.OpeningBalanceOnlyJournal(null, "", YearStart, "1,2", Company, to, 1)));
        Assert.Equal(new[] { "7,950.50", "7,000.00" }, Balances(oDBEngine.OpeningBalanceOnlyJournal(null, "", new DateTime(2026, 5, 1), "1,2", Company, to, 1)));
        Assert.Equal(new[] { "-1,500.00", "-3,000.00" }, Balances(oDBEngine.OpeningBalanceOnlyJournal("'SYSTM00002'", "", YearStart, "1", Company, to, 1)));
        Assert.Equal(new[] { "-1,500.00", "-3,000.00" }, Balances(oDBEngine.OpeningBalanceOnlyJournal("'SYSTM00002'", "", new DateTime(2026, 5, 1), "1", Company, to, 1)));
        // Op is CL02's 750.75 credit before the date; cl takes off the currency-2 debit of 400,
        // giving 350.75.
        Assert.Equal(new[] { "350.75", "750.75" }, Balances(oDBEngine.OpeningBalanceOnlyJournal(null, "CL02", new DateTime(2026, 6, 15), "1,2", Company, new DateTime(2026, 7, 31), 1)));
        Assert.Equal(new[] { "-1,500.00", "-3,000.00" }, Balances(oDBEngine.OpeningBalanceOnlyJournal("'SYSTM00002'", "CL01", new DateTime(2026, 5, 1), "1", Company, to, 1)));
        // The main account is accepted here without quotes too.
        Assert.Equal(new[] { "-1,500.00", "-3,000.00" }, Balances(oDBEngine.OpeningBalanceOnlyJournal("SYSTM00002", "CL01", YearStart, "1", Company, to, 1)));
    }

    [Fact]
    public void MultipleClientsGetABalanceEach()
    {
        // One row per sub-account, balance then code, CL01 first: −3,000 + 1,500 = −1,500, and
        // CL02 750.75, since its 400 debit falls after the to date.
        DataTable all = oDBEngine.OpeningBalanceOnlyJournalMultipleClient("'SYSTM00002'", null, new DateTime(2026, 5, 1), "1,2", Company, new DateTime(2026, 6, 30), "All");
        Assert.Equal(new[] { "-1,500.00", "CL01", "750.75", "CL02" }, new[] { all.Rows[0][0], all.Rows[0][1], all.Rows[1][0], all.Rows[1][1] });
        // Selected returns only the quoted sub-account: 750.75 − 400 = 350.75.
        DataTable selected = oDBEngine.OpeningBalanceOnlyJournalMultipleClient("'SYSTM00002'", "'CL02'", YearStart, "1,2", Company, new DateTime(2026, 7, 31), "Selected");
        Assert.Single(selected.Rows);
        Assert.Equal("350.75", selected.Rows[0][0]);
    }
}
