using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// Runs stored procedures whose parameters come as arrays of names, types and values
/// </summary>
public class SQLProcedures
{
    /// <summary>
    /// Runs the procedure with the parameters (type I: int, X: XML text) and returns what it selects
    /// </summary>
    public static DataSet SelectProcedureArrDS(string ProcedureName, string[] ParamNames, string[] ParamTypes, string[] ParamValues)
    {
        DataSet oDS = new DataSet();
        using (SqlConnection oSqlConnection = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand oCommand = new SqlCommand(ProcedureName, oSqlConnection);
            oCommand.CommandType = CommandType.StoredProcedure;
            for (int i = 0; i < ParamNames.Length; i++)
            {
                SqlParameter oParam = oCommand.Parameters.AddWithValue("@" + ParamNames[i], ParamValues[i]);
                if (ParamTypes[i] == "I")
                {
                    oParam.SqlDbType = SqlDbType.Int;
                }
                else if (ParamTypes[i] == "X")
                {
                    oParam.SqlDbType = SqlDbType.Xml;
                }
            }
            new SqlDataAdapter(oCommand).Fill(oDS);
        }
        return oDS;
    }
}
