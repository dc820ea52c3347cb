// Stand-in servers: each service keeps what it receives in a DataSet file under App_Data
// (<name>.store.xml), so later calls answer from what was stored.
using System;
using System.Data;
using System.IO;
using System.Web.Hosting;

public static class Store
{
    static readonly object s_lock = new object();

    /// Loads the store, lets change read or update it, saves it when change returns true.
    public static T Use<T>(string name, Func<DataSet, T> use, bool save)
    {
        lock (s_lock)
        {
            string dir = HostingEnvironment.MapPath("~/App_Data");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name + ".store.xml");
            DataSet ds = new DataSet(name);
            if (File.Exists(path)) ds.ReadXml(path);
            T result = use(ds);
            if (save) ds.WriteXml(path, XmlWriteMode.WriteSchema);
            return result;
        }
    }

    /// The table, created with the given string columns when missing.
    public static DataTable Table(DataSet ds, string table, params string[] columns)
    {
        if (!ds.Tables.Contains(table))
        {
            DataTable t = ds.Tables.Add(table);
            foreach (string c in columns) t.Columns.Add(c);
        }
        return ds.Tables[table];
    }
}
