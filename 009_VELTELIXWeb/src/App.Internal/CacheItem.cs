using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Web;

using VELTELIX.Web;

/// <summary>
/// The facility for AJAXUploader.
/// </summary>
/// <exclude/>
namespace App.Internal
{
    internal class CacheItem
    {

        private object key;

        private DateTime lastAccess;

        /// <summary>
        /// Creates a new object that is marked as current.
        /// </summary>
        /// <param name="key"></param>
        public CacheItem(object key)
        {
            this.key = key;
            Touch();
        }

        /// <summary>
        /// Marks the object as 'current',
        /// that is, update the 'current' time to
        /// the current time.
        /// </summary>
        public void Touch()
        {
            lastAccess = DateTime.Now;
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        public object Key
        {
            get
            {
                return this.key;
            }
        }

        /// <summary>
        /// Determines whether the facility data item
        /// has expired.
        /// </summary>
        /// <param name="expirationDate"></param>
        /// <returns></returns>
        public virtual bool IsExpired(DateTime expirationDate)
        {
            return lastAccess < expirationDate;
        }
    }

    internal class UploadSession : CacheItem
    {
        private string uploadLocation;

        //
        // Status information
        // ---------------------------
        //

        //
        // The total byte count.
        // -1 - unknown
        //
        private int total = -1;

        //
        // The total count that the client should upload.
        //
        private int clientTotal;

        private ArrayList postedFileRefs;
        private object syncRoot = new object();
        //
        // Used to ensure that the status file
        // gets updated no more than once every five seconds.
        //
        private int lastUpdateTick = Environment.TickCount;

        // 
        // The status of the whole uploading process.
        //
        // = 1 (IDLE): nothing is being uploaded.
        // = 2 (ALLOCATED): the session is allocated, but nothing
        //   has uploaded yet.
        // = int.MaxValue: uploading has finished.
        // < 0: Uploading has been canceled.
        // Otherwise: the uploaded byte count.
        //
        private int state = 1;
        //
        // List of file names added to the session.
        //
        private ArrayList fileNames = new ArrayList();

        public UploadSession(Guid sessionId, string uploadLocation)
            : base(sessionId)
        {
            this.uploadLocation = uploadLocation;
            AjaxUploadHandler.SetDebugText(
                String.Format(
                "Create new session. AppId={0}, SessionId={1}, SatusFileName={2}",
                HttpRuntime.AppDomainId,
                sessionId,
                StatusFileName));
        }

        /// <summary>
        /// Gets the lock object.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return syncRoot;
            }
        }

        /// <summary>
        /// Determines whether the status file needs to be updated.
        /// </summary>
        /// <returns></returns>
        private bool ShouldUpdateStatusFile()
        {
            Touch();
            int current = Environment.TickCount;
            bool ret =
                    current < lastUpdateTick
                    || current > lastUpdateTick + 5000;
            if (ret)
            {
                lastUpdateTick = current;
            }
            return ret;
        }

        /// <summary>
        /// The name of the status file.
        /// </summary>
        private string StatusFileName
        {
            get
            {
                String fileName = UploadSessions.GetStatusFileName((Guid)Key);
                return Path.Combine(uploadLocation, fileName);
            }
        }

        /// <summary>
        /// Determines whether the current
        /// operation has been canceled.
        /// </summary>
        public bool IsAborted
        {
            get
            {
                return state < 0;
            }
        }

        //
        // Set the status to allocated.
        //
        public void Start(int count)
        {
            lock (this)
            {
                total = -1;
                state = 2;
                clientTotal = count;
                WriteStatus(true);
            }
        }

        /// <summary>
        /// Marks the uploading as finished.
        /// </summary>
        public void Finish()
        {
            lock (this)
            {
                if (state >= 0)
                {
                    state = int.MaxValue;
                }
                WriteStatus(false);
            }
        }

        public void SetState(int totalCount, Priority priority)
        {
            lock (this)
            {
                if (totalCount > 0)
                {
                    total = totalCount;
                }
                state = (int)priority;
                WriteStatus(false);
            }
        }

        /// <summary>
        /// Adds a file name to the session.
        /// </summary>
        /// <param name="fileName"></param>
        public void AddFileName(string fileName)
        {
            lock (this)
            {
                // If the file name is unknown, add it
                // to the list.
                //
                if (fileName != null)
                {
                    foreach (string name in fileNames)
                    {
                        if (String.Compare(name, fileName, true) == 0)
                        {
                            //
                            // The file name is already
                            // in the list.
                            fileName = null;
                            break;
                        }
                    }
                }
                if (fileName != null)
                {
                    fileNames.Add(fileName);
                }
            }
            // End sync
        }

        /// <summary>
        /// Update the session status.
        /// </summary>
        /// <param name="totalCount"></param>
        /// <param name="uploadedCount"></param>
        /// <param name="message"></param>
        public void Update(int totalCount, int uploadedCount, string message)
        {
            lock (this)
            {
                if (state < 0)
                {
                    return;
                }

                if (totalCount > 0)
                {
                    total = totalCount;
                }
                state = uploadedCount;
                if (ShouldUpdateStatusFile())
                {
                    WriteStatus(false);
                }
            } // End sync
        }

        /// <summary>
        /// Update the status file.
        /// </summary>
        private void WriteStatus(bool throwOnError)
        {
            try
            {
                using (FileStream fsStatus =
                    File.Create(StatusFileName))
                {
                    BinaryWriter writer = new BinaryWriter(fsStatus);
                    writer.Write(total);
                    writer.Write(state);
                    writer.Write(clientTotal);
                    writer.Write(fileNames.Count);
                    for (int i = 0; i < fileNames.Count; i++)
                    {
                        writer.Write((string)fileNames[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                if (throwOnError)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Get the information about the upload status.
        /// </summary>
        /// <param name="totalCount"></param>
        /// <param name="uploadedCount"></param>
        /// <param name="status"></param>
        /// <param name="fileList"></param>
        public void LoadStatus(
            out int totalCount,
            out int uploadedCount,
            out int status,
            out ArrayList fileList)
        {
            lock (this)
            {
                status = 0;
                totalCount = uploadedCount = -1;
                fileList = new ArrayList();

                if (total == -1                // byte counter does not have a valid value.
                    && ( // and the uploading has not started.
                        state == 1 || state == 2))
                {
                    // Load the info from the file.
                    string fileName = StatusFileName;
                    AjaxUploadHandler.SetDebugText("Check status file:" + fileName);
                    if (File.Exists(fileName))
                    {
                        // Recover the session.
                        using (FileStream fsStatus = File.OpenRead(fileName))
                        {
                            BinaryReader reader = new BinaryReader(fsStatus);
                            totalCount = reader.ReadInt32();
                            uploadedCount = reader.ReadInt32();
                            status = reader.ReadInt32();
                            int count = reader.ReadInt32();
                            for (int i = 0; i < count; i++)
                            {
                                fileList.Add(reader.ReadString());
                            }
                            AjaxUploadHandler.SetDebugText("Done reading status file:" + fileName);
                        }
                    }
                    else
                    {
                        AjaxUploadHandler.SetDebugText("Status file does not exist");
                    }
                }
                else
                {
                    totalCount = total;
                    uploadedCount = state;
                    status = clientTotal;
                    for (int i = 0; i < fileNames.Count; i++)
                    {
                        fileList.Add(fileNames[i]);
                    }
                }

                // Do conversion.
                //
                if (totalCount >= 0 && uploadedCount == int.MaxValue)
                {
                    // The transfer is done.
                    uploadedCount = totalCount;
                }
                if (totalCount > 0 && uploadedCount > totalCount)
                {
                    //
                    // Uploaded length cannot exceed total length.
                    //
                    uploadedCount = totalCount - 1;
                }

                return;
            } //End sync
        }

        /// <summary>
        /// Gets the posted files associated with this session.
        /// </summary>
        /// <returns></returns>
        public AJAXPostedFile[] GetPostedFiles()
        {
            ArrayList files = new ArrayList();
            ArrayList fileRefs = new ArrayList();
            string[] serverFiles = UploadSessions.GetDataFiles(uploadLocation, (Guid)Key);
            LocationEntry location = UploadSessions.GetLocation(uploadLocation);
            lock (location)
            {
                foreach (string dataPath in serverFiles)
                {
                    AJAXPostedFile file = (AJAXPostedFile)WebControlsModule.GetRegisteredService(typeof(AJAXPostedFile));
                    string fileName, contentType;
                    UploadSessions.ReadInfo(dataPath, out fileName, out contentType);
                    ((IAnimationHost)file).Animate(dataPath,
                        contentType,
                        fileName,
                        (int)new FileInfo(dataPath).Length);
                    files.Add(file);
                    fileRefs.Add(new WeakReference(file));
                }
            }
            postedFileRefs = fileRefs;
            return (AJAXPostedFile[])
                files.ToArray(typeof(AJAXPostedFile));
        }

        public override bool IsExpired(DateTime expirationDate)
        {
            bool ret = base.IsExpired(expirationDate);
            bool result = false;
            ArrayList fileRefs = postedFileRefs;
            if (fileRefs != null)
            {
                // Check whether any of the posted files
                // is still alive. This can be determined
                // with the WeakReference.
                foreach (WeakReference fileRef in fileRefs)
                {
                    if (fileRef.Target != null)
                    {
                        result = true;
                        break;
                    }
                }
            }
            //
            // While a posted file is still alive, keep the
            // status file current so that the temp files
            // are not cleared.
            //
            if (result)
            {
                try
                {
                    string statFileName = StatusFileName;
                    File.SetLastAccessTime(statFileName, DateTime.Now);
                    Runtime.Trace("Set last access time: " + statFileName);
                }
                catch
                {
                    // We should ignore all exceptions!
                }
            }
            return ret && !result;
        }
    }

    internal class LocationEntry : CacheItem
    {
        string location;

        public LocationEntry(string location):
            base("L:" + location.ToLower())
        {
            this.location = location.ToLower();
        }

        public override bool IsExpired(DateTime expirationDate)
        {
            Runtime.Trace(
                "Check whether location '{0}' has expired.",
                this.location);
            if (!base.IsExpired(expirationDate))
            {
                return false;
            }
            Runtime.Trace("Not expired.");
            try
            {
                string[] serverTempFiles =
                    UploadSessions.GetTempFiles(this.location);
                Runtime.Trace("To check {0} temp files.",
                    serverTempFiles.Length);
                if (serverTempFiles.Length == 0)
                {
                    // No temp file.
                    return true;
                }

                DateTime expireDate = DateTime.Now -
                    new TimeSpan(0, 0, 0, 0, UploadSessions.ExpirationMs);
                lock (this)
                {
                    foreach (string fileName in serverTempFiles)
                    {
                        Runtime.Trace("To check file: {0}.", fileName);
                        //
                        // Cancel the session if it was not accessed
                        // for 30 minutes. This implies that the
                        // client is gone.
                        //
                        // Only do the thing to the status file.
                        //
                        if (fileName.EndsWith(".status"))
                        {
                            try
                            {
                                // Get the last access time.
                                DateTime lastAccessed = File.GetLastAccessTime(fileName);
                                DateTime lastUpdated = File.GetLastWriteTime(fileName);
                                DateTime created = File.GetCreationTime(fileName);
                                if (lastUpdated > lastAccessed)
                                {
                                    lastAccessed = lastUpdated;
                                }
                                if (created > lastAccessed)
                                {
                                    lastAccessed = created;
                                }
                                Runtime.Trace(
                                    "Last accessed time: {0}, expiration time: {1}",
                                    lastAccessed, expireDate);
                                if (lastAccessed < expireDate)
                                {
                                    // The location is considered expired.
                                    Runtime.Trace("To delete file: {0}.", fileName);
                                    File.Delete(fileName);
                                    Runtime.Trace("File deleted: {0}.", fileName);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Ignore all exceptions.
                                //
                                Runtime.Trace(ex.ToString());
                            }
                        }
                    }
                    //
                    // Delete all the files that are not associated with
                    // a session status file.
                    //
                    foreach (string fileName in serverTempFiles)
                    {
                        if (!fileName.EndsWith(".data") && !fileName.EndsWith(".info"))
                        {
                            continue;
                        }
                        //
                        // We first identify the status file to check. Then
                        // determine whether the status file exists. If 
                        // the status file does not exist, then the file is
                        // deleted.
                        //
                        string dir = Path.GetDirectoryName(fileName);
                        string sessionFileId =
                            Path.GetFileNameWithoutExtension(fileName); // No extension
                        sessionFileId = Path.ChangeExtension(
                            sessionFileId, // No extension
                            ".status");
                        //
                        // The sessionFile is supposed to be a status file.
                        //
                        sessionFileId = Path.Combine(dir, sessionFileId);
                        //
                        // Only care about the status file, since finally it
                        // will be deleted and cause all the expired files
                        // to be deleted eventually.
                        //
                        try
                        {
                            if (!File.Exists(sessionFileId))
                            {
                                File.Delete(fileName);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
            return false;
        }
    }
}
