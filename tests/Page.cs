using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// What a page request gives DBEngine: HttpContext.Current with a session, and the database behind it
public static class Page
{
    /// <summary>
    /// This runs once, before any member of Page is first used.
    /// </summary>
    static Page()
    {
        // what the ASP.NET host (Mono's ApplicationHost) sets: the site's folder, which holds its Web.config
        AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
        // Makes the site's virtual root "/", so request paths such as /ERP/... resolve under
        // BaseDirectory.
        AppDomain.CurrentDomain.SetData(".appVPath", "/");
        AppDomain.CurrentDomain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
        // the site's Messages and Documents folders, which the code writes its files into
        Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Messages"));
        Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Documents"));
    }

    public static HttpSessionState Request(string page = "/ERP/management/frmX.aspx")
    {
        HttpContext context = new HttpContext(new PageRequest(page));
        // Arguments: a new, writable in-process session with a 20-minute timeout and cookie mode.
        SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test",
            new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
        // DBEngine reads HttpContext.Current, so every Request call gives it a fresh context and
        // an empty session.
        HttpContext.Current = context;
        return context.Session;
    }

    // the tests' own people, companies, branches, segments, menus and access rights
    public static void People()
    {
        Sql(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "People.sql")));
    }

    // the ids of a comma-separated list, in order, to compare lists whose order no query fixes
    public static string[] Ids(object list)
    {
        // A null list throws here. The sorted order is ordinal-free string order, so "201" comes
        // before "206".
        string[] ids = ((string)list).Split(',');
        Array.Sort(ids);
        return ids;
    }

    // runs the test's own setup statements against the database
    public static void Sql(string sql)
    {
        // The same appSettings key is what the code under test uses for its connection.
        using (SqlConnection connection = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            connection.Open();
            // The text may hold several statements separated by semicolons, sent as one batch.
            new SqlCommand(sql, connection).ExecuteNonQuery();
        }
    }
}

// a request for a page in a folder of the site (SimpleWorkerRequest alone takes pages at the site's root)
class PageRequest : SimpleWorkerRequest
{
    private readonly string page;

    /// <summary>
    /// Empty page and query. The path comes only from the overrides below.
    /// </summary>
    public PageRequest(string page) : base("", "", TextWriter.Null)
    {
        this.page = page;
    }

    public override string GetFilePath()
    {
        return page;
    }

    public override string GetUriPath()
    {
        return page;
    }

    public override string GetPathInfo()
    {
        // Empty path info makes the whole path count as the file path.
        return "";
    }
}
