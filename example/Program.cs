using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;

/// <summary>
/// What a page of the ERP does, as a console program: a request for a page with its session, DBEngine
/// from the config, a login, and a few answers from the database. Run stubs/start first.
/// </summary>
class Program
{
    static void Main()
    {
        string folder = AppDomain.CurrentDomain.BaseDirectory;
        string connectionString = ConfigurationManager.AppSettings["DBConnectionDefault"];
        using (SqlConnection connection = new SqlConnection(connectionString))
        {
            connection.Open();
            new SqlCommand(File.ReadAllText(Path.Combine(folder, "seed.sql")), connection).ExecuteNonQuery();
        }

        // what the ASP.NET host gives a page: the site's folder, the request and its session
        AppDomain.CurrentDomain.SetData(".appPath", folder);
        AppDomain.CurrentDomain.SetData(".appVPath", "/");
        HttpContext context = new HttpContext(new SimpleWorkerRequest("ERP/reports/frmLedger.aspx", "", TextWriter.Null));
        SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("example", new SessionStateItemCollection(),
            new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
        HttpContext.Current = context;
        HttpSessionState session = context.Session;

        DBEngine oDBEngine = new DBEngine(connectionString);
        Console.WriteLine("AuthenticateUser(\"ravi\", wrong password): " + oDBEngine.AuthenticateUser("ravi", "ledger#1"));
        Console.WriteLine("AuthenticateUser(\"ravi\"): " + oDBEngine.AuthenticateUser("ravi", "Ledger#1"));
        Console.WriteLine("user: " + session["username"] + " (user " + session["userid"] + ", branch " + session["userbranchID"] + ")");
        Console.WriteLine("users in his hierarchy: " + session["userchildHierarchy"]);
        Console.WriteLine("branches in his hierarchy: " + session["userbranchHierarchy"]);
        Console.WriteLine("companies in his hierarchy: " + session["userCompanyHierarchy"]);
        Console.WriteLine("last segment " + session["userlastsegment"] + ", exchange segment " + session["ExchangeSegmentID"] + ", company " + session["LastCompany"] + ", year " + session["LastFinYear"]);
        Console.WriteLine("access to frmLedger.aspx: " + oDBEngine.CheckPageAccessebility("frmLedger.aspx"));
        Console.WriteLine("access to frmPayroll.aspx: " + oDBEngine.CheckPageAccessebility("frmPayroll.aspx"));

        // the ledger page knows the financial year's start
        session["FinYearStart"] = "2026-04-01";
        DataTable balance = oDBEngine.OpeningBalance("SYSTM00001", null, new DateTime(2026, 11, 30), session["ExchangeSegmentID"].ToString(), session["LastCompany"].ToString());
        Console.WriteLine("cash account SYSTM00001 on 30-Nov-2026: opening " + balance.Rows[0]["op"] + ", closing " + balance.Rows[0]["cl"]);
    }
}
