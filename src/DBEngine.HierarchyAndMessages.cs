/*
 * Builds comma-separated id lists by walking the employee reporting tree, the company tree and the
 * branch tree in the database, and it also holds general query, delete and stored-procedure
 * helpers. The recursive walkers all add to the shared actual field and return it, so callers
 * clear actual around each walk. GetparentIdList does the same upward walk over message parents
 * through the shared list_of_ids field. Most helpers call GetConnection, run their command on the
 * shared oSqlConnection and close it before returning; the walkers that take a SqlConnection reuse
 * one connection for every level. Other methods create padded sequential ids, estimate a finish
 * time over a 10:00 AM to 6:00 PM working day, write activity messages and export message threads
 * to per-user XML files.
 */
using System;
using System.Linq;
using System.Web;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;

    public partial class DBEngine
    {
        #region "User Functions"
        /// <summary>
        /// Returns a comma list of user_ids for the caller's reports and the caller's colleague,
        /// with UserId itself always last. Reports are found by emp_id through getUser and are then
        /// mapped back to user_ids one by one. For example, reports with emp_ids 5 and 7 whose
        /// users are 21 and 24 give '21,24,' followed by UserId. When the user has an employee row,
        /// the temp passed in is replaced by the getUser result rather than extended.
        /// </summary>
        public string getChildUser(string UserId,string temp)
        {
            // Retreving User Id of Employee contactId.
            DataSet oDStemp = new DataSet();
            string emp_cntId = "";
            // Column 0 is the caller's emp_id and column 1 is the contact id. The private
            // PopulateData overload names its table 'TableName', which these lines index by that
            // name.
            oDStemp = PopulateData("Select emp_id,emp_contactid From tbl_master_employee , tbl_master_user Where tbl_master_employee.emp_contactId = tbl_master_user.user_contactId and user_id = @UserId", new SqlParameter("@UserId", UserId ?? ""));
            if (oDStemp.Tables["TableName"].Rows.Count > 0)
            {
                // getUser returns the shared actual field, so temp becomes the comma-terminated
                // list of every emp_id below this employee, plus anything actual held before the
                // call. Clearing actual afterwards keeps the next hierarchy walk from starting
                // with these ids.
                temp=getUser(oDStemp.Tables["TableName"].Rows[0][0].ToString(), temp);
                emp_cntId= oDStemp.Tables["TableName"].Rows[0][1].ToString();
                actual = "";
            }
            //Retreving Colleage And If any colleage add it.
            DataSet oCollegDS = new DataSet();
            // When no employee row was found, emp_cntId stays empty and this matches rows with an
            // empty emp_cntId. Only the first row's emp_colleague is used, and a trailing comma is
            // added so it splits the same way as the getUser entries.
            oCollegDS = PopulateData("emp_colleague", "tbl_trans_employeeCTC", "emp_cntId='" + emp_cntId + "'");
            if (oCollegDS.Tables["TableName"].Rows.Count > 0)
            {
                temp = temp + oCollegDS.Tables["TableName"].Rows[0][0].ToString() + ",";

            }
            //Retreving User Id of emp_Id...
            if (temp != "")
            {
                // Every entry ends with a comma, so Split leaves an empty last element, and the
                // loop bound Length - 1 skips it. For '5,7,' the array is ['5','7',''] and only
                // indexes 0 and 1 are read.
                string[] arrTemp = temp.Split(',');
                temp = "";
                for (int i = 0; i < arrTemp.Length - 1; i++)
                {
                    DataSet d = new DataSet();
                    // Convert.ToInt32 throws on any piece that is not a whole number, for example
                    // a colleague value that is not an emp_id.
                    int emp_id = Convert.ToInt32(arrTemp[i].ToString());
                    d = PopulateData("tbl_master_user.user_id", "tbl_master_employee , tbl_master_user", "tbl_master_employee.emp_id ='" + emp_id + "' And tbl_master_employee.emp_contactId = tbl_master_user.user_contactId");
                    // An emp_id with no matching user row is left out of the result.
                    if (d.Tables["TableName"].Rows.Count > 0)
                    {
                        temp = temp + d.Tables["TableName"].Rows[0][0] + ",";
                    }
                }
            }
            // Because UserId is appended in every case, the result is never empty, even when no
            // report or colleague was found.
            temp = temp + UserId;
            return temp;
        }
        /// <summary>
        /// Returns every emp_id in the reporting tree under the user's employee record, followed by
        /// that employee's own emp_id. For example, reports '12,15,' and own id 3 give '12,15,3'.
        /// If the user has no employee row, temp comes back unchanged. Note that these are emp_ids,
        /// not user_ids.
        /// </summary>
        public string getAllEmployeeInHierarchy(string userId,string temp)
        {
            DataTable oDS = new DataTable();
            // GetConnection sets up oSqlConnection, and the recursive getUser overload reuses it
            // at every level. It is closed only after the whole walk has finished.
            GetConnection();
            string strQuery = " select emp_id,emp_contactid from tbl_master_employee INNER JOIN tbl_master_user ON tbl_master_employee.emp_contactId = tbl_master_user.user_contactId where user_id = @userId";
            SqlDataAdapter oSqladp = new SqlDataAdapter(strQuery, oSqlConnection);
            oSqladp.SelectCommand.Parameters.AddWithValue("@userId", userId ?? "");
            oSqladp.Fill(oDS);
            if (oDS.Rows.Count != 0)
            {
                // The walk's result comes from the shared actual field, not from temp. actual is
                // cleared right after so that later walks start empty.
                temp = getUser(oDS.Rows[0][0].ToString(), temp, oSqlConnection) + oDS.Rows[0][0].ToString();
                actual = "";
            }
            oDS.Dispose();
            oSqladp.Dispose();
            oSqlConnection.Close();
            return temp;
        }

        /// <summary>
        /// Performs the same walk, counting only current CTC rows (emp_effectiveuntil null) and,
        /// unless companyid is 'All', only that organization. BranchId and companyid are passed
        /// down so every level of the walk applies the same filters.
        /// </summary>
        public string getAllEmployeeInHierarchy(string userId, string temp,string BranchId,string companyid)
        {
            DataTable oDS = new DataTable();
            string strQuery = "";
            GetConnection();
            // 'All' is compared exactly, and it selects the query without the organization filter.
            if (companyid == "All")
            {
                strQuery = " select tbl_master_employee.emp_id,emp_contactid,emp_branch from tbl_master_employee INNER JOIN tbl_master_user ON tbl_master_employee.emp_contactId = tbl_master_user.user_contactId inner join tbl_trans_employeeCTC on tbl_trans_employeeCTC.emp_cntId=tbl_master_employee.emp_contactId  where  tbl_trans_employeeCTC.emp_effectiveuntil is null and user_id = @userId";
            }
            else
            {
                 strQuery = " select tbl_master_employee.emp_id,emp_contactid,emp_branch from tbl_master_employee INNER JOIN tbl_master_user ON tbl_master_employee.emp_contactId = tbl_master_user.user_contactId inner join tbl_trans_employeeCTC on tbl_trans_employeeCTC.emp_cntId=tbl_master_employee.emp_contactId  where  tbl_trans_employeeCTC.emp_effectiveuntil is null and user_id = @userId and tbl_trans_employeeCTC.emp_organization=@companyid";
            }
            SqlDataAdapter oSqladp = new SqlDataAdapter(strQuery, oSqlConnection);
            oSqladp.SelectCommand.Parameters.AddWithValue("@userId", userId ?? "");
            // @companyid is added in both cases; the 'All' query simply does not reference it.
            oSqladp.SelectCommand.Parameters.AddWithValue("@companyid", companyid ?? "");
            oSqladp.Fill(oDS);
            if (oDS.Rows.Count != 0)
            {
                // The result is the filtered report ids, comma-terminated, followed by the user's
                // own emp_id, e.g. '8,9,4'.
                temp = getUser(oDS.Rows[0][0].ToString(), temp, oSqlConnection,BranchId,companyid) + oDS.Rows[0][0].ToString();
                actual = "";
            }
            oDS.Dispose();
            oSqladp.Dispose();
            oSqlConnection.Close();
            return temp;
        }
        #endregion


        #region "Company Hierarchy"

        /// <summary>
        /// Returns a quoted comma list of the company and all of its descendant companies, in a
        /// form that fits inside an SQL IN list. For example, children C2 and C3 of root C1 give
        /// 'C2','C3','C1' with each id in single quotes. An unknown compID returns an empty string.
        /// </summary>
        public string GetAllCompanyInHierarchy(string compID)
        {
            DataTable oDS = new DataTable();
            string strQuery = "";
            GetConnection();
            strQuery = " select cmp_internalid from tbl_master_company where cmp_id=@compID";
            SqlDataAdapter oSqladp = new SqlDataAdapter(strQuery, oSqlConnection);
            oSqladp.SelectCommand.Parameters.AddWithValue("@compID", compID ?? "");
            oSqladp.Fill(oDS);
            // actual is cleared before the walk because getCompany appends to it and returns it.
            // It is cleared again afterwards so the next hierarchy call starts empty.
            actual = "";
            string Temp = "";
            if (oDS.Rows.Count != 0)
            {
                // The listOfCompanies argument is only passed down. The returned text is the
                // quoted descendant list built up in actual, each entry followed by a comma, so
                // the root can be appended directly.
                Temp=getCompany(oDS.Rows[0]["cmp_internalid"].ToString(), oSqlConnection,"");
                Temp = Temp + "'" + oDS.Rows[0]["cmp_internalid"].ToString() + "'";
            }
            actual = "";
            oDS.Dispose();
            oSqladp.Dispose();
            oSqlConnection.Close();
            return Temp;
        }

        #endregion
        #region " Used to return the list of User Id "

        /// <summary>
        /// Gets the User Reporting To Specific UserId.
        /// </summary>
        /// <param name="UserId"></param>
        /// <param name="ListOfUser"></param>
        /// <returns></returns>
        /// 

        public string getUser(string UserId, string ListOfUser)
        {
            // Walks direct reports depth-first: each child's emp_id is appended to the shared
            // actual field, and that child's own reports follow before the next sibling. If
            // employees 2 and 4 report to 1 and employee 3 reports to 2, the result for 1 is
            // '2,3,4,'. The return value is whatever actual holds, including text from before the
            // call.
            DataTable dt = new DataTable();
            // UserId goes into the condition unquoted, as an emp_reportTo value. Only current CTC
            // rows count, and an employee counts as active when emp_dateofLeaving is null or
            // equals the 1/1/1900 value in either written form.
            dt = GetDataTable(" tbl_trans_employeeCTC,tbl_master_employee ", " tbl_master_employee.emp_id ", " tbl_trans_employeeCTC.emp_reportTo=" + UserId + " and tbl_master_employee.emp_contactId =tbl_trans_employeeCTC.emp_cntId and tbl_trans_employeeCTC.emp_effectiveuntil is null AND (tbl_master_employee.emp_dateofLeaving IS NULL OR tbl_master_employee.emp_dateofLeaving = '1/1/1900' Or tbl_master_employee.emp_dateofLeaving = '01/01/1900' ) ");

            if (dt.Rows.Count != 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // ListOfUser is a local copy that is passed down but never returned, so actual
                    // is the only accumulator that reaches the caller.
                    ListOfUser = ListOfUser + dt.Rows[i][0].ToString() + ",";
                    actual = actual + dt.Rows[i][0].ToString() + ",";
                    // The recursive call's return value is ignored because the call appends to the
                    // same actual field.
                    getUser(dt.Rows[i][0].ToString(), ListOfUser);
                }
            }
            return actual;


        }

        /// <summary>
        /// Performs the same depth-first walk over the caller's connection lcon. One of four
        /// queries is chosen by whether CompanyId and BranchId are 'All', and every level reuses
        /// the same filter values.
        /// </summary>
        public string getUser(string UserId, string ListOfUser,SqlConnection lcon,string BranchId,string CompanyId)
        {
            string strQuery="";
            DataTable dt = new DataTable();
            // 'All' is matched exactly, so an empty string or a different spelling is treated as a
            // specific branch or company value.
            if (CompanyId!="All" && BranchId!="All")
            {
            //Below query If Both Compant and Branch is Selected.
            strQuery = " select tbl_master_employee.emp_id  from tbl_trans_employeeCTC,tbl_master_employee where  tbl_master_employee.emp_contactId =tbl_trans_employeeCTC.emp_cntId  and tbl_trans_employeeCTC.emp_effectiveuntil is null AND (tbl_master_employee.emp_dateofLeaving IS NULL OR tbl_master_employee.emp_dateofLeaving = '1/1/1900' Or tbl_master_employee.emp_dateofLeaving = '01/01/1900' ) and tbl_trans_employeeCTC.emp_reportTo=@UserId and tbl_trans_employeeCTC.emp_branch=@BranchId and tbl_trans_employeeCTC.emp_organization=@CompanyId";
            }
            else if (CompanyId == "All" && BranchId != "All")
            {
            //Below Query If only branch seclected and company seclected is All
            strQuery = " select tbl_master_employee.emp_id  from tbl_trans_employeeCTC,tbl_master_employee where  tbl_master_employee.emp_contactId =tbl_trans_employeeCTC.emp_cntId  and tbl_trans_employeeCTC.emp_effectiveuntil is null AND (tbl_master_employee.emp_dateofLeaving IS NULL OR tbl_master_employee.emp_dateofLeaving = '1/1/1900' Or tbl_master_employee.emp_dateofLeaving = '01/01/1900' ) and tbl_trans_employeeCTC.emp_reportTo=@UserId and tbl_trans_employeeCTC.emp_branch=@BranchId";
            }
            else if (CompanyId != "All" && BranchId == "All")
            {
                //Below Query If only company selected and branch seclected is All
                strQuery = " select tbl_master_employee.emp_id  from tbl_trans_employeeCTC,tbl_master_employee where  tbl_master_employee.emp_contactId =tbl_trans_employeeCTC.emp_cntId  and tbl_trans_employeeCTC.emp_effectiveuntil is null AND (tbl_master_employee.emp_dateofLeaving IS NULL OR tbl_master_employee.emp_dateofLeaving = '1/1/1900' Or tbl_master_employee.emp_dateofLeaving = '01/01/1900' ) and tbl_trans_employeeCTC.emp_reportTo=@UserId and tbl_trans_employeeCTC.emp_organization=@CompanyId";
            }
            else
            {
                //Below Query If both company and branch seclected are All
                strQuery = " select tbl_master_employee.emp_id  from tbl_trans_employeeCTC,tbl_master_employee where  tbl_master_employee.emp_contactId =tbl_trans_employeeCTC.emp_cntId  and tbl_trans_employeeCTC.emp_effectiveuntil is null AND (tbl_master_employee.emp_dateofLeaving IS NULL OR tbl_master_employee.emp_dateofLeaving = '1/1/1900' Or tbl_master_employee.emp_dateofLeaving = '01/01/1900' ) and tbl_trans_employeeCTC.emp_reportTo=@UserId";
            }
            SqlDataAdapter oSqladp = new SqlDataAdapter(strQuery, lcon);
            // All three parameters are always added; a query that does not use @BranchId or
            // @CompanyId ignores them.
            oSqladp.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
            oSqladp.SelectCommand.Parameters.AddWithValue("@BranchId", BranchId ?? "");
            oSqladp.SelectCommand.Parameters.AddWithValue("@CompanyId", CompanyId ?? "");
            oSqladp.Fill(dt);
            if (dt.Rows.Count != 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    ListOfUser = ListOfUser + dt.Rows[i][0].ToString() + ",";
                    actual = actual + dt.Rows[i][0].ToString() + ",";
                    // dt is already filled, so disposing the adapter does not affect the rows in
                    // the loop. The call repeats once for each child.
                    oSqladp.Dispose();
                    // Each level adds its children to actual before returning, so the ids come out
                    // in depth-first order.
                    getUser(dt.Rows[i][0].ToString(), ListOfUser, lcon,BranchId,CompanyId);
                    

                }
            }
            
            return actual;

        }

        /// <summary>
        /// Walks the company tree downward by cmp_parentid, depth-first. Each child is appended to
        /// the shared actual field wrapped in single quotes with a trailing comma, and that child's
        /// own children follow before the next sibling. The unquoted listOfCompanies copy is passed
        /// down but never returned.
        /// </summary>
        public string getCompany(string CompInternalID, SqlConnection lcon, string listOfCompanies)
        {
            string strQuery = "";
            DataTable dt = new DataTable();
            // Matches children by their parent's cmp_internalid, not by cmp_id, which is why
            // GetAllCompanyInHierarchy first converts the id.
            strQuery = " select cmp_internalid from tbl_master_company where cmp_parentid=@CompInternalID";
            SqlDataAdapter oSqladp = new SqlDataAdapter(strQuery, lcon);
            oSqladp.SelectCommand.Parameters.AddWithValue("@CompInternalID", CompInternalID ?? "");
            oSqladp.Fill(dt);
            if (dt.Rows.Count != 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    listOfCompanies = listOfCompanies + dt.Rows[i]["cmp_internalid"].ToString() + ",";
                    actual = actual + "'" + dt.Rows[i]["cmp_internalid"].ToString() + "',";
                    getCompany(dt.Rows[i]["cmp_internalid"].ToString(), lcon, listOfCompanies);
                }
            }
            // The adapter is disposed once after the loop; each recursive call creates and
            // disposes its own adapter.
            oSqladp.Dispose();
            return actual;
        }

        /// <summary>
        /// Parameterized form of the plain reports walk. It reuses the caller's connection at every
        /// level and builds the same '2,3,4,' style result in actual.
        /// </summary>
        public string getUser(string UserId, string ListOfUser, SqlConnection lcon)
        {
            DataTable dt = new DataTable();
            string strQuery = " select tbl_master_employee.emp_id  from tbl_trans_employeeCTC,tbl_master_employee where tbl_trans_employeeCTC.emp_reportTo=@UserId and tbl_master_employee.emp_contactId =tbl_trans_employeeCTC.emp_cntId and tbl_trans_employeeCTC.emp_effectiveuntil is null AND (tbl_master_employee.emp_dateofLeaving IS NULL OR tbl_master_employee.emp_dateofLeaving = '1/1/1900' Or tbl_master_employee.emp_dateofLeaving = '01/01/1900' ) ";
            SqlDataAdapter oSqladp = new SqlDataAdapter(strQuery, lcon);
            oSqladp.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
            oSqladp.Fill(dt);
            if (dt.Rows.Count != 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    ListOfUser = ListOfUser + dt.Rows[i][0].ToString() + ",";
                    actual = actual + dt.Rows[i][0].ToString() + ",";
                    oSqladp.Dispose();
                    getUser(dt.Rows[i][0].ToString(), ListOfUser,lcon);
                }
            }
            return actual;

        } 

        #endregion



        #region " Used to return the list of Branch equals to top Branch Id "

        /// <summary>
        /// Gets the Branch Under Specific Branch Id.
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="ListOfUser"></param>
        /// <returns></returns>
        public string getBranch(string BranchId, string ListOfUser)
        {
            // Walks child branches by branch_parentId depth-first into the shared actual field, so
            // the caller must clear actual before the call and use the return value. Tables[0] is
            // the single 'TableName' table filled by the private PopulateData.
            DataTable dt = PopulateData("Select branch_id From tbl_master_branch Where branch_parentId=@BranchId", new SqlParameter("@BranchId", BranchId ?? "")).Tables[0];
            if (dt.Rows.Count != 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    ListOfUser = ListOfUser + dt.Rows[i][0].ToString() + ",";
                    // Each branch id is followed by a comma, so a trailing comma remains, which
                    // sepComma can strip.
                    actual = actual + dt.Rows[i][0].ToString() + ",";
                    getBranch(dt.Rows[i][0].ToString(), ListOfUser);
                }
            }
            return actual;
        }
        #endregion



        /// <summary>
        /// Builds 'Select columns From tableName' and adds ' Where whereCondition' when one is
        /// given, using the texts as written. The result holds one table named 'TableName', which
        /// callers index by that name, and the connection is closed before returning.
        /// </summary>
        public DataSet PopulateData(string columns, string tableName, string whereCondition)
        {
            string oQuery;


            oQuery = "Select " + columns + " From " + tableName;

            // A null whereCondition leaves out the Where clause, but an empty string still appends
            // ' Where ' with nothing after it.
            if (whereCondition != null)
            {
                oQuery = oQuery + " Where " + whereCondition;
            }




            GetConnection();

            SqlDataAdapter oSqladp = new SqlDataAdapter(oQuery, oSqlConnection);
            DataSet oDS = new DataSet();
            oSqladp.Fill(oDS, "TableName");

            oSqlConnection.Close();

            return oDS;
        }

        // the same for a whole query whose values are parameters (@name), so that no value is read as SQL
        private DataSet PopulateData(string query, params SqlParameter[] parameters)
        {
            // A SqlParameter can belong to only one command's collection, so every call site
            // creates new parameter objects for each call.
            GetConnection();
            SqlDataAdapter oSqladp = new SqlDataAdapter(query, oSqlConnection);
            oSqladp.SelectCommand.Parameters.AddRange(parameters);
            DataSet oDS = new DataSet();
            oSqladp.Fill(oDS, "TableName");
            oSqlConnection.Close();
            return oDS;
        }
        /// <summary>
        /// Returns the next id for a prefix with a seven-digit zero-padded counter. It reads
        /// max(fields) among rows whose WhereCondition column starts with prefix, then increments
        /// the number in the last seven characters. For example, with prefix 'EMP' a stored max of
        /// 'EMP0000041' gives 'EMP0000042'.
        /// </summary>
        public string GetInternalId(string prefix, string table, string fields, string WhereCondition)
        {
            string Qry;
            Qry = "select max(" + fields + ") as ID from " + table + " where " + WhereCondition + " like '" + prefix + "%'";

            SqlDataReader oDr;

            oDr = GetReader(Qry);
            string varId = "";
            // An aggregate without GROUP BY returns one row even when nothing matches, so this
            // branch is the usual path, and no match shows up as a NULL value.
            if (oDr.HasRows)
            {
                // The seed's last seven characters parse to 0. When max is NULL the loop breaks
                // with the seed unchanged, so the counter becomes 1 and the id becomes prefix +
                // '0000001'.
                string TempId = "abc0000000";

                while (oDr.Read())
                {
                    if (oDr[0].ToString() != "")
                    {
                        TempId = oDr[0].ToString();
                    }
                    else
                    {
                        break;
                    }
                }

                oDr.Close();
                int len;
                len = TempId.Length;
                int num_part;
                // Throws if the stored max is shorter than seven characters or its last seven
                // characters are not digits.
                num_part = int.Parse(TempId.Substring(len - 7, 7));


                int TempNum;

                TempNum = num_part + 1;



                // Pads TempNum to seven digits, so 42 becomes '0000042'. A value above 9999999
                // matches no branch, and the method then returns an empty string.
                if (TempNum <= 9)
                {
                    varId = prefix + "000000" + TempNum.ToString();
                }
                else if (TempNum <= 99 && TempNum > 9)
                {
                    varId = prefix + "00000" + TempNum.ToString();
                }
                else if (TempNum <= 999 && TempNum > 99)
                {
                    varId = prefix + "0000" + TempNum.ToString();
                }
                else if (TempNum <= 9999 && TempNum > 999)
                {
                    varId = prefix + "000" + TempNum.ToString();
                }
                else if (TempNum <= 99999 && TempNum > 9999)
                {
                    varId = prefix + "00" + TempNum.ToString();
                }
                else if (TempNum <= 999999 && TempNum > 99999)
                {
                    varId = prefix + "0" + TempNum.ToString();
                }
                else if (TempNum <= 9999999 && TempNum > 999999)
                {
                    varId = prefix + TempNum.ToString();
                }

            }
            else
            {
                varId = prefix + "0000001";
            }


            return varId;


        }
        /// <summary>
        /// Uses the same scheme with a three-digit counter: a max of 'X012' with prefix 'X' gives
        /// 'X013'. A NULL max falls back to the seed and gives prefix + '001'.
        /// </summary>
        public string GetInternalId_Rfa(string prefix, string table, string fields, string WhereCondition)
        {
            string Qry;
            Qry = "select max(" + fields + ") as ID from " + table + " where " + WhereCondition + " like '" + prefix + "%'";

            SqlDataReader oDr;

            oDr = GetReader(Qry);
            string varId = "";
            if (oDr.HasRows)
            {
                string TempId = "abc000";

                while (oDr.Read())
                {
                    if (oDr[0].ToString() != "")
                    {
                        TempId = oDr[0].ToString();
                    }
                    else
                    {
                        break;
                    }
                }

                oDr.Close();
                int len;
                len = TempId.Length;
                int num_part;
                // The last three characters must be digits, otherwise int.Parse throws.
                num_part = int.Parse(TempId.Substring(len - 3, 3));


                int TempNum;

                TempNum = num_part + 1;



                // Pads to three digits. A counter that reaches 1000 matches no branch and yields
                // an empty string.
                if (TempNum <= 9)
                {
                    varId = prefix + "00" + TempNum.ToString();
                }
                else if (TempNum <= 99 && TempNum > 9)
                {
                    varId = prefix + "0" + TempNum.ToString();
                }
                else if (TempNum <= 999 && TempNum > 99)
                {
                    varId = prefix + TempNum.ToString();
                }
                

            }
            else
            {
                varId = prefix + "001";
            }


            return varId;


        }
        /// <summary>
        /// Uses the same scheme with a five-digit counter: a max of 'R00099' with prefix 'R' gives
        /// 'R00100'. A NULL max falls back to the seed and gives 'R00001'.
        /// </summary>
        public string GetInternalId_Req(string prefix, string table, string fields, string WhereCondition)
        {
            string Qry;
            Qry = "select max(" + fields + ") as ID from " + table + " where " + WhereCondition + " like '" + prefix + "%'";

            SqlDataReader oDr;

            oDr = GetReader(Qry);
            string varId = "";
            if (oDr.HasRows)
            {
                string TempId = "abc00000";

                while (oDr.Read())
                {
                    if (oDr[0].ToString() != "")
                    {
                        TempId = oDr[0].ToString();
                    }
                    else
                    {
                        break;
                    }
                }

                oDr.Close();
                int len;
                len = TempId.Length;
                int num_part;
                // The last five characters must be digits, otherwise int.Parse throws.
                num_part = int.Parse(TempId.Substring(len - 5, 5));


                int TempNum;

                TempNum = num_part + 1;



                // Pads to five digits. A counter above 99999 matches no branch and yields an empty
                // string.
                if (TempNum <= 9)
                {
                    varId = prefix + "0000" + TempNum.ToString();
                }
                else if (TempNum <= 99 && TempNum > 9)
                {
                    varId = prefix + "000" + TempNum.ToString();
                }
                else if (TempNum <= 999 && TempNum > 99)
                {
                    varId = prefix + "00" + TempNum.ToString();
                }
                else if (TempNum <= 9999 && TempNum > 999)
                {
                    varId = prefix + "0" + TempNum.ToString();
                }
                else if (TempNum <= 99999 && TempNum > 9999)
                {
                    varId = prefix + TempNum.ToString();
                }


            }
            else
            {
                varId = prefix + "0000001";
            }


            return varId;


        }

        /// <summary>
        /// Returns the rows of cFieldName, optionally grouped, as a [rows, NoField] string array.
        /// The row dimension comes from Count(distinct CField), so it must be at least the number
        /// of rows the second query returns, or filling the array throws IndexOutOfRangeException.
        /// </summary>
        public string[,] GetGroupFieldValue(string cTableName, string cFieldName, string cGroupClause, string CField, int NoField)
        {
            string cQry;
            string[,] cIds;
            cQry = "Select Count(distinct " + CField + ") from " + cTableName;
            SqlDataReader oDr;
            oDr = GetReader(cQry);
            int cnt = 0;
            while (oDr.Read())
            {
                // The (int) cast works because COUNT comes back as an int in SQL Server. If
                // several rows were read, the last one read sets cnt.
                cnt = (int)oDr[0];
            }
            oDr.Close();
            cIds = new string[cnt, NoField];
            cQry = "Select " + cFieldName + " from " + cTableName;
            if (cGroupClause != null)
            {
                cQry = cQry + " group by " + cGroupClause;
            }
            oDr = GetReader(cQry);
            if (oDr.HasRows == true)
            {
                int j = 0;
                while (oDr.Read())
                {
                    // Reads the first NoField columns of each row, so NoField must not exceed the
                    // number of selected columns.
                    for (int i = 0; i < NoField; i++)
                    {
                        cIds[j, i] = oDr[i].ToString();

                    }
                    j++;
                }
            }
            else
            {
                // When there are no rows at all, the result is a 1x1 array holding 'n' instead of
                // an empty array.
                string[,] cjId1 = new string[1, 1];
                cjId1[0, 0] = "n";
                oDr.Close();
                return cjId1;
            }
            oDr.Close();

            return cIds;
        }

        /// <summary>
        /// Returns the number of rows deleted, as reported by ExecuteNonQuery. The where clause is
        /// required and is appended as written.
        /// </summary>
        public int DeleteValue(string cTableName, string cWhereClause)
        {
            string cQry;

            cQry = "Delete from " + cTableName + " Where " + cWhereClause;

            GetConnection();
            SqlCommand cCommand = new SqlCommand(cQry, oSqlConnection);
            int IsDel;

            IsDel = cCommand.ExecuteNonQuery();
            oSqlConnection.Close();

            return IsDel;
        }

        /// <summary>
        /// Parses with Convert.ToDateTime under the current culture and reports false on any
        /// exception. A null string converts to DateTime.MinValue, so IsDate(null) returns true.
        /// </summary>
        public bool IsDate(string str)
        {
            bool isDate = true;

            try
            {
                Convert.ToDateTime(str);
            }
            catch
            {
                isDate = false;
            }

            return isDate;
        }

        /// <summary>
        /// Removes everything from the last comma onward: '1,2,3,' gives '1,2,3' and 'a,b' gives
        /// 'a'. With no comma, Substring(0, -1) throws; a null string also throws. Both cases are
        /// caught and return an empty string.
        /// </summary>
        public string sepComma(string s)
        {
            string st = "";
            try
            {
                int pos = s.LastIndexOf(",");
                st = s.Substring(0, pos);
            }
            catch
            {

            }

            return st;
        }

        /// <summary>
        /// Estimates when a job will finish, using a working day from 10:00 AM to 6:00 PM (480
        /// minutes). It measures working minutes since startDate, divides them by currentData to
        /// get minutes per item, multiplies by the items left and lays those minutes over the rest
        /// of today and the following days. It returns the current time as text when startDate is
        /// not a date, either count is zero, or no working time was measured.
        /// </summary>
        public string getEndDate(string startDate, int totalData, int currentData)
        {
            int workMins = 0;

            int min = 0;


            DateTime dt07;

            DateTime dt08;

            TimeSpan ts;

            DateTime d;

            double minPerData;

            DateTime dte;

            int endMinutes;

            if (IsDate(startDate))
            {
                d = Convert.ToDateTime(startDate);

                // The single & evaluates both sides; both counts must be nonzero before any time
                // is measured.
                if (totalData != 0 & currentData != 0)
                {
                    if (d.ToShortDateString() != DateTime.Now.ToShortDateString())
                    {
                        // .Days counts whole elapsed days, so a start yesterday afternoon read
                        // this morning gives 0 and takes the else branch.
                        min = DateTime.Now.Subtract(d).Days;

                        if (min > 1)
                        {
                            // Example: a start at 3:00 PM, 2 days and 20 hours before a reading at
                            // 11:00 AM, gives Days 2, so 480 + 180 minutes to 6:00 PM + 60 minutes
                            // since 10:00 AM = 720.
                            workMins = (min - 1) * 480;

                            // Times are built from ToShortDateString plus ' 06:00 PM', which
                            // relies on the current culture parsing its own short date and the
                            // AM/PM text.
                            dt07 = Convert.ToDateTime(d.ToShortDateString() + " 06:00 PM");

                            dt08 = Convert.ToDateTime(startDate);

                            ts = dt07.Subtract(dt08);

                            min = Convert.ToInt32(ts.TotalMinutes);

                            workMins = workMins + min;

                            dt07 = Convert.ToDateTime(DateTime.Now.ToShortDateString() + " 10:00 AM");

                            dt08 = DateTime.Now; ;

                            ts = dt08.Subtract(dt07);

                            min = Convert.ToInt32(ts.TotalMinutes);

                            workMins = workMins + min;
                        }
                        else
                        {
                            dt07 = Convert.ToDateTime(d.ToShortDateString() + " 06:00 PM");

                            dt08 = Convert.ToDateTime(startDate);

                            ts = dt07.Subtract(dt08);

                            min = Convert.ToInt32(ts.TotalMinutes);

                            workMins = workMins + min;

                            dt07 = Convert.ToDateTime(DateTime.Now.ToShortDateString() + " 10:00 AM");

                            dt08 = DateTime.Now; ;

                            ts = dt08.Subtract(dt07);

                            min = Convert.ToInt32(ts.TotalMinutes);

                            workMins = workMins + min;
                        }
                    }
                    else
                    {
                        // A start on the same day counts the minutes from startDate up to 6:00 PM
                        // today.
                        dt07 = Convert.ToDateTime(d.ToShortDateString() + " 06:00 PM");

                        dt08 = Convert.ToDateTime(startDate);

                        ts = dt07.Subtract(dt08);

                        min = Convert.ToInt32(ts.TotalMinutes);

                        workMins = workMins + min;
                    }
                }
            }

            if (workMins != 0 && currentData != 0)
            {
                // Example: 240 working minutes spent on 4 items gives 60 minutes per item.
                minPerData = (double)workMins / currentData;
            }
            else
            {
                minPerData = 0;
            }

            dte = DateTime.Now;

            if (minPerData > 0)
            {
                // With 60 minutes per item, 10 in total and 4 done, endMinutes is 360. At 11:00
                // AM, 420 minutes remain before 6:00 PM, so the first branch sets the end to 5:00
                // PM today.
                endMinutes = Convert.ToInt32(minPerData * (totalData - currentData));

                dt07 = Convert.ToDateTime(DateTime.Now.ToShortDateString() + " 06:00 PM");

                dt08 = DateTime.Now; ;

                ts = dt07.Subtract(dt08);

                min = Convert.ToInt32(ts.TotalMinutes);

                if (endMinutes < min)
                {
                    dte = dte.AddMinutes(endMinutes);

                    endMinutes -= endMinutes;
                }
                else
                {
                    endMinutes -= min;
                }

                // Each full 480-minute block moves the date forward one day and keeps the time.
                // The last part moves one more day and counts from 10:00 AM. Example: at 4:00 PM
                // with 1000 minutes, 120 are used today and 880 remain; one block leaves 400, so
                // the end is 4:40 PM two days later.
                while (endMinutes != 0)
                {
                    if (endMinutes > 480)
                    {
                        dte = dte.AddDays(1);

                        endMinutes -= 480;
                    }
                    else
                    {
                        dte = dte.AddDays(1);

                        dte = Convert.ToDateTime(dte.ToShortDateString() + " 10:00 AM");

                        dte = dte.AddMinutes(endMinutes);

                        endMinutes -= endMinutes;
                    }
                }
            }

            return dte.ToString();
        }

        /// <summary>
        /// Runs the stored procedure with parameters taken from ProcedureData, an [n, 3] array of
        /// name, type and value rows. Length counts every cell, so Length / 3 gives n. Only the
        /// type texts 'Int' and 'VarChar' add a parameter, and any other row is skipped.
        /// </summary>
        public void InsertPhoneCall(string Procedure, string[,] ProcedureData)
        {
            GetConnection();
            SqlCommand oCommand = new SqlCommand(Procedure, oSqlConnection);
            oCommand.CommandType = CommandType.StoredProcedure;

            for (int i = 0; i < ProcedureData.Length / 3; i++)
            {
                string type, name, value;
                name = ProcedureData[i, 0];
                type = ProcedureData[i, 1];
                value = ProcedureData[i, 2];


                if (type == "Int")
                {
                    // The value is assigned as the string from the array, with only the SqlDbType
                    // set to Int.
                    oCommand.Parameters.Add(name, SqlDbType.Int).Value = value;
                }
                else if (type == "VarChar")
                {

                    oCommand.Parameters.Add(name, SqlDbType.VarChar).Value = value;
                }
            }

            oCommand.ExecuteNonQuery();
            oSqlConnection.Close();
        }

        /// <summary>
        /// Uses the same [n, 3] name, type and value handling as InsertPhoneCall for any stored
        /// procedure whose result sets are not read.
        /// </summary>
        public void ExecuteProcedure(string Procedure, string[,] ProcedureData)
        {
            GetConnection();
            SqlCommand oCommand = new SqlCommand(Procedure, oSqlConnection);
            oCommand.CommandType = CommandType.StoredProcedure;

            for (int i = 0; i < ProcedureData.Length / 3; i++)
            {
                string type, name, value;
                name = ProcedureData[i, 0];
                type = ProcedureData[i, 1];
                value = ProcedureData[i, 2];


                if (type == "Int")
                {
                    oCommand.Parameters.Add(name, SqlDbType.Int).Value = value;
                }
                else if (type == "VarChar")
                {

                    oCommand.Parameters.Add(name, SqlDbType.VarChar).Value = value;
                }
            }

            oCommand.ExecuteNonQuery();
            oSqlConnection.Close();
        }

        public void ExecuteProcedure(string Procedure)
        {
            GetConnection();
            SqlCommand oCommand = new SqlCommand(Procedure, oSqlConnection);
            oCommand.CommandType = CommandType.StoredProcedure;

            oCommand.Parameters.Add("@dbname", SqlDbType.VarChar).Value = "newTable";

            oCommand.ExecuteNonQuery();
            oSqlConnection.Close();
        }

        /// <summary>
        /// Runs a stored procedure and returns its first result set as a DataTable. ProcedureData
        /// may be null for a procedure without parameters; otherwise it follows the [n, 3] name,
        /// type, value layout. The using block disposes the adapter, and the connection is closed
        /// before returning.
        /// </summary>
        public DataTable GetDatatable_StoredProcedure(string Procedure, string[,] ProcedureData)
        {
            DataTable oDT = new DataTable();
            GetConnection();


            SqlCommand oCommand = new SqlCommand(Procedure, oSqlConnection);
            oCommand.CommandType = CommandType.StoredProcedure;

            if (ProcedureData != null)
            {
                for (int i = 0; i < ProcedureData.Length / 3; i++)
                {
                    string type, name, value;
                    name = ProcedureData[i, 0];
                    type = ProcedureData[i, 1];
                    value = ProcedureData[i, 2];


                    if (type == "Int")
                    {
                        oCommand.Parameters.Add(name, SqlDbType.Int).Value = value;
                    }
                    else if (type == "VarChar")
                    {

                        oCommand.Parameters.Add(name, SqlDbType.VarChar).Value = value;
                    }
                }
            }

            using (SqlDataAdapter objAdapter1 = new SqlDataAdapter(oCommand))
            {
                objAdapter1.Fill(oDT);
            }

            oSqlConnection.Close();

            return oDT;
        }

        /// <summary>
        /// Rewrites a date-time text from 24-hour to 12-hour form by character position: characters
        /// 0 to 9 are kept as the date, 11 to 12 are the hour and 14 to the end are the minutes. A
        /// time of 14:05 becomes '02:05 PM', 12:30 becomes '12:30 PM' and 00:15 becomes '00:15 AM'.
        /// </summary>
        public string getDateTimeFormat(string str)
        {

            try
            {
                // Null or empty input is returned as it is. Text that does not fit these
                // positions, such as a time with seconds, throws, falls to the catch and comes
                // back trimmed.
                if (str == null || String.IsNullOrEmpty(str))
                    return str;

                str = str.Trim();

                //Retriveing the Date Part Only.
                string Date = str.Substring(0, 10);

                //To retrive the Hours from the string.
                string str1 = str.Substring(11, 2);

                int hour = Convert.ToInt32(str1);




                string str02 = str.Substring(14);
                int mints = Convert.ToInt32(str02);


                string ampm = "";

                if (hour > 12)
                {
                    hour = hour - 12;
                    ampm = "PM";
                }
                else if (hour == 12)
                {
                    ampm = "PM";
                }
                else
                {
                    ampm = "AM";
                }
                string newhr1 = hour.ToString();
                if (newhr1.Length < 2)
                {
                    newhr1 = "0" + newhr1;
                }
                string newhr2 = mints.ToString();

                if (newhr2.Length < 2)
                {
                    newhr2 = "0" + newhr2;
                }
                return Date + " " + newhr1 + ":" + newhr2 + " " + ampm;
            }
            catch (Exception)
            {
                //To hanle the Exception Raised When The Time Foramt is conver
                return str;
            }

        }


        /// <summary>
        /// Inserts one row into tbl_master_message telling the target user about a newly allotted
        /// activity. It looks up both user names, builds the greeting text and chooses the column
        /// values by TypeOfAct_pass_message_or_activity. CreateUser comes from the session's
        /// 'userid'.
        /// </summary>
        public void messageTableUpdate(string targetUser, string createUser, string ActTypeName, string startTime, string endTime, string priority, string contents, string sourceID, string TypeOfAct_pass_message_or_activity)
        {
            #region To Get Target User Name and Creator Name.
            // targetUser and createUser are written into the IN list as ids. The result is read as
            // one [user_id, user_name] row for each user found.
            string[,] StrArrUserName = GetFieldValue(" tbl_master_user ", " user_id,user_name  ", " user_id IN ( " + targetUser + "," + createUser + ")", 2);
            string strTargetUserName = "";
            string strCreateUserName = "";

            if (StrArrUserName.Length > 0)
            {
                // When both ids are the same, only one row comes back, so row 0 supplies both
                // names.
                if (targetUser == createUser)
                {
                    strTargetUserName = StrArrUserName[0, 1].ToString();
                    strCreateUserName = StrArrUserName[0, 1].ToString();
                }
                else
                {
                    // Length / 2 is the row count of the two-column array. A user id with no row
                    // leaves its name empty.
                    for (int i = 0; i < StrArrUserName.Length / 2; i++)
                    {
                        if (StrArrUserName[i, 0].ToString() == targetUser)
                        {
                            strTargetUserName = StrArrUserName[i, 1].ToString();
                        }
                        if (StrArrUserName[i, 0].ToString() == createUser)
                        {
                            strCreateUserName = StrArrUserName[i, 1].ToString();
                        }
                    }
                }
            }
            #endregion To Get Target User Name and Creator Name.
            string messageContent = "Hello " + strTargetUserName + " ! " + strCreateUserName + " Has allotted a New [ " + ActTypeName + " ] type of activity to you, to be started by " + startTime + " and finished by " + endTime + " with " + priority + " priority.  Have a great day !! Note :- " + contents;

            string strCol = " msg_createuser, msg_createdate, msg_targetuser, msg_content, msg_messageread, msg_sourceid, CreateDate, CreateUser";
            string strValue = "";
            // 'message' records createUser as the creator with source 0; 'activity' records
            // creator 0 with sourceID as the source. Only these exact texts set the values.
            if (TypeOfAct_pass_message_or_activity == "message")
            {
                strValue = createUser + ",@Now," + targetUser + ",@msg_content,0,0,@Now," + HttpContext.Current.Session["userid"];
            }
            if (TypeOfAct_pass_message_or_activity == "activity")
            {
                strValue = "0,@Now," + targetUser + ",@msg_content,0," + sourceID + ",@Now," + HttpContext.Current.Session["userid"];

            }
            GetConnection();
            // The ids are placed in the statement text, while the message text and the timestamp
            // go in as parameters. @Now fills both date columns with the same value.
            SqlCommand oCommand = new SqlCommand("INSERT INTO tbl_master_message (" + strCol + ") values (" + strValue + ")", oSqlConnection);
            oCommand.Parameters.AddWithValue("@msg_content", messageContent);
            oCommand.Parameters.AddWithValue("@Now", System.DateTime.Now);
            oCommand.ExecuteNonQuery();
            oSqlConnection.Close();
        }





        /// <summary>
        /// Exports messages together with their parent chains into the session user's XML file
        /// under ~/Messages. For each comma-separated id it collects the ancestors through
        /// GetparentIdList, loads those rows and appends each one as
        /// Message/D&lt;date&gt;/U&lt;target user&gt;/M&lt;message id&gt; with detail children. It
        /// returns 'Done' when every row is written, 'Error' once any row fails, and an empty
        /// string when no rows are found.
        /// </summary>
        public string transfertDataToXml(string messageID)
        {

            #region To Simplify Method transfertDataToXml change .

            string result = "";
            string[] msgIdStr = messageID.Split(',');
            for (int i = 0; i < msgIdStr.Length; i++)
            {
                string ListId = "";
                // ListId starts empty. The result lists ancestors nearest first, e.g. '5,2' for a
                // message whose parent is 5 and grandparent is 2.
                string pID = GetparentIdList(msgIdStr[i], ListId);
                #region For nested messages collect full parent message Id.
                if (pID != "")
                {
                    // The message itself goes last, giving '5,2,9' for message 9.
                    pID = pID + "," + msgIdStr[i];
                }
                else
                {
                    pID = msgIdStr[i];
                }
                #endregion


                //get messages records 
                System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> msgIds = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
                // ToInParameters rewrites the id list into parameter names for the IN clause and
                // fills msgIds with the name and value pairs that are turned into SqlParameters on
                // the next line.
                pID = ToInParameters(pID, "@msg_Id", msgIds);
                DataTable dt = PopulateData("Select * From tbl_master_message Where msg_Id in (" + pID + ")", msgIds.Select(id => new SqlParameter(id.Key, id.Value)).ToArray()).Tables[0];

                if (dt.Rows.Count > 0)
                {
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        // New documents are made for every row: doc reloads the existing file, and
                        // doc2 is used only when the file has to be created.
                        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                        System.Xml.XmlDocument doc2 = new System.Xml.XmlDocument();
                        System.Xml.XmlDeclaration xmldecl;
                        xmldecl = doc2.CreateXmlDeclaration("1.0", "utf-8", "yes");
                        #region To Convert the date to D.18.07.2013 format from d/m/yyyy

                        Converter BLDBConverter = new Converter();


                        string mm_dd_yyyy_Format_OldDate = BLDBConverter.DateConverter_d_m_y(dt.Rows[j]["msg_createdate"].ToString(), "mm/dd/yyyy");

                        // XML element names cannot start with a digit or contain '/', which is why
                        // the date gets the 'D' prefix and dots. The same rule explains the 'U'
                        // and 'M' prefixes below.
                        string Result_NewDate = "D" + mm_dd_yyyy_Format_OldDate.Replace('/', '.');

                        #endregion To Convert the date to D.18.07.2013 format from d/m/yyyy

                        // for sigle messages.
                        try
                        {
                            // A missing session 'userid' throws here, inside the try, so that row
                            // ends as 'Error'.
                            string strFile = HttpContext.Current.Server.MapPath("~/Messages/" + HttpContext.Current.Session["userid"].ToString() + ".xml");
                            if (System.IO.File.Exists(strFile))
                            {
                                string filename = HttpContext.Current.Server.MapPath("~/Messages/" + HttpContext.Current.Session["userid"].ToString() + ".xml");
                                doc.Load(filename);

                                #region "Is exists Date Node Process else Creat Many Nodes."
                                // The whole document is searched for an existing date element.
                                // When none exists, a new one is appended under the Message root;
                                // a file without that root throws there and the row ends as
                                // 'Error'.
                                System.Xml.XmlElement date = (System.Xml.XmlElement)doc.SelectSingleNode(@"//" + Result_NewDate);
                                if (date == null)
                                {

                                    System.Xml.XmlElement root01 = (System.Xml.XmlElement)doc.SelectSingleNode(@"Message");
                                    date = doc.CreateElement(Result_NewDate);
                                    root01.AppendChild(date);
                                }
                                // The user element is looked up only within this date, so a user
                                // appears once per date.
                                System.Xml.XmlElement user = (System.Xml.XmlElement)date.SelectSingleNode(@"U" + dt.Rows[j]["msg_targetuser"].ToString());
                                if (user == null)
                                {
                                    user = doc.CreateElement(@"U" + dt.Rows[j]["msg_targetuser"].ToString());
                                    date.AppendChild(user);
                                }
                                // Each export adds a new M element, even when an element for this
                                // id is already present.
                                System.Xml.XmlElement msgid = doc.CreateElement(@"M" + dt.Rows[j]["msg_Id"].ToString());
                                user.AppendChild(msgid);

                                System.Xml.XmlElement content = doc.CreateElement("Content");
                                content.InnerText = dt.Rows[j]["msg_content"].ToString().Trim();
                                msgid.AppendChild(content);
                                System.Xml.XmlElement createdate = doc.CreateElement("CreateDate");
                                createdate.InnerText = dt.Rows[j]["msg_createdate"].ToString().Trim();
                                msgid.AppendChild(createdate);
                                System.Xml.XmlElement messageread = doc.CreateElement("ReadDate");
                                messageread.InnerText = dt.Rows[j]["msg_updateddate"].ToString().Trim();
                                msgid.AppendChild(messageread);
                                System.Xml.XmlElement deletedate = doc.CreateElement("DeleteDate");
                                // DeleteDate holds the moment of export.
                                deletedate.InnerText = System.DateTime.Now.ToString().Trim();
                                msgid.AppendChild(deletedate);
                                System.Xml.XmlElement parentid = doc.CreateElement("ParentId");
                                // A message without a parent gets ParentId 0.
                                if (dt.Rows[j]["msg_parent_msg_Id"].ToString() != "")
                                    parentid.InnerText = dt.Rows[j]["msg_parent_msg_Id"].ToString().Trim();
                                else
                                    parentid.InnerText = "0";
                                msgid.AppendChild(parentid);

                                string xmlfile = HttpContext.Current.Server.MapPath("~/Messages/" + HttpContext.Current.Session["userid"].ToString() + ".xml");
                                doc.Save(xmlfile.Trim());
                                // Once result is 'Error', a later successful row does not
                                // overwrite it.
                                if (result != "Error") result = "Done";
                                #endregion
                            }
                            else
                            {
                                //For Create File If The file not Exsist.
                                System.Xml.XmlElement root03 = doc2.CreateElement("Message");
                                // With no document element yet, InsertBefore with a null reference
                                // node appends, so the declaration comes first, before the Message
                                // root.
                                doc2.InsertBefore(xmldecl, doc2.DocumentElement);

                                doc2.AppendChild(root03);
                                System.Xml.XmlElement date = doc2.CreateElement(Result_NewDate);
                                root03.AppendChild(date);
                                System.Xml.XmlElement user = doc2.CreateElement(@"U" + dt.Rows[j]["msg_targetuser"].ToString());
                                date.AppendChild(user);
                                System.Xml.XmlElement msgid = doc2.CreateElement(@"M" + dt.Rows[j]["msg_Id"].ToString());
                                user.AppendChild(msgid);

                                System.Xml.XmlElement content = doc2.CreateElement("Content");
                                content.InnerText = dt.Rows[j]["msg_content"].ToString().Trim();
                                msgid.AppendChild(content);
                                System.Xml.XmlElement createdate = doc2.CreateElement("CreateDate");
                                createdate.InnerText = dt.Rows[j]["msg_createdate"].ToString().Trim();
                                msgid.AppendChild(createdate);
                                System.Xml.XmlElement messageread = doc2.CreateElement("ReadDate");
                                messageread.InnerText = dt.Rows[j]["msg_updateddate"].ToString().Trim();
                                msgid.AppendChild(messageread);
                                System.Xml.XmlElement deletedate = doc2.CreateElement("DeleteDate");
                                deletedate.InnerText = System.DateTime.Now.ToString().Trim();
                                msgid.AppendChild(deletedate);
                                System.Xml.XmlElement parentid = doc2.CreateElement("ParentId");
                                if (dt.Rows[j]["msg_parent_msg_Id"].ToString() != "")
                                    parentid.InnerText = dt.Rows[j]["msg_parent_msg_Id"].ToString().Trim();
                                else
                                    parentid.InnerText = "0";
                                msgid.AppendChild(parentid);
                                string xmlfile = HttpContext.Current.Server.MapPath("~/Messages/" + HttpContext.Current.Session["userid"].ToString() + ".xml");
                                doc2.Save(xmlfile.Trim());
                                if (result != "Error") result = "Done";
                            }
                        }
                        catch
                        {
                            result = "Error";
                        }
                    }
                }
            }
            return result;

            #endregion To Simplify Method transfertDataToXml Change.
        }
        #region For nested messages collect full parent message Id.
        /// <summary>
        /// Walks up msg_parent_msg_Id recursively, adding each parent to ListId. The result comes
        /// from the shared list_of_ids field, which is set only at the top of the chain, when a
        /// message has no parent or no row. For 9, whose parent is 5, whose parent is 2, the calls
        /// receive '', '5' and '5,2', and list_of_ids ends as '5,2'. A message with no parent
        /// yields an empty string.
        /// </summary>
        private string GetparentIdList(string messageID, string ListId)
        {
            //get parent id.
            DataTable msgTable = PopulateData("Select msg_parent_msg_Id From tbl_master_message Where msg_Id=@msg_Id", new SqlParameter("@msg_Id", messageID)).Tables[0];
            if (msgTable.Rows.Count > 0)
            {
                //If message contain parent id.
                if (msgTable.Rows[0][0].ToString() != "")
                {
                    if (ListId != "")
                    {
                        ListId = ListId + "," + msgTable.Rows[0][0].ToString();
                    }
                    else
                    {
                        ListId = msgTable.Rows[0][0].ToString();
                    }
                    // The recursive call's return value is not used here: it sets list_of_ids,
                    // which the return statement below then reads.
                    string userlist = ListId;
                    GetparentIdList(msgTable.Rows[0][0].ToString(), userlist);
                }
                else
                {
                    // Every path that ends the walk writes list_of_ids, so a value left over from
                    // an earlier call is always replaced before it is returned.
                    list_of_ids = ListId;
                }
            }
            else
            {
                list_of_ids = ListId;
            }
            return list_of_ids;
        }
        #endregion
    }
