/*
 * Turns each pipe-separated field into a typed input parameter of a stored-procedure command on
 * the DBConnectionDefault connection, then fills one DataSet with every result set the procedure
 * selects; SqlDataAdapter.Fill opens and closes the connection itself.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// Runs a stored procedure whose parameters come as "name|dbtype|size|value|paramtype" fields
/// (paramtype ExParam: a parameter the procedure takes in)
/// </summary>
public class GenericStoreProcedure
{
    public enum ParamDBType
    {
        Int
    }

    public enum ParamType
    {
        ExParam
    }

    public DataSet Procedure_DataSet(string[] Fields, string ProcedureName)
    {
        DataSet oDS = new DataSet();
        using (SqlConnection oSqlConnection = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand oCommand = new SqlCommand(ProcedureName, oSqlConnection);
            oCommand.CommandType = CommandType.StoredProcedure;
            foreach (string Field in Fields)
            {
                string[] Parts = Field.Split('|');
                // Parts[1] must spell a SqlDbType member exactly, because Enum.Parse is
                // case-sensitive here: "Int" works, but "int" throws ArgumentException.
                SqlParameter oParam = oCommand.Parameters.Add("@" + Parts[0], (SqlDbType)Enum.Parse(typeof(SqlDbType), Parts[1]), int.Parse(Parts[2]));
                oParam.Value = Parts[3];
            }
            new SqlDataAdapter(oCommand).Fill(oDS);
        }
        return oDS;
    }
}
