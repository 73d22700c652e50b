/*
 * Keeps one process-wide Hashtable of cache items, upload sessions keyed by their Guid and
 * location entries keyed by a prefixed lowercase path, and a timer that sweeps out expired items
 * every ten minutes. GetSession creates a session on first use and also registers and touches its
 * location's entry, so later sweeps check that directory for stale temp files. A session's files
 * live in its upload location under names built from "eouploader.", the session Guid and an
 * extension: one .status file plus numbered .info/.data pairs written by CreateDataFile and found
 * again by GetDataFiles and ReadInfo. Every read or write of the table happens inside lock
 * (items).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Web;

using VELTELIX.Web;

/// <summary>
/// The facility for AJAXUploader.
/// </summary>
/// <exclude/>
namespace App.Internal
{
    internal class UploadSessions
    {
        /// <summary>
        /// 1800000 ms is 30 minutes; Sweep passes now minus this span to each item's IsExpired, and
        /// location cleanup uses the same span for status files.
        /// </summary>
        public const int ExpirationMs = 1800000;

        private static bool isSweeping;
        private static Hashtable items;
        private static System.Threading.Timer sweepTimer;

        static UploadSessions()
        {
            items = new Hashtable();
            // The first sweep runs after 600000 ms (10 minutes) and then every 10 minutes; the
            // static field keeps the timer referenced.
            sweepTimer = new System.Threading.Timer(
                new System.Threading.TimerCallback(Sweep),
                null,
                600000,
                600000);
        }
         
        private static void Sweep(object state)
        {
            // A timer callback that arrives while an earlier sweep is still running returns at
            // once instead of sweeping twice.
            if (isSweeping)
            {
                return;
            }
            try
            {
                isSweeping = true;
                Runtime.Trace("Enters sweeper");
                ArrayList expiredItems = new ArrayList();
                DateTime expirationDate = DateTime.Now - new TimeSpan(0, 0, 0, 0, ExpirationMs);
                lock (items)
                {
                    // The values are copied to an array before checking, because IsExpired on a
                    // location entry can take a while deleting files.
                    CacheItem[] allItems = new CacheItem[items.Values.Count];
                    items.Values.CopyTo(allItems, 0);
                    Runtime.Trace("SessionDataItem count: {0}", allItems.Length);
                    foreach (CacheItem item in allItems)
                    {
                        if (item.IsExpired(expirationDate))
                        {
                            expiredItems.Add(item);
                        }
                    }
                    // Removal happens only after every item has been checked, so the table is not
                    // changed while its items are being tested.
                    foreach (CacheItem expiredItem in expiredItems)
                    {
                        items.Remove(expiredItem.Key);
                    }
                }
            }
            catch (Exception ex)
            {
                Runtime.Trace(ex.ToString());
            }
            finally
            {
                Runtime.Trace("Leave sweeper");
                isSweeping = false;
            }
        }
         
        public static LocationEntry GetLocation(string location)
        {
            lock (items)
            {
                // A new entry is built only to compute the "L:"-prefixed lowercase key; an entry
                // already stored is returned instead, so all callers for one location share a
                // single object, which GetPostedFiles locks on.
                LocationEntry entry = new LocationEntry(location);
                if (items.Contains(entry.Key))
                {
                    entry = (LocationEntry)items[entry.Key];
                }
                else
                {
                    items[entry.Key] = entry;
                }
                return entry;
            }
        }

        /// <summary>
        /// Get the session info
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="uploadLocation"></param>
        /// <returns> </returns>
        public static UploadSession GetSession(Guid sessionId, string uploadLocation)
        {
            UploadSession session = null;
            lock (items)
            {
                // The Hashtable indexer yields null for a missing key, which is what sends a first
                // request into the creation branch.
                session = (UploadSession)items[sessionId];
                if (session == null)
                {
                    session = new UploadSession(sessionId, uploadLocation);
                    items[sessionId] = session;
                    // Touch the location info to trigger
                    // location cleanup.
                    LocationEntry location = GetLocation(uploadLocation);
                    // Touching keeps the location's entry current, so it is not reported expired,
                    // and its temp-file cleanup skipped, while it keeps getting new sessions.
                    location.Touch();
                }
            }
            return session;
        }

        public static string GetStatusFileName(Guid sessionId)
        {
            // For example, a session Guid g gives "eouploader.g.status", the name later matched by
            // GetTempFiles and by the ".status" checks in location cleanup.
            return "eouploader." + sessionId.ToString() + ".status";
        }
         
        public static FileStream CreateDataFile(
            string location,
            Guid sessionId,
            string fileName,
            string contentType)
        {
            // Generate an unique file name.
            int i = 1;
            string info = Path.Combine(location, "no_need_to_delete_temp_file.txt");
            // The notes file is written only when missing, so one copy is created per location.
            if (!File.Exists(info))
            {
                using (StreamWriter swNotes = File.CreateText(info))
                {
                    swNotes.Write("AJAXUploader automatically clears temp\r\n"
                        + "files that it created in this directory.\r\n"
                        + "The files are not deleted immediately but\r\n"
                        + "will eventually be deleted.");
                }
            }
            // Probes i = 1, 2, 3 and so on for an unused .info name; if .1.info and .2.info
            // already exist, the new pair is numbered 3.
            while (true)
            {
                info = Path.Combine(location,
                    String.Format(
                    "eouploader.{0}.{1}.info",
                    sessionId,
                    i));
                if (!File.Exists(info))
                {
                    break;
                }
                i++;
            }
            using (StreamWriter sw = new StreamWriter(info))
            {
                sw.WriteLine(fileName);
                sw.WriteLine(contentType);
            }
            // The .data file keeps the .info file's base name, so ReadInfo can find the info file
            // by changing only the extension; the caller owns the returned stream.
            info = Path.ChangeExtension(info, ".data");
            return File.Create(info);
        }
         
        public static void ReadInfo(
            string dataPath,
            out string fileName,
            out string contentType)
        {
            // Line one of the info file holds the file name and line two the content type.
            dataPath = Path.ChangeExtension(dataPath, ".info");
            using (StreamReader sr = new StreamReader(dataPath))
            {
                fileName = sr.ReadLine();
                contentType = sr.ReadLine();
            }
        }
         
        public static string[] GetDataFiles(
            string location,
            Guid sessionId)
        {
            string pattern = String.Format(
                "eouploader.{0}.*.data", sessionId);
            // The wildcard covers every numbered data file of this one session.
            string[] files = Directory.GetFiles(location, pattern);
            // Sort the files using natural string comparison (such that
            // file2.txt will come before file10.txt).
            Array.Sort(files, new FileNumberComparer());
            return files;
        }
         

        public static string[] GetTempFiles(
            string location)
        {
            // Matches status, info and data files of every session in the location.
            return Directory.GetFiles(
                location,
                "eouploader.*");
        }
      
        public static AJAXPostedFile[] GetPostedFiles(Guid sessionId, string uploadLocation)
        {
            // GetSession creates the session if it is not cached yet, so this works after a
            // restart that cleared the table.
            UploadSession session = UploadSessions.GetSession(sessionId, uploadLocation);
            AJAXPostedFile[] files = session.GetPostedFiles();
            return files;
        }

        private class FileNumberComparer : IComparer
        {

            /// <summary>
            /// Compares two strings.
            /// </summary>
            /// <param name="x"></param>
            /// <param name="y"></param>
            /// <returns>
            /// 0 - x equals y.
            /// Positive - x is larger than y.
            /// Negative - x is smaller than y.
            /// </returns>
            public int Compare(object x, object y)
            {
                string fileNameA = (string)x;
                string fileNameB = (string)y;

                // Takes the number between the Guid and the extension: "eouploader.g.10.data"
                // becomes "eouploader.g.10", then ".10", then "10", so 2 sorts before 10.
                fileNameA = Path.GetExtension(
                    Path.GetFileNameWithoutExtension(
                    Path.GetFileName(fileNameA)
                    )).Substring(1);
                fileNameB = Path.GetExtension(
                    Path.GetFileNameWithoutExtension(
                    Path.GetFileName(fileNameB)
                    )).Substring(1);
                // Both segments must parse as integers; the difference of the parsed numbers gives
                // the sign of the order.
                return int.Parse(fileNameA, CultureInfo.InvariantCulture)
                    - int.Parse(fileNameB, CultureInfo.InvariantCulture);
            }
        }
    }
}
