using System;
using System.Data;
using System.IO;

/// <summary>
/// Gathers rows in XML files and hands them to a stored procedure in one call
/// </summary>
public class GenericXML
{
    /// <summary>
    /// Appends one row of the table to the XML file at the path, creating the file
    /// </summary>
    public void Add_XML(string XMLPath, string[] Columns, string[] InputTypes, string[] Values, string TableName)
    {
        DataSet oDS = GetDataSet(XMLPath);
        // The table is created on its first row. New column names are added as they appear, as
        // string columns.
        DataTable oTable = oDS.Tables.Contains(TableName) ? oDS.Tables[TableName] : oDS.Tables.Add(TableName);
        DataRow oRow = oTable.NewRow();
        for (int i = 0; i < Columns.Length; i++)
        {
            if (!oTable.Columns.Contains(Columns[i]))
            {
                oTable.Columns.Add(Columns[i]);
            }
            oRow[Columns[i]] = Values[i];
        }
        oTable.Rows.Add(oRow);
        // The whole DataSet is rewritten on each row, so the cost of a call grows with the rows
        // already in the file.
        oDS.WriteXml(XMLPath);
    }

    public DataSet GetDataSet(string XMLPath)
    {
        DataSet oDS = new DataSet();
        if (File.Exists(XMLPath))
        {
            // The file holds no schema, so ReadXml infers it and every value comes back as a
            // string.
            oDS.ReadXml(XMLPath);
        }
        return oDS;
    }

    /// <summary>
    /// Runs the stored procedure with the parameters (type X: XML text) and returns what it selects
    /// </summary>
    public DataSet Save_Records(string ProcedureName, string[] ParamNames, string[] ParamValues, string[] ParamTypes)
    {
        return SQLProcedures.SelectProcedureArrDS(ProcedureName, ParamNames, ParamTypes, ParamValues);
    }

    public void Discard_XML(string XMLPath)
    {
        // A missing file is skipped, so discarding twice or discarding a file that was never
        // written does nothing.
        if (File.Exists(XMLPath))
        {
            File.Delete(XMLPath);
        }
    }
}
