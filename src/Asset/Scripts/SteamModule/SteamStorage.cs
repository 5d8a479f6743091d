/*
 * Keeps key/value settings in one cloud file through Steam Remote Storage, as text lines of the
 * form key:value. readFromCloud loads the file into an in-memory list and marks the module ready;
 * read<T> returns only defaults before that. write(key, obj) and clear change only the list and
 * set a dirty flag. The next update() then rewrites the whole file once, so several changes in one
 * frame cost one write. Bools are stored as "1" and "0", and other supported values use ToString.
 */
using UnityEngine;
using Steamworks;
using System;
using System.Text;
using System.Collections.Generic;

public class SteamStorage : SteamModule {
    class StorageData {
        public string key;
        public string value;
    }
    const string MESSAGE_FILE_NAME = "cloud.dat";
    /// <summary>
    /// Filled by GetQuota in readFromCloud; totalBytes is the limit write() checks, so before the
    /// first load it is 0 and any non-empty content is rejected.
    /// </summary>
    int AvailableBytes;
    int totalBytes;
    /// <summary>
    /// Length of the read buffer, captured in readFromCloud just before reading.
    /// </summary>
    int fileSize;
    /// <summary>
    /// Dirty flag; update() clears it and writes the list.
    /// </summary>
    bool doWrite;
    bool ready;

    List<StorageData> list = new List<StorageData>();

    public void readFromCloud() {
        bool bRet = SteamRemoteStorage.GetQuota(out totalBytes, out AvailableBytes);
        fileSize = SteamRemoteStorage.GetFileSize(MESSAGE_FILE_NAME);
        string content = read();
        Debug.LogFormat("cloud:{0}\n{1}", fileSize, content);

        // A line such as "volume:0.5" becomes key "volume" with value "0.5"; a line with another
        // colon, like "a:b:c", gives three parts and is logged and skipped, so keys and values
        // can't hold ':' or '\n'.
        string[] dataArray = content.Split('\n');
        // Clearing first makes a reload replace the entries instead of appending to them.
        list.Clear();
        foreach(string str in dataArray) {
            if(string.IsNullOrEmpty(str))
                continue;
            try {
                string[] strArray = str.Split(':');
                if(strArray.Length == 2) {
                    StorageData data = new StorageData();
                    data.key = strArray[0];
                    data.value = strArray[1];
                    list.Add(data);
                }else {
                    throw new Exception("wrong array length");
                }
            } catch(Exception) {
                Debug.LogError("readFromCloud error : "+str);
            }
            
        }
        ready = true;
    }

    /// <summary>
    /// Empties the list and deletes every file GetFileNameAndSize reports, not only the settings
    /// file; the dirty flag is not set, so nothing is written until the next change.
    /// </summary>
    public void clearAll() {
        list.Clear();
        int fileCount = SteamRemoteStorage.GetFileCount();
        int nFileSize;
        for(int i = 0; i < fileCount; i++) {
            string FileName = SteamRemoteStorage.GetFileNameAndSize(i, out nFileSize);
            SteamRemoteStorage.FileDelete(FileName);
        }
    }

    /// <summary>
    /// Searching from the end removes only the last entry with this key; the flag is set even when
    /// nothing matched, so the file is rewritten anyway.
    /// </summary>
    public void clear(string key) {
        for(int i = list.Count - 1; i >= 0; i--) {
            if(list[i].key == key) {
                list.RemoveAt(i);
                break;
            }
        }
        doWrite = true;
    }

    public override void update() {
        base.update();
        if(doWrite) {
            doWrite = false;
            StringBuilder builder = new StringBuilder();
            foreach(StorageData data in list) {
                // Entries with a null or empty value are dropped, such as ones created for an
                // unsupported type, so they disappear from the file on this write.
                if(string.IsNullOrEmpty(data.value))
                    continue;
                builder.Append(data.key);
                builder.Append(':');
                builder.Append(data.value);
                builder.Append('\n');
            }
            write(builder.ToString());
        }
    }

    void write(string content) {
        if(Encoding.UTF8.GetByteCount(content) > totalBytes) {
            Debug.LogError("Remote Storage: Quota Exceeded! - Bytes: " + Encoding.UTF8.GetByteCount(content) + " - Max: " + totalBytes);
            return;
        }
        byte[] byteContents = new byte[Encoding.UTF8.GetByteCount(content)];
        // The buffer was sized with GetByteCount, so GetBytes fills it exactly.
        Encoding.UTF8.GetBytes(content, 0, content.Length, byteContents, 0);
        bool bRet = SteamRemoteStorage.FileWrite(MESSAGE_FILE_NAME, byteContents, byteContents.Length);
    }

    string read() {
        byte[] byteContents = new byte[fileSize];
        int nRet = SteamRemoteStorage.FileRead(MESSAGE_FILE_NAME, byteContents, byteContents.Length);
        // nRet limits decoding to the bytes actually read.
        string content = Encoding.UTF8.GetString(byteContents, 0, nRet);

        return content;
    }

    /// <summary>
    /// obj must not be null, since GetType is called on it. Unsupported types are logged and leave
    /// the entry's value as it was, which is null for a new key.
    /// </summary>
    public void write(string key, object obj) {
        StorageData data = getData(key, true);
        Type type = obj.GetType();
        if(type == typeof(bool))
            data.value = (bool)obj ? "1" : "0";
        else if(type == typeof(float) || type == typeof(int) || type == typeof(string))
            data.value = obj.ToString();
        else
            Debug.LogError(string.Format("{0}不是能儲存的類別:{1}", type, obj));
        doWrite = true;
    }
    
    /// <summary>
    /// Returns defaultValue when the module isn't loaded, the key is missing, parsing throws or T
    /// is unsupported. For example, a stored "1" read as bool gives true, while "abc" read as int
    /// gives the default.
    /// </summary>
    public T read<T>(string key, T defaultValue = default(T)) {
        if(!ready) {
            Debug.LogError("Steam Not Ready!!");
            return defaultValue;
        }
            

        Type type = typeof(T);
        object result = defaultValue;
        StorageData data = getData(key, false);
        if(data != null) {
            try {
                if(type == typeof(bool))
                    result = data.value == "1";
                else if(type == typeof(float))
                    result = float.Parse(data.value);
                else if(type == typeof(int))
                    result = int.Parse(data.value);
                else if(type == typeof(string))
                    result = data.value;
                else
                    Debug.LogError(string.Format("{0}不是能讀取的類別:{1}", type, result));
            } catch(Exception) { }
        }
        // result holds either defaultValue or a boxed value of exactly type T, so the unboxing
        // cast matches.
        return (T)result;
    }

    /// <summary>
    /// Linear search over the list; with createNew, a missing key gets a new entry whose value is
    /// null until assigned.
    /// </summary>
    StorageData getData(string key, bool createNew) {
        foreach(StorageData d in list) {
            if(d.key == key)
                return d;
        }
        if(createNew) {
            StorageData d = new StorageData();
            d.key = key;
            list.Add(d);
            return d;
        }
        return null;
    }
}
