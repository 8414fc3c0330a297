/*
 * Fills mail templates for contact EMT0000102 and stores signed-document rows. The constructor
 * sets LastCompany on a new session, loads People.sql and gives the contact a salutation, birth
 * date and PAN. It replaces every address, phone, template and signed-document row so the expected
 * texts are fixed. Templates 901 to 903 are of kinds CL, CD and ND, and each fills only the #...#
 * words of its kind.
 */
using System.Data;
using Xunit;

// an email from a template with #...# words; signed documents stored for mailing
public class TemplateAndDocumentTests
{
    private readonly DBEngine oDBEngine = new DBEngine(null);

    public TemplateAndDocumentTests()
    {
        Page.Request()["LastCompany"] = "COR0000101";
        Page.People();
        Page.Sql("update tbl_master_contact set cnt_salutation = 'Mr', cnt_dOB = '1990-02-03', cnt_PAN = 'ABCDE1234F' where cnt_internalId = 'EMT0000102';" +
            "delete from tbl_master_address; delete from tbl_master_phonefax; delete from master_templateDetails; delete from Trans_SignedDocuments;" +
            "insert into tbl_master_address (add_cntId, add_address1, add_city, add_state, add_pin) values ('EMT0000102', '12 Park Street', 'Kolkata', 'West Bengal', '700016');" +
            "insert into tbl_master_phonefax (phf_cntId, phf_type, phf_countryCode, phf_areaCode, phf_phoneNumber) values" +
            " ('EMT0000102', 'Mobile', '91', '', '9830000001'), ('EMT0000102', 'Residence', '91', '033', '22223333');" +
            "insert into master_templateDetails values" +
            " (901, 'CL', 'Dear #Salutation# #FirstName# #LastName# (#ClientID#), #Addres1#, #City# #Pin#, PAN #PANNumber#, born #DateOfBirth#, phone #STDCode#-#TelephoneNumber#, mobile #MobNumber#')," +
            " (902, 'CD', 'Dear #ClientName# [#ClientID#], #Addres1#, #State# #Pin#')," +
            " (903, 'ND', 'Dear #ClientName#, #City#, #State#, #CurrentDate#')");
    }

    [Fact]
    public void GenerateGenericTemplateFillsTheWordsOfItsKind()
    {
        // The birth date 1990-02-03 comes out as 03/02/1990 (dd/MM/yyyy). Phone takes the
        // Residence row's area code and number; mobile takes the Mobile row's number.
        Assert.Equal("Dear Mr Bikash Sen (U102), 12 Park Street, Kolkata 700016, PAN ABCDE1234F, born 03/02/1990, phone 033-22223333, mobile 9830000001",
            oDBEngine.GenerateGenericTemplate("901", "EMT0000102"));
        Assert.Equal("Dear Bikash [U102], 12 Park Street, West Bengal 700016", oDBEngine.GenerateGenericTemplate("902", "EMT0000102"));
        // The ND kind leaves #State# as written, and #CurrentDate# must equal GetDate(103).
        Assert.Equal("Dear Bikash, Kolkata, #State#, " + oDBEngine.GetDate(103), oDBEngine.GenerateGenericTemplate("903", "EMT0000102"));
        // An unknown template id or contact gives an empty string, not null.
        Assert.Equal("", oDBEngine.GenerateGenericTemplate("904", "EMT0000102"));
        Assert.Equal("", oDBEngine.GenerateGenericTemplate("901", "EMT9999999"));
    }

    [Fact]
    public void SignedDocumentsAreStoredARowACall()
    {
        // Each call must return 1 for the one row it adds. The contact is the file name before its
        // extension, EMT0000102, and 10/12/2026 is read as month/day, giving 12 October.
        Assert.Equal(1, oDBEngine.insertSignedDocument("COR0000101", "11", "NSE-CM", "10/12/2026", "101", "EMT0000102.pdf", "CN", "cn.pdf", "docs/cn.pdf", "Asha Roy", "bikash@erp.test", "2026-2027", "201", 303));
        // The shorter overload keeps the text before the first dot, so 10001234.1.pdf gives
        // 10001234. It leaves both dates and the segment null.
        Assert.Equal(1, oDBEngine.insertSignedDocument("COR0000101", "IN300214", "101", "10001234.1.pdf", "BILL", "bill.pdf", "docs/bill.pdf", "Asha Roy", "meera@client.test", "2026-2027", "201"));
        // insertSignedDocument1 also stores an end date, 12/31/2026 read as month/day/year.
        Assert.Equal(1, oDBEngine.insertSignedDocument1("COR0000101", "11", "NSE-CM", "10/01/2026", "12/31/2026", "101", "EMT0000102", "QTR", "q3.pdf", "docs/q3.pdf", "Asha Roy", "bikash@erp.test", "2026-2027", "201", 303));
        // A null where with ordering by id returns the rows in call order.
        DataTable rows = oDBEngine.GetDataTable("Trans_SignedDocuments", "ContactID_OR_BenAccNumber, ContractDate, ContractDate2, Segment_Name, CreateUser", null, "SignedDocuments_ID");
        Assert.Equal(new object[] { "EMT0000102", new System.DateTime(2026, 10, 12), System.DBNull.Value, "NSE-CM", "201" }, rows.Rows[0].ItemArray);
        Assert.Equal(new object[] { "10001234", System.DBNull.Value, System.DBNull.Value, System.DBNull.Value, "201" }, rows.Rows[1].ItemArray);
        Assert.Equal(new System.DateTime(2026, 12, 31), rows.Rows[2]["ContractDate2"]);
    }
}
