/*
 * Wraps one shared SqlConnection for a web application. It builds SELECT text from table, column,
 * where, group and order fragments, runs it through readers or DataTables, and layers login and
 * password reset on top. GetConnection opens the connection from the DBConnectionDefault app
 * setting only when it is not already open. The DataTable methods close it after each fill, while
 * the reader methods leave it open for the reader they return. AuthenticateUser checks a user's
 * credentials and status, then fills the ASP.NET session with user, hierarchy, segment and
 * lock-date values read through these helpers, and SendMailToUser replaces a password and mails
 * it.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
public partial class DBEngine
{

    private string list_of_ids;
    /// <summary>
    /// The single connection that every query method here shares. GetConnection opens it on demand
    /// and each GetDataTable overload closes it after filling, so within one AuthenticateUser call
    /// it is opened and closed many times.
    /// </summary>
    private SqlConnection oSqlConnection = new SqlConnection();

    //     Call Stored Procedures EnCapsulated      
    //------------------------------------------------------------------
    private SQLProcedures oSqlProcedures = new SQLProcedures();
    
    //-------------------
    private GenericMethod oGenericMethod;
    /// <summary>
    /// Reset to an empty string right after each hierarchy lookup in AuthenticateUser, in both the
    /// superuser and non-superuser branches, so that later work starts from an empty value.
    /// </summary>
    private string actual = "";
    
    //------------------------------------------------------------------

    //--------------------------------------------------------------------------------------------------
    //                              CONSTRUCTOR & DISTRUCTORS
    //--------------------------------------------------------------------------------------------------
    public DBEngine(string cConnectionString)
    {

    }

    ~DBEngine()
    {
    }

   
    /// <summary>
    /// Doubles every single quote so the value can sit inside a '...' SQL literal; for example a'b
    /// becomes a''b. A null input is returned as null rather than as an empty string.
    /// </summary>
    private static string EscapeSqlLiteral(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    public void GetConnection()
    {
        
            // Returning early lets the query helpers call this before every command and reuse an
            // already open connection. ADO.NET also rejects a change to ConnectionString while the
            // connection is open.
            if (oSqlConnection.State.Equals(ConnectionState.Open))
            {
                return;
            }
            // The connection string is read from the DBConnectionDefault app setting each time the
            // connection is opened.
            oSqlConnection.ConnectionString = ConfigurationSettings.AppSettings["DBConnectionDefault"];
            oSqlConnection.Open();
    }
    public void CloseConnection()
    {
            // Close Connection - if it's open
            if (oSqlConnection.State.Equals(ConnectionState.Open))
            {
                // Only an open connection is closed, so calling this twice, or before any query,
                // does nothing.
                oSqlConnection.Close();
            }
                
    }
    //--------------------------------------------------------------------------------------------------
    //                               SQL Manipulation GetReader()
    //--------------------------------------------------------------------------------------------------
    public SqlDataReader GetReader(string cSql)
    {
        
            // The connection is left open because the returned reader streams from it. The caller
            // must close the reader and then call CloseConnection. Any GetDataTable call made
            // meanwhile closes this same connection.
            GetConnection();
            SqlDataReader oSqlDataReader;
            SqlCommand oSqlCommand = new SqlCommand(cSql, oSqlConnection);
            oSqlDataReader = oSqlCommand.ExecuteReader();
            return oSqlDataReader;
    }
    /// <summary>
    /// Behaves like GetReader: the command runs on the shared connection that GetConnection
    /// prepared, and the reader is returned still open.
    /// </summary>
    public SqlDataReader GetReader1(string cSql, string SqlCOnnnection)
    {
        
            GetConnection();
            SqlCommand oSqlCommand = new SqlCommand(cSql, oSqlConnection);
            SqlDataReader oSqlDataReader = oSqlCommand.ExecuteReader();
            
            return oSqlDataReader;
    }
    
    /// <summary>
    /// Returns the first NoField columns of the query result as strings, or an array whose slot 0
    /// is "n" when no rows match. A null cWhereClause leaves the WHERE clause off, so the whole
    /// table is read.
    /// </summary>
    public string[] GetFieldValue1(string cTableName, string cFieldName, string cWhereClause, int NoField)
    {
      
            // Sized by the caller's count, not by the query. A NoField larger than the number of
            // selected columns makes the reader indexer throw, and a NoField of 0 makes the no-row
            // branch throw on aField[0].
            string[] aField = new string[NoField];
            string cSql = "Select " + cFieldName + " from " + cTableName;
            if (cWhereClause != null)
            {
                cSql = cSql + " WHERE " + cWhereClause;
            }
            SqlDataReader oSqlDataReader = GetReader(cSql);
            if (oSqlDataReader.HasRows == true)
            {
                // Each row overwrites the same slots, so only the last row survives. With NoField
                // 1 and rows "A" then "B", the result is {"B"}.
                while (oSqlDataReader.Read())
                {
                    for (int i = 0; i < NoField; i++)
                    {
                        aField[i] = oSqlDataReader[i].ToString();
                    }
                }

            }
            else
            {
                // "n" marks "no rows" to callers. The other slots stay null, so with NoField 3 and
                // no match the result is {"n", null, null}.
                aField[0] = "n";
            }

            // Only the reader is closed. The shared connection stays open until a GetDataTable
            // call or CloseConnection closes it.
            oSqlDataReader.Close();

            return aField;
            

        
    }
    /// <summary>
    /// Returns "Y" on success or a message string on failure. With a null Password it only checks
    /// that the login exists and is neither logged in nor disabled, and returns "Y" without
    /// touching the session. With a password it checks that the password matches and the employee
    /// record is current, then loads the session state that later pages read. Checks run in this
    /// order: not found, already logged in, disabled.
    /// </summary>
    public string AuthenticateUser(string UserName, string Password)
    {
        // A null UserName is treated as an empty login id, and quotes are doubled so the value
        // stays inside the literal.
        string cSearchQuery = "user_loginId ='" + (UserName ?? "").Replace("'", "''") + "'";
        if (Password != null)
        {
            // Casting both sides to varbinary compares the password byte for byte, so case and
            // trailing spaces count. An employee passes when the leaving date is null, equals the
            // 1/1/1900 placeholder, or is today or later.
            cSearchQuery = cSearchQuery + " and cast(user_password as varbinary(max)) =cast('" + Password.Replace("'", "''") + "' as varbinary(max)) and cnt_internalid = user_contactid and emp_contactId=cnt_internalid and (emp_dateofLeaving is null or emp_dateofLeaving='1/1/1900 12:00:00 AM' OR emp_dateofLeaving>=getdate()) ";
        }
        // Seventeen columns are read, and the indexes used below follow this order: 0 user_id, 1
        // user_name, 2 user_password, 3 user_contactId, 4 cnt_branchid, 5 user_group, 6
        // user_lastsegement, 7 cnt_contactType, 8 ticker time, 9 cnt_shortName, 10 user_superUser,
        // 11 emp_Organization, 12 user_EntryProfile, 13 user_status, 14 user_lastIP, 15 emp_id, 16
        // User_InActive.
        string[,] userTableField = GetFieldValue("tbl_master_user,tbl_master_contact,tbl_master_employee ", "user_id,user_name, user_password,user_contactId, cnt_branchid, user_group,user_lastsegement, " +
            "cnt_contactType,user_TimeForTickerRefrsh, cnt_shortName,user_superUser ," +
            "(select top 1 emp_Organization from tbl_trans_employeeCTC where emp_cntId=user_contactid " +
            "and (emp_effectiveuntil is null or emp_effectiveuntil='1/1/1900 12:00:00 AM' " +
            "OR emp_effectiveuntil>=getdate()) order by emp_effectiveDate desc) as emp_Organization," +
            "user_EntryProfile,user_status,user_lastIP,emp_id,User_InActive", cSearchQuery, 17);

        // "n" in the first cell means the lookup matched no row. The messages below are written
        // into that cell and returned in the same expression.
        if (userTableField[0, 0] == "n")
        {
            if (Password != null)
            {
                return userTableField[0, 0] = "Invalid UserID or Password !";
            }
            else
            {
                if (userTableField[0, 16].ToString() == "True")
                {
                    return userTableField[0, 0] = "This User Login Is Disabled !";
                }
                else
                {
                    return userTableField[0, 0] = "Invalid UserID";
                }

            }
            

        }
        // A user_status of "1" blocks a second login, and the message names the address stored in
        // user_lastIP (column 14).
        if (userTableField[0, 13].ToString() == "1")
        {
            return userTableField[0, 0] = "You are Already Logged In From " + userTableField[0, 14].ToString();
        }
        // User_InActive is compared with the text "True", which is how a bit column reads after
        // ToString.
        if (userTableField[0, 16].ToString() == "True")
        {
            return userTableField[0, 0] = "This User Login Is Disabled !";
        }
        // Session setup happens only for a password login, and every value below is keyed by name
        // for other pages.
        if (Password != null)
        {
            oGenericMethod = new GenericMethod();
            HttpContext.Current.Session["userid"] = userTableField[0, 0].ToString();
            HttpContext.Current.Session["username"] = userTableField[0, 1].ToString();
            HttpContext.Current.Session["userpassword"] = userTableField[0, 2].ToString();
            HttpContext.Current.Session["usercontactID"] = userTableField[0, 3].ToString();
            HttpContext.Current.Session["userbranchID"] = userTableField[0, 4].ToString();
            HttpContext.Current.Session["usergoup"] = userTableField[0, 5].ToString();
            HttpContext.Current.Session["userlastsegment"] = userTableField[0, 6].ToString();
            HttpContext.Current.Session["userContactType"] = userTableField[0, 7].ToString();
            HttpContext.Current.Session["TimeForTickerDisplay"] = userTableField[0, 8].ToString();
            // EmployeeID is filled from column 9, cnt_shortName, not from emp_id (column 15).
            HttpContext.Current.Session["EmployeeID"] = userTableField[0, 9].ToString();
            HttpContext.Current.Session["EntryProfileType"] = userTableField[0, 12].ToString();
            HttpContext.Current.Session["LastCompany"] = string.Empty;
            HttpContext.Current.Session["LastFinYear"] = string.Empty;
            HttpContext.Current.Session["LastSettNo"] = string.Empty;
            // The menu table is loaded with every row whose link does not contain frmwip, in no
            // particular order, since the order argument is null.
            HttpContext.Current.Session["DataTable_Menu"] = GetDataTable("tbl_trans_menu", "mnu_id, mnu_menuName, mnu_menuLink, mun_parentId, mnu_segmentId, mnu_image", "mnu_menulink not like '%frmwip%'", null);

            string[,] strEmp = GetFieldValue(" tbl_trans_employeeCTC ", " emp_reportTo ", " emp_cntId='" + HttpContext.Current.Session["usercontactID"] + "'", 1);
            // A reporting manager of "0" after trimming marks the user as a superuser in the
            // session; any other value, including spaces around 0, is trimmed first.
            if (strEmp[0, 0].Trim() == "0")
                HttpContext.Current.Session["superuser"] = "Y";
            else
                HttpContext.Current.Session["superuser"] = "";

            // user_superUser "Y" chooses the employee-based hierarchy keyed by emp_id. Any other
            // value uses the user-id based child list and a branch subtree from a stored
            // procedure.
            if (userTableField[0, 10].ToString().Trim() == "Y")
            {
                HttpContext.Current.Session["userchildHierarchy"] = GeEmployeeHierarchy(userTableField[0, 15].ToString());
                // The branch hierarchy string is the helper's result with the user's own branch id
                // appended at the end.
                string userBranchHierarchy = getBranch(HttpContext.Current.Session["userbranchID"].ToString(), "") + HttpContext.Current.Session["userbranchID"].ToString();
               actual = "";
                HttpContext.Current.Session["userbranchHierarchy"] = userBranchHierarchy;
            }
            else
            {
                string cReportingMangers = getChildUserNotColleague(userTableField[0, 0].ToString(), "");
                actual = "";
                HttpContext.Current.Session["userchildHierarchy"] = cReportingMangers;
                DataSet ds;
                ds = new DataSet();

                string[] fields1 = new string[1];
                // Parameters are passed as one pipe-separated string: name|db
                // type|size|value|direction. Here that is branchid, Int, size 10, the session
                // branch id, and ExParam.
                fields1[0] = "branchid" + "|" + GenericStoreProcedure.ParamDBType.Int + "|" + 10 + "|" + HttpContext.Current.Session["userbranchID"].ToString() + "|" + GenericStoreProcedure.ParamType.ExParam;

                GenericStoreProcedure gsp = new GenericStoreProcedure();
                ds = gsp.Procedure_DataSet(fields1, "Hr_GetBranchSubTree");

                // Only the first cell of the first table is kept. An empty result set makes this
                // indexing throw.
                HttpContext.Current.Session["userbranchHierarchy"] = ds.Tables[0].Rows[0][0].ToString();

            }
            
            // Runs after both hierarchy values are in the session, so anything it reads from them
            // is already set.
            getAccessPages();
            
            string[] SegmentName = GetFieldValue1("tbl_master_segment", "Seg_Name", "Seg_id=" + HttpContext.Current.Session["userlastsegment"], 1);
            // A segment name of the form X-Y is split into an exchange short name X and a segment
            // code Y. With no dash, or when the lookup returned "n", only one part exists and only
            // the exact names below can set ExchangeSegmentID.
            string[] SegmentNameParts = SegmentName[0].Split('-');
            if (SegmentNameParts.Length > 1)
            {
                string[] ExchangeSegmentID = GetFieldValue1("Master_ExchangeSegments MES,Master_Exchange ME", "MES.ExchangeSegment_ID", "MES.ExchangeSegment_Code='" + SegmentNameParts[1] + "'And MES.ExchangeSegment_ExchangeID=ME.Exchange_ID AND ME.Exchange_ShortName='" + SegmentNameParts[0] + "'", 1);
                HttpContext.Current.Session["ExchangeSegmentID"] = ExchangeSegmentID[0].ToString();
            }

            // Accounts and InvestPool look up the segment code ACC, and Store looks up STOR, each
            // under an exchange whose short name equals the segment name. When a name matches both
            // this and the dash rule, these later assignments win.
            if (SegmentNameParts[0] =="Accounts")
            {
                string[] ExchangeSegmentID = GetFieldValue1("Master_ExchangeSegments MES,Master_Exchange ME", "MES.ExchangeSegment_ID", "MES.ExchangeSegment_Code='ACC'And MES.ExchangeSegment_ExchangeID=ME.Exchange_ID AND ME.Exchange_ShortName='" + SegmentNameParts[0] + "'", 1);
                HttpContext.Current.Session["ExchangeSegmentID"] = ExchangeSegmentID[0].ToString();
            }

            if (SegmentNameParts[0] == "InvestPool")
            {
                string[] ExchangeSegmentID = GetFieldValue1("Master_ExchangeSegments MES,Master_Exchange ME", "MES.ExchangeSegment_ID", "MES.ExchangeSegment_Code='ACC'And MES.ExchangeSegment_ExchangeID=ME.Exchange_ID AND ME.Exchange_ShortName='" + SegmentNameParts[0] + "'", 1);
                HttpContext.Current.Session["ExchangeSegmentID"] = ExchangeSegmentID[0].ToString();
            }

            if (SegmentNameParts[0] == "Store")
            {
                string[] ExchangeSegmentID = GetFieldValue1("Master_ExchangeSegments MES,Master_Exchange ME", "MES.ExchangeSegment_ID", "MES.ExchangeSegment_Code='STOR'And MES.ExchangeSegment_ExchangeID=ME.Exchange_ID AND ME.Exchange_ShortName='" + SegmentNameParts[0] + "'", 1);
                HttpContext.Current.Session["ExchangeSegmentID"] = ExchangeSegmentID[0].ToString();
            }
            // Everything below needs a last segment. An empty value leaves the LastCompany,
            // LastFinYear and LastSettNo values cleared earlier in place.
            if (HttpContext.Current.Session["userlastsegment"].ToString() != "")
            {
                // Columns 0, 1, 2, 3, 5 and 6 of the first row are copied; column 4 is not read
                // here.
                DataTable dtSegment = oGenericMethod.GetUserLastSegmentDetail();
                if (dtSegment.Rows.Count > 0)
                {
                    HttpContext.Current.Session["usersegid"] = dtSegment.Rows[0][0].ToString().Trim();
                    HttpContext.Current.Session["LastCompany"] = dtSegment.Rows[0][1].ToString();
                    HttpContext.Current.Session["LastFinYear"] = dtSegment.Rows[0][2].ToString();
                    HttpContext.Current.Session["LastSettNo"] = dtSegment.Rows[0][3].ToString();
                    HttpContext.Current.Session["LedgerView"] = dtSegment.Rows[0][6].ToString();
                    HttpContext.Current.Session["StartdateFundsPayindate"] = dtSegment.Rows[0][5].ToString();

                    string compexchsegment = null;
                    DataTable ComponentTable = null;
                    string ExchTMCodes = HttpContext.Current.Session["userlastsegment"].ToString();

                    // Segments 1, 4 and 6 skip the lock-date setup entirely, so their LCK values
                    // in session are not set by this call.
                    if (ExchTMCodes != "1" && ExchTMCodes != "4" && ExchTMCodes != "6")
                    {

                        // For segments 9 and 10 the id used in the settings query is the
                        // company-exchange internal id for the current company. Reading Rows[0]
                        // throws if that lookup finds nothing. Session keys are matched without
                        // regard to case, so UserSegID reads the value stored as usersegid.
                        if (ExchTMCodes == "9" || ExchTMCodes == "10")
                        {
                            ComponentTable = GetDataTable("tbl_master_CompanyExchange", "Exch_InternalID", "Exch_CompID='" + HttpContext.Current.Session["LastCompany"].ToString() + "' and Exch_TMCode='" + HttpContext.Current.Session["UserSegID"].ToString() + "'");
                            compexchsegment = ComponentTable.Rows[0][0].ToString();
                            ComponentTable = null;
                        }
                        else
                        {
                            // Other segments use the segment id from the detail row directly as
                            // the settings segment id.
                            compexchsegment = HttpContext.Current.Session["UserSegID"].ToString();
                        }

                        if (HttpContext.Current.Session["UserLastSegment"] != null && HttpContext.Current.Session["LastCompany"] != null)
                        {
                            if (HttpContext.Current.Session["UserLastSegment"] != (object)"" && HttpContext.Current.Session["LastCompany"] != (object)"")
                            {
                                // Mode 1 is passed with the tag SetExpiryDate~ and License.txt
                                // resolved next to the current request path. Session ExpireDate
                                // must be present before the lock comparisons below, or its
                                // ToString throws.
                                oGenericMethod.EncryptDecript(1, "SetExpiryDate~", HttpContext.Current.Server.MapPath("./License.txt"));
                            }
                        }
                        // The table argument carries the tail of a four-part UNION, and the field
                        // argument carries the first SELECT's columns, so the final text starts
                        // with "Select 'GS_LCKBNK' ..., Max(...)". Each part takes the named
                        // setting and GS_LCKALL for the segment. When Value is 1 the date is today
                        // minus LockDays; otherwise it is LockDate. DATEADD/DATEDIFF strips the
                        // time, and the later of the two rows wins. For example, LockDays 5 gives
                        // midnight five days ago. Missing settings give a NULL date.
                        ComponentTable = GetDataTable("(Select GlobalSettings_Name,Case"+
                                                            " When GlobalSettings_Value=1 Then (DATEADD(dd, 0, DATEDIFF(dd, 0, GetDate()-GlobalSettings_LockDays)))"+
                                                            " Else (DATEADD(dd, 0, DATEDIFF(dd, 0, GlobalSettings_LockDate))) "+
                                                            " End as LockDaysOrDate"+
                                                            " From"+
                                                            " (Select GlobalSettings_SegmentID,GlobalSettings_Name,GlobalSettings_LockDays,"+
                                                            "GlobalSettings_LockDate,GlobalSettings_Value from  Config_GlobalSettings"+
                                                            " Where GlobalSettings_SegmentID="+compexchsegment+
                                                            " and GlobalSettings_Name='GS_LCKBNK'"+
                                                            " union"+
                                                            " Select GlobalSettings_SegmentID,GlobalSettings_Name,GlobalSettings_LockDays,"+
                                                            "GlobalSettings_LockDate,GlobalSettings_Value from  Config_GlobalSettings"+
                                                            " Where GlobalSettings_SegmentID="+compexchsegment+
                                                            " and GlobalSettings_Name='GS_LCKALL') as t1) as t2"+
                                                            " Union"+
                                                            " Select 'GS_LCKDEMAT' as GlobalSettings_Name,Max(LockDaysOrDate) as MaxLockDate From("+
                                                            " Select GlobalSettings_Name,Case"+
                                                            " When GlobalSettings_Value=1 Then (DATEADD(dd, 0, DATEDIFF(dd, 0, GetDate()-GlobalSettings_LockDays)))"+
                                                            " Else (DATEADD(dd, 0, DATEDIFF(dd, 0, GlobalSettings_LockDate))) "+
                                                            " End as LockDaysOrDate"+
                                                            " From"+
                                                            " (Select GlobalSettings_SegmentID,GlobalSettings_Name,GlobalSettings_LockDays,"+
                                                            "GlobalSettings_LockDate,GlobalSettings_Value from  Config_GlobalSettings"+
                                                            " Where GlobalSettings_SegmentID=" + compexchsegment + 
                                                            " and GlobalSettings_Name='GS_LCKDEMAT'"+
                                                            " union"+
                                                            " Select GlobalSettings_SegmentID,GlobalSettings_Name,GlobalSettings_LockDays,"+
                                                            "GlobalSettings_LockDate,GlobalSettings_Value from  Config_GlobalSettings"+
                                                            " Where GlobalSettings_SegmentID=" + compexchsegment +
                                                            " and GlobalSettings_Name='GS_LCKALL') as t1) as t2"+
                                                            " Union"+
                                                            " Select 'GS_LCKTRADE' as GlobalSettings_Name,Max(LockDaysOrDate) as MaxLockDate From("+
                                                            " Select GlobalSettings_Name,Case"+
                                                            " When GlobalSettings_Value=1 Then (DATEADD(dd, 0, DATEDIFF(dd, 0, GetDate()-GlobalSettings_LockDays)))"+
                                                            " Else (DATEADD(dd, 0, DATEDIFF(dd, 0, GlobalSettings_LockDate))) "+
                                                            " End as LockDaysOrDate"+
                                                            " From"+
                                                            " (Select GlobalSettings_SegmentID,GlobalSettings_Name,GlobalSettings_LockDays,"+
                                                            "GlobalSettings_LockDate,GlobalSettings_Value from  Config_GlobalSettings"+
                                                            " Where GlobalSettings_SegmentID="+ compexchsegment + " and GlobalSettings_Name='GS_LCKTRADE'"+
                                                            " union"+
                                                            " Select GlobalSettings_SegmentID,GlobalSettings_Name,GlobalSettings_LockDays,"+
                                                            "GlobalSettings_LockDate,GlobalSettings_Value from  Config_GlobalSettings"+
                                                            " Where GlobalSettings_SegmentID=" + compexchsegment + " and GlobalSettings_Name='GS_LCKALL') as t1) as t2" +
                                                            " Union"+
                                                            " Select 'GS_LCKJV' as GlobalSettings_Name,Max(LockDaysOrDate) as MaxLockDate From("+
                                                            " Select GlobalSettings_Name,Case"+
                                                            " When GlobalSettings_Value=1 Then (DATEADD(dd, 0, DATEDIFF(dd, 0, GetDate()-GlobalSettings_LockDays)))"+
                                                            " Else (DATEADD(dd, 0, DATEDIFF(dd, 0, GlobalSettings_LockDate))) "+
                                                            " End as LockDaysOrDate"+
                                                            " From"+
                                                            " (Select GlobalSettings_SegmentID,GlobalSettings_Name,GlobalSettings_LockDays,"+
                                                            "GlobalSettings_LockDate,GlobalSettings_Value from  Config_GlobalSettings"+
                                                            " Where GlobalSettings_SegmentID=" + compexchsegment + " and GlobalSettings_Name='GS_LCKJV'"+
                                                            " union"+
                                                            " Select GlobalSettings_SegmentID,GlobalSettings_Name,GlobalSettings_LockDays,"+
                                                            "GlobalSettings_LockDate,GlobalSettings_Value from  Config_GlobalSettings"+
                                                            " Where GlobalSettings_SegmentID=" + compexchsegment + " and GlobalSettings_Name='GS_LCKALL') as t1) as t2","'GS_LCKBNK' as GlobalSettings_Name,Max(LockDaysOrDate) as MaxLockDate",null);
                        // The query returns one row per lock name (bank, demat, trade, JV), with
                        // the computed date in column 1.
                        if (ComponentTable.Rows.Count > 0)
                        {
                            // Making the name column the primary key is what lets Rows.Find look
                            // up each lock row by name.
                            ComponentTable.PrimaryKey = new DataColumn[] { ComponentTable.Columns["GlobalSettings_Name"] };
                            DataRow dr = ComponentTable.Rows.Find("GS_LCKBNK");
                            if (dr != null)
                            {
                                if (dr[1].ToString() != string.Empty)
                                {
                                    // A lock date later than the session ExpireDate is capped at
                                    // ExpireDate, which is stored as a DateTime. An earlier date
                                    // is stored as its original string, so readers of these keys
                                    // may see either type.
                                    if (Convert.ToDateTime(dr[1].ToString()) > Convert.ToDateTime(HttpContext.Current.Session["ExpireDate"].ToString()))
                                    {
                                        HttpContext.Current.Session["LCKBNK"] = Convert.ToDateTime(HttpContext.Current.Session["ExpireDate"].ToString());
                                    }
                                    else
                                    {
                                        HttpContext.Current.Session["LCKBNK"] = (dr[1].ToString().Trim() != string.Empty ? dr[1].ToString() : null);
                                    }
                                    dr = null;
                                }
                                else
                                {
                                    // A NULL maximum reads as an empty string, and the lock is
                                    // then cleared to null rather than left unchanged. The demat,
                                    // trade and JV blocks below follow the same three-way rule.
                                    HttpContext.Current.Session["LCKBNK"] = null;
                                    dr = null;
                                }
                            }
                            dr = ComponentTable.Rows.Find("GS_LCKDEMAT");
                            if (dr != null)
                            {
                                if (dr[1].ToString() != string.Empty)
                                {
                                    if (Convert.ToDateTime(dr[1].ToString()) > Convert.ToDateTime(HttpContext.Current.Session["ExpireDate"].ToString()))
                                    {
                                        HttpContext.Current.Session["LCKDEMAT"] = Convert.ToDateTime(HttpContext.Current.Session["ExpireDate"].ToString());
                                    }
                                    else
                                    {
                                        HttpContext.Current.Session["LCKDEMAT"] = (dr[1].ToString().Trim() != string.Empty ? dr[1].ToString() : null);
                                    }
                                    dr = null;
                                }
                                else
                                {
                                    HttpContext.Current.Session["LCKDEMAT"] = null;
                                    dr = null;
                                }
                            }
                            dr = ComponentTable.Rows.Find("GS_LCKTRADE");
                            if (dr != null)
                            {
                                if (dr[1].ToString() != string.Empty)
                                {
                                    if (Convert.ToDateTime(dr[1].ToString()) > Convert.ToDateTime(HttpContext.Current.Session["ExpireDate"].ToString()))
                                    {
                                        HttpContext.Current.Session["LCKTRADE"] = Convert.ToDateTime(HttpContext.Current.Session["ExpireDate"].ToString());
                                    }
                                    else
                                    {
                                        HttpContext.Current.Session["LCKTRADE"] = (dr[1].ToString().Trim() != string.Empty ? dr[1].ToString() : null);
                                    }
                                    dr = null;
                                }
                                else
                                {
                                    HttpContext.Current.Session["LCKTRADE"] = null;
                                    dr = null;
                                }
                            }
                            dr = ComponentTable.Rows.Find("GS_LCKJV");
                            if (dr != null)
                            {
                                if (dr[1].ToString() != string.Empty)
                                {
                                    if (Convert.ToDateTime(dr[1].ToString()) > Convert.ToDateTime(HttpContext.Current.Session["ExpireDate"].ToString()))
                                    {
                                        HttpContext.Current.Session["LCKJV"] = Convert.ToDateTime(HttpContext.Current.Session["ExpireDate"].ToString());
                                    }
                                    else
                                    {
                                        HttpContext.Current.Session["LCKJV"] = (dr[1].ToString().Trim() != string.Empty ? dr[1].ToString() : null);
                                    }
                                    dr = null;
                                }
                                else
                                {
                                    HttpContext.Current.Session["LCKJV"] = null;
                                    dr = null;
                                }
                            }
                        }
                    }
                }
            }
            
            //Hierarchy of company
            HttpContext.Current.Session["userCompanyHierarchy"] = GetAllCompanyInHierarchy(userTableField[0, 11].ToString());

        }
        // "Y" is also the result of a null-password check that passed, in which case nothing above
        // was loaded into the session.
        return "Y";
    }
    
        /// <summary>
        /// Builds "Select fields from table [WHERE clause]", fills a new DataTable, and closes the
        /// shared connection. A null where clause returns every row.
        /// </summary>
        public DataTable GetDataTable(string cTableName, string cFieldName, string cWhereClause)
        {

            string cSql = "Select " + cFieldName + " from " + cTableName;
            if (cWhereClause != null)
            {
                cSql = cSql + " WHERE " + cWhereClause;
            }
            GetConnection();
            SqlDataAdapter oSqlAdapter = new SqlDataAdapter(cSql, oSqlConnection);
            DataTable oTable = new DataTable();
            // In ADO.NET a timeout of 0 means the command waits with no limit.
            oSqlAdapter.SelectCommand.CommandTimeout = 0;
            oSqlAdapter.Fill(oTable);
            // Closing here also ends any reader still open on the shared connection from
            // GetReader.
            oSqlConnection.Close();

            return oTable;
        }

        /// <summary>
        /// Runs the given text exactly as written, with the same open, fill with no timeout, and
        /// close sequence as the other overloads.
        /// </summary>
        public DataTable GetDataTable(string query)
        {
            string cSql = query;
            GetConnection();
            SqlDataAdapter oSqlAdapter = new SqlDataAdapter(cSql, oSqlConnection);
            DataTable oTable = new DataTable();
            oSqlAdapter.SelectCommand.CommandTimeout = 0;
            oSqlAdapter.Fill(oTable);
            oSqlConnection.Close();

            return oTable;
        }

        /// <summary>
        /// Adds ORDER BY after WHERE; either part is left out when its argument is null.
        /// </summary>
        public DataTable GetDataTable(string cTableName, string cFieldName, string cWhereClause, string cOrderBy)
        {

            string cSql = "Select " + cFieldName + " from " + cTableName;
            if (cWhereClause != null)
            {
                cSql = cSql + " WHERE " + cWhereClause;
            }
            if (cOrderBy != null)
            {
                cSql = cSql + " Order By " + cOrderBy;
            }
            GetConnection();
            SqlDataAdapter oSqlAdapter = new SqlDataAdapter(cSql, oSqlConnection);
            DataTable oTable = new DataTable();
            oSqlAdapter.SelectCommand.CommandTimeout = 0;
            oSqlAdapter.Fill(oTable);
            oSqlConnection.Close();

            return oTable;
        }

        /// <summary>
        /// Adds GROUP BY after WHERE. The field list must then contain only grouped columns or
        /// aggregates, or SQL Server rejects the query.
        /// </summary>
        public DataTable GetDataTableGroup(string cTableName, string cFieldName, string cWhereClause, string groupBy)
        {

            string cSql = "Select " + cFieldName + " from " + cTableName;
            if (cWhereClause != null)
            {
                cSql = cSql + " WHERE " + cWhereClause;
            }
            if (groupBy != null)
            {
                cSql = cSql + " group By " + groupBy;
            }
            GetConnection();
            SqlDataAdapter oSqlAdapter = new SqlDataAdapter(cSql, oSqlConnection);
            DataTable oTable = new DataTable();
            oSqlAdapter.SelectCommand.CommandTimeout = 0;
            oSqlAdapter.Fill(oTable);
            oSqlConnection.Close();

            return oTable;
        }

        /// <summary>
        /// Appends the clauses in the order SQL requires: WHERE, GROUP BY, ORDER BY. Each one is
        /// skipped when its argument is null.
        /// </summary>
        public DataTable GetDataTable(string cTableName, string cFieldName, string cWhereClause,string groupBy, string cOrderBy)
        {

            string cSql = "Select " + cFieldName + " from " + cTableName;
            if (cWhereClause != null)
            {
                cSql = cSql + " WHERE " + cWhereClause;
            }
            if (groupBy != null)
            {
                cSql = cSql + " group By " + groupBy;
            }
            if (cOrderBy != null)
            {
                cSql = cSql + " Order By " + cOrderBy;
            }
            GetConnection();
            SqlDataAdapter oSqlAdapter = new SqlDataAdapter(cSql, oSqlConnection);
            DataTable oTable = new DataTable();
            oSqlAdapter.SelectCommand.CommandTimeout = 0;
            oSqlAdapter.Fill(oTable);
            oSqlConnection.Close();

            return oTable;
        }

        /// <summary>
        /// Replaces the user's password with a random one, stores it, and emails it. It returns the
        /// new password, or " User ID does not exist " (with spaces around it) when no matching row
        /// is found.
        /// </summary>
        public string SendMailToUser(string userId)
        {
            // Matches only logins with an email of type 'official ' (trailing space included)
            // whose user_leavedate column equals 'true'. A null userId is treated as empty.
            string[,] Emails = GetFieldValue("tbl_master_email A, tbl_master_user B", "A.eml_email, B.user_password", "B.user_contactId = A.eml_cntId and A.eml_type ='official ' and B.user_leavedate='true' and B.user_loginId='" + (userId ?? "").Replace("'", "''") + "'", 2);
            if (Emails[0, 0] != "n")
            {
                System.Net.Mail.MailMessage msg = new System.Net.Mail.MailMessage();
                msg.From = new System.Net.Mail.MailAddress("mailer@crm-mail.example", "password");
                msg.To.Add(new System.Net.Mail.MailAddress(Emails[0, 0].ToString()));

                msg.Subject = "Your Login-ID/ Password Detail";
                msg.IsBodyHtml = true;

                int Number;
                using (System.Security.Cryptography.RNGCryptoServiceProvider rmdNo = new System.Security.Cryptography.RNGCryptoServiceProvider())
                {
                    byte[] randomBytes = new byte[4];
                    rmdNo.GetBytes(randomBytes);
                    // Four random bytes become an unsigned number. Modulo 888888 gives 0 to
                    // 888887, and adding 111111 gives a six-digit value from 111111 to 999998. For
                    // example, a raw value of 1000000 gives 111111 + 111112 = 222223.
                    Number = 111111 + (int)(BitConverter.ToUInt32(randomBytes, 0) % 888888);
                }
                // The new password is the login id, the letter N, then the six digits; login "abc"
                // might get "abcN222223".
                string newPassword = userId + "N" + Number;

                // The body is an HTML table showing the user id and the new password; IsBodyHtml
                // was set above so it renders as markup.
                msg.Body = "<table border='0' + cellpadding='3' cellspacing='3' width= '100%' font-weight= 'normal' font-size= '8pt'  color= 'black' font-style= normal font-family= 'Verdana'>";

                msg.Body += "<tr><td colspan='2' bordercolor= 'tan' borderwidth='1px' valign='top'  background-color= 'antiquewhite' text-align: 'center' >   -: UserID/Password Information :- </td></tr>";

                msg.Body += "<tr><td bordercolor='tan' borderwidth='1px' valign='top'  background-color='antiquewhite' text-align= 'center'> User Id :-   </td><td bordercolor='tan' borderwidth='1px' background-color= 'antiquewhite' text-align = 'left' > " + userId + " </td></tr>";

                msg.Body += "<tr><td border-right: tan 1px solid; border-top: tan 1px solid; vertical-align: top; border-left: tan 1px solid; border-bottom: tan 1px solid; background-color: antiquewhite; text-align: center;  >New Password :- </td><td border-right: tan 1px solid; border-top: tan 1px solid; vertical-align: top; border-left: tan 1px solid; border-bottom: tan 1px solid; background-color: antiquewhite; text-align: left; >" + newPassword + " </td></tr>";

                msg.Body += "<tr><td colspan='2'  style='border-right: tan 1px solid; border-top: tan 1px solid; vertical-align: top; border-left: tan 1px solid; border-bottom: tan 1px solid; background-color: antiquewhite; text-align: center; '>   -: CRM :- </td></tr>";

                msg.Body += "</table>";


                string Revise = "user_password = '" + newPassword.Replace("'", "''") + "'";
                string whrclause = " user_loginId='" + (userId ?? "").Replace("'", "''") + "'";

                // The password is saved before sending, so if Send throws, the new password is
                // already stored but never reaches the user.
                SetFieldValue("tbl_master_user", Revise, whrclause);
                // The SMTP host and credentials come from the SmtpHost, SmtpUser and SmtpPassword
                // app settings.
                System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient(ConfigurationSettings.AppSettings["SmtpHost"]);
                smtp.Credentials = new System.Net.NetworkCredential(ConfigurationSettings.AppSettings["SmtpUser"], ConfigurationSettings.AppSettings["SmtpPassword"]);
                smtp.Send(msg);

                // The plain new password is returned to the caller as well as being emailed.
                return newPassword;
            }
            

            return " User ID does not exist ";
        }
        
        

}
