/*
 * Creates or reopens a SQLite store named archive.db in the folder given as the second argument,
 * adds a MAILS table, writes three rows and prints the rows whose SIZE is over 1000. The filter
 * text comes from prepareFilter, fed with the column types that getDataTypes reads back from the
 * table. Exit code 1 means a missing argument or a failed create step, and 0 means the rows were
 * printed.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using PrinoVex.Archiving.Engine;

namespace Examples
{
    /// <summary>
    /// The archiving data layer on a SQLite store in a folder: create the store and a table,
    /// write rows, build a filter from the column types and read the rows it selects.
    /// </summary>
    internal static class ArchiveExample
    {
        internal static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: Examples.exe archive <folder>");
                return 1;
            }
            // CreateDirectory also returns an existing folder, so the store path is always that
            // folder plus archive.db.
            string store = Path.Combine(Directory.CreateDirectory(args[1]).FullName, "archive.db");
            DataAccessLayer objDal = new DataAccessLayer();
            // The || short-circuits, so the table is only created once the store exists.
            if (!objDal.createDatabase(store, "", DataAccessLayer.StoreType.SQLite)
                || !objDal.CreateTable("MAILS", new ArrayList { "ID INTEGER PRIMARY KEY AUTOINCREMENT", "SUBJECT TEXT", "SIZE INT" }))
                return 1;
            // Each CreateRecord overwrites id, so only the last call's value is printed below.
            int id;
            objDal.CreateRecord("MAILS", new[] { "SUBJECT", "SIZE" }, new[] { "Quarterly report", "2048" }, out id);
            objDal.CreateRecord("MAILS", new[] { "SUBJECT", "SIZE" }, new[] { "Lunch on Friday", "310" }, out id);
            objDal.CreateRecord("MAILS", new[] { "SUBJECT", "SIZE" }, new[] { "O'Brien's invoice", "5120" }, out id);
            ListDictionary types = objDal.getDataTypes("MAILS");
            string filter = objDal.prepareFilter(new[] { new Filter("SIZE", Operator.GREATERTHAN, 1000) }, types, Logical_Operator.AND);
            Console.WriteLine("store:  " + store + " (" + id + " rows written)");
            Console.WriteLine("filter: " + filter);
            // With the sizes 2048, 310 and 5120, the filter SIZE > 1000 should select the first
            // and third rows.
            foreach (DataRow row in objDal.ReadRecords("MAILS", null, filter).Tables[0].Rows)
                Console.WriteLine(row["ID"] + "  " + row["SUBJECT"] + "  " + row["SIZE"]);
            return 0;
        }
    }
}
