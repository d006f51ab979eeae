/*
 * Gathers static helpers for a Unity client: Unix-time conversion, device identifiers, string
 * formatting and checks, plain file I/O, a twice-daily gate driven by server time and stored in
 * PlayerPrefs, and zip extraction. Both ExtractZipFile overloads skip directory entries and any
 * entry that IsPathInsideFolder rejects, then close the archive and its stream in a finally block.
 * Cache wraps a dictionary where the first value put under a key stays, and Clear disposes any
 * disposable values.
 */
using System;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

public static class Utility {
    public static bool generatedUUID = true;
    private static int analyticDeviceModelType = -1;

    /// <summary>
    /// The epoch DateTime has Unspecified kind, which ToLocalTime treats as UTC, so the seconds are
    /// read as UTC before shifting to local time.
    /// </summary>
    public static DateTime ConvertTimestampToLocal(long second) {
        DateTime _nonlocal = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        DateTime _local = _nonlocal.AddSeconds(second).ToLocalTime();
        return _local;
    }

    public static double ConvertToUnixTimestamp(DateTime date) {
        DateTime _origin = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        // Floor drops fractional seconds, so 1.9 seconds past the epoch gives 1.
        return Math.Floor((date.ToUniversalTime() - _origin).TotalSeconds);
    }

    public static bool IsWebAddress(string path) {
        return path.StartsWith("http:", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https:", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Backslashes become slashes first, so "a\b/c.txt" gives "c.txt"; a path ending in a separator
    /// gives an empty string.
    /// </summary>
    public static string GetNameFromPath(string path) {
        string _path = path.Replace('\\', '/');
        int _pos = _path.LastIndexOf("/");
        if (_pos != -1) {
            _path = _path.Substring(_pos + 1);
        }
        return _path;
    }

    public static string GetUniqueID() {
        string _uuid = SystemInfo.deviceUniqueIdentifier;
        Debug.Log("UUID: " + _uuid);
        return _uuid;
    }

    public static string GetDeviceTimerUniqueID() {
        System.Random _generator = new System.Random();
        DateTime _origin = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
        double _current_time_stamp = (DateTime.UtcNow - _origin).TotalSeconds;
        // Appends Time.time scaled by a million in uppercase hex, e.g. Time.time 1.5 gives
        // 1500000, written "16E360".
        string _uuid = SystemInfo.deviceUniqueIdentifier + "-" + string.Format("{0:X}", Convert.ToInt64(Time.time * 1000000));
        return _uuid;
    }

    public static string GetTimeStampString() {
        DateTime _origin = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
        double _current_time_stamp = (DateTime.UtcNow - _origin).TotalSeconds;
        // Convert.ToInt32 rounds the double to the nearest integer and throws OverflowException
        // once the value exceeds int range.
        string _timer = string.Format("{0}", Convert.ToInt32(_current_time_stamp));
        return _timer;
    }

    public static int GetDeviceType() {
        // Returns 0 on iOS, 1 on Android and 2 on every other platform.
        int _type = 2;
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            _type = 0;
        } else if (Application.platform == RuntimePlatform.Android) {
            _type = 1;
        }
        return _type;
    }

    public static int GetAnalyticDeviceModelType() {
        return 3;
    }

    public static int GetTimeZoneOffsetInHour() {
        TimeZone _timezone = TimeZone.CurrentTimeZone;
        // Only the whole-hour part of the offset is kept, so a +5:30 zone returns 5.
        return _timezone.GetUtcOffset(DateTime.Now).Hours;
    }

    public static string StringNumber(int number, int digit) {
        // Digit is clamped to 1..9 and only the last digit digits are kept, zero-padded:
        // StringNumber(1234, 2) gives "34" and StringNumber(7, 3) gives "007".
        digit = Mathf.Clamp(digit, 1, 9);
        int _num = (int)((number) % Math.Pow(10, digit));
        string _string = string.Format("{0}", _num.ToString("D" + digit));
        return _string;
    }

    /// <summary>
    /// Null input throws on Trim rather than counting as blank.
    /// </summary>
    public static bool IsStringBlank(this string input) {
        return string.IsNullOrEmpty(input.Trim());
    }

    public static bool IsStringLimit(this string input, int character_count) {
        return input.Trim().Length >= character_count ? true : false;
    }

    public static string ObjectToJSONString(object data) {
        return JsonFx.Json.JsonWriter.Serialize(data);
    }

    /// <summary>
    /// The result can be up to max_character_allow + 3 characters because of the appended ellipsis.
    /// </summary>
    public static string TruncateLongString(string input, int max_character_allow = 100) {
        if (input.Length > max_character_allow) {
            return input.Substring(0, max_character_allow) + "...";
        }
        return input;
    }

    /// <summary>
    /// Returns true at most once per half of each server day. SERVER_DATES holds the last day
    /// number seen; ANIMATION_TIME holds 1 after a first-half animation and 2 after a second-half
    /// one. E.g. ServerTime 100000 is day 1 with 13600 seconds left over, first half, so a new day
    /// stores 1 and returns true. With no server time nothing is read or written.
    /// </summary>
    public static bool IsCanAnimateLastestWinnwers() {
        int _1Day = 24 * 60 * 60;
        int _halfDayUnix = 12 * 60 * 60;
        bool _animate = false;
        if (ServerApi.Instance.ServerTime > 0) {
            int _currentServerDate = (int)(ServerApi.Instance.ServerTime / _1Day);
            // True when the seconds into the day reach 43200, i.e. the second half of the day.
            bool _nightHourAm = ((ServerApi.Instance.ServerTime - (_currentServerDate * _1Day)) / _halfDayUnix) > 0;

            // PlayerPrefs.GetInt returns 0 for a missing key, which never equals a positive day
            // number, so a first run takes the new-day branch.
            int _lastDate = PlayerPrefs.GetInt("SERVER_DATES");
            if (_lastDate == _currentServerDate) {
                int _lastAnimateHour = PlayerPrefs.GetInt("ANIMATION_TIME");
                if (_lastAnimateHour == 0) {
                    PlayerPrefs.SetInt("ANIMATION_TIME", (_nightHourAm) ? 2 : 1);
                    _animate = true;
                } else if (_lastAnimateHour == 1) {
                    if (_nightHourAm) {
                        PlayerPrefs.SetInt("ANIMATION_TIME", 2);
                        _animate = true;
                    }
                }
            } else {
                _animate = true;
                PlayerPrefs.SetInt("SERVER_DATES", _currentServerDate);
                PlayerPrefs.SetInt("ANIMATION_TIME", (_nightHourAm) ? 2 : 1);
            }
            // Writes the updated keys to disk immediately.
            PlayerPrefs.Save();
        }
        return _animate;
    }

    /// <summary>
    /// A missing file yields an empty string instead of an exception.
    /// </summary>
    public static string LoadFile(string path) {
        string _data = string.Empty;
        if (System.IO.File.Exists(path)) {
            _data = System.IO.File.ReadAllText(path);
        }
        return _data;
    }

    /// <summary>
    /// A null or empty path is ignored; otherwise any existing file is overwritten.
    /// </summary>
    public static void SaveFile(string path, string contents) {
        if (string.IsNullOrEmpty(path)) {
            return;
        }
        System.IO.File.WriteAllText(path, contents);
    }

    /// <summary>
    /// Both paths are made absolute and the base gets a trailing separator, so "/out" does not
    /// accept "/out2/x". An empty folder means the current directory; the ordinal comparison is
    /// case-sensitive.
    /// </summary>
    private static bool IsPathInsideFolder(string folder, string path) {
        string _base = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
        string _separator = System.IO.Path.DirectorySeparatorChar.ToString();
        if (!_base.EndsWith(_separator, StringComparison.Ordinal)) {
            _base += _separator;
        }
        string _full = System.IO.Path.GetFullPath(path);
        return _full.StartsWith(_base, StringComparison.Ordinal);
    }

    /// <summary>
    /// Opens the archive from disk; the password is applied only when non-empty. Entries whose
    /// names climb out with ".." or are rooted fail IsPathInsideFolder and are skipped.
    /// </summary>
    public static void ExtractZipFile(string archiveFilenameIn, string outFolder, string password = "") {
        ZipFile _zf = null;
        try {
            System.IO.FileStream _fs = System.IO.File.OpenRead(archiveFilenameIn);
            _zf = new ZipFile(_fs);
            if (!string.IsNullOrEmpty(password)) {
                _zf.Password = password;
            }
            foreach (ZipEntry _zipEntry in _zf) {
                if (!_zipEntry.IsFile) {
                    continue;
                }

                String _entryFileName = _zipEntry.Name;
                String _fullZipToPath = System.IO.Path.Combine(outFolder, _entryFileName);
                if (!IsPathInsideFolder(outFolder, _fullZipToPath)) {
                    continue;
                }
                byte[] _buffer = new byte[4096];
                System.IO.Stream _zipStream = _zf.GetInputStream(_zipEntry);
                // Parent folders for nested entry names are created before the file is written.
                string _directoryName = System.IO.Path.GetDirectoryName(_fullZipToPath);
                if (_directoryName.Length > 0) {
                    System.IO.Directory.CreateDirectory(_directoryName);
                }

                using (System.IO.FileStream _streamWriter = System.IO.File.Create(_fullZipToPath)) {
                    StreamUtils.Copy(_zipStream, _streamWriter, _buffer);
                }
            }
        } finally {
            if (_zf != null) {
                // Setting IsStreamOwner makes Close also close the underlying file stream.
                _zf.IsStreamOwner = true;
                _zf.Close();
            }
        }
    }

    /// <summary>
    /// The caller's stream is closed when this returns, because the finally block marks the archive
    /// as its owner. Each entry is copied in bufferSize chunks, pausing sleep milliseconds after
    /// every read, including the final empty read, so an entry read in n chunks waits n + 1 times.
    /// </summary>
    public static void ExtractZipFile(System.IO.Stream zipArchive, string outFolder, int bufferSize = 4096, int sleep = 0) {
        ZipFile _zf = null;
        try {
            _zf = new ZipFile(zipArchive);
            foreach (ZipEntry _zipEntry in _zf) {
                if (!_zipEntry.IsFile) {
                    continue;
                }

                String _entryFileName = _zipEntry.Name;
                String _fullZipToPath = System.IO.Path.Combine(outFolder, _entryFileName);
                if (!IsPathInsideFolder(outFolder, _fullZipToPath)) {
                    continue;
                }
                string _directoryName = System.IO.Path.GetDirectoryName(_fullZipToPath);
                if (_directoryName.Length > 0) {
                    System.IO.Directory.CreateDirectory(_directoryName);
                }

                {
                    byte[] _buffer = new byte[bufferSize];
                    System.IO.Stream _zipStream = _zf.GetInputStream(_zipEntry);
                    using (System.IO.FileStream _streamWriter = System.IO.File.Create(_fullZipToPath)) {
                        bool keep_reading = true;
                        while (keep_reading) {
                            int read_bytes = _zipStream.Read(_buffer, 0, bufferSize);
                            if (read_bytes > 0) {
                                _streamWriter.Write(_buffer, 0, read_bytes);
                            } else {
                                _streamWriter.Flush();
                                keep_reading = false;
                            }

                            if (sleep > 0) {
                                System.Threading.Thread.Sleep(sleep);
                            }
                        }
                    }
                }
            }
        } finally {
            if (_zf != null) {
                _zf.IsStreamOwner = true;
                _zf.Close();
            }
        }
    }
}

/// <summary>
/// Get returns default(TValue) for absent keys, which is null for reference types. Put never
/// replaces an existing value, so the first value stored under a key wins.
/// </summary>
public class Cache<TKey, TValue> where TValue : new() {
    private readonly System.Collections.Generic.Dictionary<TKey, TValue> _dict;

    public Cache() {
        _dict = new System.Collections.Generic.Dictionary<TKey, TValue>();
    }

    public TValue Get(TKey key) {
        if (_dict.ContainsKey(key)) {
            return _dict[key];
        }
        return default(TValue);
    }

    public void Put(TKey key, TValue value) {
        if (!_dict.ContainsKey(key)) {
            _dict[key] = value;
        }
    }

    public bool ContainsKey(TKey key) {
        return _dict.ContainsKey(key);
    }

    /// <summary>
    /// Each value implementing IDisposable is disposed before the dictionary is emptied.
    /// </summary>
    public void Clear() {
        foreach (TValue _item in _dict.Values) {
            IDisposable _disposable = _item as IDisposable;
            if (_disposable != null) {
                _disposable.Dispose();
            }
        }
        _dict.Clear();
    }
}
