/*
 * Builds lookup tables for product and instrument screens and records outgoing ledger e-mails, all
 * through the class's GetDataTable helper and ASP.NET session values. Four mapping methods turn an
 * exchange segment ID into a fixed comma-separated list of ProductSubType_ApplicableType codes and
 * query either Master_ProductSubTypes or Master_Products with it. The parameterless overloads read
 * the segment from Session["ExchangeSegmentID"] instead of taking it as an argument.
 * GetDerivativeOnAssets picks an equity or a commodity instrument list by the session segment and
 * returns null for segments it does not cover. SendReport_NSDL_CSDLLegder stores an e-mail through
 * the InsertTransEmail stored procedure and adds a pending recipient row, and session keys such as
 * userid, userlastsegment, usercontactID and LastCompany must be set before it runs.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Net.Mail;
using System.Web.UI.WebControls;
using System.Data.SqlTypes;
using System.Configuration;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web;
using Microsoft.Win32;
using System.Data.SqlClient;


public partial class DBEngine
{
    /// <summary>
    /// Returns product subtypes whose ProductSubType_ApplicableType is in a code list chosen from
    /// the given segment ID. GetProductSubType_DerivativeOnAssets uses the same segment groups with
    /// different codes. Each if below is tested on its own, and the groups do not overlap, so at
    /// most one assignment survives. Inside the large group, the inner test overrides the group's
    /// default.
    /// </summary>
    public DataTable GetProductSubType_UnderLyingAssets(int Param_ExchangeSegmentID)
    {
        // Stays empty for any segment that no check lists, for example 0, 4, 15, 16, 19, 20, 28 or
        // anything above 58. In that case the IN list built at the return has no values.
        string applicableTypeStr = string.Empty;
        int cmbExchangeSegment = Param_ExchangeSegmentID;
        if (cmbExchangeSegment == 1)
            applicableTypeStr = "1";
        // Segments 2 and 5 share one list holding two applicable types.
        if (cmbExchangeSegment == 2 || cmbExchangeSegment == 5)
            applicableTypeStr = "1,5";
        // Segments 3, 6, 8 and 13 share the single code 10, and segment 14 gets the same value in
        // its own test below.
        if (cmbExchangeSegment == 3 || cmbExchangeSegment == 6 || cmbExchangeSegment == 8 || cmbExchangeSegment == 13)
            applicableTypeStr = "10";
        if (cmbExchangeSegment == 14)
            applicableTypeStr = "10";
        // Outer group: 7, 9 to 12, 17, 18, 21 to 27 and 29 to 58, with 28 absent. Every member
        // gets a value from the inner test that follows.
        if (cmbExchangeSegment == 7 || cmbExchangeSegment == 9 || cmbExchangeSegment == 10 || cmbExchangeSegment == 11 || cmbExchangeSegment == 12 || cmbExchangeSegment == 17 || cmbExchangeSegment == 18 || cmbExchangeSegment == 21 || cmbExchangeSegment == 22 || cmbExchangeSegment == 23 || cmbExchangeSegment == 24 || cmbExchangeSegment == 25 || cmbExchangeSegment == 26 || cmbExchangeSegment == 27 || cmbExchangeSegment == 29 || cmbExchangeSegment == 30 || cmbExchangeSegment == 31 || cmbExchangeSegment == 32 || cmbExchangeSegment == 33 || cmbExchangeSegment == 34 || cmbExchangeSegment == 35 || cmbExchangeSegment == 36 || cmbExchangeSegment == 37 || cmbExchangeSegment == 38 || cmbExchangeSegment == 39 || cmbExchangeSegment == 40 || cmbExchangeSegment == 41 || cmbExchangeSegment == 42 || cmbExchangeSegment == 43 || cmbExchangeSegment == 44 || cmbExchangeSegment == 45 || cmbExchangeSegment == 46 || cmbExchangeSegment == 47 || cmbExchangeSegment == 48 || cmbExchangeSegment == 49 || cmbExchangeSegment == 50 || cmbExchangeSegment == 51 || cmbExchangeSegment == 52 || cmbExchangeSegment == 53 || cmbExchangeSegment == 54 || cmbExchangeSegment == 55 || cmbExchangeSegment == 56 || cmbExchangeSegment == 57 || cmbExchangeSegment == 58)
        {
            // Inner subset: 10, 18, 21 to 23, 25 to 27, 29 to 49 and 52 to 58 get "5,8,10". The
            // other outer members (7, 9, 11, 12, 17, 24, 50 and 51) fall to "10". Example: segment
            // 24 passes the outer test, fails this one and yields "10".
            if (cmbExchangeSegment == 10 || cmbExchangeSegment == 18 || cmbExchangeSegment == 21 || cmbExchangeSegment == 22 || cmbExchangeSegment == 23 || cmbExchangeSegment == 25 || cmbExchangeSegment == 26 || cmbExchangeSegment == 27 || cmbExchangeSegment == 29 || cmbExchangeSegment == 30 || cmbExchangeSegment == 31 || cmbExchangeSegment == 32 || cmbExchangeSegment == 33 || cmbExchangeSegment == 34 || cmbExchangeSegment == 35 || cmbExchangeSegment == 36 || cmbExchangeSegment == 37 || cmbExchangeSegment == 38 || cmbExchangeSegment == 39 || cmbExchangeSegment == 40 || cmbExchangeSegment == 41 || cmbExchangeSegment == 42 || cmbExchangeSegment == 43 || cmbExchangeSegment == 44 || cmbExchangeSegment == 45 || cmbExchangeSegment == 46 || cmbExchangeSegment == 47 || cmbExchangeSegment == 48 || cmbExchangeSegment == 49 || cmbExchangeSegment == 52 || cmbExchangeSegment == 53 || cmbExchangeSegment == 54 || cmbExchangeSegment == 55 || cmbExchangeSegment == 56 || cmbExchangeSegment == 57 || cmbExchangeSegment == 58)
                applicableTypeStr = "5,8,10";
            else
                applicableTypeStr = "10";
        }
        // Selects ID, trimmed name and applicable type aliased as ProductTypeID. The code list is
        // spliced into the filter as literal text; for example, segment 2 produces "
        // ProductSubType_ApplicableType in (1,5)". Only the constant strings above can reach this
        // filter.
        return GetDataTable("Master_ProductSubTypes", "ProductSubType_ID,LTRIM(Rtrim(ProductSubType_Name)),ProductSubType_ApplicableType as ProductTypeID", " ProductSubType_ApplicableType in (" + applicableTypeStr + ")");
    }

   
    /// <summary>
    /// Session-driven version of the int overload below. Segments 2 and 5 map to "4,6", the
    /// commodity groups map to "11" or "6,9,11", and segment 1 still maps to "1", the same as for
    /// underlying assets.
    /// </summary>
    public DataTable GetProductSubType_DerivativeOnAssets()
    {
        string applicableTypeStr = string.Empty;
        // Reads the segment as a string and converts it. A missing key throws on ToString, a
        // non-numeric value throws in Convert.ToInt32, and nothing in this method catches either.
        int cmbExchangeSegment = Convert.ToInt32(HttpContext.Current.Session["ExchangeSegmentID"].ToString());
        if (cmbExchangeSegment == 1)
            applicableTypeStr = "1";
        if (cmbExchangeSegment == 2 || cmbExchangeSegment == 5)
            applicableTypeStr = "4,6";
        if (cmbExchangeSegment == 3 || cmbExchangeSegment == 6 || cmbExchangeSegment == 8 || cmbExchangeSegment == 13)
            applicableTypeStr = "11";
        if (cmbExchangeSegment == 14)
            applicableTypeStr = "11";
        // Same outer and inner segment groups as GetProductSubType_UnderLyingAssets; only the
        // resulting codes differ.
        if (cmbExchangeSegment == 7 || cmbExchangeSegment == 9 || cmbExchangeSegment == 10 || cmbExchangeSegment == 11 || cmbExchangeSegment == 12 || cmbExchangeSegment == 17 || cmbExchangeSegment == 18 || cmbExchangeSegment == 21 || cmbExchangeSegment == 22 || cmbExchangeSegment == 23 || cmbExchangeSegment == 24 || cmbExchangeSegment == 25 || cmbExchangeSegment == 26 || cmbExchangeSegment == 27 || cmbExchangeSegment == 29 || cmbExchangeSegment == 30 || cmbExchangeSegment == 31 || cmbExchangeSegment == 32 || cmbExchangeSegment == 33 || cmbExchangeSegment == 34 || cmbExchangeSegment == 35 || cmbExchangeSegment == 36 || cmbExchangeSegment == 37 || cmbExchangeSegment == 38 || cmbExchangeSegment == 39 || cmbExchangeSegment == 40 || cmbExchangeSegment == 41 || cmbExchangeSegment == 42 || cmbExchangeSegment == 43 || cmbExchangeSegment == 44 || cmbExchangeSegment == 45 || cmbExchangeSegment == 46 || cmbExchangeSegment == 47 || cmbExchangeSegment == 48 || cmbExchangeSegment == 49 || cmbExchangeSegment == 50 || cmbExchangeSegment == 51 || cmbExchangeSegment == 52 || cmbExchangeSegment == 53 || cmbExchangeSegment == 54 || cmbExchangeSegment == 55 || cmbExchangeSegment == 56 || cmbExchangeSegment == 57 || cmbExchangeSegment == 58)
        {
            if (cmbExchangeSegment == 10 || cmbExchangeSegment == 18 || cmbExchangeSegment == 21 || cmbExchangeSegment == 22 || cmbExchangeSegment == 23 || cmbExchangeSegment == 25 || cmbExchangeSegment == 26 || cmbExchangeSegment == 27 || cmbExchangeSegment == 29 || cmbExchangeSegment == 30 || cmbExchangeSegment == 31 || cmbExchangeSegment == 32 || cmbExchangeSegment == 33 || cmbExchangeSegment == 34 || cmbExchangeSegment == 35 || cmbExchangeSegment == 36 || cmbExchangeSegment == 37 || cmbExchangeSegment == 38 || cmbExchangeSegment == 39 || cmbExchangeSegment == 40 || cmbExchangeSegment == 41 || cmbExchangeSegment == 42 || cmbExchangeSegment == 43 || cmbExchangeSegment == 44 || cmbExchangeSegment == 45 || cmbExchangeSegment == 46 || cmbExchangeSegment == 47 || cmbExchangeSegment == 48 || cmbExchangeSegment == 49 || cmbExchangeSegment == 52 || cmbExchangeSegment == 53 || cmbExchangeSegment == 54 || cmbExchangeSegment == 55 || cmbExchangeSegment == 56 || cmbExchangeSegment == 57 || cmbExchangeSegment == 58)
                applicableTypeStr = "6,9,11";
            else
                applicableTypeStr = "11";
        }
        // Same table, columns and filter shape as the underlying-asset subtype query; for example,
        // segment 24 filters on "in (11)".
        return GetDataTable("Master_ProductSubTypes", "ProductSubType_ID,LTRIM(Rtrim(ProductSubType_Name)),ProductSubType_ApplicableType as ProductTypeID", " ProductSubType_ApplicableType in (" + applicableTypeStr + ")");
    }
    /// <summary>
    /// Argument-driven twin of the method above and identical apart from where the segment comes
    /// from. When a segment is added, the segment lists in every copy of this mapping must change
    /// together.
    /// </summary>
    public DataTable GetProductSubType_DerivativeOnAssets(int Param_ExchangeSegmentID)
    {
        string applicableTypeStr = string.Empty;
        int cmbExchangeSegment = Param_ExchangeSegmentID;
        if (cmbExchangeSegment == 1)
            applicableTypeStr = "1";
        if (cmbExchangeSegment == 2 || cmbExchangeSegment == 5)
            applicableTypeStr = "4,6";
        if (cmbExchangeSegment == 3 || cmbExchangeSegment == 6 || cmbExchangeSegment == 8 || cmbExchangeSegment == 13)
            applicableTypeStr = "11";
        if (cmbExchangeSegment == 14)
            applicableTypeStr = "11";
        if (cmbExchangeSegment == 7 || cmbExchangeSegment == 9 || cmbExchangeSegment == 10 || cmbExchangeSegment == 11 || cmbExchangeSegment == 12 || cmbExchangeSegment == 17 || cmbExchangeSegment == 18 || cmbExchangeSegment == 21 || cmbExchangeSegment == 22 || cmbExchangeSegment == 23 || cmbExchangeSegment == 24 || cmbExchangeSegment == 25 || cmbExchangeSegment == 26 || cmbExchangeSegment == 27 || cmbExchangeSegment == 29 || cmbExchangeSegment == 30 || cmbExchangeSegment == 31 || cmbExchangeSegment == 32 || cmbExchangeSegment == 33 || cmbExchangeSegment == 34 || cmbExchangeSegment == 35 || cmbExchangeSegment == 36 || cmbExchangeSegment == 37 || cmbExchangeSegment == 38 || cmbExchangeSegment == 39 || cmbExchangeSegment == 40 || cmbExchangeSegment == 41 || cmbExchangeSegment == 42 || cmbExchangeSegment == 43 || cmbExchangeSegment == 44 || cmbExchangeSegment == 45 || cmbExchangeSegment == 46 || cmbExchangeSegment == 47 || cmbExchangeSegment == 48 || cmbExchangeSegment == 49 || cmbExchangeSegment == 50 || cmbExchangeSegment == 51 || cmbExchangeSegment == 52 || cmbExchangeSegment == 53 || cmbExchangeSegment == 54 || cmbExchangeSegment == 55 || cmbExchangeSegment == 56 || cmbExchangeSegment == 57 || cmbExchangeSegment == 58)
        {
            // Example: segment 30 passes both tests and yields "6,9,11"; segment 50 passes only
            // the outer test and yields "11".
            if (cmbExchangeSegment == 10 || cmbExchangeSegment == 18 || cmbExchangeSegment == 21 || cmbExchangeSegment == 22 || cmbExchangeSegment == 23 || cmbExchangeSegment == 25 || cmbExchangeSegment == 26 || cmbExchangeSegment == 27 || cmbExchangeSegment == 29 || cmbExchangeSegment == 30 || cmbExchangeSegment == 31 || cmbExchangeSegment == 32 || cmbExchangeSegment == 33 || cmbExchangeSegment == 34 || cmbExchangeSegment == 35 || cmbExchangeSegment == 36 || cmbExchangeSegment == 37 || cmbExchangeSegment == 38 || cmbExchangeSegment == 39 || cmbExchangeSegment == 40 || cmbExchangeSegment == 41 || cmbExchangeSegment == 42 || cmbExchangeSegment == 43 || cmbExchangeSegment == 44 || cmbExchangeSegment == 45 || cmbExchangeSegment == 46 || cmbExchangeSegment == 47 || cmbExchangeSegment == 48 || cmbExchangeSegment == 49 || cmbExchangeSegment == 52 || cmbExchangeSegment == 53 || cmbExchangeSegment == 54 || cmbExchangeSegment == 55 || cmbExchangeSegment == 56 || cmbExchangeSegment == 57 || cmbExchangeSegment == 58)
                applicableTypeStr = "6,9,11";
            else
                applicableTypeStr = "11";
        }
        // An unlisted segment leaves applicableTypeStr empty here as well, so the IN list is
        // empty.
        return GetDataTable("Master_ProductSubTypes", "ProductSubType_ID,LTRIM(Rtrim(ProductSubType_Name)),ProductSubType_ApplicableType as ProductTypeID", " ProductSubType_ApplicableType in (" + applicableTypeStr + ")");
    }
    /// <summary>
    /// Lists products rather than subtypes. It uses the same segment-to-code mapping as
    /// GetProductSubType_UnderLyingAssets, with the segment taken from
    /// Session["ExchangeSegmentID"].
    /// </summary>
    public DataTable GetUnderLyingAssets()
    {
        string applicableTypeStr = string.Empty;
        // Throws if the session key is missing or not an integer, as in the other session-driven
        // methods.
        int cmbExchangeSegment = Convert.ToInt32(HttpContext.Current.Session["ExchangeSegmentID"].ToString());
        if (cmbExchangeSegment == 1)
            applicableTypeStr = "1";
        if (cmbExchangeSegment == 2 || cmbExchangeSegment == 5)
            applicableTypeStr = "1,5";
        if (cmbExchangeSegment == 3 || cmbExchangeSegment == 6 || cmbExchangeSegment == 8 || cmbExchangeSegment == 13)
            applicableTypeStr = "10";
        if (cmbExchangeSegment == 14)
            applicableTypeStr = "10";
        if (cmbExchangeSegment == 7 || cmbExchangeSegment == 9 || cmbExchangeSegment == 10 || cmbExchangeSegment == 11 || cmbExchangeSegment == 12 || cmbExchangeSegment == 17 || cmbExchangeSegment == 18 || cmbExchangeSegment == 21 || cmbExchangeSegment == 22 || cmbExchangeSegment == 23 || cmbExchangeSegment == 24 || cmbExchangeSegment == 25 || cmbExchangeSegment == 26 || cmbExchangeSegment == 27 || cmbExchangeSegment == 29 || cmbExchangeSegment == 30 || cmbExchangeSegment == 31 || cmbExchangeSegment == 32 || cmbExchangeSegment == 33 || cmbExchangeSegment == 34 || cmbExchangeSegment == 35 || cmbExchangeSegment == 36 || cmbExchangeSegment == 37 || cmbExchangeSegment == 38 || cmbExchangeSegment == 39 || cmbExchangeSegment == 40 || cmbExchangeSegment == 41 || cmbExchangeSegment == 42 || cmbExchangeSegment == 43 || cmbExchangeSegment == 44 || cmbExchangeSegment == 45 || cmbExchangeSegment == 46 || cmbExchangeSegment == 47 || cmbExchangeSegment == 48 || cmbExchangeSegment == 49 || cmbExchangeSegment == 50 || cmbExchangeSegment == 51 || cmbExchangeSegment == 52 || cmbExchangeSegment == 53 || cmbExchangeSegment == 54 || cmbExchangeSegment == 55 || cmbExchangeSegment == 56 || cmbExchangeSegment == 57 || cmbExchangeSegment == 58)
        {
            if (cmbExchangeSegment == 10 || cmbExchangeSegment == 18 || cmbExchangeSegment == 21 || cmbExchangeSegment == 22 || cmbExchangeSegment == 23 || cmbExchangeSegment == 25 || cmbExchangeSegment == 26 || cmbExchangeSegment == 27 || cmbExchangeSegment == 29 || cmbExchangeSegment == 30 || cmbExchangeSegment == 31 || cmbExchangeSegment == 32 || cmbExchangeSegment == 33 || cmbExchangeSegment == 34 || cmbExchangeSegment == 35 || cmbExchangeSegment == 36 || cmbExchangeSegment == 37 || cmbExchangeSegment == 38 || cmbExchangeSegment == 39 || cmbExchangeSegment == 40 || cmbExchangeSegment == 41 || cmbExchangeSegment == 42 || cmbExchangeSegment == 43 || cmbExchangeSegment == 44 || cmbExchangeSegment == 45 || cmbExchangeSegment == 46 || cmbExchangeSegment == 47 || cmbExchangeSegment == 48 || cmbExchangeSegment == 49 || cmbExchangeSegment == 52 || cmbExchangeSegment == 53 || cmbExchangeSegment == 54 || cmbExchangeSegment == 55 || cmbExchangeSegment == 56 || cmbExchangeSegment == 57 || cmbExchangeSegment == 58)
                applicableTypeStr = "5,8,10";
            else
                applicableTypeStr = "10";
        }
        // The dd column is the trimmed product name followed by its product type name in brackets.
        // The type name comes from a correlated subquery on Master_ProductTypes for each row; for
        // example, a product "Gold" of type "Futures" shows as "Gold [Futures]". With SQL Server's
        // default null handling, a product with no matching type gets a NULL dd.
        return GetDataTable("Master_Products", "Ltrim(Rtrim(Products_Name)) +' ['+ \r\n            (Select Ltrim(Rtrim(ProductType_Name)) from Master_ProductTypes Where ProductType_ID=Products_ProductTypeID)+']' as dd,Products_ID", " ProductSubType_ApplicableType in (" + applicableTypeStr + ")");

    }
    /// <summary>
    /// Stores one e-mail addressed to the contact's main address. When the same row also has a CC
    /// address, it stores a second, separate e-mail whose only recipient is that CC address.
    /// Returns false when anything inside the try throws and true otherwise, including when the
    /// contact has no e-mail and nothing is written.
    /// </summary>
    public bool SendReport_NSDL_CSDLLegder(string emailbdy, string contactid, string billdate, string Subject, string vTypeNSDLCSDL,string vDPid)
    {
        // Passed as @Emails_HasAttachement; no file is attached anywhere in this method.
        string attachment = "N";
        
        string Url = HttpContext.Current.Request.Url.ToString();

        string[] UrlParts = Url.ToString().Split('/');
        // Finds the menu entry whose link contains that page name for the user's last segment. Its
        // mnu_id is stored with the e-mail as @Emails_CreateApplication.
        DataTable dtM = GetDataTable(" tbl_trans_menu ", "mnu_id ", " mnu_menuLink like '%" + EscapeSqlLiteral(UrlParts[5].Split('?')[0]) + "%' and mnu_segmentid='" + HttpContext.Current.Session["userlastsegment"] + "'");
        string createApplicationId = "";
        // When several menu rows match, the first one returned is used; when none match, the
        // application ID is an empty string.
        if (dtM.Rows.Count != 0)
        {
            createApplicationId = dtM.Rows[0]["mnu_id"].ToString();
        }
        else
        {
            createApplicationId = "";
        }

        // From here on, every exception, including Rows[0] on an empty table, ends in the catch
        // and becomes a false return.
        try
        {


            #region Mail To ReciptList

            // Takes at most one e-mail row for the contact and skips rows whose eml_email is null
            // or empty. The CC address is read from that same row.
            DataTable dtT = GetDataTable(" tbl_master_email ", "top 1 *", "eml_cntId='" + EscapeSqlLiteral(contactid) + "' and len(isnull(eml_email,''))>0 ");

            string ToEmail = "";
            string ccEmail = "";

            // With no row both addresses stay empty, so both blocks below are skipped and the
            // method returns true.
            if (dtT != null && dtT.Rows.Count > 0)
            {
                ToEmail = Convert.ToString(dtT.Rows[0]["eml_email"]);
                ccEmail = Convert.ToString(dtT.Rows[0]["eml_ccemail"]);
            }

            // Main-address block; everything it needs (company, segment, client name, sender) is
            // looked up fresh.
            if (ToEmail != "")
            {
                // The logged-in user's contact ID selects the company through the employee's
                // current CTC record, the one whose emp_effectiveuntil is null. If no company row
                // comes back, Rows[0] throws and the method returns false.
                string vemp = HttpContext.Current.Session["usercontactID"].ToString();

                DataTable dtCmp = GetDataTable(" tbl_master_company  ", "*", "cmp_id=(select emp_organization from tbl_trans_employeectc where emp_cntId='" + EscapeSqlLiteral(vemp) + "' and emp_effectiveuntil is null)");

                string cmpintid = dtCmp.Rows[0]["cmp_internalid"].ToString();
                // The segment name read here is shown in the body and passed as @Emails_Segment. A
                // missing segment row throws and gives false.
                DataTable dtSegment = GetDataTable(" tbl_master_segment  ", "*", "seg_id='" + HttpContext.Current.Session["userlastsegment"].ToString() + "'");

                string vSegment = dtSegment.Rows[0]["seg_name"].ToString();
                DataTable dtNames = new DataTable();
                // The client-type string picks the table that supplies the display name. Both
                // values are compared exactly, and any other value, including null, falls to
                // tbl_master_Contact, which matches on the whole contactid.
                if (vTypeNSDLCSDL == "SYSTM00042~CDSL Clients")
                {

                    // For CDSL and NSDL the account number is characters 9 to 16 of contactid, so
                    // contactid must be at least 16 characters long. For example,
                    // "XXXXXXXX12345678" gives "12345678"; a shorter ID throws and the method
                    // returns false.
                    dtNames = GetDataTable(" Master_CdslClients  ", "(isnull(RTRIM(CdslClients_FirstHolderName),'')+' ['+cast(isnull(CdslClients_BenAccountNumber,'') as varchar)+']') as ClientName", "CdslClients_BenAccountNumber='" + EscapeSqlLiteral(contactid.Substring(8,8).ToString()) + "' ");
                }
                else if (vTypeNSDLCSDL == "SYSTM00043~NSDL Clients")
                {

                    dtNames = GetDataTable(" Master_NsdlClients  ", "(isnull(RTRIM(NsdlClients_BenFirstHolderName),'')+' ['+cast(isnull(NsdlClients_BenAccountID,'') as varchar)+']') as ClientName", "NsdlClients_BenAccountID='" + EscapeSqlLiteral(contactid.Substring(8, 8).ToString()) + "' ");
                }
                else
                {

                dtNames = GetDataTable(" tbl_master_Contact  ", "(isnull(RTRIM(cnt_firstName),'')+' '+isnull(RTRIM(cnt_middleName),'')+' '+isnull(RTRIM(cnt_lastName),'')+' ['+isnull(cnt_UCC,'')+']') as ClientName", "cnt_internalId='" + EscapeSqlLiteral(contactid) + "' ");
                }
                // Only the first matching name row is used. An empty result throws and the method
                // returns false.
                string  ClientName = dtNames.Rows[0]["ClientName"].ToString();
                //new email From 
                string empEmailMail = "";

                // Looks up the sender's official e-mail for the session user. A first cell of "n"
                // counts as no result and leaves the sender empty rather than stopping the e-mail.
                string[,] empId = GetFieldValue(" tbl_master_user,tbl_master_email ", " eml_email  AS EmployId", " user_contactId=eml_cntId and eml_type='Official' and user_id = " + HttpContext.Current.Session["userid"] + "", 1);
                if (empId[0, 0] != "n")
                {
                    empEmailMail = empId[0, 0];
                }
                // Opens its own connection from the DBConnectionDefault app setting. The using
                // block closes it even when the procedure call or the recipient insert throws.
                using (SqlConnection sqlconn = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
                {
                    sqlconn.Open();

                    SqlCommand cmd = new SqlCommand("InsertTransEmail", sqlconn);

                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.AddWithValue("@Emails_SenderEmailID", empEmailMail);
                    cmd.Parameters.AddWithValue("@Emails_Subject", Subject);
                    // The HTML body has rows for client name, subject and segment, and the
                    // caller's emailbdy goes in the last cell as given, so it may itself contain
                    // markup.
                    String Body = "<table width=" + "\"" + "100%" + "\"" + "><tr><td align=" + "\"" + "left" + "\"" + " style=" + "\"" + "font-weight:bold;font-size:12px;" + "\"" + ">Name:" + ClientName + "</td></tr><tr><td align=" + "\"" + "left" + "\"" + " style=" + "\"" + "font-weight:bold;font-size:12px;" + "\"" + ">" + Subject + "</td></tr> <tr><td align=" + "\"" + "left" + "\"" + " style=" + "\"" + "font-weight:bold;font-size:12px;" + "\"" + ">Segment: " + vSegment + "</td></tr><tr><td>" + emailbdy + "</td></tr></table>";
                    cmd.Parameters.AddWithValue("@Emails_Content", Body);
                    cmd.Parameters.AddWithValue("@Emails_HasAttachement", attachment);
                    cmd.Parameters.AddWithValue("@Emails_CreateApplication", createApplicationId);
                    // The session user ID is passed as the raw session object, so its type decides
                    // the parameter type AddWithValue infers.
                    cmd.Parameters.AddWithValue("@Emails_CreateUser", HttpContext.Current.Session["userid"]);
                    cmd.Parameters.AddWithValue("@Emails_Type", "N");
                    cmd.Parameters.AddWithValue("@Emails_CompanyID", HttpContext.Current.Session["LastCompany"].ToString());
                    cmd.Parameters.AddWithValue("@Emails_Segment", vSegment);

                    // @result is a BIGINT output parameter. After ExecuteNonQuery it holds the new
                    // e-mail ID, which links the recipient row to this record, so it must be read
                    // after the call, not before.
                    SqlParameter OutputNewID = new SqlParameter("@result", SqlDbType.BigInt);
                    OutputNewID.Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(OutputNewID);

                    cmd.ExecuteNonQuery();
                    string Emails_IDNew = OutputNewID.Value.ToString();
                    // Builds the VALUES text in the same order as the column list below. The
                    // fields are the new e-mail ID, the contact, the address, recipient type 'TO',
                    // the send time in the sortable "s" form yyyy-MM-ddTHH:mm:ss, and status 'P'.
                    // Contact and address go through EscapeSqlLiteral because they sit between
                    // single quotes.
                    string CollVal = "'" + Emails_IDNew + "','" + EscapeSqlLiteral(contactid) + "','" + EscapeSqlLiteral(ToEmail) + "','TO','" + DateTime.Now.ToString("s") + "','P'";
                    // Runs after the e-mail record already exists, so if this insert fails the
                    // record stays and the method returns false.
                    InsurtFieldValue("Trans_EmailRecipients", "EmailRecipients_MainID,EmailRecipients_ContactLeadID,EmailRecipients_RecipientEmailID,EmailRecipients_RecipientType,EmailRecipients_SendDateTime,EmailRecipients_Status", CollVal);
                }

            }

            // Runs only when both a main address and a CC address exist. It repeats every lookup
            // from the main block and creates a second e-mail record. If this block fails, the
            // record written by the first block is kept and the method still returns false.
            if ((ccEmail != "") && ToEmail != "")
            {

                string vemp = HttpContext.Current.Session["usercontactID"].ToString();

                DataTable dtCmp = GetDataTable(" tbl_master_company  ", "*", "cmp_id=(select emp_organization from tbl_trans_employeectc where emp_cntId='" + EscapeSqlLiteral(vemp) + "' and emp_effectiveuntil is null)");

                string cmpintid = dtCmp.Rows[0]["cmp_internalid"].ToString();
                DataTable dtSegment = GetDataTable(" tbl_master_segment  ", "*", "seg_id='" + HttpContext.Current.Session["userlastsegment"].ToString() + "'");

                string vSegment = dtSegment.Rows[0]["seg_name"].ToString();
                DataTable dtNames = new DataTable();
                if (vTypeNSDLCSDL == "SYSTM00042~CDSL Clients")
                {

                    // Same 16-character requirement on contactid as in the main block.
                    dtNames = GetDataTable(" Master_CdslClients  ", "(isnull(RTRIM(CdslClients_FirstHolderName),'')+' ['+cast(isnull(CdslClients_BenAccountNumber,'') as varchar)+']') as ClientName", "CdslClients_BenAccountNumber='" + EscapeSqlLiteral(contactid.Substring(8, 8).ToString()) + "' ");
                }
                else if (vTypeNSDLCSDL == "SYSTM00043~NSDL Clients")
                {

                    dtNames = GetDataTable(" Master_NsdlClients  ", "(isnull(RTRIM(NsdlClients_BenFirstHolderName),'')+' ['+cast(isnull(NsdlClients_BenAccountID,'') as varchar)+']') as ClientName", "NsdlClients_BenAccountID='" + EscapeSqlLiteral(contactid.Substring(8, 8).ToString()) + "' ");
                }
                else
                {

                    dtNames = GetDataTable(" tbl_master_Contact  ", "(isnull(RTRIM(cnt_firstName),'')+' '+isnull(RTRIM(cnt_middleName),'')+' '+isnull(RTRIM(cnt_lastName),'')+' ['+isnull(cnt_UCC,'')+']') as ClientName", "cnt_internalId='" + EscapeSqlLiteral(contactid) + "' ");
                }
                string ClientName = dtNames.Rows[0]["ClientName"].ToString();
                //new email From 
                string empEmailMail = "";

                // Same sender lookup as above: "n" in the first cell leaves the sender empty.
                string[,] empId = GetFieldValue(" tbl_master_user,tbl_master_email ", " eml_email  AS EmployId", " user_contactId=eml_cntId and eml_type='Official' and user_id = " + HttpContext.Current.Session["userid"] + "", 1);
                if (empId[0, 0] != "n")
                {
                    empEmailMail = empId[0, 0];
                }
                // Separate connection and separate InsertTransEmail call, so the CC copy gets its
                // own e-mail ID from @result.
                using (SqlConnection sqlconn = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
                {
                    sqlconn.Open();

                    SqlCommand cmd = new SqlCommand("InsertTransEmail", sqlconn);

                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.AddWithValue("@Emails_SenderEmailID", empEmailMail);
                    cmd.Parameters.AddWithValue("@Emails_Subject", Subject);
                    String Body = "<table width=" + "\"" + "100%" + "\"" + "><tr><td align=" + "\"" + "left" + "\"" + " style=" + "\"" + "font-weight:bold;font-size:12px;" + "\"" + ">Name:" + ClientName + "</td></tr><tr><td align=" + "\"" + "left" + "\"" + " style=" + "\"" + "font-weight:bold;font-size:12px;" + "\"" + ">" + Subject + "</td></tr> <tr><td align=" + "\"" + "left" + "\"" + " style=" + "\"" + "font-weight:bold;font-size:12px;" + "\"" + ">Segment: " + vSegment + "</td></tr><tr><td>" + emailbdy + "</td></tr></table>";
                    cmd.Parameters.AddWithValue("@Emails_Content", Body);
                    cmd.Parameters.AddWithValue("@Emails_HasAttachement", attachment);
                    cmd.Parameters.AddWithValue("@Emails_CreateApplication", createApplicationId);
                    cmd.Parameters.AddWithValue("@Emails_CreateUser", HttpContext.Current.Session["userid"]);
                    cmd.Parameters.AddWithValue("@Emails_Type", "N");
                    cmd.Parameters.AddWithValue("@Emails_CompanyID", HttpContext.Current.Session["LastCompany"].ToString());
                    cmd.Parameters.AddWithValue("@Emails_Segment", vSegment);

                    SqlParameter OutputNewID = new SqlParameter("@result", SqlDbType.BigInt);
                    OutputNewID.Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(OutputNewID);

                    cmd.ExecuteNonQuery();
                    string Emails_IDNew = OutputNewID.Value.ToString();
                    // The CC address is stored with recipient type 'TO' because it is the only
                    // recipient of this second record.
                    string CollVal = "'" + Emails_IDNew + "','" + EscapeSqlLiteral(contactid) + "','" + EscapeSqlLiteral(ccEmail) + "','TO','" + DateTime.Now.ToString("s") + "','P'";
                    InsurtFieldValue("Trans_EmailRecipients", "EmailRecipients_MainID,EmailRecipients_ContactLeadID,EmailRecipients_RecipientEmailID,EmailRecipients_RecipientType,EmailRecipients_SendDateTime,EmailRecipients_Status", CollVal);
                }

            }

            #endregion

        }
        catch (Exception ee)
        {

            // The exception is neither logged nor rethrown, so callers see only false and no
            // detail.
            return false;
        }
        // Also reached when no e-mail row exists and nothing was stored.
        return true;
    }
    /// <summary>
    /// Argument-driven twin of GetUnderLyingAssets() with the same segment lists and codes; for
    /// example, segment 14 lists products whose applicable type is 10.
    /// </summary>
    public DataTable GetUnderLyingAssets(int Param_ExchangeSegmentID)
    {
        string applicableTypeStr = string.Empty;
        int cmbExchangeSegment = Param_ExchangeSegmentID;
        if (cmbExchangeSegment == 1)
            applicableTypeStr = "1";
        if (cmbExchangeSegment == 2 || cmbExchangeSegment == 5)
            applicableTypeStr = "1,5";
        if (cmbExchangeSegment == 3 || cmbExchangeSegment == 6 || cmbExchangeSegment == 8 || cmbExchangeSegment == 13)
            applicableTypeStr = "10";
        if (cmbExchangeSegment == 14)
            applicableTypeStr = "10";
        if (cmbExchangeSegment == 7 || cmbExchangeSegment == 9 || cmbExchangeSegment == 10 || cmbExchangeSegment == 11 || cmbExchangeSegment == 12 || cmbExchangeSegment == 17 || cmbExchangeSegment == 18 || cmbExchangeSegment == 21 || cmbExchangeSegment == 22 || cmbExchangeSegment == 23 || cmbExchangeSegment == 24 || cmbExchangeSegment == 25 || cmbExchangeSegment == 26 || cmbExchangeSegment == 27 || cmbExchangeSegment == 29 || cmbExchangeSegment == 30 || cmbExchangeSegment == 31 || cmbExchangeSegment == 32 || cmbExchangeSegment == 33 || cmbExchangeSegment == 34 || cmbExchangeSegment == 35 || cmbExchangeSegment == 36 || cmbExchangeSegment == 37 || cmbExchangeSegment == 38 || cmbExchangeSegment == 39 || cmbExchangeSegment == 40 || cmbExchangeSegment == 41 || cmbExchangeSegment == 42 || cmbExchangeSegment == 43 || cmbExchangeSegment == 44 || cmbExchangeSegment == 45 || cmbExchangeSegment == 46 || cmbExchangeSegment == 47 || cmbExchangeSegment == 48 || cmbExchangeSegment == 49 || cmbExchangeSegment == 50 || cmbExchangeSegment == 51 || cmbExchangeSegment == 52 || cmbExchangeSegment == 53 || cmbExchangeSegment == 54 || cmbExchangeSegment == 55 || cmbExchangeSegment == 56 || cmbExchangeSegment == 57 || cmbExchangeSegment == 58)
        {
            if (cmbExchangeSegment == 10 || cmbExchangeSegment == 18 || cmbExchangeSegment == 21 || cmbExchangeSegment == 22 || cmbExchangeSegment == 23 || cmbExchangeSegment == 25 || cmbExchangeSegment == 26 || cmbExchangeSegment == 27 || cmbExchangeSegment == 29 || cmbExchangeSegment == 30 || cmbExchangeSegment == 31 || cmbExchangeSegment == 32 || cmbExchangeSegment == 33 || cmbExchangeSegment == 34 || cmbExchangeSegment == 35 || cmbExchangeSegment == 36 || cmbExchangeSegment == 37 || cmbExchangeSegment == 38 || cmbExchangeSegment == 39 || cmbExchangeSegment == 40 || cmbExchangeSegment == 41 || cmbExchangeSegment == 42 || cmbExchangeSegment == 43 || cmbExchangeSegment == 44 || cmbExchangeSegment == 45 || cmbExchangeSegment == 46 || cmbExchangeSegment == 47 || cmbExchangeSegment == 48 || cmbExchangeSegment == 49 || cmbExchangeSegment == 52 || cmbExchangeSegment == 53 || cmbExchangeSegment == 54 || cmbExchangeSegment == 55 || cmbExchangeSegment == 56 || cmbExchangeSegment == 57 || cmbExchangeSegment == 58)
                applicableTypeStr = "5,8,10";
            else
                applicableTypeStr = "10";
        }
        // Same label format as the session version; an unlisted segment gives an empty IN list.
        return GetDataTable("Master_Products", "Ltrim(Rtrim(Products_Name)) +' ['+ \r\n            (Select Ltrim(Rtrim(ProductType_Name)) from Master_ProductTypes Where ProductType_ID=Products_ProductTypeID)+']' as dd,Products_ID", " ProductSubType_ApplicableType in (" + applicableTypeStr + ")");

    }
    /// <summary>
    /// Returns the instruments for the session's exchange segment: equity series for segments 2 and
    /// 5, commodity series for the commodity groups, and null for every other segment, including 1.
    /// Callers must check for null. SpecificExchange narrows the list only for the inner commodity
    /// subset.
    /// </summary>
    public DataTable GetDerivativeOnAssets(int SpecificExchange)
    {
        DataTable dt;
        string applicableTypeStr = string.Empty;
        // Throws if Session["ExchangeSegmentID"] is missing or not an integer; the argument does
        // not replace the session value.
        int cmbExchangeSegment = Convert.ToInt32(HttpContext.Current.Session["ExchangeSegmentID"].ToString());
        if (cmbExchangeSegment == 2 || cmbExchangeSegment == 5)
        {
            // The column argument opens a derived table ("from (select ...") and the filter
            // argument ends with ") as T" to close it, so these two strings must be edited
            // together. Each label is the trimmed ticker, series and expiry in style 6 (dd mon
            // yy). The strike, rounded to two decimals, is added only when it is not 0.0; for
            // example, strike 101.256 ends the label with "101.26".
            return GetDataTable("Master_Equity", "TickerSymbol,Equity_SeriesID from (select (case when Equity_StrikePrice=0.0 then isnull(rtrim(ltrim(Equity_TickerSymbol)),'')+\r\n\t        ' '+isnull(rtrim(ltrim(Equity_Series)),'')+' '+convert(varchar(9),Equity_EffectUntil,6) else isnull(rtrim(ltrim(Equity_TickerSymbol)),'')+' '+\r\n\t        isnull(rtrim(ltrim(Equity_Series)),'')+' '+convert(varchar(9),Equity_EffectUntil,6)+' '+\r\n\t        cast(cast(round(Equity_StrikePrice,2) as numeric(28,2)) as varchar) end) as TickerSymbol,Equity_SeriesID,Equity_StrikePrice,\r\n\t        Equity_TickerSymbol,Equity_Series,Equity_EffectUntil", "Equity_ExchSegmentID=" + cmbExchangeSegment.ToString() + ") as T");
        }

        // Covers 3, 6, 8, 13, 14 and the same outer group used by the other methods, all in one
        // test. Segment 1 is not included, so it reaches the null return.
        if ((cmbExchangeSegment == 3 || cmbExchangeSegment == 6 || cmbExchangeSegment == 8 || cmbExchangeSegment == 13 || cmbExchangeSegment == 14 || cmbExchangeSegment == 7 || cmbExchangeSegment == 9 || cmbExchangeSegment == 10 || cmbExchangeSegment == 11 || cmbExchangeSegment == 12 || cmbExchangeSegment == 17 || cmbExchangeSegment == 18 || cmbExchangeSegment == 21 || cmbExchangeSegment == 22 || cmbExchangeSegment == 23 || cmbExchangeSegment == 24 || cmbExchangeSegment == 25 || cmbExchangeSegment == 26 || cmbExchangeSegment == 27 || cmbExchangeSegment == 29 || cmbExchangeSegment == 30 || cmbExchangeSegment == 31 || cmbExchangeSegment == 32 || cmbExchangeSegment == 33 || cmbExchangeSegment == 34 || cmbExchangeSegment == 35 || cmbExchangeSegment == 36 || cmbExchangeSegment == 37 || cmbExchangeSegment == 38 || cmbExchangeSegment == 39 || cmbExchangeSegment == 40 || cmbExchangeSegment == 41 || cmbExchangeSegment == 42 || cmbExchangeSegment == 43 || cmbExchangeSegment == 44 || cmbExchangeSegment == 45 || cmbExchangeSegment == 46 || cmbExchangeSegment == 47 || cmbExchangeSegment == 48 || cmbExchangeSegment == 49 || cmbExchangeSegment == 50 || cmbExchangeSegment == 51 || cmbExchangeSegment == 52 || cmbExchangeSegment == 53 || cmbExchangeSegment == 54 || cmbExchangeSegment == 55 || cmbExchangeSegment == 55 || cmbExchangeSegment == 56 || cmbExchangeSegment == 57 || cmbExchangeSegment == 58))
        {
            // Inner subset, as elsewhere: 10, 18, 21 to 23, 25 to 27, 29 to 49 and 52 to 58. Only
            // these segments also filter on Commodity_Exchange.
            if (cmbExchangeSegment == 10 || cmbExchangeSegment == 18 || cmbExchangeSegment == 21 || cmbExchangeSegment == 22 || cmbExchangeSegment == 23 || cmbExchangeSegment == 25 || cmbExchangeSegment == 26 || cmbExchangeSegment == 27 || cmbExchangeSegment == 29 || cmbExchangeSegment == 30 || cmbExchangeSegment == 31 || cmbExchangeSegment == 32 || cmbExchangeSegment == 33 || cmbExchangeSegment == 34 || cmbExchangeSegment == 35 || cmbExchangeSegment == 36 || cmbExchangeSegment == 37 || cmbExchangeSegment == 38 || cmbExchangeSegment == 39 || cmbExchangeSegment == 40 || cmbExchangeSegment == 41 || cmbExchangeSegment == 42 || cmbExchangeSegment == 43 || cmbExchangeSegment == 44 || cmbExchangeSegment == 45 || cmbExchangeSegment == 46 || cmbExchangeSegment == 47 || cmbExchangeSegment == 48 || cmbExchangeSegment == 49 || cmbExchangeSegment == 52 || cmbExchangeSegment == 53 || cmbExchangeSegment == 54 || cmbExchangeSegment == 55 || cmbExchangeSegment == 56 || cmbExchangeSegment == 57 || cmbExchangeSegment == 58)
            {
                // The label is ticker, identifier, series, strike and effective date, separated by
                // two spaces. A null strike reads as 0.00, printed with two decimals. The date
                // uses style 113 cut to 11 characters, which leaves dd mon yyyy. SpecificExchange
                // is appended as an unquoted number.
                dt = GetDataTable("master_commodity", "(ltrim(rtrim(isnull(Commodity_TickerSymbol,'')))+'  '+ltrim(rtrim(isnull(Commodity_Identifier,'')))+'  '+\r\n                ltrim(rtrim(isnull(Commodity_TickerSeries,'')))+'  '+cast(cast(isnull(Commodity_StrikePrice,0.00) as numeric(16,2)) as varchar)+'  '+\r\n                convert(varchar(11),Commodity_EffectiveDate,113)) as Commodity_Product,ltrim(rtrim(Commodity_ProductSeriesID)) as Commodity_ProductSeriesID ", "Commodity_ExchangeSegmentID=" + cmbExchangeSegment.ToString() + " and Commodity_Exchange=" + SpecificExchange.ToString());
            }
            else
            {
                // SpecificExchange is ignored here. Segments 3, 6, 7, 8, 9, 11, 12, 13, 14, 17,
                // 24, 50 and 51 list every commodity of the segment.
                dt = GetDataTable("master_commodity", "(ltrim(rtrim(isnull(Commodity_TickerSymbol,'')))+'  '+ltrim(rtrim(isnull(Commodity_Identifier,'')))+'  '+\r\n                ltrim(rtrim(isnull(Commodity_TickerSeries,'')))+'  '+cast(cast(isnull(Commodity_StrikePrice,0.00) as numeric(16,2)) as varchar)+'  '+\r\n                convert(varchar(11),Commodity_EffectiveDate,113)) as Commodity_Product,ltrim(rtrim(Commodity_ProductSeriesID)) as Commodity_ProductSeriesID", "Commodity_ExchangeSegmentID=" + cmbExchangeSegment.ToString());
            }
            return dt;
        }
        // Reached for segment 1 and every segment not listed above.
        return null;
    }
    /// <summary>
    /// Calls Hr_GetEmployeeSubTree for EmployeeID and returns the first column of the first row of
    /// the first result table as a string. Returns "" when no table or no row comes back.
    /// </summary>
    public String GeEmployeeHierarchy(String EmployeeID)
    {
        // The three arrays are index-aligned, and entry 0 of each describes the single parameter
        // empid. Adding a parameter means growing all three arrays together.
        String[] strProcedureParam = new string[1];
        String[] strProcedureType = new string[1];
        String[] strProcedureValue = new string[1];
        DataSet dt = new DataSet();
        strProcedureParam[0] = "empid";
        strProcedureType[0] = "I";
        strProcedureValue[0] = EmployeeID;
        dt = SQLProcedures.SelectProcedureArrDS("Hr_GetEmployeeSubTree", strProcedureParam, strProcedureType, strProcedureValue);
        // Both counts are checked, so an empty result gives "" rather than an index exception.
        if (dt.Tables.Count > 0 && dt.Tables[0].Rows.Count > 0)
            return dt.Tables[0].Rows[0][0].ToString();
        else
            return "";
    }
    /// <summary>
    /// Nested enum of UTC conversion modes. Members take the implicit values 0 to 5 in declaration
    /// order, so inserting or reordering members changes which mode a stored or cast integer maps
    /// to.
    /// </summary>
    public enum DateConvertFrom
    {
        UTCToDateTime,
        UTCToOnlyDate,
        UTCToOnlyTime,
        UTCToDateTimeHour,
        UTCToDateTimeHourSecond,
        UTCToDateTimeHourSecondMiliSecond
    };
}
